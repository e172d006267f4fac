// Stand-in of the phone's app store (the store that IAPManagerXiaomi sells through) for running the game without a phone: a plain store that never takes a payment.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PhoneServices
{
	/// <summary>
	/// The app store as the game sees it: it lists the products it is asked about, and answers
	/// every purchase UNPAID (the callback reports failure) and every restore with nothing owned.
	/// It never grants anything by itself and has no setting, key or date that changes that.
	/// Only test code may replace its answers, through <see cref="paidAnswer"/> and
	/// <see cref="ownedAnswer"/>; nothing in the game, the stand-ins or the player sets them.
	/// Answers come back at once, inside the call.
	/// </summary>
	public static class Store
	{
		/// <summary>TEST HOOK. Given a product id, true when the store is to report that purchase as paid. Null: unpaid.</summary>
		public static Func<string, bool> paidAnswer;

		/// <summary>TEST HOOK. Given a product id, true when a restore is to find it owned. Null: nothing owned.</summary>
		public static Func<string, bool> ownedAnswer;

		/// <summary>Whether the store can be reached; the stand-in store always can.</summary>
		public static bool isAvailable
		{
			get { return true; }
		}

		/// <summary>Asks which of the products the store sells; the stand-in sells every one asked about.</summary>
		public static void RequestProducts(IEnumerable<string> productIds, Action<List<string>> onReceived)
		{
			List<string> sellable = new List<string>(productIds);
			Debug.Log("Store: product list " + string.Join(", ", sellable));
			onReceived(sellable);
		}

		/// <summary>Starts the payment of one product; onFinished(productId, paid).</summary>
		public static void Purchase(string productId, Action<string, bool> onFinished)
		{
			bool paid = paidAnswer != null && paidAnswer(productId);
			Debug.Log("Store: purchase " + productId + (paid ? " paid" : " not paid"));
			onFinished(productId, paid);
		}

		/// <summary>Looks up which of the given one-time products the player owns; onFinished(success, owned).</summary>
		public static void RestorePurchases(IEnumerable<string> productIds, Action<bool, List<string>> onFinished)
		{
			List<string> owned = new List<string>();
			if (ownedAnswer != null)
			{
				foreach (string productId in productIds)
				{
					if (ownedAnswer(productId))
						owned.Add(productId);
				}
			}
			Debug.Log("Store: restore found " + owned.Count + " product(s)");
			onFinished(true, owned);
		}
	}
}
