/*
 * Confirms spending a wildcard. Yes consumes one when an Economy instance exists, closes the modal
 * and starts levelNumber in wildcard mode.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class DialogPlayWildcardActivate : GenericDialog {
	/// <summary>
	/// Set by DialogPlayPoints just before opening this dialog.
	/// </summary>
	public int levelNumber = 0;

	#region Init

	private void OnEnable () {
		if (Globals.appState == AppState.init || Globals.appState == AppState.unknown) {
			return;
		}

		GenericDialog.FireDialogEnabledEvent();
	}
	
	private void OnDisable () {
		if (Globals.appState == AppState.init || Globals.appState == AppState.unknown) {
			return;
		}
	}

	#endregion //Init

	#region Controls
	
	public void OnButtonYes () {
		Audio.PlaySoundButton();

		CustomAnalytics.LogUIEvent("Menu", "Free Play - Confirm");

		if (Economy.hasInstance) {
			Economy.ConsumeWildcard();
		}

		UserInterface.GetInstance().CloseModalDialog(false);
		UserInterface.GetInstance().StartLevel(levelNumber, GameMode.NormalWildcard);
	}

	#endregion //Controls
}
