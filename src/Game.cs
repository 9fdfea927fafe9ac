/*
 * Runs one bowling match in the scene. Start chooses the lane for the game mode, then either
 * resumes a saved match or sets up a fresh one, and hands control to the camera intro or a start
 * popup. A throw ends in skipRound, which stops the ball and runs organizeRound: this reads the
 * standing pins, appends a Score for the thrower and labels the result through checkPinState.
 * setNextRound then advances the round, and through turnOver the player and frame, until the last
 * frame decides the winner. pinBitmask holds one bit per standing pin and is shared by scoring,
 * bonus pins and the AI line. In stage and offline modes the state is written between turns to a
 * checksummed file that loadTemp reads back field by field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Game : MonoBehaviour
{
	/// <summary>
	/// Result labels that checkPinState stores in _lastSplitState and passes to the UI notice.
	/// ERROR is also the starting value, so a first spare is never reported as SPLIT_MADE.
	/// </summary>
	public enum SPLIT_TYPE
	{
		NONE = 0,
		GUTTER,
		MISS,
		BABY_SPLIT,
		BEAD_POST,
		BIG_FOUR,
		LILY,
		CHARLTY,
		CINNCINNATI,
		CLOTHES_LINE,
		DIME_STORE,
		GREEK_CHURCH,
		HEAVY_SPLIT,
		POISON_IVY,
		TOAD_EYE,
		DOUBLE_WOOD,
		BIG_FIVE,
		CHRISTMAS_TREE,
		SPLIT_MADE,
		SPARE,
		ALL_SPARE,
		ERROR,
		STRIKE,
		DOUBLE,
		TURKEY,
		FOUR_BAGGER,
		FIVE_BAGGER,
		SIX_BAGGER,
		SEVEN_IN_A_ROW,
		EIGHT_CONSECUTIVE_STRIKE,
		NINE_CONSECUTIVE_STRIKE,
		TEN_CONSECUTIVE_STRIKE,
		ELEVEN_CONSECUTIVE_STRIKE,
		PERFECT_GAME,
		OTHER_STRIKE,
	}

	/// <summary>
	/// Spare counters per side. Each spare adds one, and nothing here lowers them except loadTemp.
	/// checkPinState reports ALL_SPARE once a counter equals currentMaxFrame.
	/// </summary>
	private int _mySpareChains;
	private int _enemySpareChains;
	/// <summary>
	/// The chain counters count consecutive fresh-rack clears and drop to 0 when such a throw
	/// leaves pins standing. The count fields only ever grow, and getStrikeCount returns them.
	/// </summary>
	private int _myStrikeChains;
	private int _enemyStrikeChains;
	private int _myStrikeCount;
	private int _enemyStrikeCount;

	[SerializeField]
	private PinControl[] _pinControls;
	[SerializeField]
	public MoveBall _ball;
	[SerializeField]
	private Computer _computer;
	[SerializeField]
	private MapTools _mapTools;

	private UIIngame _ingameUI;
	/// <summary>
	/// The UI is found on first use and cached, so nothing may call this before a UIIngame exists
	/// in the scene.
	/// </summary>
	public UIIngame ingameUI
	{
		get
		{
			if (_ingameUI == null)
			{
				_ingameUI = FindObjectOfType<UIIngame>();
			}

			return _ingameUI;
		}
	}

	[SerializeField]
	private GameObject _gutterBlocker;
	
	[SerializeField]
	private GameObject _ground;

	public CameraMove _camMove;

	[SerializeField]
	private Camera _mainCam;
	[SerializeField]
	private SubCameraController _subCameraController;

	[SerializeField]
	private AudioClip _soundContinue;

	private static Game _instance;
	/// <summary>
	/// The instance is found lazily. OnDestroy clears it, so a reloaded scene looks up its own Game
	/// instead of keeping a destroyed one.
	/// </summary>
	public static Game Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = GameObject.FindObjectOfType<Game>();
			}

			return _instance;
		}
	}

	/// <summary>
	/// 1 is the local side. turnOver switches to 2 for the offline opponent and to 4 for the multi
	/// opponent. The value 4 gates the AI, the sub camera, items and tutorials.
	/// </summary>
	public int currentPlayer
	{
		get;
		set;
	}

	public int currentFrame
	{
		get;
		set;
	}

	/// <summary>
	/// This is the frame count the mode starts with. currentMaxFrame grows by one for each
	/// continue, and the two counts differ by the number of continues.
	/// </summary>
	public int defaultMaxFrame
	{
		get;
		set;
	}

	public int currentMaxFrame
	{
		get;
		set;
	}

	/// <summary>
	/// 0 is the first ball of a frame and 1 the second. The value 2 only lasts in the last frames,
	/// where setNextRound allows a third ball.
	/// </summary>
	public int currentRound
	{
		get;
		set;
	}

	/// <summary>
	/// Counts how many sides have finished the current frame. In two-sided modes turnOver advances
	/// the frame when this reaches 2.
	/// </summary>
	int currentTurn
	{
		get;
		set;
	}

	public int myBonusScore
	{
		get;
		set;
	}

	public int enemyBonusScore
	{
		get;
		set;
	}

	/// <summary>
	/// Bit i is set while pin i+1 stands. 1023 means bits 0 to 9 are all set, a full rack; 0 means
	/// every pin is down.
	/// </summary>
	public int pinBitmask
	{
		get;
		set;
	}

	/// <summary>
	/// Marks the pins that give a bonus point when they fall. organizeRound scores them and
	/// item_randomBonusPin sets or clears them.
	/// </summary>
	public int bonusPinBitmask
	{
		get;
		set;
	}

	/// <summary>
	/// One Score per throw, kept in order. Count-1 is the throw just recorded and Count-2 the throw
	/// before it, which scoring and setNextRound index directly.
	/// </summary>
	private List<Score> _myScore = new List<Score>();
	private List<Score> _enemyScore = new List<Score>();

	/// <summary>
	/// The label of the previous throw. checkPinState reads it to tell a converted split from a
	/// plain spare.
	/// </summary>
	private SPLIT_TYPE _lastSplitState = SPLIT_TYPE.ERROR;

	[SerializeField]
	private MultiTimer _multiTimer;
	
	/// <summary>
	/// True from the start of organizeRound until setNextRound. It stops a second skipRound from
	/// scoring the same throw twice.
	/// </summary>
	private bool _isOrganizing = false;

	public bool isTutorial
	{
		get;
		set;
	}

	/// <summary>
	/// The ball-change delegates are attached here and removed in OnDisable, so a disabled Game no
	/// longer swaps ball models.
	/// </summary>
	void OnEnable()
	{
		PlayerInfo.Instance.ballDelegate += changedBall;
		GameManager.Instance.enemyBallChange += changedEnemyBall;
	}

	void OnDisable()
	{
		PlayerInfo.Instance.ballDelegate -= changedBall;
		GameManager.Instance.enemyBallChange -= changedEnemyBall;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// Mode defaults are set before loadTemp so that saved values overwrite them. ingameUI.reset
	/// runs before the saved scores are pushed to the UI.
	/// </summary>
	void Start()
	{
		GameManager.Instance.continueCount = 0;

		InputManager.Instance.touchEvent += onTouch;
		InputManager.Instance.keyEvent += onKey;

		if( GameManager.Instance.gameMode == GameManager.GameModeType.MULTI )
		{
			currentPlayer = GameManager.Instance.startPlayer;
		}
		else
		{
			currentPlayer = 1;
		}
		currentFrame = 0;
		defaultMaxFrame = 5;
		currentMaxFrame = defaultMaxFrame;
		currentRound = 0;
		pinBitmask = 1023;

		string path = null;

		// Only stage and offline matches have a save file. Multi and PIN_100 always start fresh.
		if( GameManager.Instance.gameMode == GameManager.GameModeType.STAGE )
		{
			path = string.Format( "{0}{1}", Application.persistentDataPath, "/temp_stage.dat" );
		}
		else if( GameManager.Instance.gameMode == GameManager.GameModeType.OFFLINE )
		{
			path = string.Format( "{0}{1}", Application.persistentDataPath, "/temp_offline.dat" );
		}

		bool isLoadTemp = false;

		// A saved unfinished match, if present and whole, takes the place of fresh setup; path stays
		// null in other modes and File.Exists then returns false.
		if( File.Exists( path ) && loadTemp( path ) )
		{
			isLoadTemp = true;
		}
		else if( GameManager.Instance.gameMode == GameManager.GameModeType.STAGE )
		{
			_mapTools.loadStageData( PlayerInfo.Instance.level, GameManager.Instance.isBonusStage );
			_mapTools.loadFrameData( PlayerInfo.Instance.level, currentFrame, GameManager.Instance.isBonusStage );
		}
		else if( GameManager.Instance.gameMode == GameManager.GameModeType.PIN_100 )
		{
			_mapTools.removeAllBG();
			_mapTools.createBG(BGType.BG_Bonus1);
			_mapTools.createLane(LaneType.Lane_Bonus1);
			// PIN_100 is a one-frame game, so both frame limits are set to 1.
			defaultMaxFrame = 1;
			currentMaxFrame = defaultMaxFrame;
		}
		else if( GameManager.Instance.gameMode == GameManager.GameModeType.OFFLINE )
		{
			if( !isLoadTemp )
			{
				// Range with int bounds returns 0 to 4. The same index picks the background and
				// the lane, so the two always match.
				int temp = UnityEngine.Random.Range( 0, 5 );
				_mapTools.removeAllBG();
				_mapTools.createBG( (BGType)temp );
				_mapTools.createLane( (LaneType)temp );
			}
		}
		else
		{ //MULTI
			_mapTools.removeAllBG();
			_mapTools.createBG( (BGType)GameManager.Instance.multiBGInfo );
			_mapTools.createLane( (LaneType)GameManager.Instance.multiBGInfo );
		}
		
		ingameUI.reset();
		resetSubCam();

		// For each continue a frame box is added to the loaded match. For example, a default of 5
		// with a current limit of 7 adds 2 boxes before the saved scores are drawn.
		if( isLoadTemp )
		{
			for( int i = defaultMaxFrame; i < currentMaxFrame; i++ )
			{
				ingameUI.addFrameBox();
			}

			ingameUI.setScore( 1, _myScore );
			ingameUI.setScore( 2, _enemyScore );
		}

		// Multi waits on a start popup. The other modes go straight to the camera intro, and stage
		// modes first raise the stage alert.
		if( GameManager.Instance.gameMode == GameManager.GameModeType.MULTI )
		{
			if( GameManager.Instance.isKorVer )
			{
				UIManager.Instance.showPopup( "KorMultiStartPopup", 0, true );
			}
			else
			{
				UIManager.Instance.showPopup( "MultiStartPopup", 0, true );
			}
		}
		else
		{
			if( GameManager.Instance.gameMode == GameManager.GameModeType.STAGE || GameManager.Instance.gameMode == GameManager.GameModeType.PIN_100 )
			{
				ingameUI.setStageAlert(true);
			}
			
			startCamMove();
		}

		// The first stage level turns on the tutorial, which setPlayableBall shows once the ball
		// is ready.
		if( GameManager.Instance.gameMode == GameManager.GameModeType.STAGE && PlayerInfo.Instance.level == 1 )
		{
			isTutorial = true;
		}
	}

	public void stopAlertTimer()
	{
		if( _multiTimer != null )
		{
			_multiTimer.stopCheck();
		}
	}

	public void replay()
	{
		_ball.replay( GameManager.Instance._receiveVector );
	}

	/// <summary>
	/// Only a human multi opponent is fed from network data. A computer opponent is started by
	/// AIStart instead.
	/// </summary>
	void startMultiPlayer()
	{
		if( GameManager.Instance.gameMode != GameManager.GameModeType.MULTI )
		{
			return;
		}

		if( GameManager.Instance.isComputer )
		{
			return;
		}
		
		StartCoroutine( checkMultiData() );
	}

	/// <summary>
	/// Polls once per frame until the ball has a path. Each frame it takes at most one queued
	/// packet; a packet that fails the check is dropped, and the first valid one starts the replay
	/// and ends the loop. If the opponent turns into a computer meanwhile, AIStart takes over.
	/// </summary>
	IEnumerator checkMultiData()
	{
		while( !_ball.hasBezierData() )
		{
			if( GameManager.Instance.multiData.Count > 0 )
			{
				byte[] dequeueData = GameManager.Instance.multiData.Dequeue();
				if( isReplayDataValid( dequeueData ) )
				{
					startReplay( dequeueData );
					yield break;
				}
			}

			if( GameManager.Instance.isComputer )
			{
				AIStart();
			}
			
			yield return null;
		}
	}
	
	/// <summary>
	/// For example, 51 + 3 * 8 = 75 bytes passes with three points, while 74 fails because 23 bytes
	/// don't split into pairs.
	/// </summary>
	private static bool isReplayDataValid( byte[] data )
	{
		// 1 flag byte, then 10 pins of float delay + bool kinematic, then x/z float pairs
		const int headerLength = 1 + 10 * 5;
		return data != null && data.Length >= headerLength && ( data.Length - headerLength ) % 8 == 0;
	}

	/// <summary>
	/// Bits 1, 2, 4, 8 and 16 of the flag byte switch the five items on or off, and bit 32 asks for
	/// the round to be closed. Each pin takes a 4-byte float and a 1-byte bool, so index reaches 51
	/// before the path.
	/// </summary>
	void startReplay( byte[] data )
	{
		if( !isReplayDataValid( data ) )
		{
			return;
		}

		item_SizeUp( ( data[0] & 1 ) == 0 ? false : true );
		item_gutterBlocker( ( data[0] & 2 ) == 0 ? false : true );
		item_randomBonusPin( ( data[0] & 4 ) == 0 ? false : true );
		item_twinBall( ( data[0] & 8 ) == 0 ? false : true );
		item_ghostBall( ( data[0] & 16 ) == 0 ? false : true );

		int index = 1;

		for( int i = 0; i < 10; i++ )
		{
			float temp = BitConverter.ToSingle( data, index );
			index += 4;
			GameManager.Instance._receivePinInfo[i]._delayTime = temp;

			bool temp2 = BitConverter.ToBoolean( data, index );
			index++;
			GameManager.Instance._receivePinInfo[i]._isKinematic = temp2;
		}

		// When the skip bit is set, the round is closed through skipRound before the path is read,
		// and the path is still handed to the ball afterwards.
		if( ( data[0] & 32 ) != 0 )
		{
			Game.Instance.skipRound();
		}
		
		GameManager.Instance._receiveVector.Clear();

		// Every point is placed at half the ball's size on y, because only x and z travel in the
		// data.
		float z = _ball._size * 0.5f;

		// Reads while a full 8-byte pair remains. isReplayDataValid leaves no bytes over.
		while( index + 8 <= data.Length )
		{
			Vector3 v = Vector3.zero;

			var x = BitConverter.ToSingle( data, index );
			index += 4;
			v.x = x;
			v.y = z;

			x = BitConverter.ToSingle( data, index );
			index += 4;
			v.z = x;

			GameManager.Instance._receiveVector.Add( v );
		}

		_ball.replay( GameManager.Instance._receiveVector );
	}

	/// <summary>
	/// Called when the ball reaches the line. If the ball has already stopped, the round was closed
	/// by another path and nothing more happens.
	/// </summary>
	public void onFinishLine()
	{
		setLookSubcam( false );

		if( _ball.ballStatus == MoveBall.BallStatus.STOP )
		{
			return;
		}

		skipRound();
	}

	/// <summary>
	/// The ball and timer are stopped on every call. Only the first call per throw starts scoring,
	/// because _isOrganizing stays true until setNextRound.
	/// </summary>
	public void skipRound()
	{
		_ball.stopBall();

		if( _multiTimer != null )
		{
			_multiTimer.stopCheck();
		}
		
		if( !_isOrganizing )
		{
			StartCoroutine( organizeRound() );
			StartCoroutine( checkPinClear() );
		}
	}

	/// <summary>
	/// Takes 20 samples 0.1 s apart, about the 2 s that organizeRound waits, so the pin display
	/// follows the pins as they fall.
	/// </summary>
	IEnumerator checkPinClear()
	{
		for( int i = 0; i < 20; i++ )
		{
			int bitmask = 0;
			yield return new WaitForSeconds( 0.1f );
			for( int k = 0; k < _pinControls.Length; k++ )
			{
				bitmask |= _pinControls[k].getPinBitmask();
			}
			
			ingameUI.setPinVisualizer( bitmask );
		}
	}

	/// <summary>
	/// Waits for the pins to settle, one extra second in bonus and PIN_100 games. It then rebuilds
	/// pinBitmask from the pins, so it must finish before anything else reads the mask for this
	/// throw.
	/// </summary>
	IEnumerator organizeRound()
	{
		_isOrganizing = true;

		yield return new WaitForSeconds(2.0f);
		
		if( GameManager.Instance.isBonusStage || GameManager.Instance.gameMode == GameManager.GameModeType.PIN_100 )
		{
			yield return new WaitForSeconds(1.0f);
		}
		
		// The mask starts at zero, so only pins that report themselves standing set bits.
		pinBitmask = 0;
		
		int clearCount = 0;
		int totalClearCount = 0;
		for( int i = 0; i < _pinControls.Length; i++ )
		{
			pinBitmask |= _pinControls[i].organizationPin( out clearCount );
			totalClearCount += clearCount;
		}
		
		// Keeps the bonus pins that no longer stand. For example, bonus 0b101 with standing 0b100
		// gives 0b001, which the loop below counts as one point.
		int bonusBitmask = ~(pinBitmask) & bonusPinBitmask;
		
		int bonusScore = 0;

		for( int i = 0; i < 10; i++ )
		{
			int visualizer = bonusBitmask >> i;
			if( ( visualizer & 1 ) == 1 )
			{
				bonusScore++;
			}
		}
		
		Score temp = new Score();
		temp.frame = currentFrame;
		temp.round = currentRound;

		// totalClearCount is the sum of the counts reported by every pin on the current rack. When
		// the rack was not reset since the previous throw, that throw's count is subtracted. For
		// example, a first ball of 7 followed by a rack total of 9 records 2. After a previous 10
		// the rack is new, so the total is taken whole.
		if( currentPlayer == 1 )
		{
			myBonusScore += bonusScore;
			temp.bonusScore = bonusScore;

			if( currentRound == 1 )
			{
				if( _myScore[ _myScore.Count - 1 ].pinCount != 10 )
				{
					temp.pinCount = totalClearCount - _myScore[ _myScore.Count - 1 ].pinCount;
				}
				else
				{
					temp.pinCount = totalClearCount;
				}
			}
			else if( currentRound == 2 )
			{
				// In the third ball of the last frame the rack is new after a strike, or after two
				// balls making 10. For example, 10 then 4, with a rack total of 6, records 6 - 4 =
				// 2.
				if( _myScore[ _myScore.Count - 1 ].pinCount != 10 && _myScore[ _myScore.Count - 1 ].pinCount + _myScore[ _myScore.Count - 2].pinCount != 10 )
				{
					temp.pinCount = totalClearCount - _myScore[ _myScore.Count - 1 ].pinCount;
				}
				else
				{
					temp.pinCount = totalClearCount;
				}
			}
			else
			{
				temp.pinCount = totalClearCount;
			}
			
			_myScore.Add( temp );

			ingameUI.setScore( currentPlayer, _myScore );
		}
		else
		{
			enemyBonusScore += bonusScore;
			temp.bonusScore = bonusScore;

			if( currentRound == 1 )
			{
				if( _enemyScore[ _enemyScore.Count - 1 ].pinCount != 10 )
				{
					temp.pinCount = totalClearCount - _enemyScore[ _enemyScore.Count - 1 ].pinCount;
				}
				else
				{
					temp.pinCount = totalClearCount;
				}
			}
			else if( currentRound == 2 )
			{
				if( _enemyScore[ _enemyScore.Count - 1 ].pinCount != 10 && _enemyScore[ _enemyScore.Count - 1 ].pinCount + _enemyScore[ _enemyScore.Count - 2].pinCount != 10 )
				{
					temp.pinCount = totalClearCount - _enemyScore[ _enemyScore.Count - 1 ].pinCount;
				}
				else
				{
					temp.pinCount = totalClearCount;
				}
			}
			else
			{
				temp.pinCount = totalClearCount;
			}

			_enemyScore.Add( temp );

			ingameUI.setScore( currentPlayer, _enemyScore );
		}


		// checkPinState reads the Score just added, so it has to run after Add.
		ingameUI.setPinVisualizer( pinBitmask );
		
		checkPinState();
		
		if( GameManager.Instance.gameMode == GameManager.GameModeType.MULTI && currentPlayer == 1 )
		{
			for( int i = 0; i < _pinControls.Length; i++ )
			{
				_pinControls[i].setPinInfo();
			}
		}
		
		// The side's previous throw, or null on its very first throw. The notice uses it to show
		// the result.
		Score lastScore = null;

		if( currentPlayer == 1 )
		{
			if( _myScore.Count > 1 )
			{
				lastScore = _myScore[ _myScore.Count - 2 ];
			}
		}
		else
		{
			if( _enemyScore.Count > 1 )
			{
				lastScore = _enemyScore[ _enemyScore.Count - 2 ];
			}
		}

		// Bonus and PIN_100 games move on at once. Other games show a result notice and advance
		// later.
		if( GameManager.Instance.isBonusStage || GameManager.Instance.gameMode == GameManager.GameModeType.PIN_100 )
		{
			setNextRound();
		}
		else
		{
			ingameUI.setPinStateNotice( _lastSplitState, lastScore, temp, pinBitmask, currentPlayer == 1 ? _myStrikeChains : _enemyStrikeChains );
		}
		
		yield break;
	}

	/// <summary>
	/// Does nothing once the frame limit is reached. In multi the timer only runs on the local
	/// side's turns.
	/// </summary>
	public void setPlayableBall()
	{
		if( currentFrame >= currentMaxFrame )
		{
			return;
		}
		
		_ball.ballStatus = MoveBall.BallStatus.STAND_BY;
		
		AIStart();

		if( GameManager.Instance.gameMode == GameManager.GameModeType.MULTI && currentPlayer == 1 )
		{
			_multiTimer.gameObject.SetActive( true );
			_multiTimer.startCheck();
		}
		else if( _multiTimer != null )
		{
			_multiTimer.gameObject.SetActive( false );
		}

		ingameUI.setUIState( UIIngame.INGAME_UI_STAGE.BASE );
		ingameUI.showBoxSelect( true );

		if( PlayerInfo.Instance.isFirstIngame || isTutorial )
		{
			showTutorial();
		}
	}

	/// <summary>
	/// Decides whether the thrower gets another ball. Before the last default frame, a clear rack
	/// forces round 2, so a strike or a second ball ends the turn. For example, 7 then 2 ends the
	/// turn, 7 then 3 earns a third ball and 10 then 5 earns a third ball. Any third ball ends the
	/// turn.
	/// </summary>
	public void setNextRound()
	{
		_isOrganizing = false;
		
		ingameUI.setUIState( UIIngame.INGAME_UI_STAGE.BASE );

		currentRound++;
		
		bool isTurnOver = false;
		
		// The test uses defaultMaxFrame, so frames added by continues follow the last-frame rules.
		if( currentFrame < defaultMaxFrame - 1 )
		{
			if( pinBitmask == 0 )
			{
				currentRound = 2;
			}
			
			if( currentRound >= 2 )
			{
				isTurnOver = true;
			}
		}
		else
		{
			if( currentRound >= 2 )
			{
				if( currentRound > 2 )
				{
					isTurnOver = true;
				}
				else
				{
					int prevFramePin = currentPlayer == 1 ? _myScore[ _myScore.Count - 2 ].pinCount : _enemyScore[ _enemyScore.Count - 2 ].pinCount;
					
					if( ( pinBitmask != 0 && prevFramePin != 10 ) )
					{
						isTurnOver = true;
					}
				}
			}
		}
		
		// The rack is only restocked when every pin fell. resetPins may still refuse in a bonus
		// stage.
		if( pinBitmask == 0 )
		{
			resetPins();
		}
		
		sendMultiData();
		
		_ball.reset( true );
		
		if( !isTurnOver )
		{
			setPlayableBall();
		}
		
		resetItems();
		
		GameManager.Instance.isSkipRound = false;
		
		// Bonus and PIN_100 games hand over after every throw.
		if( isTurnOver || GameManager.Instance.isBonusStage || GameManager.Instance.gameMode == GameManager.GameModeType.PIN_100 )
		{
			turnOver();
		}
		else
		{
			AIStart();
		}
		
		// currentPlayer has already been switched by turnOver, so the model shown belongs to the
		// side about to throw.
		if( Game.Instance.currentPlayer != 1 )
		{
			_ball.ballChanged(GameManager.Instance.enemyBallType);
		}
		else
		{
			_ball.ballChanged(PlayerInfo.Instance.equipBall);
		}
		
		if( isTurnOver )
		{
			_multiTimer.gameObject.SetActive( GameManager.Instance.gameMode == GameManager.GameModeType.MULTI && currentPlayer == 1 );
		}
		
		resetSubCam();
		
		ingameUI.setVisibleFrame( currentFrame );
		ingameUI.resetForNextRound();

		// isWin is 1, -1 or 0 by comparing totals. A stage finished below stageScore1 offers a
		// continue, which adds one frame through continueGame.
		if( currentFrame >= currentMaxFrame )
		{
			int myScore = getTotalScore( 1 );
			int enemyScore = getTotalScore( 2 );

			if( myScore > enemyScore )
			{
				GameManager.Instance.isWin = 1;
			}
			else if( myScore < enemyScore )
			{
				GameManager.Instance.isWin = -1;
			}
			else
			{
				GameManager.Instance.isWin = 0;
			}

			if( GameManager.Instance.gameMode == GameManager.GameModeType.STAGE && getTotalScore( 1 ) < GameManager.Instance.stageScore1 )
			{
				UIManager.Instance.showPopup( "ContinuePopup", 0, true );
			}
			else
			{
				CytarenSdk.Instance.ShowInterstitial();
				Debug.Log("结算，是要弹出广告的");
				UIManager.Instance.showPopup( "GameOverPopup", 0, true );
			}
			
			if( _multiTimer != null )
			{
				_multiTimer.stopCheck();
			}
			_ball.stopBall();
		}
		else
		{
			// Saving only at turn boundaries means a resumed match always starts a new turn.
			if( isTurnOver )
			{
				saveTemp();
			}
		}
	}

	/// <summary>
	/// Turns every item effect off. bonusPinBitmask is also cleared through
	/// item_randomBonusPin(false).
	/// </summary>
	public void resetItems()
	{
		item_SizeUp( false );
		item_twinBall( false );
		item_ghostBall( false );
		item_gutterBlocker( false );
		item_randomBonusPin( false );
	}

	/// <summary>
	/// In a bonus stage the rack is only restocked when every pin control reports all pins cleared.
	/// Otherwise the method returns and leaves pinBitmask as it was.
	/// </summary>
	public void resetPins()
	{
		if( GameManager.Instance.isBonusStage )
		{
			for( int i = 0; i < _pinControls.Length; i++ )
			{
				if( !_pinControls[i].isClearAllPins() )
				{
					return;
				}
			}
		}
		
		for( int i = 0; i < _pinControls.Length; i++ )
		{
			_pinControls[i].resetPin();
		}
		
		ingameUI.resetPinVisualizer();
		
		pinBitmask = 1023;
	}

	/// <summary>
	/// Stage and PIN_100 stay on side 1 and advance a frame every turn. Offline and multi advance
	/// the frame after both sides. For example, side 1 finishes and currentTurn becomes 1 with side
	/// 2 up; side 2 finishes, currentTurn reaches 2, the frame advances and side 1 starts again.
	/// </summary>
	void turnOver()
	{
		currentRound = 0;
		currentTurn++;

		if( currentPlayer == 1 )
		{
			switch( GameManager.Instance.gameMode )
			{
			case GameManager.GameModeType.STAGE:
				currentPlayer = 1;
				break;
			case GameManager.GameModeType.OFFLINE:
				currentPlayer = 2;
				break;
			case GameManager.GameModeType.MULTI:
				currentPlayer = 4;
				break;
			case GameManager.GameModeType.PIN_100:
				currentPlayer = 1;
				break;
			}
		}
		else
		{
			currentPlayer = 1;
		}
		
		if( currentTurn >= 2 || GameManager.Instance.gameMode == GameManager.GameModeType.STAGE || GameManager.Instance.gameMode == GameManager.GameModeType.PIN_100 )
		{
			currentFrame++;
			currentTurn = 0;
		}

		resetPins();
		
		if( !GameManager.Instance.isBonusStage && GameManager.Instance.gameMode == GameManager.GameModeType.STAGE )
		{
			// The frame index is capped at defaultMaxFrame - 1. With a default of 5, continued
			// frames 5 and 6 both load the layout of frame 4.
			_mapTools.loadFrameData( PlayerInfo.Instance.level, currentFrame >= defaultMaxFrame ? defaultMaxFrame - 1 : currentFrame, GameManager.Instance.isBonusStage );
		}
		
		// STOP is the state in which isItemUseable allows items before the next throw.
		_ball.ballStatus = MoveBall.BallStatus.STOP;
		if( GameManager.Instance.gameMode == GameManager.GameModeType.STAGE )
		{
			if( currentFrame < currentMaxFrame )
			{
				startCamMove();
			}
		}
		else
		{
			if( currentFrame < currentMaxFrame )
			{
				ingameUI.setTurnNotice( currentPlayer );
			}
		}
	}

	/// <summary>
	/// saveTemp and sendMultiData record this item by testing _size against 1.0.
	/// </summary>
	public void item_SizeUp( bool enable )
	{
		if( enable )
		{
			_ball.setScale(1.5f);
		}
		else
		{
			_ball.setScale(1.0f);
		}
	}

	public void item_pinSize( bool enable )
	{
		float scale = 1.0f;

		if( enable )
		{
			scale = 1.5f;
		}
		
		for( int i = 0; i < _pinControls.Length; i++ )
		{
			_pinControls[i].setScale(scale);
		}
	}

	public void item_ghostBall( bool enable )
	{
		_ball.setGhostBall( enable );
	}

	public void item_twinBall( bool enable )
	{
		_ball.setTwinBall( enable );
	}

	/// <summary>
	/// On ordinary lanes the blocker widens the ground from 5.4 to 8 on x.
	/// </summary>
	public void item_gutterBlocker( bool enable )
	{
		_gutterBlocker.SetActive( enable );
		if( GameManager.Instance.isBonusStage || GameManager.Instance.gameMode == GameManager.GameModeType.PIN_100 )
		{
			_ground.transform.localScale = enable == false ? new Vector3( 13.4f, 1, 117 ) : new Vector3( 13.4f, 1, 117 );
		}
		else
		{
			_ground.transform.localScale = enable == false ? new Vector3( 5.4f, 1, 117 ) : new Vector3( 8, 1, 117 );
		}
	}

	/// <summary>
	/// Bonus pins are only added while some standing pin isn't a bonus pin yet. In both cases the
	/// UI and every pin get the new mask.
	/// </summary>
	public void item_randomBonusPin( bool enable )
	{
		if( enable )
		{
			if( isBonusScorePinAble() )
			{
				setRandomBonusPin();
			}
		}
		else
		{
			bonusPinBitmask = 0;
		}

		ingameUI.setPinVisualizerBonusPin( bonusPinBitmask );
		
		for( int i = 0; i < _pinControls.Length; i++ )
		{
			_pinControls[i].setBonusPin( bonusPinBitmask );
		}
	}

	public void onTouch( TouchPhase phase, int id, float x, float y, float dx, float dy )
	{
	}
	
	public void onKey( KeyCode keyCode )
	{
	}

	/// <summary>
	/// Each continue adds one frame and restarts the camera intro. continueCount is saved with the
	/// match.
	/// </summary>
	public void continueGame()
	{
		SoundManager.PlaySound(_soundContinue, 1.0f);

		ingameUI.addFrameBox();
		currentMaxFrame++;
		GameManager.Instance.continueCount++;
		
		startCamMove();
	}

	/// <summary>
	/// Labels the throw just recorded. isSpare is set when the throw started on a new rack: a first
	/// ball, a ball after a 10, or a last-frame third ball after two balls making 10. Such a throw
	/// extends the strike chain if it clears all pins and resets the chain if not.
	/// </summary>
	public void checkPinState()
	{
		if( GameManager.Instance.isBonusStage )
		{
			return;
		}

		SPLIT_TYPE tempType = SPLIT_TYPE.ERROR;
		bool isSpare = false;

		List<Score> list;

		if( currentPlayer == 1 )
		{
			list = _myScore;
		}
		else
		{
			list = _enemyScore;
		}

		// A gutter that scored nothing ends the check without touching the chains.
		if( _ball._isGutter && list[ list.Count - 1 ].pinCount == 0 )
		{
			_lastSplitState = SPLIT_TYPE.GUTTER;
			return;
		}

		if( list[ list.Count - 1 ].round == 0 )
		{
			isSpare = true;
		}
		else if( list[ list.Count - 2 ].pinCount == 10 )
		{
			isSpare = true;
		}
		else if( list[ list.Count - 1 ].round == 2 && list[ list.Count - 2 ].pinCount != 0 && list[ list.Count - 2 ].pinCount + list[ list.Count - 3 ].pinCount == 10 )
		{
			isSpare = true;
		}
		
		if( isSpare )
		{
			if( pinBitmask == 0 )
			{
				int temp;

				if( currentPlayer == 1 )
				{
					temp = ++_myStrikeChains;
					_myStrikeCount++;

					if( GameManager.Instance.gameMode == GameManager.GameModeType.STAGE )
					{
						PlayerInfo.Instance.stageStrikeCount++;
					}
					else if( GameManager.Instance.gameMode == GameManager.GameModeType.MULTI )
					{
						PlayerInfo.Instance.multiStrikeCount++;
					}
				}
				else
				{
					temp = ++_enemyStrikeChains;
					_enemyStrikeCount++;
				}

				// The perfect-game length is the default frames plus 2, plus 3 for each continue.
				// For example, with 5 frames and no continue it is 7; with 2 continues it is 5 + 2
				// + 6 = 13.
				if( temp == defaultMaxFrame + 2 + (currentMaxFrame - defaultMaxFrame) * 3 )
				{
					tempType = SPLIT_TYPE.PERFECT_GAME;
				}
				else
				{
					switch( temp )
					{
					case 1:
						tempType = SPLIT_TYPE.STRIKE;
						break;
					case 2:
						tempType = SPLIT_TYPE.DOUBLE;
						break;
					case 3:
						tempType = SPLIT_TYPE.TURKEY;
						break;
					case 4:
						tempType = SPLIT_TYPE.FOUR_BAGGER;
						break;
					case 5:
						tempType = SPLIT_TYPE.FIVE_BAGGER;
						break;
					case 6:
						tempType = SPLIT_TYPE.SIX_BAGGER;
						break;
					case 7:
						tempType = SPLIT_TYPE.SEVEN_IN_A_ROW;
						break;
					case 8:
						tempType = SPLIT_TYPE.EIGHT_CONSECUTIVE_STRIKE;
						break;
					case 9:
						tempType = SPLIT_TYPE.NINE_CONSECUTIVE_STRIKE;
						break;
					case 10:
						tempType = SPLIT_TYPE.TEN_CONSECUTIVE_STRIKE;
						break;
					case 11:
						tempType = SPLIT_TYPE.ELEVEN_CONSECUTIVE_STRIKE;
						break;
					default:
						tempType = SPLIT_TYPE.OTHER_STRIKE;
						break;
					}
				}
			}
			else
			{
				if( currentPlayer == 1 )
				{
					_myStrikeChains = 0;
				}
				else
				{
					_enemyStrikeChains = 0;
				}
			}
			
			// Exact standing-pin masks are mapped to split names, and the first matching test
			// wins. A cleared rack matches none, so the strike labels above remain.
			if( pinBitmask == 0b1000010 || pinBitmask == 0b11001100 || pinBitmask == 0b11000010 || pinBitmask == 0b1100000100 )
			{
				tempType = SPLIT_TYPE.BABY_SPLIT;
			}
			else if( pinBitmask == 0b1001000000 )
			{
				tempType = SPLIT_TYPE.BEAD_POST;
			}
			else if( pinBitmask == 0b1001101000 )
			{
				tempType = SPLIT_TYPE.BIG_FOUR;
			}
			else if( pinBitmask == 0b1001010000 )
			{
				tempType = SPLIT_TYPE.LILY;
			}
			else if( pinBitmask == 0b1001000010 || pinBitmask == 0b1001000100 )
			{
				tempType = SPLIT_TYPE.CHARLTY;
			}
			else if( pinBitmask == 0b1010000000 )
			{
				tempType = SPLIT_TYPE.CINNCINNATI;
			}
			else if( pinBitmask == 0b1001011 || pinBitmask == 0b1000100101 )
			{
				tempType = SPLIT_TYPE.CLOTHES_LINE;
			}
			else if( pinBitmask == 0b1010000 || pinBitmask == 0b1000010000 )
			{
				tempType = SPLIT_TYPE.DIME_STORE;
			}
			else if( pinBitmask == 0b1011101000 || pinBitmask == 0b1101101000 )
			{
				tempType = SPLIT_TYPE.GREEK_CHURCH;
			}
			else if( pinBitmask == 0b1000100 || pinBitmask == 0b1000000010 )
			{
				tempType = SPLIT_TYPE.HEAVY_SPLIT;
			}
			else if( pinBitmask == 0b1000100100 )
			{
				tempType = SPLIT_TYPE.POISON_IVY;
			}
			else if( pinBitmask == 0b101000 )
			{
				tempType = SPLIT_TYPE.TOAD_EYE;
			}
			else if( pinBitmask == 0b10001 || pinBitmask == 0b10000010 || pinBitmask == 0b100000100 )
			{
				tempType = SPLIT_TYPE.DOUBLE_WOOD;
			}
			else if( pinBitmask == 0b1001101010 || pinBitmask == 0b1001101100 )
			{
				tempType = SPLIT_TYPE.BIG_FIVE;
			}
			else if( pinBitmask == 0b1001000010 || pinBitmask == 0b1001000100 )
			{
				tempType = SPLIT_TYPE.CHRISTMAS_TREE;
			}
		}
		else if( pinBitmask == 0 )
		{
			int temp;

			if( currentPlayer == 1 )
			{
				temp = ++_mySpareChains;
				if( GameManager.Instance.gameMode == GameManager.GameModeType.STAGE )
				{
					PlayerInfo.Instance.stageSpareCount++;
				}
				else if( GameManager.Instance.gameMode == GameManager.GameModeType.MULTI )
				{
					PlayerInfo.Instance.multiSpareCount++;
				}
			}
			else
			{
				temp = ++_enemySpareChains;
			}
			
			if( temp == currentMaxFrame )
			{
				tempType = SPLIT_TYPE.ALL_SPARE;
			}
			else
			{
				if( _lastSplitState != SPLIT_TYPE.ERROR && _lastSplitState != SPLIT_TYPE.GUTTER && _lastSplitState != SPLIT_TYPE.MISS )
				{
					tempType = SPLIT_TYPE.SPLIT_MADE;
				}
				else
				{
					tempType = SPLIT_TYPE.SPARE;
				}
			}
		}
		else if( pinBitmask == 1023 )
		{
			tempType = SPLIT_TYPE.MISS;
		}
		else
		{
			tempType = SPLIT_TYPE.ERROR;
		}
		
		_lastSplitState = tempType;
	}

	/// <summary>
	/// True when some standing pin is not a bonus pin. For example, standing 0b11 with bonus 0b01
	/// gives 0b01, which differs, so the result is true. With no pins standing the result is false.
	/// </summary>
	public bool isBonusScorePinAble()
	{
		return ( pinBitmask & bonusPinBitmask ) != pinBitmask;
	}

	public int getBonusAblePinBitmask()
	{
		return pinBitmask & ~bonusPinBitmask;
	}

	/// <summary>
	/// Collects every standing pin that is not yet a bonus pin as a 1-based number and sets its
	/// bit. Every eligible pin is marked, not a random one.
	/// </summary>
	public void setRandomBonusPin()
	{
		int bonusAble = getBonusAblePinBitmask();

		List<int> tempList = new List<int>();
		for( int i = 0; i < 10; i++ )
		{
			int target = bonusAble >> i;

			if( ( target & 1 ) == 1 )
			{
				tempList.Add( i + 1 );
			}
		}

		if( tempList.Count == 0 )
		{
			return;
		}

		for( int i = 0; i < tempList.Count; i++ )
		{
			int index = tempList[ i ];
			
			// The subtraction binds tighter than the shift, so this is 1 << (index - 1), which
			// turns the 1-based pin number back into its bit.
			bonusPinBitmask |= 1 << index - 1;
		}
		
		ingameUI.setPinVisualizerBonusPin( bonusPinBitmask );
	}

	public void hideItemBox()
	{
		ingameUI.showBoxSelect(false);
	}

	/// <summary>
	/// Items can be used only between throws, and never on side 4's turn.
	/// </summary>
	public bool isItemUseable()
	{
		return _ball.ballStatus == MoveBall.BallStatus.STOP && currentPlayer != 4;
	}
	
	public void disableItemButton( Def.ITEM_TYPE type )
	{
		ingameUI.disableItemButton( type );
	}
	
	public void startBall()
	{
		_ball.startBall(0);
	}
	
	public void changedBall( int index )
	{
		_ball.ballChanged( index );
		
		if( GameManager.Instance.gameMode == GameManager.GameModeType.MULTI )
		{
			byte[] sendBytes = new byte[2];
			
			sendBytes[ 0 ] = 13;
			sendBytes[ 1 ] = (byte)index;
		}
	}
	
	/// <summary>
	/// An opponent's ball change applies only during their turn while the ball is idle.
	/// </summary>
	public void changedEnemyBall( int index )
	{
		if( currentPlayer != 1 && _ball.ballStatus == MoveBall.BallStatus.STOP )
		{
			_ball.ballChanged( index );
		}
	}
	
	/// <summary>
	/// Only side 4 is automated. A human remote opponent starts network polling. A computer gets a
	/// line chosen from whether the rack is full and from half the ball's size.
	/// </summary>
	public void AIStart()
	{
		if( currentPlayer != 4 )
		{
			return;
		}
		
		if( !GameManager.Instance.isComputer )
		{
			startMultiPlayer();
		}
		else
		{
			_ball.startAi( _computer.getLine( pinBitmask == 1023, _ball._size * 0.5f ) );
		}
	}

	public void setFrameNotice()
	{
		ingameUI.setFrameNotice( currentFrame );
	}

	public int getStrikeCount( int player )
	{
		return player == 1 ? _myStrikeCount : _enemyStrikeCount;
	}

	public bool isPerfectGame( int player )
	{
		int temp = player == 1 ? _myStrikeChains : _enemyStrikeChains;

		return currentMaxFrame + 2 == temp;
	}

	/// <summary>
	/// Bonus points start the total, and only first-ball entries open a frame. A 10 adds itself and
	/// the next two throws, a pair making 10 adds three throws, and anything else adds two. For
	/// example, throws 10, 3, 4 give 17 plus 7 = 24. Throws not yet made are simply absent from the
	/// sum.
	/// </summary>
	public int getTotalScore( int player )
	{
		List<Score> list = player == 1 ? _myScore : _enemyScore;
		int totalPin = player == 1 ? myBonusScore : enemyBonusScore;

		for( int i = 0; i < list.Count; i++ )
		{
			if( list[ i ].round == 0 )
			{
				if( list[ i ].pinCount == 10 )
				{
					for( int k = i; k < list.Count && k <= i + 2; k++ )
					{
						totalPin += list[ k ].pinCount;
					}
				}
				else
				{
					if( i + 1 < list.Count )
					{
						if( list[ i ].pinCount + list[ i + 1 ].pinCount == 10 )
						{
							for( int k = i; k < list.Count && k <= i + 2; k++ )
							{
								totalPin += list[ k ].pinCount;
							}
						}
						else
						{
							for( int k = i; k < list.Count && k <= i + 1; k++ )
							{
								totalPin += list[ k ].pinCount;
							}
						}
					}
					else
					{
						totalPin += list[ i ].pinCount;
					}
				}
			}
		}

		return totalPin;
	}

	public int getBonusTotalPin()
	{
		int total = 0;
		int add100Count = 0;

		for( int i = 0; i < _myScore.Count; i++ )
		{
			total = _myScore[ i ].pinCount;

			if( _myScore[ i ].pinCount >= 100 )
			{
				add100Count++;
				total -= 100;
			}

			total += ( add100Count * 100 ); 
		}

		return total;
	}
	
	/// <summary>
	/// Builds the packet for the local side's throw in multi only. The size is 2 header bytes, 50
	/// pin bytes and 8 per path point, so 3 points give 76 bytes. Byte 0 is 3, and byte 1 carries
	/// the item and skip bits that startReplay reads.
	/// </summary>
	void sendMultiData()
	{
		if( GameManager.Instance.gameMode != GameManager.GameModeType.MULTI )
		{
			return;
		}
		
		if( currentPlayer != 1 )
		{
			return;
		}
		
		int tempCount = GameManager.Instance._sendVector.Count * 8;
		
		tempCount += 50; //float, bool size
		tempCount += 2;
		
		byte[] sendBytes = new byte[ tempCount ];

		sendBytes[ 0 ] = 3;

		sendBytes[ 1 ] |= (byte)( _ball._size == 1.0f ? 0 : 1 );
		sendBytes[ 1 ] |= (byte)( _gutterBlocker.activeSelf == false ? 0 : 2 );
		sendBytes[ 1 ] |= (byte)( bonusPinBitmask == 0 ? 0 : 4 );
		sendBytes[ 1 ] |= (byte)( _ball._twinBall.gameObject.activeSelf == false ? 0 : 8 );
		sendBytes[ 1 ] |= (byte)( _ball.gameObject.layer == LayerMask.NameToLayer( "GhostBall" ) ? 16 : 0 );
		sendBytes[ 1 ] |= (byte)( GameManager.Instance.isSkipRound == false ? 0 : 32 );
		
		int index = 2;
		
		for( int i = 0; i < 10; i++ )
		{
			byte[] b = BitConverter.GetBytes( GameManager.Instance._sendPinInfo[ i ]._delayTime );
			
			Array.Copy( b, 0, sendBytes, index, b.Length );
			
			index += b.Length;

			b = BitConverter.GetBytes( GameManager.Instance._sendPinInfo[ i ]._isKinematic );
			
			Array.Copy( b, 0, sendBytes, index, b.Length );
			
			index += b.Length;
		}
		
		for( int i = 0; i < GameManager.Instance._sendVector.Count; i++ )
		{
			byte[] b = BitConverter.GetBytes( GameManager.Instance._sendVector[ i ].x );
			
			Array.Copy( b, 0, sendBytes, index, b.Length );
			
			index += b.Length;
			
			b = BitConverter.GetBytes( GameManager.Instance._sendVector[ i ].z );
			
			Array.Copy( b, 0, sendBytes, index, b.Length );
			
			index += b.Length;
		}
	}

	/// <summary>
	/// While the ball is moving, the tutorial is only flagged, and setPlayableBall shows it at the
	/// next ready ball.
	/// </summary>
	public void showTutorial()
	{
		if( currentPlayer == 4 )
		{
			return;
		}

		if( _ball.ballStatus != MoveBall.BallStatus.STOP )
		{
			isTutorial = true;
			return;
		}

		ingameUI.showTutorial();
	}

	public void showTiltTutorial()
	{
		if( currentPlayer == 4 )
		{
			return;
		}

		ingameUI.showTutorial();
		ingameUI.setTutorialStep( TutorialPopup.TUTORIAL_STEP.TILT );
	}

	public void changedSound( bool isSound )
	{
		_ball._audio.mute = !isSound;
		
		for( int i = 0; i < _pinControls.Length; i++ )
		{
			_pinControls[i].changedSound( isSound );
		}
	}

	/// <summary>
	/// The fields must be written in the same order loadTemp reads them. The file holds a length,
	/// the state bytes and a long sum of those bytes. The item flags use the bit values of the
	/// replay format, without the skip bit.
	/// </summary>
	public void saveTemp()
	{
		//offline나 stage의 경우 임시 데이터를 저장한다.
		
		if( GameManager.Instance.gameMode == GameManager.GameModeType.MULTI )
		{
			return;
		}
		
		MemoryStream ms = new MemoryStream();
		BinaryWriter bw = new BinaryWriter( ms );
		
		bw.Write( PlayerInfo.Instance.level );
		bw.Write( GameManager.Instance.isBonusStage );

		bw.Write( (int)_mapTools.getBGType() );
		bw.Write( (int)_mapTools.getLaneType() );

		bw.Write( _myScore.Count );
		for( int i = 0; i < _myScore.Count; ++i )
		{
			bw.Write( _myScore[ i ].frame );
			bw.Write( _myScore[ i ].round );
			bw.Write( _myScore[ i ].pinCount );
			bw.Write( _myScore[ i ].bonusScore );
		}
		bw.Write( myBonusScore );
		
		bw.Write( _enemyScore.Count );
		for( int i = 0; i < _enemyScore.Count; ++i )
		{
			bw.Write( _enemyScore[ i ].frame );
			bw.Write( _enemyScore[ i ].round );
			bw.Write( _enemyScore[ i ].pinCount );
			bw.Write( _enemyScore[ i ].bonusScore );
		}
		bw.Write( enemyBonusScore );

		int temp = 0;
		
		temp |= _ball._size == 1.0f ? 0 : 1;
		temp |= _gutterBlocker.activeSelf == false ? 0 : 2;
		temp |= bonusPinBitmask == 0 ? 0 : 4;
		temp |= _ball._twinBall.gameObject.activeSelf == false ? 0 : 8;
		temp |= _ball.gameObject.layer == LayerMask.NameToLayer( "GhostBall" ) ? 16 : 0;

		bw.Write( temp );
		bw.Write( GameManager.Instance.continueCount );
		bw.Write( currentFrame );
		bw.Write( defaultMaxFrame );
		bw.Write( currentMaxFrame );
		bw.Write( currentTurn );
		bw.Write( currentRound );

		bw.Write( _mySpareChains );
		bw.Write( _myStrikeChains );
		bw.Write( _myStrikeCount );

		bw.Write( _enemySpareChains );
		bw.Write( _enemyStrikeChains );
		bw.Write( _enemyStrikeCount );

		bw.Write( currentPlayer );

		bw.Write( GameManager.Instance.enemyBallType );
		
		bw.Flush();
		bw.Close();
		
		string path = null;
		
		if( GameManager.Instance.gameMode == GameManager.GameModeType.STAGE )
		{
			path = string.Format( "{0}{1}", Application.persistentDataPath, "/temp_stage.dat" );
		}
		else if( GameManager.Instance.gameMode == GameManager.GameModeType.OFFLINE )
		{
			path = string.Format( "{0}{1}", Application.persistentDataPath, "/temp_offline.dat" );
		}
		
		FileStream fs = new FileStream( path, FileMode.Create );
		bw = new BinaryWriter( fs );
		
		byte[] b = ms.GetBuffer();
		
		int length = b.Length;
		
		bw.Write( length );
		bw.Write( b );
		
		// Each byte adds 0 to 255, so the long sum cannot overflow for any buffer an int length
		// can describe.
		long sum = 0;
		
		for( int i = 0; i < length; ++i )
		{
			sum += b[i];
		}
		bw.Write( sum );
		
		bw.Flush();
		bw.Close();
		
		fs.Close();
		ms.Close();	
	}

	/// <summary>
	/// Reads the length-prefixed block and its sum. The file is closed whether or not the read
	/// succeeds.
	/// </summary>
	public bool loadTemp( string path )
	{
		FileStream fs = new FileStream( path, FileMode.Open );
		BinaryReader br = new BinaryReader( fs );
		
		byte[] b;
		long sum;
		
		// A file cut short or with a broken length can't be resumed; the caller sets up a fresh
		// match instead.
		try
		{
			int length = br.ReadInt32();
			
			b = br.ReadBytes(length );
			
			sum = br.ReadInt64();
		}
		catch( Exception )
		{
			return false;
		}
		finally
		{
			br.Close();
			
			fs.Close();
		}
		
		long sum2 = 0;
		
		for( int i = 0; i < b.Length; ++i )
		{
			sum2 += b[i];
		}
		
		if( sum != sum2 )
		{
			UnityEngine.Debug.LogError("data invalied" );
		}
		
		MemoryStream mem = new MemoryStream( b );
		br = new BinaryReader( mem );

		PlayerInfo.Instance.level = br.ReadInt32();
		GameManager.Instance.isBonusStage = br.ReadBoolean();

		int bgType = br.ReadInt32();
		int laneType = br.ReadInt32();

		int tempCount = br.ReadInt32();

		for( int i = 0; i < tempCount; ++i )
		{
			Score s = new Score();
			s.frame = br.ReadInt32();
			s.round = br.ReadInt32();
			s.pinCount = br.ReadInt32();
			s.bonusScore = br.ReadInt32();
			
			_myScore.Add( s );
		}
		myBonusScore = br.ReadInt32();

		tempCount = br.ReadInt32();
		for( int i = 0; i < tempCount; ++i )
		{
			Score s = new Score();
			s.frame = br.ReadInt32();
			s.round = br.ReadInt32();
			s.pinCount = br.ReadInt32();
			s.bonusScore = br.ReadInt32();
			
			_enemyScore.Add( s );
		}
		enemyBonusScore = br.ReadInt32();

		// Bonus pins themselves are not stored. Flag 4 recomputes them against the pinBitmask held
		// at load time.
		int temp = br.ReadInt32();

		item_SizeUp( ( temp & 1 ) == 1 );
		item_gutterBlocker( ( temp & 2 ) == 2 );
		item_randomBonusPin( ( temp & 4 ) == 4 );
		item_twinBall( ( temp & 8 ) == 8 );
		item_ghostBall( ( temp & 16 ) == 16 );

		GameManager.Instance.continueCount = br.ReadInt32();
		currentFrame = br.ReadInt32();

		// A stage rebuilds its map from the restored level and frame. Offline recreates the saved
		// background and lane.
		if( GameManager.Instance.gameMode == GameManager.GameModeType.STAGE )
		{
			_mapTools.loadStageData( PlayerInfo.Instance.level, GameManager.Instance.isBonusStage );
			_mapTools.loadFrameData( PlayerInfo.Instance.level, currentFrame, GameManager.Instance.isBonusStage );
		}
		else
		{
			_mapTools.removeAllBG();
			_mapTools.createBG( (BGType)bgType );
			_mapTools.createLane( (LaneType)laneType );
		}
		
		defaultMaxFrame = br.ReadInt32();
		currentMaxFrame = br.ReadInt32();
		currentTurn = br.ReadInt32();
		currentRound = br.ReadInt32();

		_mySpareChains = br.ReadInt32();
		_myStrikeChains = br.ReadInt32();
		_myStrikeCount = br.ReadInt32();

		_enemySpareChains = br.ReadInt32();
		_enemyStrikeChains = br.ReadInt32();
		_enemyStrikeCount = br.ReadInt32();

		currentPlayer = br.ReadInt32();

		GameManager.Instance.enemyBallType = br.ReadInt32();

		br.Close();
		mem.Close();

		return true;
	}

	public void startCamMove()
	{
		_camMove.camStart();
	}
	
	public void skipCamMove()
	{
		_camMove.skip();
	}

	/// <summary>
	/// The sub camera replaces the main camera only on side 4's turn. Without a sub camera
	/// controller, nothing changes.
	/// </summary>
	public void resetSubCam()
	{
		if( _subCameraController == null )
		{
			return;
		}

		if( currentPlayer != 4 )
		{
			_subCameraController._camera.enabled = false;
			_mainCam.enabled = true;
		}
		else
		{
			_subCameraController._camera.enabled = true;
			_mainCam.enabled = false;
			_subCameraController.reset();
		}
	}

	/// <summary>
	/// Only multi's side 4 may follow the ball. Every other case turns looking off.
	/// </summary>
	public void setLookSubcam( bool isLookAt )
	{
		if( _subCameraController == null )
		{
			return;
		}

		if( GameManager.Instance.gameMode != GameManager.GameModeType.MULTI || currentPlayer != 4 )
		{
			_subCameraController.setLookAt( false );
		}
		else
		{
			_subCameraController.setLookAt( isLookAt );
		}
	}
}
