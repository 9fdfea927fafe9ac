/*
 * Checks the rolling ball and the lane helpers: the pins each swipe leaves, the gutter, tilt
 * steering, a speed strip, the computer's aim line and Bezier.GetPosition. Every scene test starts
 * fresh with Random seeded, so each throw is repeatable.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LaneTests
{
	[Fact]
	public void AThrowAfterTheTutorialKnocksPinsAndTheSecondRollCountsOnlyItsOwn()
	{
		Play.Start( GameManager.GameModeType.STAGE );
		Play.ToLane();
		Assert.Contains( "TutorialHint: DRAG LEFT OR RIGHT", Play.Screen() );
		Play.Throw( 0, 0, 10 );
		Assert.False( PlayerInfo.Instance.isFirstIngame );
		Assert.Contains( "pins standing: 4 6 7 10\n", Play.Screen() );
		Play.Throw( 400, 0, 8 );
		// Six pins fall on the first throw, leaving 4 6 7 10 standing, and the second throw from
		// px 400 adds one, shown as 6 1.
		Assert.Contains( "Row1: | 6 1 |", Play.Screen() );
	}

	[Fact]
	public void ABallOffTheLaneDropsIntoTheGutter()
	{
		Play.Start( GameManager.GameModeType.STAGE );
		Play.ToLane();
		Play.Throw( 400, 20, 6.5f );
		Assert.True( Game.Instance._ball._isGutter );
		// The gutter flag is set while the ball rolls, but the GUTTER notice and the dash in the
		// score need 1.2 more seconds.
		Play.Do( "wait 1.2" );
		string screen = Play.Screen();
		Assert.Contains( "NoticeText: GUTTER", screen );
		Assert.Contains( "Row1: | - |", screen );
	}

	[Fact]
	public void TiltSteersTheRollingBall()
	{
		Play.Start( GameManager.GameModeType.STAGE );
		Play.ToLane();
		Play.Do( "tilt -0.5" );
		Play.Throw( 0, 0, 2 );
		Assert.True( Game.Instance._ball.transform.position.x < -0.5f );
	}

	[Fact]
	public void ASpeedUpStripDoublesTheBallsSpeedForAWhile()
	{
		Play.Start( GameManager.GameModeType.STAGE, saved: () => PlayerInfo.Instance.level = 2 );
		Play.ToLane();
		Rigidbody ball = Game.Instance._ball.GetComponent<Rigidbody>();
		Play.Throw( 0, 0, 1.7f );
		Assert.Equal( 40f, ball.velocity.z );
		Play.Do( "wait 1" );
		// At level 2 the strip gives a speed of 40 at 1.7 s, and one second later it is back to
		// 20.
		Assert.Equal( 20f, ball.velocity.z );
	}

	[Fact]
	public void TheComputerAimsAtTheHeadPinThenAtWhatStands()
	{
		Play.Start( GameManager.GameModeType.MULTI );
		Play.Do( "wait 3.2" );
		Computer computer = Object.FindObjectOfType<Computer>();
		List<Vector3> line = computer.getLine( true, 0.5f );
		Assert.True( line.Count >= 3 );
		Assert.Equal( 0f, line[0].z );
		Assert.Equal( 90f, line[ line.Count - 1 ].z );
		Assert.InRange( line[ line.Count - 1 ].x, -0.1f, 0.7f );
		Assert.All( line, p => Assert.Equal( 0.5f, p.y ) );
		Game.Instance.pinBitmask = 0b1001000;
		// 0b1001000 leaves only bits 3 and 6 set. The line from the false call then ends between x
		// -2 and -1.5, read at the first line's last index.
		Assert.InRange( computer.getLine( false, 0.5f )[ line.Count - 1 ].x, -2f, -1.5f );
	}

	[Fact]
	public void ABezierCurveRunsFromItsFirstToItsLastPoint()
	{
		Vector3[] points = { new Vector3( 0, 0, 0 ), new Vector3( 0, 4, 4 ), new Vector3( 0, 0, 8 ) };
		Assert.Equal( points[0], Bezier.GetPosition( points, 0 ) );
		Assert.Equal( points[2], Bezier.GetPosition( points, 1 ) );
		// With three points the curve is quadratic, so at 0.5 it is 0.25·(0,0,0) + 0.5·(0,4,4) +
		// 0.25·(0,0,8) = (0,2,4). A time past 1 stays at the last point.
		Assert.Equal( new Vector3( 0, 2, 4 ), Bezier.GetPosition( points, 2, 0.5f ) );
		Assert.Equal( points[2], Bezier.GetPosition( points, 1.5f ) );
	}
}
