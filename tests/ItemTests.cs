/*
 * Plays the lane scene through Play to check the in-game items: owned counts are spent and saved,
 * purchases take diamonds, and each effect shows in the pins left standing. Saved player data is
 * set through the saved callback, which runs before the intro loads it, and ToLane waits until the
 * ball is ready.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ItemTests
{
	[Fact]
	public void AnOwnedItemIsSpentOnceAndTheBarComesBackForTheNextThrow()
	{
		Play.Start( GameManager.GameModeType.STAGE, saved: () => PlayerInfo.Instance.Item_SizeUp = 1 );
		Play.ToLane();
		Assert.Contains( "CountSizeUp: 1\n", Play.Screen() );
		Play.Do( "click ItemSizeUp" );
		string screen = Play.Screen();
		// After the click the counter no longer reads the owned 1, the button is off and the saved
		// PlayerPrefs count is 0.
		Assert.Contains( "CountSizeUp: 10\n", screen );
		Assert.Contains( "button ItemSizeUp (off)", screen );
		Assert.Equal( 0, PlayerPrefs.GetInt( "Item_SizeUp" ) );
		Assert.Equal( 1.5f, Game.Instance._ball.transform.localScale.x );

		// Size up: the bigger ball placed at x 0.9 also takes the head pin and pin 5.
		Play.Throw( 243, 0, 10 );
		screen = Play.Screen();
		Assert.Contains( "pins standing: 2 4 7 8 10\n", screen );
		Assert.Contains( "button ItemSizeUp\n", screen );
		// The button and a ball scale of 1 come back only after the throw, so the size up lasts
		// for one throw.
		Assert.Equal( 1f, Game.Instance._ball.transform.localScale.x );
	}

	[Fact]
	public void TheTooltipShowsTheLocalizedDescriptionAndCloses()
	{
		Play.Start( GameManager.GameModeType.STAGE );
		Play.ToLane();
		GameManager.Instance.myLanguage = "ko";
		Play.Do( "click HintGhostBall" );
		ItemDescription description = Object.FindObjectOfType<ItemDescription>();
		Text text = Play.Get<Text>( description, "_itemDescription" );
		Assert.Equal( XmlLocalization.GetValue( 4 ), text.text );
		Assert.NotEqual( "4", text.text );
		// The background width is the text's preferred width capped at its rect width, plus 50.
		// For example, text 300 wide in a 250 wide rect gives min(300, 250) + 50 = 300.
		Assert.Equal( Mathf.Min( text.preferredWidth, text.rectTransform.rect.width ) + 50, Play.Get<Image>( description, "_background" ).rectTransform.sizeDelta.x );
		Play.Do( "wait 2.6" );
		Assert.False( description.gameObject.activeSelf );
	}

	[Fact]
	public void BuyingSpendsSavedDiamondsDownToZeroThenShowsTheShortage()
	{
		Play.Start( GameManager.GameModeType.STAGE, saved: () => PlayerInfo.Instance.Diamond = 5 );
		Play.ToLane();
		Play.Do( "click ItemBonusPin" );
		Assert.Contains( "PurchasePrice: 5", Play.Screen() );
		Play.Do( "click PurchaseButton" );
		// Buying at exactly the price of 5 leaves 0 both in memory and in PlayerPrefs, closes the
		// popup and stars all ten pins.
		Assert.Equal( 0, PlayerInfo.Instance.Diamond );
		Assert.Equal( 0, PlayerPrefs.GetInt( "Diamond" ) );
		string screen = Play.Screen();
		Assert.DoesNotContain( "popup ItemPurchase", screen );
		Assert.Contains( "pins standing: 1* 2* 3* 4* 5* 6* 7* 8* 9* 10*", screen );

		// Bonus pin: each marked pin that falls adds a point.
		Play.Throw( 0, 0, 10 );
		// Twelve is the six pins a centre throw knocks down, plus one point for each of those six,
		// since every pin was marked.
		Assert.Contains( "Total1: 12", Play.Screen() );

		Play.Do( "click ItemTwinBall", "click PurchaseButton" );
		screen = Play.Screen();
		// With no diamonds left, the shortage popup opens instead, and neither the button nor the
		// twin ball changes.
		Assert.Contains( "popup ChoicePopup", screen );
		Assert.Contains( "button ItemTwinBall\n", screen );
		Assert.False( Game.Instance._ball._twinBall.gameObject.activeSelf );
	}

	[Fact]
	public void ABonusPinThatCannotBePlacedIsNotSpent()
	{
		Play.Start( GameManager.GameModeType.STAGE, saved: () => PlayerInfo.Instance.Item_BonusPin = 2 );
		Play.ToLane();
		// 1023 sets all ten low bits, so no pin is left to mark, and the click neither spends the
		// item nor turns its button off.
		Game.Instance.bonusPinBitmask = 1023;
		Play.Do( "click ItemBonusPin" );
		Assert.Equal( 2, PlayerInfo.Instance.Item_BonusPin );
		Assert.Contains( "button ItemBonusPin\n", Play.Screen() );
	}

	[Fact]
	public void InMultiWhatCannotBeBoughtIsGreyedOut()
	{
		Play.Start( GameManager.GameModeType.MULTI, saved: () => PlayerInfo.Instance.Diamond = 5 );
		Play.Do( "wait 3.2", "click MultiStartButton", "wait 3.6" );
		string screen = Play.Screen();
		// With 5 saved diamonds and no owned items, the bonus pin button stays on while size up is
		// off.
		Assert.Contains( "button ItemBonusPin\n", screen );
		Assert.Contains( "button ItemSizeUp (off)", screen );
	}

	[Fact]
	public void TwinAndGutterBlockerWidenTheThrow()
	{
		Play.Start( GameManager.GameModeType.STAGE, saved: () => { PlayerInfo.Instance.Item_TwinBall = 1; PlayerInfo.Instance.Item_NoGutter = 1; } );
		Play.ToLane();
		// Twin ball: the mirrored ball at x -1.4 takes the left pins as the ball takes the right ones.
		Play.Do( "click ItemTwinBall" );
		Play.Throw( 400, 0, 10 );
		Assert.Contains( "pins standing: 1 5 7 10\n", Play.Screen() );

		// Gutter blocker: a throw that leaves the lane's edge stays on the wider ground.
		Play.Do( "click ItemNoGutter" );
		// A ground x scale of 8 keeps a throw from px 400 with a 7 pixel sideways swipe off the
		// gutter.
		Assert.Equal( 8f, GameObject.Find( "Ground" ).transform.localScale.x );
		Play.Throw( 400, 7, 6.5f );
		Assert.False( Game.Instance._ball._isGutter );
	}

	[Fact]
	public void AGhostBallPassesTheObstacleThatStopsAPlainBall()
	{
		Play.Start( GameManager.GameModeType.STAGE, saved: () => PlayerInfo.Instance.Item_GhostBall = 1 );
		Play.ToLane();
		Object.FindObjectOfType<MapTools>().loadFrameData( 1, 1, false );
		Play.Do( "click ItemGhostBall" );
		Play.Throw( 324, 0, 10 );
		Play.Throw( 324, 0, 10 );
		// The ghost throw counts 3. The next throw, from the same spot, is stopped by the obstacle
		// from level 1 frame 1 and counts none.
		Assert.Contains( "Row1: | 3 - |", Play.Screen() );
	}
}
