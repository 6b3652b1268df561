/*
 * Bootstraps an Android game: it counts launches in PlayerPrefs, makes sure resources from the
 * expansion file can be loaded, then plays a fixed splash and video sequence before loading the
 * main menu. The resources are either awaited, nudged by resuming activities, or downloaded. Start
 * runs first and hands off to the delayedStart coroutine, which starts orientationWatcher and
 * waits on handlePlayVideo twice. Video playback goes to a Java class through AndroidJavaClass,
 * and the game is paused by setting Time.timeScale to zero. VideoPlaybackFinished or resumeUnity
 * must set it back before any scaled-time wait in the video coroutines can end. A static instance
 * field, set in Awake, backs the Instance property used by other scripts.
 */
using System.Collections;
using UnityEngine;

public class Bootloader : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; Instance searches the scene only while this is still null.
	/// </summary>
	static Bootloader instance = null;
		
	/// <summary>
	/// PlayerPrefs key under which the launch count persists across runs.
	/// </summary>
	const string LAUNCH_NUMBER = "LAUNCH_NUMBER";
	
	public bool isIpad;
	public bool isHighMemoryDevice = true;
	public bool isHighRes;
	public bool isPremiumBuildForEditor = true;
	public bool cheatsEnabled;
	public bool forceTablet;
	public bool forcePhone;
	public bool isAppleDemoBuild;
	public bool resetDataEnabled;
	/// <summary>
	/// Zero on the first launch and one higher on each later launch; Start rewrites it, so any
	/// Inspector value is overwritten.
	/// </summary>
	public int launchNumber;
	
	public GameObject AchievementSystem;
	
	/// <summary>
	/// Returns the cached object or searches the scene for one, and yields null when no Bootloader
	/// exists, so callers must be ready for null.
	/// </summary>
	public static Bootloader Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (Bootloader)GameObject.FindObjectOfType(typeof(Bootloader));
				if (instance == null)
					return null;
			}

			return instance;
		}
	}
	
	public bool IsAppleDemoBuild
	{		
		get
		{
			return false;
		}
	}
	
	
	public bool IsPremium
	{
		get
		{
			return LORVOZALib.isPremium();	
		}
	}
	
	public bool IsTablet()
	{
		return LORVOZALib.isTablet();
	}
	
	/// <summary>
	/// Counting from zero, the rate button appears from the third launch (launchNumber 2), the free
	/// games button from the sixth (5) and ads from the seventh (6).
	/// </summary>
	public bool ShowRateButton
	{
		get
		{
			return launchNumber >= 2;
		}
	}
	public bool ShowFreeGamesButton
	{
		get
		{
			return launchNumber >= 5;
		}
	}
	public bool ShowAds
	{
		get
		{
			return launchNumber >= 6;
		}
	}

	// Use this for initialization
	void Awake() 
	{
		instance = this;
	}
		
	void Start() 
	{		
		// Both flags are forced true here, whatever the Inspector holds.
		isHighMemoryDevice = true;
		isHighRes = true;
				
		// Low priority makes background asset loads take longer but cause less frame hitching
		// during the splash sequence.
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		
		{			
			// On the first run the key is absent, so the count stays 0. Otherwise the stored value
			// is read and incremented, e.g. 3 becomes 4, and Save writes it out at once.
			if (PlayerPrefs.HasKey(LAUNCH_NUMBER) == false)
			{
				launchNumber = 0;
			}
			else 
			{
				launchNumber = PlayerPrefs.GetInt(LAUNCH_NUMBER);
				++launchNumber;
			}
			PlayerPrefs.SetInt(LAUNCH_NUMBER, launchNumber);
			PlayerPrefs.Save();
		}

		// The rest of startup runs as a coroutine so it can wait for the expansion file and time
		// the splash screens across frames.
		StartCoroutine(delayedStart());
	}

	/// <summary>
	/// Zeroing the time scale halts scaled-time waits until resumeUnity or VideoPlaybackFinished
	/// sets it back to 1.
	/// </summary>
	public void pauseUnity()
	{
		Debug.Log("pauseUnity called");
		Time.timeScale = 0.0f;
	}
	
	public void resumeUnity()
	{
		Debug.Log("resumeUnity called");
		Time.timeScale = 1.0f;
	}

	IEnumerator delayedStart()
	{
		Debug.Log("obb file is in obb directory: " + LORVOZALib.obbFileIsInObbDirectory());
		Debug.Log("obb file is in data directory: " + LORVOZALib.obbFileIsInDataDirectory());
		
		// Outside Google Play builds, the Java downloader is given a URL and expected byte size.
		// The file name combines Full or Free with the bundle version code.
		if(!LORVOZALib.isGooglePlayBuild())
		{
			string isFree = LORVOZALib.isPremium() ? "Full" : "Free";			
			string file = "Amazon"+isFree+".main."+LORVOZALib.getOurBundleVersionCode()+".obb";
			string downloadURL = LORVOZALib.getOurDownloadBaseURL()+file;
			long expectedFileSize = LORVOZALib.getOurExpectedFileSize();

			// CallStatic takes its Java arguments as an object array, in the order the Java method
			// declares them.
			object[] newParams = new object[2];
			newParams[0] = downloadURL;
			newParams[1] = expectedFileSize;
			
			Debug.Log("downloadURL = "+downloadURL);
			Debug.Log("expectedFileSize = "+expectedFileSize);
					
			AndroidJavaClass downloaderActivityClass = new AndroidJavaClass("com.unity3d.plugin.downloader.UnityDownloaderActivity");
			downloaderActivityClass.CallStatic("setToDownloadURL", newParams);
		}

		bool isEverythingReady = false;

		Debug.Log("obb file is in obb directory: " + LORVOZALib.obbFileIsInObbDirectory());
		Debug.Log("obb file is in data directory: " + LORVOZALib.obbFileIsInDataDirectory());
		
		int n=0;
		// Loops only for builds that are not Google Play builds, where the prefab cannot load yet
		// although an expansion file sits in the obb or data directory. Each pass waits 0.1
		// seconds.
		while(LORVOZALib.isGooglePlayBuild() == false && (Resources.Load("Prefabs/PellaRaStudiosPresents") == null && (LORVOZALib.obbFileIsInObbDirectory() == true || LORVOZALib.obbFileIsInDataDirectory() == true)))
		{
			Debug.Log("Can't load anything from resources for now, but we are in an amazon build so we will give it a little longer to figure itself out.");
			Debug.Log("obb file is in obb directory: " + LORVOZALib.obbFileIsInObbDirectory());
			Debug.Log("obb file is in data directory: " + LORVOZALib.obbFileIsInDataDirectory());
			
			// After 21 passes the loop gives up, and the download branch below runs because the
			// prefab still cannot load.
			if(n>20)
			{
				Debug.Log("it appears that the obb file has become corrupted some how, downloading again");
				break;
			}
			
			// For passes 0 to 5 the main activity is asked to resume; from pass 6 on, a separate
			// resume activity is launched instead, with an extra 0.2 second wait.
			if(n>5)
			{
				AndroidJavaClass dummyResumeClass = new AndroidJavaClass("com.dravador.DummyResumeActivity");
				Debug.Log("dummyResumeClass = "+dummyResumeClass);
				dummyResumeClass.CallStatic("launchDummyResumeActivity");
				Debug.Log("dummyResume Class called");
				yield return new WaitForSeconds(0.2f);
			}
			if(n<6)
			{
				Debug.Log("Trying to call onResume on the main activity!");
				AndroidJavaClass mainActivityClass = new AndroidJavaClass("com.dravador.DevilsTriangleIntegration");
				mainActivityClass.CallStatic("callResumeOnMainActivity");
			}
			
			yield return new WaitForSeconds(0.1f);
			n++;
		}
		
		// A loadable prefab shows the expansion file is readable, and its path is handed to the
		// native library. The downloader's path is used when it knows one; otherwise the path is
		// built from external storage, the platform string and the version code.
		if(Resources.Load("Prefabs/PellaRaStudiosPresents") != null)
		{
			string expPath = GooglePlayDownloader.GetExpansionFilePath();
			if (expPath != null)
			{
				string mainObbPath = GooglePlayDownloader.GetMainOBBPath(expPath);
				if(mainObbPath != null)
				{
					Debug.Log("We have the obb file and everything is good to go obb file location: "+GooglePlayDownloader.GetMainOBBPath(expPath));
					LORVOZALib.setObbFileLocation(GooglePlayDownloader.GetMainOBBPath(expPath));
				} else {
					Debug.Log("We have external storage, but GooglePlayDownloader doesn't know where the expansion file is");
					Debug.Log("LORVOZALib.getPlatformString() = "+LORVOZALib.getPlatformString());
					Debug.Log("LORVOZALib.getOurBundleVersionCode() = "+LORVOZALib.getOurBundleVersionCode());
					Debug.Log("LORVOZALib.getExternalStorageDirectory() = "+LORVOZALib.getExternalStorageDirectory());
					// Shape: storage + "/Android/obb/" + platform + "/main." + versionCode + "." +
					// platform + ".obb".
					string obbFileLocation = LORVOZALib.getExternalStorageDirectory()+"/Android/obb/"+LORVOZALib.getPlatformString()+"/main."+LORVOZALib.getOurBundleVersionCode()+"."+LORVOZALib.getPlatformString()+".obb";
					Debug.Log("obbFileLocation = "+obbFileLocation);
					LORVOZALib.setObbFileLocation(obbFileLocation);
				}				
			} else {
				Debug.Log("we don't have external storage so GooglePlay doesn't know where the expansion file is but Unity does...");
				Debug.Log("LORVOZALib.getPlatformString() = "+LORVOZALib.getPlatformString());
				Debug.Log("LORVOZALib.getOurBundleVersionCode() = "+LORVOZALib.getOurBundleVersionCode());
				Debug.Log("LORVOZALib.getExternalStorageDirectory() = "+LORVOZALib.getExternalStorageDirectory());
				string obbFileLocation = LORVOZALib.getExternalStorageDirectory()+"/Android/obb/"+LORVOZALib.getPlatformString()+"/main."+LORVOZALib.getOurBundleVersionCode()+"."+LORVOZALib.getPlatformString()+".obb";
				Debug.Log("obbFileLocation = "+obbFileLocation);
				LORVOZALib.setObbFileLocation(obbFileLocation);
			}
		
		} else {			
			Debug.Log("We can't load anything from the obb, so we need to download it");
			
			LORVOZALib.setSkipNextResumeMessage();
			GooglePlayDownloader.FetchOBB();
			
			// Polls every 0.5 seconds with no upper bound. After 11 failed polls the fetch is
			// restarted and the counter reset, so startup cannot continue until the prefab loads.
			int count = 0;
			Object lorvozaStudiosPresents;
			do
			{
				yield return new WaitForSeconds(0.5f);
				lorvozaStudiosPresents = Resources.Load("Prefabs/PellaRaStudiosPresents");
				Debug.Log("waiting for lorvozaStudiosPresents to load "+lorvozaStudiosPresents);
				count++;
			
				if(count > 10)
				{
					count = 0;
					GooglePlayDownloader.FetchOBB();
				}
			} while(lorvozaStudiosPresents == null);
			
			string expPath = GooglePlayDownloader.GetExpansionFilePath();
			LORVOZALib.setObbFileLocation(GooglePlayDownloader.GetMainOBBPath(expPath));
		}
				
		yield return new WaitForSeconds(0.2f);
		
		// Starts only once the expansion file is resolved, and runs for the lifetime of this
		// object.
		StartCoroutine(orientationWatcher());
		
		// Purchase information is requested only when the build is not premium.
		if(Instance.IsAppleDemoBuild == false && Instance.IsPremium == false)
		{
			LORVOZALib.requestPurchaseInformationAuto();
		}
						
		AchievementSystem.GetComponent<AchievementSystem>().Initialize();

		yield return new WaitForSeconds(0.2f);
		
		// Camera zoom stays off through the three three-second logo splashes and is turned back on
		// after them.
		CameraZoomer.Instance.canZoomCamera = false;
		
		if(IsAppleDemoBuild == true)
		{
			GameObject appleDemoBuildSplashScreen = Instantiate(Resources.Load("Prefabs/AppleDemoBuildSplashScreen")) as GameObject;
			yield return new WaitForSeconds(3f);
			Destroy(appleDemoBuildSplashScreen);
		}
		
		if (Screen.orientation == ScreenOrientation.LandscapeRight)
		{
			Debug.Log("We are in ScreenOrientation.LandscapeRight waiting for device to not bugger first splash screen");
			yield return new WaitForSeconds(3f);
		}
		
		GameObject companyLogo = Instantiate(Resources.Load("Prefabs/PellaRaGamesLogo")) as GameObject;
		yield return new WaitForSeconds(3f);
		Destroy(companyLogo);
		
		companyLogo = Instantiate(Resources.Load("Prefabs/DravaDorLogo")) as GameObject;
		yield return new WaitForSeconds(3f);
		Destroy(companyLogo);
		
		companyLogo = Instantiate(Resources.Load("Prefabs/PellaRaStudiosPresents")) as GameObject;
		yield return new WaitForSeconds(3f);
		Destroy(companyLogo);
		
		CameraZoomer.Instance.canZoomCamera = true;
		
		Debug.Log("Starting to play video: companyLogos_test5");
		// Yielding on StartCoroutine makes this method wait for handlePlayVideo to finish. With
		// the time scale at zero, that means until playback ends and time is resumed.
		yield return StartCoroutine(handlePlayVideo("companyLogos_test5", null, null, null, null));
		Debug.Log("Waiting 0.2 seconds for video to play, Time.timescale = "+Time.timeScale);
		yield return new WaitForSeconds(0.2f);
		Debug.Log("Finished waitin 0.2 seconds for video");
		
		// Parallel subtitle arrays: entry i pairs a start time, a display duration, a translated
		// message and a colour, so all four must have the same length.
		double[] listOfTimes = new double[2] {0.1, 24.0f};
		double[] listOfDisplayTimes = new double[2] {1.5f , 4.0f};
		string[] listOfMessages = new string[2] {LanguageManager.Instance.GetTranslation("Somewhere Over the Atlantic Two Days Ago"), LanguageManager.Instance.GetTranslation("UGH_MAYDAY_MAYDA_CAN_ANYONE_HEAR_ME")};
		Color[] colours = new Color[2] {Color.white, Color.white};

		Debug.Log("finished setting up for INTRO movie, starting to play movie");
		yield return StartCoroutine(handlePlayVideo("Intro_Movie", listOfTimes, listOfDisplayTimes, listOfMessages, colours));
		
		// Particle renderers are switched on after the intro video; FindObjectsOfType returns
		// active objects only.
		ParticleSystem[] particleSystems = FindObjectsOfType(typeof(ParticleSystem)) as ParticleSystem[];
		foreach (ParticleSystem particleSystem in particleSystems)
		{
			particleSystem.renderer.enabled = true;
		}
	
		SceneManager.Instance.OnLoadScene(Scene.MainMenu, false, false, false, Vignette.None, false, false);
		
		yield break;
	}
	
	/// <summary>
	/// Fire-and-forget wrapper; unlike yielding on handlePlayVideo, the caller cannot wait for
	/// playback to end.
	/// </summary>
	public void playVideo(string videoName, double[] subtitleDisplayTimes=null, double[] subtitleDisplayDurations=null, string[] subtitles =null, Color[] colors=null)
	{
		StartCoroutine(handlePlayVideo(videoName, subtitleDisplayTimes, subtitleDisplayDurations, subtitles, colors));
	}

	/// <summary>
	/// Precaches the "_HD.mp4" file, starts playback and pauses the game by zeroing the time scale.
	/// WaitForSeconds uses scaled time, so the 0.1 second wait ends only once the time scale is
	/// restored; only then is the cached video deleted and screen sleep allowed again.
	/// </summary>
	public IEnumerator handlePlayVideo(string videoName, double[] subtitleDisplayTimes=null, double[] subtitleDisplayDurations=null, string[] subtitles=null, Color[] colors=null)
	{						
		UnityEngine.AndroidJavaClass integrationClass = new AndroidJavaClass("com.dravador.DevilsTriangleVideoPlayer");

		if(HUD.Instance != null)
		{
			HUD.Instance.DisplayPopupText(null);
		}
		// -1 is SleepTimeout.NeverSleep, keeping the display on during playback; the -2 below is
		// SleepTimeout.SystemSetting.
		Screen.sleepTimeout = -1;
		
		integrationClass.CallStatic("precacheVideo", videoName+"_HD.mp4");
		
		// Null times or English send four empty arrays, so the Java side gets no subtitles.
		// Otherwise the caller's arrays go through unchanged, and colors must be non-null or the
		// conversion throws.
		if(subtitleDisplayTimes == null || LanguageManager.Instance.CurrentLanguage == SystemLanguage.English)
		{ // english doesn't have subtitles and we want the dictionary to be empty
			double[] listOfTimes = new double[0];
			double[] listOfDisplayTimes = new double[0];
			string[] listOfMessages = new string[0];
			long[] colours = new long[0];

			object[] newParams = new object[4];
			newParams[0] = listOfTimes;
			newParams[1] = listOfDisplayTimes;
			newParams[2] = listOfMessages;
			newParams[3] = colours;

			integrationClass.CallStatic("playPrecachedVideo", newParams);
		} else {

			object[] newParams = new object[4];
			newParams[0] = subtitleDisplayTimes;
			newParams[1] = subtitleDisplayDurations;
			newParams[2] = subtitles;
			newParams[3] = convertColorArrayToIntArray(colors);

			integrationClass.CallStatic("playPrecachedVideo", newParams);
		}

		Time.timeScale = 0.0f;
		Debug.Log("Starting wait for video having started");
		yield return new WaitForSeconds(0.1f);
		Debug.Log("Finished wait for video having started");
		integrationClass.CallStatic("deletePrecachedVideo");

		Screen.sleepTimeout = -2;
	}

	/// <summary>
	/// Converts each colour in order; a null array throws NullReferenceException and an empty one
	/// gives an empty array.
	/// </summary>
	public static long[] convertColorArrayToIntArray(Color[] colors)
	{
		long[] output = new long[colors.Length];
		for(int n=0;n<colors.Length; n++)
		{
			output[n] = convertColorToInt(colors[n]);
		}
		return output;
	}

	/// <summary>
	/// Packs a colour as ARGB with 8 bits per channel, alpha highest: white (1,1,1,1) gives
	/// 0xFFFFFFFF (4294967295) and opaque red gives 0xFFFF0000. Channels are truncated, so 0.5
	/// becomes 127, and a long keeps the packed value positive.
	/// </summary>
	public static long convertColorToInt(Color color)
	{
		return (((long)(255*color.a))<<24) | (((long)(255*color.r))<<16) | (((long)(255*color.g))<<8) | ((long)(255*color.b));
	}

	/// <summary>
	/// Only caches the file; playPrecachedVideo then plays it.
	/// </summary>
	public void precacheVideo(string videoName)
	{
		UnityEngine.AndroidJavaClass integrationClass = new AndroidJavaClass("com.dravador.DevilsTriangleVideoPlayer");
		integrationClass.CallStatic("precacheVideo", videoName+"_HD.mp4");
	}

	/// <summary>
	/// Restores the time scale that the video coroutines set to zero, letting their scaled-time
	/// waits complete.
	/// </summary>
	public void VideoPlaybackFinished()
	{
		Debug.Log("VideoPlaybackFinished called on Bootloader");
		Time.timeScale = 1.0f;
	}

	/// <summary>
	/// Like handlePlayVideo but without precaching or deleting, and it can first stop ambient
	/// sounds. Its final wait likewise completes only after the time scale is restored.
	/// </summary>
	public IEnumerator playPrecachedVideo(bool stopAllAmbientSounds=true, double[] subtitleDisplayTimes=null, double[] subtitleDisplayDurations=null, string[] subtitles=null, UnityEngine.Color[] colors=null)
	{
		if(stopAllAmbientSounds)
		{
			SoundManager.Instance.StopAmbientSounds();
		}
		if(HUD.Instance != null)
		{
			HUD.Instance.DisplayPopupText(null);
		}
		Screen.sleepTimeout = -1;
		UnityEngine.AndroidJavaClass integrationClass = new AndroidJavaClass("com.dravador.DevilsTriangleVideoPlayer");
		
		if(subtitleDisplayTimes == null || LanguageManager.Instance.CurrentLanguage == SystemLanguage.English)
		{ // english doesn't have subtitles and we want the dictionary to be empty
			double[] listOfTimes = new double[0];
			double[] listOfDisplayTimes = new double[0];
			string[] listOfMessages = new string[0];
			long[] colours = new long[0];

			object[] newParams = new object[4];
			newParams[0] = listOfTimes;
			newParams[1] = listOfDisplayTimes;
			newParams[2] = listOfMessages;
			newParams[3] = colours;
			
			integrationClass.CallStatic("playPrecachedVideo", newParams);
		} else {

			object[] newParams = new object[4];
			newParams[0] = subtitleDisplayTimes;
			newParams[1] = subtitleDisplayDurations;
			newParams[2] = subtitles;
			newParams[3] = convertColorArrayToIntArray(colors);
			
			integrationClass.CallStatic("playPrecachedVideo", newParams);
		}

		Time.timeScale = 0.0f;
		yield return new WaitForSeconds(0.1f);
		Screen.sleepTimeout = -2;
	}
	
	/// <summary>
	/// Makes the same Java delete call that handlePlayVideo makes after playback.
	/// </summary>
	public void deletePrecahcedVideo(bool destroyVideoPlayer=false)
	{
		UnityEngine.AndroidJavaClass integrationClass = new AndroidJavaClass("com.dravador.DevilsTriangleVideoPlayer");
		integrationClass.CallStatic("deletePrecachedVideo");
	}	
	
	/// <summary>
	/// Every 0.1 seconds in either landscape orientation, tells the Java player whether the next
	/// display is LandscapeLeft (true) or LandscapeRight (false). Portrait orientations send
	/// nothing, and the loop never exits.
	/// </summary>
	IEnumerator orientationWatcher()
	{
		AndroidJavaClass integrationClass = new AndroidJavaClass("com.dravador.DevilsTriangleVideoPlayer");
		while(true)
		{
			if(Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight)
			{
				object[] newParams = new object[1];
				newParams[0] = (Screen.orientation == ScreenOrientation.LandscapeLeft);
				integrationClass.CallStatic("setNextDisplayOrientation", newParams);
			}

			yield return new WaitForSeconds(0.1f);
		}
	}
			
	/// <summary>
	/// Forwards to SceneManager, which decides what the back button does.
	/// </summary>
	public void BackButtonPressed()
	{
		Debug.Log("BackButttonPressed");
		SceneManager.Instance.BackButtonPressed();
	}
	
	public void GDNMainMenuButtonPressed()
	{
		Debug.Log("Bootloader.GDNMainMenuButtonPressed");
		SceneManager.Instance.GDNMainMenuButtonPressed();
	}
}
