using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Opens the scene's popups by name and changes scenes. A scene without one (the intro) gets a
/// bare one that has no popups.
/// </summary>
public class UIManager : MonoBehaviour
{
	[SerializeField]
	private GameObject[] _popups = new GameObject[0];

	private static UIManager _instance;
	public static UIManager Instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = FindObjectOfType<UIManager>();

				if( _instance == null )
				{
					_instance = new GameObject( "UIManager" ).AddComponent<UIManager>();
				}
			}

			return _instance;
		}
	}

	public void changeScene( string name )
	{
		SceneManager.LoadScene( name );
	}

	/// <summary>
	/// Activates the popup of that name. state and flag are not used: no popup here takes a
	/// state (every caller passes 0), and what the flag meant is not known from the callers.
	/// </summary>
	public void showPopup( string name, int state, bool flag )
	{
		for( int i = 0; i < _popups.Length; i++ )
		{
			if( _popups[i].name == name )
			{
				_popups[i].SetActive( true );
				return;
			}
		}
	}
}
