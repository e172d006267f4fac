using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The settings update: Economy downloads the settings file; at the next start DialogDataUpdated offers
// the bonus points the new level times give and applies them.
public class SettingsTests : GameTest
{
	[Fact]
	public void DownloadedTimesAreOfferedAsBonusPointsAtTheNextStartAndApplied()
	{
		int port = FreePort();
		string url = "http://localhost:" + port + "/settings.json";
		using (Serve(port))
		{
			// a session that downloads the settings while level 1 is played in 18.5 s (2 points under the built-in times)
			Economy economy = new GameObject("Economy").AddComponent<Economy>();
			economy.newLevelTimesURL = url;
			new GameObject("_GAME_").AddComponent<Game>();
			Engine.RunFrames(2);
			FinishLevel(1, 18.5f);
			Assert.Equal(2, Economy.GetLevelData(1).currentPoints);
			RunUntil(() => Economy.gameDataUpdated);
			Engine.ApplicationQuit();

			Restart();
			Resources.Load<GameObject>("Economy").GetComponent<Economy>().newLevelTimesURL = url;
			UserPrefs.setBool("HelpDialogWasViewed", true);
			PlayerHost.SetUp(dataPath, false);
			Assert.True(PlayerHost.Boot(PlayerHost.CreateBootScene(), out _));
			Engine.RunSeconds(1f);
		}
		Assert.Equal("1", MenuDriver.Text("DialogDataUpdated/Quantity"));
		Assert.Equal(3, Economy.GetLevelData(1).currentPoints);
		Assert.Equal(new[] { 33f, 26f, 20f, 15f, 10f }, Economy.GetPointTimesForLevel(1));
		Assert.False(Economy.gameDataUpdated);
		MenuDriver.Tap("DialogDataUpdated/ButtonOk");
		Assert.Null(GameObject.Find("DialogDataUpdated"));
	}

	[Fact]
	public void AFailedDownloadIsTriedAgainWhenTheAppComesBack()
	{
		int port = FreePort();
		bool failed = false;
		Application.LogCallback log = (text, stack, type) => failed |= text.StartsWith("Error getting new settings");
		Application.logMessageReceived += log;
		try
		{
			Economy economy = new GameObject("Economy").AddComponent<Economy>();
			economy.newLevelTimesURL = "http://localhost:" + port + "/settings.json";
			RunUntil(() => failed);
			using (Serve(port))
			{
				Engine.ApplicationPause(true);
				Engine.ApplicationPause(false);
				RunUntil(() => Economy.gameDataUpdated);
			}
		}
		finally { Application.logMessageReceived -= log; }
	}

	[Fact]
	public void LevelTimesWithFractionsAreSavedAndReadBack()
	{
		string json = File.ReadAllText(SettingsFile()).Replace("[33, 26, 20, 15, 10]", "[32.5, 26, 20, 15, 9.25]");
		Assert.Contains("9.25", json);
		EconomyVariableSettings.LoadFromJson("kEcSettings_", json).SaveToPlayerPrefs();
		var saved = new EconomyVariableSettings("kEcSettings_");
		Assert.True(saved.LoadFromPlayerPrefs(false));
		Assert.Equal(new[] { 32.5f, 26f, 20f, 15f, 9.25f }, saved.GetTimesForLevel(1));
	}

	// a level played in Normal mode as Game and its timer run it, finished after the given seconds
	internal static void FinishLevel(int level, float seconds)
	{
		Game.currentGameMode = GameMode.Normal;
		Game.currentLevelNumber = level;
		Game.SetGameState(GameState.ReadyToStart);
		Game.SetGameState(GameState.Playing);
		GameTimeKeeper.GetInstance().ResetTimer();
		GameTimeKeeper.GetInstance().StartTimer();
		Engine.RunSeconds(seconds);
		GameTimeKeeper.GetInstance().StopTimer();
		Game.SetGameState(GameState.Finished);
	}

	static string SettingsFile()
	{
		return Path.Combine(Resources.rootPath, "..", "..", "stubs", "settings", "settings.json");
	}

	// frames until the download has done its part (it runs on its own thread), at most 10 real seconds
	static void RunUntil(Func<bool> done)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out");
			Engine.Step();
			System.Threading.Thread.Sleep(1);
		}
	}

	static int FreePort()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	// the settings server of the README on a loopback port: every request gets the settings file
	static HttpListener Serve(int port)
	{
		byte[] body = File.ReadAllBytes(SettingsFile());
		var listener = new HttpListener();
		listener.Prefixes.Add("http://localhost:" + port + "/");
		listener.Start();
		Task.Run(async () =>
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		});
		return listener;
	}
}
