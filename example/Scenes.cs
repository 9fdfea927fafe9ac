// The host's part: builds the scenes that Unity would load from scene files (not written here) and
// sets the serialized fields that a scene would set. Art and sound are blank placeholders.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Builds each scene from code. Register stores one builder per scene name. The lane builder
/// creates every object, links the components to each other through set, and keeps the pin images,
/// score rows and popups that screen and Host.show read back later.
/// </summary>
public static class Scenes
{
	// The lane's layout: the ball starts at the foul line, the head pin stands at z 90.
	public static readonly Vector3 BallStart = new Vector3( 0, 0.5f, 0 );
	/// <summary>
	/// Added to BallStart, this gives the main camera's resting spot behind and above the ball. The
	/// same sum is the end of CameraMove's flight and the sub camera's start.
	/// </summary>
	public static readonly Vector3 CameraOffset = new Vector3( 0, 2.5f, -6 );
	/// <summary>
	/// Pin spots in rack units, with x across and y down the lane from the head pin. Rows are 1.3
	/// apart and neighbours 1.5 apart in x; rack multiplies both by its scale.
	/// </summary>
	private static readonly Vector2[] PinSpots =
	{
		new Vector2( 0, 0 ), new Vector2( -0.75f, 1.3f ), new Vector2( 0.75f, 1.3f ), new Vector2( -1.5f, 2.6f ), new Vector2( 0, 2.6f ),
		new Vector2( 1.5f, 2.6f ), new Vector2( -2.25f, 3.9f ), new Vector2( -0.75f, 3.9f ), new Vector2( 0.75f, 3.9f ), new Vector2( 2.25f, 3.9f ),
	};
	/// <summary>
	/// Index i is also the item's description id and its Def.ITEM_TYPE value, and ItemPrices[i] is
	/// its price, so the two arrays must keep the same order and length.
	/// </summary>
	private static readonly string[] ItemNames = { "SizeUp", "NoGutter", "BonusPin", "TwinBall", "GhostBall" };
	private static readonly int[] ItemPrices = { 10, 10, 5, 15, 15 };

	// What show() reads: the popups, the pin visualizer and the score rows of the lane scene.
	public static List<GameObject> popups = new List<GameObject>();
	/// <summary>
	/// Empty until ui runs, so screen prints no pin line and no rows before the lane scene exists.
	/// </summary>
	private static Image[] _pinImages = new Image[ 0 ];
	private static Transform[] _rows = new Transform[ 0 ];

	/// <summary>
	/// The lambda captures the chosen mode and opponent, so every later load of MainScene rebuilds
	/// the lane with the same settings.
	/// </summary>
	public static void Register( GameManager.GameModeType mode, bool isComputer, bool isBonusStage )
	{
		SceneManager.Register( "Intro", intro );
		// The main menu is not part of this code: the lane scene stands under its name.
		SceneManager.Register( "MainScene", () => lane( mode, isComputer, isBonusStage ) );
	}

	private static void intro()
	{
		// Intro holds one object that carries the initializer and the two loaders.
		GameObject go = new GameObject( "Initialize" );
		go.AddComponent<Initialize>();
		go.AddComponent<JSONLoader>();
		go.AddComponent<ImageLoader>();
	}

	private static void lane( GameManager.GameModeType mode, bool isComputer, bool isBonusStage )
	{
		// The menu's part: the mode, the opponent, the bonus stage and, for MULTI, the names the
		// network layer gives.
		GameManager gm = GameManager.Instance;
		// These fields are set before any lane component is created, so a component that reads
		// them on creation already sees the chosen mode.
		gm.gameMode = mode;
		gm.isComputer = isComputer;
		gm.isBonusStage = isBonusStage;
		gm.startPlayer = 1;
		gm.myName = "PLAYER";
		gm.enemyName = isComputer ? "COMPUTER" : "OPPONENT";
		// The bonus stage is played on the 100-pin lane.
		bool isWide = mode == GameManager.GameModeType.PIN_100 || isBonusStage;

		// Ghost balls pass through the Block and Pillar obstacles, which obstacle puts on the
		// Obstacle layer. The SpeedUp trigger stays on Default and is not affected.
		Physics.IgnoreLayerCollision( LayerMask.NameToLayer( "GhostBall" ), LayerMask.NameToLayer( "Obstacle" ) );

		add<InputManager>( new GameObject( "InputManager" ) );
		GameObject sound = new GameObject( "SoundManager" );
		// The sound manager plays through an AudioSource on its own object.
		add<SoundManager>( sound, "_audio", sound.AddComponent<AudioSource>() );

		Camera mainCam = add<Camera>( at( new GameObject( "Main Camera" ), BallStart + CameraOffset ) );
		mainCam.gameObject.tag = "MainCamera";
		Camera subCam = add<Camera>( new GameObject( "Sub Camera" ) );

		// The lane: ground, gutters, back wall and the finish line.
		float width = isWide ? 13.4f : 5.4f;
		// The wide lane is 13.4 across instead of 5.4. The ground is 117 long and centred at z
		// 58.5, so it spans z 0 to 117.
		GameObject ground = box( "Ground", new Vector3( 0, -0.5f, 58.5f ), new Vector3( width, 1, 117 ), "Ground" );
		for( int side = -1; side <= 1; side += 2 )
		{
			// side -1 and 1 give one gutter each. On the narrow lane the centres sit at x ±(2.7 +
			// 0.8) = ±3.5, so each 1.6-wide gutter spans 2.7 to 4.3 from the middle, just outside
			// the ground's edge.
			box( side < 0 ? "GutterLeft" : "GutterRight", new Vector3( side * ( width * 0.5f + 0.8f ), -1, 58.5f ), new Vector3( 1.6f, 1, 117 ), "Default" ).tag = "Gutter";
		}
		box( "BackWall", new Vector3( 0, 2, 110 ), new Vector3( 30, 6, 1 ), "Default" );
		// The finish line at z 104 is a trigger, past the racks and in front of the back wall at
		// 110.
		add<FinishLine>( box( "FinishLine", new Vector3( 0, 1, 104 ), new Vector3( 30, 4, 0.5f ), "Default", true ) );
		GameObject gutterBlocker = new GameObject( "GutterBlocker" );
		// The gutter blocker starts inactive and reaches Game as a bare object.
		gutterBlocker.SetActive( false );

		// The ball and its twin.
		Transform createPosition = at( new GameObject( "BallStart" ), BallStart ).transform;
		// The twin is built first and switched off. MoveBall gets the twin's Rigidbody and
		// BallPower alongside the main ball's own.
		GameObject twin = ball( "TwinBall" );
		twin.SetActive( false );
		GameObject ballObject = ball( "Ball" );
		// Each name and value pair fills one serialized field of MoveBall. The big back swing's
		// path starts 0.25 higher than the normal one, and the ten ball textures are named Ball0
		// to Ball9.
		MoveBall moveBall = add<MoveBall>( ballObject,
			"_cameraPosition", CameraOffset, "_createPosition", createPosition,
			"_ballPower", ballObject.GetComponent<BallPower>(), "_twinBallPower", twin.GetComponent<BallPower>(),
			"_twinBall", twin.GetComponent<Rigidbody>(), "_audio", ballObject.GetComponent<AudioSource>(),
			"_backSwing", new[] { BallStart, new Vector3( 0, 0.5f, -1.5f ), new Vector3( 0, 2, -1.5f ) },
			"_backSwingBig", new[] { new Vector3( 0, 0.75f, 0 ), new Vector3( 0, 0.75f, -1.5f ), new Vector3( 0, 2.25f, -1.5f ) },
			"_soundPin", art<AudioClip>( "Pin" ), "_soundBallThrow", art<AudioClip>( "BallThrow" ), "_soundBallRoll", art<AudioClip>( "BallRoll" ),
			"_soundBallGutter", art<AudioClip>( "BallGutter" ), "_soundBallGutterRoll", art<AudioClip>( "BallGutterRoll" ),
			"_ballTexture", Enumerable.Range( 0, 10 ).Select( i => art<Texture>( "Ball" + i ) ).ToArray() );

		// One rack, or ten small ones on the 100-pin lane (rows of 1, 2, 3 and 4 racks).
		List<PinControl> racks = new List<PinControl>();
		if( isWide )
		{
			// Row r holds r + 1 racks at scale 0.6, centred on x 0 and 3.3 apart, with rows 3.5
			// apart from z 85. For example, row 3 puts racks at x -4.95, -1.65, 1.65 and 4.95, at
			// z 95.5, for ten racks in all.
			for( int row = 0; row < 4; row++ )
			{
				for( int i = 0; i <= row; i++ )
				{
					racks.Add( rack( new Vector3( ( i - row * 0.5f ) * 3.3f, 0, 85 + row * 3.5f ), 0.6f ) );
				}
			}
		}
		else
		{
			// The normal lane has one full-size rack with its head pin at z 90.
			racks.Add( rack( new Vector3( 0, 0, 90 ), 1 ) );
		}

		GameObject backgrounds = new GameObject( "Backgrounds" );
		// MapTools gets three obstacle prefabs and one prefab per BGType and LaneType name, in
		// enum order, so an enum value indexes its own list.
		MapTools mapTools = add<MapTools>( new GameObject( "MapTools" ),
			"_obstacleList", new[] { obstacle( Obstacle.ObstacleType.Block, false ), obstacle( Obstacle.ObstacleType.Pillar, false ), obstacle( Obstacle.ObstacleType.SpeedUp, true ) },
			"_backgroundParents", backgrounds,
			"_backgroundList", System.Enum.GetNames( typeof( BGType ) ).Select( n => EngineHost.CreatePrefab( n ) ).ToArray(),
			"_laneList", System.Enum.GetNames( typeof( LaneType ) ).Select( n => EngineHost.CreatePrefab( n ) ).ToArray() );

		GameObject timer = new GameObject( "MultiTimer" );
		// The timer's text is a child of the timer object.
		MultiTimer multiTimer = add<MultiTimer>( timer, "_timeText", text( "TimerText", timer, "" ) );
		SubCameraController subCamera = add<SubCameraController>( new GameObject( "SubCameraController" ),
			"_camera", subCam, "_target", ballObject.transform, "_startPosition", BallStart + CameraOffset );
		CameraMove camMove = add<CameraMove>( new GameObject( "CameraMove" ),
			"_camera", mainCam, "_startPosition", new Vector3( 0, 6, 95 ), "_endPosition", BallStart + CameraOffset );

		// Game is added after every component it is handed exists; the Computer is created inline
		// here. The UI is built after it.
		add<Game>( new GameObject( "Game" ),
			"_pinControls", racks.ToArray(), "_ball", moveBall, "_computer", add<Computer>( new GameObject( "Computer" ) ),
			"_mapTools", mapTools, "_gutterBlocker", gutterBlocker, "_ground", ground, "_camMove", camMove, "_mainCam", mainCam,
			"_subCameraController", subCamera, "_soundContinue", art<AudioClip>( "Continue" ), "_multiTimer", multiTimer );

		ui( mode );
	}

	private static void ui( GameManager.GameModeType mode )
	{
		GameObject canvas = new GameObject( "Canvas" );
		// The popup list is replaced on each build, so show never lists popups from an earlier
		// lane scene.
		popups = new List<GameObject>();

		// The item bar, its tooltip and the purchase popup.
		GameObject descriptionObject = new GameObject( "ItemDescription" );
		descriptionObject.transform.SetParent( canvas.transform );
		Text descriptionText = text( "DescriptionText", descriptionObject, "" );
		descriptionText.rectTransform.sizeDelta = new Vector2( 400, 100 );
		ItemDescription description = add<ItemDescription>( descriptionObject,
			"_background", descriptionObject.AddComponent<Image>(), "_itemDescription", descriptionText );

		// The purchase popup starts hidden like every popup, and its buy and close buttons call
		// ItemPurchase.
		GameObject purchaseObject = popup( "ItemPurchase", canvas, "BUY FOR DIAMONDS?" );
		ItemPurchase purchase = add<ItemPurchase>( purchaseObject,
			"_purchaseIcon", image( "PurchaseIcon", purchaseObject, null ), "_priceText", text( "PurchasePrice", purchaseObject, "" ),
			"_bonusPin", art<Sprite>( "IconBonusPin" ), "_ghostBall", art<Sprite>( "IconGhostBall" ), "_noGutter", art<Sprite>( "IconNoGutter" ),
			"_twinBall", art<Sprite>( "IconTwinBall" ), "_sizeUp", art<Sprite>( "IconSizeUp" ), "_soundButton", art<AudioClip>( "Button" ) );
		button( "PurchaseButton", purchaseObject, purchase.OnClick );
		button( "PurchaseClose", purchaseObject, purchase.close );

		GameObject bar = new GameObject( "ItemBar" );
		bar.transform.SetParent( canvas.transform );
		ItemBoxManager manager = bar.AddComponent<ItemBoxManager>();
		// One box per item name; inside the loop, i serves as the description id, the item type
		// and the price index.
		ItemBox[] boxes = new ItemBox[ ItemNames.Length ];
		for( int i = 0; i < boxes.Length; i++ )
		{
			GameObject boxObject = new GameObject( "Item" + ItemNames[i] );
			boxObject.transform.SetParent( bar.transform );
			ItemBox itemBox = boxObject.AddComponent<ItemBox>();
			// The hint image later gets its own button, and the box gets one too. Because button
			// reuses an object that already carries the wanted name, both buttons sit on those
			// objects themselves, and clicking them by name reaches their listeners.
			Image hint = image( "Hint" + ItemNames[i], boxObject, "HintOff" );
			set( itemBox, "_imgIcon", boxObject.AddComponent<Image>(), "_sprIconOn", art<Sprite>( "Icon" + ItemNames[i] ),
				"_sprIconOff", art<Sprite>( "Icon" + ItemNames[i] + "Off" ), "_button", button( boxObject.name, boxObject, itemBox.useItem ),
				"_count", text( "Count" + ItemNames[i], boxObject, "" ), "_priceIcon", image( "PriceIcon" + ItemNames[i], boxObject, null ),
				"_spriteDiamond", art<Sprite>( "Diamond" ), "_priceBtn", image( "PriceButton" + ItemNames[i], boxObject, null ), "_price", ItemPrices[i],
				"_spriteBtnUse", art<Sprite>( "ButtonUse" ), "_spriteBtnDiamond", art<Sprite>( "ButtonDiamond" ), "_manager", manager,
				"_imgHint", hint, "_sprHintOn", art<Sprite>( "HintOn" ), "_sprHintOff", art<Sprite>( "HintOff" ),
				"_itemDescription", description, "_descriptionId", i, "_itemPurchase", purchase,
				"_soundButton", art<AudioClip>( "Button" ), "_soundUseItem", art<AudioClip>( "UseItem" ), "_itemType", (Def.ITEM_TYPE)i );
			button( hint.name, hint.gameObject, itemBox.showDiscription );
			boxes[i] = itemBox;
		}
		set( manager, "_itemBoxList", boxes, "_descriptionPopup", description, "_purchasePopup", purchase );

		// The in-game screen.
		GameObject frameBox = EngineHost.CreatePrefab( "FrameBox" );
		( (RectTransform)frameBox.transform ).sizeDelta = new Vector2( 80, 80 );
		// The FrameBox prefab gets the three roll texts before FrameNo. screen keeps the first
		// three texts of each box, so this order decides which texts it prints.
		foreach( string name in new[] { "Roll1", "Roll2", "Roll3", "FrameNo" } )
		{
			text( name, frameBox, "" );
		}
		GameObject pinVisualizer = new GameObject( "PinVisualizer" );
		pinVisualizer.transform.SetParent( canvas.transform );
		// PinImage1 to PinImage10 all start on the PinStand sprite, and screen reads their sprite
		// names.
		_pinImages = Enumerable.Range( 1, 10 ).Select( i => image( "PinImage" + i, pinVisualizer, "PinStand" ) ).ToArray();
		// The two rows are the parents that UIIngame gets for its frame boxes, and screen prints
		// each active row's boxes.
		_rows = new[] { new GameObject( "Row1" ).transform, new GameObject( "Row2" ).transform };

		GameObject tutorialObject = popup( "TutorialPopup", canvas, null );
		TutorialPopup tutorial = add<TutorialPopup>( tutorialObject, "_hintText", text( "TutorialHint", tutorialObject, "" ) );

		GameObject ingame = new GameObject( "IngameUI" );
		ingame.transform.SetParent( canvas.transform );
		add<UIIngame>( ingame, "_frameBoxPrefab", frameBox, "_frameBoxParents", _rows,
			"_totalScoreTexts", new[] { text( "Total1", ingame, "" ), text( "Total2", ingame, "" ) }, "_frameText", text( "FrameText", ingame, "" ),
			"_goalText", text( "GoalText", ingame, "" ), "_noticeText", text( "NoticeText", ingame, "" ), "_alertText", text( "AlertText", ingame, "" ),
			"_pinImages", _pinImages, "_sprPinStand", art<Sprite>( "PinStand" ), "_sprPinDown", art<Sprite>( "PinDown" ),
			"_sprPinBonus", art<Sprite>( "PinBonus" ), "_itemBoxManager", manager, "_tutorialPopup", tutorial );
		// The skip button looks up Game.Instance at click time, not when the button is built.
		button( "SkipButton", canvas, () => Game.Instance.skipCamMove() );

		// Quick chat, shown in MULTI.
		GameObject chat = new GameObject( "Chat" );
		chat.transform.SetParent( canvas.transform );
		// The message box prefab carries both bubbles as children. screen tells mine from the
		// opponent's by whether child 0, MyBubble, is active.
		GameObject messageBox = EngineHost.CreatePrefab( "MessageBox" );
		GameObject myBubble = new GameObject( "MyBubble" );
		GameObject enemyBubble = new GameObject( "EnemyBubble" );
		myBubble.transform.SetParent( messageBox.transform );
		enemyBubble.transform.SetParent( messageBox.transform );
		add<MessageBox>( messageBox, "_imgIcon", image( "Icon", messageBox, null ), "_myBG", myBubble, "_enemyBG", enemyBubble,
			"_sprIconList", Enumerable.Range( 0, 8 ).Select( i => art<Sprite>( "Chat" + i ) ).ToArray() );
		MessageManager messages = add<MessageManager>( chat, "_content", new GameObject( "MessageContent" ).transform, "_messageBox", messageBox );
		// Four quick-chat buttons, Chat0 to Chat3, each passing its index as the message type.
		for( int i = 0; i < 4; i++ )
		{
			GameObject chatButton = new GameObject( "Chat" + i );
			chatButton.transform.SetParent( chat.transform );
			MessageButton messageButton = add<MessageButton>( chatButton, "_messageType", i, "_manager", messages );
			button( chatButton.name, chatButton, messageButton.OnClick );
		}
		// Chat is built in every mode but stays active only in MULTI.
		chat.SetActive( mode == GameManager.GameModeType.MULTI );

		// The popups that UIManager shows by name; their buttons close them, as the scene wires them.
		GameObject choice = popup( "ChoicePopup", canvas, "NOT ENOUGH DIAMONDS" );
		button( "ChoiceClose", choice, () => choice.SetActive( false ) );
		GameObject gameOver = popup( "GameOverPopup", canvas, null );
		add<GameOverPopup>( gameOver, "_scoreText", text( "FinalScore", gameOver, "" ) );
		// Closing the game-over popup reloads MainScene, which rebuilds the lane from the captured
		// settings.
		button( "GameOverClose", gameOver, () => UIManager.Instance.changeScene( "MainScene" ) );
		GameObject continuePopup = popup( "ContinuePopup", canvas, "CONTINUE?" );
		button( "ContinueButton", continuePopup, () => { continuePopup.SetActive( false ); Game.Instance.continueGame(); } );
		// Both continue buttons hide the popup first. Giving up then opens the game-over popup
		// through UIManager.
		button( "GiveUpButton", continuePopup, () => { continuePopup.SetActive( false ); UIManager.Instance.showPopup( "GameOverPopup", 0, true ); } );
		GameObject multiStart = multiStartPopup( "MultiStartPopup", canvas );
		GameObject korMultiStart = multiStartPopup( "KorMultiStartPopup", canvas );
		// UIManager gets five popups. The purchase and tutorial popups are not among them, but
		// popup still records them for show.
		add<UIManager>( new GameObject( "UIManager" ), "_popups", new[] { choice, continuePopup, gameOver, multiStart, korMultiStart } );
	}

	private static GameObject multiStartPopup( string name, GameObject canvas )
	{
		// The two match popups differ only in name. The start button's name is derived from it, so
		// MultiStartPopup gives MultiStartButton; clicking it hides the popup and starts the
		// camera flight.
		GameObject go = popup( name, canvas, "MATCH" );
		GameObject panel = new GameObject( "MultiInfo" );
		panel.transform.SetParent( go.transform );
		add<MultiInfoDataManager>( panel, "_myName", text( "MyName", panel, "" ), "_enemyName", text( "EnemyName", panel, "" ),
			"_myWinrate", text( "MyWinrate", panel, "" ), "_enemyWinrate", text( "EnemyWinrate", panel, "" ),
			"_myNetworkStatus", image( "MyNetwork", panel, null ), "_enemyNetworkStatus", image( "EnemyNetwork", panel, null ),
			"_sprNetworkOk", art<Sprite>( "NetworkOk" ), "_sprNetworkBad", art<Sprite>( "NetworkBad" ) );
		button( name.Replace( "Popup", "Button" ), go, () => { go.SetActive( false ); Game.Instance.startCamMove(); } );
		return go;
	}

	// The ball and its twin: layer Ball, a sphere of size 1 with a rigidbody.
	private static GameObject ball( string name )
	{
		GameObject go = at( new GameObject( name ), BallStart );
		go.layer = LayerMask.NameToLayer( "Ball" );
		go.AddComponent<MeshRenderer>();
		go.AddComponent<SphereCollider>().radius = 0.5f;
		go.AddComponent<Rigidbody>();
		// Each ball carries its own AudioSource and BallPower, which lane hands to MoveBall for
		// both balls.
		go.AddComponent<AudioSource>();
		go.AddComponent<BallPower>();
		return go;
	}

	private static PinControl rack( Vector3 position, float scale )
	{
		GameObject go = at( new GameObject( "Pins" ), position );
		Rigidbody[] pins = new Rigidbody[ 10 ];
		for( int i = 0; i < 10; i++ )
		{
			// Each pin is a 0.6 by 1.5 by 0.6 box times the scale, raised by half its height so it
			// stands on the lane. At scale 0.6 a pin is 0.9 tall and sits at local y 0.45.
			GameObject pin = box( "Pin" + ( i + 1 ), Vector3.zero, new Vector3( 0.6f, 1.5f, 0.6f ) * scale, "Pin" );
			pin.transform.SetParent( go.transform );
			pin.transform.localPosition = new Vector3( PinSpots[i].x * scale, 0.75f * scale, PinSpots[i].y * scale );
			pin.AddComponent<MeshRenderer>();
			pins[i] = pin.AddComponent<Rigidbody>();
		}
		// PinControl receives the ten rigidbodies in pin-number order, Pin1 first.
		return add<PinControl>( go, "_pins", pins );
	}

	private static GameObject obstacle( Obstacle.ObstacleType type, bool isTrigger )
	{
		GameObject go = EngineHost.CreatePrefab( type.ToString() );
		// Trigger obstacles stay on Default and are tagged SpeedUp; solid ones go on the Obstacle
		// layer, which the ghost ball ignores.
		go.layer = LayerMask.NameToLayer( isTrigger ? "Default" : "Obstacle" );
		go.tag = isTrigger ? "SpeedUp" : "Untagged";
		go.AddComponent<BoxCollider>().isTrigger = isTrigger;
		go.AddComponent<MeshRenderer>();
		add<Obstacle>( go, "_type", type );
		return go;
	}

	private static GameObject box( string name, Vector3 position, Vector3 scale, string layer, bool isTrigger = false )
	{
		GameObject go = at( new GameObject( name ), position );
		go.transform.localScale = scale;
		go.layer = LayerMask.NameToLayer( layer );
		// The box collider is solid unless isTrigger is passed; the finish line is the only caller
		// that passes it.
		go.AddComponent<BoxCollider>().isTrigger = isTrigger;
		return go;
	}

	private static GameObject popup( string name, GameObject canvas, string message )
	{
		GameObject go = new GameObject( name );
		go.transform.SetParent( canvas.transform );
		if( message != null )
		{
			text( name + "Text", go, message );
		}
		// Every popup is parented to the canvas, hidden at once and recorded in popups. A non-null
		// message adds a text named after the popup plus "Text".
		go.SetActive( false );
		popups.Add( go );
		return go;
	}

	private static Text text( string name, GameObject parent, string value )
	{
		GameObject go = new GameObject( name );
		// A null parent leaves the text at the root.
		if( parent != null )
		{
			go.transform.SetParent( parent.transform );
		}
		Text t = go.AddComponent<Text>();
		t.text = value;
		return t;
	}

	private static Image image( string name, GameObject parent, string sprite )
	{
		GameObject go = new GameObject( name );
		go.transform.SetParent( parent.transform );
		Image i = go.AddComponent<Image>();
		// A null sprite name leaves the image empty; otherwise it gets a new placeholder sprite
		// with that name.
		i.sprite = sprite == null ? null : art<Sprite>( sprite );
		return i;
	}

	// A button on its own object, or on the given object when it carries that name.
	private static Button button( string name, GameObject parent, UnityAction action )
	{
		// When the parent already carries the name, the button goes on the parent itself, so a
		// click that finds the object by name finds the Button too.
		GameObject go = parent.name == name ? parent : new GameObject( name );
		if( go != parent )
		{
			go.transform.SetParent( parent.transform );
		}
		Button b = go.AddComponent<Button>();
		// Each call adds one listener to the new component.
		b.onClick.AddListener( action );
		return b;
	}

	// Missing art and sound: a blank placeholder with a name.
	private static T art<T>( string name ) where T : Object, new()
	{
		// Each call makes a new object, so two requests for the same name give distinct objects
		// that share only the name. screen therefore compares sprites by name.
		return new T { name = name };
	}

	private static GameObject at( GameObject go, Vector3 position )
	{
		go.transform.position = position;
		return go;
	}

	private static T add<T>( GameObject go, params object[] fields ) where T : Component
	{
		// The component exists before set runs, so its fields are filled after it is added to the
		// object.
		T component = go.AddComponent<T>();
		set( component, fields );
		return component;
	}

	// The inspector: serialized fields, private ones included, given as name/value pairs.
	public static void set( object target, params object[] fields )
	{
		// fields alternates name and value. The lookup climbs the base types, because GetField on
		// a derived type does not return private fields declared in its base classes.
		for( int i = 0; i < fields.Length; i += 2 )
		{
			FieldInfo f = null;
			for( System.Type t = target.GetType(); f == null && t != null; t = t.BaseType )
			{
				f = t.GetField( (string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
			}
			object value = fields[ i + 1 ];
			// A GameObject given for a field of another type is replaced by its component of that
			// field's type, the way the inspector fills a component slot from a dropped object.
			if( value is GameObject go && f.FieldType != typeof( GameObject ) )
			{
				value = go.GetComponent( f.FieldType );
			}
			f.SetValue( target, value );
		}
	}

	// The pin visualizer and the score rows, as show() prints them.
	public static string screen()
	{
		StringBuilder sb = new StringBuilder();
		// The pin line is printed only once the first pin image exists and is active.
		if( _pinImages.Length > 0 && _pinImages[0] != null && _pinImages[0].gameObject.activeInHierarchy )
		{
			sb.Append( "pins standing:" );
			for( int i = 0; i < _pinImages.Length; i++ )
			{
				string sprite = _pinImages[i].sprite == null ? "" : _pinImages[i].sprite.name;
				// Down pins are left out and bonus pins get a star. With pin 7 down and pin 10
				// bonus, the line reads "pins standing: 1 2 3 4 5 6 8 9 10*".
				sb.Append( sprite == "PinDown" ? "" : " " + ( i + 1 ) + ( sprite == "PinBonus" ? "*" : "" ) );
			}
			sb.Append( '\n' );
		}
		foreach( Transform row in _rows.Where( r => r != null && r.gameObject.activeInHierarchy ) )
		{
			sb.Append( row.name ).Append( ':' );
			// Each child of a row is a frame box. Its first three texts are joined and empty ones
			// dropped, so rolls "7", "/" and "" print as "| 7 /".
			for( int i = 0; i < row.childCount; i++ )
			{
				Text[] rolls = row.GetChild( i ).GetComponentsInChildren<Text>();
				sb.Append( " | " ).Append( string.Join( " ", rolls.Take( 3 ).Select( r => r.text ).Where( r => r.Length > 0 ) ) );
			}
			sb.Append( '\n' );
		}
		foreach( MessageBox bubble in Object.FindObjectsOfType<MessageBox>() )
		{
			Image icon = bubble.GetComponentInChildren<Image>();
			// A bubble counts as mine when its child 0 is active, and otherwise as the opponent's.
			// Its first child Image is the Icon that ui adds, and that image's sprite name is
			// printed.
			sb.Append( "bubble " ).Append( bubble.transform.GetChild( 0 ).gameObject.activeSelf ? "mine " : "opponent's " )
				.Append( icon.sprite == null ? "" : icon.sprite.name ).Append( '\n' );
		}
		return sb.ToString();
	}
}
