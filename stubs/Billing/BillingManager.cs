// Stand-in for the app store's billing plug-in (no store is reachable here): it never takes a payment. A
// purchase closes unpaid; only a test's own call to CompletePaymentForTest raises OnPaymentComplete.
using System;
using UnityEngine;

namespace Billing
{
	public class BillingManager
	{
		static BillingManager _Instance;

		public static BillingManager Instance { get { return _Instance ?? (_Instance = new BillingManager()); } }

		/// <summary>Raised with the product id of a completed payment.</summary>
		public event Action<string> OnPaymentComplete;

		public bool Initialized { get; private set; }

		public void Init(bool testMode)
		{
			Initialized = true;
			Debug.Log("Billing: the store is not reachable; purchases stay unpaid.");
		}

		/// <summary>For tests only: completes a payment for the product, as the store would.</summary>
		public void CompletePaymentForTest(string productId)
		{
			if (OnPaymentComplete != null) OnPaymentComplete(productId);
		}
	}
}
