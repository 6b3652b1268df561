using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;

/// <summary>
/// Shared by the puzzle tests of chapters 3 to 5: the game booted to the main menu as the full
/// version, the phone HUD scene, scene loads through SceneManager, and terse builders and touches.
/// Scene objects sit at z 10 in front of the main camera, laid out in steps of 100 of the game's
/// pixel-sized units (the screen is 768 units high); a close-up carries its own camera.
/// </summary>
public abstract class PuzzleTest : GameTest
{
	/// <summary>A scene's saved state (or MINIGAME, CHAPTER3...), read back from PlayerPrefs as StateManager reads it.</summary>
	protected static SceneState Saved(object scene)
	{
		string json = PlayerPrefs.GetString(StateManager.Instance.CurrentUsername + "Scene");
		Dictionary<string, SceneState> all = JsonMapper.ToObject<Dictionary<string, SceneState>>(json);
		return all.ContainsKey(scene.ToString()) ? all[scene.ToString()] : new SceneState();
	}

	protected static bool Unlocked(AchievementSystem.ACHIEVEMENT_TYPE achievement)
	{
		return JsonMapper.ToObject<SceneState>(PlayerPrefs.GetString("Achievements")).getValue(((int)achievement).ToString()) == "100";
	}

	/// <summary>Whether the journal's saved flags have that entry (or objective) unlocked.</summary>
	protected static bool InJournal(int id, string tab = "entries")
	{
		string flags = Saved(PersistentLogBook.LOG_BOOK_KEY).getValue(tab);
		return id < flags.Length && flags[id] == 't';
	}

	/// <summary>Boots a paid-up phone build to its main menu (a bare scene) and leaves it idle.</summary>
	protected static void BootToMenu()
	{
		// The mini-game record keeps the state object it first saw; a fresh game process starts without it.
		typeof(MiniGame).GetField("state", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Device.Answers["isPremiumVersion"] = true;
		Engine.RegisterScene("MainMenu", () => Go("MainMenu").AddComponent<SceneRoot>().OurSceneName = Scene.MainMenu);
		Engine.RegisterScene("HUD_phone", BuildHud);
		Boot();
		Engine.RunUntil(() => Engine.LoadedScenes.Contains("MainMenu"), 60f);
		Engine.Run(3f);
	}

	/// <summary>The game closed and started again on the same saved progress.</summary>
	protected static void Relaunch()
	{
		Engine.Reset();
		BootToMenu();
	}

	/// <summary>Goes to a scene as a scene button would, opening a close-up of it if one is named.</summary>
	protected static void Load(Scene scene, Action build, Vignette open = Vignette.None)
	{
		Engine.RegisterScene(scene.ToString(), build);
		SceneManager.Instance.OnLoadScene(scene, false, true, true, open);
		Engine.Run(6f);
	}

	/// <summary>A scene root of the given class, its scene and close-ups named.</summary>
	protected static T Root<T>(Scene scene, params Vignette[] vignettes) where T : SceneRoot
	{
		T root = Go(scene.ToString()).AddComponent<T>();
		root.transform.position = new Vector3(0, 0, 10);
		root.OurSceneName = scene;
		root.vignettes.AddRange(vignettes);
		return root;
	}

	/// <summary>A close-up's root with the camera it is seen through.</summary>
	protected static T Closeup<T>(string name) where T : VignetteRoot
	{
		T root = Go(name).AddComponent<T>();
		Camera cam = Add<Camera>("camera", root.gameObject);
		cam.transform.localPosition = new Vector3(0, 0, -10);
		cam.depth = 1;
		cam.orthographicSize = 384;
		return root;
	}

	protected static GameObject Go(string name, GameObject parent = null, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.transform.localPosition = new Vector3(x * 100, y * 100, 0);
		}
		return go;
	}

	protected static T Add<T>(string name, GameObject parent = null, float x = 0, float y = 0) where T : Component
	{
		return Go(name, parent, x, y).AddComponent<T>();
	}

	/// <summary>Something that can be touched: a collider and the given component.</summary>
	protected static T Touchable<T>(string name, GameObject parent, float x, float y) where T : Component
	{
		return Box(name, parent, x, y).AddComponent<T>();
	}

	protected static GameObject Box(string name, GameObject parent, float x, float y)
	{
		GameObject go = Go(name, parent, x, y);
		go.AddComponent<BoxCollider>().size = new Vector3(100, 100, 10);
		return go;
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

	/// <summary>An animation whose default clip (the first name) and others last the given time.</summary>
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

	/// <summary>Where the object shows on screen, through the deepest camera that sees it.</summary>
	protected static Vector2 At(GameObject go)
	{
		foreach (Camera cam in Camera.allCameras.OrderByDescending(c => c.depth))
		{
			Vector3 p = cam.WorldToScreenPoint(go.transform.position);
			if ((cam.cullingMask & (1 << go.layer)) != 0 && p.z > cam.nearClipPlane && p.z < cam.farClipPlane
				&& p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height)
			{
				return p;
			}
		}
		throw new InvalidOperationException(go.name + " is not on screen");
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

	/// <summary>A finger put down, held, moved in steps to another point and lifted there.</summary>
	protected static void Drag(Vector2 from, Vector2 to, float hold = 0.4f, float holdAtEnd = 0f)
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

	/// <summary>The drag-and-drop ring that close-ups and puzzles take scene objects up with.</summary>
	protected static GameObject MagnifierPrefab
	{
		get { return (GameObject)Resources.Load("TestPrefabs/SceneObjectMagnifier"); }
	}

	/// <summary>An inventory item dropped on something, as the item magnifier reports it.</summary>
	protected static void Use(string item, GameObject on, string colliderName = null)
	{
		ItemMagnifier.ItemMagnifierHit hit = new ItemMagnifier.ItemMagnifierHit();
		hit.item = Go(item).AddComponent<InventoryItem>();
		hit.colliderName = colliderName ?? string.Empty;
		on.SendMessage("OnItemMagnifierHit", hit);
		UnityEngine.Object.Destroy(hit.item.gameObject);
		Engine.Frame();
	}

	/// <summary>
	/// The phone HUD scene: the HUD with the parts its code reaches for, the inventory bar and the
	/// journal. Its camera sits far to the side and draws only the HUD layer.
	/// </summary>
	static void BuildHud()
	{
		GameObject root = Go("HUD_phone");
		root.transform.position = new Vector3(1000, 0, 0);
		int hudLayer = LayerMask.NameToLayer("HUD");
		Camera cam = Add<Camera>("HUDCamera", root);
		cam.tag = "HUDCamera";
		cam.cullingMask = 1 << hudLayer;
		cam.depth = 10;
		cam.orthographicSize = 384;
		Add<Camera>("FlyCamera", root).cullingMask = 0;
		root.AddComponent<PersistentLogBook>();
		HUD hud = root.AddComponent<HUD>();
		hud.inGameOptionsMenu = Add<InGameOptions>("options", root);
		hud.hideToggle = Add<GUIToggleButton>("btn_Show", root);
		hud.inventoryToggle = Add<GUIToggleButton>("btn_inventory", root);
		hud.miniGameToggle = Add<GUIToggleButton>("btn_minigame", root);
		hud.hintButton = Add<GUIButton>("btn_hint", root);
		hud.lookCloserButton = Add<GUIButton>("btn_lookclose", root);
		hud.backButton = Go("btn_back", root);
		hud.hintCharger = Go("hintCharger", root);
		hud.hintChargeBar = Add<MeshRenderer>("chargeBar", hud.hintCharger);
		hud.hintsLeftText = Add<TextMesh>("hintsLeft", root);
		hud.specialMessage = Add<TextProcessor>("message", root);
		hud.specialMessage.gameObject.AddComponent<TextMesh>();
		Wire(hud, n => Go(n, root).transform, "middleBar", "middleBarMountOpen", "middleBarMountClosed", "inventory", "inventoryMountOpen", "inventoryMountClosed", "silhouetteMount", "minigameMount");
		hud.BadObjectNotice = Go("BadObjectNotice", root);
		hud.matchPairHUD = (GameObject)Resources.Load("TestPrefabs/MatchPairHUD");
		hud.logBookButton = Go("btn_logbook", root);
		LogIndicator log = Add<LogIndicator>("logIndicator", hud.logBookButton);
		log.entryAnimator = Add<ImageAnimator>("entry", log.gameObject);
		log.entryAnimator.gameObject.AddComponent<MeshRenderer>();
		log.entryAnimator.animations = new[] { new ImageAnimator.ImageAnimation { name = "logbook", frameCount = 3 } };
		log.bookmarkAnimation = Anim(Go("bookmark", log.gameObject), 0.5f);
		log.endState = Go("endState", log.gameObject);
		InventoryManager inventory = Add<InventoryManager>("inventoryManager", hud.inventory.gameObject);
		inventory.objectRootMount = Go("items", inventory.gameObject).transform;
		inventory.leftEdge = Go("leftEdge", inventory.gameObject, 6, 0).transform;
		inventory.rightEdge = Go("rightEdge", inventory.gameObject, -6, 0).transform;
		inventory.leftArrow = Box("leftArrow", inventory.gameObject, 7, 0);
		inventory.rightArrow = Box("rightArrow", inventory.gameObject, -7, 0);
		inventory.leftArrowUp = Go("up", inventory.leftArrow);
		inventory.leftArrowPress = Go("press", inventory.leftArrow);
		inventory.rightArrowUp = Go("up", inventory.rightArrow);
		inventory.rightArrowPress = Go("press", inventory.rightArrow);
	}
}
