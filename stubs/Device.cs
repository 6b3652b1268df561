// Stand-in for the device's Java side (the app's integration, video player, downloader and resume classes): records calls, answers from settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Device
	{
		// One call the game made to the Java side or to a plug-in.
		public class Call
		{
			public string ClassName;
			public string Method;
			public object[] Args;

			public override string ToString()
			{
				return ClassName + "." + Method + "(" + string.Join(", ", Args.Select(Describe)) + ")";
			}
		}

		// Every call, in order.
		public static readonly List<Call> Calls = new List<Call>();

		// What the Java getters answer, by method name.
		public static Dictionary<string, object> Answers;

		// The app's package name (expansion-file folder and file name).
		public static string PackageName;

		// Whether external storage is mounted.
		public static bool ExternalStorageMounted;

		// How long a video plays, in real seconds.
		public static float VideoSeconds;

		// The object that gets VideoPlaybackFinished; null sends it to every root object.
		public static string BootObjectName;

		// The user name that a social sign-in reports.
		public static string UserName;

		static Device()
		{
			ResetState();
		}

		internal static void ResetState()
		{
			Calls.Clear();
			PackageName = "com.example.game";
			ExternalStorageMounted = true;
			VideoSeconds = 0.5f;
			BootObjectName = null;
			UserName = "player";
			Answers = new Dictionary<string, object>
			{
				{ "isGooglePlayApp", true },
				{ "isTablet", false },
				{ "isPremiumVersion", false },
				{ "hasRated", false },
				{ "hasSentNewsletter", false },
				{ "getOurBundleVersionCode", 1 },
				{ "getOurExpectedFileSize", 0L },
				{ "getOurDownloadBaseURL", string.Empty },
				{ "getURLForOurApp", "market://details?id=com.example.game" },
				{ "getOurPackageName", "com.example.game" },
				{ "getExternalStorageDirectory", Path.Combine(Path.GetTempPath(), "device-storage") },
				{ "obbFileIsInObbDirectory", false },
				{ "obbFileIsInDataDirectory", false },
			};
			FacebookBinding.ResetState();
			TwitterBinding.ResetState();
		}

		internal static void Record(string className, string method, object[] args)
		{
			Call call = new Call { ClassName = className, Method = method, Args = args ?? new object[0] };
			Calls.Add(call);
			Debug.Log("Device: " + call);
		}

		internal static T Answer<T>(string method)
		{
			object value;
			if (!Answers.TryGetValue(method, out value))
			{
				Debug.LogWarning("Device: no answer for " + method);
				return default(T);
			}
			if (value == null || value is T)
			{
				return (T)value;
			}
			return (T)Convert.ChangeType(value, typeof(T));
		}

		// The Java side's own work for a call.
		internal static void Perform(string method)
		{
			if (method == "playPrecachedVideo")
			{
				Engine.After(VideoSeconds, VideoFinished);
			}
		}

		// What UnitySendMessage(boot object, "VideoPlaybackFinished", "") does.
		static void VideoFinished()
		{
			if (BootObjectName != null)
			{
				GameObject boot = GameObject.Find(BootObjectName);
				if (boot != null)
				{
					boot.SendMessage("VideoPlaybackFinished", SendMessageOptions.DontRequireReceiver);
				}
				return;
			}
			foreach (GameObject go in (GameObject[])Object.FindObjectsOfType(typeof(GameObject)))
			{
				if (go.transform.parent == null)
				{
					go.SendMessage("VideoPlaybackFinished", SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		static string Describe(object arg)
		{
			if (arg == null)
			{
				return "null";
			}
			if (arg is string)
			{
				return "\"" + arg + "\"";
			}
			IEnumerable list = arg as IEnumerable;
			if (list != null)
			{
				return "[" + string.Join(", ", list.Cast<object>().Select(Describe)) + "]";
			}
			return arg.ToString();
		}
	}
}
