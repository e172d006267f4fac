/*
 * Runs a cross-promotion dialog whose schedule lives in user prefs: the last shown time, show
 * counts before and after the player acted, and whether they acted. WillShow decides from these
 * values, and OnEnable records each showing. The go button closes the dialog, marks the action
 * taken, saves, and opens the promotion link.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class DialogCrossPromo : GenericDialog
{
	private const string ppKeyShownCountBeforeAction = "CrossPromoShownCountBeforeAction"; // the count for "Maybe later" dialogs
	private const string ppKeyShownCountAfterAction = "CrossPromoShownCountAfterAction"; // the count for dialog with action already taken
	private const string ppKeyLastShown = "CrossPromoLastShown";
	private const string ppKeyActionTaken = "CrossPromoActionTaken";
	
	public Button buttonGo;

	public static int GetShownCountBeforeAction()
	{
		return UserPrefs.getInt(ppKeyShownCountBeforeAction, 0);
	}
	
	public static int GetShownCountAfterAction()
	{
		return UserPrefs.getInt(ppKeyShownCountAfterAction, 0);
	}
	
	public static DateTime GetLastShown()
	{
		// Defaulting to one year ago makes a never-shown dialog count as past any cooldown.
		return UserPrefs.getDate(ppKeyLastShown, DateTime.UtcNow.AddYears(-1));
	}

	public static bool WasActionTaken()
	{
		return UserPrefs.getBool(ppKeyActionTaken, false);
	}

	public static void TakeAction()
	{
		UserPrefs.setBool(ppKeyActionTaken, true);
		Economy.Save();

		Application.OpenURL("http://promo-game.example/?source=trials_game");
	}

	public static bool WillShow()
	{
		DateTime today = DateTime.UtcNow;

		DateTime lastShow = GetLastShown();
		int shownCountBeforeAction = GetShownCountBeforeAction();
		int shownCountAfterAction = GetShownCountAfterAction();
		bool takenAction = WasActionTaken();

		// don't show if action taken and dialog with action shown at least once
		if (takenAction && shownCountAfterAction > 0)
			return false;

		// The cooldown is one day, or three days after the player acted or after more than three
		// showings without action. With 4 prior showings and a last show 2 days ago, the result is
		// false; with 3 showings, it is true.
		int daySeconds = 60 * 60 * 24;
		int cooldownSeconds = daySeconds;

		if (takenAction)
		{
			cooldownSeconds = 3 * daySeconds;
		}
		else
		if (shownCountBeforeAction > 3)
		{
			cooldownSeconds = 3 * daySeconds;
		}

		// The test is strictly greater, so at exactly the cooldown boundary the dialog is not yet
		// due.
		int comparison = today.CompareTo(lastShow.AddSeconds(cooldownSeconds));

		return comparison > 0;
	}

	protected void OnEnable()
	{
		if (Globals.appState == AppState.uninitialized || Globals.appState == AppState.unknown)
		{
			return;
		}

		buttonGo.interactable = true;

		UserPrefs.setDate(ppKeyLastShown, DateTime.UtcNow);

		// Each showing raises only one counter, chosen by whether the action was already taken;
		// these are the counters WillShow reads.
		if (WasActionTaken())
			UserPrefs.setInt(ppKeyShownCountAfterAction, GetShownCountAfterAction() + 1);
		else
			UserPrefs.setInt(ppKeyShownCountBeforeAction, GetShownCountBeforeAction() + 1);

		CustomAnalytics.LogUIEvent("Cross Promotion", "Window View");
	}

	protected void OnDisable()
	{
		if (Globals.appState == AppState.uninitialized || Globals.appState == AppState.unknown)
		{
			return;
		}

		buttonGo.interactable = false;
	}
	
	public void OnButtonGo()
	{
		CustomAnalytics.LogUIEvent("Cross Promotion", "Window Click");

		UserInterface.GetInstance().CloseModalDialog(true);
		TakeAction();
	}
}
