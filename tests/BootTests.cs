using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
	static bool Asked(string method)
	{
		return Device.Calls.Any(call => call.Method == method);
	}

	[Fact]
	public void BootCountsTheLaunchPlaysBothVideosAndAsksForTheMainMenu()
	{
		BootScene.Build();
		Assert.True(Engine.RunUntil(() => Engine.LoadedScenes.Contains("MainMenu"), 60f));

		Assert.Equal(0, PlayerPrefs.GetInt("LAUNCH_NUMBER"));
		string[] videos = Device.Calls.Where(call => call.Method == "precacheVideo").Select(call => (string)call.Args[0]).ToArray();
		Assert.Equal(new[] { "companyLogos_test5_HD.mp4", "Intro_Movie_HD.mp4" }, videos);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(new[] { "MainMenu" }, Engine.LoadedScenes);

		// The next launch counts on from the saved value.
		Engine.Reset();
		BootScene.Build();
		Engine.Frame();
		Assert.Equal(1, PlayerPrefs.GetInt("LAUNCH_NUMBER"));
	}

	[Fact]
	public void AnotherStoresBootHandsTheDownloaderTheUnpaidFileUrlAndSetsTheFallbackLocation()
	{
		Device.Answers["isGooglePlayApp"] = false;
		Device.Answers["getOurDownloadBaseURL"] = "http://downloads.invalid/";
		Device.Answers["getOurBundleVersionCode"] = 7;
		Device.Answers["getOurExpectedFileSize"] = 1234L;
		BootScene.Build();
		Engine.Run(1f);

		Device.Call download = Device.Calls.Single(call => call.Method == "setToDownloadURL");
		Assert.Equal("http://downloads.invalid/AmazonFree.main.7.obb", download.Args[0]);
		Assert.Equal(1234L, download.Args[1]);
		Device.Call location = Device.Calls.Single(call => call.Method == "setObbFileLocation");
		Assert.EndsWith("/Android/obb/" + LORVOZALib.getPlatformString() + "/main.7." + LORVOZALib.getPlatformString() + ".obb", (string)location.Args[0]);
		Assert.False(Asked("FetchOBB"));
	}
}
