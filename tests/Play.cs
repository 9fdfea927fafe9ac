using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine and the game's singletons are process-wide, as in one running game.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

// Starts the game as the example does, in a fresh run folder, and plays lines as a player would.
public static class Play
{
	public static string Dir;

	public static void Start( GameManager.GameModeType mode, bool isComputer = true, Action saved = null, string dir = null, bool bonus = false )
	{
		EngineHost.Reset();
		forget();
		UnityEngine.Random.InitState( 7 );
		Dir = dir ?? Path.Combine( Path.GetTempPath(), "bowling-test-" + Guid.NewGuid().ToString( "N" ) );
		Host.Start( mode, isComputer, Dir, bonus );
		if( saved != null )
		{
			// The player's saved data, written by the test's own call before the intro loads it.
			saved();
			forget();
		}
	}

	// A new process: no singleton kept from an earlier test.
	static void forget()
	{
		foreach( Type t in typeof( Game ).Assembly.GetTypes() )
		{
			foreach( FieldInfo f in t.GetFields( BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public ) )
			{
				if( f.FieldType == t && !f.IsInitOnly && !f.IsLiteral )
				{
					f.SetValue( null, null );
				}
			}
		}
	}

	public static string Do( params string[] lines )
	{
		string output = "";
		foreach( string line in lines )
		{
			output += Host.Do( line );
		}
		return output;
	}

	// Intro, camera flight and frame notice: the ball is ready.
	public static void ToLane()
	{
		Do( "wait 6.6" );
	}

	// A swipe: the ball moved sideways by px pixels, then thrown upward with vx pixels of sideways swipe.
	public static void Throw( int px = 0, int vx = 0, float wait = 8 )
	{
		Do( "touch began 540 600", $"touch moved {540 + px} 600", $"touch moved {540 + px + vx} 1000", $"touch ended {540 + px + vx} 1000", "wait " + wait );
	}

	public static string Screen()
	{
		return Host.Do( "show" );
	}

	public static T Get<T>( object target, string name )
	{
		return (T)field( target, name ).GetValue( target );
	}

	static FieldInfo field( object target, string name )
	{
		for( Type t = target.GetType(); t != null; t = t.BaseType )
		{
			FieldInfo f = t.GetField( name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public );
			if( f != null )
			{
				return f;
			}
		}
		throw new MissingFieldException( name );
	}
}
