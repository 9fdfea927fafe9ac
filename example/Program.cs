// The host's part: plays Unity for the game's scripts. It builds the scenes, runs the frame loop and
// turns lines on standard input into the player's and the network's events (see README.md).
using System;
using System.IO;

public static class Program
{
	public static int Main( string[] args )
	{
		// The menu is not part of this code: its choice of mode (and, for MULTI, whether the
		// opponent is the computer, for STAGE whether it is the bonus stage) comes from the arguments.
		GameManager.GameModeType mode = GameManager.GameModeType.STAGE;
		if( args.Length > 0 && !Enum.TryParse( args[0], true, out mode ) )
		{
			Console.Error.WriteLine( "usage: example STAGE [bonus]|OFFLINE|PIN_100|MULTI [computer|person]" );
			return 2;
		}
		bool isComputer = args.Length < 2 || args[1] != "person";
		bool isBonusStage = mode == GameManager.GameModeType.STAGE && args.Length > 1 && args[1] == "bonus";

		Host.Start( mode, isComputer, Path.Combine( Directory.GetCurrentDirectory(), "run" ), isBonusStage );

		string line;
		while( ( line = Console.ReadLine() ) != null )
		{
			Console.Write( Host.Do( line ) );
		}
		return 0;
	}
}
