// Stand-in for the Google Play expansion-file downloader plug-in: paths from the device's storage settings (Device); a fetch is recorded.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	public static string GetExpansionFilePath()
	{
		if (!Device.ExternalStorageMounted)
		{
			return null;
		}
		return Device.Answer<string>("getExternalStorageDirectory") + "/Android/obb/" + Device.PackageName;
	}

	public static string GetMainOBBPath(string expansionFilePath)
	{
		if (expansionFilePath == null)
		{
			return null;
		}
		string main = expansionFilePath + "/main." + Device.Answer<int>("getOurBundleVersionCode") + "." + Device.PackageName + ".obb";
		return File.Exists(main) ? main : null;
	}

	public static void FetchOBB()
	{
		Device.Record("GooglePlayDownloader", "FetchOBB", new object[0]);
	}
}
