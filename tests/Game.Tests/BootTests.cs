/*
 * Boots as a player would through PlayerHost, records every logged exception, then checks the menu
 * it ends in against Economy's values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The player's start: the boot scene's ResoucesLoader loads the Resources prefabs and ends in the menu.
public class BootTests : GameTest
{
	[Fact]
	public void BootsToTheMenuWithTheEconomysNumbersAndTheArenas()
	{
		var exceptions = new List<string>();
		bool booted;
		// The handler comes off in finally, so it stays on the static event neither after a
		// failure nor for later tests.
		Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text + "\n" + stack); };
		Application.logMessageReceived += log;
		try
		{
			PlayerHost.SetUp(dataPath, false);
			booted = PlayerHost.Boot(PlayerHost.CreateBootScene(), out _);
			Engine.RunSeconds(2f); // let the displays' count-up animations end
		}
		finally { Application.logMessageReceived -= log; }

		Assert.Empty(exceptions);
		Assert.True(booted, "the loader did not finish");
		Assert.Equal(AppState.menu, Globals.appState);
		UserInterface ui = UserInterface.GetInstance();
		Assert.Equal(Economy.lives.ToString(), ui.displayAllLives.label.text);
		Assert.Equal(Economy.totalPoints.ToString(), ui.displayAllPoints.label.text);
		Assert.Equal(Economy.wildcards.ToString(), ui.displayAllWildcards.label.text);
		Arena[] arenas = ui.scrollLevels.arenas;
		// Index 0 is left out; every arena from 1 on must exist.
		Assert.True(arenas.Length > 1 && arenas.Skip(1).All(a => a != null), "the arenas were not built");
	}
}
