/*
 * Requests the sellable list once at construction and gates every purchase on it, while the store
 * callbacks turn product name strings back into ProductIds and report through the base class
 * events. When the store is unavailable at construction nothing is requested, so
 * productListReceived stays false and CanPurchase answers false.
 */
using System;
using System.Collections.Generic;
using PhoneServices;

// In-app purchases through the Xiaomi app store. Store product ids are the ProductIds names.
public class IAPManagerXiaomi : IAPManager
{
	private bool productListReceived;
	private List<ProductIds> sellableProducts = new List<ProductIds>();

	public IAPManagerXiaomi()
	{
		if (!Store.isAvailable)
			return;

		List<string> productIds = new List<string>();
		foreach (ProductIds productId in Enum.GetValues(typeof(ProductIds)))
		{
			if (productId != ProductIds.None)
				productIds.Add(productId.ToString());
		}
		Store.RequestProducts(productIds, OnProductListReceived);
	}

	public override void Purchase(ProductIds productId)
	{
		// A product that cannot be bought fails at once, before any store call, so listeners still
		// get a result.
		if (!CanPurchase(productId))
		{
			FirePurchaseFailedEvent();
			return;
		}
		Store.Purchase(productId.ToString(), OnPurchaseFinished);
	}

	public override bool CanPurchase(ProductIds productId)
	{
		return Store.isAvailable && productListReceived && sellableProducts.Contains(productId);
	}

	public override void RestorePurchases()
	{
		if (!Store.isAvailable)
		{
			FireRestorePurchaseFinishedEvent(false);
			return;
		}
		// Only RemoveAds and Unlock are asked about; the packs are never restored.
		Store.RestorePurchases(new string[] { ProductIds.RemoveAds.ToString(), ProductIds.Unlock.ToString() }, OnRestoreFinished);
	}

	//====================
	// Store answers
	//====================

	private void OnProductListReceived(List<string> sellable)
	{
		sellableProducts.Clear();
		foreach (string name in sellable)
		{
			ProductIds productId;
			// Names that match no ProductIds value are dropped.
			if (Enum.TryParse(name, out productId) && productId != ProductIds.None)
				sellableProducts.Add(productId);
		}
		productListReceived = true;
		FireProductListReceivedEvent();
	}

	private void OnPurchaseFinished(string name, bool paid)
	{
		ProductIds productId;
		// An unpaid result and an unknown name both report failure.
		if (paid && Enum.TryParse(name, out productId))
			FirePurchaseSuccessEvent(productId);
		else
			FirePurchaseFailedEvent();
	}

	private void OnRestoreFinished(bool success, List<string> owned)
	{
		foreach (string name in owned)
		{
			ProductIds productId;
			// Each owned product fires PurchaseSuccessEvent before the finish event.
			if (Enum.TryParse(name, out productId))
				FirePurchaseSuccessEvent(productId);
		}
		FireRestorePurchaseFinishedEvent(success);
	}
}
