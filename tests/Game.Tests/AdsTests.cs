/*
 * Drives the game through MenuDriver taps and Engine time steps, then reads what it exposes: the
 * ad-finished event, lives, game and app state, and total play time. Each test starts from
 * GameTest's empty scene and new data folder, so UserPrefs values set before Boot are the game's
 * only saved data.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// Interstitials between plays and the rewarded video, through AdManager and the ad stand-in.
public class AdsTests : GameTest
{
	[Fact]
	public void AnInterstitialShowsAtALevelResetAndTheNextWaitsItsCooldown()
	{
		int ads = 0;
		MenuDriver.SeedAdsDue();
		// 6 points (level 1: 4, level 2: 2): enough for the ad on the way back to the menu
		UserPrefs.setString("kLevelData_", "0;0;0;-1,-1,-1,-1,-1,-1;False|1;11;4;-1,-1,-1,-1,-1,-1;True|2;40;2;-1,-1,-1,-1,-1,-1;True");
		MenuDriver.Boot(dataPath);
		// Subscribed after Boot, so only ads from level 1 on are counted.
		Economy.FinishedWatchingAdEvent += () => ads++;
		MenuDriver.PlayLevel1();

		MenuDriver.Tap("Top Bar/Reset");
		Engine.RunSeconds(1f);
		Assert.Equal(1, ads);
		Assert.Equal(GameState.ReadyToStart, Game.gameState);
		Assert.False(GameObject.Find("Canvas/Loading"), "the loading image stays up");

		MenuDriver.Tap("Top Bar/Pause");
		MenuDriver.Tap("DialogPause/ButtonMenu");
		Engine.RunSeconds(5f);
		Assert.Equal(AppState.menu, Globals.appState);
		// Still 1 after the way back to the menu: the reset's ad started the cooldown that holds
		// this one back.
		Assert.Equal(1, ads);
	}

	[Fact]
	public void TheVideoOfferedAfterALevelWithFewLivesGrantsThemOnlyWhenWatchedToTheEnd()
	{
		UserPrefs.setInt("kLives", 15);
		UserPrefs.setInt("kTotalPlayTime", 600);
		MenuDriver.Boot(dataPath);
		MenuDriver.PlayLevel1();
		MenuDriver.Tap("Top Bar/Pause");
		MenuDriver.Tap("DialogPause/ButtonMenu");
		Engine.RunSeconds(5f);
		MenuDriver.Tap("DialogLowLives/ButtonReward");

		// The finally puts Finished back even if the tap throws, so the skipped result cannot
		// reach later taps.
		Advertisement.nextResult = ShowResult.Skipped;
		try { MenuDriver.Tap("DialogNotifications/RewardedAd"); }
		finally { Advertisement.nextResult = ShowResult.Finished; }
		// 15 set before Boot, less the life spent on level 1: a skipped video grants nothing.
		Assert.Equal(14, Economy.lives);
		Advertisement.notReady.Add(null); // only the default placement is not ready yet
		try { MenuDriver.Tap("DialogNotifications/RewardedAd"); }
		finally { Advertisement.notReady.Clear(); }
		Engine.RunSeconds(3f);
		// 14 plus the 10 the finished video grants, once the 3 seconds let it end.
		Assert.Equal(24, Economy.lives);
		Assert.False(GameObject.Find("DialogNotifications/RewardedAd"), "the watched offer still shows");
	}

	[Fact]
	public void PlayTimeKeepsCountingAfterTheAppComesBack()
	{
		MenuDriver.Boot(dataPath);
		Engine.ApplicationPause(true);
		Engine.ApplicationPause(false);
		int before = Economy.GetTotalPlayTime();
		Engine.RunSeconds(10f);
		// A range rather than 10 exactly, allowing for a second's rounding; the pause and resume
		// before must not stop the count.
		Assert.InRange(Economy.GetTotalPlayTime() - before, 9, 11);
	}
}
