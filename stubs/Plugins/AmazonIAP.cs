// Stand-in for the Amazon billing plug-in's AmazonIAP: records calls; no item is offered, purchases fail, recovery finds nothing.
using System.Collections.Generic;
using UnityEngine;

public static class AmazonIAP
{
	public static void initiateItemDataRequest(string[] items)
	{
		Device.Record("AmazonIAP", "initiateItemDataRequest", new object[] { items });
		Engine.After(0f, () =>
		{
			AmazonIAPManager.OnSdkAvailable(false);
			AmazonIAPManager.OnItemDataRequestFinished(new List<string>(), new List<AmazonItem>());
		});
	}

	public static void initiatePurchaseRequest(string sku)
	{
		Device.Record("AmazonIAP", "initiatePurchaseRequest", new object[] { sku });
		Engine.After(0f, () => AmazonIAPManager.OnPurchaseFailed("Failed"));
	}

	public static void recoverAllPurchases()
	{
		Device.Record("AmazonIAP", "recoverAllPurchases", new object[0]);
		Engine.After(0f, () => AmazonIAPManager.OnPurchaseUpdatesRequestSuccessful(new List<string>(), new List<AmazonReceipt>()));
	}
}
