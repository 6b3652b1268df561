// Stand-in for the Facebook plug-in's FacebookManager: the session and request events.
using System;

public static class FacebookManager
{
	public static event Action loginSucceededEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action<object> customRequestReceivedEvent;
	public static event Action<string> customRequestFailedEvent;

	internal static void OnLoginSucceeded()
	{
		if (loginSucceededEvent != null)
		{
			loginSucceededEvent();
		}
	}
}
