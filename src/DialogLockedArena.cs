/*
 * Tells the player how many points unlock arenaNumber and offers the unlock purchase with its
 * price and bonus lives. Each enable refreshes these labels. A successful purchase closes the
 * dialog and refreshes again.
 */
using UnityEngine;
using UnityEngine.UI;


public class DialogLockedArena : GenericDialog
{
    public int      arenaNumber;
    public Text     textPointsNeeded;
    public Button   buttonUnlockArenas;
    public Text     textPriceUnlockArenas;
    public Text     textBonusLivesUnlockArenas;


    #region Enable / Disable

    void OnEnable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown) return;

        UpdateControls();
        Economy.PurchaseFinishedEvent += OnPurchaseFinished;

        CustomAnalytics.LogUIEvent(CustomAnalytics.EventCategory_Menu, "Locked Arena");
        FireDialogEnabledEvent();
    }

    void OnDisable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown) return;
        
        Economy.PurchaseFinishedEvent -= OnPurchaseFinished;
    }

    #endregion


    #region Events

    /// <summary>
    /// Failed purchases leave the dialog open and unchanged.
    /// </summary>
    void OnPurchaseFinished(bool succes)
    {
        if (succes)
        {
            UserInterface.GetInstance().CloseModalDialog();
            UpdateControls();
        }
    }

    #endregion


    #region Methods

    void UpdateControls()
    {
        // The points are looked up for the arenaNumber set on this component, so it must be
        // assigned before the dialog is enabled.
        textPointsNeeded.text = EconomySettings.GetUnlockPointsForArena(arenaNumber).ToString();

        // The button is disabled whenever Economy reports that the unlock product cannot be
        // bought.
        buttonUnlockArenas.interactable = Economy.CanPurchase(IAPManager.ProductIds.Unlock);
        textPriceUnlockArenas.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIds.Unlock);
        textBonusLivesUnlockArenas.text = EconomySettings.livesBonusForUnlockPurchase.ToString();
    }

    #endregion


    #region Events

    public void OnButtonUnlock()
    {
        Audio.PlaySoundButton();
        CustomAnalytics.LogUIEvent(CustomAnalytics.EventCategory_Menu, "Locked Arena - Unlock");

        UserInterface.GetInstance().DoPurchase(IAPManager.ProductIds.Unlock);
    }

    #endregion
}
