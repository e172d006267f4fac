/*
 * Checks lives and level records with only Economy and Game in the scene, driven by setting game
 * states directly, then restarts on the same data folder to read the saved values back.
 */
using UnityEngine;
using Xunit;

public class EconomyTests : GameTest
{
	[Fact]
	public void SpendsALifeRecordsAFinishAndReadsThemBackAfterARestart()
	{
		new GameObject("Economy").AddComponent<Economy>();
		new GameObject("_GAME_").AddComponent<Game>();
		Engine.RunFrames(2);
		int lives = Economy.lives;

		Game.currentGameMode = GameMode.Normal;
		Game.currentLevelNumber = 1;
		Game.SetGameState(GameState.ReadyToStart);
		Game.SetGameState(GameState.Playing);
		// Entering Playing in Normal mode costs one life.
		Assert.Equal(lives - 1, Economy.lives);
		new GameObject("Economy").AddComponent<Economy>(); // a second one destroys itself
		Engine.RunFrames(1);
		Assert.Equal(lives - 1, Economy.lives);

		GameTimeKeeper.GetInstance().StartTimer();
		Engine.RunSeconds(20f);
		GameTimeKeeper.GetInstance().StopTimer();
		Game.SetGameState(GameState.Finished);
		float record = Economy.GetLevelData(1).record;
		// 20 simulated seconds, within 0.1.
		Assert.InRange(record, 19.9f, 20.1f);
		// Saved before Restart, which drops the scene and caches, so the read-back comes from what
		// was written.
		Economy.Save();

		Restart();
		new GameObject("Economy").AddComponent<Economy>();
		Engine.RunFrames(2);
		Assert.Equal(lives - 1, Economy.lives);
		Assert.Equal(record, Economy.GetLevelData(1).record);
	}
}
