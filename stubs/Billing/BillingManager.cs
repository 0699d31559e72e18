// Stand-in for the app store's billing plug-in (no store is reachable here): it never takes a payment. The
// store's product list is never reached, and a purchase closes unpaid; only a test's own call to
// CompletePaymentForTest raises OnPaymentComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Billing
{
	public class BillingManager
	{
		static BillingManager _Instance;

		public static BillingManager Instance { get { return _Instance ?? (_Instance = new BillingManager()); } }

		/// <summary>Raised with whether the store answered and the products it knows.</summary>
		public event Action<bool, List<ProductInfo>> OnInventory;
		/// <summary>Raised with the product id of a completed payment.</summary>
		public event Action<string> OnPaymentComplete;
		/// <summary>Raised with the product id when the payment window of a purchase closes, paid or not.</summary>
		public event Action<string> OnPaymentClosed;

		public bool Initialized { get; private set; }

		public void Init(bool testMode)
		{
			Initialized = true;
			Debug.Log("Billing: the store is not reachable; purchases stay unpaid.");
		}

		/// <summary>Asks the store about the products: it is not reachable, so OnInventory(false, an empty list) at once.</summary>
		public void UpdateInfo(string[] productIds)
		{
			if (OnInventory != null) OnInventory(false, new List<ProductInfo>());
		}

		/// <summary>Opens the payment for the product; nothing is paid and OnPaymentClosed is raised at once.</summary>
		public void Purchase(string productId)
		{
			Debug.Log("Billing: the purchase of " + productId + " closed unpaid.");
			if (OnPaymentClosed != null) OnPaymentClosed(productId);
		}

		/// <summary>For tests only: completes a payment for the product, as the store would.</summary>
		public void CompletePaymentForTest(string productId)
		{
			if (OnPaymentComplete != null) OnPaymentComplete(productId);
		}
	}

	/// <summary>A product as the store describes it.</summary>
	public class ProductInfo
	{
		public string productId;
		public string price;
		public string currencyCode;
		public string formattedPrice;
	}
}
