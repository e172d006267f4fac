/*
 * Shown when the player has no lives. It offers three life packs and two ways out of the level.
 * Buttons, quantities and prices are filled once per enable. When a lives change leaves more than
 * zero lives, for example after a purchase, the dialog calls FinishRespawn and fades itself out.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class DialogNoLives : GenericDialog
{
	public Button       buttonBuy1;
	public Button       buttonBuy2;
	public Button       buttonBuy3;

    public Text         textQuantityBuy1;
    public Text         textQuantityBuy2;
    public Text         textQuantityBuy3;

    public Text         textPriceBuy1;
    public Text         textPriceBuy2;
    public Text         textPriceBuy3;


    #region Enable / Disable

    void OnEnable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown) return;

        // Removed in OnDisable along with the darken overlay.
        Economy.LivesChangedEvent += OnLivesChanged;
        UpdateBuy();
        UserInterface.GetInstance().ShowInGameDarken(call: null, alpha: 0.5f);
		CustomAnalytics.LogUIEvent(CustomAnalytics.EventCategory_Game, "Zero Lives");

		FireDialogEnabledEvent();
    }

    void OnDisable()
    {
        if (Globals.appState == AppState.none || Globals.appState == AppState.unknown) return;

        Economy.LivesChangedEvent -= OnLivesChanged;
        UserInterface.GetInstance().HideInGameDarken();
    }

    #endregion


    #region Events

    /// <summary>
    /// Reacts to any change in lives, but acts only if the total is above zero; a change that
    /// leaves zero lives keeps the dialog open.
    /// </summary>
    void OnLivesChanged(int deltaLives)
    {
        if (Economy.lives > 0)
        {
            // Close zero lives dialog.
            UserInterface.GetInstance().FinishRespawn();
            FadeOut(withSound: true, duration: 0.05f);
        }
    }

    #endregion

	
	#region Methods

	/// <summary>
	/// Each pack button is enabled only if Economy says the product can be bought. Quantities and
	/// prices are read from Economy and are not refreshed while the dialog stays open.
	/// </summary>
	void UpdateBuy()
	{
		buttonBuy1.interactable = Economy.CanPurchase(IAPManager.ProductIds.LivesPack1);
		buttonBuy2.interactable = Economy.CanPurchase(IAPManager.ProductIds.LivesPack2);
		buttonBuy3.interactable = Economy.CanPurchase(IAPManager.ProductIds.LivesPack3);

		textQuantityBuy1.text = Economy.GetQuantityForProduct(IAPManager.ProductIds.LivesPack1).ToString();
		textQuantityBuy2.text = Economy.GetQuantityForProduct(IAPManager.ProductIds.LivesPack2).ToString();
		textQuantityBuy3.text = Economy.GetQuantityForProduct(IAPManager.ProductIds.LivesPack3).ToString();

		textPriceBuy1.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIds.LivesPack1);
		textPriceBuy2.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIds.LivesPack2);
		textPriceBuy3.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIds.LivesPack3);
	}

	#endregion


	#region Events

	public void OnBuy1()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent(CustomAnalytics.EventCategory_Game, "Zero Lives - Buy 1");

		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIds.LivesPack1);
	}

	public void OnBuy2()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent(CustomAnalytics.EventCategory_Game, "Zero Lives - Buy 2");

		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIds.LivesPack2);
	}

	public void OnBuy3()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent(CustomAnalytics.EventCategory_Game, "Zero Lives - Buy 3");

		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIds.LivesPack3);
	}

	public void OnReward()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent(CustomAnalytics.EventCategory_Game, "Zero Lives - Rewards");

        // Leaves the level at once and opens the notifications dialog after it; this dialog fades
        // out in 0.05 s.
        UserInterface.GetInstance().ExitLevel(delay: 0f, openAfter: UserInterface.GetInstance().dialogNotifications);
		FadeOut(withSound: true, duration: 0.05f);
	}

	public void OnImprove()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent(CustomAnalytics.EventCategory_Game, "Zero Lives - Free Play");

        // Same exit without a follow-up dialog.
        UserInterface.GetInstance().ExitLevel(delay: 0f);
		FadeOut(withSound: true, duration: 0.05f);
	}

	#endregion

}
