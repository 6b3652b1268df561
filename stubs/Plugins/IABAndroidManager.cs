// Stand-in for the Google Play billing plug-in's IABAndroidManager: the billing events (no purchase succeeds unless a test raises it).
using System;
using System.Collections;

public static class IABAndroidManager
{
	public static event Action<bool> billingSupportedEvent;
	public static event Action<string, string> purchaseSucceededEvent;
	public static event Action<Hashtable> purchaseSignatureVerifiedEvent;
	public static event Action<Hashtable> purchaseSignatureVerificationFailedEvent;
	public static event Action<string, string> purchaseCancelledEvent;
	public static event Action<string, string> confirmationFailedEvent;
	public static event Action<string, string> purchaseRefundedEvent;
	public static event Action<string, string> purchaseFailedEvent;
	public static event Action transactionsRestoredEvent;
	public static event Action<string> transactionRestoreFailedEvent;

	// How many successes a test has raised (a purchase that succeeded is not also cancelled).
	internal static int raisedSuccesses;

	// Test hook: the store reports a successful purchase. Nothing in the game or host calls it.
	public static void RaisePurchaseSucceeded(string productId)
	{
		raisedSuccesses++;
		if (purchaseSucceededEvent != null)
		{
			purchaseSucceededEvent(productId, string.Empty);
		}
	}

	internal static void OnBillingSupported(bool isSupported)
	{
		if (billingSupportedEvent != null)
		{
			billingSupportedEvent(isSupported);
		}
	}

	internal static void OnPurchaseCancelled(string productId, string developerPayload)
	{
		if (purchaseCancelledEvent != null)
		{
			purchaseCancelledEvent(productId, developerPayload);
		}
	}

	internal static void OnTransactionsRestored()
	{
		if (transactionsRestoredEvent != null)
		{
			transactionsRestoredEvent();
		}
	}
}
