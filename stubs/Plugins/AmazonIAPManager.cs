// Stand-in for the Amazon billing plug-in's AmazonIAPManager: the billing events (no purchase succeeds unless a test raises it).
using System;
using System.Collections.Generic;

public static class AmazonIAPManager
{
	public static event Action itemDataRequestFailedEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static event Action purchaseUpdatesRequestFailedEvent;
	public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
	public static event Action<bool> onSdkAvailableEvent;
	public static event Action<string> onGetUserIdResponseEvent;

	// Test hook: the store reports a successful purchase. Nothing in the game or host calls it.
	public static void RaisePurchaseSuccessful(AmazonReceipt receipt)
	{
		if (purchaseSuccessfulEvent != null)
		{
			purchaseSuccessfulEvent(receipt);
		}
	}

	internal static void OnSdkAvailable(bool isTestMode)
	{
		if (onSdkAvailableEvent != null)
		{
			onSdkAvailableEvent(isTestMode);
		}
	}

	internal static void OnItemDataRequestFinished(List<string> unavailableSkus, List<AmazonItem> availableItems)
	{
		if (itemDataRequestFinishedEvent != null)
		{
			itemDataRequestFinishedEvent(unavailableSkus, availableItems);
		}
	}

	internal static void OnPurchaseFailed(string reason)
	{
		if (purchaseFailedEvent != null)
		{
			purchaseFailedEvent(reason);
		}
	}

	internal static void OnPurchaseUpdatesRequestSuccessful(List<string> revokedSkus, List<AmazonReceipt> receipts)
	{
		if (purchaseUpdatesRequestSuccessfulEvent != null)
		{
			purchaseUpdatesRequestSuccessfulEvent(revokedSkus, receipts);
		}
	}
}
