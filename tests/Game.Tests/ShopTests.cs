using PhoneServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The shop's products as a player buys them: prices and quantities from IAPManager, the caps of
// Economy.CanPurchase, the store stand-in's unpaid answer, and (set paid by the test) what a purchase grants.
public class ShopTests : GameTest
{
	[Fact]
	public void AnUnpaidPurchaseGrantsNothingAndARestoreReports()
	{
		bool? restored = null;
		MenuDriver.Boot(dataPath);
		Economy.RestorePurchasesFinishedEvent += success => restored = success;

		MenuDriver.Tap("Top Bar/Shop");
		Assert.Equal("50", MenuDriver.Text("DialogShop/Lives/Pack1/Quantity"));
		Assert.Equal(IAPManager.GetDefaultFormattedPrice(IAPManager.ProductIds.LivesPack1, LocalizationManager.GetLanguage()), MenuDriver.Text("DialogShop/Lives/Pack1/Price"));
		MenuDriver.Tap("DialogShop/Lives/Pack1");
		Engine.RunSeconds(1f);
		Assert.Equal(100, Economy.lives);
		Assert.False(GameObject.Find("Canvas/Loading"), "the loading image stays up");
		Assert.True(UserInterface.touchActive);

		MenuDriver.Tap("DialogShop/ButtonClose");
		MenuDriver.Tap("Top Bar/Restore Purchases");
		Assert.True(restored);
		Assert.False(Economy.arenasPurchased || Economy.adsDisabled);
		Assert.True(UserInterface.touchActive);
	}

	[Fact]
	public void PaidProductsGrantThePackStopTheAdsAndOpenTheArenas()
	{
		MenuDriver.SeedAdsDue();
		MenuDriver.Boot(dataPath);
		Assert.True(Economy.CanShowAd(AdManager.AdLocationName.LevelReset));
		Store.paidAnswer = id => true;
		try
		{
			MenuDriver.Tap("Top Bar/Lives");
			MenuDriver.Tap("BubbleLives/Buy1");
			Assert.Equal(150, Economy.lives);

			MenuDriver.Tap("Top Bar/Shop");
			MenuDriver.Tap("DialogShop/RemoveAds");
			Assert.False(Economy.CanShowAd(AdManager.AdLocationName.LevelReset));
			Assert.False(MenuDriver.Button("DialogShop/RemoveAds").IsInteractable());
			MenuDriver.Tap("DialogShop/ButtonClose");

			MenuDriver.Tap("Top Bar/Points");
			MenuDriver.Tap("BubblePoints/ButtonUnlock");
			Engine.RunSeconds(5f);
			MenuDriver.Tap("button level 7");
			Assert.True(GameObject.Find("DialogPlayPoints"), "arena 2 is still locked");
			MenuDriver.Tap("DialogPlayPoints/ButtonClose");
			MenuDriver.Tap("Top Bar/Points");
			Assert.False(MenuDriver.Button("BubblePoints/ButtonUnlock").IsInteractable());
		}
		finally { Store.paidAnswer = null; }
	}

	[Fact]
	public void APackBoughtWithNoLivesLeftLetsTheLevelGoOn()
	{
		UserPrefs.setInt("kLives", 1);
		UserPrefs.setInt("kWildcards", 0);
		MenuDriver.Boot(dataPath);
		MenuDriver.PlayLevel1();
		MenuDriver.Tap("Top Bar/Reset");
		Engine.RunSeconds(1f);
		Store.paidAnswer = id => true;
		try { MenuDriver.Tap("DialogNoLives/Buy1"); }
		finally { Store.paidAnswer = null; }
		Engine.RunSeconds(1f);
		Assert.Equal(50, Economy.lives);
		Assert.False(GameObject.Find("DialogNoLives"), "the no-lives dialog stays up");
		Assert.Equal(GameState.ReadyToStart, Game.gameState);
	}

	[Fact]
	public void PacksThatWouldPassTheCapsCannotBeBought()
	{
		UserPrefs.setInt("kLives", 9960);
		UserPrefs.setInt("kWildcards", 990);
		MenuDriver.Boot(dataPath);
		MenuDriver.Tap("Top Bar/Shop");
		Assert.False(MenuDriver.Button("DialogShop/Lives/Pack1").IsInteractable());
		Assert.True(MenuDriver.Button("DialogShop/Wildcards/Pack1").IsInteractable());
		Assert.False(MenuDriver.Button("DialogShop/Wildcards/Pack2").IsInteractable());
	}
}

// Boots the game as the player does and presses its buttons as a finger does.
public static class MenuDriver
{
	// (the help seen, and the saved settings newer than any the settings server may send)
	public static void Boot(string dataPath)
	{
		UserPrefs.setBool("HelpDialogWasViewed", true);
		UserPrefs.setDate("kEcSettings_date_", new System.DateTime(2100, 1, 1));
		PlayerHost.SetUp(dataPath, false);
		Assert.True(PlayerHost.Boot(PlayerHost.CreateBootScene(), out _), "the loader did not finish");
		Engine.RunSeconds(1f);
	}

	// interstitials are due: the last one long ago, no wait after the app gets focus
	public static void SeedAdsDue()
	{
		UserPrefs.setDate("kdateOfLastAdShown", new System.DateTime(2000, 1, 1));
		foreach (var location in AdManager.defaultAdLocations)
		{
			string key = "kEcSettings_adLocations_" + location.Key;
			UserPrefs.setBool(key + "_enabled", true);
			UserPrefs.setInt(key + "_cooldown", location.Value.cooldown);
			UserPrefs.setInt(key + "_type", (int)location.Value.type);
			UserPrefs.setInt(key + "_delay", 0);
		}
	}

	// level 1 from the menu, then a short swipe: the ball rolls, play (and a life) starts
	public static void PlayLevel1()
	{
		int lives = Economy.lives;
		Tap("button level 1");
		Tap("DialogPlayPoints/ButtonPlay");
		Engine.RunSeconds(3f);
		for (int x = 960; x >= 900; x -= 10)
		{
			Input.SetTouch(0, new Vector2(x, 540), x == 960 ? TouchPhase.Began : x == 900 ? TouchPhase.Ended : TouchPhase.Moved);
			Engine.Step();
		}
		Engine.RunSeconds(0.2f);
		Assert.Equal(lives - 1, Economy.lives);
	}

	public static Button Button(string path)
	{
		GameObject go = GameObject.Find(path);
		Assert.True(go, "no active object " + path);
		return go.GetComponent<Button>();
	}

	// a tap through the event system (nothing while input is off; a disabled button ignores it), then a short wait
	public static void Tap(string path)
	{
		Button button = Button(path);
		Assert.True(EventSystem.current != null && button.IsInteractable(), "cannot tap " + path);
		ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		Engine.RunSeconds(0.5f);
	}

	public static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<Text>().text;
	}
}
