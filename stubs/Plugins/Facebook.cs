// Stand-in for the Facebook plug-in's Facebook (Graph posting): records posts and answers through the callback on a later frame.
using System;
using System.Collections;
using UnityEngine;

public class Facebook
{
	static readonly Facebook only = new Facebook();

	public static Facebook instance
	{
		get { return only; }
	}

	Facebook()
	{
	}

	public void postMessage(string message, Action<string, object> completionHandler)
	{
		Device.Record("Facebook", "postMessage", new object[] { message });
		int post = Device.Calls.Count;
		Engine.After(0f, () =>
		{
			if (completionHandler == null)
			{
				return;
			}
			if (FacebookBinding.getSessionPermissions().Contains("publish_stream"))
			{
				completionHandler(null, new Hashtable { { "id", "post_" + post } });
			}
			else
			{
				completionHandler("the session has no publish permission", null);
			}
		});
	}
}
