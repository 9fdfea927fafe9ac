/*
 * Plays whole matches and calls Game's scoring rules directly: stage goals with continue and
 * give-up, two-player turns, hundred pins, bonus stages, save and resume, pin-state names,
 * last-frame rolls and replay packet checks. The rule tests stop before the first throw and refill
 * the private _myScore list through rolls, so Game judges exactly the rolls given.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchTests
{
	/// <summary>
	/// A px 400 swipe with a 20 pixel flick leaves the lane on both rolls, so the frame gets two
	/// dashes.
	/// </summary>
	static void gutterFrame()
	{
		Play.Throw( 400, 20, 10 );
		Play.Throw( 400, 20, 13 );
	}

	[Fact]
	public void StartOpensTheMainSceneAfterThreeSecondsWithTheSavedData()
	{
		Play.Start( GameManager.GameModeType.STAGE, saved: () => PlayerInfo.Instance.level = 2 );
		// The main scene loads between 2.9 and 3.1 s, and the screen is already kept awake before
		// it loads. The goal for level 2 is 30.
		Play.Do( "wait 2.9" );
		Assert.Null( Object.FindObjectOfType<Game>() );
		Assert.Equal( SleepTimeout.NeverSleep, UnityEngine.Screen.sleepTimeout );
		Play.Do( "wait 0.2" );
		Assert.NotNull( Object.FindObjectOfType<Game>() );
		Assert.Equal( 2, PlayerInfo.Instance.level );
		Assert.Contains( "GoalText: GOAL 30", Play.Screen() );
	}

	[Fact]
	public void StageBelowItsGoalOffersContinueThenEndsWithAnAd()
	{
		Play.Start( GameManager.GameModeType.STAGE );
		Play.ToLane();
		Assert.Contains( "GoalText: GOAL 25", Play.Screen() );
		for( int f = 0; f < 5; f++ )
		{
			gutterFrame();
		}
		string screen = Play.Screen();
		Assert.Contains( "popup ContinuePopup", screen );
		Assert.Contains( "Row1: | - - | - - | - - | - - | - -\n", screen );
		// Five dashed frames miss the goal of 25. The continue popup comes with the stage saved to
		// temp_stage.dat.
		Assert.True( File.Exists( Play.Dir + "/persistent/temp_stage.dat" ) );

		Play.Do( "click ContinueButton", "wait 3.6" );
		Play.Throw( 0, 0, 10 );
		Play.Throw( 0, 0, 13 );
		screen = Play.Screen();
		// Continuing adds a sixth frame, 6 then a dash, which is still short of 25, so the popup
		// returns. Giving up then shows 6 and removes the save.
		Assert.Contains( "FrameText: FRAME 6/6", screen );
		Assert.Contains( "| - - | 6 -\n", screen );
		Assert.Contains( "popup ContinuePopup", screen );

		Play.Do( "click GiveUpButton" );
		Assert.Contains( "FinalScore: SCORE  6", Play.Screen() );
		Assert.False( File.Exists( Play.Dir + "/persistent/temp_stage.dat" ) );
	}

	[Fact]
	public void OfflineTwoPlayersTakeTurnsAndTheBetterWins()
	{
		Play.Start( GameManager.GameModeType.OFFLINE );
		Play.ToLane();
		for( int f = 0; f < 5; f++ )
		{
			Play.Throw( 0, 0, 10 );
			Play.Throw( 0, 0, 12 );
			// Player 1's rolls, 6 then a dash, hand the turn to player 2, whose gutter frame hands
			// it back. After five frames this ends 30 to 0 with one ad request.
			Assert.Equal( 2, Game.Instance.currentPlayer );
			gutterFrame();
		}
		string screen = Play.Screen();
		Assert.Contains( "Row1: | 6 - | 6 - | 6 - | 6 - | 6 -\n", screen );
		Assert.Contains( "Row2: | - - | - - | - - | - - | - -\n", screen );
		Assert.Contains( "FinalScore: PLAYER 1  30 / PLAYER 2  0", screen );
		Assert.Equal( 1, GameManager.Instance.isWin );
		Assert.Equal( 1, CytarenSdk.Instance.interstitialRequests );
	}

	[Fact]
	public void HundredPinsIsOneThrowAtTenRacks()
	{
		Play.Start( GameManager.GameModeType.PIN_100 );
		Play.ToLane();
		Play.Throw( 0, 0, 10 );
		string screen = Play.Screen();
		Assert.Contains( "popup GameOverPopup", screen );
		// The single throw ends the game at once with a two-digit score.
		Assert.Matches( "FinalScore: SCORE  [1-9][0-9]", screen );
		Assert.Equal( 1, CytarenSdk.Instance.interstitialRequests );
	}

	static int pinsDown()
	{
		return Object.FindObjectsOfType<PinControl>().Sum( r => Play.Get<Rigidbody[]>( r, "_pins" ).Count( p => !p.gameObject.activeSelf ) );
	}

	[Fact]
	public void ABonusStageKeepsStandingPinsIntoTheNextFrameAndTotalsAllPinsDown()
	{
		Play.Start( GameManager.GameModeType.STAGE, bonus: true );
		Play.ToLane();
		Assert.Contains( "GoalText: GOAL 40", Play.Screen() );
		Play.Throw( 0, 0, 13 );
		int first = pinsDown();
		Play.Throw( -240, 0, 13 );
		int down = pinsDown();
		// Standing pins carry into frame 2, so the second throw adds to the first. The second cell
		// shows all pins down so far, which is also the total.
		Assert.True( down > first );
		string screen = Play.Screen();
		Assert.Contains( $"Row1: | {first} | {down} |", screen );
		Assert.Contains( "Total1: " + down + "\n", screen );
	}

	[Fact]
	public void AnUnfinishedMatchResumesFromItsSave()
	{
		Play.Start( GameManager.GameModeType.OFFLINE );
		Play.ToLane();
		Play.Throw( 0, 0, 10 );
		Play.Throw( 0, 0, 10 );
		// Passing the same Dir reuses the run folder, so the offline save written after player 1's
		// frame is loaded.
		Play.Start( GameManager.GameModeType.OFFLINE, dir: Play.Dir );
		Play.Do( "wait 3.2" );
		string screen = Play.Screen();
		Assert.Contains( "Row1: | 6 - |", screen );
		Assert.Contains( "Total1: 6", screen );

		// A save cut short starts a fresh match.
		string path = Play.Dir + "/persistent/temp_offline.dat";
		// Only the first 6 bytes are kept, and the shortened save is dropped, giving an empty
		// first row.
		File.WriteAllBytes( path, File.ReadAllBytes( path )[..6] );
		Play.Start( GameManager.GameModeType.OFFLINE, dir: Play.Dir );
		Play.Do( "wait 3.2" );
		Assert.Contains( "Row1: |  |", Play.Screen() );
	}

	// The lane scene, started and left before the first throw, for the rules below.
	static Game lane()
	{
		Play.Start( GameManager.GameModeType.STAGE );
		Play.Do( "wait 3.2" );
		return Game.Instance;
	}

	static List<Score> rolls( Game game, params int[] frameRoundPins )
	{
		// Refills the private list itself with one Score per frame, round, pins triple, so the
		// count of arguments must be a multiple of three.
		List<Score> list = Play.Get<List<Score>>( game, "_myScore" );
		list.Clear();
		for( int i = 0; i < frameRoundPins.Length; i += 3 )
		{
			list.Add( new Score { frame = frameRoundPins[i], round = frameRoundPins[i + 1], pinCount = frameRoundPins[i + 2] } );
		}
		return list;
	}

	[Fact]
	public void TotalScoreCountsStrikesSparesOpenFramesAndMissingRolls()
	{
		Game game = lane();
		rolls( game, 0, 0, 10, 1, 0, 3, 1, 1, 4 );
		// A strike of 10 plus its next rolls 3 and 4 is 17, plus 7 makes 24. A 7 and 3 spare plus
		// 5 is 15, plus 5 makes 20. A lone strike counts 10. An open 3 and 4 plus myBonusScore 2
		// is 9.
		Assert.Equal( 24, game.getTotalScore( 1 ) );
		rolls( game, 0, 0, 7, 0, 1, 3, 1, 0, 5 );
		Assert.Equal( 20, game.getTotalScore( 1 ) );
		rolls( game, 0, 0, 10 );
		Assert.Equal( 10, game.getTotalScore( 1 ) );
		rolls( game, 0, 0, 3, 0, 1, 4 );
		game.myBonusScore = 2;
		Assert.Equal( 9, game.getTotalScore( 1 ) );
	}

	[Fact]
	public void PinStateNamesStrikeChainsSplitsSparesGuttersAndMisses()
	{
		Game game = lane();
		Game.SPLIT_TYPE state( int bitmask, bool isGutter, params int[] frameRoundPins )
		{
			rolls( game, frameRoundPins );
			game.pinBitmask = bitmask;
			game._ball._isGutter = isGutter;
			game.checkPinState();
			return Play.Get<Game.SPLIT_TYPE>( game, "_lastSplitState" );
		}

		// state() sets the rolls, the standing-pin bits and the gutter flag, then reads the
		// private _lastSplitState. 0b1001101000 sets bits 3, 5, 6 and 9, and 0b11 sets bits 0 and
		// 1 after 8 pins down.
		Assert.Equal( Game.SPLIT_TYPE.STRIKE, state( 0, false, 0, 0, 10 ) );
		Assert.Equal( Game.SPLIT_TYPE.DOUBLE, state( 0, false, 1, 0, 10 ) );
		Assert.Equal( Game.SPLIT_TYPE.TURKEY, state( 0, false, 2, 0, 10 ) );
		Assert.Equal( Game.SPLIT_TYPE.BIG_FOUR, state( 0b1001101000, false, 3, 0, 6 ) );
		Assert.Equal( Game.SPLIT_TYPE.SPLIT_MADE, state( 0, false, 3, 0, 6, 3, 1, 4 ) );
		Assert.Equal( Game.SPLIT_TYPE.ERROR, state( 0b11, false, 4, 0, 8 ) );
		Assert.Equal( Game.SPLIT_TYPE.SPARE, state( 0, false, 4, 0, 8, 4, 1, 2 ) );
		Assert.Equal( Game.SPLIT_TYPE.GUTTER, state( 1023, true, 0, 0, 0 ) );
		Assert.Equal( Game.SPLIT_TYPE.MISS, state( 1023, false, 0, 0, 0, 0, 1, 0 ) );
		Assert.Equal( 3, PlayerInfo.Instance.stageStrikeCount );
	}

	[Fact]
	public void LastFrameGrantsAThirdRollOnlyAfterAStrikeOrSpare()
	{
		Game game = lane();
		game.currentFrame = 4;
		game.currentRound = 1;
		game.pinBitmask = 0;
		rolls( game, 4, 0, 7, 4, 1, 3 );
		// In frame 4, a 7 and 3 spare with no pins standing gives round 2 of the same frame. An
		// open 3 and 4 moves to frame 5 and opens the continue popup.
		game.setNextRound();
		Assert.Equal( 2, game.currentRound );
		Assert.Equal( 4, game.currentFrame );

		game.currentRound = 1;
		game.pinBitmask = 0b11;
		rolls( game, 4, 0, 3, 4, 1, 4 );
		game.setNextRound();
		Assert.Equal( 5, game.currentFrame );
		Assert.Contains( "popup ContinuePopup", Play.Screen() );
	}

	[Fact]
	public void ReplayPacketsNeedTheHeaderAndWholePathPoints()
	{
		bool valid( byte[] data )
		{
			return (bool)typeof( Game ).GetMethod( "isReplayDataValid", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static ).Invoke( null, new object[] { data } );
		}

		// 51 bytes is the header that MultiTests' packet writes: one flag byte plus ten 5-byte pin
		// records. 75 adds three 8-byte x/z points, while 50 and 52 fall short or split a point.
		Assert.True( valid( new byte[ 51 ] ) );
		Assert.True( valid( new byte[ 75 ] ) );
		Assert.False( valid( new byte[ 50 ] ) );
		Assert.False( valid( new byte[ 52 ] ) );
		Assert.False( valid( null ) );
	}
}
