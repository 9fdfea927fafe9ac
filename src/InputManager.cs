using UnityEngine;

/// <summary>
/// Hands the screen's touches and the back key to the scene's listeners. Positions and deltas
/// are fractions of the screen size.
/// </summary>
public class InputManager : MonoBehaviour
{
	public delegate void touchHandler( TouchPhase phase, int id, float x, float y, float dx, float dy );
	public delegate void keyHandler( KeyCode key );

	public event touchHandler touchEvent;
	public event keyHandler keyEvent;

	private static InputManager _instance;
	public static InputManager Instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = FindObjectOfType<InputManager>();
			}

			return _instance;
		}
	}

	void Update()
	{
		for( int i = 0; i < Input.touchCount; i++ )
		{
			Touch touch = Input.GetTouch( i );

			if( touchEvent != null )
			{
				touchEvent( touch.phase, touch.fingerId,
					touch.position.x / Screen.width, touch.position.y / Screen.height,
					touch.deltaPosition.x / Screen.width, touch.deltaPosition.y / Screen.height );
			}
		}

		// Escape is Android's back key.
		if( Input.GetKeyDown( KeyCode.Escape ) && keyEvent != null )
		{
			keyEvent( KeyCode.Escape );
		}
	}
}
