using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The inventory: a touched item flies into the bar and is saved; an item dragged from the bar onto
/// the object that takes it is used up, onto its partner it combines, anywhere else it flies back.
/// The scene and HUD builders here are shared with TouchControlTests and HintTests; the HUD also
/// with TravelTests, VignetteTests and MainMenuTests.
/// </summary>
public class InventoryTests : GameTest
{
	/// <summary>Records the messages that reach its object, with their argument.</summary>
	public class Probe : MonoBehaviour
	{
		public List<KeyValuePair<string, object>> Heard = new List<KeyValuePair<string, object>>();

		public object[] All(string message)
		{
			return Heard.Where(h => h.Key == message).Select(h => h.Value).ToArray();
		}

		void Hear(string message, object value) { Heard.Add(new KeyValuePair<string, object>(message, value)); }

		void OnGUIButtonPressed(GUIButton b) { Hear("OnGUIButtonPressed", b); }
		void OnGUIButtonClicked(GUIButton b) { Hear("OnGUIButtonClicked", b); }
		void OnGUIButtonToggle(GUIToggleButton b) { Hear("OnGUIButtonToggle", b); }
		void GUIKnobControlChanged(GUIKnobControl.GUIKnobEvent e) { Hear("GUIKnobControlChanged", e); }
		void GUIKnobControlSet(GUIKnobControl.GUIKnobEvent e) { Hear("GUIKnobControlSet", e); }
		void SliderValueChanged(object e) { Hear("SliderValueChanged", e); }
		void SliderValueSet(object e) { Hear("SliderValueSet", e); }
		void TumblerValueChanged(GUITumbler.GUITumblerEvent e) { Hear("TumblerValueChanged", e); }
		void TumblerValueSet(GUITumbler.GUITumblerEvent e) { Hear("TumblerValueSet", e); }
		void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit hit) { Hear("OnItemMagnifierHit", hit.item.name + " on " + hit.colliderName); }
	}

	/// <summary>Where the HUD scene sits, out of the scene camera's sight.</summary>
	static readonly Vector3 HudOrigin = new Vector3(5000, 0, 0);

	/// <summary>The on, off and grey looks that buttons and toggles find among their children.</summary>
	internal static void Looks(GameObject control)
	{
		Child(control, "on");
		Child(control, "off");
		Child(control, "grey").SetActive(false);
	}

	/// <summary>
	/// The phone HUD scene: its own camera on the HUD layer, the buttons and toggles, the middle bar
	/// with the inventory bar (laid out towards -x, between its edges and arrows), the magnifier,
	/// combine and pairs-game HUD prefabs.
	/// </summary>
	internal static void RegisterHud()
	{
		Engine.RegisterScene("HUD_phone", () =>
		{
			GameObject go = new GameObject("HUD_phone");
			go.layer = LayerMask.NameToLayer("HUD");
			Camera hudCamera = Child(go, "HUDCamera", HudOrigin).AddComponent<Camera>();
			hudCamera.tag = "HUDCamera";
			hudCamera.cullingMask = 1 << go.layer;
			hudCamera.depth = 1;
			Child(go, "FlyCamera", HudOrigin).AddComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Fly");
			HUD hud = go.AddComponent<HUD>();
			hud.inGameOptionsMenu = Child(go, "InGameOptions").AddComponent<InGameOptions>();
			GameObject message = Child(go, "specialMessage");
			message.AddComponent<TextMesh>();
			hud.specialMessage = message.AddComponent<TextProcessor>();
			hud.hintsLeftText = Child(go, "hintsLeft").AddComponent<TextMesh>();
			hud.hintCharger = Child(go, "hintCharger");
			hud.hintChargeBar = Child(hud.hintCharger, "bar").AddComponent<MeshRenderer>();
			hud.hintUseSound = new AudioClip { name = "hint_use" };
			hud.lastHintUseSound = new AudioClip { name = "hint_last" };
			hud.inventoryOpenSound = new AudioClip { name = "inventory_open" };
			hud.inventoryCloseSound = new AudioClip { name = "inventory_close" };
			hud.BadObjectNotice = Child(go, "BadObjectNotice");
			hud.silhouetteMount = Child(go, "silhouetteMount").transform;
			hud.minigameMount = Child(go, "minigameMount").transform;
			hud.matchPairHUD = Resources.Load("Prefabs/MatchPairHUD") as GameObject;
			hud.hintButton = Button<GUIButton>(go, "btn_hint", HudOrigin + new Vector3(6, 4, 10));
			hud.lookCloserButton = Button<GUIButton>(go, "btn_lookclose", HudOrigin + new Vector3(4, 4, 10));
			hud.backButton = Button<GUIButton>(go, "btn_back", HudOrigin + new Vector3(2, 4, 10)).gameObject;
			hud.logBookButton = Button<GUIButton>(go, "btn_logbook", HudOrigin + new Vector3(0, 4, 10)).gameObject;
			hud.hideToggle = Button<GUIToggleButton>(go, "btn_Show", HudOrigin + new Vector3(-2, 4, 10));
			hud.middleBarMountOpen = Child(go, "middleBarOpen", HudOrigin + new Vector3(0, -3, 10)).transform;
			hud.middleBarMountClosed = Child(go, "middleBarClosed", HudOrigin + new Vector3(0, -8, 10)).transform;
			GameObject middleBar = Child(go, "middleBar", hud.middleBarMountClosed.position);
			hud.middleBar = middleBar.transform;
			hud.inventoryToggle = Button<GUIToggleButton>(middleBar, "btn_inventory", new Vector3(7, 0, 0));
			hud.miniGameToggle = Button<GUIToggleButton>(middleBar, "btn_minigame", new Vector3(6, 0, 0));
			hud.inventoryMountOpen = Child(middleBar, "inventoryOpen").transform;
			hud.inventoryMountClosed = Child(middleBar, "inventoryClosed", new Vector3(0, -3, 0)).transform;
			GameObject inventory = Child(middleBar, "inventory");
			hud.inventory = inventory.transform;
			InventoryManager bar = inventory.AddComponent<InventoryManager>();
			bar.leftEdge = Child(inventory, "leftEdge", new Vector3(4.5f, 0, 0)).transform;
			bar.rightEdge = Child(inventory, "rightEdge", new Vector3(-4.5f, 0, 0)).transform;
			bar.objectRootMount = Child(inventory, "items").transform;
			bar.leftArrow = Button<BoxCollider>(inventory, "leftArrow", new Vector3(5, 0, 0)).gameObject;
			bar.rightArrow = Button<BoxCollider>(inventory, "rightArrow", new Vector3(-5, 0, 0)).gameObject;
			bar.leftArrowUp = Child(bar.leftArrow, "up");
			bar.leftArrowPress = Child(bar.leftArrow, "press");
			bar.rightArrowUp = Child(bar.rightArrow, "up");
			bar.rightArrowPress = Child(bar.rightArrow, "press");
			bar.magnifierPrefab = Resources.Load("Prefabs/ItemMagnifier") as GameObject;
			bar.combineItemPrefab = Resources.Load("Prefabs/CombineItem") as GameObject;
			bar.combineItemPrefab.animation.clip = new AnimationClip { name = "combine", length = 1f };
			Child(go, "logIndicator").AddComponent<LogIndicator>();
		});
	}

	/// <summary>
	/// The boot scene's objects with the boot sequence stopped and the given items in the saved
	/// inventory; then SceneManager loads the scene that build makes (its root named after it, with a
	/// probe) with the HUD, and runs until the controls are back.
	/// </summary>
	internal static T StartScene<T>(Scene scene, Action<T> build, bool allowZooming = true, string[] inventory = null) where T : SceneRoot
	{
		RegisterHud();
		Engine.RegisterScene(scene.ToString(), () =>
		{
			GameObject go = new GameObject(scene.ToString());
			T root = go.AddComponent<T>();
			root.OurSceneName = scene;
			go.AddComponent<Probe>();
			build(root);
		});
		BootStopped();
		foreach (string item in inventory ?? new string[0])
		{
			StateManager.Instance.GetInventory().AddItem(item);
		}
		SceneManager.Instance.OnLoadScene(scene, false, true, allowZooming);
		Assert.True(Engine.RunUntil(() => GUIController.Instance.IsActive, 20f));
		// The middle bar pops open a second after the fade-in when the bar holds items.
		Engine.Run(2f);
		return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
	}

	static Vector2 finger;

	/// <summary>One finger down, for a frame.</summary>
	internal static void Press(Vector2 point)
	{
		finger = point;
		Input.SetTouches(new Touch(0, point, TouchPhase.Began));
		Engine.Frame();
	}

	/// <summary>The finger moves there and stays for half a second.</summary>
	internal static void MoveTo(Vector2 point)
	{
		finger = point;
		Input.SetTouches(new Touch(0, point, TouchPhase.Moved));
		Engine.Run(0.5f);
	}

	/// <summary>The finger is lifted where it is; controls that poll the drag see it within half a second.</summary>
	internal static void Lift()
	{
		LiftAt(finger);
	}

	/// <summary>The finger is lifted at that point, moving there in the same frame.</summary>
	internal static void LiftAt(Vector2 point)
	{
		finger = point;
		Input.SetTouches(new Touch(0, point, TouchPhase.Ended));
		Engine.Run(0.5f);
	}

	/// <summary>Two chapter 1 items that name each other in their prefabs and make result together.</summary>
	static void Partners(string a, string b, string result)
	{
		foreach (string[] pair in new[] { new[] { a, b }, new[] { b, a } })
		{
			InventoryItem item = ((GameObject)Resources.Load("Prefabs/Inventory/Chapter1/" + pair[0])).GetComponent<InventoryItem>();
			item.canCombineWithArr = new[] { pair[1] };
			item.combinedItemArr = new[] { result };
		}
	}

	static GameObject BarItem(string name)
	{
		return InventoryManager.Instance.GetItem(name).gameObject;
	}

	/// <summary>The saved inventory as the next launch reads it.</summary>
	static List<string> SavedInventory()
	{
		Engine.Reset();
		Boot();
		return StateManager.Instance.GetInventory().items;
	}

	static string[] Errors()
	{
		return Engine.Log.Where(line => line.StartsWith("Error")).ToArray();
	}

	[Fact]
	public void ATouchedItemFliesIntoTheBarAndIsSaved()
	{
		SceneRoot port = StartScene<SceneRoot>(Scene.NY_port, root =>
		{
			Button<CollectibleInventoryItem>(root.gameObject, "in_rope", new Vector3(200, 0, 10), 100);
		});

		TapOn(GameObject.Find("in_rope"));
		Assert.True(CollectibleInventoryItem.AreItemsFlying());
		Assert.True(Engine.RunUntil(() => InventoryManager.Instance.HasItem("in_rope"), 5f));
		Engine.Run(1f);

		Assert.Null(GameObject.Find("NY_port/in_rope"));
		Assert.False(SceneObject.AreThereFlyingObjects());
		Assert.False(HUD.Instance.IsHidingMiddleBar);
		Assert.True(Errors().Length == 0, string.Join("\n", Errors()));
		Assert.Equal(new[] { "in_rope" }, SavedInventory());
	}

	[Fact]
	public void AnItemDroppedOnTheObjectThatTakesItIsUsedThere()
	{
		SceneRoot port = StartScene<SceneRoot>(Scene.NY_port, root =>
		{
			Button<InteractiveObject>(root.gameObject, "bollard", new Vector3(-200, 0, 10), 100).interactsWith = "in_rope";
		}, inventory: new[] { "in_rope", "in_hook" });
		GameObject bollard = GameObject.Find("bollard");

		Press(ScreenPoint(BarItem("in_rope")));
		Assert.False(InventoryManager.Instance.HasItem("in_rope"));
		MoveTo(ScreenPoint(bollard));
		Lift();
		Engine.Run(2f);

		Assert.Equal(new object[] { "in_rope on bollard" }, port.GetComponent<Probe>().All("OnItemMagnifierHit"));
		Assert.Null(bollard.GetComponent<InteractiveObject>());
		Assert.False(InventoryManager.Instance.HasItem("in_rope"));
		Assert.True(Errors().Length == 0, string.Join("\n", Errors()));
		Assert.Equal(new[] { "in_hook" }, SavedInventory());
	}

	[Fact]
	public void TwoItemsThatNameEachOtherCombineIntoTheirResult()
	{
		Partners("in_rope", "in_hook", "in_grapple");
		StartScene<SceneRoot>(Scene.NY_port, root => { }, inventory: new[] { "in_rope", "in_hook" });

		Press(ScreenPoint(BarItem("in_rope")));
		MoveTo(ScreenPoint(BarItem("in_hook")));
		Lift();
		Assert.True(Engine.RunUntil(() => InventoryManager.Instance.HasItem("in_grapple"), 3f));
		Engine.Run(1f);

		Assert.Equal(new[] { "in_grapple" }, InventoryManager.Instance.InventoryItems.Select(i => i.name));
		Assert.True(Errors().Length == 0, string.Join("\n", Errors()));
		Assert.Equal(new[] { "in_grapple" }, SavedInventory());
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AnItemDroppedAnywhereElseFliesBackIntoTheBar(bool onADisabledTarget)
	{
		Partners("in_rope", "in_hook", "in_grapple");
		SceneRoot port = StartScene<SceneRoot>(Scene.NY_port, root =>
		{
			InteractiveObject bollard = Button<InteractiveObject>(root.gameObject, "bollard", new Vector3(-200, 0, 10), 100);
			bollard.interactsWith = "in_rope";
			bollard.disabled = true;
		}, inventory: new[] { "in_rope", "in_hook" });

		Press(ScreenPoint(BarItem("in_rope")));
		MoveTo(onADisabledTarget ? ScreenPoint(GameObject.Find("bollard")) : new Vector2(900, 500));
		Lift();
		Assert.True(FlyToInventory.AreItemsFlying());
		Assert.True(Engine.RunUntil(() => InventoryManager.Instance.HasItem("in_rope"), 3f));
		Engine.Run(1f);

		Assert.False(FlyToInventory.AreItemsFlying());
		Assert.False(SceneObject.AreThereFlyingObjects());
		Assert.Empty(port.GetComponent<Probe>().All("OnItemMagnifierHit"));
		Assert.NotNull(GameObject.Find("bollard").GetComponent<InteractiveObject>());
		Assert.True(Errors().Length == 0, string.Join("\n", Errors()));
		Assert.Equal(new[] { "in_rope", "in_hook" }, SavedInventory());
	}
}
