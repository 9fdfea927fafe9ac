using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The computer opponent's route down the lane, as waypoints that MoveBall turns into Bezier
/// segments of COMPUTER_SPLIT_TIME each.
/// </summary>
public class Computer : MonoBehaviour
{
	/// <summary>
	/// x of pins 1 to 10 on the rack.
	/// </summary>
	private static readonly float[] PIN_X = { 0f, -0.75f, 0.75f, -1.5f, 0f, 1.5f, -2.25f, -0.75f, 0.75f, 2.25f };

	private const float HEAD_PIN_Z = 90f;
	/// <summary>
	/// Between the head pin and pin 3.
	/// </summary>
	private const float POCKET_X = 0.3f;
	private const float SPREAD = 0.35f;
	private const float MAX_X = 2f;
	/// <summary>
	/// Four waypoints make three segments of 1.4 s over 90 units, close to a player's speed of 20.
	/// </summary>
	private const int WAYPOINT_COUNT = 4;

	public List<Vector3> getLine( bool isFirstRoll, float y )
	{
		float targetX = isFirstRoll ? POCKET_X : getStandingPinsX();
		targetX = Mathf.Clamp( targetX + Random.Range( -SPREAD, SPREAD ), -MAX_X, MAX_X );

		float startX = Random.Range( -1f, 1f );

		List<Vector3> line = new List<Vector3>();

		for( int i = 0; i < WAYPOINT_COUNT; i++ )
		{
			float t = (float)i / ( WAYPOINT_COUNT - 1 );
			line.Add( new Vector3( Mathf.Lerp( startX, targetX, t ), y, HEAD_PIN_Z * t ) );
		}

		return line;
	}

	/// <summary>
	/// The mean x of the pins still standing in Game.pinBitmask.
	/// </summary>
	private float getStandingPinsX()
	{
		int bitmask = Game.Instance.pinBitmask;
		float sum = 0;
		int count = 0;

		for( int i = 0; i < PIN_X.Length; i++ )
		{
			if( ( ( bitmask >> i ) & 1 ) == 1 )
			{
				sum += PIN_X[i];
				count++;
			}
		}

		if( count == 0 )
		{
			return 0;
		}

		return sum / count;
	}
}
