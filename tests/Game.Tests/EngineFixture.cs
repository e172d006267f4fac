using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty scene with its own data folder (PlayerPrefs and written files).
public abstract class GameTest : IDisposable
{
	protected readonly string dataPath;
	// the game's default reward notifications as it starts with them; Reset puts copies back
	static readonly List<string> notificationDefaults = new List<string>();
	static GameTest()
	{
		foreach (NotificationsManager.Notification n in NotificationsManager.defaultNotifications.Values)
			notificationDefaults.Add(n.Encode());
	}

	protected GameTest()
	{
		dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Reset();
		Application.isPlaying = true;
		Application.isEditor = false;
		Application.persistentDataPath = dataPath;
	}

	// a new start of the app on the same data: the scene and every cache are dropped
	protected void Restart()
	{
		Reset();
		Application.persistentDataPath = dataPath;
	}

	// Engine.Reset sends no OnDestroy, so handlers stay on the game's static events: drop them,
	// and the app state, as a new process would have them. The default notifications are shared
	// objects the game changes (a completed one keeps its date): build them anew.
	static void Reset()
	{
		Engine.Reset();
		const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		foreach (Type type in typeof(Game).Assembly.GetTypes())
			foreach (EventInfo e in type.GetEvents(statics))
				type.GetField(e.Name, statics)?.SetValue(null, null);
		Globals.appState = AppState.unknown;
		foreach (string encoded in notificationDefaults)
		{
			var n = new NotificationsManager.Notification();
			n.Decode(encoded);
			NotificationsManager.defaultNotifications[n.name] = n;
		}
	}

	public void Dispose()
	{
		Reset();
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}
}
