// Stand-in for UnityEngine.Application (engine): settings of the player and additive level loading through Engine's scenes.
namespace UnityEngine
{
	public sealed class Application
	{
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string dataPath { get; set; }
		public static RuntimePlatform platform { get; set; }
		public static SystemLanguage systemLanguage { get; set; }
		public static NetworkReachability internetReachability { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; }

		static Application()
		{
			Defaults();
		}

		internal static void Defaults()
		{
			dataPath = "/data/app/game.apk";
			platform = RuntimePlatform.Android;
			systemLanguage = SystemLanguage.English;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			backgroundLoadingPriority = ThreadPriority.Normal;
		}

		// Builds the registered scene in the next frame; an unknown name fails as the engine does.
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			Engine.LoadedScenes.Add(levelName);
			return Engine.QueueScene(levelName);
		}

		public static void OpenURL(string url)
		{
			Engine.OpenedUrls.Add(url);
		}

		public static void Quit()
		{
			Engine.QuitRequested = true;
		}
	}
}
