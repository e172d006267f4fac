using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty scene with its own data folder (PlayerPrefs and written files).
public abstract class GameTest : IDisposable
{
	protected readonly string dataPath;

	protected GameTest()
	{
		dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Engine.Reset();
		Application.isPlaying = true;
		Application.isEditor = false;
		Application.persistentDataPath = dataPath;
	}

	// a new start of the app on the same data: the scene and every cache are dropped
	protected void Restart()
	{
		Engine.Reset();
		Application.persistentDataPath = dataPath;
	}

	public void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}
}
