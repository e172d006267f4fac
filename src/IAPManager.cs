using System.Collections.Generic;

// In-app purchases: the products, their quantities and default prices, and the events through which a
// store implementation (IAPManagerXiaomi) reports purchases and restores.
public abstract class IAPManager
{
	// Values 1-3 are the lives packs (EconomyTestLabel.BuyLives casts its lives count to a product)
	public enum ProductIds
	{
		None = 0,
		LivesPack1 = 1,
		LivesPack2 = 2,
		LivesPack3 = 3,
		WildcardsPack1 = 4,
		WildcardsPack2 = 5,
		WildcardsPack3 = 6,
		RemoveAds = 7,
		Unlock = 8,
	}

	//====================
	// Events
	//====================

	public delegate void PurchaseSuccessEventHandler(ProductIds productId);
	public event PurchaseSuccessEventHandler PurchaseSuccessEvent;
	protected void FirePurchaseSuccessEvent(ProductIds productId)
	{
		if (PurchaseSuccessEvent != null)
			PurchaseSuccessEvent(productId);
	}

	public delegate void PurchaseFailedEventHandler();
	public event PurchaseFailedEventHandler PurchaseFailedEvent;
	protected void FirePurchaseFailedEvent()
	{
		if (PurchaseFailedEvent != null)
			PurchaseFailedEvent();
	}

	public delegate void RestorePurchaseFinishedEventHandler(bool success);
	public event RestorePurchaseFinishedEventHandler RestorePurchaseFinishedEvent;
	protected void FireRestorePurchaseFinishedEvent(bool success)
	{
		if (RestorePurchaseFinishedEvent != null)
			RestorePurchaseFinishedEvent(success);
	}

	public delegate void ProductListReceivedEventHandler();
	public event ProductListReceivedEventHandler ProductListReceivedEvent;
	protected void FireProductListReceivedEvent()
	{
		if (ProductListReceivedEvent != null)
			ProductListReceivedEvent();
	}

	//====================
	// Products
	//====================

	private static readonly Dictionary<ProductIds, int> quantities = new Dictionary<ProductIds, int>
	{
		{ ProductIds.LivesPack1, 50 },
		{ ProductIds.LivesPack2, 150 },
		{ ProductIds.LivesPack3, 500 },
		{ ProductIds.WildcardsPack1, 5 },
		{ ProductIds.WildcardsPack2, 15 },
		{ ProductIds.WildcardsPack3, 50 },
		{ ProductIds.RemoveAds, 1 },
		{ ProductIds.Unlock, 1 },
	};

	private static readonly Dictionary<ProductIds, string> pricesEnglish = new Dictionary<ProductIds, string>
	{
		{ ProductIds.LivesPack1, "$0.99" },
		{ ProductIds.LivesPack2, "$1.99" },
		{ ProductIds.LivesPack3, "$4.99" },
		{ ProductIds.WildcardsPack1, "$0.99" },
		{ ProductIds.WildcardsPack2, "$1.99" },
		{ ProductIds.WildcardsPack3, "$4.99" },
		{ ProductIds.RemoveAds, "$1.99" },
		{ ProductIds.Unlock, "$2.99" },
	};

	private static readonly Dictionary<ProductIds, string> pricesChinese = new Dictionary<ProductIds, string>
	{
		{ ProductIds.LivesPack1, "¥6" },
		{ ProductIds.LivesPack2, "¥12" },
		{ ProductIds.LivesPack3, "¥30" },
		{ ProductIds.WildcardsPack1, "¥6" },
		{ ProductIds.WildcardsPack2, "¥12" },
		{ ProductIds.WildcardsPack3, "¥30" },
		{ ProductIds.RemoveAds, "¥12" },
		{ ProductIds.Unlock, "¥18" },
	};

	// Lives or wildcards in a pack; 1 for the one-time products, 0 for None
	public int GetQuantityForProductId(ProductIds productId)
	{
		int quantity;
		return quantities.TryGetValue(productId, out quantity) ? quantity : 0;
	}

	// Unlocking the arenas is the full game: it turns the ads off too
	public static bool DoesPurchaseRemoveAds(ProductIds productId)
	{
		return productId == ProductIds.RemoveAds || productId == ProductIds.Unlock;
	}

	// Price shown before (or without) the store's own list; English prices for any other language
	public static string GetDefaultFormattedPrice(ProductIds productId, Languages language)
	{
		Dictionary<ProductIds, string> prices = language == Languages.chinese ? pricesChinese : pricesEnglish;
		string price;
		return prices.TryGetValue(productId, out price) ? price : string.Empty;
	}

	//====================
	// Store
	//====================

	// Starts the store's payment; the result comes through PurchaseSuccessEvent or PurchaseFailedEvent
	public abstract void Purchase(ProductIds productId);

	// Whether the store is ready and sells the product
	public abstract bool CanPurchase(ProductIds productId);

	// Reports the one-time products the player owns through PurchaseSuccessEvent, then RestorePurchaseFinishedEvent
	public abstract void RestorePurchases();
}
