using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a clean engine: no objects, an empty PlayerPrefs file of its own, the
/// shipped resources plus the tests' own data folder, and the game's statics as a new process has
/// them (again after every Engine.Reset). Also the builders and touches that all tests share.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected static readonly string RepoRoot = FindRepoRoot();

	static GameTest()
	{
		Engine.Resetting += ForgetStatics;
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
	/// The game's statics that outlive Engine.Reset, as a new process has them: the cumulative
	/// stats, the flying-object count, and the platform layer (no adapter yet, so the next one reads
	/// the build and is unpaid; no billing or purchase listeners).
	/// </summary>
	static void ForgetStatics()
	{
		SceneManager.CumulativeStats = null;
		SceneObject.ResetFlyingObjects();
		typeof(LORVOZALib).GetField("lorvozaLibAdapter", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		LORVOZALibAndroidAdapter.isFirstTimeitemDataRequestFinishedEvent_ResponderWasCalled = true;
		foreach (Type type in new[] { typeof(IABAndroidManager), typeof(AmazonIAPManager), typeof(LORVOZALibEventListener) })
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
			{
				field.SetValue(null, null);
			}
		}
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

	protected static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, 0);
		go.layer = parent.layer;
		return go;
	}

	protected static GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject child = new GameObject(name);
		child.layer = parent.layer;
		child.transform.parent = parent.transform;
		child.transform.localPosition = localPosition;
		return child;
	}

	/// <summary>A touchable control: the component on an object with a box collider of that size.</summary>
	protected static T Button<T>(GameObject parent, string name, Vector3 localPosition, float size = 1f) where T : Component
	{
		GameObject go = Child(parent, name, localPosition);
		go.AddComponent<BoxCollider>().size = new Vector3(size, size, 1);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	protected static TextProcessor Label(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject label = Child(parent, name, localPosition);
		label.AddComponent<TextMesh>();
		return label.AddComponent<TextProcessor>();
	}

	/// <summary>A scene's state as StateManager reads it back from PlayerPrefs (the live state left alone).</summary>
	protected static SceneState Saved(string scene)
	{
		string json = PlayerPrefs.GetString(StateManager.Instance.CurrentUsername + "Scene");
		SceneState state;
		return LitJson.JsonMapper.ToObject<Dictionary<string, SceneState>>(json).TryGetValue(scene, out state) ? state : new SceneState();
	}

	protected static bool InJournal(PersistentLogBook.Tab tab, int id)
	{
		return PersistentLogBook.Instance.IsUnlocked(tab, "_" + id);
	}

	/// <summary>The boot scene's objects, as the host builds them, with the boot sequence stopped.</summary>
	protected static void BootStopped()
	{
		Boot();
		Bootloader.Instance.StopAllCoroutines();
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

	/// <summary>The screen point of an object, seen through the HUD's camera for HUD objects.</summary>
	protected static Vector2 ScreenPoint(GameObject go)
	{
		Camera camera = go.layer == LayerMask.NameToLayer("HUD") ? HUD.Instance.HUDCamera : Camera.main;
		return camera.WorldToScreenPoint(go.transform.position);
	}

	protected static void TapOn(GameObject go)
	{
		Tap(ScreenPoint(go));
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
