// Stand-in for the Twitter plug-in's TwitterBinding: whether a user is signed in.
public static class TwitterBinding
{
	internal static bool loggedIn;

	public static bool isLoggedIn()
	{
		return loggedIn;
	}

	internal static void ResetState()
	{
		loggedIn = false;
	}
}
