/*
 * Shows the wildcard shop dialog with three packs. OnEnable fills each pack's button, quantity and
 * price from Economy and subscribes to the wildcard-changed and purchase-finished events, which
 * OnDisable removes; unlike the lives dialog, disabling does not resync the interface displays. A
 * buy button hands its product to the interface's purchase flow, and a successful purchase closes
 * the dialog.
 */
using UnityEngine;
using UnityEngine.UI;


public class BubbleWildcards : GenericDialog
{
	public Button buttonBuy1;
	public Button buttonBuy2;
	public Button buttonBuy3;
	
	public Text textQuantityBuy1;
	public Text textQuantityBuy2;
	public Text textQuantityBuy3;
	
	public Text textPriceBuy1;
	public Text textPriceBuy2;
	public Text textPriceBuy3;

	protected void OnEnable()
	{
		// In the uninitialized or unknown app states nothing is set up; OnDisable uses the same
		// test, so subscriptions are added and removed under matching conditions.
		if (Globals.appState == AppState.uninitialized || Globals.appState == AppState.unknown)
		{
			return;
		}

		UpdateBuy();
		
		Economy.WildcardsChangedEvent += OnWildcardsChanged;
		Economy.PurchaseFinishedEvent += OnPurchaseFinished;
		
		CustomAnalytics.LogUIEvent("Menu", "Wildcards");

		FireDialogEnabledEvent();
	}

	protected void OnDisable()
	{
		if (Globals.appState == AppState.uninitialized || Globals.appState == AppState.unknown)
		{
			return;
		}

		Economy.WildcardsChangedEvent -= OnWildcardsChanged;
		Economy.PurchaseFinishedEvent -= OnPurchaseFinished;
	}

	#region events
	/// <summary>
	/// The delta is ignored; all pack controls are rebuilt from Economy.
	/// </summary>
	private void OnWildcardsChanged(int deltaWildcards)
	{
		UpdateBuy();
	}

	/// <summary>
	/// A failed purchase leaves the dialog open.
	/// </summary>
	private void OnPurchaseFinished(bool succes)
	{
		if (succes)
		{
			UserInterface.GetInstance().CloseModalDialog(true);
		}
	}
	#endregion

	/// <summary>
	/// Each pack's button is interactable only when Economy allows purchasing that product.
	/// </summary>
	private void UpdateBuy()
	{
		buttonBuy1.interactable = Economy.CanPurchase(IAPManager.ProductIds.WildcardsPack1);
		buttonBuy2.interactable = Economy.CanPurchase(IAPManager.ProductIds.WildcardsPack2);
		buttonBuy3.interactable = Economy.CanPurchase(IAPManager.ProductIds.WildcardsPack3);
		
		textQuantityBuy1.text = Economy.GetQuantityForProduct(IAPManager.ProductIds.WildcardsPack1).ToString();
		textQuantityBuy2.text = Economy.GetQuantityForProduct(IAPManager.ProductIds.WildcardsPack2).ToString();
		textQuantityBuy3.text = Economy.GetQuantityForProduct(IAPManager.ProductIds.WildcardsPack3).ToString();
		
		textPriceBuy1.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIds.WildcardsPack1);
		textPriceBuy2.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIds.WildcardsPack2);
		textPriceBuy3.text = Economy.GetFormattedPriceForProduct(IAPManager.ProductIds.WildcardsPack3);
	}
	
	public void OnButtonBuy1()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent("Menu", "Wildcards - Buy 1");

		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIds.WildcardsPack1);
	}
	
	public void OnButtonBuy2()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent("Menu", "Wildcards - Buy 2");

		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIds.WildcardsPack2);
	}
	
	public void OnButtonBuy3()
	{
		Audio.PlaySoundButton();
		CustomAnalytics.LogUIEvent("Menu", "Wildcards - Buy 3");

		UserInterface.GetInstance().DoPurchase(IAPManager.ProductIds.WildcardsPack3);
	}
}
