using UnityEngine;

/// <summary>
/// An obstacle on a stage lane, made from MapTools' prefabs and frame files. A MOVE obstacle goes
/// from its origin to its target in the action time, waits the stop time, comes back the same way
/// and waits again.
/// </summary>
public class Obstacle : MonoBehaviour
{
	/// <summary>
	/// One per prefab in MapTools._obstacleList, in the same order.
	/// </summary>
	public enum ObstacleType
	{
		Block = 0,
		Pillar,
		SpeedUp,
	}

	public enum ObstacleActionType
	{
		NONE = 0,
		MOVE,
	}

	public ObstacleType _type;
	public ObstacleActionType _action;

	[SerializeField]
	private Vector3 _targetPosition;
	[SerializeField]
	private float _extraValue;
	[SerializeField]
	private float _stopTime;

	private Vector3 _originPosition;
	private float _time;

	public Vector3 obstacleRotation
	{
		get
		{
			return transform.localEulerAngles;
		}
		set
		{
			transform.localEulerAngles = value;
		}
	}

	public Vector3 obstacleScale
	{
		get
		{
			return transform.localScale;
		}
		set
		{
			transform.localScale = value;
		}
	}

	void Update()
	{
		if( _action != ObstacleActionType.MOVE || _extraValue <= 0 )
		{
			return;
		}

		_time += Time.deltaTime;

		// One cycle: out, wait at the target, back, wait at the origin.
		float time = _time % ( ( _extraValue + _stopTime ) * 2 );
		float percent;

		if( time < _extraValue )
		{
			percent = time / _extraValue;
		}
		else if( time < _extraValue + _stopTime )
		{
			percent = 1;
		}
		else if( time < _extraValue * 2 + _stopTime )
		{
			percent = 1 - ( time - _extraValue - _stopTime ) / _extraValue;
		}
		else
		{
			percent = 0;
		}

		transform.localPosition = Vector3.Lerp( _originPosition, _targetPosition, percent );
	}

	public Vector3 getTargetPosition()
	{
		return _targetPosition;
	}

	public void setTargetPosition( Vector3 position )
	{
		_targetPosition = position;
	}

	public void setOriginPosition( Vector3 position )
	{
		_originPosition = position;
	}

	/// <summary>
	/// The action time: seconds from the origin to the target.
	/// </summary>
	public float getExtraValue()
	{
		return _extraValue;
	}

	public void setExtraValue( float value )
	{
		_extraValue = value;
	}

	public float getStopTime()
	{
		return _stopTime;
	}

	public void setStopTime( float time )
	{
		_stopTime = time;
	}
}
