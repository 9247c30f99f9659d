// Stand-in for TabTale's framework: the billing service, which sells nothing (every purchase fails, nothing is restored) and knows its items from Resources/Config/InAppPurchasableItem.json.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
	public enum BillerInitState
	{
		Success,
		Critical_Error,
		Success_With_Errors
	}

	public class InAppPurchasableItem : IdConfigData
	{
		public bool consumable;
		public string price = string.Empty;
	}

	public class BillingService
	{
		public event Action<BillerInitState> OnBillerReadyEvent;
		public event Action<InAppPurchasableItem> OnPurchasedEvent;
		public event Action<InAppPurchasableItem> OnPurchaseCancelledEvent;
		public event Action<InAppPurchasableItem> OnPurchaseFailedEvent;
		public event Action<bool> OnTransactionsRestoredEvent;

		DictionaryConfigModel<InAppPurchasableItem> _items = new DictionaryConfigModel<InAppPurchasableItem>();
		HashSet<string> _purchased = new HashSet<string>();

		// The biller's start: it is ready at once.
		public void Init()
		{
			if (OnBillerReadyEvent != null)
				OnBillerReadyEvent(BillerInitState.Success);
		}

		public void PurchaseItem(string id)
		{
			Debug.Log("BillingService: no store here, purchase of " + id + " failed");
			if (OnPurchaseFailedEvent != null)
				OnPurchaseFailedEvent(Item(id));
		}

		public void RestorePurchases()
		{
			Debug.Log("BillingService: nothing to restore");
			if (OnTransactionsRestoredEvent != null)
				OnTransactionsRestoredEvent(true);
		}

		public bool IsPurchased(string id)
		{
			return _purchased.Contains(id);
		}

		public bool IsConsumable(string id)
		{
			InAppPurchasableItem item;
			return _items.TryGetValue(id, out item) && item.consumable;
		}

		public string GetLocalizedPriceString(string id)
		{
			InAppPurchasableItem item;
			return _items.TryGetValue(id, out item) && item.price != null ? item.price : string.Empty;
		}

		// For tests only: the store reports the item bought.
		public void SetPurchasedForTest(string id)
		{
			_purchased.Add(id);
			if (OnPurchasedEvent != null)
				OnPurchasedEvent(Item(id));
		}

		InAppPurchasableItem Item(string id)
		{
			InAppPurchasableItem item;
			return _items.TryGetValue(id, out item) ? item : new InAppPurchasableItem { id = id };
		}
	}
}
