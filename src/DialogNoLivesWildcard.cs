/*
 * Offers to spend a wildcard when the player is out of lives, either during a game or from the
 * menu before a level starts. Enabling it in a game raises the darken overlay, and tapping the
 * overlay runs CloseDialog. In a normal game, declining swaps this dialog for the plain no-lives
 * dialog. Accepting switches the run to wildcard mode and finishes the respawn, or, from the menu,
 * starts the stored level in wildcard mode.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class DialogNoLivesWildcard : GenericDialog {

	public int levelNumber = 0;

	/// <summary>
	/// Cleared only when handing off to the no-lives dialog, so the shared darken overlay stays up
	/// across that swap instead of flickering off.
	/// </summary>
	private bool hideInGameDarkenOnDisable = true;

	#region Init

	private void OnEnable () {
		if (Globals.appState == AppState.init || Globals.appState == AppState.unknown) {
			return;
		}
		
		// Reset on every enable so that an earlier hand-off does not leave the overlay showing
		// after a later close.
		hideInGameDarkenOnDisable = true;

		if (Globals.appState == AppState.game) {
			UserInterface.GetInstance().ShowInGameDarken(CloseDialog, 0f);
			CustomAnalytics.LogUIEvent("Game", "Zero Lives Wildcard");
		}

		GenericDialog.FireDialogEnabledEvent();
	}

	private void OnDisable () {
		if (Globals.appState == AppState.init || Globals.appState == AppState.unknown) {
			return;
		}

		if (hideInGameDarkenOnDisable) {
			UserInterface.GetInstance().HideInGameDarken();
		}
	}

	#endregion //Init

	#region Controls

	public void CloseDialog() {
		if (Globals.appState == AppState.game && Game.currentGameMode == GameMode.Normal) {
			hideInGameDarkenOnDisable = false;
			CustomAnalytics.LogUIEvent("Game", "Zero Lives Wildcard - No");
			FadeOut(true, 0.05f);
			UserInterface.GetInstance().dialogNoLives.FadeIn(true, 0.08f);
		} else if (Globals.appState == AppState.menu) {
			UserInterface.GetInstance().CloseModalDialog(true);

		}
	}
	
	public void OnButtonAccept() {
		Audio.PlaySoundButton();

		if (Economy.hasInstance) {
			Economy.ConsumeWildcard();
		}

		if (Globals.appState == AppState.game) {
			CustomAnalytics.LogUIEvent("Game", "Zero Lives Wildcard - Yes");
			Game.currentGameMode = GameMode.NormalWildcard;
			UserInterface.GetInstance().displayWildcardGame.gameObject.SetActive(true);
			UserInterface.GetInstance().FinishRespawn();
			FadeOut(true, 0.05f);
		} else if (Globals.appState == AppState.menu) {
			CustomAnalytics.LogUIEvent("Menu", "Play - Zero Lives Confirm");
			UserInterface.GetInstance().CloseModalDialog(false);
			// levelNumber must already have been set by whoever opened this dialog from the menu.
			UserInterface.GetInstance().StartLevel(levelNumber, GameMode.NormalWildcard);
		}
	}

	#endregion //Controls
}
