/*
 * Menu dialog for a level that shows its localized title, best recorded time and the lives reward
 * for a record. Play closes the modal and starts the level in wildcard mode, with no lives check
 * or wildcard cost in this code.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class DialogPlayRecord : GenericDialog {
	
	/// <summary>
	/// Read on enable, so it must be set before the dialog opens.
	/// </summary>
	public int levelNumber = 0;

	public Text titleLabel;
	public Text currentTimeMinSec;
	public Text currentTimeHundreds;
	public Text textQuantityRecordReward;

	/// <summary>
	/// Unscaled base font size, so each opening scales from the original.
	/// </summary>
	private int titleLabelFontSize;

	#region Init

	protected override void Awake () {
		base.Awake();
		titleLabelFontSize = titleLabel.fontSize;
	}
	
	private void OnEnable () {
		if (Globals.appState == AppState.init || Globals.appState == AppState.unknown) {
			return;
		}

		UpdateDialogData();

		GenericDialog.FireDialogEnabledEvent();
	}

	private void UpdateDialogData() {
		Economy.LevelData levelData = Economy.GetLevelData(levelNumber);

		titleLabel.text = LocalizationManager.GetLocalizedValue("game", "label_level") + " " + levelNumber;
		titleLabel.font = LocalizationManager.GetLocalizedFont(titleLabel.font);
		titleLabel.fontSize = Mathf.RoundToInt(titleLabelFontSize * LocalizationManager.GetLocalizedFontScale(titleLabel.font));

		textQuantityRecordReward.text = "+" + Economy.livesForRecord.ToString();

		int minutes, seconds, hundreds;
		float currentTime = levelData.record;
		// The record is shown as-is, with no special case for 0.
		Utils.GetSplitedTime(currentTime, out minutes, out seconds, out hundreds);
		currentTimeMinSec.text = minutes.ToString("00") + ":" + seconds.ToString("00") + ".";
		currentTimeHundreds.text = hundreds.ToString("00");
	}
	
	#endregion //Init

	#region Controls

	public void OnButtonPlay() {
		Audio.PlaySoundButton();

		UserInterface.GetInstance().CloseModalDialog(false);
		// Starts in NormalWildcard mode directly, unlike DialogPlayPoints, which uses Normal mode
		// when lives remain.
		UserInterface.GetInstance().StartLevel(levelNumber, GameMode.NormalWildcard);
		
	}

	#endregion //Controls
}
