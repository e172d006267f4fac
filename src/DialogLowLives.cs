/*
 * Warns that lives are low. It leads to the notifications dialog, or simply closes so the player
 * can keep playing.
 */
using UnityEngine;
using UnityEngine.UI;


public class DialogLowLives : GenericDialog
{
    public Text livesQuantity;
    public Text livesTitle;
    private int titleFontSize;


    #region Monobehaviour

    protected override void Awake()
    {
        base.Awake();

        // The prefab size is cached so the localized scale is applied to a fixed base on each
        // enable.
        titleFontSize = livesTitle.fontSize;
    }


    void OnEnable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown) return;

        // The current number of lives fills the localized title format.
        livesTitle.text = string.Format(LocalizationManager.GetLocalizedValue("game", "low_lives_title"), Economy.lives);
        // Singular fix for English only: with exactly one life, "SPHERES" becomes "SPHERE". It is
        // case-sensitive and matches only that exact text.
        if (LocalizationManager.GetLanguage() == Languages.english && Economy.lives == 1)
            livesTitle.text = livesTitle.text.Replace("SPHERES", "SPHERE");
        
        livesTitle.font = LocalizationManager.GetLocalizedFont(livesTitle.font);
        livesTitle.fontSize = Mathf.RoundToInt(titleFontSize * LocalizationManager.GetLocalizedFontScale(livesTitle.font));

		CustomAnalytics.LogUIEvent(CustomAnalytics.EventCategory_Menu, "Low Lives");
		FireDialogEnabledEvent();
    }

    void OnDisable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown) return;
    }

    #endregion


    #region Events

    /// <summary>
    /// Handle click on Reward button.
    /// </summary>
    public void OnReward()
    {
        Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent(CustomAnalytics.EventCategory_Menu, "Low Lives - Rewards");

        // The dialog closes before the notifications dialog opens.
        UserInterface.GetInstance().CloseModalDialog();
        UserInterface.GetInstance().OpenModalDialog(UserInterface.GetInstance().dialogNotifications);
    }

    /// <summary>
    /// Handle click on Improve button.
    /// </summary>
    public void OnImprove()
    {
        Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent(CustomAnalytics.EventCategory_Menu, "Low Lives - Free Play");

        UserInterface.GetInstance().CloseModalDialog();
	}

    #endregion
}
