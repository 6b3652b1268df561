/*
 * Checks saving, profiles and the cheat menu through the game's own scripts. SaveTests writes
 * state through StateManager, then Relaunch resets the engine and rebuilds the boot scene, so its
 * asserts see only what PlayerPrefs kept. MenuTest builds the main menu, the profile chooser and
 * the cheat menu with every field their scripts use, built inactive and activated once wired.
 * ProfileTests and CheatMenuTests then tap through these menus via GUIController. Profiles are
 * kept as a tab-separated PROFILES list plus per-player keys prefixed with the player's name, such
 * as ExplorerInventory. Achievements are kept in their own state, which the tests expect reset and
 * profile deletion to leave intact.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
	/// <summary>A new launch: the engine starts over, the boot scene's StateManager wakes and loads.</summary>
	static StateManager Relaunch()
	{
		// Reset clears the engine's objects but not PlayerPrefs, so the StateManager built by
		// BootScene.Build loads whatever was saved before.
		Engine.Reset();
		BootScene.Build();
		return StateManager.Instance;
	}

	[Fact]
	public void ProgressSavedInPlayIsRestoredByTheNextLaunch()
	{
		Boot();
		StateManager state = StateManager.Instance;
		state.GetInventory().AddItem("wrench");
		state.GetScene("sub_Lounge").AddObject("doorOpen", "True");
		// The two flags are read back as needs-HUD and allows-zooming: true, false gives a scene
		// that needs the HUD and does not allow zooming.
		state.SetPreviousSceneLoadedState(Scene.NY_port, true, false);
		state.SetLastSceneLoadedState(Scene.sub_Lounge, true, false);
		state.SetLastSceneOpenVignette(Vignette.sub_radio);

		state = Relaunch();
		// No username was set, so the default profile name comes back.
		Assert.Equal("Explorer", state.CurrentUsername);
		Assert.Equal(new[] { "wrench" }, state.GetInventory().items);
		Assert.Equal("True", state.GetScene("sub_Lounge").getValue("doorOpen"));
		Assert.Equal(Scene.sub_Lounge, state.GetLastSceneVisited());
		Assert.True(state.GetLastSceneNeedsHud());
		Assert.False(state.GetLastSceneAllowsZooming());
		Assert.Equal(Vignette.sub_radio, state.GetLastSceneOpenVignette());
		Assert.Equal(Scene.NY_port, state.GetPreviousSceneVisited());
		Assert.True(state.GetPreviousSceneNeedsHud());
		Assert.Equal(1, state.CurrentChapter);
		// Saved per player, under the player's name.
		Assert.Equal(new[] { "wrench" }, JsonMapper.ToObject<InventoryState>(PlayerPrefs.GetString("ExplorerInventory")).items);
	}

	[Fact]
	public void ResetStartsANewGameAndKeepsTheAchievements()
	{
		Boot();
		StateManager state = StateManager.Instance;
		state.GetInventory().AddItem("wrench");
		state.GetScene("sub_Lounge").AddObject("doorOpen", "True");
		state.SetLastSceneLoadedState(Scene.sub_Lounge, true, false);
		// AddObjectNoSave changes only memory; SaveAchievements writes it, and the write must
		// happen before Reset for the value to survive the relaunch.
		state.GetAchievementState().AddObjectNoSave("FOUND_IT", "True");
		state.SaveAchievements();

		state.Reset();

		state = Relaunch();
		Assert.Empty(state.GetInventory().items);
		Assert.False(state.HasScene("sub_Lounge"));
		// After a reset the last scene is NY_newspaper, which allows zooming, and the previous
		// scene is MainMenu.
		Assert.Equal(Scene.NY_newspaper, state.GetLastSceneVisited());
		Assert.True(state.GetLastSceneAllowsZooming());
		Assert.Equal(Scene.MainMenu, state.GetPreviousSceneVisited());
		Assert.Equal("True", state.GetAchievementState().getValue("FOUND_IT"));
	}

	[Fact]
	public void TheNextChapterKeepsTheJournalStatsPremiumAndChapterStatesOnly()
	{
		Boot();
		PersistentLogBook logBook = PersistentLogBook.Instance;
		// A hint was used, so finishing the chapter earns no achievement.
		SceneManager.CumulativeStats.totalNumberOfHintsUsedInFindAndSeekInChapter = 1;
		SceneManager.Instance.currentScene = Scene.sub_EngineRoom;
		StateManager state = StateManager.Instance;
		state.GetInventory().AddItem("wrench");
		state.GetScene("sub_Lounge").AddObject("doorOpen", "True");
		// These four sections are expected to survive the chapter change, while inventory and
		// scene sections such as sub_Lounge are cleared.
		foreach (string kept in new[] { "CHAPTER1", "PREMIUM", "GESTURE_TUTORIAL_SCENE", "CUMULATIVE_STATS" })
		{
			state.GetScene(kept).AddObject("flag", "True");
		}
		logBook.SetFlag(PersistentLogBook.Tab.Entry, 2, true);
		logBook.SetFlag(PersistentLogBook.Tab.Objectives, 1, true);

		state.StartNextChapter();

		state = Relaunch();
		Assert.Empty(state.GetInventory().items);
		Assert.False(state.HasScene("sub_Lounge"));
		foreach (string kept in new[] { "CHAPTER1", "PREMIUM", "GESTURE_TUTORIAL_SCENE", "CUMULATIVE_STATS" })
		{
			Assert.Equal("True", state.GetScene(kept).getValue("flag"));
		}
		// Journal flags are saved one character per entry, f for clear and t for set. Setting
		// entry 2 alone gives "fft", while the objectives come back empty.
		Assert.Equal("fft", state.GetScene("logBookKey").getValue("entries"));
		Assert.Equal(string.Empty, state.GetScene("logBookKey").getValue("objectives"));
	}

	[Fact]
	public void AChapterStartedAfterTheHandOverDoesNotStartAgainAfterARelaunch()
	{
		Boot();
		SceneManager.CumulativeStats.totalNumberOfHintsUsedInFindAndSeekInChapter = 1;
		SceneManager.Instance.currentScene = Scene.cave_Hole;
		StateManager.Instance.StartNextChapter();
		SceneManager.Instance.currentScene = Scene.city_WindyCity;
		Chapter.Start();

		Relaunch();
		Engine.Frame();
		SceneManager.Instance.currentScene = Scene.city_WindyCity;
		Chapter.Start();

		// Device.Calls must hold no chapter-start event at the end. In particular the
		// Chapter.Start after the relaunch must not report the chapter again.
		Assert.DoesNotContain(Device.Calls, call => call.Method == "chapterStartEvent");
	}

	[Fact]
	public void MiniGameAndChapterRecordsGoToTheProfileInPlay()
	{
		Boot();
		SceneManager.Instance.currentScene = Scene.sub_engine_minigame;
		MiniGame.Start("engine");
		Chapter.Start();
		SceneManager.CumulativeStats.totalNumberOfHintsUsedInFindAndSeekInChapter = 1;

		// The username changes between start and completion. The test expects the completion
		// records under the profile current at completion, which is the one the relaunch loads.
		StateManager.Instance.CurrentUsername = "Anna";
		MiniGame.Complete("engine");
		Chapter.Complete();

		StateManager state = Relaunch();
		Assert.Equal("True", state.GetScene("MINIGAME").getValue("COMPLETEDengine"));
		Assert.Equal("True", state.GetScene("CHAPTERS").getValue("COMPLETED1"));
	}

	[Fact]
	public void StateJsonCarriesOnePlayersProgressToAnother()
	{
		Boot();
		StateManager state = StateManager.Instance;
		state.CurrentUsername = "Anna";
		state.GetInventory().AddItem("wrench");
		state.GetScene("sub_Lounge").AddObject("doorOpen", "True");
		state.SetPreviousSceneLoadedState(Scene.NY_port, true, false);
		state.SetLastSceneLoadedState(Scene.sub_Lounge, false, false);
		// The JSON is taken while the first player is current, then loaded into the newly named
		// player and saved under that name.
		string json = state.GetCurrentStateJson();

		state.CurrentUsername = "Bob";
		state.LoadCurrentStateJson(json);
		state.Save();
		Assert.Equal(Scene.NY_port, state.GetPreviousSceneVisited());

		// Without the optional sections the vignette is none and the previous scene stays as it was.
		Dictionary<string, string> lastOnly = JsonMapper.ToObject<Dictionary<string, string>>(json);
		lastOnly.Remove("LAST_SCENE_OPEN_VIGNETTE");
		lastOnly.Remove("PREVIOUS_SCENE_LOADED");
		lastOnly["LAST_SCENE_LOADED"] = Scene.NY_newspaper.ToString();
		state.SetLastSceneOpenVignette(Vignette.sub_radio);
		state.LoadCurrentStateJson(JsonMapper.ToJson(lastOnly));
		Assert.Equal(Vignette.None, state.GetLastSceneOpenVignette());
		Assert.Equal(Scene.NY_port, state.GetPreviousSceneVisited());
		Assert.Equal(Scene.NY_newspaper, state.GetLastSceneVisited());

		// Only the first load was followed by Save. The relaunch therefore shows sub_Lounge, not
		// the NY_newspaper from the second, unsaved load.
		state = Relaunch();
		Assert.Equal("Bob", state.CurrentUsername);
		Assert.Equal(new[] { "wrench" }, state.GetInventory().items);
		Assert.Equal("True", state.GetScene("sub_Lounge").getValue("doorOpen"));
		Assert.Equal(Scene.sub_Lounge, state.GetLastSceneVisited());
		// That first state was saved with the last scene not needing the HUD, so the relaunch
		// reports false.
		Assert.False(state.GetLastSceneNeedsHud());
	}
}

/// <summary>
/// The main menu with the profile chooser as its close-up view, and the cheat menu, built as their
/// scenes hold them; taps go through GUIController.
/// </summary>
public abstract class MenuTest : GameTest
{
	protected static MainMenu BootToMainMenu()
	{
		MainMenu menu = null;
		// menu stays null until the loader runs this builder, which is why the wait below checks
		// for null first.
		Engine.RegisterScene("MainMenu", () => menu = BuildMainMenu());
		Engine.RegisterScene("ChooseProfile", BuildChooseProfile);
		Boot();
		Assert.True(Engine.RunUntil(() => menu != null && menu.allVignettesLoaded && GUIController.Instance.IsActive, 60f));
		return menu;
	}

	protected static void TapOn(string name)
	{
		Vector3 position = GameObject.Find(name).transform.position;
		// Unlike PlayTest.TapOn, this ignores culling masks. It takes the highest-depth camera
		// whose near and far planes contain the object, so the profile chooser's camera, at depth
		// 1, wins while the chooser is open.
		Camera camera = Camera.allCameras.OrderByDescending(cam => cam.depth)
			.First(cam => { float z = cam.WorldToScreenPoint(position).z; return z > cam.nearClipPlane && z < cam.farClipPlane; });
		Tap(camera.WorldToScreenPoint(position));
	}

	protected static string TextOf(string name)
	{
		return GameObject.Find(name).GetComponent<TextMesh>().text;
	}

	static MainMenu BuildMainMenu()
	{
		GameObject root = new GameObject("MainMenu");
		MainMenu menu = root.AddComponent<MainMenu>();
		Lists(menu, Scene.MainMenu);
		menu.vignettes.Add(Vignette.ChooseProfile);
		menu.RateButtonItems = new List<GameObject>();
		menu.FreeGamesItesm = new List<GameObject>();
		menu.appleDemoBuildHiddenObjects = new List<GameObject>();
		menu.lastUserNameText = Label(root, "txt_welcome", new Vector3(0, 4, 10));
		menu.titleRenderer = Child(root, "title", new Vector3(0, 3, 10)).AddComponent<MeshRenderer>();
		menu.cheatModeButton = Button<GUIButton>(root, "btn_cheatmode", new Vector3(-4, 0, 10)).GetComponent<GUIButton>();
		menu.resetDataButton = Button<GUIButton>(root, "btn_resetdata", new Vector3(-2, 0, 10)).GetComponent<GUIButton>();
		GameObject nav = Child(root, "_nav", Vector3.zero);
		Button<VignetteShowButton>(nav, "btn_profiles", new Vector3(2, 0, 10)).GetComponent<VignetteShowButton>().vignette = Vignette.ChooseProfile;
		return menu;
	}

	static void BuildChooseProfile()
	{
		GameObject root = new GameObject("ChooseProfile");
		// The root is built inactive and activated at the end, so the menu's Awake and OnEnable
		// run only after every field below has been set.
		root.SetActive(false);
		ChooseProfileMenu menu = root.AddComponent<ChooseProfileMenu>();
		menu.MaterialsToLocalize = new List<Material>();
		menu.LocalizationDirectoryNames = new List<string>();
		Camera camera = Child(root, "camera", new Vector3(0, 0, -10)).AddComponent<Camera>();
		camera.depth = 1;
		menu.profileButtons = new GUIToggleButton[5];
		menu.profileDisplays = new TextMesh[5];
		for (int i = 0; i < 5; i++)
		{
			// The five slots step down from y 3 in steps of 1.5: 3, 1.5, 0, -1.5 and -3.
			float y = 3 - 1.5f * i;
			menu.profileButtons[i] = Button<GUIToggleButton>(root, "btn_profile" + i, new Vector3(-4, y, 0)).GetComponent<GUIToggleButton>();
			menu.profileDisplays[i] = Label(root, "txt_profile" + i, new Vector3(0, y, 0)).GetComponent<TextMesh>();
		}
		menu.newProfileButton = Button<GUIButton>(root, "btn_new", new Vector3(5, 3, 0)).GetComponent<GUIButton>();
		menu.deleteProfileButton = Button<GUIButton>(root, "btn_delete", new Vector3(5, 1.5f, 0)).GetComponent<GUIButton>();
		Button<GUIButton>(root, "btn_close", new Vector3(5, -3, 0));

		// The popups are prefabs: their parts sit in front of the menu.
		menu.newUserPopup = Resources.Load("Prefabs/NewUserPopup") as GameObject;
		// Resources.Load returns the prefab asset itself, so Place moves parts of that asset.
		// transform.Find returns null for a missing part, and the localPosition write then throws.
		Place(menu.newUserPopup, "field", new Vector3(0, 0, -1));
		Place(menu.newUserPopup, "btn_ok", new Vector3(-2, -2, -1));
		Place(menu.newUserPopup, "btn_cancel", new Vector3(2, -2, -1));
		menu.deleteUserPopup = Resources.Load("Prefabs/DeleteUserPopup") as GameObject;
		DeleteProfileConfirm confirm = menu.deleteUserPopup.GetComponent<DeleteProfileConfirm>();
		confirm.confirmText = menu.deleteUserPopup.transform.Find("confirm").gameObject;
		confirm.cancelText = menu.deleteUserPopup.transform.Find("keep").gameObject;
		Place(menu.deleteUserPopup, "btn_yes", new Vector3(-2, -2, -1));
		Place(menu.deleteUserPopup, "btn_no", new Vector3(2, -2, -1));
		root.SetActive(true);
	}

	protected static void BuildCheatMenu()
	{
		GameObject root = new GameObject("M3_cheatmode");
		root.SetActive(false);
		Lists(root.AddComponent<SceneRoot>(), Scene.M3_cheatmode);
		CheatMenuScript cheat = root.AddComponent<CheatMenuScript>();
		// The chapters and states come from this text asset. The tests expect two chapters: ten
		// Port states, one of them "Lounge with wrench", and two Beach states.
		cheat.cheatStates = Resources.Load("CheatStates") as TextAsset;
		cheat.chapterButton = Button<GUIButton>(root, "btn_chapters", new Vector3(-6, 4, 10)).GetComponent<GUIButton>();
		cheat.closeButton = Button<GUIButton>(root, "btn_close", new Vector3(6, 4, 10)).GetComponent<GUIButton>();
		cheat.prevButton = Button<GUIButton>(root, "btn_prev", new Vector3(-6, 0, 10)).GetComponent<GUIButton>();
		cheat.nextButton = Button<GUIButton>(root, "btn_next", new Vector3(6, 0, 10)).GetComponent<GUIButton>();
		cheat.ChapterNumber = Label(root, "txt_number", new Vector3(-2, 4, 10));
		cheat.ChapterName = Label(root, "txt_name", new Vector3(2, 4, 10));
		cheat.buttonGameObjects = new List<GameObject>();
		for (int i = 0; i < 5; i++)
		{
			// Five state buttons along y 2, at x -4, -2, 0, 2 and 4. Each has a label and a thumbs
			// group holding all three scene icons, of which the test expects only the one for the
			// state's scene to stay.
			GameObject button = Button<GUIButton>(root, "btn_state" + i, new Vector3(-4 + 2 * i, 2, 10));
			Label(button, "txt_state" + i, Vector3.zero);
			GameObject thumbs = Child(button, "m3_cheatMode_thumbs", Vector3.zero);
			foreach (string icon in new[] { "port", "lounge", "beach" })
			{
				Child(thumbs, icon, Vector3.zero);
			}
			cheat.buttonGameObjects.Add(button);
		}
		string[] toggles = { "GrindMode", "HighlightMode", "AutoComplete", "BadObjectMessaging", "InstantInventory", "UnlimitedHints" };
		for (int i = 0; i < toggles.Length; i++)
		{
			GUIToggleButton toggle = Button<GUIToggleButton>(root, "tgl_" + toggles[i], new Vector3(-5 + 2 * i, -3, 10)).GetComponent<GUIToggleButton>();
			// Each toggle is stored in the public CheatMenuScript field of the same name. GetField
			// returns null for a name with no such field, and SetValue then throws.
			typeof(CheatMenuScript).GetField(toggles[i]).SetValue(cheat, toggle);
		}
		root.SetActive(true);
	}

	static void Lists(SceneRoot root, Scene scene)
	{
		root.OurSceneName = scene;
		root.AdditionalAdjacentScenes = new List<Scene>();
		root.AdjacentScenesToNotLoad = new List<Scene>();
		root.MaterialsToLocalize = new List<Material>();
		root.LocalizationDirectoryNames = new List<string>();
	}

	static GameObject Button<T>(GameObject parent, string name, Vector3 localPosition) where T : Component
	{
		GameObject button = Child(parent, name, localPosition);
		button.AddComponent<T>();
		button.AddComponent<BoxCollider>();
		return button;
	}

	static void Place(GameObject prefab, string part, Vector3 localPosition)
	{
		prefab.transform.Find(part).localPosition = localPosition;
	}
}

public class ProfileTests : MenuTest
{
	static void OpenProfiles()
	{
		// Half a second lets the chooser's vignette open before the tests tap its slots.
		TapOn("btn_profiles");
		Engine.Run(0.5f);
	}

	static void TypeName(string name)
	{
		TapOn("btn_new");
		TapOn("field");
		// TouchScreenKeyboard.Opened is the keyboard that the field tap opened. A frame runs after
		// setting the text and again after Submit, so the popup reads both before OK is tapped.
		TouchScreenKeyboard.Opened.text = name;
		Engine.Frame();
		TouchScreenKeyboard.Opened.Submit();
		Engine.Frame();
		TapOn("btn_ok");
	}

	[Fact]
	public void ANewProfileTypedOnTheKeyboardBecomesTheCurrentPlayer()
	{
		BootToMainMenu();
		OpenProfiles();
		// A fresh game has one profile, the default Explorer in slot 0.
		Assert.Equal("Explorer", TextOf("txt_profile0"));

		TypeName("Bob");

		Assert.Equal("Bob", StateManager.Instance.CurrentUsername);
		Assert.Equal("Welcome, Bob", TextOf("txt_welcome"));
		// After a new profile is made, the chooser is closed, so its slot buttons are no longer
		// found.
		Assert.Null(GameObject.Find("btn_profile0"));
		Engine.Reset();
		BootScene.Build();
		Assert.Equal("Bob", StateManager.Instance.CurrentUsername);
		// New names are appended after the existing ones, separated by a tab.
		Assert.Equal("Explorer\tBob", PlayerPrefs.GetString("PROFILES"));
	}

	[Theory]
	[InlineData("")]
	[InlineData("Explorer")]
	public void AnEmptyOrTakenNameMakesNoProfile(string name)
	{
		BootToMainMenu();
		OpenProfiles();

		TypeName(name);

		// The default "Explorer" also covers a PROFILES key that was never written.
		Assert.Equal("Explorer", PlayerPrefs.GetString("PROFILES", "Explorer"));
		Assert.Equal("Explorer", StateManager.Instance.CurrentUsername);
		// An empty name leaves the popup open with OK greyed out.
		Assert.Equal(name.Length == 0, GameObject.Find("btn_ok") != null);
		Assert.Equal(string.Empty, TextOf("txt_profile1"));
	}

	[Fact]
	public void AchievementsEarnedAfterTheProfilesOpenLastAfterARelaunch()
	{
		BootToMainMenu();
		OpenProfiles();

		AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.STARS_ALIGNED);
		AchievementSystem.Instance.UsePlayerPrefs();

		Engine.Reset();
		BootScene.Build();
		// Achievements are stored under the enum's integer value. A relaunch shows this one at
		// "100", along with the flag set by UsePlayerPrefs.
		Assert.Equal("100", StateManager.Instance.GetAchievementState().getValue(((int)AchievementSystem.ACHIEVEMENT_TYPE.STARS_ALIGNED).ToString()));
		Assert.Equal("True", StateManager.Instance.GetAchievementSystemState().getValue("USED_PLAYER_PREFS"));
	}

	[Fact]
	public void SelectingAProfileLoadsThatPlayersProgress()
	{
		// Progress for the second profile is stored while it is current, then the default player
		// is restored, so selecting the slot must load that stored progress.
		PlayerPrefs.SetString("PROFILES", "Explorer\tAnna\tBob");
		MainMenu menu = BootToMainMenu();
		StateManager.Instance.CurrentUsername = "Anna";
		StateManager.Instance.SetLastSceneLoadedState(Scene.sub_Lounge, true, false);
		StateManager.Instance.CurrentUsername = "Explorer";
		OpenProfiles();

		TapOn("btn_profile1");

		Assert.Equal("Anna", StateManager.Instance.CurrentUsername);
		Assert.Equal("Anna", PlayerPrefs.GetString("LAST_USERNAME"));
		Assert.Equal(Scene.sub_Lounge, StateManager.Instance.GetLastSceneVisited());
		Assert.Equal("Welcome, Anna", TextOf("txt_welcome"));
		// Exactly the selected slot, index 1, is on.
		Assert.Equal(new[] { false, true, false, false, false }, Enumerable.Range(0, 5).Select(i => GameObject.Find("btn_profile" + i).GetComponent<GUIToggleButton>().IsOn));
		// The loaded player's last scene is added to the menu's adjacent scenes.
		Assert.Contains(Scene.sub_Lounge, menu.AdditionalAdjacentScenes);
	}

	[Fact]
	public void AProfileIsDeletedOnlyAfterTheConfirmation()
	{
		PlayerPrefs.SetString("PROFILES", "Explorer\tBob");
		BootToMainMenu();
		StateManager.Instance.GetAchievementState().AddObjectNoSave("FOUND_IT", "True");
		StateManager.Instance.SaveAchievements();
		OpenProfiles();
		TapOn("btn_profile1");
		// Selecting the profile made its per-player keys exist, so the deletion below has
		// something to remove.
		Assert.True(PlayerPrefs.HasKey("BobInventory"));

		TapOn("btn_delete");
		Assert.Equal("Clicking \"Yes\" will delete the profile \"Bob\", permanently.", TextOf("confirm"));
		// No leaves the profile list untouched and closes the popup, so btn_yes is no longer
		// found.
		TapOn("btn_no");
		Assert.Null(GameObject.Find("btn_yes"));
		Assert.Equal("Explorer\tBob", PlayerPrefs.GetString("PROFILES"));

		TapOn("btn_delete");
		TapOn("btn_yes");
		Engine.Run(0.5f);

		Assert.Equal("Explorer", PlayerPrefs.GetString("PROFILES"));
		Assert.False(PlayerPrefs.HasKey("BobInventory"));
		Assert.False(PlayerPrefs.HasKey("BobLAST_SCENE_LOADED"));
		// Deleting the current profile falls back to the default player. With one profile left,
		// delete is disabled, and the achievements saved earlier remain.
		Assert.Equal("Explorer", StateManager.Instance.CurrentUsername);
		Assert.Equal(string.Empty, TextOf("txt_profile1"));
		Assert.True(GameObject.Find("btn_delete").GetComponent<GUIButton>().isDisabled());
		Assert.Equal("True", StateManager.Instance.GetAchievementState().getValue("FOUND_IT"));
	}

	[Theory]
	[InlineData("Explorer", true, false)]
	[InlineData("Explorer\tA\tB\tC\tD", false, true)]
	public void TheFiveSlotsLimitNewAndDelete(string profiles, bool deleteDisabled, bool newDisabled)
	{
		PlayerPrefs.SetString("PROFILES", profiles);
		BootToMainMenu();
		OpenProfiles();

		string[] names = profiles.Split('\t');
		for (int i = 0; i < 5; i++)
		{
			// Slots beyond the stored names show empty text and a disabled toggle. One profile
			// disables delete; five fill every slot and disable new, so tapping new opens no
			// field.
			Assert.Equal(i < names.Length ? names[i] : string.Empty, TextOf("txt_profile" + i));
			Assert.Equal(i >= names.Length, GameObject.Find("btn_profile" + i).GetComponent<GUIToggleButton>().IsDisabled);
		}
		Assert.Equal(deleteDisabled, GameObject.Find("btn_delete").GetComponent<GUIButton>().isDisabled());
		Assert.Equal(newDisabled, GameObject.Find("btn_new").GetComponent<GUIButton>().isDisabled());
		TapOn("btn_new");
		Assert.Equal(!newDisabled, GameObject.Find("field") != null);
	}
}

public class CheatMenuTests : MenuTest
{
	/// <summary>From the main menu, as its cheat button does.</summary>
	static void OpenCheatMenu(string flagSetBefore = null)
	{
		BootToMainMenu();
		if (flagSetBefore != null)
		{
			// The named public bool on CheatSystem is set before the cheat menu opens, so its
			// toggle reads the flag as on when the menu starts.
			typeof(CheatSystem).GetField(flagSetBefore).SetValue(CheatSystem.Instance, true);
		}
		Engine.RegisterScene("M3_cheatmode", BuildCheatMenu);
		SceneManager.Instance.OnLoadScene(Scene.M3_cheatmode, true, false, false);
		Assert.True(Engine.RunUntil(() => SceneManager.Instance.currentScene == Scene.M3_cheatmode && GUIController.Instance.IsActive, 30f));
		Engine.Run(0.5f);
	}

	static string[] ShownStates()
	{
		// GameObject.Find skips inactive objects, so hidden state buttons drop out and a short
		// page gives a shorter array.
		return Enumerable.Range(0, 5).Select(i => GameObject.Find("btn_state" + i)).Where(b => b != null)
			.Select(b => b.GetComponentInChildren<TextMesh>().text).ToArray();
	}

	static bool Disabled(string button)
	{
		return GameObject.Find(button).GetComponent<GUIButton>().isDisabled();
	}

	[Fact]
	public void PickingAStateLoadsItAndGoesToItsScene()
	{
		OpenCheatMenu();
		Engine.RegisterScene("sub_Lounge", () => new GameObject("sub_Lounge").AddComponent<SceneRoot>());
		// The first page lists the chapters, one per state button.
		Assert.Equal(new[] { "Chapter 1:The Port", "Chapter 2" }, ShownStates());

		// Slot 0 opens chapter 1, and its slot 1 is the "Lounge with wrench" state. Picking it
		// loads that state's inventory and scene flags, travels to sub_Lounge, and saves, as the
		// relaunch below shows.
		TapOn("btn_state0");
		TapOn("btn_state1");
		Assert.True(Engine.RunUntil(() => SceneManager.Instance.currentScene == Scene.sub_Lounge && GUIController.Instance.IsActive, 30f));

		Assert.Equal("sub_Lounge", Engine.LoadedScenes.Last());
		StateManager state = StateManager.Instance;
		Assert.Equal(new[] { "wrench" }, state.GetInventory().items);
		Assert.Equal("True", state.GetScene("sub_Lounge").getValue("doorOpen"));
		Engine.Reset();
		BootScene.Build();
		Assert.Equal(Scene.sub_Lounge, StateManager.Instance.GetLastSceneVisited());
		Assert.Equal(new[] { "wrench" }, StateManager.Instance.GetInventory().items);
	}

	[Fact]
	public void NextAndPrevPageThroughTheStatesOfEveryChapter()
	{
		OpenCheatMenu();
		// On the chapter list both paging buttons are disabled.
		Assert.True(Disabled("btn_next"));
		Assert.True(Disabled("btn_prev"));

		TapOn("btn_state0");
		Assert.Equal("Chapter 1", TextOf("txt_number"));
		Assert.Equal("The Port", TextOf("txt_name"));
		// Chapter 1's ten states fill two pages of five. A further next moves into chapter 2's two
		// states and disables next.
		Assert.Equal(new[] { "Port 0", "Lounge with wrench", "Port 2", "Port 3", "Port 4" }, ShownStates());
		// Only the thumbnail for the state's own scene stays; the other icons under that button
		// are gone or inactive.
		Assert.True(GameObject.Find("btn_state1/m3_cheatMode_thumbs/lounge") != null);
		Assert.Null(GameObject.Find("btn_state1/m3_cheatMode_thumbs/port"));
		Assert.True(Disabled("btn_prev"));

		TapOn("btn_next");
		Assert.Equal(new[] { "Port 5", "Port 6", "Port 7", "Port 8", "Port 9" }, ShownStates());
		TapOn("btn_next");
		Assert.Equal("Chapter 2", TextOf("txt_number"));
		Assert.Equal(new[] { "Beach 0", "Beach 1" }, ShownStates());
		Assert.True(Disabled("btn_next"));

		// Back into a chapter whose states fill its last page exactly: that page, not an empty one.
		TapOn("btn_prev");
		Assert.Equal(new[] { "Port 5", "Port 6", "Port 7", "Port 8", "Port 9" }, ShownStates());
		TapOn("btn_prev");
		Assert.Equal("Port 0", ShownStates()[0]);
		Assert.True(Disabled("btn_prev"));

		// The chapters button returns to the chapter list from any page.
		TapOn("btn_chapters");
		Assert.Equal(new[] { "Chapter 1:The Port", "Chapter 2" }, ShownStates());
	}

	[Theory]
	[InlineData("GrindMode", "GrindModeEnabled")]
	[InlineData("HighlightMode", "ObjectBordersEnabled")]
	[InlineData("AutoComplete", "AutoCompletePuzzles")]
	[InlineData("BadObjectMessaging", "BadObjectMessaging")]
	[InlineData("InstantInventory", "InstantInventory")]
	[InlineData("UnlimitedHints", "UnlimitedHints")]
	public void EachToggleShowsAndSetsItsCheatFlag(string toggle, string flag)
	{
		OpenCheatMenu(flag);
		GUIToggleButton button = GameObject.Find("tgl_" + toggle).GetComponent<GUIToggleButton>();
		// The flag set before opening shows as an on toggle.
		Assert.True(button.IsOn);

		TapOn("tgl_" + toggle);

		Assert.False(button.IsOn);
		// Each tap flips both the toggle and the CheatSystem field, so two taps restore the flag
		// to true.
		Assert.False((bool)typeof(CheatSystem).GetField(flag).GetValue(CheatSystem.Instance));
		TapOn("tgl_" + toggle);
		Assert.True((bool)typeof(CheatSystem).GetField(flag).GetValue(CheatSystem.Instance));
	}
}
