/*
 * Moves a bowling ball and a mirrored twin ball through aiming, throwing and rolling. While the
 * status is STOP, touch drags lift the ball along a back-swing Bezier curve and slide it sideways,
 * and a far enough pull launches it. While moving, FixedUpdate does one of three things: it
 * follows an AI route made of Bezier segments, plays back recorded samples, or steers the
 * rigidbody from device tilt. Update makes the main camera follow the ball. Collision and trigger
 * callbacks handle ground hops, the gutter, speed-up zones and the pin sound. reset puts every
 * flag, route and body back to the throw-ready state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MoveBall : MonoBehaviour
{
	/// <summary>
	/// FixedUpdate spins the ball in any state except STOP but moves it only in MOVE; touch input
	/// aims the ball in STOP and steers it in every other state.
	/// </summary>
	public enum BallStatus
	{
		STAND_BY,
		MOVE,
		STOP
	}

	private BallStatus _ballStatus = BallStatus.STOP;
	public BallStatus ballStatus { get { return _ballStatus; } set { _ballStatus = value; } }

	private Rigidbody _rBody;
	private float curX;
	private float curX2;
	/// <summary>
	/// Previous local position, used to derive the AI travel direction and as scratch space while
	/// aiming.
	/// </summary>
	private Vector3 _position;
	private Vector3 _velocity = Vector3.zero;
	/// <summary>
	/// Direction of the last AI curve step; once the curve segments run out, the ball keeps moving
	/// along it at _speed.
	/// </summary>
	private Vector3 _vectorNormalize;
	/// <summary>
	/// Forward speed saved when the ball leaves the ground, restored when it lands again.
	/// </summary>
	private float _lastVelocityZ;

	[SerializeField]
	private Vector3 _cameraPosition = Vector3.zero;					// 카메라 위치

	[SerializeField]
	public float _size = 1;											// 사이즈 1
	[SerializeField]
	private float _speed = 20;										// 속도 20

	private Vector3 _lastPosition = Vector3.zero;
	/// <summary>
	/// Positions sampled by printFoot during a multiplayer throw, handed to GameManager in
	/// stopBall.
	/// </summary>
	private List<Vector3> _posList = new List<Vector3>();
	[SerializeField]
	private List<Vector3> _list = new List<Vector3>();
	/// <summary>
	/// Seconds spent on each AI Bezier segment.
	/// </summary>
	private const float COMPUTER_SPLIT_TIME = 1.4f;
	/// <summary>
	/// Spacing in seconds of recorded samples and of replay interpolation; it is also used as a
	/// divisor for aiming drags and a factor for forward spin.
	/// </summary>
	private const float MULTI_SPLIT_TIME = 0.2f;

	public float _accelerator = 25f;								// 이동값
	[SerializeField]
	private Transform _createPosition;								// 생성 위치
	[SerializeField]
	private BallPower _ballPower;
	[SerializeField]
	private BallPower _twinBallPower;
	public Rigidbody _twinBall;
	private Vector3 _velocity_twin = Vector3.zero;
	
	private bool _isControl;										// 조종 중인가?
	private float _moveX;											// 현재 볼 X(코르덴향) -3.5~3.5 까지
	private bool _isAI;												// AI인가?
	private bool _isReplay;											// 리플레이중?
	private int _count;												// 돌아가는 카운트(리플레이,AI에서 사용)

	[SerializeField]
	private Vector3[] _backSwing = new Vector3[3];					// 시작 위치값들
	[SerializeField]
	private Vector3[] _backSwingBig = new Vector3[3];				// 시작 위치값들
	
	public bool _isGutter;

	private float _time;											// Time.Time
	private float _totalTime;
	private float _backSwingHeight;

	/// <summary>
	/// Cap for doubled forward speed; it only shrinks inside setSpeedUp. int.MaxValue means no
	/// speed-up has happened yet.
	/// </summary>
	private float _speedUpLimit = int.MaxValue;
	/// <summary>
	/// Speed-up triggers entered minus delayed exits; speed returns to normal only when this falls
	/// back to zero.
	/// </summary>
	private int _speedUpLevel = 0;
	public AudioSource _audio;

	[SerializeField]
	private AudioClip _soundPin;
	private bool _isPinSoundAble = true;
	[SerializeField]
	private AudioClip _soundBallThrow;
	[SerializeField]
	private AudioClip _soundBallRoll;
	[SerializeField]
	private AudioClip _soundBallGutter;
	[SerializeField]
	private AudioClip _soundBallGutterRoll;

	[SerializeField]
	private Texture[] _ballTexture = new Texture[10];

	private void OnEnable()
	{
		// Unsubscribed in OnDisable, so an inactive ball ignores touches.
		InputManager.Instance.touchEvent += touch;
	}

	private void OnDisable()
	{
		InputManager.Instance.touchEvent -= touch;
	}

	// Use this for initialization
	void Start ()
	{
		_audio.mute = !PlayerInfo.Instance.IsSound;
		_rBody = gameObject.GetComponent<Rigidbody>();					// 리지드바디 가져오기
		_position = gameObject.transform.localPosition;					// 위치값 초기화
		_size = gameObject.transform.localScale.x;						// 스케일값 초기화
		_time = 1;														// 타임 초기화
		
		// reset(false) leaves the camera alone; _speedUpLimit is set after it because reset sets
		// it back to int.MaxValue.
		reset(false);													// 기초값 셋팅
		ballStatus = BallStatus.STOP;									// 정지상태

		_speedUpLimit = _speed * 2;

		// Any player other than 1 shows the opponent's ball type.
		if (Game.Instance.currentPlayer != 1)
		{
			ballChanged(GameManager.Instance.enemyBallType);
		}
		else
		{
			ballChanged(PlayerInfo.Instance.equipBall);
		}
	}

	/// <summary>
	/// Updates the ball.
	/// </summary>
	private void FixedUpdate ()
	{
		if (ballStatus != BallStatus.STOP)
		{
			// Spin angle is distance travelled divided by the radius (size/2), in degrees. Forward
			// spin is scaled by 0.2 and grows with z. Example: size 1, moving 0.5 in z gives 1 rad
			// ≈ 57.3°, times 0.2 ≈ 11.5°, times 1.5 at z = 30 ≈ 17.2°.
			float tempX = (transform.position.z - _lastPosition.z) / (_size * 0.5f) * Mathf.Rad2Deg * MULTI_SPLIT_TIME;
			float tempY = (transform.position.x - _lastPosition.x) / (_size * 0.5f) * Mathf.Rad2Deg;

			tempX *= (1 + transform.position.z / 60);
	
			transform.Rotate(new Vector3(tempX, 0, -tempY), Space.World);
			// The twin gets the opposite sideways spin because it travels mirrored in x.
			_twinBall.transform.Rotate(new Vector3(tempX, 0, tempY), Space.World);
			_lastPosition = transform.position;
		}

		if (_ballStatus != BallStatus.MOVE)												// 볼이 정지상태면 아무 계산하지말고 빠져나오기
		{
			return;
		}

		_time += Time.deltaTime;
		if (_isAI == true)																// AI조작일때
		{
			if (_list.Count == 0)
			{
				return;
			}
			
			// Every 1.4 s moves on to the next segment, and _time keeps the leftover so the next
			// curve starts part-way through.
			if (_time >= COMPUTER_SPLIT_TIME)											// 타임이 다 되었으면
			{
				_time -= COMPUTER_SPLIT_TIME;											// 타임 초기화 해주고															
				_count++;																// 카운트도 증가
			}

			// For N route points, _list holds 4N−6 entries, so (Count−6)/4 = N−3. Segment 0 is
			// quadratic, segments 1..N−3 are cubic, segment N−2 is the final quadratic, and any
			// later count moves in a straight line. Example: N = 5 gives Count 14: cubic for
			// counts 1–2, final curve at 3, straight from 4.
			if (_count >= ((_list.Count - 6) / 4) + 2)									// 처음과 끝 위치를 제외한 카운트보다 낮으면 예외처리된 구간 
			{
				_rBody.MovePosition(transform.localPosition +
					_vectorNormalize * (_speed * Time.deltaTime));						// 예외구간의 경우 정해진 방향으로 강체 이동
			}
			else																		// 반대일경우
			{
				if (_count == 0)														// 시작처리
				{
					Vector3[] pos = { _list[0], _list[1], _list[2] };					// 베지어커브 곡선을 만들기위해 3개의 좌표를 Vector3 배열에 저장
					gameObject.transform.localPosition = Bezier.GetPosition(pos, pos.Length - 1, _time / COMPUTER_SPLIT_TIME);
																						// 베지어커브를 이용하여 AI가 정상경로(속도 균일)를 따라 이동
				}
				else if (_count < ((_list.Count - 6) / 4) + 1)							// 중간부분
				{
					// Segment k reads the four-entry group that starts at index 4k−1: point,
					// outgoing control, incoming control, next point.
					Vector3[] pos = { _list[(_count - 1) * 4 + 3], _list[(_count - 1) * 4 + 4],
						_list[(_count - 1) * 4 + 5], _list[(_count - 1) * 4 + 6] };		// 베지어커브 곡선을 만들기 위해 4개의 좌표를 Vector3 배열에 저장
					gameObject.transform.localPosition = Bezier.GetPosition(pos, pos.Length - 1, _time / COMPUTER_SPLIT_TIME);
																						// 베지어커브를 이용하여 AI가 정상경로(속도 균일)를 따라 이동
				}
				else																	// 마지막 부분
				{
					Vector3[] pos = { _list[_list.Count - 3], _list[_list.Count - 2], _list[_list.Count - 1] };
																						// 베지어커브 곡선을 만들기 위해 3개의 좌표를 Vector3 배열에 저장
					_rBody.MovePosition(Bezier.GetPosition(pos, pos.Length - 1, _time / COMPUTER_SPLIT_TIME));
																						// 베지어커브를 이용하여 AI가 정상경로(속도 균일)를 따라 이동
				}

				// The direction is only refreshed when z changed, so a sideways-only step keeps
				// the previous heading.
				if (transform.position.z != _position.z)								// Z축 이동중일 경우, 방향벡터 계산
				{
					_vectorNormalize = Vector3.Normalize(transform.position - _position);			// 경로처리시 사용될 방향벡터 계산
				}
				_position = gameObject.transform.localPosition;
			}

			return;
		}

		if (_isReplay == true)														// 리플레이 진행 시
		{
			if (_list.Count <= 0)
			{
				return;
			}

			// A loop rather than an if, so a long frame can skip several samples. Example: _time
			// 0.45 advances _count by 2 and leaves 0.05, which is 25% of the way to the next
			// sample.
			while (_time >= MULTI_SPLIT_TIME)
			{
				_time -= MULTI_SPLIT_TIME;
				_count++;
			}
			
			// After the last pair, the ball stops being moved but stays in MOVE.
			if (_list.Count > (_count + 1))
			{
				_rBody.MovePosition(Vector3.Lerp(_list[_count], _list[_count + 1], _time / MULTI_SPLIT_TIME));
			}
			return;
		}

		_velocity = _rBody.velocity;
		_velocity_twin = _twinBall.velocity;

		// A backward-moving ball is marked stopped, but the rest of this step still writes the
		// velocities.
		if (_velocity.z < 0)
		{
			stopBall();
		}

		// In the gutter, sideways velocity is zeroed so the ball runs straight.
		if (_isGutter == true)
		{
			_velocity. x = 0;
		}
		else
		{
			if (_isControl == true)
			{
				// Tilt steering adds _moveX (kept within ±3.5 by setX), scaled by the step time,
				// to sideways speed each step.
				_velocity.x = _velocity.x + (_moveX * Time.deltaTime);
			}
		}

		// Extra downward pull of 1.5 per fixed step, on top of the rigidbody's own gravity.
		_velocity.y = _velocity.y - 1.5f;

		// The twin mirrors sideways motion and copies vertical and forward motion.
		_velocity_twin.x = -_velocity.x;
		_velocity_twin.y = _velocity.y;
		_velocity_twin.z = _velocity.z;

		_rBody.velocity = _velocity;
		_twinBall.velocity = _velocity_twin;

		if(Game.Instance.ingameUI._tutorialPopup.gameObject.activeSelf)
		{
			if(transform.localPosition.z > 60f)
			{
				Game.Instance.ingameUI.setTutorialStep(TutorialPopup.TUTORIAL_STEP.NONE);
			}
		}

		// Called on every fixed step while forward speed stays below 8.
		if(_velocity.z < 8f)
		{
			Game.Instance.onFinishLine();
		}
		_totalTime += Time.deltaTime;
	}

	private void OnGUI()
	{
	}

	private void Update()
	{
		if (Camera.main == null)
		{
			return;
		}
		if (ballStatus == BallStatus.MOVE && _isGutter == false)
		{
			Vector3 cameraPosition = Vector3.zero;
			// Camera x comes only from the offset, so it ignores the ball's sideways position; y
			// and z follow the ball.
			cameraPosition = _cameraPosition + new Vector3(0, transform.position.y, transform.position.z);		// 볼의 점프율만 제외하고 이동
			if (cameraPosition.x > 0.7f)
			{
				cameraPosition.x = 0.7f;
			}
			else if (cameraPosition.x < -0.7f)
			{
				cameraPosition.x = -0.7f;
			}

			// Eases the camera height toward half the ball size plus the offset height, by the
			// remaining gap times deltaTime each frame. Example: size 1 and ball y 1.5 give a gap
			// of −1, so a 0.02 s frame lowers it by 0.02.
			if (cameraPosition.y != (_size / 2) + _cameraPosition.y)						
			{
				cameraPosition.y += ((_size / 2) + _cameraPosition.y - cameraPosition.y) * Time.deltaTime;
			}
			// Forward camera travel is capped at 83 past the offset on bonus stages and 98 (35 ×
			// 2.8) otherwise.
			if (GameManager.Instance.isBonusStage)
			{
				if (cameraPosition.z > 83f + _cameraPosition.z)
				{
					cameraPosition.z = 83f + _cameraPosition.z;
				}
			}
			else
			{
				if (cameraPosition.z > (35 * 2.8f) + _cameraPosition.z)
				{
					cameraPosition.z = (35 * 2.8f) + _cameraPosition.z;
				}
			}

			if (Camera.main != null)
			{
				Camera.main.transform.position = cameraPosition;
			}

			// Reads tilt every frame while rolling; ballControl ignores the touch arguments, so
			// zeros are passed.
			ballControl(TouchPhase.Began, 0, 0, 0, 0, 0);
		}
		else if (_isGutter == true)
		{
			// The coroutine's first step already moves the camera off x 0, because it runs up to
			// its first yield inside StartCoroutine, so it is not started twice.
			if (Camera.main.transform.position.x == 0)
			{
				StartCoroutine(gutterCameraMove());
			}
		}
	}

	/// <summary>
	/// Over one second, slides the camera to x ±3.25 on the side opposite the ball, yaws it 8° back
	/// toward the lane, and pushes it forward by the offset z. A ball at x &gt; 0 gives x −3.25 and
	/// yaw +8.
	/// </summary>
	private IEnumerator gutterCameraMove()
	{
		float time = 0;
		float percent = 0f;

		Vector3 originPos = Camera.main.transform.position;
		Vector3 originRotate = Camera.main.transform.localEulerAngles;
		Vector3 targetPos = new Vector3(0, originPos.y, originPos.z + _cameraPosition.z);
		Vector3 targetRotate = new Vector3(originRotate.x, originRotate.y, originRotate.z);

		if (transform.position.x > 0)
		{
			targetPos.x = -3.25f;
			targetRotate.y = 8f;
		}
		else
		{
			targetPos.x = 3.25f;
			targetRotate.y = -8f;
		}

		while (true)
		{
			time += Time.deltaTime;
			percent = time / 1f;	// 시간으로 나눔
			// Clamping makes the last frame land exactly on the target before the loop exits.
			if (percent > 1f)
			{
				percent = 1f;
			}

			Camera.main.transform.position = Vector3.Lerp(originPos, targetPos, percent);
			Camera.main.transform.localEulerAngles = Vector3.Lerp(originRotate, targetRotate, percent);

			if (time > 1f)
			{
				break;
			}

			yield return new WaitForEndOfFrame();
		}
	}

	private void setReplay()
	{
		_isReplay = true;
		// Starting at 0 rather than reset's 1 makes the first segment begin at its start.
		_time = 0;
	}

	private void setFollowRoute()
	{
		_isAI = true;
		_time = 0;
	}

/// <summary>
/// 베지어 곡선 만들기(미리 정해진 경로 이동 할 때)
/// 베지어 곡선(원하는 각도에 따라 곡선의 위태를 변경)
/// </summary>
/// <param name="position">Position.</param>
	private void setBezierPoints(List<Vector3> position)
	{
		_list.Clear();
		_list.Add(position[0]);

		Vector3[] nextPoints = getControlPosition(position[1], position[0], position[2]);
		/// 2번째 좌표, 1번쨰 좌표, 3번째 좌표를 이용해 곡선의 컨트롤 좌표를 구함

		_list.Add(nextPoints[0]);
		_list.Add(position[1]);
		for (int i = 1; i < position.Count - 2; i++)
		/// 베지어 커브를 만들기 위해 컨트롤 좌표를 계속 연산하여 2차 베지어 곡선을 만듬
		/// 경로의 시작, 끝 좌표는 y축이 똑같으므로 중간 좌표는 z축을 계산하여 추가해준다
		{
			_list.Add(position[i]);
			_list.Add(nextPoints[1]);
			// The outgoing control of point i is added before this call overwrites nextPoints with
			// point i+1's pair.
			nextPoints = getControlPosition(position[i + 1], position[i], position[i + 2]);
			_list.Add(nextPoints[0]);
			_list.Add(position[i + 1]);
		}

		_list.Add(position[position.Count - 2]);
		_list.Add(nextPoints[1]);
		_list.Add(position[position.Count - 1]);
	}

	/// <summary>
	/// Get Control Position
	/// </summary>
	/// <returns>The control position.</returns>
	/// <param name="current">Current.</param>
	/// <param name="forward">Forward.</param>
	/// <param name="backward">Backward.</param>
	private Vector3[] getControlPosition(Vector3 current, Vector3 forward, Vector3 backward)
	{
		float f = 0.5f; // 곡선 개형(반시계 방향으로 회전 0.75) (시계 방향으로 회전 0.35)
		Vector3[] controlPoint = new Vector3[2];
		float f1 = Vector3.Distance(current, forward);
		float f2 = Vector3.Distance(current, backward);
		float f4 = f1 / (f1 + f2);
		float f5 = f2 / (f1 + f2);
		Vector3 vector3 = backward - forward;

		float fx1 = current.x - f4 * vector3.x * f;
		float fy1 = current.y - f4 * vector3.y * f;
		float fz1 = current.z - f4 * vector3.z * f;

		float fx2 = current.x + f5 * vector3.x * f;
		float fy2 =	current.y + f5 * vector3.y * f;
		float fz2 =	current.z + f5 * vector3.z * f;

		controlPoint[0].x = fx1;
		controlPoint[0].y = fy1;
		controlPoint[0].z = fz1;

		controlPoint[1].x = fx2;
		controlPoint[1].y = fy2;
		controlPoint[1].z = fz2;

		return controlPoint;
	}
	
	public void reset(bool isResetCamera = true)
	{
        
		ballStatus = BallStatus.STOP;																// 볼 상태
		_isAI = false;																				// AI플레이상태 여부
		_isReplay = false;																			// 레플레이 여부
		_isGutter = false;																			// 거터일때인가?
		_isControl = false;
		_moveX = 0;																					// 코드렌향 진행상황
		_count = 0;																					// 카운트
		_time = 1;																					// 초기시간 1(2배속)
		_totalTime = 0;
		_lastVelocityZ = 0;
		_speedUpLimit = int.MaxValue;
		_speedUpLevel = 0;
		_list.Clear();
		_posList.Clear();
		_ballPower.reset();

		_twinBallPower.reset();
		// Both balls return to the spawn point; setTwinBall mirrors the twin's x when it is
		// enabled.
		gameObject.transform.position = _createPosition.position;
		_twinBall.transform.position = _createPosition.position;

		if (isResetCamera == true && Camera.main != null)
		{
			Camera.main.transform.position = _createPosition.position + _cameraPosition;
			Camera.main.transform.localEulerAngles = new Vector3(6f, 0, 0);
		}

		_rBody.velocity = Vector3.zero;																// 이동속도 초기화
		_twinBall.velocity = Vector3.zero;

		// Kinematic bodies ignore physics until startBall turns it off.
		_rBody.isKinematic = true;																	// 볼 정지
		_twinBall.isKinematic = true;
		_vectorNormalize = Vector3.zero;
		_isPinSoundAble = true;
		// Ends printFoot, the gutter camera move, the AI pre-swing and any pending speed-down.
		StopAllCoroutines();
	}

	public void stopBall()
	{
		// Replaces GameManager's sample list with this throw's recording; the StopAllCoroutines
		// below also ends recording.
		GameManager.Instance._sendVector.Clear();
		GameManager.Instance._sendVector.AddRange(_posList);
		ballStatus = BallStatus.STOP;
		_lastVelocityZ = 0;
		StopAllCoroutines();
	}

	/// <summary>
	/// Starts the ball.
	/// </summary>
	public void startBall(float moveX)
	{
		Game.Instance.setLookSubcam(true);

		if (GameManager.Instance.gameMode == GameManager.GameModeType.MULTI 
			&& _isReplay == false && _isAI == false)
		{
			StartCoroutine(printFoot());
		}
		ballStatus = BallStatus.MOVE;
		_rBody.isKinematic = false;
		_twinBall.isKinematic = false;
		_backSwingHeight = 0;
		_moveX = 0;
		_rBody.velocity = new Vector3(moveX, 0, _speed);
		// An inactive twin keeps its velocity untouched.
		if (_twinBall.gameObject.activeSelf == true)
		{
			_twinBall.velocity = new Vector3(0, 0, _speed);
		}
		// Resets the spin reference so the first FixedUpdate doesn't turn the jump from the
		// back-swing pose into spin.
		_lastPosition = transform.position;

		Game.Instance.hideItemBox();
		Game.Instance.stopAlertTimer();

		_audio.PlayOneShot(_soundBallThrow);
		_audio.clip = _soundBallRoll;
		_audio.Play();

		if(Game.Instance.ingameUI._tutorialPopup.gameObject.activeSelf)
		{
			Game.Instance.ingameUI.setTutorialStep(TutorialPopup.TUTORIAL_STEP.TILT);
		}
		else
		{
			// 레벨 5까지는 튜토리얼
			if (GameManager.Instance.gameMode == GameManager.GameModeType.STAGE &&
				PlayerInfo.Instance.level <= 5 && Game.Instance.currentFrame == 0 && Game.Instance.currentRound == 0)
			{
				Game.Instance.showTiltTutorial();
			}
		}
	}

	/// <summary>
	/// Raises the ball by half the growth so its bottom stays put. Example: scale 1 to 2 lifts it
	/// 0.5. Shrinking does not lower it.
	/// </summary>
	public void setScale(float scale)
	{
		Vector3 pos = transform.localPosition;

		if (scale > _size)
		{
			pos.y += (scale - _size) * 0.5f;
		}

		transform.localPosition = pos;
		_size = scale;
		transform.localScale = new Vector3(_size, _size, _size);
		_twinBall.transform.localScale = new Vector3(_size, _size, _size);
	}

	public void setTwinBall(bool enable)
	{
		_twinBall.gameObject.SetActive(enable);

		if (enable == true)

		{
			Vector3 pos = transform.position;
			pos.x *= -1;
			_twinBall.transform.position = pos;
		}
	}

	public void setGhostBall(bool enable)
	{
		if (enable == true)
		{
			gameObject.layer = LayerMask.NameToLayer("GhostBall");
			GetComponent<MeshRenderer>().material.color = new Color(1f, 1f, 1f, 0.3921f);
		}
		else
		{
			gameObject.layer = LayerMask.NameToLayer("Ball");
			GetComponent<MeshRenderer>().material.color = Color.white;
		}
	}

	/// <summary>
	/// 컴퓨터 볼 투구전 뒤로 들어올리는 동작
	/// </summary>
	/// <returns>The before computer start.</returns>
	private IEnumerator moveBeforeAiStart()
	{
		if (_list.Count == 0)
		{
			yield break;
		}

		if (GameManager.Instance.isComputer && Game.Instance.currentRound == 0)
		{
			yield return new WaitForSeconds(5f);
		}

		bool isActionFinish = false;
		bool isMovePosition = true;
		float xPosTime = 0;
		float bezTime = 0;
		Vector3 currentPosition = new Vector3(0, _size * 0.5f, 0);
		float positionX = 0;
		bool isReverse = false;

		while (isActionFinish == false)
		{
			xPosTime += Time.deltaTime;
			bezTime += Time.deltaTime;

			if (isMovePosition == true)
			{
				if (xPosTime > 0.5f)
				{
					positionX = _list[0].x;
					isMovePosition = false;
				}
				else
				{
					positionX = Mathf.Lerp(_createPosition.position.x, _list[0].x, xPosTime / 0.5f);
				}
			}

			if (isReverse == true)
			{
				// Only a size of exactly 1 uses the normal curve; any other size uses the big one.
				if (_size == 1)
				{
					currentPosition = Bezier.GetPosition(_backSwing, 1 - (bezTime / 0.5f));
				}
				else
				{
					currentPosition = Bezier.GetPosition(_backSwingBig, 1 - (bezTime / 0.5f));
				}

				if (bezTime > 0.5f)
				{
					isActionFinish = true;
				}
			}
			else
			{
				if (_size == 1)
				{
					currentPosition = Bezier.GetPosition(_backSwing, bezTime / 0.5f);
				}
				else
				{
					currentPosition = Bezier.GetPosition(_backSwingBig, bezTime / 0.5f);
				}
				
				if (bezTime > 0.5f)
				{
					// Restarts the curve timer so the descent also takes 0.5 s.
					bezTime = 0;
					isReverse = true;
				}
			}

			currentPosition.x = positionX;
			transform.position = currentPosition;
			yield return null;
		}
		startBall(0);
	}

	public void startAi(List<Vector3> route)
	{
		// The flag and timer are set before the route is built, and the coroutine needs _list
		// filled.
		setFollowRoute();
		setBezierPoints(route);
		StartCoroutine(moveBeforeAiStart());
	}

	public void replay(List<Vector3> route)
	{
		setReplay();
		_list.Clear();
		// Replay uses the samples as they are, with no Bezier controls added.
		_list.AddRange(route);
		StartCoroutine(moveBeforeAiStart());
	}

	private void setSpeedUp()
	{
		// Doubles forward speed, but never above the lowest doubled value seen so far. Example:
		// entering at 20 sets the cap to 40; entering another zone at 40 would give 80, which is
		// clamped to 40.
		float speed = _rBody.velocity.z * 2;
		if (speed > _speedUpLimit)
		{
			speed = _speedUpLimit;
		}
		else
		{
			_speedUpLimit = speed;
		}
		_rBody.velocity = new Vector3(_rBody.velocity.x, _rBody.velocity.y, speed);
		_speedUpLevel++;
	}

	private IEnumerator setSpeedDown()
	{
		// Half a second after leaving a zone, one level is dropped. At zero, speed becomes half
		// the cap (the pre-boost speed) and is stored so ground landings keep it.
		yield return new WaitForSeconds(0.5f);
		_speedUpLevel--;
		if (_speedUpLevel <= 0)
		{
			_speedUpLevel = 0;
			_lastVelocityZ = _speedUpLimit * 0.5f;
			_rBody.velocity = new Vector3(_rBody.velocity.x, _rBody.velocity.y, _lastVelocityZ);
		}
	}

	public bool hasBezierData()
	{
		// True once an AI or replay route is loaded, until reset clears it.
		return _list.Count > 0;
	}

	public void ballChanged(int index)
	{
		// index selects one of the ten textures; both balls and both power components get the same
		// one.
		GetComponent<Renderer>().material.mainTexture = _ballTexture[index];
		_twinBall.GetComponent<Renderer>().material.mainTexture = _ballTexture[index];
		_ballPower.onChangeBall(index);
		_twinBallPower.onChangeBall(index);
	}

	void OnCollisionEnter(Collision other)
	{
		// On landing, forward speed returns to the value saved at takeoff. Sideways and vertical
		// speed come from the last FixedUpdate values.
		if (_ballStatus == BallStatus.MOVE && other.gameObject.layer == LayerMask.NameToLayer("Ground") && _lastVelocityZ > 0.1f)
		{
			_rBody.velocity = new Vector3(_velocity.x, _velocity.y, _lastVelocityZ);
		}

		if (other.gameObject.CompareTag("Gutter"))
		{
			_isGutter = true;
			Vector3 tempVelocity = _rBody.velocity;
			// Gutter speed is 1.2 × _speed, e.g. 24 with the default 20.
			tempVelocity.z = _speed * 1.2f;
			_rBody.velocity = tempVelocity;

			// 거터 소리 셋팅
			if (_audio.isPlaying == true)
			{
				_audio.Stop();
			}

			_audio.PlayOneShot(_soundBallGutter);
			_audio.clip = _soundBallGutterRoll;
			_audio.Play();
		}

		// Obstacles return before the pin check.
		if (other.gameObject.layer == LayerMask.NameToLayer("Obstacle"))
		{
			return;
		}

		if (other.gameObject.layer == LayerMask.NameToLayer("Pin"))
		{
			// Pin sound plays once per throw until reset re-enables it.
			if (_isPinSoundAble == true)
			{
				_isPinSoundAble = false;
				_audio.PlayOneShot(_soundPin, 0.3f);
			}
		}
	}

	private void OnCollisionExit (Collision other)
	{
		if (_ballStatus == BallStatus.MOVE && other.gameObject.layer == LayerMask.NameToLayer("Ground"))
		{
			// Uses the speed from the last FixedUpdate, not the contact's velocity.
			_lastVelocityZ = _velocity.z;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.CompareTag("SpeedUp"))
		{
			setSpeedUp();
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.CompareTag("SpeedUp"))
		{
			StartCoroutine(setSpeedDown());
		}
	}

	/// <summary>
	/// Player 4 gets no control, only an alert on touch start. In STOP, drags aim the ball;
	/// otherwise input goes to tilt steering.
	/// </summary>
	private void touch(TouchPhase phase, int id, float x, float y, float dx, float dy)
	{
		if (Game.Instance.currentPlayer == 4)
		{
			if (phase == TouchPhase.Began)
			{
				Game.Instance.ingameUI.controlDisableAlert();
			}
			return;
		}

		if (ballStatus == BallStatus.STOP)													// 볼 동작 처리
		{
			if (phase == TouchPhase.Ended)
			{
				// On release only players 1 and 2 have the swing height clamped to 0..1.
				if (Game.Instance.currentPlayer == 1 || Game.Instance.currentPlayer == 2)
				{
					if (_backSwingHeight > 1)												// 애니메이션(시작 자세) 최대치 한정
					{
						_backSwingHeight = 1;
					}
					else if (_backSwingHeight < 0)											// 애니메이션(시작 자세) 최소치 한정
					{
						_backSwingHeight = 0;
					}
				}
			}
			else
			{
				// Each drag changes the swing height by dy × 5. Example: dy −0.1 raises it by 0.5.
				// Values in 0..1 follow the back-swing curve, above 1 are held at 1, and below 0
				// pull the ball back along the floor.
				_backSwingHeight -= dy / MULTI_SPLIT_TIME;
            	Vector3 pos = Vector3.zero;
				if (_backSwingHeight > 1)												// 애니메이션(시작 자세) 최대치 한정
				{
					_backSwingHeight = 1;
					if (_size == 1)
					{
						pos = Bezier.GetPosition(_backSwing, _backSwingHeight);
					}
					else
					{
						pos = Bezier.GetPosition(_backSwingBig, _backSwingHeight);

					}
				}
				else if (_backSwingHeight >= 0)
				{
					if (_size == 1)
					{
						pos = Bezier.GetPosition(_backSwing, _backSwingHeight);			// 터치하는지 만큼 높이 조정해서 베지어
					}
					else
					{
						pos = Bezier.GetPosition(_backSwingBig, _backSwingHeight);			// 터치하는지 만큼 높이 조정해서 베지어
					}
				}

				if (_backSwingHeight >= 0)
				{
					transform.position = new Vector3(transform.position.x, pos.y, pos.z);
				}
				else
				{
					// Below zero the ball sits on the floor at z = −height, which Lerp limits to
					// 1.
					transform.position = new Vector3(transform.position.x, _size * 0.5f, Mathf.Lerp(0, 1, -_backSwingHeight));
				}

				_position = transform.localPosition;
				// Sideways aim moves by dx × 4 and is kept within ±1.4; the twin mirrors it.
				_position.x = _position.x + (dx * 4);
				if (_position.x < -1.4f)													// 볼 왼쪽 최대치 -1.4
				{
					_position.x = -1.4f;
				}

				if (_position.x > 1.4f)
				{																			// 볼 오른쪽 오른쪽 최소치 1.4
					_position.x = 1.4f;
				}
				transform.localPosition = _position;										// 볼 포지션값 업데이트

				if (_twinBall.gameObject.activeSelf == true)
				{
					_twinBall.transform.localPosition = new Vector3(-_position.x, _position.y, _position.z);
											// 플레이 들어옴 <---------------------- 쌍둥이 볼도 볼포지션 만큼 같이 이동
				}

				// Pulling past −0.5 launches the ball with sideways speed dx × 70, clamped to ±7.
				// Example: dx 0.05 gives 3.5.
				if (_backSwingHeight < -0.5f)
				{
					float xVel = dx * 20 * 3.5f;
					if (xVel > 7f)
					{
						xVel = 7f;
					}
					else if (xVel < -7f)
					{
						xVel = -7f;
					}
					startBall(xVel);
					ballStatus = BallStatus.MOVE;
				}
			}

			if(Game.Instance.ingameUI._tutorialPopup.gameObject.activeSelf)
			{
				if(phase == TouchPhase.Began)
					Game.Instance.ingameUI.setTutorialStep(TutorialPopup.TUTORIAL_STEP.BALL_POSITION);
				else if(phase == TouchPhase.Ended)
					Game.Instance.ingameUI.setTutorialStep(TutorialPopup.TUTORIAL_STEP.TOUCH);
			}
            
		}
		else																					// 볼 구르는 동작 처리
		{
			ballControl(phase, id, x, y, dx, dy);
		}
	}

	private void ballControl(TouchPhase phase, int id, float x, float y, float dx, float dy)
	{
		// Steering comes from the accelerometer, not from the touch values.
		curX2 = Input.acceleration.x;
		setX(Input.acceleration.x);
    }

	/// <summary>
	/// Only players 1 and 2 steer a moving ball. Tilt within ±0.1 turns steering off and zeroes
	/// _moveX. Beyond that, _moveX ramps at ±_accelerator per second (25 reaches 3.5 in 0.14 s) and
	/// is held within ±3.5.
	/// </summary>
	private void setX(float x)																	// 볼 조종
	{
		if (ballStatus == BallStatus.STOP)														// 공이 정지면 리턴
		{
			return;
		}

		if (Game.Instance.currentPlayer != 1 && Game.Instance.currentPlayer != 2)				// 싱글, 멀티 상태면 리턴
		{
			return;
		}
		curX = x;
		if(x <= -0.1f)
		{
			x = -_accelerator;
		}
		else
		{
			if (x < 0.1f)
			{
				_isControl = false;
				_moveX = 0f;
				return;
			}
			else
			{
				x = _accelerator;
			}
		}

		_isControl = true;
		_moveX += x * Time.deltaTime;														// 컨트롤러블일때 컨트롤링 되는 일종의 가속변수

		if (_moveX > 3.5f)																	// +3.5f(우측) -3.5f(좌측) 초과 방지 -> 거터를 벗어남
		{
			_moveX = 3.5f;
		}
		else if (_moveX < -3.5f)
		{
			_moveX = -3.5f;
		}
	}

	private IEnumerator printFoot()
	{
		// Samples every 0.2 s, the spacing replay interpolation uses, until stopBall or reset
		// stops all coroutines.
		while (true)
		{
			_posList.Add(gameObject.transform.position);
			yield return new WaitForSeconds(MULTI_SPLIT_TIME);
		}
	}
}
