using System.Collections;
using UnityEngine;

/// <summary>
/// The intro flight of the main camera from above the pins back to the ball before each frame.
/// </summary>
public class CameraMove : MonoBehaviour
{
	private const float MOVE_TIME = 2f;

	[SerializeField]
	private Camera _camera;
	[SerializeField]
	private Vector3 _startPosition;
	// The ball's camera spot, where MoveBall.reset puts the main camera.
	[SerializeField]
	private Vector3 _endPosition;

	private bool _isMoving = false;

	public void camStart()
	{
		// The ball waits through the flight and the frame notice; showBoxSelect readies it.
		Game.Instance._ball.ballStatus = MoveBall.BallStatus.STAND_BY;
		StopCoroutine( "moveCamera" );
		StartCoroutine( moveCamera() );
	}

	public void skip()
	{
		if( !_isMoving )
		{
			return;
		}

		StopCoroutine( "moveCamera" );
		endMove();
	}

	IEnumerator moveCamera()
	{
		_isMoving = true;
		float time = 0;

		while( time < MOVE_TIME )
		{
			_camera.transform.position = Vector3.Lerp( _startPosition, _endPosition, time / MOVE_TIME );
			yield return null;
			time += Time.deltaTime;
		}

		endMove();
	}

	void endMove()
	{
		_isMoving = false;
		_camera.transform.position = _endPosition;
		Game.Instance.setFrameNotice();
	}
}
