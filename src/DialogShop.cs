/*
 * Shop dialog that shows the price, pack quantity and availability of each purchasable product and
 * starts a purchase when a button is pressed. While enabled it listens to Economy's lives,
 * wildcards and purchase-finished events. Each of those events funnels into UpdateControls, which
 * re-reads every control from Economy and EconomySettings rather than applying deltas. Button
 * handlers play the button sound, log an analytics event and pass the product id to
 * UserInterface.DoPurchase; the dialog keeps no purchase state of its own, so it refreshes after a
 * purchase only through those events. In the boot or unknown app state, enabling and disabling do
 * nothing.
 */
using UnityEngine.UI;

public class DialogShop : GenericDialog
{
    public Button buttonUnlockArenas;
    public Text  textPriceUnlockArenas;
    public Text  textBonusLivesUnlockArenas;

    public Button buttonRemoveAds;
    public Text   textPriceRemoveAds;
    public Text   textBonusLivesRemoveAds;
    
    public Button buttonBuyLives1;
    public Button buttonBuyLives2;
    public Button buttonBuyLives3;
    public Text   textQuantityBuyLives1;
    public Text   textQuantityBuyLives2;
    public Text   textQuantityBuyLives3;
    public Text   textPriceBuyLives1;
    public Text   textPriceBuyLives2;
    public Text   textPriceBuyLives3;

    public Button buttonBuyWildcards1;
    public Button buttonBuyWildcards2;
    public Button buttonBuyWildcards3;
    public Text   textQuantityBuyWildcards1;
    public Text   textQuantityBuyWildcards2;
    public Text   textQuantityBuyWildcards3;
    public Text   textPriceBuyWildcards1;
    public Text   textPriceBuyWildcards2;
    public Text   textPriceBuyWildcards3;

    private IAPManager.ProductIds purchaseProductType;

    private void OnEnable()
    {
        // Returning here skips the first refresh, the event subscriptions and the enabled event,
        // so the dialog stays passive while the app is still booting.
        if (Globals.appState == AppState.unknown || Globals.appState == AppState.bootScene) return;

        // Refresh before subscribing so the controls are correct on the first frame, not only
        // after the next economy change.
        UpdateControls();

        Economy.LivesChangedEvent += OnLivesChanged;
        Economy.WildcardsChangedEvent += OnWildcardsChanged;
        Economy.PurchaseFinishedEvent += OnPurchaseFinished;
        FireDialogEnabledEvent();
        
        CustomAnalytics.LogUIEvent("Menu", "Cart");
    }

    private void OnDisable()
    {
        // Uses the same guard as OnEnable, so subscriptions added there are removed here; removing
        // a handler that was never added is a no-op for C# events.
        if (Globals.appState == AppState.unknown || Globals.appState == AppState.bootScene) return;

        Economy.LivesChangedEvent -= OnLivesChanged;
        Economy.WildcardsChangedEvent -= OnWildcardsChanged;
        Economy.PurchaseFinishedEvent -= OnPurchaseFinished;
    }
    
    /// <summary>
    /// The three handlers ignore their arguments: any change in lives or wildcards, and any
    /// purchase outcome, success or failure, triggers a full refresh.
    /// </summary>
    private void OnLivesChanged(int deltaLives)
    {
        UpdateControls();
    }

    private void OnWildcardsChanged(int deltaWildcards)
    {
        UpdateControls();
    }

    private void OnPurchaseFinished(bool succes)
    {
        UpdateControls();
    }

    /// <summary>
    /// Rebuilds the whole dialog on every call, so it can be run after any change in any order; a
    /// button becomes non-interactable whenever Economy.CanPurchase returns false for its product.
    /// </summary>
    private void UpdateControls()
    {
        //--- Unlock
        buttonUnlockArenas.interactable = Economy.CanPurchase(IAPManager.ProductIds.Unlock);
        textPriceUnlockArenas.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIds.Unlock);
        // Bonus life counts come from static EconomySettings values, not from the product, and are
        // shown as plain integers.
        textBonusLivesUnlockArenas.text = EconomySettings.livesBonusForUnlockPurchase.ToString();
        
        //--- Remove Ads
        buttonRemoveAds.interactable = Economy.CanPurchase(IAPManager.ProductIds.RemoveAds);
        textPriceRemoveAds.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIds.RemoveAds);
        textBonusLivesRemoveAds.text = EconomySettings.livesBonusForRemoveAdPurchase.ToString();
        
        //--- Lives
        buttonBuyLives1.interactable = Economy.CanPurchase(IAPManager.ProductIds.LivesPack1);
        buttonBuyLives2.interactable = Economy.CanPurchase(IAPManager.ProductIds.LivesPack2);
        buttonBuyLives3.interactable = Economy.CanPurchase(IAPManager.ProductIds.LivesPack3);
        // Pack sizes are looked up per product, so these labels follow whatever quantities Economy
        // reports rather than being fixed in the layout.
        textQuantityBuyLives1.text = Economy.GetQuantityForProduct(IAPManager.ProductIds.LivesPack1).ToString();
        textQuantityBuyLives2.text = Economy.GetQuantityForProduct(IAPManager.ProductIds.LivesPack2).ToString();
        textQuantityBuyLives3.text = Economy.GetQuantityForProduct(IAPManager.ProductIds.LivesPack3).ToString();
        textPriceBuyLives1.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIds.LivesPack1);
        textPriceBuyLives2.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIds.LivesPack2);
        textPriceBuyLives3.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIds.LivesPack3);

        //--- Wildcards
        buttonBuyWildcards1.interactable = Economy.CanPurchase(IAPManager.ProductIds.WildcardsPack1);
        buttonBuyWildcards2.interactable = Economy.CanPurchase(IAPManager.ProductIds.WildcardsPack2);
        buttonBuyWildcards3.interactable = Economy.CanPurchase(IAPManager.ProductIds.WildcardsPack3);
        textQuantityBuyWildcards1.text = Economy.GetQuantityForProduct(IAPManager.ProductIds.WildcardsPack1).ToString();
        textQuantityBuyWildcards2.text = Economy.GetQuantityForProduct(IAPManager.ProductIds.WildcardsPack2).ToString();
        textQuantityBuyWildcards3.text = Economy.GetQuantityForProduct(IAPManager.ProductIds.WildcardsPack3).ToString();
        textPriceBuyWildcards1.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIds.WildcardsPack1);
        textPriceBuyWildcards2.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIds.WildcardsPack2);
        textPriceBuyWildcards3.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIds.WildcardsPack3);
    }

    /// <summary>
    /// Every button handler below follows the same three steps: button sound, an analytics label
    /// naming the product, then UserInterface.DoPurchase with the matching product id; only the
    /// label and the id differ between them.
    /// </summary>
    public void OnButtonUnlock()
    {
        Audio.PlaySoundButton();

        CustomAnalytics.LogUIEvent("Menu", "Cart - Unlock All");
        UserInterface.GetInstance().DoPurchase(IAPManager.ProductIds.Unlock);
    }

    public void OnButtonAds()
    {
        Audio.PlaySoundButton();

        CustomAnalytics.LogUIEvent("Menu", "Cart - Remove Ads");
        UserInterface.GetInstance().DoPurchase(IAPManager.ProductIds.RemoveAds);
    }

    public void OnButtonLives1()
    {
        Audio.PlaySoundButton();

        CustomAnalytics.LogUIEvent("Menu", "Cart - Lives 1");
        UserInterface.GetInstance().DoPurchase(IAPManager.ProductIds.LivesPack1);
    }

    public void OnButtonLives2()
    {
        Audio.PlaySoundButton();

        CustomAnalytics.LogUIEvent("Menu", "Cart - Lives 2");
        UserInterface.GetInstance().DoPurchase(IAPManager.ProductIds.LivesPack2);
    }

    public void OnButtonLives3()
    {
        Audio.PlaySoundButton();

        CustomAnalytics.LogUIEvent("Menu", "Cart - Lives 3");
        UserInterface.GetInstance().DoPurchase(IAPManager.ProductIds.LivesPack3);
    }

    public void OnButtonWildcard1()
    {
        Audio.PlaySoundButton();

        CustomAnalytics.LogUIEvent("Menu", "Cart - Wildcards 1");
        UserInterface.GetInstance().DoPurchase(IAPManager.ProductIds.WildcardsPack1);
    }

    public void OnButtonWildcard2()
    {
        Audio.PlaySoundButton();

        CustomAnalytics.LogUIEvent("Menu", "Cart - Wildcards 2");
        UserInterface.GetInstance().DoPurchase(IAPManager.ProductIds.WildcardsPack2);
    }

    public void OnButtonWildcard3()
    {
        Audio.PlaySoundButton();
        
        CustomAnalytics.LogUIEvent("Menu", "Cart - Wildcards 3");
        UserInterface.GetInstance().DoPurchase(IAPManager.ProductIds.WildcardsPack3);
    }
}
