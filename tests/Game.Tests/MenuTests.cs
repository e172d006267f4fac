/*
 * Boots the menu and drives it with MenuDriver taps, then checks what it shows, plays, stores and
 * logs. Two tests quit and Restart partway through and boot again on the same dataPath, to check
 * that help's seen state and the sound and music choices are kept. Analytics are read from
 * FlurryAnalytics.loggedEvents, and sharing from ShareSheet's counters.
 */
using System.IO;
using System.Linq;
using PhoneServices;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The menu's own jobs: help, sound and music, language, the small dialogs, analytics and the debug objects.
public class MenuTests : GameTest
{
	[Fact]
	public void HelpOpensAtTheFirstStartPagesThroughAndStaysClosedAfterwards()
	{
		// The static events list is cleared first, so only this test's events are matched below.
		FlurryAnalytics.loggedEvents.Clear();
		PlayerHost.SetUp(dataPath, false);
		Assert.True(PlayerHost.Boot(PlayerHost.CreateBootScene(), out _));
		Engine.RunSeconds(1f);
		for (int tap = 0; tap < 4; tap++) // three more pages, then the last Next closes
			MenuDriver.Tap("DialogHelp/ButtonNext");
		Assert.Null(GameObject.Find("DialogHelp"));
		// Keeps only UI events that carry a Help parameter, in logged order. The four steps and
		// the closing by Next must be exactly these five values.
		string[] steps = FlurryAnalytics.loggedEvents.Where(e => e.name == "UI" && e.parameters.ContainsKey("Help")).Select(e => e.parameters["Help"]).ToArray();
		Assert.Equal(new[] { "Step 1", "Step 2", "Step 3", "Step 4", "Close - Next" }, steps);

		// The second boot uses the same data path, so it reads what the first run left, and help
		// does not open again.
		Engine.ApplicationQuit();
		Restart();
		PlayerHost.SetUp(dataPath, false);
		Assert.True(PlayerHost.Boot(PlayerHost.CreateBootScene(), out _));
		Engine.RunSeconds(1f);
		Assert.Null(GameObject.Find("DialogHelp"));
	}

	[Fact]
	public void SoundAndMusicButtonsSwitchTheIconsStopTheAudioAndAreKept()
	{
		MenuDriver.Boot(dataPath);
		MenuDriver.Tap("Top Bar/Sound");
		MenuDriver.Tap("Top Bar/Music");
		Engine.RunSeconds(1f);
		// The audio sources are taken by index: 0 is checked as music by its volume, and 2 as
		// effects by whether it plays after the Help tap.
		AudioSource music = Audio.instance.GetComponents<AudioSource>()[0], fx = Audio.instance.GetComponents<AudioSource>()[2];
		Assert.Equal(0f, music.volume);
		MenuDriver.Tap("Top Bar/Help");
		Assert.False(fx.isPlaying);

		Engine.ApplicationQuit();
		Restart();
		// After the restart both icons come back off, read by sprite name; one more Music tap
		// turns the music on again.
		MenuDriver.Boot(dataPath);
		Assert.Equal("SoundOff", Icon("Top Bar/Sound"));
		Assert.Equal("MusicOff", Icon("Top Bar/Music"));
		MenuDriver.Tap("Top Bar/Music");
		Engine.RunSeconds(1f);
		Assert.Equal("MusicOn", Icon("Top Bar/Music"));
		Assert.True(Audio.instance.GetComponents<AudioSource>()[0].volume > 0f);
	}

	[Fact]
	public void TheGameStartsInChineseAndShowsEnglishTextsAndFonts()
	{
		MenuDriver.Boot(dataPath);
		MenuDriver.Tap("button level 1");
		Assert.Equal("关卡 1", MenuDriver.Text("DialogPlayPoints/Title"));
		MenuDriver.Tap("DialogPlayPoints/ButtonClose");

		// The title stays in Chinese until the language is switched to English here.
		LocalizationManager.SetLanguage(Languages.english);
		MenuDriver.Tap("button level 1");
		Assert.Equal("Level 1", MenuDriver.Text("DialogPlayPoints/Title"));
		// The title's font must be the same object as the resource at Fonts/en/0.
		Assert.Same(Resources.Load<Font>("Fonts/en/0"), GameObject.Find("DialogPlayPoints/Title").GetComponent<Text>().font);
	}

	[Fact]
	public void ALockedLevelIsToldAndPlayingWithoutLivesOrCardsIsRefused()
	{
		// Both counters are stored at zero before boot, so the menu starts with no lives and no
		// wildcards.
		UserPrefs.setInt("kLives", 0);
		UserPrefs.setInt("kWildcards", 0);
		MenuDriver.Boot(dataPath);
		// Level 3 is locked on this fresh start, so tapping it opens DialogLockedLevel instead of
		// play.
		MenuDriver.Tap("button level 3");
		Assert.NotNull(GameObject.Find("DialogLockedLevel"));
		MenuDriver.Tap("DialogLockedLevel/ButtonOK");

		MenuDriver.Tap("button level 1");
		MenuDriver.Tap("DialogPlayPoints/ButtonPlay");
		Assert.Equal("只剩 0 个球了！", MenuDriver.Text("DialogLowLives/Title"));
		MenuDriver.Tap("DialogLowLives/ButtonReward");
		Assert.NotNull(GameObject.Find("DialogNotifications"));
		// The Rewards button of the low-lives dialog opens DialogNotifications and logs the Menu
		// value Low Lives - Rewards.
		Assert.Contains(FlurryAnalytics.loggedEvents, e => e.name == "UI" && e.parameters.TryGetValue("Menu", out string v) && v == "Low Lives - Rewards");
	}

	[Fact]
	public void TheCrossPromotionCountsItsViewsAndOpensTheOtherGame()
	{
		MenuDriver.Boot(dataPath);
		UserInterface.GetInstance().OpenModalDialog(UserInterface.GetInstance().dialogCrossPromo); // nothing in the game opens it
		Engine.RunSeconds(0.5f);
		// The first opening counts as one showing before any action.
		Assert.Equal(1, DialogCrossPromo.GetShownCountBeforeAction());
		MenuDriver.Tap("DialogCrossPromo/ButtonGo");
		Assert.True(DialogCrossPromo.WasActionTaken());
		// After Go the action is recorded and the dialog will not show again.
		Assert.False(DialogCrossPromo.WillShow());
		Assert.Null(GameObject.Find("DialogCrossPromo"));
	}

	[Fact]
	public void TheDebugObjectsShareBuyAndTakeAShotPerResolution()
	{
		// ShareSheet is reset before boot, so shareCount starts at zero.
		ShareSheet.Reset();
		MenuDriver.Boot(dataPath);
		Object.Instantiate(Resources.Load<GameObject>("DebugTools")).name = "DebugTools"; // as the player's --debug adds them
		Engine.RunFrames(2);
		// The economy label starts with Lives = 100 (two spaces); the unpaid buy below leaves
		// lives at 100.
		Assert.StartsWith("Lives  = 100\n", MenuDriver.Text("DebugTools/EconomyTestLabel"));

		MenuDriver.Tap("DebugTools/PostToFB"); // rewarded Facebook shares are unavailable: nothing shared
		Assert.Equal(0, ShareSheet.shareCount);
		MenuDriver.Tap("DebugTools/PostToOther");
		Assert.Equal("other", ShareSheet.lastShare.service);
		MenuDriver.Tap("DebugTools/BuyLives1"); // the store answers unpaid
		Assert.Equal(100, Economy.lives);

		// Space is held for one step and then released. Two files ending in OrbitCamera.png are
		// then expected in dataPath, one per resolution.
		Input.PressKey(KeyCode.Space);
		Engine.Step();
		Input.ReleaseKey(KeyCode.Space);
		Engine.RunFrames(2);
		Assert.Equal(2, Directory.GetFiles(dataPath, "* OrbitCamera.png").Length);
	}

	/// <summary>
	/// Reads the sprite name of the button's Icon child; this throws if the object or its sprite is
	/// missing.
	/// </summary>
	static string Icon(string button)
	{
		return GameObject.Find(button + "/Icon").GetComponent<Image>().sprite.name;
	}
}
