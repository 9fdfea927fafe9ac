using UnityEngine;

/// <summary>
/// The effect of the equipped ball, on the ball and on its twin: child effect i belongs to ball i.
/// </summary>
public class BallPower : MonoBehaviour
{
	[SerializeField]
	private GameObject[] _effects = new GameObject[0];

	private int _index = -1;

	public void onChangeBall( int index )
	{
		_index = index;

		for( int i = 0; i < _effects.Length; i++ )
		{
			_effects[i].SetActive( i == index );
		}
	}

	/// <summary>
	/// Restarts the shown effect for the next throw.
	/// </summary>
	public void reset()
	{
		if( _index < 0 || _index >= _effects.Length )
		{
			return;
		}

		_effects[_index].SetActive( false );
		_effects[_index].SetActive( true );
	}
}
