/*
 * Holds one lazily created instance that keeps the match's mode, player and opponent details,
 * stage goals and rewards. It also keeps the buffers a network replay passes through. PinControl
 * fills _sendPinInfo after a throw and reads _receivePinInfo while it plays back the opponent's
 * throw.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Match state shared by the scenes; lives for the whole app.
/// </summary>
public class GameManager
{
	public enum GameModeType
	{
		STAGE,
		OFFLINE,
		MULTI,
		PIN_100,
	}

	/// <summary>
	/// One pin's record in a replay packet.
	/// </summary>
	public class PinInfo
	{
		/// <summary>
		/// Seconds from the start of the throw until this pin left its spot, or 0 if it was never
		/// hit. In a replay the pin is knocked once the playback time reaches this value.
		/// </summary>
		public float _delayTime;
		/// <summary>
		/// True when the pin still stood after the throw. In a replay such a pin is made kinematic
		/// so that the replay ball can't knock it.
		/// </summary>
		public bool _isKinematic;
	}

	public delegate void ballChangeHandler( int index );

	public event ballChangeHandler enemyBallChange;

	private static GameManager _instance;
	public static GameManager Instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = new GameManager();
			}

			return _instance;
		}
	}

	public GameModeType gameMode;
	public bool isBonusStage;
	public bool isComputer;
	public int startPlayer = 1;
	public int multiBGInfo;
	public bool isKorVer;
	public string myLanguage = "en";

	public string myName = string.Empty;
	public string enemyName = string.Empty;
	public int enemyWin;
	public int enemyTotalPlay;
	public float pingDelayTime;

	private int _enemyBallType;
	public int enemyBallType
	{
		get
		{
			return _enemyBallType;
		}
		set
		{
			// Setting the same value again fires nothing, so listeners hear only real changes.
			if( _enemyBallType == value )
			{
				return;
			}

			_enemyBallType = value;

			if( enemyBallChange != null )
			{
				enemyBallChange( value );
			}
		}
	}

	public int continueCount;
	public bool isSkipRound;
	// 1 won, -1 lost, 0 draw
	public int isWin;

	public int stageScore1;
	public int stageScore2;
	public int stageScore3;
	public int stageScorePerfect;

	public int stageReward1;
	public int stageReward2;
	public int stageReward3;
	public int stageRewardPerfect;

	public int bonusRewardChip;
	public RewardType bonusRewardType1;
	public RewardType bonusRewardType2;
	public RewardType bonusRewardType3;
	public RewardType bonusRewardTypePerfect;

	// Packets from the network layer: the opponent's replays and quick chat messages.
	public Queue<byte[]> multiData = new Queue<byte[]>();
	public Queue<int> _multiMessage = new Queue<int>();

	public List<Vector3> _sendVector = new List<Vector3>();
	public List<Vector3> _receiveVector = new List<Vector3>();

	/// <summary>
	/// Both arrays are created full, with ten entries each, so entries can be read and written by
	/// pin index with no null checks. Entry i is the pin at bit i of the rack's bitmask.
	/// </summary>
	public PinInfo[] _sendPinInfo = newPinInfo();
	public PinInfo[] _receivePinInfo = newPinInfo();

	private static PinInfo[] newPinInfo()
	{
		PinInfo[] list = new PinInfo[10];

		for( int i = 0; i < list.Length; i++ )
		{
			list[i] = new PinInfo();
		}

		return list;
	}
}
