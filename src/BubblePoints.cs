/*
 * Shows the points dialog, which offers a single unlock purchase. Once the app is initialized,
 * enabling it fills the button state, the price, and the bonus lives and wildcards that purchase
 * grants, then logs the view and fires the dialog-enabled event. The button hands the unlock
 * product to the interface's purchase flow.
 */
using UnityEngine;
using UnityEngine.UI;


public class BubblePoints : GenericDialog
{
	public Button buttonUnlockArenas;
	public Text textPriceUnlockArenas;
	public Text textBonusLivesUnlockArenas;
	public Text textBonusWildcardsUnlockArenas;

	protected void OnEnable()
	{
		if (Globals.appState == AppState.uninitialized || Globals.appState == AppState.unknown)
		{
			return;
		}

		UpdateControls();

		CustomAnalytics.LogUIEvent("Menu", "Points");
		FireDialogEnabledEvent();
	}

	private void UpdateControls()
	{
		buttonUnlockArenas.interactable = Economy.CanPurchase(IAPManager.ProductIds.Unlock);
		textPriceUnlockArenas.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIds.Unlock);
		textBonusLivesUnlockArenas.text = EconomySettings.livesBonusForUnlockPurchase.ToString();
		textBonusWildcardsUnlockArenas.text = EconomySettings.wildcardsBonusForUnlockPurchase.ToString();
	}

	public void OnButtonUnlock()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent("Menu", "Points - Unlock");

		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIds.Unlock);
	}
}
