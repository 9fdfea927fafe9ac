using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The match screen: score rows of frame boxes, frame and goal texts, pin visualizer, notices
/// and the item bar.
/// </summary>
public class UIIngame : MonoBehaviour
{
	public enum INGAME_UI_STAGE
	{
		BASE,
	}

	private const float NOTICE_TIME = 1.5f;

	// A frame box's Texts, in order: roll 1, roll 2, roll 3, frame number.
	[SerializeField]
	private GameObject _frameBoxPrefab;
	// Row 1 is player 1, row 2 the other player (2 or 4).
	[SerializeField]
	private Transform[] _frameBoxParents = new Transform[2];
	[SerializeField]
	private Text[] _totalScoreTexts = new Text[2];
	[SerializeField]
	private Text _frameText;
	[SerializeField]
	private Text _goalText;
	[SerializeField]
	private Text _noticeText;
	[SerializeField]
	private Text _alertText;

	// Pin i + 1 at index i.
	[SerializeField]
	private Image[] _pinImages = new Image[10];
	[SerializeField]
	private Sprite _sprPinStand;
	[SerializeField]
	private Sprite _sprPinDown;
	[SerializeField]
	private Sprite _sprPinBonus;

	[SerializeField]
	private ItemBoxManager _itemBoxManager;

	public TutorialPopup _tutorialPopup;

	private List<GameObject>[] _frameBoxes = { new List<GameObject>(), new List<GameObject>() };
	private int _rowCount = 1;
	private int _pinBitmask = 1023;
	private int _bonusPinBitmask = 0;

	/// <summary>
	/// Lays out the base frames; Game adds the frames of continues with addFrameBox.
	/// </summary>
	public void reset()
	{
		for( int row = 0; row < _frameBoxes.Length; row++ )
		{
			for( int i = 0; i < _frameBoxes[ row ].Count; i++ )
			{
				Destroy( _frameBoxes[ row ][ i ] );
			}
			_frameBoxes[ row ].Clear();
			_totalScoreTexts[ row ].text = "0";
		}

		bool isTwoPlayer = GameManager.Instance.gameMode == GameManager.GameModeType.OFFLINE || GameManager.Instance.gameMode == GameManager.GameModeType.MULTI;
		_rowCount = isTwoPlayer ? 2 : 1;
		_frameBoxParents[ 1 ].gameObject.SetActive( isTwoPlayer );
		_totalScoreTexts[ 1 ].gameObject.SetActive( isTwoPlayer );

		for( int i = 0; i < Game.Instance.defaultMaxFrame; i++ )
		{
			addFrameBox();
		}

		_noticeText.gameObject.SetActive( false );
		_alertText.gameObject.SetActive( false );
		_goalText.gameObject.SetActive( false );
		showBoxSelect( false );

		_pinBitmask = 1023;
		_bonusPinBitmask = 0;
		updatePinVisualizer();
	}

	public void addFrameBox()
	{
		for( int row = 0; row < _rowCount; row++ )
		{
			GameObject box = Instantiate( _frameBoxPrefab );
			box.transform.SetParent( _frameBoxParents[ row ], false );

			RectTransform rect = (RectTransform)box.transform;
			rect.anchoredPosition = new Vector2( _frameBoxes[ row ].Count * rect.sizeDelta.x, 0 );

			Text[] texts = box.GetComponentsInChildren<Text>();
			texts[ 0 ].text = string.Empty;
			texts[ 1 ].text = string.Empty;
			texts[ 2 ].text = string.Empty;
			texts[ 3 ].text = ( _frameBoxes[ row ].Count + 1 ).ToString();

			_frameBoxes[ row ].Add( box );
		}

		setVisibleFrame( Game.Instance.currentFrame );
	}

	public void setScore( int player, List<Score> scores )
	{
		int row = player == 1 ? 0 : 1;

		// Bonus lanes and PIN_100 have several racks, so their rolls show plain counts.
		bool isCountOnly = GameManager.Instance.isBonusStage || GameManager.Instance.gameMode == GameManager.GameModeType.PIN_100;
		int standing = 10;

		for( int i = 0; i < scores.Count; i++ )
		{
			Score score = scores[ i ];

			if( score.round == 0 )
			{
				standing = 10;
			}

			string mark;

			if( score.pinCount == 0 )
			{
				mark = "-";
			}
			else if( !isCountOnly && score.pinCount == standing )
			{
				mark = standing == 10 ? "X" : "/";
			}
			else
			{
				mark = score.pinCount.ToString();
			}

			Text[] texts = _frameBoxes[ row ][ score.frame ].GetComponentsInChildren<Text>();
			texts[ score.round ].text = mark;

			standing -= score.pinCount;
			if( standing <= 0 )
			{
				standing = 10;
			}
		}

		// A bonus stage's total is every pin down, over all the times its racks were set.
		int total = GameManager.Instance.isBonusStage ? Game.Instance.getBonusTotalPin() : Game.Instance.getTotalScore( player );
		_totalScoreTexts[ row ].text = total.ToString();
	}

	public void setVisibleFrame( int frame )
	{
		int maxFrame = Game.Instance.currentMaxFrame;
		_frameText.text = string.Format( "FRAME {0}/{1}", Mathf.Min( frame + 1, maxFrame ), maxFrame );
	}

	public void setStageAlert( bool isShow )
	{
		_goalText.text = "GOAL " + GameManager.Instance.stageScore1;
		_goalText.gameObject.SetActive( isShow );
	}

	public void setPinVisualizer( int bitmask )
	{
		_pinBitmask = bitmask;
		updatePinVisualizer();
	}

	public void setPinVisualizerBonusPin( int bitmask )
	{
		_bonusPinBitmask = bitmask;
		updatePinVisualizer();
	}

	public void resetPinVisualizer()
	{
		_pinBitmask = 1023;
		updatePinVisualizer();
	}

	void updatePinVisualizer()
	{
		for( int i = 0; i < _pinImages.Length; i++ )
		{
			if( ( ( _pinBitmask >> i ) & 1 ) == 0 )
			{
				_pinImages[ i ].sprite = _sprPinDown;
			}
			else if( ( ( _bonusPinBitmask >> i ) & 1 ) == 1 )
			{
				_pinImages[ i ].sprite = _sprPinBonus;
			}
			else
			{
				_pinImages[ i ].sprite = _sprPinStand;
			}
		}
	}

	public void setPinStateNotice( Game.SPLIT_TYPE type, Score last, Score current, int bitmask, int chains )
	{
		string message;

		switch( type )
		{
		case Game.SPLIT_TYPE.NONE:
		case Game.SPLIT_TYPE.ERROR:
			message = current.pinCount + " PINS";
			break;
		case Game.SPLIT_TYPE.OTHER_STRIKE:
			message = chains + " STRIKES";
			break;
		default:
			// BABY_SPLIT shows as "BABY SPLIT", SEVEN_IN_A_ROW as "SEVEN IN A ROW".
			message = type.ToString().Replace( '_', ' ' );
			break;
		}

		showNotice( message, true );
	}

	public void setTurnNotice( int player )
	{
		// The ball waits through the notice; showBoxSelect readies it.
		Game.Instance._ball.ballStatus = MoveBall.BallStatus.STAND_BY;
		showNotice( player == 4 ? GameManager.Instance.enemyName : "PLAYER " + player, false );
	}

	public void setFrameNotice( int frame )
	{
		showNotice( "FRAME " + ( frame + 1 ), false );
	}

	/// <summary>
	/// A new notice replaces the one still showing, whose call to Game is then dropped.
	/// </summary>
	void showNotice( string message, bool isRoundEnd )
	{
		StopCoroutine( "noticeTimer" );

		_noticeText.text = message;
		_noticeText.gameObject.SetActive( true );

		StartCoroutine( noticeTimer( isRoundEnd ) );
	}

	IEnumerator noticeTimer( bool isRoundEnd )
	{
		yield return new WaitForSeconds( NOTICE_TIME );

		_noticeText.gameObject.SetActive( false );

		if( isRoundEnd )
		{
			Game.Instance.setNextRound();
		}
		else
		{
			Game.Instance.setPlayableBall();
		}
	}

	public void setUIState( INGAME_UI_STAGE state )
	{
		if( state == INGAME_UI_STAGE.BASE )
		{
			_noticeText.gameObject.SetActive( false );
		}
	}

	public void resetForNextRound()
	{
		_noticeText.gameObject.SetActive( false );
	}

	public void showBoxSelect( bool isShow )
	{
		if( !isShow )
		{
			_itemBoxManager.gameObject.SetActive( false );
			return;
		}

		// setPlayableBall leaves the ball STAND_BY; the swipe (MoveBall.touch) and the items work
		// only from STOP.
		Game.Instance._ball.ballStatus = MoveBall.BallStatus.STOP;

		if( Game.Instance.isItemUseable() )
		{
			// The buttons are turned on before the bar shows, so that its boxes can grey out what
			// can't be bought.
			_itemBoxManager.reset();
			_itemBoxManager.gameObject.SetActive( true );
		}
		else
		{
			_itemBoxManager.gameObject.SetActive( false );
		}
	}

	public void disableItemButton( Def.ITEM_TYPE type )
	{
		_itemBoxManager.disableItemButton( type );
	}

	public void showTutorial()
	{
		_tutorialPopup.gameObject.SetActive( true );
		_tutorialPopup.setStep( TutorialPopup.TUTORIAL_STEP.BALL_POSITION );
	}

	public void setTutorialStep( TutorialPopup.TUTORIAL_STEP step )
	{
		_tutorialPopup.setStep( step );
	}

	public void controlDisableAlert()
	{
		StopCoroutine( "alertTimer" );

		_alertText.text = "OPPONENT'S TURN";
		_alertText.gameObject.SetActive( true );

		StartCoroutine( alertTimer() );
	}

	IEnumerator alertTimer()
	{
		yield return new WaitForSeconds( NOTICE_TIME );

		_alertText.gameObject.SetActive( false );
	}
}
