/*
 * Pre-level menu dialog showing the points earned, the best time and the time needed for the next
 * point. Play starts the level in normal mode when lives remain. With zero lives it hands off to
 * the wildcard offer, or to the low-lives dialog when no wildcards are left. The wildcard button
 * routes through a confirmation dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class DialogPlayPoints : GenericDialog {
	
	/// <summary>
	/// Must hold the target level before the dialog is enabled, since OnEnable builds all of its
	/// contents from it.
	/// </summary>
	public int levelNumber = 0;

	public Text titleLabel;
	public Image[] titlePoints;
	public Text currentTimeMinSec;
	public Text currentTimeHundreds;
	public Text nextTimeLabel;
	public Text nextTimeMinSec;
	public Text nextTimeHundreds;
	public Text nextTimeMinSecDif;
	public Text nextTimeHundredsDif;
	public Button buttonPlay;
	public Button buttonPlayWildcard;

	/// <summary>
	/// Unscaled base size, so localization scaling does not compound across openings.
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

		Economy.LivesChangedEvent += OnLivesChangedEvent;

		GenericDialog.FireDialogEnabledEvent();
	}
	
	private void OnDisable () {
		if (Globals.appState == AppState.init || Globals.appState == AppState.unknown) {
			return;
		}

		Economy.LivesChangedEvent -= OnLivesChangedEvent;
	}

	private void UpdateDialogData() {
		Economy.LevelData levelData = Economy.GetLevelData(levelNumber);

		titleLabel.text = LocalizationManager.GetLocalizedValue("game", "label_level") + " " + levelNumber;
		titleLabel.font = LocalizationManager.GetLocalizedFont(titleLabel.font);
		titleLabel.fontSize = Mathf.RoundToInt(titleLabelFontSize * LocalizationManager.GetLocalizedFontScale(titleLabel.font));

		// The first currentPoints icons are lit white and the rest dark grey. With 2 points and 3
		// icons, icons 0 and 1 are white and icon 2 is dark.
		for (int i = 0; i < titlePoints.Length; i++) {
			if (i < levelData.currentPoints) {
				titlePoints[i].color = Color.white;
			} else {
				titlePoints[i].color = new Color(0.118f, 0.118f, 0.118f, 1f);
			}
		}

		// Shows the number of the point to earn next, one past the current count.
		nextTimeLabel.text = (levelData.currentPoints + 1).ToString();

		int minutes, seconds, hundreds;
		float currentTime = levelData.record;
		// Indexed by the current point count, so with 2 points it reads entry 2, the target for
		// the third point. The array needs more entries than currentPoints.
		float pointTime = Economy.GetPointTimesForLevel(levelNumber)[levelData.currentPoints];

		// A record of 0 means no recorded time, so placeholders show and the difference fields are
		// hidden.
		if (currentTime == 0f) {
			currentTimeMinSec.text = "- - : - -";
			currentTimeHundreds.text = "";
			nextTimeMinSecDif.gameObject.SetActive(false);
			nextTimeHundredsDif.gameObject.SetActive(false);
		} else {
			Utils.GetSplitedTime(currentTime, out minutes, out seconds, out hundreds);
			currentTimeMinSec.text = minutes.ToString("00") + ":" + seconds.ToString("00") + ".";
			currentTimeHundreds.text = hundreds.ToString("00");

			// The gap is shown as a minus sign plus its absolute value. For example, a record of
			// 75.3 and a target of 70 give a gap of 5.3.
			float nextTimeDif = Mathf.Abs(currentTime - pointTime);
			Utils.GetSplitedTime(nextTimeDif, out minutes, out seconds, out hundreds);
			nextTimeMinSecDif.gameObject.SetActive(true);
			nextTimeHundredsDif.gameObject.SetActive(true);
			nextTimeMinSecDif.text = "-" + minutes.ToString("00") + ":" + seconds.ToString("00") + ".";
			nextTimeHundredsDif.text = hundreds.ToString("00");
		}

		Utils.GetSplitedTime(pointTime, out minutes, out seconds, out hundreds);
		nextTimeMinSec.text = minutes.ToString("00") + ":" + seconds.ToString("00") + ".";
		nextTimeHundreds.text = hundreds.ToString("00");
	}

	private void UpdateButtonPlay() {
		if (Economy.hasInstance) {
			buttonPlay.interactable = (Economy.lives > 0)? true: false;
		}
	}

	private void OnLivesChangedEvent (int delta) {
	}
	
	#endregion //Init

	#region Controls

	public void OnButtonPlay() {
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent("Menu", "Play");

		// The zero-lives check comes before anything starts, and both branches close this dialog
		// first so only one modal is open.
		if (Economy.lives == 0) {
			if (Economy.wildcards > 0) {
				CustomAnalytics.LogUIEvent("Menu", "Play - Zero Lives");
				UserInterface.GetInstance().CloseModalDialog(true);
				// The level is copied over so the wildcard dialog's menu accept starts this same
				// level.
				UserInterface.GetInstance().dialogNoLivesWildcard.levelNumber = levelNumber;
				UserInterface.GetInstance().OpenModalDialog(UserInterface.GetInstance().dialogNoLivesWildcard, false);
			} else {
				UserInterface.GetInstance().CloseModalDialog(true);
				UserInterface.GetInstance().OpenModalDialog(UserInterface.GetInstance().dialogLowLives, false);
			}
		} else {
			UserInterface.GetInstance().CloseModalDialog(false);
			UserInterface.GetInstance().StartLevel(levelNumber, GameMode.Normal);
		}
	}

	public void OnButtonPlayWildcard() {
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent("Menu", "Free Play");

		// No wildcard is spent here. DialogPlayWildcardActivate consumes it on confirmation.
		if (Economy.wildcards > 0) {
			UserInterface.GetInstance().CloseModalDialog(true);
			UserInterface.GetInstance().dialogPlayWildcardActivate.levelNumber = levelNumber;
			UserInterface.GetInstance().OpenModalDialog(UserInterface.GetInstance().dialogPlayWildcardActivate, true);
		} else {
			UserInterface.GetInstance().OpenModalDialog(UserInterface.GetInstance().dialogNoWildcards, true);
		}
	}

	#endregion //Controls
}
