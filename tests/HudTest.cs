using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game as it stands before a level is loaded: the boot scene's objects with the boot sequence
/// stopped once the achievements are set up, and the phone HUD scene registered for SceneManager.
/// The HUD sits at x 5000 under its own camera, one world unit to a pixel; its buttons keep to the
/// top row (y 370) and its bars to the bottom, so a scene's buttons stay between them.
/// Shared by the level, puzzle and story tests.
/// </summary>
public abstract class HudTest : GameTest
{
	protected const float Z = 10f;

	/// <summary>Boot until the achievements are set up (as it stands before the menu), then stopped.</summary>
	protected static void StartGame(bool premium = false)
	{
		// The store's own answer for a bought full version: a test's own call.
		Device.Answers["isPremiumVersion"] = premium;
		BootScene.Build();
		Assert.True(Engine.RunUntil(() => AchievementSystem.Instance.isIntialized(), 10f));
		Bootloader.Instance.StopAllCoroutines();
		Engine.RegisterScene("HUD_phone", BuildHud);
	}

	/// <summary>A touchable object, 60 units square unless told.</summary>
	protected static GameObject Touchable(GameObject parent, string name, float x, float y, float size = 60)
	{
		GameObject go = Child(parent, name, x, y);
		go.AddComponent<BoxCollider>().size = new Vector3(size, size, 1);
		return go;
	}

	/// <summary>What the magnifier sends when an inventory item is let go over a collider.</summary>
	protected static ItemMagnifier.ItemMagnifierHit Hit(string item, string colliderName = "")
	{
		ItemMagnifier.ItemMagnifierHit hit = new ItemMagnifier.ItemMagnifierHit();
		hit.item = new GameObject(item).AddComponent<InventoryItem>();
		hit.colliderName = colliderName;
		return hit;
	}

	/// <summary>An Animation holding clips of half a second; the first is its default clip.</summary>
	protected static Animation Anim(GameObject parent, string name, params string[] clips)
	{
		Animation anim = Child(parent, name).AddComponent<Animation>();
		foreach (string clip in clips.DefaultIfEmpty(name))
		{
			anim.AddClip(new AnimationClip { name = clip, length = 0.5f }, clip);
		}
		anim.clip = anim.GetClip(clips.DefaultIfEmpty(name).First());
		return anim;
	}

	/// <summary>The phone HUD scene: its camera, buttons, bars and mounts, the inventory bar and the journal's indicator.</summary>
	static void BuildHud()
	{
		GameObject go = new GameObject("HUD_phone");
		go.layer = LayerMask.NameToLayer("HUD");
		go.transform.position = new Vector3(5000, 0, 0);
		Camera hudCamera = Child(go, "HUDCamera").AddComponent<Camera>();
		hudCamera.transform.localPosition = new Vector3(0, 0, -Z);
		hudCamera.tag = "HUDCamera";
		hudCamera.cullingMask = 1 << go.layer;
		hudCamera.depth = 1;
		hudCamera.orthographicSize = 384;
		Child(go, "FlyCamera").AddComponent<Camera>().cullingMask = 0;
		HUD hud = go.AddComponent<HUD>();
		hud.inGameOptionsMenu = Child(go, "options").AddComponent<InGameOptions>();
		GameObject message = Child(go, "message");
		message.AddComponent<TextMesh>();
		hud.specialMessage = message.AddComponent<TextProcessor>();
		hud.hintsLeftText = Child(go, "hintsLeft").AddComponent<TextMesh>();
		hud.hintCharger = Child(go, "hintCharger");
		hud.hintChargeBar = Child(hud.hintCharger, "bar").AddComponent<MeshRenderer>();
		hud.hintButton = Touchable(go, "btn_hint", 500, 370, 40).AddComponent<GUIButton>();
		hud.lookCloserButton = Touchable(go, "btn_lookclose", 400, 370, 40).AddComponent<GUIButton>();
		hud.backButton = Touchable(go, "btn_back", -500, 370, 40).AddComponent<GUIButton>().gameObject;
		hud.logBookButton = Touchable(go, "btn_logbook", 300, 370, 40).AddComponent<GUIButton>().gameObject;
		hud.hideToggle = Touchable(go, "btn_Show", 0, -370, 40).AddComponent<GUIToggleButton>();
		hud.inventoryToggle = Touchable(go, "btn_inventory", -400, -370, 40).AddComponent<GUIToggleButton>();
		hud.miniGameToggle = Touchable(go, "btn_minigame", -300, -370, 40).AddComponent<GUIToggleButton>();
		hud.bottomSectionAnimator = Anim(go, "bottomSection");
		hud.middleBar = Child(go, "middleBar").transform;
		hud.middleBarMountOpen = Child(go, "middleOpen", 0, -300).transform;
		hud.middleBarMountClosed = Child(go, "middleClosed", 0, -400).transform;
		GameObject inventory = Child(hud.middleBar.gameObject, "inventory");
		hud.inventory = inventory.transform;
		hud.inventoryMountOpen = Child(go, "inventoryOpen", 0, -300).transform;
		hud.inventoryMountClosed = Child(go, "inventoryClosed", 0, -400).transform;
		InventoryManager items = inventory.AddComponent<InventoryManager>();
		items.leftEdge = Child(inventory, "leftEdge", -300, 0).transform;
		items.rightEdge = Child(inventory, "rightEdge", 300, 0).transform;
		items.objectRootMount = Child(inventory, "items").transform;
		items.leftArrow = Touchable(inventory, "leftArrow", -350, 0, 40);
		items.rightArrow = Touchable(inventory, "rightArrow", 350, 0, 40);
		items.leftArrowUp = Child(items.leftArrow, "up");
		items.leftArrowPress = Child(items.leftArrow, "press");
		items.rightArrowUp = Child(items.rightArrow, "up");
		items.rightArrowPress = Child(items.rightArrow, "press");
		LogIndicator log = Child(go, "logIndicator", 300, 370).AddComponent<LogIndicator>();
		GameObject entry = Child(log.gameObject, "entry");
		entry.AddComponent<MeshRenderer>();
		log.entryAnimator = entry.AddComponent<ImageAnimator>();
		log.entryAnimator.animations = new[] { new ImageAnimator.ImageAnimation { name = "logbook", frameCount = 15 } };
		log.bookmarkAnimation = Anim(log.gameObject, "bookmark");
		log.bookmarkAnimation.clip.length = 5f;
		log.endState = Child(log.gameObject, "end");
	}
}
