// Stand-in for the Google Play billing plug-in's IABAndroid: records calls; purchases are cancelled (unless a test raised a success meanwhile), restores find nothing.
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
		int successesBefore = IABAndroidManager.raisedSuccesses;
		Engine.After(0f, () =>
		{
			if (IABAndroidManager.raisedSuccesses == successesBefore)
			{
				IABAndroidManager.OnPurchaseCancelled(productId, string.Empty);
			}
		});
	}

	public static void restoreTransactions()
	{
		Device.Record("IABAndroid", "restoreTransactions", new object[0]);
		Engine.After(0f, IABAndroidManager.OnTransactionsRestored);
	}
}
