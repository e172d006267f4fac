/*
 * In-game pause dialog. On enable it shows the localized level title, updates the sound and music
 * button images, and raises the darken overlay, where a tap resumes play. Its buttons quit to the
 * menu, resume, restart, or switch the current run to wildcard mode; each button except the
 * wildcard refusals fades the dialog out.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class DialogPause : GenericDialog {

	public Text title;
	public Button buttonMenu;
	public Button buttonPlay;
	public Button buttonPlayWildcard;
	public Button buttonRestart;
	public Button buttonSound;
	public Button buttonMusic;

	/// <summary>
	/// Base size captured once in Awake, so each enable scales from the original and not from the
	/// previous scaled size.
	/// </summary>
	private int titleFontSize;

	#region Init

	protected override void Awake () {
		base.Awake();
		titleFontSize = title.fontSize;
	}
	
	private void OnEnable () {
		if (Globals.appState == AppState.init || Globals.appState == AppState.unknown) {
			return;
		}

		title.text = LocalizationManager.GetLocalizedValue("game", "label_level") + " " + Game.currentLevelNumber;
		title.font = LocalizationManager.GetLocalizedFont(title.font);
		title.fontSize = Mathf.RoundToInt(titleFontSize * LocalizationManager.GetLocalizedFontScale(title.font));

		UserInterface.GetInstance().UpdateImageButtonSound(buttonSound);
		UserInterface.GetInstance().UpdateImageButtonMusic(buttonMusic);

		// Tapping the overlay goes through CloseDialog, which logs a resume and unpauses just like
		// the play button.
		UserInterface.GetInstance().ShowInGameDarken(CloseDialog, 0f);

		CustomAnalytics.LogUIEvent("Game", "Options");

		GenericDialog.FireDialogEnabledEvent();
	}
	
	private void OnDisable () {
		if (Globals.appState == AppState.init || Globals.appState == AppState.unknown) {
			return;
		}

		UserInterface.GetInstance().HideInGameDarken();
	}

	#endregion //Init

	#region Controls

	public void OnButtonQuit() {
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent("Game", "Options - Menu");
		UserInterface.GetInstance().ExitLevel(0f, null);
		FadeOut(true, 0.05f);
	}

	public void OnButtonPlay() {
		Audio.PlaySoundButton();
		CloseDialog();
	}

	public void CloseDialog() {
		CustomAnalytics.LogUIEvent("Game", "Options - Resume");
		Game.Unpause(true);
		FadeOut(true, 0.05f);
	}

	public void OnButtonPlayWildcard() {
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent("Game", "Options - Wildcard");

		// There are three outcomes. If the run is already in wildcard mode, an info dialog opens
		// and nothing is spent. If wildcards remain, one is consumed, the mode switches, the
		// wildcard indicator shows and play resumes. If none remain, the no-wildcards dialog opens
		// over the still-open pause dialog.
		if (Game.currentGameMode == GameMode.NormalWildcard) {
			UserInterface.GetInstance().OpenModalDialog(UserInterface.GetInstance().dialogGameAlreadyWildcard, false);
		} else if (Economy.wildcards > 0) {
			if (Economy.hasInstance) {
				Economy.ConsumeWildcard();
			}
			Game.currentGameMode = GameMode.NormalWildcard;
			UserInterface.GetInstance().displayWildcardGame.gameObject.SetActive(true);

			Game.Unpause(true);
			FadeOut(true, 0.05f);
		} else {
			UserInterface.GetInstance().OpenModalDialog(UserInterface.GetInstance().dialogNoWildcards, false);
		}
	}

	public void OnButtonRestart() {
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent("Game", "Options - Restart");
		UserInterface.GetInstance().OnRestartGame();
		FadeOut(true, 0.05f);
	}

	#endregion //Controls
}
