// Stand-in for UnityEngine.Screen (engine): the display's size and orientation, settable by the host or a test.
namespace UnityEngine
{
	public sealed class Screen
	{
		public static int width { get; set; }
		public static int height { get; set; }
		public static ScreenOrientation orientation { get; set; }
		/// <summary>SleepTimeout.NeverSleep is -1, SleepTimeout.SystemSetting (the default) is -2.</summary>
		public static int sleepTimeout { get; set; }

		static Screen()
		{
			ResetState();
		}

		internal static void ResetState()
		{
			width = 1280;
			height = 800;
			orientation = ScreenOrientation.LandscapeLeft;
			sleepTimeout = -2;
		}
	}
}
