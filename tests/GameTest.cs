using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a clean engine: no objects, an empty PlayerPrefs file of its own, and
/// the shipped resources plus the tests' own data folder.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected static readonly string RepoRoot = FindRepoRoot();

	static GameTest()
	{
		Engine.Resetting += WirePrefabs;
	}

	protected GameTest()
	{
		Resources.Root = Path.Combine(RepoRoot, "Assets", "Resources");
		Resources.ExtraRoots.Clear();
		Resources.ExtraRoots.Add(Path.Combine(RepoRoot, "tests", "Data"));
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
		Engine.Reset();
	}

	/// <summary>
	/// The references that a prefab's asset holds and a placeholder's component list cannot: the
	/// popup text's display.
	/// </summary>
	static void WirePrefabs()
	{
		GameObject popup = Resources.Load("prefabs/popupText") as GameObject;
		popup.GetComponent<TextPopup>().textDisplay = popup.GetComponentInChildren<TextProcessor>();
	}

	public void Dispose()
	{
		Engine.Reset();
		File.Delete(PlayerPrefs.FilePath);
	}

	/// <summary>The boot scene's persistent objects, as the host builds them, with their Start run.</summary>
	protected static GameObject Boot()
	{
		GameObject root = BootScene.Build();
		Engine.Frame();
		return root;
	}

	/// <summary>One finger down on a screen point, held for a frame, then lifted.</summary>
	protected static void Tap(Vector2 screenPoint)
	{
		Input.SetTouches(new Touch(0, screenPoint, TouchPhase.Began));
		Engine.Frame();
		Engine.Run(0.3f);
		Input.SetTouches(new Touch(0, screenPoint, TouchPhase.Ended));
		Engine.Frame();
		Engine.Frame();
	}

	static string FindRepoRoot()
	{
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "Game.csproj")))
		{
			dir = Path.GetDirectoryName(dir);
		}
		return dir;
	}
}
