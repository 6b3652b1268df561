// Stand-in for the Google Play billing plug-in's IABAndroid: records calls; purchases are cancelled, restores find nothing.
using UnityEngine;

public static class IABAndroid
{
	public static void enableLogging(bool shouldEnable)
	{
		Device.Record("IABAndroid", "enableLogging", new object[] { shouldEnable });
	}

	public static void init(string publicKey)
	{
		Device.Record("IABAndroid", "init", new object[] { publicKey });
		Engine.After(0f, () => IABAndroidManager.OnBillingSupported(true));
	}

	public static void purchaseProduct(string productId)
	{
		Device.Record("IABAndroid", "purchaseProduct", new object[] { productId });
		Engine.After(0f, () => IABAndroidManager.OnPurchaseCancelled(productId, string.Empty));
	}

	public static void restoreTransactions()
	{
		Device.Record("IABAndroid", "restoreTransactions", new object[0]);
		Engine.After(0f, IABAndroidManager.OnTransactionsRestored);
	}
}
