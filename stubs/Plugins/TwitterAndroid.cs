// Stand-in for the Twitter plug-in's TwitterAndroid: records calls; a login and a post succeed on a later frame.
using System.Collections;
using UnityEngine;

public static class TwitterAndroid
{
	public static void init(string consumerKey, string consumerSecret)
	{
		Device.Record("TwitterAndroid", "init", new object[] { consumerKey, consumerSecret });
	}

	public static void showLoginDialog()
	{
		Device.Record("TwitterAndroid", "showLoginDialog", new object[0]);
		Engine.After(0f, () =>
		{
			TwitterBinding.loggedIn = true;
			TwitterAndroidManager.OnLoginDidSucceed(Device.UserName);
		});
	}

	public static void postUpdate(string update)
	{
		Device.Record("TwitterAndroid", "postUpdate", new object[] { update });
		Engine.After(0f, () =>
		{
			if (TwitterBinding.loggedIn)
			{
				TwitterAndroidManager.OnRequestSucceeded(new Hashtable { { "text", update } });
			}
			else
			{
				TwitterAndroidManager.OnRequestFailed("not logged in");
			}
		});
	}
}
