using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The hidden-object rounds: the game boots to its menu, then SceneManager loads the round's scene
/// and the phone HUD, both built here as their scenes hold them. Units are screen pixels, as the
/// game's cameras zoom out to; the scene's camera looks at the origin, the HUD's camera at HudX,
/// so each sees only its own objects. Taps go through GUIController.
/// </summary>
public abstract class HiddenObjectTest : GameTest
{
	const float HudX = 5000f;
	static readonly int HudLayer = LayerMask.NameToLayer("HUD");

	protected static HUD Hud
	{
		get { return HUD.Instance; }
	}

	/// <summary>Boots to the main menu, then changes to the round's scene with the HUD.</summary>
	protected static void Play(Scene scene, Action build)
	{
		Engine.RegisterScene("MainMenu", () => new GameObject("MainMenu").AddComponent<SceneRoot>());
		Engine.RegisterScene("HUD_phone", BuildHud);
		Engine.RegisterScene(scene.ToString(), build);
		Boot();
		Assert.True(Engine.RunUntil(() => SceneManager.Instance.currentScene == Scene.MainMenu && GUIController.Instance.IsActive, 60f));
		SceneManager.Instance.OnLoadScene(scene, false, true);
		Assert.True(Engine.RunUntil(() => SceneManager.Instance.currentScene == scene && GUIController.Instance.IsActive, 30f));
		// The round sets itself up a few tenths of a second after the scene is shown.
		Engine.Run(1f);
	}

	/// <summary>The next launch, with what was saved so far, back into the round.</summary>
	protected static void Relaunch(Scene scene, Action build)
	{
		Engine.Reset();
		Play(scene, build);
	}

	/// <summary>
	/// A hidden object in front of the scene's camera: its script on it, its art (what the
	/// silhouette copies) as its first child.
	/// </summary>
	protected static T Item<T>(GameObject parent, string name, float x, float y) where T : Component
	{
		GameObject item = Child(parent, name, x, y);
		item.transform.position += new Vector3(0f, 0f, 10f);
		item.transform.localScale = new Vector3(60f, 60f, 1f);
		Child(item, "art").AddComponent<MeshRenderer>();
		return item.AddComponent<T>();
	}

	/// <summary>A tap on the middle of the object, through the frontmost camera that shows it.</summary>
	protected new static void TapOn(GameObject target)
	{
		Vector3 centre = target.collider.bounds.center;
		Camera camera = Camera.allCameras.OrderByDescending(cam => cam.depth)
			.First(cam => (cam.cullingMask & (1 << target.layer)) != 0 && OnScreen(cam.WorldToScreenPoint(centre)));
		Tap(camera.WorldToScreenPoint(centre));
	}

	static bool OnScreen(Vector3 point)
	{
		return point.x >= 0f && point.x <= Screen.width && point.y >= 0f && point.y <= Screen.height && point.z > 0f;
	}

	/// <summary>Taps a hidden object and follows it until it is gone: where it was last seen on screen.</summary>
	protected static Vector2 Collect(GameObject item)
	{
		TapOn(item);
		Vector2 last = Vector2.zero;
		Assert.True(Engine.RunUntil(() =>
		{
			if (item == null)
			{
				return true;
			}
			last = Camera.main.WorldToScreenPoint(item.transform.position);
			return false;
		}, 10f), item.name + " was not collected");
		Engine.Run(0.2f);
		return last;
	}

	protected static Vector2 OnHudScreen(Vector3 position)
	{
		return Hud.HUDCamera.WorldToScreenPoint(position);
	}

	protected static void AssertSamePoint(Vector2 expected, Vector2 actual)
	{
		Assert.True(Vector2.Distance(expected, actual) < 1f, "expected " + expected + ", was " + actual);
	}

	protected static string TextOf(GameObject label)
	{
		return label.GetComponent<TextMesh>().text;
	}

	/// <summary>What the HUD's message line says.</summary>
	protected static string Message()
	{
		return Hud.specialMessage.GetComponent<TextMesh>().text;
	}

	protected static bool Unlocked(AchievementSystem.ACHIEVEMENT_TYPE type)
	{
		return AchievementSystem.Instance.IsAchievementUnlocked(type);
	}

	protected static SceneState Saved(Scene scene)
	{
		return StateManager.Instance.GetScene(scene.ToString());
	}

	protected static void AssertNoExceptions()
	{
		Assert.DoesNotContain(Engine.Log, entry => entry.Contains("Exception"));
	}

	/// <summary>
	/// The phone HUD's scene: its camera, buttons, bars and mounts, the inventory bar, and the four
	/// mini-game panels as the prefabs it instantiates.
	/// </summary>
	static void BuildHud()
	{
		GameObject root = new GameObject("HUD");
		root.layer = HudLayer;
		root.transform.position = new Vector3(HudX, 0f, 10f);
		HUD hud = root.AddComponent<HUD>();
		GameObject hudCamera = Child(root, "HUDCamera");
		hudCamera.tag = "HUDCamera";
		hudCamera.transform.localPosition = new Vector3(0f, 0f, -10f);
		Camera camera = hudCamera.AddComponent<Camera>();
		camera.depth = 1f;
		camera.orthographicSize = 384f;
		camera.cullingMask = 1 << HudLayer;
		Camera flyCamera = Child(root, "FlyCamera", 0f, 5000f).AddComponent<Camera>();
		flyCamera.cullingMask = 1 << LayerMask.NameToLayer("Fly");

		hud.inGameOptionsMenu = Child(root, "InGameOptions").AddComponent<InGameOptions>();
		hud.specialMessage = Child(root, "specialMessage", 0f, 300f).AddComponent<TextProcessor>();
		hud.specialMessage.gameObject.AddComponent<TextMesh>();
		hud.hintsLeftText = Child(root, "hintsLeft", 550f, -250f).AddComponent<TextMesh>();
		hud.hintButton = Child(root, "btn_hint", 550f, -300f).AddComponent<GUIButton>();
		hud.hintCharger = Child(root, "hintCharger", 550f, -300f);
		hud.hintChargeBar = hud.hintCharger.AddComponent<MeshRenderer>();
		hud.inventoryToggle = Child(root, "btn_inventory", -550f, -250f).AddComponent<GUIToggleButton>();
		hud.miniGameToggle = Child(root, "btn_minigame", -550f, -300f).AddComponent<GUIToggleButton>();
		hud.hideToggle = Child(root, "btn_Show", -550f, -350f).AddComponent<GUIToggleButton>();
		hud.lookCloserButton = Child(root, "btn_lookclose", 550f, 300f).AddComponent<GUIButton>();
		hud.backButton = Child(root, "btn_back", -550f, 300f);
		hud.logBookButton = Child(root, "btn_logbook", 450f, 300f);
		Child(hud.logBookButton, "LogIndicator").AddComponent<LogIndicator>();
		hud.BadObjectNotice = Child(root, "BadObjectNotice");
		hud.middleBar = Child(root, "middleBar").transform;
		hud.middleBarMountOpen = Child(root, "middleBarOpen").transform;
		hud.middleBarMountClosed = Child(root, "middleBarClosed", 0f, -200f).transform;
		hud.inventory = Child(root, "inventory", 0f, -300f).transform;
		hud.inventoryMountOpen = Child(root, "inventoryOpen", 0f, -300f).transform;
		hud.inventoryMountClosed = Child(root, "inventoryClosed", 0f, -500f).transform;
		hud.minigameMount = Child(root, "minigameMount").transform;
		hud.silhouetteMount = Child(root, "silhouetteMount", 450f, -300f).transform;
		hud.silhouetteMount.gameObject.AddComponent<SphereCollider>().radius = 40f;

		InventoryManager inventory = hud.inventory.gameObject.AddComponent<InventoryManager>();
		inventory.leftArrow = Child(hud.inventory.gameObject, "left", -350f);
		inventory.rightArrow = Child(hud.inventory.gameObject, "right", 350f);
		inventory.leftArrow.AddComponent<BoxCollider>().size = new Vector3(40f, 40f, 1f);
		inventory.rightArrow.AddComponent<BoxCollider>().size = new Vector3(40f, 40f, 1f);
		inventory.leftArrowUp = Child(inventory.leftArrow, "up");
		inventory.leftArrowPress = Child(inventory.leftArrow, "press");
		inventory.rightArrowUp = Child(inventory.rightArrow, "up");
		inventory.rightArrowPress = Child(inventory.rightArrow, "press");
		inventory.objectRootMount = Child(hud.inventory.gameObject, "items").transform;

		hud.findAndSeekHUD = Panel("HUD/FindAndSeekHUD", 6);
		hud.findAndSeekHUD.GetComponent<FindAndSeekHUD>().findAndSeekGameObjects = Labels(hud.findAndSeekHUD, 6);
		hud.toolPuzzleHUD = Panel("HUD/ToolPuzzleHUD", 4);
		hud.toolPuzzleHUD.GetComponent<ToolPuzzleHUD>().objectNameGameObject = Labels(hud.toolPuzzleHUD, 4);
		// The category panel places its rows itself, at the bottom of the screen.
		hud.categoryFindAndSeekHUD = Panel("HUD/CategoryFindAndSeekHUD", 3);
		hud.categoryFindAndSeekHUD.GetComponent<CategoryFindAndSeekHUD>().findAndSeekGameObjects = Labels(hud.categoryFindAndSeekHUD, 3);
		hud.matchPairHUD = Resources.Load("HUD/MatchPairHUD") as GameObject;
		hud.matchPairHUD.GetComponent<MatchPairHUD>().flyTarget = hud.matchPairHUD.transform.Find("flyTarget");
		hud.matchPairHUD.transform.Find("flyTarget").localPosition = new Vector3(300f, -300f, 0f);
	}

	/// <summary>A panel prefab with its name labels one under another, from y -150 down.</summary>
	static GameObject Panel(string path, int labels)
	{
		GameObject panel = Resources.Load(path) as GameObject;
		GameObject[] all = Labels(panel, labels);
		for (int i = 0; i < labels; i++)
		{
			all[i].layer = HudLayer;
			all[i].transform.localPosition = new Vector3(-300f, -150f - 45f * i, 0f);
			all[i].GetComponent<BoxCollider>().size = new Vector3(200f, 40f, 1f);
		}
		return panel;
	}

	static GameObject[] Labels(GameObject panel, int count)
	{
		return Enumerable.Range(0, count).Select(i => panel.transform.Find("label" + i).gameObject).ToArray();
	}
}

public class FindAndSeekTests : HiddenObjectTest
{
	static readonly string[] Names = { "fs_anchor", "fs_bell", "fs_compass", "fs_dice", "fs_old_key", "fs_lamp", "fs_map", "fs_rope" };

	readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();

	/// <summary>The bulletin board as its scene holds it: the round, its objects, and the scene's own script.</summary>
	Action Board(int toFind, params string[] mandatory)
	{
		return () =>
		{
			GameObject root = new GameObject("sub_bulletinBoard");
			FindAndSeekScene round = root.AddComponent<FindAndSeekScene>();
			round.OurSceneName = Scene.sub_bulletinBoard;
			round.numObjectsToFind = toFind;
			objects.Clear();
			for (int i = 0; i < Names.Length; i++)
			{
				objects[Names[i]] = Item<FindAndSeekObject>(root, Names[i], -520f + 150f * i, 100f).gameObject;
			}
			round.MandatoryItems = mandatory.Select(name => objects[name].GetComponent<FindAndSeekObject>()).ToList();
			sub_bullitinBoard board = root.AddComponent<sub_bullitinBoard>();
			board.trunkPaper = Child(root, "trunkPaper", 0f, -150f);
			board.trunkCodeTextMesh = Child(root, "trunkCode", 200f, -150f).AddComponent<TextMesh>();
			board.codeGameObject = board.trunkCodeTextMesh.gameObject;
			board.codeFader = Child(root, "codeFader", 200f, -150f);
		};
	}

	static GameObject[] Labels()
	{
		return FindAndSeekScene.Instance.FindAndSeekHUD.findAndSeekGameObjects;
	}

	static string[] Shown()
	{
		return Labels().Select(TextOf).ToArray();
	}

	/// <summary>The objects still to find, in the order the list shows them, as saved.</summary>
	static string[] Remaining()
	{
		return Saved(Scene.sub_bulletinBoard).getValue("REMAININ_SCENE_OBJECTS").Split(':');
	}

	/// <summary>How the list shows an object's name.</summary>
	static string Display(string name)
	{
		return name.Substring(3).Replace('_', ' ');
	}

	static GameObject LabelOf(string name)
	{
		return Labels().Single(label => label.name == name);
	}

	[Fact]
	public void FoundObjectsFlyToTheirNamesAndTheLastOneFinishesTheBoard()
	{
		Play(Scene.sub_bulletinBoard, Board(7, "fs_old_key"));

		// Six of the seven chosen are listed, the mandatory one first.
		string[] chosen = Remaining();
		Assert.Equal(7, chosen.Length);
		Assert.Contains("fs_old_key", chosen);
		Assert.Equal("old key", Shown()[0]);
		Assert.Equal(chosen.Take(6).Select(Display), Shown());

		// Touching a name shows that object's silhouette.
		TapOn(LabelOf(chosen[1]));
		Assert.Equal(chosen[1], Hud.getCurrentSceneObject().name);

		GameObject keyLabel = LabelOf("fs_old_key");
		Vector2 nameOnScreen = OnHudScreen(keyLabel.collider.bounds.center);
		AssertSamePoint(nameOnScreen, Collect(objects["fs_old_key"]));
		Engine.Run(1.5f);
		// The seventh takes the freed place; the find is saved.
		Assert.Equal(Display(chosen[6]), TextOf(keyLabel));
		Assert.Equal(chosen.Skip(1), Remaining());

		foreach (string name in chosen.Skip(1))
		{
			Assert.Equal("", Message());
			Collect(objects[name]);
		}

		// The scene's own script gets FindAndSeekFinished.
		Assert.Equal(new[] { "" }, Remaining());
		Assert.Equal("Collect the TRUNK", Message());
		Assert.NotNull(GameObject.Find("trunkPaper").GetComponent<CollectibleInventoryItem>());
		Assert.True(Unlocked(AchievementSystem.ACHIEVEMENT_TYPE.I_SOUGHT_AND_FOUND));
		Assert.True(Unlocked(AchievementSystem.ACHIEVEMENT_TYPE.I_FOUND_I_SOUGHT_I_CONQUERED));
		AssertNoExceptions();
	}

	[Fact]
	public void TheChoiceKeepsTheMandatoryObjectsAndLeavesTheOthersInPlace()
	{
		Play(Scene.sub_bulletinBoard, Board(2, "fs_lamp", "fs_map"));

		Assert.Equal(new[] { "map", "lamp", "", "", "", "" }, Shown());
		foreach (string name in Names.Except(new[] { "fs_lamp", "fs_map" }))
		{
			// Left in the scene, but nothing to touch.
			Assert.False(objects[name] == null);
			Assert.True(objects[name].collider == null);
		}
	}

	[Fact]
	public void TheNextLaunchRestoresTheSameListAndAFinishedBoardFinishesAtOnce()
	{
		Play(Scene.sub_bulletinBoard, Board(3));
		string[] chosen = Remaining();
		Collect(objects[chosen[0]]);

		Relaunch(Scene.sub_bulletinBoard, Board(3));
		Assert.Equal(chosen.Skip(1).Select(Display).Concat(new[] { "", "", "", "" }), Shown());
		Assert.True(objects[chosen[0]] == null);
		Assert.Equal(5, objects.Values.Count(o => o != null && o.GetComponent<FindAndSeekObject>() == null));
		Collect(objects[chosen[1]]);
		Collect(objects[chosen[2]]);
		Assert.Equal("Collect the TRUNK", Message());

		Relaunch(Scene.sub_bulletinBoard, Board(3));
		Assert.Equal("Collect the TRUNK", Message());
		Assert.All(Shown(), text => Assert.Equal("", text));
		AssertNoExceptions();
	}
}
