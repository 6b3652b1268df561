/*
 * Gives the in-game options and main-menu options tests a booted game. PlayTest registers builders
 * that create scene objects under the names the game loads, boots to the main menu, and moves
 * between scenes, waiting each time until GUIController accepts input again. BuildHud wires the
 * fields the HUD and its in-game options panel use. Both option panels build their sliders through
 * Slider, so both share one geometry: limits at x 100 and -100, with the knob at x = 100 - 200 ×
 * volume. InGameOptionsTests drives the panel inside NY_port. OptionsMenuTests builds the main
 * menu's close-ups and checks device calls recorded in Device.Calls. Taps are screen points
 * projected from world positions through a suitable camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game booted to its main menu and taken into scenes built as their scenes hold them, with
/// the phone HUD scene where the code loads one. Shared by the options, sound, language, camera
/// and stats tests.
/// </summary>
public abstract class PlayTest : GameTest
{
	protected PlayTest()
	{
		// Registered in the constructor, so every test, whatever scene it reaches, can build the
		// HUD whenever the game loads it.
		Engine.RegisterScene("HUD_phone", BuildHud);
	}

	/// <summary>Boots through the logos and videos to the main menu (a bare scene root unless given).</summary>
	protected static void BootToMenu(Action menu = null)
	{
		// The default builder is a bare Level(MainMenu). The 60-second limit leaves room for the
		// logos and videos that play before the menu.
		Engine.RegisterScene("MainMenu", menu ?? (() => Level(Scene.MainMenu)));
		Boot();
		Settle(Scene.MainMenu, 60f);
	}

	/// <summary>Travels to a level with the HUD, as a scene-change button does.</summary>
	protected static void GoTo(Scene scene, Action build = null)
	{
		// The builder is registered before OnLoadScene, so it is in place when the load asks for
		// the scene by name.
		Engine.RegisterScene(scene.ToString(), build ?? (() => Level(scene)));
		SceneManager.Instance.OnLoadScene(scene, false, true);
		Settle(scene);
	}

	/// <summary>Runs until the transition to scene has given the controls back, then a second more.</summary>
	protected static void Settle(Scene scene, float seconds = 30f)
	{
		// RunUntil returns false on timeout, which fails this assert, so a transition that never
		// completes stops the test here rather than at a later tap.
		Assert.True(Engine.RunUntil(() => SceneManager.Instance.currentScene == scene && GUIController.Instance.IsActive, seconds));
		Engine.Run(1f);
	}

	/// <summary>A scene's root, named after it, with the ambience its scene plays.</summary>
	protected static SceneRoot Level(Scene scene, AudioClip music = null)
	{
		SceneRoot root = Root<SceneRoot>(scene);
		// The default clip name is built from the scene, for example "music_NY_port".
		Child(root.gameObject, "ambience", Vector3.zero).AddComponent<AmbiencePlayer>().backgroundMusic = music ?? Clip("music_" + scene);
		return root;
	}

	protected static T Root<T>(Scene scene) where T : SceneRoot
	{
		// The object is named after the scene, so GameObject.Find and name-based lookups of the
		// scene root match it.
		T root = new GameObject(scene.ToString()).AddComponent<T>();
		root.OurSceneName = scene;
		// These lists are set to empty rather than left null, so code that reads them finds
		// nothing to process.
		root.AdditionalAdjacentScenes = new List<Scene>();
		root.AdjacentScenesToNotLoad = new List<Scene>();
		root.MaterialsToLocalize = new List<Material>();
		root.LocalizationDirectoryNames = new List<string>();
		return root;
	}

	protected static AudioClip Clip(string name, float length = 30f)
	{
		return new AudioClip { name = name, length = length };
	}

	/// <summary>The screen point of an object, through the deepest camera that draws it.</summary>
	protected new static Vector2 ScreenPoint(GameObject target)
	{
		Vector3 position = target.transform.position;
		// Cameras are tried from highest depth down. The first camera is taken whose culling mask
		// contains the object's layer and whose view depth of the object lies between its near and
		// far planes. First throws InvalidOperationException if no camera qualifies. An object on
		// the HUD layer resolves to HUDCamera, whose mask holds only that layer.
		Camera camera = Camera.allCameras.OrderByDescending(cam => cam.depth).First(cam =>
		{
			float z = cam.WorldToScreenPoint(position).z;
			// Shift binds tighter than &, so this tests the single bit for the object's layer
			// against the mask.
			return (cam.cullingMask & 1 << target.layer) != 0 && z > cam.nearClipPlane && z < cam.farClipPlane;
		});
		return camera.WorldToScreenPoint(position);
	}

	protected static void TapOn(string name)
	{
		// Finds by name. With two objects sharing a name, which one is found is not fixed, so
		// button names in the built scenes are kept unique.
		Tap(ScreenPoint(GameObject.Find(name)));
	}

	protected static bool Called(string method)
	{
		// True if the method was called at any point so far in the test, not only since the last
		// step.
		return Device.Calls.Any(call => call.Method == method);
	}

	/// <summary>
	/// The phone HUD scene: its camera on the HUD layer, placed as the scene camera is at home, the
	/// buttons, toggles, bars and inventory that the HUD wires up, and the in-game options panel.
	/// </summary>
	static void BuildHud()
	{
		GameObject go = new GameObject("HUD_phone");
		// The HUD camera's mask is built from this same layer number, so the root and the camera
		// agree on the layer.
		go.layer = LayerMask.NameToLayer("HUD");
		Camera hudCamera = Child(go, "HUDCamera", Vector3.zero).AddComponent<Camera>();
		hudCamera.tag = "HUDCamera";
		hudCamera.cullingMask = 1 << go.layer;
		hudCamera.depth = 1;
		// orthographicSize is half the view height, so 384 shows 768 world units vertically. That
		// covers the HUD's y coordinates from -450 to 350.
		hudCamera.orthographicSize = 384;
		GameObject flyCamera = Child(go, "FlyCamera", Vector3.zero);
		flyCamera.AddComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Fly");
		// Takes whichever camera is Camera.main at the moment the HUD scene is built.
		flyCamera.AddComponent<CopyCameraSettings>().cameraToCopy = Camera.main;
		KeepScreenPosition corner = Child(go, "corner", Vector3.zero).AddComponent<KeepScreenPosition>();
		corner.screenOffset = new Vector2(-50, 40);
		corner.startZPos = 7;
		HUD hud = go.AddComponent<HUD>();
		hud.hudMaterialsToLocalize = new List<Material>();
		hud.hudMaterialsLocations = new List<string>();
		hud.specialMessage = Label(go, "specialMessage", new Vector3(0, 300, 10));
		hud.hintsLeftText = Child(go, "hintsLeft", new Vector3(0, 250, 10)).AddComponent<TextMesh>();
		hud.hintCharger = Child(go, "hintCharger", Vector3.zero);
		hud.hintChargeBar = Child(hud.hintCharger, "bar", Vector3.zero).AddComponent<MeshRenderer>();
		hud.BadObjectNotice = Child(go, "BadObjectNotice", Vector3.zero);
		hud.silhouetteMount = Child(go, "silhouetteMount", Vector3.zero).transform;
		hud.minigameMount = Child(go, "minigameMount", Vector3.zero).transform;
		Button<GUIButton>(go, "btn_options", new Vector3(-550, 350, 10));
		hud.hintButton = Button<GUIButton>(go, "btn_hint", new Vector3(-450, 350, 10));
		hud.lookCloserButton = Button<GUIButton>(go, "btn_lookclose", new Vector3(-350, 350, 10));
		hud.backButton = Button<GUIButton>(go, "btn_back", new Vector3(-250, 350, 10)).gameObject;
		hud.logBookButton = Button<GUIButton>(go, "btn_logbook", new Vector3(-150, 350, 10)).gameObject;
		hud.hideToggle = Button<GUIToggleButton>(go, "btn_Show", new Vector3(-50, 350, 10));
		hud.middleBar = Child(go, "middleBar", new Vector3(0, -350, 10)).transform;
		hud.middleBarMountOpen = Child(go, "middleBarOpen", new Vector3(0, -350, 10)).transform;
		hud.middleBarMountClosed = Child(go, "middleBarClosed", new Vector3(0, -450, 10)).transform;
		GameObject bar = hud.middleBar.gameObject;
		// The inventory and minigame toggles are children of the middle bar, so their positions
		// are relative to it. Its open and closed mounts are at y -350 and -450.
		hud.inventoryToggle = Button<GUIToggleButton>(bar, "btn_inventory", new Vector3(-500, 0, 0));
		hud.miniGameToggle = Button<GUIToggleButton>(bar, "btn_minigame", new Vector3(-450, 0, 0));
		hud.inventoryMountOpen = Child(bar, "inventoryOpen", Vector3.zero).transform;
		hud.inventoryMountClosed = Child(bar, "inventoryClosed", new Vector3(0, -100, 0)).transform;
		GameObject inventory = Child(bar, "inventory", Vector3.zero);
		hud.inventory = inventory.transform;
		InventoryManager items = inventory.AddComponent<InventoryManager>();
		items.leftEdge = Child(inventory, "leftEdge", new Vector3(-300, 0, 0)).transform;
		items.rightEdge = Child(inventory, "rightEdge", new Vector3(300, 0, 0)).transform;
		items.objectRootMount = Child(inventory, "items", Vector3.zero).transform;
		items.leftArrow = Button<BoxCollider>(inventory, "leftArrow", new Vector3(-350, 0, 0)).gameObject;
		items.rightArrow = Button<BoxCollider>(inventory, "rightArrow", new Vector3(350, 0, 0)).gameObject;
		items.leftArrowUp = Child(items.leftArrow, "up", Vector3.zero);
		items.leftArrowPress = Child(items.leftArrow, "press", Vector3.zero);
		items.rightArrowUp = Child(items.rightArrow, "up", Vector3.zero);
		items.rightArrowPress = Child(items.rightArrow, "press", Vector3.zero);
		Child(go, "logIndicator", Vector3.zero).AddComponent<LogIndicator>();

		GameObject panel = Child(go, "InGameOptions", Vector3.zero);
		InGameOptions options = panel.AddComponent<InGameOptions>();
		hud.inGameOptionsMenu = options;
		string[] buttons = { "btn_help", "btn_done", "btn_menu", "btn_guide", "btn_TellAFriend", "btn_achievements" };
		// With i = 0 to 5, the buttons sit at x -300, -180, -60, 60, 180 and 300, at y 150.
		for (int i = 0; i < buttons.Length; i++)
		{
			Button<GUIButton>(panel, buttons[i], new Vector3(-300 + 120 * i, 150, 5));
		}
		// The music slider is at y 0 and the effects slider at y -100. Each gets its own track,
		// knob and bar through the out parameters.
		Slider(panel, "music", 0, out options.musicCollider, out options.musicSlider, out options.musicChargebar);
		Slider(panel, "effects", -100, out options.effectsCollider, out options.effectsSlider, out options.effectsChargebar);
		// Full volume lies toward the right limit, at the smaller x.
		options.leftLimit = Child(panel, "leftLimit", new Vector3(100, 0, 5)).transform;
		options.rightLimit = Child(panel, "rightLimit", new Vector3(-100, 0, 5)).transform;
	}

	/// <summary>A volume slider: its track, knob and charge bar, between limits at x 100 and -100.</summary>
	protected static void Slider(GameObject panel, string name, float y, out Collider track, out Transform knob, out Renderer chargebar)
	{
		BoxCollider box = Child(panel, name, new Vector3(0, y, 5)).AddComponent<BoxCollider>();
		// The track is 260 wide, spanning x -130 to 130, which reaches past both limits. A touch
		// at x -120 therefore still lands on the track.
		box.size = new Vector3(260, 20, 1);
		track = box;
		// The knob (z 4), track (z 5) and bar (z 6) are at separate depths at the same x and y.
		knob = Child(panel, name + "Knob", new Vector3(0, y, 4)).transform;
		chargebar = Child(panel, name + "Bar", new Vector3(0, y, 6)).AddComponent<MeshRenderer>();
	}
}

public class InGameOptionsTests : PlayTest
{
	static GameObject Panel
	{
		// Reached through HUD.Instance, so this throws until the HUD scene has been built and its
		// instance set.
		get { return HUD.Instance.inGameOptionsMenu.gameObject; }
	}

	/// <summary>A touch on a slider's track at a world x, held and lifted.</summary>
	static void Slide(string track, float x)
	{
		// Keeps the track's y and z and replaces only x, then projects through Camera.main. Tap
		// and the drag it simulates act at that one point.
		Vector3 at = GameObject.Find(track).transform.position;
		at.x = x;
		Tap(Camera.main.WorldToScreenPoint(at));
	}

	[Fact]
	public void TheSlidersSetAndSaveBothVolumesAndTheMenuButtonGoesToTheMainMenu()
	{
		BootToMenu();
		GoTo(Scene.NY_port);
		Assert.False(Panel.activeSelf);

		TapOn("btn_options");
		Assert.True(Panel.activeSelf);
		Assert.True(Called("logOptionsShown"));
		// The knobs sit at the stored volume, 0.7 at first: 100 - 200 * 0.7.
		Assert.Equal(-40f, GameObject.Find("musicKnob").transform.position.x, 3);
		Assert.Equal(-40f, GameObject.Find("effectsKnob").transform.position.x, 3);

		// x 50 maps to (100 - 50) / 200 = 0.25. The effects touch at x -120 lies past the right
		// limit at -100, and the test expects it to clamp to full volume, 1.
		Slide("music", 50);
		Slide("effects", -120);

		SoundManager sound = SoundManager.Instance;
		Assert.Equal(0.25f, sound.getMusicVolume(), 3);
		Assert.Equal(0.25f, sound.musicAudio.volume, 3);
		Assert.Equal(50f, GameObject.Find("musicKnob").transform.position.x, 3);
		// For a music volume of 0.25, the test expects the bar's texture offset to be 0.375.
		Assert.Equal(0.375f, GameObject.Find("musicBar").renderer.material.mainTextureOffset.x, 3);
		Assert.Equal(1f, sound.GetEffectsVolume());
		// The effects volume is expected to reach AudioListener.volume, while the music volume
		// goes to the music source.
		Assert.Equal(1f, AudioListener.volume);
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("musicVolume"), 3);
		Assert.Equal(1f, PlayerPrefs.GetFloat("effectsVolume"));

		// Menu is expected to close the panel first and then travel; Settle waits for the main
		// menu.
		TapOn("btn_menu");
		Assert.False(Panel.activeSelf);
		Settle(Scene.MainMenu);
	}

	[Theory]
	[InlineData("btn_help", Scene.M2_tutorial, true)]
	[InlineData("btn_menu", Scene.MainMenu, true)]
	[InlineData("btn_guide", Scene.StrategyGuide, false)]
	[InlineData("btn_achievements", Scene.LocalAchievements, false)]
	public void ALeavingButtonWaitsForFlyingObjectsAndSaysWhy(string button, Scene to, bool closesFirst)
	{
		BootToMenu();
		GoTo(Scene.NY_port);
		// The destination builder is registered up front, so the second tap, once allowed, can
		// load the scene.
		Engine.RegisterScene(to.ToString(), () => Level(to));
		TapOn("btn_options");
		// Marks an object in flight. While this holds, the leaving button shows the can't-leave
		// popup instead of changing scenes.
		SceneObject.ObjectFlyStarted();

		TapOn(button);

		Assert.Equal(SceneObject.GetCurrentCantLeaveMessage(), GameObject.Find("popupText(Clone)").GetComponentInChildren<TextMesh>().text);
		Assert.Equal(!closesFirst, Panel.activeSelf);
		// Three seconds later the scene has still not changed, so the refusal does not turn into a
		// delayed leave.
		Engine.Run(3f);
		Assert.Equal(Scene.NY_port, SceneManager.Instance.currentScene);

		// Once the flight finishes, the panel is reopened, because it may have closed on the first
		// tap. The same button then leads to the destination.
		SceneObject.ObjectFlyFinished();
		TapOn("btn_options");
		TapOn(button);
		Settle(to);
	}
}

/// <summary>The main menu's options, about and rate close-ups, and the credits, as their scenes hold them.</summary>
public class OptionsMenuTests : PlayTest
{
	static void BootToMainMenu()
	{
		// All three close-up builders are registered before the boot, so the main menu can load
		// its vignettes under these names.
		Engine.RegisterScene("Options", BuildOptions);
		Engine.RegisterScene("About", BuildAbout);
		Engine.RegisterScene("SneakPeek", () => CloseUp<RateMenu>("SneakPeek", "btn_rate", "btn_close"));
		BootToMenu(BuildMainMenu);
		// Waits until the main menu has loaded all its vignettes. FindObjectOfType returns null
		// before the menu exists, which would throw on the field access, so the boot above must
		// have built it.
		Assert.True(Engine.RunUntil(() => (UnityEngine.Object.FindObjectOfType(typeof(MainMenu)) as MainMenu).allVignettesLoaded));
	}

	static void BuildMainMenu()
	{
		MainMenu menu = Root<MainMenu>(Scene.MainMenu);
		GameObject go = menu.gameObject;
		// These three vignettes are the ones the menu loads. The SneakPeek close-up is a RateMenu.
		menu.vignettes = new List<Vignette> { Vignette.Options, Vignette.About, Vignette.SneakPeek };
		menu.RateButtonItems = new List<GameObject>();
		menu.FreeGamesItesm = new List<GameObject>();
		menu.appleDemoBuildHiddenObjects = new List<GameObject>();
		menu.lastUserNameText = Label(go, "txt_welcome", new Vector3(0, 300, 10));
		menu.titleRenderer = Child(go, "title", new Vector3(0, 200, 10)).AddComponent<MeshRenderer>();
		menu.cheatModeButton = Button<GUIButton>(go, "btn_cheatmode", new Vector3(-300, 0, 10));
		menu.resetDataButton = Button<GUIButton>(go, "btn_resetdata", new Vector3(-200, 0, 10));
		Button<GUIButton>(go, "btn_sneakpeek", new Vector3(200, 0, 10));
		// The options button sits under _nav and opens the Options vignette through
		// VignetteShowButton rather than a scene change.
		Button<VignetteShowButton>(Child(go, "_nav", Vector3.zero), "btn_options", new Vector3(-200, 200, 10)).vignette = Vignette.Options;
		Child(go, "ambience", Vector3.zero).AddComponent<AmbiencePlayer>().backgroundMusic = Clip("music_MainMenu");
	}

	/// <summary>A close-up's root with its own camera and a row of buttons.</summary>
	static T CloseUp<T>(string name, params string[] buttons) where T : VignetteRoot
	{
		T vignette = new GameObject(name).AddComponent<T>();
		vignette.MaterialsToLocalize = new List<Material>();
		vignette.LocalizationDirectoryNames = new List<string>();
		// Each close-up has its own camera at z -10 with depth 2. PlayTest.ScreenPoint tries
		// higher depths first, so taps on close-up buttons reach this camera first.
		Camera camera = Child(vignette.gameObject, "camera", new Vector3(0, 0, -10)).AddComponent<Camera>();
		camera.depth = 2;
		camera.orthographicSize = 384;
		for (int i = 0; i < buttons.Length; i++)
		{
			// Buttons run along y -200 at x -300 + 100 × i, so Options' six buttons land at x -300
			// to 200.
			Button<GUIButton>(vignette.gameObject, buttons[i], new Vector3(-300 + 100 * i, -200, 0));
		}
		return vignette;
	}

	static void BuildOptions()
	{
		OptionsMenu options = CloseUp<OptionsMenu>("Options", "btn_about", "btn_credits", "btn_support", "btn_help", "btn_done", "btn_TellAFriend");
		GameObject go = options.gameObject;
		Slider(go, "music", 0, out options.musicCollider, out options.musicSlider, out options.musicChargebar);
		Slider(go, "effects", -100, out options.effectsCollider, out options.effectsSlider, out options.effectsChargebar);
		// The same limits as the in-game panel, so the same knob arithmetic applies in both tests.
		options.leftLimit = Child(go, "leftLimit", new Vector3(100, 0, 5)).transform;
		options.rightLimit = Child(go, "rightLimit", new Vector3(-100, 0, 5)).transform;
	}

	static void BuildAbout()
	{
		AboutMenu about = CloseUp<AboutMenu>("About", "btn_privacy", "btn_terms", "btn_close");
		about.versionText = Label(about.gameObject, "txt_version", new Vector3(0, 100, 0)).gameObject;
		// Given this template and Version_text's "1.4", the test expects txt_version to read "V
		// 1.4" once About is open.
		about.versionText.GetComponent<TextMesh>().text = "Version v %%%";
		Child(about.gameObject, "Version_text", new Vector3(0, 50, 0)).AddComponent<TextMesh>().text = "1.4";
	}

	static bool Open(string vignette)
	{
		// GameObject.Find returns only active objects, so a vignette that is hidden or destroyed
		// counts as closed.
		return GameObject.Find(vignette) != null;
	}

	static int LastIndex(string method)
	{
		// List.FindLastIndex returns -1 when the method was never called, so the ordering checks
		// in the credits test still compare correctly.
		return Device.Calls.FindLastIndex(call => call.Method == method);
	}

	static Device.Call Last(string method)
	{
		// Last throws InvalidOperationException if the method was never called, which fails the
		// test.
		return Device.Calls.Last(call => call.Method == method);
	}

	[Fact]
	public void OptionsShowTheSavedVolumesAndAboutShowsTheVersionThenLeadsBack()
	{
		// Volumes are stored before the boot, so the options panel reads them when it opens. The
		// music volume of 0.25 gives knob x 100 - 200 × 0.25 = 50.
		PlayerPrefs.SetFloat("musicVolume", 0.25f);
		PlayerPrefs.SetFloat("effectsVolume", 0.02f);
		BootToMainMenu();

		TapOn("btn_options");
		Assert.True(Open("Options"));
		Assert.True(Called("logOptionsShown"));
		Assert.True(Called("removeAd"));
		// 100 - 200 * volume; a saved level under 0.05 counts as silence.
		Assert.Equal(50f, GameObject.Find("musicKnob").transform.position.x, 3);
		// Effects at 0.02 lies under 0.05 and counts as silence, so the knob sits at the left
		// limit: 100 - 200 × 0 = 100.
		Assert.Equal(100f, GameObject.Find("effectsKnob").transform.position.x, 3);

		TapOn("btn_about");
		Assert.False(Open("Options"));
		Assert.True(Open("About"));
		Assert.Equal("V 1.4", GameObject.Find("txt_version").GetComponent<TextMesh>().text);
		TapOn("btn_privacy");
		TapOn("btn_terms");
		Assert.True(Called("showPrivacyPolicy"));
		Assert.True(Called("showTermsOfUse"));

		TapOn("btn_close");
		Assert.False(Open("About"));
		Assert.True(Open("Options"));
	}

	[Fact]
	public void TheMusicSliderSetsTheMusicVolume()
	{
		BootToMainMenu();
		TapOn("btn_options");

		// TapOn projects the track's own position, x 0, which maps to (100 - 0) / 200 = 0.5.
		TapOn("music");

		Assert.Equal(0.5f, SoundManager.Instance.getMusicVolume(), 3);
		Assert.Equal(0f, GameObject.Find("musicKnob").transform.position.x, 3);
	}

	[Fact]
	public void SupportAndTellAFriendGoToTheDeviceAndHelpOpensTheTutorial()
	{
		BootToMainMenu();
		Engine.RegisterScene("M2_tutorial", () => Level(Scene.M2_tutorial));
		TapOn("btn_options");

		TapOn("btn_support");
		TapOn("btn_TellAFriend");

		// Support is called with one argument, the language code "EN".
		Assert.Equal(new object[] { "EN" }, Last("showSupport").Args);
		object[] email = Last("openEmailClient").Args;
		// Argument 1 of the email call is the subject and argument 2 the HTML body. Both are
		// expected to name the platform string returned by LORVOZALib.
		string platform = LORVOZALib.getPlatformString();
		Assert.EndsWith(" for your " + platform, (string)email[1]);
		Assert.StartsWith("Hey!<br/><br/>", (string)email[2]);
		Assert.Contains(">Tap the link to get it for your " + platform + ".</a>", (string)email[2]);
		Assert.True(Called("logTellAFriendTapped"));
		TapOn("btn_help");
		Settle(Scene.M2_tutorial);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void DoneClosesTheOptionsAndBringsTheAdBackFromTheSeventhLaunch(bool seventhLaunch)
	{
		if (seventhLaunch)
		{
			// A stored launch count of 5 before the boot is the case in which the test expects
			// Done to show an ad.
			PlayerPrefs.SetInt("LAUNCH_NUMBER", 5);
		}
		BootToMainMenu();
		TapOn("btn_options");
		// Counted after the options open, so ad calls made during the boot do not enter the
		// difference.
		int adsBefore = Device.Calls.Count(call => call.Method == "showAd");

		TapOn("btn_done");

		Assert.False(Open("Options"));
		Assert.Equal(seventhLaunch ? 1 : 0, Device.Calls.Count(call => call.Method == "showAd") - adsBefore);
	}

	[Fact]
	public void TheCreditsRunThenPlayTheClosingVideoThenReturnToTheMainMenu()
	{
		BootToMainMenu();
		Engine.RegisterScene("EndCredits", () => Root<CreditsPage>(Scene.EndCredits));
		TapOn("btn_options");

		TapOn("btn_credits");
		Settle(Scene.EndCredits);

		// The credits precache the closing video as soon as they start.
		Assert.Equal(new object[] { "post_credits_HD.mp4" }, Last("precacheVideo").Args);
		Engine.Run(30f);
		// After 30 seconds the video has been precached but not played since. The -1 returned when
		// it was never played keeps this comparison true, and the scene is still the credits.
		Assert.True(LastIndex("playPrecachedVideo") < LastIndex("precacheVideo"));
		Assert.Equal(Scene.EndCredits, SceneManager.Instance.currentScene);
		Settle(Scene.MainMenu);
		// The final wait sees the video played after its precache and then the return to the main
		// menu.
		Assert.True(LastIndex("playPrecachedVideo") > LastIndex("precacheVideo"));
	}

	[Theory]
	[InlineData("btn_rate", "mainMenuRateRequested")]
	[InlineData("btn_close", "mainMenuRateCancelledEvent")]
	public void TheSneakPeekAsksUnratedPlayersToRateAndEitherAnswerClosesIt(string button, string reported)
	{
		BootToMainMenu();

		TapOn("btn_sneakpeek");
		Assert.True(Open("SneakPeek"));
		// Opening the close-up is reported before either answer is given.
		Assert.True(Called("mainMenuRateOpened"));

		// Rate and close each report their own event, and both close the close-up.
		TapOn(button);

		Assert.True(Called(reported));
		Assert.False(Open("SneakPeek"));
	}
}
