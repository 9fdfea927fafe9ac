using UnityEngine;

/// <summary>
/// The camera that shows the opponent's throw, following the ball from behind while it looks.
/// </summary>
public class SubCameraController : MonoBehaviour
{
	public Camera _camera;

	[SerializeField]
	private Transform _target;
	[SerializeField]
	private Vector3 _startPosition;
	[SerializeField]
	private Vector3 _offset = new Vector3( 0, 2, -6 );

	private bool _isLookAt = false;

	void Update()
	{
		if( !_isLookAt )
		{
			return;
		}

		_camera.transform.position = _target.position + _offset;
	}

	public void reset()
	{
		_isLookAt = false;
		_camera.transform.position = _startPosition;
	}

	public void setLookAt( bool isLookAt )
	{
		_isLookAt = isLookAt;
	}
}
