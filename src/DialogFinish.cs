/*
 * Shows the end-of-level result panel and animates what the run earned. OnEnable blocks touch and
 * calls UpdateDialogData. UpdateDialogData compares the level data saved at level start with the
 * finish time, then chooses one of three right-panel layouts: the level was already perfect, it is
 * newly perfect, or there is a next point to aim for. It then fills the labels, saves the economy
 * and builds one DOTween sequence. That sequence pops in the newly earned points, can open the
 * five-point dialog, plays the record reward and finally calls OnAnimationFinish, which turns
 * touch back on. The share buttons run StartShare, which takes a screenshot once per opening and
 * then calls Economy.Share; OnSharingFinishedEvent hides the loading overlay again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;


public class DialogFinish : GenericDialog
{
    /// <summary>
    /// Refilled by UpdateDialogData on every enable; OnButtonReplay also reads newPoints to pick
    /// the replay mode.
    /// </summary>
    public int          levelNumber;
    public int          oldPoints;
    public float        oldTime;
    public float        newTime;
    public int          newPoints;

    public Text         titleLabel;
    /// <summary>
    /// One image per point, indexed from zero. The point animation reads indices from the old point
    /// count up to newPoints - 1, so the array needs at least as many entries as newPoints.
    /// </summary>
    public Image[]      titlePoints;
    public Text         textNewRecord;
    /// <summary>
    /// Start point handed to displayAllLives.AddAnimated when the record reward of lives flies to
    /// the lives display.
    /// </summary>
    public RectTransform    recordAnimationOrigin;

    public Text         leftTimeMinSec;
    public Text         leftTimeHundreds;

    public Text         leftTimeMinSecDif;
    public Text         leftTimeHundredsDif;

	public GameObject       parentFreePlayDescription;
    public GameObject       parentNewRecord;

    public Image        rightTimeImageBg;
    public Text         rightTimeLabel;
    public Text         rightTimeLabelPoint;
    public Image        rightTimeImagePoint;
    public Text         rightTimeMinSec;
    public Text         rightTimeHundreds;
    public Text         rightTimeMinSecDif;
    public Text         rightTimeHundredsDif;
    public RectTransform    parentTimeDisplay;

    public Text         textQuantityRecordReward1;

	public Button       buttonReplay;
    public Button       buttonMenu;
    public Button       buttonShareFacebook;
    public Button       buttonShareTwitter;
    public Button       buttonShareOther;

    /// <summary>
    /// The blinking "new record" loop runs with SetLoops(-1) and never ends by itself, so it is
    /// kept here for OnDisable to kill.
    /// </summary>
    private Sequence    sequenceNewRecord;
    /// <summary>
    /// Reset in OnEnable, so each opening takes at most one screenshot and later share taps in the
    /// same opening reuse it.
    /// </summary>
    private bool        shareScreenShotReady;
    private int         titleLabelFontSize;
    private int         rightTimeLabelFontSize;


    #region Monobehaviour

    protected override void Awake()
    {
        base.Awake();

        // The prefab font sizes are cached once here. The localized scale in UpdateDialogData then
        // multiplies these base values, instead of compounding on sizes that were already scaled.
        titleLabelFontSize = titleLabel.fontSize;
        rightTimeLabelFontSize = rightTimeLabel.fontSize;
    }

    #endregion


    #region Enable / Disable

    void OnEnable()
    {
        // While the app state is none or unknown, all setup is skipped; OnDisable uses the same
        // guard around its teardown.
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown) return;
        
        parentTimeDisplay.anchoredPosition = Vector2.up * 520f;

        buttonShareFacebook.gameObject.SetActive(false);
        buttonShareTwitter.gameObject.SetActive(false);
        buttonShareOther.gameObject.SetActive(false);

        // Removed again in OnDisable; until then every sharing result hides the loading overlay.
        Economy.SharingFinishedEvent += OnSharingFinishedEvent;

		// Input stays blocked until OnAnimationFinish runs as the last step of the sequence built
		// in UpdateDialogData.
		UserInterface.touchActive = false;
        shareScreenShotReady = false;
        UpdateDialogData();
        UserInterface.GetInstance().ShowInGameDarken(call: null, alpha: 0.5f);

        CustomAnalytics.LogUIEvent(CustomAnalytics.EventCategory_Game, "Finish");
        FireDialogEnabledEvent();
    }

    void OnDisable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown) return;

        Economy.SharingFinishedEvent -= OnSharingFinishedEvent;

        // Kills only the endless blink loop; the main animation sequence is not tracked here.
        if (sequenceNewRecord != null)
            sequenceNewRecord.Kill();

        sequenceNewRecord = null;

        UserInterface.GetInstance().HideInGameDarken();
    }

    #endregion


    #region Methods

    void UpdateDialogData()
    {
        int minutes, seconds, hundreds;
        float time;
        float pointTime;
        float rightTime;
        float leftDif;
        float rightDif;
        bool showLeftDif;
        bool showRecordPoint;
        bool showRightDif;
        bool showPointTime;
        bool showTimeCurrentLevel;
        bool showTimeFreeMode;
        bool showTimeNewRecord;
        int pointIndex;

        // These level values serve as the "before this run" figures that the new time and points
        // are compared with.
        Economy.LevelData levelData = UserInterface.GetInstance().levelDataOnLevelStart;
        levelNumber = Game.currentLevelNumber;

        oldPoints = levelData.currentPoints;
        oldTime = levelData.record;
        newTime = Game.levelTime;
        // Points are derived from the finish time, so the three cases below can compare newPoints
        // with oldPoints directly.
        newPoints = Economy.GetNumberOfPointsForTime(levelNumber, newTime);

        pointTime = 0f;
        pointIndex = 0;
        time = newTime;
        leftDif = 0f;
        rightTime = 0f;
        rightDif = 0f;
        showLeftDif = false;
        showPointTime = false;
        showRightDif = false;
        showTimeCurrentLevel = false;
        showRecordPoint = false;
        showTimeNewRecord = false;
        showTimeFreeMode = false;

        // Case one: the level was already perfect, so the right panel shows the best time.
        if (oldPoints == EconomySettings.MAX_POINTS)
        {
            // The level was won in Perfect before
            showTimeFreeMode = true;
            showPointTime = true;
            showTimeCurrentLevel = true;

            // A strictly faster time is a new record. It selects the new-record body, which
            // triggers the lives reward and the blink below.
            if (newTime < oldTime)
            {
                // New record
                rightTime = newTime;
                showTimeFreeMode = false;
                showTimeNewRecord = true;
                showRightDif = false;
            }
            else
            {
                // No new record
                rightTime = oldTime;

                // For a slower time the difference is negative. For example, an old time of 62.5 s
                // and a new time of 63.1 s give -0.6, shown with a "-" sign. Equal times show no
                // difference.
                if (oldTime != newTime)
                {
                    rightDif = oldTime - newTime;
                    showRightDif = true;
                }
            }
        }
        else if (newPoints == EconomySettings.MAX_POINTS)
        {
            // New Perfect time
            showTimeFreeMode = true;
            showPointTime = true;
            showTimeCurrentLevel = true;

            rightTime = newTime;
            showRightDif = false;
        }
        else
        {
            // Case three: aim at the point after the higher of the old and new counts. pointIndex
            // is one-based. With old 2 and new 3 it becomes 4, so element 3 of the point times is
            // read.
            if (newPoints > oldPoints)
                pointIndex = newPoints + 1;
            else
                pointIndex = oldPoints + 1;

            pointTime = Economy.GetPointTimesForLevel(levelNumber)[pointIndex - 1];

            rightTime = pointTime;
            // If the point needs 50 s and the run took 55 s, this gives -5 and shows "-" with 5 s.
            // If points stay below MAX_POINTS, pointIndex is at most MAX_POINTS.
            rightDif = pointTime - newTime;

            showPointTime = true;
            showRightDif = true;
            showRecordPoint = true;
        }

        //Here we make space between left and right panels.
        float rectHeight = 1100f;
        // Either body panel (free play or new record) needs extra room. The final height is 1100 -
        // 180 = 920, or 1220 - 180 = 1040 with a body panel.
        if (showTimeFreeMode) rectHeight = 1220f;
        if (showTimeNewRecord) rectHeight = 1220f;
        rectHeight -= 180f;

        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectHeight);

        int oldLevelPoints = levelData.currentPoints;

        titleLabel.text = LocalizationManager.GetLocalizedValue("game", "label_level") + " " + levelNumber;
        titleLabel.font = LocalizationManager.GetLocalizedFont(titleLabel.font);
        // The scale comes from the base size cached in Awake, so switching languages does not
        // drift the size.
        titleLabel.fontSize = Mathf.RoundToInt(titleLabelFontSize * LocalizationManager.GetLocalizedFontScale(titleLabel.font));

		// Visibility of points in Title
		for (int i = 0; i < titlePoints.Length; i++)
        {
            // Every opening starts each point at scale 1, before the pop animation briefly sets
            // 1.5.
            titlePoints[i].rectTransform.localScale = Vector3.one;

            // Only the points held before this run start white. Newly earned points stay dark
            // until their animation turns them white.
            if (i < oldLevelPoints)
                titlePoints[i].color = Color.white;
            else
                titlePoints[i].color = new Color(30f / 255f, 30f / 255f, 30f / 255f, 1f);
                                                        
        }

		textQuantityRecordReward1.text = "+" + Economy.livesForRecord.ToString();

        //Left panel (the current time of player)
        Utils.GetSplitedTime(time, out minutes, out seconds, out hundreds);
        // Time parts are zero-padded to two digits and split across two labels: minutes:seconds.
        // and hundredths.
        leftTimeMinSec.text = minutes.ToString("00") + ":" + seconds.ToString("00") + ".";
        leftTimeHundreds.text = hundreds.ToString("00");

        leftTimeMinSecDif.gameObject.SetActive(showLeftDif);
        leftTimeHundredsDif.gameObject.SetActive(showLeftDif);
        if (showLeftDif)
        {
            Utils.GetSplitedTime(Mathf.Abs(leftDif), out minutes, out seconds, out hundreds);
            leftTimeMinSecDif.text = leftDif > 0f ? "+" : "-";
            leftTimeMinSecDif.text += minutes.ToString("00") + ":" + seconds.ToString("00") + ".";
            leftTimeHundredsDif.text = hundreds.ToString("00");
        }
        
        //Right panel (previous time or time for point or record time)
        rightTimeLabel.gameObject.SetActive(true);
        rightTimeLabel.font = LocalizationManager.GetLocalizedFont(rightTimeLabel.font);
        rightTimeLabel.fontSize = Mathf.RoundToInt(rightTimeLabelFontSize * LocalizationManager.GetLocalizedFontScale(rightTimeLabel.font));

        rightTimeLabel.text = LocalizationManager.GetLocalizedValue("game", "label_time_for");
        // By default ("time for") the label is right-aligned at x 355. For the best-time layouts
        // it is centered at x 290 instead.
        rightTimeLabel.rectTransform.pivot = new Vector2(1f, 0.5f);
        rightTimeLabel.rectTransform.anchoredPosition = new Vector2(355f, 80f);
        if (showTimeCurrentLevel)
        {
            rightTimeLabel.text = LocalizationManager.GetLocalizedValue("game", "label_best");
            rightTimeLabel.rectTransform.pivot = new Vector2(0.5f, 0.5f);
            rightTimeLabel.rectTransform.anchoredPosition = new Vector2(290f, 80f);
        }

        rightTimeLabelPoint.gameObject.SetActive(showRecordPoint);
        rightTimeImagePoint.gameObject.SetActive(showRecordPoint);
        if (showRecordPoint)
        {
            // The badge shows the one-based number of the point that the displayed time would
            // earn.
            rightTimeLabelPoint.text = pointIndex.ToString();
        }

        rightTimeImageBg.gameObject.SetActive(showPointTime);
        rightTimeMinSec.gameObject.SetActive(showPointTime);
        rightTimeHundreds.gameObject.SetActive(showPointTime);
        if (showPointTime)
        {
            Utils.GetSplitedTime(rightTime, out minutes, out seconds, out hundreds);
            rightTimeMinSec.text = minutes.ToString("00") + ":" + seconds.ToString("00") + ".";
            rightTimeHundreds.text = hundreds.ToString("00");
        }

        rightTimeMinSecDif.gameObject.SetActive(showRightDif);
        rightTimeHundredsDif.gameObject.SetActive(showRightDif);
        if (showRightDif)
        {
            Utils.GetSplitedTime(Mathf.Abs(rightDif), out minutes, out seconds, out hundreds);
            // The sign comes from rightDif and the magnitude from its absolute value, so the split
            // routine never receives a negative time.
            rightTimeMinSecDif.text = rightDif > 0f ? "+" : "-";
            rightTimeMinSecDif.text += minutes.ToString("00") + ":" + seconds.ToString("00") + ".";
            rightTimeHundredsDif.text = hundreds.ToString("00");
        }
        
        // Dialog Body
        parentFreePlayDescription.SetActive(showTimeFreeMode);
        parentNewRecord.SetActive(showTimeNewRecord);

        Economy.Save();
        
        // ANIMATION
        
        Sequence animationSequence = DOTween.Sequence();
		// Only points gained on this run are animated. With old 1 and new 3, indices 1 and 2 each
		// pop after a 0.4 s lead-in.
		if (levelData.currentPoints < newPoints)
		{
			float delayBeforeAnimation = 0.4f;
			float delayAfterAnimation = 0f;
			float pointDuration = 0.2f;

			animationSequence.AppendInterval(delayBeforeAnimation);

			for (int i = levelData.currentPoints; i < newPoints; i++)
			{
				// The loop variable i is shared by all closures, so the image is copied per
				// iteration. Otherwise every callback would read i after the loop has ended.
				Image titlePoint = titlePoints[i];
				// The image jumps to 1.5 at once, then DOScale shrinks it to an absolute 1 over
				// 0.2 s. OnStart plays the sound, adds one to the point display and whitens the
				// image.
				animationSequence.AppendCallback(() => { titlePoint.rectTransform.localScale = Vector3.one * 1.5f; });
				animationSequence.Append
				(
					titlePoint.rectTransform.DOScale(Vector3.one, pointDuration).SetRelative(false).SetEase(Ease.OutCubic)
					.OnStart(() =>
		            {
						Audio.PlaySoundPoint();
			            UserInterface.GetInstance().displayAllPoints.Add(1); 
						titlePoint.color = new Color(1f, 1f, 1f, 1f);
		            })
					.OnComplete(() => { titlePoint.rectTransform.localScale = Vector3.one; })
				);
				animationSequence.AppendInterval(delayAfterAnimation);
			}

			if (newPoints == EconomySettings.MAX_POINTS)
			{
                // The dialog is positioned first; the callback opens it only after the last point
                // has popped.
                UserInterface.GetInstance().dialogFinish5Points.rectTransform.anchoredPosition = Vector2.up * 23f;

				// Opens a new dialog.
				animationSequence.AppendCallback(() =>
				{
					UserInterface.GetInstance().OpenModalDialog(UserInterface.GetInstance().dialogFinish5Points);
				});
			}
		}

        //Show new record
		if (showTimeNewRecord)
		{
			// The duration is queried in advance so the interval below holds the sequence, and
			// with it the touch lock, until the lives animation has finished.
			float animationDuration = UserInterface.GetInstance().displayAllLives.GetAddAnimationDuration(Economy.livesForRecord, includeInitialDelay: true, includeMoveDuration: true);
			animationSequence.AppendCallback(() => 
			{ 
				UserInterface.GetInstance().displayAllLives.AddAnimated(Economy.livesForRecord, recordAnimationOrigin, 60f);
			});
			animationSequence.AppendInterval(animationDuration); //time for lives animation
			// Blinking text animation for new record
			textNewRecord.color = Utils.SetAlpha(textNewRecord.color, 1);
			sequenceNewRecord = DOTween.Sequence();
			sequenceNewRecord.Append(textNewRecord.DOColor(Utils.SetAlpha(textNewRecord.color, 0), 0.2f));
			sequenceNewRecord.AppendInterval(0.2f);
			sequenceNewRecord.Append(textNewRecord.DOColor(Utils.SetAlpha(textNewRecord.color, 1), 0.2f));
			sequenceNewRecord.AppendInterval(0.2f);
			sequenceNewRecord.SetLoops(-1);
			sequenceNewRecord.Play();
		}

        // A short 0.25 s pause after all animations, then touch is re-enabled.
        animationSequence.AppendInterval(0.25f);
        animationSequence.AppendCallback(OnAnimationFinish);
        
        animationSequence.Play();
    }

    void OnAnimationFinish()
    {
		UserInterface.touchActive = true;
    }


    /// <summary>
    /// Hides the loading overlay shown by the share buttons, whether or not sharing succeeded.
    /// </summary>
    void OnSharingFinishedEvent(bool succes)
    {
        UserInterface.GetInstance().HideLoading(0.2f);
    }

    #endregion


    #region Events

    public void OnButtonShareFacebook()
    {
        Audio.PlaySoundButton();
        CustomAnalytics.LogUIEvent(CustomAnalytics.EventCategory_Game, "Finish - Facebook");

        UserInterface.GetInstance().ShowLoading();
        StartCoroutine(StartShare(SocialManager.SharePlatform.Facebook));
    }

    public void OnButtonShareTwitter()
    {
        Audio.PlaySoundButton();
        CustomAnalytics.LogUIEvent(CustomAnalytics.EventCategory_Game, "Finish - Twitter");

        UserInterface.GetInstance().ShowLoading();
        StartCoroutine(StartShare(SocialManager.SharePlatform.Twitter));
    }

    public void OnButtonShareOther()
    {
        Audio.PlaySoundButton();
        CustomAnalytics.LogUIEvent(CustomAnalytics.EventCategory_Game, "Finish - Other");

        UserInterface.GetInstance().ShowLoading();
        StartCoroutine(StartShare(SocialManager.SharePlatform.Other));
    }


    /// <summary>
    /// Waits one frame, then takes the screenshot if none exists yet. isRecord repeats the
    /// new-record test from UpdateDialogData: the level was perfect at start and its record is
    /// slower than this run.
    /// </summary>
    IEnumerator StartShare(SocialManager.SharePlatform sharePlatform)
    {
        yield return null;
        if (!shareScreenShotReady)
        {
            bool isRecord = false;
            if (UserInterface.GetInstance().levelDataOnLevelStart.currentPoints == EconomySettings.MAX_POINTS && UserInterface.GetInstance().levelDataOnLevelStart.record > Game.levelTime)
            {
                isRecord = true;
            }
            ShareScreenshot.TakeScreenshotInstant(Game.currentLevelNumber, Game.levelTime, isRecord);
            shareScreenShotReady = true;
            // Two more frames pass between the screenshot and Economy.Share.
            yield return null;
            yield return null;
        }

        Economy.Share(sharePlatform, false);
    }

    public void OnButtonReplay()
    {
        Audio.PlaySoundButton();
        CustomAnalytics.LogUIEvent(CustomAnalytics.EventCategory_Game, "Finish - Replay");

        FadeOut(withSound: true, duration: 0.05f);
        UserInterface.GetInstance().dialogsTouchCatcher.gameObject.SetActive(false);

        //After a finish with all points the replay uses the wildcard mode
		if (newPoints == EconomySettings.MAX_POINTS) Game.currentGameMode = GameMode.NormalWildcard;

		UserInterface.GetInstance().OnRestartGame();
    }

    public void OnButtonMenu()
    {
        Audio.PlaySoundButton();
        CustomAnalytics.LogUIEvent(CustomAnalytics.EventCategory_Game, "Finish - Next");

        FadeOut(withSound: true, duration: 0.05f);
        UserInterface.GetInstance().dialogsTouchCatcher.gameObject.SetActive(false);
        // Logged as "Next". The level is left with no delay after a 0.05 s fade.
        UserInterface.GetInstance().ExitLevel(delay: 0f);
    }

    #endregion
}
