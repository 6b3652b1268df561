// Stand-in for the Facebook plug-in's FacebookBinding: the session's granted permissions.
using System.Collections;
using UnityEngine;

public static class FacebookBinding
{
	static readonly ArrayList granted = new ArrayList();

	public static ArrayList getSessionPermissions()
	{
		return new ArrayList(granted);
	}

	/// <summary>
	/// The permissions are granted at once, with no prompt, where the real Facebook login asks the
	/// user first.
	/// </summary>
	public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
	{
		Device.Record("FacebookBinding", "reauthorizeWithPublishPermissions", new object[] { permissions, defaultAudience });
		Grant(permissions);
	}

	internal static void Grant(string[] permissions)
	{
		foreach (string permission in permissions)
		{
			if (!granted.Contains(permission))
			{
				granted.Add(permission);
			}
		}
	}

	internal static void ResetState()
	{
		granted.Clear();
	}
}
