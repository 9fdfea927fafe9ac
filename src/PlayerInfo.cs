/*
 * Keeps the player's progress, items and settings in memory behind one lazily created instance and
 * mirrors each value in PlayerPrefs. Until load runs, the getters return a new player's values
 * from the field initializers. Each setter updates its field and writes its key at once. The
 * Diamond and equipBall setters then also notify their listeners.
 */
using UnityEngine;

/// <summary>
/// The player's saved data; every change is written to PlayerPrefs under the property's name.
/// </summary>
public class PlayerInfo
{
	public delegate void valueChangeHandler( int value );

	public event valueChangeHandler diamondDelegate;
	public event valueChangeHandler ballDelegate;

	private static PlayerInfo _instance;
	public static PlayerInfo Instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = new PlayerInfo();
			}

			return _instance;
		}
	}

	// A new player's values.
	private int _level = 1;
	private int _diamond;
	private int _itemSizeUp;
	private int _itemNoGutter;
	private int _itemBonusPin;
	private int _itemTwinBall;
	private int _itemGhostBall;
	private int _totalPlay;
	private int _win;
	private bool _isSound = true;
	private int _equipBall;
	private bool _isFirstIngame = true;
	private int _stageStrikeCount;
	private int _stageSpareCount;
	private int _multiStrikeCount;
	private int _multiSpareCount;

	public void load()
	{
		// Each key is the property's name through nameof, so renaming a property changes its key
		// and leaves the stored value unread. The defaults here match the field initializers: a
		// first launch reads 1 for level, IsSound and isFirstIngame, and 0 for the rest.
		_level = PlayerPrefs.GetInt( nameof( level ), 1 );
		_diamond = PlayerPrefs.GetInt( nameof( Diamond ), 0 );
		_itemSizeUp = PlayerPrefs.GetInt( nameof( Item_SizeUp ), 0 );
		_itemNoGutter = PlayerPrefs.GetInt( nameof( Item_NoGutter ), 0 );
		_itemBonusPin = PlayerPrefs.GetInt( nameof( Item_BonusPin ), 0 );
		_itemTwinBall = PlayerPrefs.GetInt( nameof( Item_TwinBall ), 0 );
		_itemGhostBall = PlayerPrefs.GetInt( nameof( Item_GhostBall ), 0 );
		_totalPlay = PlayerPrefs.GetInt( nameof( totalPlay ), 0 );
		_win = PlayerPrefs.GetInt( nameof( win ), 0 );
		// Booleans are stored as ints, and any nonzero value reads as true; the setters write 1 or
		// 0.
		_isSound = PlayerPrefs.GetInt( nameof( IsSound ), 1 ) != 0;
		_equipBall = PlayerPrefs.GetInt( nameof( equipBall ), 0 );
		_isFirstIngame = PlayerPrefs.GetInt( nameof( isFirstIngame ), 1 ) != 0;
		_stageStrikeCount = PlayerPrefs.GetInt( nameof( stageStrikeCount ), 0 );
		_stageSpareCount = PlayerPrefs.GetInt( nameof( stageSpareCount ), 0 );
		_multiStrikeCount = PlayerPrefs.GetInt( nameof( multiStrikeCount ), 0 );
		_multiSpareCount = PlayerPrefs.GetInt( nameof( multiSpareCount ), 0 );
	}

	/// <summary>
	/// Every set calls PlayerPrefs.Save, so each change goes to disk before the setter returns.
	/// </summary>
	private static void save( string key, int value )
	{
		PlayerPrefs.SetInt( key, value );
		PlayerPrefs.Save();
	}

	public int level
	{
		get
		{
			return _level;
		}
		set
		{
			_level = value;
			save( nameof( level ), value );
		}
	}

	public int Diamond
	{
		get
		{
			return _diamond;
		}
		set
		{
			// The listeners get the new value after it is saved. Unlike GameManager.enemyBallType,
			// they are called even when the value did not change.
			_diamond = value;
			save( nameof( Diamond ), value );

			if( diamondDelegate != null )
			{
				diamondDelegate( value );
			}
		}
	}

	public int Item_SizeUp
	{
		get
		{
			return _itemSizeUp;
		}
		set
		{
			// The item setters store whatever count they are given, with no range check.
			_itemSizeUp = value;
			save( nameof( Item_SizeUp ), value );
		}
	}

	public int Item_NoGutter
	{
		get
		{
			return _itemNoGutter;
		}
		set
		{
			_itemNoGutter = value;
			save( nameof( Item_NoGutter ), value );
		}
	}

	public int Item_BonusPin
	{
		get
		{
			return _itemBonusPin;
		}
		set
		{
			_itemBonusPin = value;
			save( nameof( Item_BonusPin ), value );
		}
	}

	public int Item_TwinBall
	{
		get
		{
			return _itemTwinBall;
		}
		set
		{
			_itemTwinBall = value;
			save( nameof( Item_TwinBall ), value );
		}
	}

	public int Item_GhostBall
	{
		get
		{
			return _itemGhostBall;
		}
		set
		{
			_itemGhostBall = value;
			save( nameof( Item_GhostBall ), value );
		}
	}

	public int totalPlay
	{
		get
		{
			return _totalPlay;
		}
		set
		{
			_totalPlay = value;
			save( nameof( totalPlay ), value );
		}
	}

	public int win
	{
		get
		{
			return _win;
		}
		set
		{
			_win = value;
			save( nameof( win ), value );
		}
	}

	public bool IsSound
	{
		get
		{
			return _isSound;
		}
		set
		{
			_isSound = value;
			save( nameof( IsSound ), value ? 1 : 0 );
		}
	}

	public int equipBall
	{
		get
		{
			return _equipBall;
		}
		set
		{
			_equipBall = value;
			// As with Diamond, the key is saved before ballDelegate hears the new value.
			save( nameof( equipBall ), value );

			if( ballDelegate != null )
			{
				ballDelegate( value );
			}
		}
	}

	public bool isFirstIngame
	{
		get
		{
			return _isFirstIngame;
		}
		set
		{
			// TutorialPopup clears this when its NONE step closes the popup, and the setter saves
			// it as 0.
			_isFirstIngame = value;
			save( nameof( isFirstIngame ), value ? 1 : 0 );
		}
	}

	public int stageStrikeCount
	{
		get
		{
			return _stageStrikeCount;
		}
		set
		{
			_stageStrikeCount = value;
			save( nameof( stageStrikeCount ), value );
		}
	}

	public int stageSpareCount
	{
		get
		{
			return _stageSpareCount;
		}
		set
		{
			_stageSpareCount = value;
			save( nameof( stageSpareCount ), value );
		}
	}

	public int multiStrikeCount
	{
		get
		{
			return _multiStrikeCount;
		}
		set
		{
			_multiStrikeCount = value;
			save( nameof( multiStrikeCount ), value );
		}
	}

	public int multiSpareCount
	{
		get
		{
			return _multiSpareCount;
		}
		set
		{
			_multiSpareCount = value;
			save( nameof( multiSpareCount ), value );
		}
	}
}
