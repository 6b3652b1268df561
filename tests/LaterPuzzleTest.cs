using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// What the puzzle tests of chapters 3 to 5 add to PuzzleTest: the full version started, close-ups
/// opened by the level load itself, and builders that lay scenes out in steps of 100 units (the
/// screen is 768 units high) with touch areas of that size, kept within 250 units of the middle
/// line, clear of the HUD's buttons.
/// </summary>
public abstract class LaterPuzzleTest : PuzzleTest
{
	/// <summary>The full version started.</summary>
	protected static void Start()
	{
		StartGame(true);
	}

	/// <summary>The game closed and started again on the same saved progress.</summary>
	protected static void Relaunch()
	{
		Engine.Reset();
		Start();
	}

	/// <summary>Goes to a level as a scene button would, reopening a close-up of it if one is named.</summary>
	protected static void Load(Scene scene, Action build, Vignette open = Vignette.None)
	{
		Engine.RegisterScene(scene.ToString(), build);
		SceneManager.Instance.OnLoadScene(scene, false, true, true, open);
		Engine.Run(6f);
	}

	protected static T Root<T>(Scene scene, params Vignette[] vignettes) where T : SceneRoot
	{
		T root = Root<T>(scene.ToString());
		root.OurSceneName = scene;
		root.vignettes.AddRange(vignettes);
		return root;
	}

	/// <summary>A close-up's root with the camera it is seen through.</summary>
	protected static T Closeup<T>(string name) where T : VignetteRoot
	{
		T root = new GameObject(name).AddComponent<T>();
		Camera cam = Add<Camera>("camera", root.gameObject);
		cam.transform.localPosition = new Vector3(0, 0, -10);
		cam.depth = 2;
		cam.orthographicSize = 384;
		return root;
	}

	protected static GameObject Go(string name, GameObject parent, float x = 0, float y = 0)
	{
		return Child(parent, name, x * 100, y * 100);
	}

	protected static T Add<T>(string name, GameObject parent, float x = 0, float y = 0) where T : Component
	{
		return Go(name, parent, x, y).AddComponent<T>();
	}

	protected static GameObject Box(string name, GameObject parent, float x, float y)
	{
		return Touchable(parent, name, x * 100, y * 100, 100);
	}

	protected static T Touchable<T>(string name, GameObject parent, float x, float y) where T : Component
	{
		return Box(name, parent, x, y).AddComponent<T>();
	}

	/// <summary>A push button that shows: collider, GUIButton and renderer.</summary>
	protected static GameObject Button(string name, GameObject parent, float x, float y)
	{
		GameObject go = Box(name, parent, x, y);
		go.AddComponent<GUIButton>();
		go.AddComponent<MeshRenderer>();
		return go;
	}

	protected static GameObject[] Several(int count, Func<int, GameObject> make)
	{
		return Enumerable.Range(0, count).Select(make).ToArray();
	}

	/// <summary>Fills the named fields of a scene script, as the scene's inspector values would.</summary>
	protected static void Wire(object owner, Func<string, object> make, params string[] fields)
	{
		foreach (string field in fields)
		{
			owner.GetType().GetField(field).SetValue(owner, make(field));
		}
	}

	/// <summary>An animation on the object whose default clip (the first name) and others last the given time.</summary>
	protected static Animation Anim(GameObject go, float length, params string[] names)
	{
		Animation anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		foreach (string name in names.DefaultIfEmpty(go.name))
		{
			anim.AddClip(new AnimationClip { name = name, length = length }, name);
		}
		anim.clip = anim.GetClip(names.DefaultIfEmpty(go.name).First());
		return anim;
	}

	protected static AudioClip Sound(float length = 0.1f)
	{
		return new AudioClip { name = "sound", length = length };
	}

	protected static SceneState Saved(Scene scene)
	{
		return Saved(scene.ToString());
	}

	protected static bool InJournal(int entry)
	{
		return InJournal(PersistentLogBook.Tab.Entry, entry);
	}

	/// <summary>A short tap: down for two frames, then lifted.</summary>
	protected static void Tap(GameObject go, float settle = 0.2f)
	{
		Vector2 p = At(go);
		Input.SetTouches(new Touch(0, p, TouchPhase.Began));
		Engine.Frame();
		Engine.Frame();
		Input.SetTouches(new Touch(0, p, TouchPhase.Ended));
		Engine.Frame();
		Engine.Run(settle);
	}

	/// <summary>A finger put down, held, moved in steps to another point, held again and lifted there.</summary>
	protected static void Drag(Vector2 from, Vector2 to, float hold, float holdAtEnd = 0f)
	{
		Input.SetTouches(new Touch(0, from, TouchPhase.Began));
		Engine.Frame();
		Engine.Run(hold);
		for (int i = 1; i <= 6; i++)
		{
			Input.SetTouches(new Touch(0, (Vector2)Vector3.Lerp(from, to, i / 6f), TouchPhase.Moved));
			Engine.Frame();
		}
		Engine.Run(holdAtEnd);
		Input.SetTouches(new Touch(0, to, TouchPhase.Ended));
		Engine.Frame();
		Engine.Run(0.3f);
	}

	/// <summary>The drag-and-drop ring that puzzles take scene objects up with.</summary>
	protected static GameObject MagnifierPrefab
	{
		get { return (GameObject)Resources.Load("Prefabs/SceneObjectMagnifier"); }
	}

	/// <summary>An inventory item let go over something, as the item magnifier reports it.</summary>
	protected static void Use(string item, GameObject on, string colliderName = "")
	{
		ItemMagnifier.ItemMagnifierHit hit = Hit(item, colliderName);
		on.SendMessage("OnItemMagnifierHit", hit);
		UnityEngine.Object.Destroy(hit.item.gameObject);
		Engine.Frame();
	}
}
