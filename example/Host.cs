// The host's part: turns one input line into the event it stands for, and prints what the screen
// shows. Unity would do this with its player loop, touch screen and inspector.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Parses one command line at a time, changes the engine's input or the game's state to match, and
/// runs frames. The text it returns is all the output for that line. _last carries one call's
/// result into a later line's arguments.
/// </summary>
public static class Host
{
	/// <summary>
	/// Holds the result of the most recent call that returned a value; arg hands it out when an
	/// argument is written as "$", so one call's result can feed the next.
	/// </summary>
	private static object _last;

	/// <summary>
	/// Points the engine's data, persistent and cache paths at src/ and at two folders under
	/// runDir, and creates those folders. The scene builders are registered before LoadScene so
	/// that the name Intro is known when it is asked for.
	/// </summary>
	public static void Start( GameManager.GameModeType mode, bool isComputer, string runDir, bool isBonusStage = false )
	{
		Application.dataPath = findSrc();
		Application.persistentDataPath = Path.Combine( runDir, "persistent" );
		Application.temporaryCachePath = Path.Combine( runDir, "cache" );
		Directory.CreateDirectory( Application.persistentDataPath );
		Directory.CreateDirectory( Application.temporaryCachePath );

		Scenes.Register( mode, isComputer, isBonusStage );
		SceneManager.LoadScene( "Intro" );
	}

	// src/ plays Unity's Assets folder.
	private static string findSrc()
	{
		// Walks up from the program's base directory one parent at a time; the first directory
		// holding src/Game.cs wins, so the nearest copy of the sources is used.
		for( DirectoryInfo d = new DirectoryInfo( AppContext.BaseDirectory ); d != null; d = d.Parent )
		{
			if( File.Exists( Path.Combine( d.FullName, "src", "Game.cs" ) ) )
			{
				return Path.Combine( d.FullName, "src" );
			}
		}
		// Reaching the filesystem root without a match ends the start here, before any scene
		// exists.
		throw new DirectoryNotFoundException( "src/ of the game" );
	}

	public static string Do( string line )
	{
		// Splits into at most three words: the verb, its first word and the whole rest of the
		// line, so "touch began 10 20" keeps "10 20" together in w[2]. A blank line returns
		// nothing and runs no frame.
		string[] w = line.Trim().Split( ' ', 3, StringSplitOptions.RemoveEmptyEntries );
		if( w.Length == 0 )
		{
			return "";
		}

		string output = "";
		switch( w[0] )
		{
		case "wait":
			// wait runs the engine for the given amount of time and returns at once, without the
			// extra frame that the other event verbs get below.
			EngineHost.Run( num( w[1] ) );
			return "";
		case "touch":
			string[] t = w[2].Split( ' ' );
			// The phase name is matched case-insensitively, so "began" and "Began" both name
			// TouchPhase.Began.
			TouchPhase phase = (TouchPhase)Enum.Parse( typeof( TouchPhase ), w[1], true );
			Input.AddTouch( phase, new Vector2( num( t[0] ), num( t[1] ) ) );
			break;
		case "tilt":
			Input.acceleration = new Vector3( num( w[1] ), 0, 0 );
			break;
		case "click":
			click( w[1] );
			break;
		case "call":
			// For call, the rest of the line is optional; without it, call prefers an overload
			// with no parameters.
			output = call( w[1], w.Length > 2 ? w[2] : "" );
			break;
		case "recv":
			if( w[1] == "replay" )
			{
				// A replay packet arrives as hex text and is queued as raw bytes; "ping" sets the
				// delay time directly, and any other name queues an integer message.
				GameManager.Instance.multiData.Enqueue( Convert.FromHexString( w[2] ) );
			}
			else if( w[1] == "ping" )
			{
				GameManager.Instance.pingDelayTime = int.Parse( w[2] );
			}
			else
			{
				GameManager.Instance._multiMessage.Enqueue( int.Parse( w[2] ) );
			}
			break;
		case "show":
			return show();
		default:
			return "unknown line: " + line + "\n";
		}

		// Every event verb is followed by one frame so the game reacts before the next line is
		// read; wait, show and unknown lines have already returned.
		EngineHost.Run( EngineHost.frameTime );
		return output;
	}

	private static float num( string s )
	{
		// The invariant culture keeps "0.5" a half whatever the machine's locale.
		return float.Parse( s, CultureInfo.InvariantCulture );
	}

	private static void click( string name )
	{
		GameObject go = GameObject.Find( name );
		Button button = go == null ? null : go.GetComponent<Button>();
		// A missing object, one without a Button, or a button that is not interactable is ignored
		// silently, as a tap on a disabled button would be.
		if( button != null && button.interactable )
		{
			button.onClick.Invoke();
		}
	}

	// The inspector's or another script's call: a public method (or, as the inspector sets it, a
	// public field) of the scene's object of that type, or a static one.
	private static string call( string target, string rest )
	{
		// Splits at the last dot, so "UIManager.showPopup" gives the type UIManager and the member
		// showPopup. Types are looked up only in the assembly that holds Game.
		int dot = target.LastIndexOf( '.' );
		Type type = typeof( Game ).Assembly.GetType( target.Substring( 0, dot ) );
		string name = target.Substring( dot + 1 );
		// The player's diamonds, items and their effects are left to the player's own clicks.
		if( type == null || type == typeof( Game ) || type == typeof( ItemPurchase ) || type == typeof( PlayerInfo ) )
		{
			return "no call to " + target + "\n";
		}

		// Among public static and instance methods with this name, one whose parameter count fits
		// is preferred: none when rest is empty, one otherwise. OrderBy is stable, so the other
		// overloads keep their order behind it.
		MethodInfo m = type.GetMethods( BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance )
			.Where( x => x.Name == name )
			.OrderBy( x => x.GetParameters().Length == ( rest.Length == 0 ? 0 : 1 ) ? 0 : 1 )
			.FirstOrDefault();
		// The field is used only when no method of that name exists.
		FieldInfo f = type.GetField( name );
		if( m == null && f == null )
		{
			return "no member " + target + "\n";
		}
		bool isStatic = m != null ? m.IsStatic : f.IsStatic;
		// Instance members run on the first object of that type that the scene holds. A type that
		// is not a UnityEngine.Object gets no instance and is refused below.
		object self = isStatic || !typeof( UnityEngine.Object ).IsAssignableFrom( type ) ? null : UnityEngine.Object.FindObjectOfType( type );
		if( !isStatic && self == null )
		{
			return "no " + type.Name + " in the scene\n";
		}
		if( m == null )
		{
			f.SetValue( self, arg( rest, f.FieldType ) );
			return "";
		}

		ParameterInfo[] ps = m.GetParameters();
		// With zero or one parameter, the whole rest is a single argument. Otherwise rest is split
		// into at most as many words as there are parameters, so the last parameter takes whatever
		// remains, and missing words become empty strings.
		string[] words = ps.Length <= 1 ? new[] { rest } : rest.Split( ' ', ps.Length );
		object[] args = new object[ ps.Length ];
		for( int i = 0; i < ps.Length; i++ )
		{
			args[i] = arg( i < words.Length ? words[i] : "", ps[i].ParameterType );
		}

		object result = m.Invoke( self, args );
		if( m.ReturnType == typeof( void ) )
		{
			return "";
		}
		// Void calls leave _last untouched; any other result, null included, replaces it.
		_last = result;
		return "=> " + format( result ) + "\n";
	}

	// "$" is the value that the last call returned.
	private static object arg( string s, Type type )
	{
		if( s == "$" )
		{
			return _last;
		}
		if( type.IsEnum )
		{
			return Enum.Parse( type, s, true );
		}
		if( type.IsArray )
		{
			// Arrays are written comma-separated and each element follows the same rules, so
			// "1,2,3" for an int[] gives three elements and "$" can stand for one element.
			string[] parts = s.Split( ',' );
			Array a = Array.CreateInstance( type.GetElementType(), parts.Length );
			for( int i = 0; i < parts.Length; i++ )
			{
				a.SetValue( arg( parts[i], type.GetElementType() ), i );
			}
			return a;
		}
		// Everything else goes through Convert.ChangeType in the invariant culture, e.g. "true"
		// for a bool or "2.5" for a float.
		return Convert.ChangeType( s, type, CultureInfo.InvariantCulture );
	}

	private static string format( object value )
	{
		// JsonData objects and arrays print recursively as {key: value} and [a, b]; other JsonData
		// values fall through to the plain string conversion.
		if( value is JsonData j )
		{
			if( j.IsObject )
			{
				return "{" + string.Join( ", ", j.Keys.Select( k => k + ": " + format( j[k] ) ) ) + "}";
			}
			if( j.IsArray )
			{
				return "[" + string.Join( ", ", Enumerable.Range( 0, j.Count ).Select( i => format( j[i] ) ) ) + "]";
			}
		}
		if( value is UnityEngine.Object o )
		{
			return o.name;
		}
		return value == null ? "null" : Convert.ToString( value, CultureInfo.InvariantCulture );
	}

	// What the screen shows: the open popups, then every active text and the item buttons.
	private static string show()
	{
		StringBuilder sb = new StringBuilder();
		// Only popups active in the hierarchy are listed; destroyed ones compare equal to null and
		// are skipped.
		foreach( GameObject popup in Scenes.popups.Where( p => p != null && p.activeInHierarchy ) )
		{
			sb.Append( "popup " ).Append( popup.name ).Append( '\n' );
		}
		foreach( Text text in UnityEngine.Object.FindObjectsOfType<Text>() )
		{
			// The frame boxes' rolls come in the score rows below.
			if( text.enabled && !string.IsNullOrEmpty( text.text ) && !text.name.StartsWith( "Roll" ) && text.name != "FrameNo" )
			{
				sb.Append( text.name ).Append( ": " ).Append( text.text.Replace( "\n", " / " ) ).Append( '\n' );
			}
		}
		foreach( Button button in UnityEngine.Object.FindObjectsOfType<Button>() )
		{
			// Every button is listed, with " (off)" when it is not interactable, the same test
			// that click uses.
			sb.Append( "button " ).Append( button.name ).Append( button.interactable ? "" : " (off)" ).Append( '\n' );
		}
		// The pin visualizer, score rows and chat bubbles come last, from Scenes.screen.
		sb.Append( Scenes.screen() );
		return sb.ToString();
	}
}
