using UnityEngine;
using Xunit;

// What Economy, its settings, ConfigParams and Audio keep survives quitting and a new start on the same data.
public class SavingTests : GameTest
{
	[Fact]
	public void PlayRewardsSoundAndControlsSurviveQuitAndANewStart()
	{
		MenuDriver.Boot(dataPath);
		SettingsTests.FinishLevel(1, 20f); // a life spent, a record
		Economy.ConsumeWildcard();
		Economy.CompleteNotification(NotificationsManager.NotificationName.DailyReward); // lives rewarded
		MenuDriver.Tap("Top Bar/Sound");
		ConfigParams.torquePower = 2.5f;
		Engine.ApplicationPause(true); // ConfigParams saves when the app leaves the screen
		Engine.ApplicationPause(false);
		int lives = Economy.lives, wildcards = Economy.wildcards;
		float record = Economy.GetLevelData(1).record;
		Engine.ApplicationQuit();

		Restart();
		PlayerHost.SetUp(dataPath, false);
		Assert.True(PlayerHost.Boot(PlayerHost.CreateBootScene(), out _));
		Assert.Equal(lives, Economy.lives);
		Assert.Equal(wildcards, Economy.wildcards);
		Assert.Equal(record, Economy.GetLevelData(1).record);
		Assert.Equal(1, Economy.totalLivesSpent);
		Assert.Equal(1, Economy.totalWildcardsSpent);
		Assert.False(Economy.IsNotificationReadyAndAvailable(NotificationsManager.NotificationName.DailyReward));
		Assert.False(Audio.isEnabledSound);
		Assert.Equal(2.5f, ConfigParams.torquePower);

		Engine.ApplicationQuit(); // the play-time counters are saved again as they were read
		Assert.Equal(1, PlayerPrefs.GetInt("kLivesSpentPerPlayTime"));
		Assert.Equal(Economy.totalLivesRewarded, PlayerPrefs.GetInt("kLivesRewardedPerPlayTime"));
	}

	[Fact]
	public void ArenaCardsGrantedAfterAFinishAreNotOwedAgainAfterARestart()
	{
		new GameObject("Economy").AddComponent<Economy>();
		new GameObject("_GAME_").AddComponent<Game>();
		Engine.RunFrames(2);
		SettingsTests.FinishLevel(1, 8f); // 5 points each: 15 points open arena 2
		SettingsTests.FinishLevel(2, 17f);
		SettingsTests.FinishLevel(3, 19f);
		Assert.Equal(1, Economy.GetWildcardsForArenaUnlock());
		Economy.AddWildcardsForArenaUnlock();
		Engine.ApplicationQuit();

		Restart();
		new GameObject("Economy").AddComponent<Economy>();
		Engine.RunFrames(2);
		Assert.Equal(0, Economy.GetWildcardsForArenaUnlock());
	}
}
