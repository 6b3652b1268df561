/*
 * Boots the game from BootScene against the simulated Device and checks what the boot asks of it
 * and leaves behind. These are the launch counter in PlayerPrefs, the videos it precaches in
 * order, the time scale and the MainMenu scene it loads. A second case answers the device queries
 * as a non-Google-Play store. It then checks the URL and size handed to setToDownloadURL and the
 * expansion-file path handed to setObbFileLocation, with the expected file present on disk and
 * without it.
 */
using System;
using System.IO;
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
		// Up to 60 simulated seconds; the assert fails if MainMenu has not loaded by then.
		Assert.True(Engine.RunUntil(() => Engine.LoadedScenes.Contains("MainMenu"), 60f));

		// A first launch stores 0 under LAUNCH_NUMBER.
		Assert.Equal(0, PlayerPrefs.GetInt("LAUNCH_NUMBER"));
		string[] videos = Device.Calls.Where(call => call.Method == "precacheVideo").Select(call => (string)call.Args[0]).ToArray();
		Assert.Equal(new[] { "companyLogos_test5_HD.mp4", "Intro_Movie_HD.mp4" }, videos);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(new[] { "MainMenu" }, Engine.LoadedScenes);

		// The next launch counts on from the saved value.
		Engine.Reset();
		BootScene.Build();
		// One frame of the second boot is enough for the counter to read 1.
		Engine.Frame();
		Assert.Equal(1, PlayerPrefs.GetInt("LAUNCH_NUMBER"));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AnotherStoresBootHandsTheDownloaderTheUnpaidFileUrlAndSetsTheFileLocation(bool downloaderKnowsTheFile)
	{
		// A unique folder under the temp path, so runs never share an expansion file.
		string storage = Path.Combine(Path.GetTempPath(), "storage-" + Guid.NewGuid().ToString("N"));
		// Named with Device.PackageName and version code 7; it is created only in the case where
		// the file should be found.
		string mainFile = storage + "/Android/obb/" + Device.PackageName + "/main.7." + Device.PackageName + ".obb";
		if (downloaderKnowsTheFile)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(mainFile));
			File.WriteAllText(mainFile, "");
		}
		Device.Answers["getExternalStorageDirectory"] = storage;
		Device.Answers["isGooglePlayApp"] = false;
		Device.Answers["getOurDownloadBaseURL"] = "http://downloads.invalid/";
		Device.Answers["getOurBundleVersionCode"] = 7;
		Device.Answers["getOurExpectedFileSize"] = 1234L;
		BootScene.Build();
		Engine.Run(1f);

		Device.Call download = Device.Calls.Single(call => call.Method == "setToDownloadURL");
		// The expected URL is the base followed by AmazonFree.main., the version code 7 and .obb,
		// together with the expected size 1234.
		Assert.Equal("http://downloads.invalid/AmazonFree.main.7.obb", download.Args[0]);
		Assert.Equal(1234L, download.Args[1]);
		// The same path built from LORVOZALib.getPlatformString(); the location must be this one
		// whenever mainFile does not exist.
		string fallback = storage + "/Android/obb/" + LORVOZALib.getPlatformString() + "/main.7." + LORVOZALib.getPlatformString() + ".obb";
		Device.Call location = Device.Calls.Single(call => call.Method == "setObbFileLocation");
		Assert.Equal(downloaderKnowsTheFile ? mainFile : fallback, location.Args[0]);
		// FetchOBB must not be asked in either case.
		Assert.False(Asked("FetchOBB"));
		if (downloaderKnowsTheFile)
		{
			Directory.Delete(storage, true);
		}
	}
}
