using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Playing level 1 as the player does: its prefab through Game.LoadLevel, the ball steered by drags
// (TouchHandler → EventManager → BallBehaviour), the checkpoints, a fall, the finish, lives and points.
public class PlayTests : GameTest
{
	// Level 1 is recentred on its start and finish: the start is at z -13.5, the instant checkpoint 9 further.
	static readonly Vector3 start = new Vector3(0f, 0.5415f, -13.5f), checkpoint = new Vector3(0f, 0.5415f, -4.5f);

	static Vector3 Ball { get { return BallBehaviour.GetInstance().transform.position; } }

	// tap level 1 and its play button, wait for the ball to appear
	static void Play()
	{
		MenuDriver.Tap("button level 1");
		MenuDriver.Tap("DialogPlayPoints/ButtonPlay");
		Engine.RunSeconds(3f);
	}

	// a finger moved by (dx, dy) pixels over 0.3 s from mid-screen, then the given wait
	static void Drag(float dx, float dy, float wait)
	{
		Vector2 from = new Vector2(960f, 300f);
		Input.SetTouch(0, from, TouchPhase.Began);
		Engine.Step();
		for (int i = 1; i <= 18; i++)
		{
			Input.SetTouch(0, from + new Vector2(dx, dy) * (i / 18f), TouchPhase.Moved);
			Engine.Step();
		}
		Input.SetTouch(0, from + new Vector2(dx, dy), TouchPhase.Ended);
		Engine.Step();
		Engine.RunSeconds(wait);
	}

	[Fact]
	public void CheckpointFallRespawnFinishPointsRecordAndAnArenaSurviveARestart()
	{
		UserPrefs.setInt("kBonusStartPoints", 12); // arena 2 opens at 15
		var exceptions = new List<string>();
		Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text + "\n" + stack); };
		Application.logMessageReceived += log;
		try { PlayToTheMenu(); }
		finally { Application.logMessageReceived -= log; }
		Assert.Empty(exceptions);
		Economy.LevelData level = Economy.GetLevelData(1).Copy();

		Restart();
		MenuDriver.Boot(dataPath);
		Assert.Equal(98, Economy.lives);
		Assert.Equal(6, Economy.wildcards);
		Assert.Equal(12 + level.currentPoints, Economy.totalPoints);
		Assert.Equal(level.record, Economy.GetLevelData(1).record);

		Play(); // a run to the finish: Replay starts at Level Start, though the finished ball still bobs
		Drag(0f, 400f, 3f);
		Drag(0f, 500f, 7f);
		Assert.Equal(GameState.Finished, Game.gameState);
		MenuDriver.Tap("DialogFinish/ButtonReplay");
		Engine.RunSeconds(3f);
		Assert.True(Vector3.Distance(start, Ball) < 0.1f);
	}

	void PlayToTheMenu()
	{
		MenuDriver.Boot(dataPath);
		Play();
		Assert.Equal(GameState.ReadyToStart, Game.gameState);
		Assert.True(Vector3.Distance(start, Ball) < 0.1f);

		Drag(0f, 400f, 3f); // up the screen: forwards through the instant checkpoint
		Assert.False(SpawnPoint.isLevelStart);
		Assert.Equal(99, Economy.lives);
		Drag(440f, 0f, 5f); // right, off the bridge: a fall, a respawn at the checkpoint
		Assert.Equal(GameState.ReadyToContinue, Game.gameState);
		Assert.True(Vector3.Distance(checkpoint, Ball) < 0.1f);
		Drag(0f, 500f, 7f); // over the contact checkpoint and the finish activator into the gate
		Assert.Equal(GameState.Finished, Game.gameState);
		float time = Game.levelTime;
		int points = Economy.GetLevelData(1).currentPoints;
		Assert.Equal(Economy.GetNumberOfPointsForTime(1, time), points); // 3 or 4 (the settings server's times)
		Assert.InRange(points, 3, 4);
		Assert.Equal(time, Economy.GetLevelData(1).record);
		Assert.Equal(98, Economy.lives); // the first move and the one after the respawn
		Utils.GetSplitedTime(time, out int min, out int sec, out int hundredths);
		Assert.Equal(hundredths.ToString("00"), MenuDriver.Text("DialogFinish/TimeDisplay/LeftTimeHundreds"));

		Engine.RunSeconds(4f);
		MenuDriver.Tap("DialogFinish/ButtonMenu");
		Engine.RunSeconds(4f);
		Assert.Equal(AppState.menu, Globals.appState);
		Assert.Equal((12 + points).ToString(), MenuDriver.Text("Top Bar/Points/Label"));
		MenuDriver.Tap("DialogWildcardAwarded/ButtonOk");
		Assert.Equal(6, Economy.wildcards);
		Play(); // a new play after a finish starts at Level Start
		Assert.True(Vector3.Distance(start, Ball) < 0.1f);
	}

	[Fact]
	public void FromTheStartTheBallRollsOverTheLinkOntoTheLevelObjectsFloor()
	{
		MenuDriver.Boot(dataPath);
		Play();
		Drag(440f, 160f, 4f); // right and forwards, off the start floor's side
		Vector3 ball = GameObject.Find("Level.01 Objects").transform.InverseTransformPoint(Ball);
		Assert.InRange(ball.x, -9f, 9f); // on the objects' floor, not in the gap before it
		Assert.Equal(0.5f, ball.y, 1);
	}

	[Fact]
	public void PauseHoldsTheClockAndRestartGoesBackToTheStart()
	{
		MenuDriver.Boot(dataPath);
		Play();
		Drag(0f, 400f, 1f);
		MenuDriver.Tap("Top Bar/Pause");
		float time = Game.levelTime;
		Vector3 ball = Ball;
		Engine.RunSeconds(2f);
		Assert.Equal(time, Game.levelTime);
		Assert.Equal(ball, Ball);

		MenuDriver.Tap("DialogPause/ButtonRestart");
		Engine.RunSeconds(1f);
		Assert.Equal(GameState.ReadyToStart, Game.gameState);
		Assert.Equal(0f, Game.levelTime);
		Assert.True(Vector3.Distance(start, Ball) < 0.1f);
		Drag(0f, 400f, 1f);
		Assert.Equal(98, Economy.lives);
		Assert.True(Game.levelTime > 1f);
	}

	[Fact]
	public void WithoutLivesAFallOffersAWildcardAndPlayGoesOnFree()
	{
		UserPrefs.setInt("kLives", 1);
		UserPrefs.setInt("kWildcards", 1);
		MenuDriver.Boot(dataPath);
		Play();
		Drag(0f, 400f, 3f);
		Assert.Equal(0, Economy.lives);
		Drag(440f, 0f, 5f);
		Assert.Equal(GameState.CanceledSpawn, Game.gameState);

		MenuDriver.Tap("DialogNoLivesWildcard/ButtonYes");
		Assert.Equal(GameMode.NormalWildcard, Game.currentGameMode);
		Assert.Equal(0, Economy.wildcards);
		Assert.True(Vector3.Distance(checkpoint, Ball) < 0.1f);
		Drag(440f, 0f, 5f); // no lives, but free play: the next fall respawns at once
		Assert.Equal(GameState.ReadyToContinue, Game.gameState);
		Assert.Equal(0, Economy.lives);
	}
}
