/*
 * Checks the online mode: the info panel, quick chat, the turn timer, the recording of the
 * player's throw and the replay of a received packet. start() opens the multi scene and waits for
 * it to load. playerTurn() plays the player's first frame, after which recv lines deliver the
 * opponent's messages.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MultiTests
{
	static void start( bool isComputer, System.Action saved = null )
	{
		Play.Start( GameManager.GameModeType.MULTI, isComputer, saved );
		Play.Do( "wait 3.2" );
	}

	static void playerTurn()
	{
		Play.Do( "click MultiStartButton", "wait 3.6" );
		Play.Throw( 0, 0, 10 );
		Play.Throw( 0, 0, 10 );
	}

	// A replay packet: flag byte, ten pin records (delay, still standing), then x/z pairs.
	static string packet( params int[] fallen )
	{
		// One flag byte plus ten 5-byte pin records is 51 bytes, and 26 points of 8 bytes add 208,
		// for 259 bytes. The points have x 0.15 and z running 0, 4, … 100, and the bytes are sent
		// as hex.
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter( ms );
		w.Write( (byte)0 );
		for( int i = 1; i <= 10; i++ )
		{
			w.Write( System.Array.IndexOf( fallen, i ) >= 0 ? 4.5f : 0f );
			w.Write( System.Array.IndexOf( fallen, i ) < 0 );
		}
		for( int k = 0; k < 26; k++ )
		{
			w.Write( 0.15f );
			w.Write( k * 4f );
		}
		return System.Convert.ToHexString( ms.ToArray() );
	}

	[Fact]
	public void TheInfoPanelShowsNamesWinRatesAndTheConnection()
	{
		start( false, () => { PlayerInfo.Instance.totalPlay = 9; PlayerInfo.Instance.win = 7; } );
		string screen = Play.Screen();
		Assert.Contains( "popup MultiStartPopup", screen );
		Assert.Contains( "EnemyName: OPPONENT", screen );
		// 7 wins in 9 plays is 77.8%, shown rounded as 78%. A ping of 25 switches the opponent's
		// icon within a second.
		Assert.Contains( "MyWinrate: WIN% / 78%", screen );
		Image network = Play.Get<Image>( Object.FindObjectOfType<MultiInfoDataManager>(), "_enemyNetworkStatus" );
		Assert.Equal( "NetworkOk", network.sprite.name );
		Play.Do( "recv ping 25", "wait 1" );
		Assert.Equal( "NetworkBad", network.sprite.name );
	}

	[Fact]
	public void QuickChatGoesOutAndComesInAndBubblesExpire()
	{
		start( true );
		Play.Do( "click MultiStartButton", "click Chat2", "recv chat 5" );
		string screen = Play.Screen();
		Assert.Contains( "bubble mine Chat2\nbubble opponent's Chat5", screen );
		Assert.Contains( "button Chat2 (off)", screen );
		// A bubble lasts less than 3.1 s. Chat2 returns about ten seconds after its click, between
		// 9 and 10.1 s, even when the panel is hidden and shown during the wait.
		Play.Do( "wait 3.1" );
		Assert.DoesNotContain( "bubble", Play.Screen() );
		Play.Do( "click Chat1", "wait 0.1" );
		Assert.Contains( "bubble mine Chat1", Play.Screen() );
		Play.Do( "wait 7" );
		Assert.Contains( "button Chat2\n", Play.Screen() );

		// Hidden and shown again during the cooldown, the button still comes back when it ends.
		Play.Do( "click Chat2", "wait 1" );
		GameObject chat = GameObject.Find( "Chat" );
		chat.SetActive( false );
		Play.Do( "wait 1" );
		chat.SetActive( true );
		Play.Do( "wait 7" );
		Assert.Contains( "button Chat2 (off)", Play.Screen() );
		Play.Do( "wait 1.1" );
		Assert.Contains( "button Chat2\n", Play.Screen() );
	}

	[Fact]
	public void TheTurnTimerSkipsAPlayerWhoDoesNotThrow()
	{
		start( true );
		Play.Do( "click MultiStartButton", "wait 3.6" );
		Assert.Contains( "TimerText: 15", Play.Screen() );
		Play.Do( "wait 15.1" );
		// After 15.1 s without a throw the ball is stopped, and 2.1 s later the missed roll shows
		// as a dash.
		Assert.Equal( MoveBall.BallStatus.STOP, Game.Instance._ball.ballStatus );
		Play.Do( "wait 2.1" );
		Assert.Contains( "Row1: | - |", Play.Screen() );
	}

	[Fact]
	public void ThePlayersThrowIsRecordedAndTheComputerThrowsItsRoute()
	{
		start( true );
		Play.Do( "click MultiStartButton", "wait 3.6" );
		Play.Throw( 0, 0, 10 );
		List<Vector3> path = GameManager.Instance._sendVector;
		Assert.True( path.Count > 20 );
		Assert.True( path[ path.Count - 1 ].z > path[ 0 ].z + 90 );
		// The recorded path has more than 20 points spanning over 90 along z. The first pin record
		// fell with a delay over 4, while the fourth stayed kinematic.
		Assert.False( GameManager.Instance._sendPinInfo[0]._isKinematic );
		Assert.True( GameManager.Instance._sendPinInfo[3]._isKinematic );
		Assert.True( GameManager.Instance._sendPinInfo[0]._delayTime > 4 );
		Play.Throw( 0, 0, 40 );
		// The 40 s wait lets the computer play both its rolls before the turn returns to player 1.
		Assert.Equal( 2, Play.Get<List<Score>>( Game.Instance, "_enemyScore" ).Count );
		Assert.Equal( 1, Game.Instance.currentPlayer );
	}

	[Fact]
	public void AReceivedPacketReplaysTheOpponentsThrowAndABrokenOneIsIgnored()
	{
		start( false );
		playerTurn();
		Play.Do( "recv replay 00ff", "wait 5" );
		// The 2-byte packet is shorter than the header and adds no score. The full packet drops
		// pins 1, 3, 5 and 9, so Row2 shows 4.
		Assert.Empty( Play.Get<List<Score>>( Game.Instance, "_enemyScore" ) );
		Play.Do( "recv replay " + packet( 1, 3, 5, 9 ), "wait 9" );
		string screen = Play.Screen();
		Assert.Contains( "Row2: | 4 |", screen );
		Assert.Contains( "pins standing: 2 4 6 7 8 10\n", screen );
	}
}
