// Stand-in for the Twitter plug-in's TwitterAndroidManager: the login and request events.
using System;

public static class TwitterAndroidManager
{
	public static event Action<string> loginDidSucceedEvent;
	public static event Action<string> loginDidFailEvent;
	public static event Action<object> requestSucceededEvent;
	public static event Action<string> requestFailedEvent;

	internal static void OnLoginDidSucceed(string username)
	{
		if (loginDidSucceedEvent != null)
		{
			loginDidSucceedEvent(username);
		}
	}

	internal static void OnRequestSucceeded(object result)
	{
		if (requestSucceededEvent != null)
		{
			requestSucceededEvent(result);
		}
	}

	internal static void OnRequestFailed(string error)
	{
		if (requestFailedEvent != null)
		{
			requestFailedEvent(error);
		}
	}
}
