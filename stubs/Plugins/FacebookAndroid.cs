// Stand-in for the Facebook plug-in's FacebookAndroid: records calls; a login succeeds on a later frame.
using UnityEngine;

public static class FacebookAndroid
{
	public static void init(string appId)
	{
		Device.Record("FacebookAndroid", "init", new object[] { appId });
	}

	public static void loginWithRequestedPermissions(string[] permissions)
	{
		Device.Record("FacebookAndroid", "loginWithRequestedPermissions", new object[] { permissions });
		Engine.After(0f, () =>
		{
			FacebookBinding.Grant(permissions);
			FacebookManager.OnLoginSucceeded();
		});
	}
}
