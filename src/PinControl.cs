using UnityEngine;

/// <summary>
/// One rack of ten pins. A pin stands while it is active and still on its spot; organizing the
/// rack takes away the pins that fell. It also times when each pin was hit, for the opponent's
/// replay, and while a received replay plays it makes the pins fall as the packet says.
/// </summary>
public class PinControl : MonoBehaviour
{
	/// <summary>
	/// How far a pin may be pushed sideways and still count as standing.
	/// </summary>
	private const float STAND_DISTANCE = 0.2f;
	/// <summary>
	/// A replayed pin is knocked at least this fast, so it leaves its spot even when the replay
	/// ball has lost its own speed.
	/// </summary>
	private const float MIN_KNOCK_SPEED = 10f;

	/// <summary>
	/// Pins 1 to 10 in order; bit i of a bitmask is _pins[i].
	/// </summary>
	[SerializeField]
	private Rigidbody[] _pins;
	[SerializeField]
	private Color _bonusColor = Color.yellow;

	private Vector3[] _spots;
	private Vector3[] _angles;
	private Vector3[] _scales;
	private Color[] _colors;
	private float _scale = 1;

	private bool _isThrowing;
	private bool _isReplay;
	private bool _wasBallMoving;
	private float _throwTime;
	/// <summary>
	/// Seconds from the throw's start until each pin left its spot; below 0 while it has not.
	/// </summary>
	private float[] _hitTimes;
	private bool[] _isKnocked;

	void Awake()
	{
		_spots = new Vector3[_pins.Length];
		_angles = new Vector3[_pins.Length];
		_scales = new Vector3[_pins.Length];
		_colors = new Color[_pins.Length];
		_hitTimes = new float[_pins.Length];
		_isKnocked = new bool[_pins.Length];

		for( int i = 0; i < _pins.Length; i++ )
		{
			_spots[i] = _pins[i].transform.localPosition;
			_angles[i] = _pins[i].transform.localEulerAngles;
			_scales[i] = _pins[i].transform.localScale;

			Renderer renderer = _pins[i].GetComponent<Renderer>();
			if( renderer != null )
			{
				_colors[i] = renderer.material.color;
			}

			_hitTimes[i] = -1;
		}
	}

	void FixedUpdate()
	{
		bool isBallMoving = Game.Instance._ball.ballStatus == MoveBall.BallStatus.MOVE;

		if( isBallMoving && !_wasBallMoving )
		{
			startThrow();
		}

		_wasBallMoving = isBallMoving;

		// Timing and replayed falls go on after the ball stops, until the rack is organized,
		// since pins still fall then.
		if( !_isThrowing )
		{
			return;
		}

		float time = Time.time - _throwTime;

		for( int i = 0; i < _pins.Length; i++ )
		{
			if( _isReplay && !_isKnocked[i] && !GameManager.Instance._receivePinInfo[i]._isKinematic
				&& time >= GameManager.Instance._receivePinInfo[i]._delayTime )
			{
				knockPin( i );
			}

			if( _hitTimes[i] < 0 && _pins[i].gameObject.activeSelf && !isOnSpot( i ) )
			{
				_hitTimes[i] = time;
			}
		}
	}

	void startThrow()
	{
		_isThrowing = true;
		_throwTime = Time.time;
		_isReplay = Game.Instance.currentPlayer == 4 && !GameManager.Instance.isComputer;

		for( int i = 0; i < _pins.Length; i++ )
		{
			_hitTimes[i] = -1;
			_isKnocked[i] = false;

			if( !_pins[i].gameObject.activeSelf )
			{
				continue;
			}

			// In a replay the pins that stood after the opponent's throw can't be knocked.
			_pins[i].isKinematic = _isReplay && GameManager.Instance._receivePinInfo[i]._isKinematic;
		}
	}

	void knockPin( int index )
	{
		_isKnocked[index] = true;

		if( !_pins[index].gameObject.activeSelf )
		{
			return;
		}

		Vector3 velocity = Game.Instance._ball.GetComponent<Rigidbody>().velocity;
		velocity.y = 0;
		velocity.z = Mathf.Max( velocity.z, MIN_KNOCK_SPEED );

		_pins[index].isKinematic = false;
		_pins[index].velocity = velocity;
	}

	bool isOnSpot( int index )
	{
		Vector3 offset = _pins[index].transform.localPosition - _spots[index];
		offset.y = 0;

		return offset.magnitude <= STAND_DISTANCE;
	}

	bool isStanding( int index )
	{
		return _pins[index].gameObject.activeSelf && isOnSpot( index );
	}

	public int getPinBitmask()
	{
		int bitmask = 0;

		for( int i = 0; i < _pins.Length; i++ )
		{
			if( isStanding( i ) )
			{
				bitmask |= 1 << i;
			}
		}

		return bitmask;
	}

	/// <summary>
	/// Takes away the fallen pins and returns the standing ones; clearCount is every pin down
	/// since the rack was last set, so on a second roll it includes the first roll's pins.
	/// </summary>
	public int organizationPin( out int clearCount )
	{
		int bitmask = getPinBitmask();
		clearCount = 0;

		for( int i = 0; i < _pins.Length; i++ )
		{
			if( ( ( bitmask >> i ) & 1 ) == 0 )
			{
				_pins[i].gameObject.SetActive( false );
				clearCount++;
			}
		}

		_isThrowing = false;

		return bitmask;
	}

	public bool isClearAllPins()
	{
		return getPinBitmask() == 0;
	}

	public void resetPin()
	{
		_isThrowing = false;

		for( int i = 0; i < _pins.Length; i++ )
		{
			_pins[i].gameObject.SetActive( true );
			_pins[i].transform.localPosition = getSpot( i );
			_pins[i].transform.localEulerAngles = _angles[i];
			_pins[i].velocity = Vector3.zero;
			_pins[i].isKinematic = false;
			_hitTimes[i] = -1;
		}
	}

	/// <summary>
	/// Scales the pins and lifts them so that they still stand on the lane.
	/// </summary>
	public void setScale( float scale )
	{
		_scale = scale;

		for( int i = 0; i < _pins.Length; i++ )
		{
			_pins[i].transform.localScale = _scales[i] * scale;

			Vector3 position = _pins[i].transform.localPosition;
			position.y = getSpot( i ).y;
			_pins[i].transform.localPosition = position;
		}
	}

	Vector3 getSpot( int index )
	{
		Vector3 spot = _spots[index];
		spot.y *= _scale;

		return spot;
	}

	public void setBonusPin( int bitmask )
	{
		for( int i = 0; i < _pins.Length; i++ )
		{
			Renderer renderer = _pins[i].GetComponent<Renderer>();
			if( renderer != null )
			{
				renderer.material.color = ( ( bitmask >> i ) & 1 ) == 1 ? _bonusColor : _colors[i];
			}
		}
	}

	public void changedSound( bool isSound )
	{
		for( int i = 0; i < _pins.Length; i++ )
		{
			AudioSource audio = _pins[i].GetComponent<AudioSource>();
			if( audio != null )
			{
				audio.mute = !isSound;
			}
		}
	}

	/// <summary>
	/// Writes each pin's hit time (0 if it was never hit) and whether it stands, for the packet
	/// sent to the opponent.
	/// </summary>
	public void setPinInfo()
	{
		for( int i = 0; i < _pins.Length; i++ )
		{
			GameManager.Instance._sendPinInfo[i]._delayTime = _hitTimes[i] < 0 ? 0 : _hitTimes[i];
			GameManager.Instance._sendPinInfo[i]._isKinematic = isStanding( i );
		}
	}
}
