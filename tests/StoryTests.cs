/*
 * Plays single story beats chapter by chapter. Each test builds a level from bare GameObjects,
 * filling the fields its scene script uses, and registers it under its scene name. It then loads
 * the level through SceneManager and plays it with taps, drags and item drops. Afterwards it
 * checks the saved scene state, the journal, the inventory and the device calls. StoryTest holds
 * the shared steps: Root makes the level root, Load and Enter travel and then Settle waits until
 * the controls are back and time runs normally, RegisterBare provides destinations, and
 * AssertGoesTo waits for a scene change. Most tests finish by entering the level again, to show
 * the saved state rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The story as it stands once a level is up: the boot scene's objects with the boot sequence
/// stopped, the journal, the phone HUD scene, and the level built as its scene holds it, loaded
/// through SceneManager. Levels sit in front of the main camera (a world unit about a pixel).
/// </summary>
public abstract class StoryTest : HudTest
{
	/// <summary>A level's root, named after its scene, 10 units in front of the main camera.</summary>
	protected static T Root<T>(Scene scene) where T : SceneRoot
	{
		// The root's GameObject name is the scene's enum name, which the GameObject.Find lookups
		// in the tests rely on, for example "sub_bulletinBoard".
		GameObject go = new GameObject(scene.ToString());
		go.transform.position = new Vector3(0, 0, 10);
		T root = go.AddComponent<T>();
		root.OurSceneName = scene;
		return root;
	}

	/// <summary>Registers the level and travels there with the HUD, as a scene-change button does.</summary>
	protected static void Load(Scene scene, Action build)
	{
		// The builder has to be registered before Enter, since SceneManager loads the scene by
		// this name.
		Engine.RegisterScene(scene.ToString(), build);
		Enter(scene);
	}

	/// <summary>Travels to a registered level (again) with the HUD and waits for the controls.</summary>
	protected static void Enter(Scene scene)
	{
		// This only starts the load; the transition runs over later frames, which is why Settle
		// follows.
		SceneManager.Instance.OnLoadScene(scene, false, true);
		Settle();
	}

	protected static void Settle()
	{
		// Waits up to 15 seconds of engine time for GUIController to be active with timeScale back
		// at 1, so a video still playing at timeScale 0 keeps it waiting; the test fails if
		// neither happens in time.
		Assert.True(Engine.RunUntil(() => GUIController.Instance.IsActive && Time.timeScale == 1f, 15f));
		// A further second of frames lets the level finish starting before the test acts on it.
		Engine.Run(1f);
	}

	/// <summary>The level that the story sends the player on to: a bare root of its own.</summary>
	protected static void RegisterBare(Scene scene)
	{
		// The builder only creates a SceneRoot, so arriving there runs no level script beyond the
		// root's own.
		Engine.RegisterScene(scene.ToString(), () => Root<SceneRoot>(scene));
	}

	/// <summary>The game travels on to that scene, and arrives.</summary>
	protected static void AssertGoesTo(Scene scene, float seconds = 20f)
	{
		// The failure message names the scene that never loaded, so it shows which travel stalled;
		// after arrival Settle waits for the controls just as Enter does.
		Assert.True(Engine.RunUntil(() => SceneManager.Instance.currentScene == scene, seconds), "no load of " + scene);
		Settle();
	}

	/// <summary>What the magnifier sends the level when an inventory item is let go over a collider.</summary>
	protected static void UseItem(GameObject level, string item, string colliderName)
	{
		// The hit goes to the level as a message, which skips the drag over the screen that would
		// normally produce it.
		level.SendMessage("OnItemMagnifierHit", Hit(item, colliderName));
	}

	/// <summary>Whether the game asked the device for that, with those arguments (arrays by their items).</summary>
	protected static bool Called(string method, params object[] args)
	{
		// Arrays compare by reference, so both sides turn each array into its items joined by
		// commas first. An empty array of any element type becomes "", so new double[0] matches
		// any empty array, and {22.0, 30.0} becomes "22,30". Other arguments compare with Equals
		// through SequenceEqual, and the argument counts must match.
		Func<object, object> items = a => a is Array ? string.Join(",", ((Array)a).Cast<object>()) : a;
		return Device.Calls.Any(call => call.Method == method && call.Args.Select(items).SequenceEqual(args.Select(items)));
	}

	/// <summary>The active level's script (the preloaded neighbours are switched off).</summary>
	protected static T Level<T>() where T : Component
	{
		// FindObjectOfType returns only active objects, so the switched-off neighbours are passed
		// over; the cast gives null when no such component is found.
		return UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
	}
}

public class Chapter1StoryTests : StoryTest
{
	/// <summary>The bulletin board: the trunk paper to collect once the round is over, the code to note down.</summary>
	static void BulletinBoard()
	{
		// The level's script sits on the root itself, and each field it uses gets a child placed
		// at a fixed offset, so taps can reach the paper and the code shows apart from it.
		SceneRoot root = Root<SceneRoot>(Scene.sub_bulletinBoard);
		sub_bullitinBoard board = root.gameObject.AddComponent<sub_bullitinBoard>();
		board.trunkPaper = Child(root.gameObject, "in_trunk", -200, 0);
		board.trunkPaper.transform.localScale = new Vector3(60, 60, 1);
		board.codeGameObject = Child(root.gameObject, "code", 200, 0);
		board.codeFader = Child(board.codeGameObject, "fader");
		board.trunkCodeTextMesh = Child(board.codeGameObject, "digits").AddComponent<TextMesh>();
	}

	[Fact]
	public void TheTrunkCodeIsCollectedIntoTheJournalSavedForTheChapterAndShownAgainOnReturn()
	{
		StartGame(false);
		RegisterBare(Scene.sub_Lounge);
		Load(Scene.sub_bulletinBoard, BulletinBoard);
		sub_bullitinBoard board = Level<sub_bullitinBoard>();
		// The code is read as the level shows it on first entry; the pattern wants four digits
		// from 1 to 9 separated by spaces, such as "3 7 1 9".
		string code = board.trunkCodeTextMesh.text;
		Assert.Matches("^[1-9] [1-9] [1-9] [1-9]$", code);
		Assert.False(board.codeFader.activeSelf);

		// Ending the find round by message lets the trunk paper be collected at once; tapping it
		// is then expected to send the player on to the lounge.
		GameObject.Find("sub_bulletinBoard").SendMessage("FindAndSeekFinished");
		TapOn(GameObject.Find("in_trunk"));
		AssertGoesTo(Scene.sub_Lounge);

		Assert.Equal("Y", Saved("CHAPTER1").getValue(sub_bullitinBoard.BULLITIN_BOARD_COMPLETE));
		// The saved code swaps the spaces for colons, so "3 7 1 9" is stored as "3:7:1:9".
		Assert.Equal(code.Replace(' ', ':'), Saved("CHAPTER1").getValue(Chapter1.TRUNK_CODE));
		Assert.True(InJournal(PersistentLogBook.Tab.Entry, (int)LogBookUnlocks.ChapterOne.Entry.LockBoxCode));
		Assert.True(SceneRoot.HasSceneBeenCompleted(Scene.sub_bulletinBoard));
		// The trunk paper is collected, yet it is not expected to stay in the inventory.
		Assert.False(InventoryManager.Instance.HasItem("in_trunk"));

		// Entering again rebuilds the level from scratch, so matching text shows the code comes
		// back from the saved value rather than being produced anew.
		Enter(Scene.sub_bulletinBoard);
		Assert.Equal(code, Level<sub_bullitinBoard>().trunkCodeTextMesh.text);
	}

	/// <summary>The engine room in the electrical storm: the boxes that hold the fuses, the fuses they drop.</summary>
	static void EngineRoom()
	{
		sub_EngineRoom room = Root<sub_EngineRoom>(Scene.sub_EngineRoom);
		GameObject go = room.gameObject;
		room.UnderwaterStuff = Child(go, "underwater");
		room.PirateStuff = Child(go, "pirates");
		room.EngineDamaged = Child(go, "engineDamaged");
		// The falling boxes carry the fusesAni_1 animation, and the fuses' flight end is later
		// sent directly rather than waited for.
		room.FallingBoxes = Anim(go, "boxes", "fusesAni_1").gameObject;
		room.CollectableFuses = Child(go, "fuses");
		room.underwaterAmbience = go.AddComponent<AmbiencePlayer>();
		room.lightAnimations = new List<Animation>();
		room.toMiniGame = Child(go, "toMiniGame").AddComponent<SceneChangeButton>();
		Child(room.toMiniGame.gameObject, "pulse3").AddComponent<MeshRenderer>();
	}

	[Fact]
	public void TheFusesTheEngineRoomsBoxesDropReachTheInventoryBar()
	{
		StartGame(false);
		// The state is set before loading so that the room builds itself for the electrical storm.
		Chapter1.CurrentState = Chapter1.Chapter1State.ELECTRICAL_STORM;
		Load(Scene.sub_EngineRoom, EngineRoom);
		sub_EngineRoom room = Level<sub_EngineRoom>();

		// The end of the fuses' flight is sent with the fuse object; one second later the state
		// should have moved on and both fuses should be in the inventory.
		room.SendMessage("OnFlyFinished", room.CollectableFuses);
		Engine.Run(1f);

		Assert.Equal(Chapter1.Chapter1State.ELECTRICAL_STORM_FISH, Chapter1.CurrentState);
		Assert.NotNull(InventoryManager.Instance.GetItem("in_fusepurple"));
		Assert.NotNull(InventoryManager.Instance.GetItem("in_fusered"));
	}
}

public class Chapter2StoryTests : StoryTest
{
	/// <summary>The buried strongbox: closed, then open with its tray, the note, the watch and the matches inside.</summary>
	static void StrongBox()
	{
		beach_StrongBox box = Root<beach_StrongBox>(Scene.beach_StrongBox);
		GameObject go = box.gameObject;
		// Each part is made touchable and given a GUIButton, or a CollectibleInventoryItem for the
		// watch and the matches, so taps reach it and pickups go to the bag.
		box.Closed = Touchable(go, "box_closed", 0, 0);
		box.Closed.AddComponent<GUIButton>();
		box.OpenA = Touchable(go, "box_open", 0, 0);
		box.OpenA.AddComponent<GUIButton>();
		box.Note = Touchable(go, "note", 0, 200);
		box.Note.AddComponent<GUIButton>();
		box.Note_Popup = Touchable(go, "note_popup", 0, 0);
		box.Note_Popup.AddComponent<GUIButton>();
		box.Watch = Touchable(go, "in_watch", -200, 0);
		box.Watch.AddComponent<CollectibleInventoryItem>();
		box.Matches = Touchable(go, "in_matches", 200, 0);
		box.Matches.AddComponent<CollectibleInventoryItem>();
	}

	[Fact]
	public void TheStrongBoxOpenedAndEmptiedWritesTheJournalAndSendsThePlayerBackToTheLanding()
	{
		StartGame(true);
		RegisterBare(Scene.beach_Landing);
		Load(Scene.beach_StrongBox, StrongBox);
		beach_StrongBox box = Level<beach_StrongBox>();
		// A fresh box shows only its closed lid; the open box starts hidden.
		Assert.False(box.OpenA.activeSelf);

		// The first tap opens the lid and the second takes the tray out, after which neither box
		// state is shown.
		TapOn(box.Closed);
		TapOn(box.OpenA);
		Assert.False(box.Closed.activeSelf || box.OpenA.activeSelf);
		TapOn(box.Watch);
		// Waits up to 5 seconds for the watch's pickup to be saved, then checks that the watch is
		// gone from the scene.
		Assert.True(Engine.RunUntil(() => Saved("beach_StrongBox").getValue("STRONG_BOX_WATCH_RETREIVED") == "PICKED_UP", 5f));
		Assert.False(box.Watch.activeSelf);
		TapOn(box.Matches);
		// Taking the matches, the last item, is what sends the player back to the landing.
		AssertGoesTo(Scene.beach_Landing);

		SceneState saved = Saved("beach_StrongBox");
		Assert.Equal("TRAY_REMOVED", saved.getValue("STRONG_BOX_STATE"));
		Assert.Equal("PICKED_UP", saved.getValue("STRONG_BOX_MATCHES_RETRIEVED"));
		Assert.True(InJournal(PersistentLogBook.Tab.Entry, (int)LogBookUnlocks.ChapterTwo.Entry.LookInBurriedBoxPartOne));
		Assert.True(InJournal(PersistentLogBook.Tab.Entry, (int)LogBookUnlocks.ChapterTwo.Entry.LookInBurriedBoxPartTwo));
		Assert.True(SceneRoot.HasSceneBeenCompleted(Scene.beach_StrongBox));
		// Inventory order follows pickup order: the watch first, then the matches.
		Assert.Equal(new[] { "in_watch", "in_matches" }, StateManager.Instance.GetInventory().items);

		Enter(Scene.beach_StrongBox);
		box = Level<beach_StrongBox>();
		// On re-entry only the note is left showing; everything opened or taken stays hidden.
		Assert.False(box.Closed.activeSelf || box.OpenA.activeSelf || box.Watch.activeSelf || box.Matches.activeSelf);
		Assert.True(box.Note.activeSelf);
	}
}

public class Chapter3StoryTests : StoryTest
{
	/// <summary>The pool room: two stone hands that take an orb each, and the way on to the mad lab, shut.</summary>
	static void Pool()
	{
		house_Pool pool = Root<house_Pool>(Scene.house_Pool);
		GameObject go = pool.gameObject;
		pool.initial = Anim(go, "initial").gameObject;
		pool.complete = Child(go, "complete");
		pool.leftArmAnimation = Anim(go, "leftArm");
		pool.rightArmAnimation = Anim(go, "rightArm");
		// The orbs are renderers on the arm objects, hidden until a hand takes one.
		pool.leftOrb = pool.leftArmAnimation.gameObject.AddComponent<MeshRenderer>();
		pool.rightOrb = pool.rightArmAnimation.gameObject.AddComponent<MeshRenderer>();
		pool.leftOrb.enabled = pool.rightOrb.enabled = false;
		pool.leftHand = Touchable(go, "hand_left", -200, 0).AddComponent<InteractiveObject>();
		pool.rightHand = Touchable(go, "hand_right", 200, 0).AddComponent<InteractiveObject>();
		pool.leftHandTextPopup = Child(go, "popup_left");
		pool.rightHandTextPopup = Child(go, "popup_right");
		GameObject nav = Child(go, "_nav");
		pool.madLabNav = Touchable(nav, "to_madlab", 0, -200).AddComponent<SceneChangeButton>();
		pool.madLabNav.scene = Scene.house_MadLab;
		// The way on starts disabled; the level is expected to enable it once both hands hold an
		// orb.
		pool.madLabNav.disabled = true;
		pool.madLabNavArrow = Anim(pool.madLabNav.gameObject, "arrow");
	}

	[Fact]
	public void AnOrbOnEachHandOpensTheWayToTheMadLabAndTheRoomStaysFinished()
	{
		StartGame(true);
		RegisterBare(Scene.house_MadLab);
		Load(Scene.house_Pool, Pool);
		house_Pool pool = Level<house_Pool>();
		// Loading the pool writes its journal entry before any action.
		Assert.True(InJournal(PersistentLogBook.Tab.Entry, (int)LogBookUnlocks.ChapterThree.Entry.EnterPool));

		UseItem(pool.gameObject, "in_orb", "hand_left");
		Engine.Run(1f);
		Assert.Equal("True", Saved("house_Pool").getValue("LEFT_ORB_KEY"));
		// With only one orb placed, tapping the way on leaves the player in the pool, because the
		// button is still disabled.
		TapOn(pool.madLabNav.gameObject);
		Assert.Equal(Scene.house_Pool, SceneManager.Instance.currentScene);

		UseItem(pool.gameObject, "in_orb", "hand_right");
		// Two seconds let the second arm play out before the room is checked for its complete
		// state.
		Engine.Run(2f);
		Assert.True(pool.complete.activeSelf);
		Assert.True(InJournal(PersistentLogBook.Tab.Entry, (int)LogBookUnlocks.ChapterThree.Entry.UseOrbs));
		TapOn(pool.madLabNav.gameObject);
		AssertGoesTo(Scene.house_MadLab);
		Assert.Equal("True", Saved("house_Pool").getValue("RIGHT_ORB_KEY"));

		// On re-entry the saved orbs must rebuild the finished room with the way on enabled.
		Enter(Scene.house_Pool);
		pool = Level<house_Pool>();
		Assert.True(pool.complete.activeSelf);
		Assert.False(pool.initial.activeSelf);
		Assert.False(pool.madLabNav.disabled);
	}

	[Fact]
	public void AnOrbIsSavedOnItsHandWhileTheArmStillMoves()
	{
		StartGame(true);
		Load(Scene.house_Pool, Pool);
		house_Pool pool = Level<house_Pool>();

		// No time is run after the drop, so the arm is still moving; the orb key must already be
		// saved, so the save does not wait for the animation.
		UseItem(pool.gameObject, "in_orb", "hand_left");

		Assert.True(pool.leftArmAnimation.isPlaying);
		Assert.Equal("True", Saved("house_Pool").getValue("LEFT_ORB_KEY"));
	}
}

public class Chapter4StoryTests : StoryTest
{
	/// <summary>The hole: two jetpack parts lying about, and the cave's top far above.</summary>
	static void Hole()
	{
		cave_Hole hole = Root<cave_Hole>(Scene.cave_Hole);
		hole.JetPackPiece = Touchable(hole.gameObject, "in_jetpack_straps", -200, 0);
		hole.JetPackPiece.AddComponent<CollectibleInventoryItem>();
		hole.StonePiece = Touchable(hole.gameObject, "in_stone", 200, 0);
		hole.StonePiece.AddComponent<CollectibleInventoryItem>();
		hole.CaveTop = Touchable(hole.gameObject, "cave_top", 0, 300);
		hole.CaveTop.AddComponent<InteractiveObject>();
	}


	[Fact]
	public void TheJetpackOutOfTheHoleEndsTheChapterAfterItsVideoAndTheNextOneStartsClean()
	{
		StartGame(true);
		RegisterBare(Scene.cave_Canyon);
		RegisterBare(Scene.city_WindyCity);
		Load(Scene.cave_Hole, Hole);
		cave_Hole hole = Level<cave_Hole>();
		Assert.True(InJournal(PersistentLogBook.Tab.Entry, (int)LogBookUnlocks.ChapterFour.Entry.EnterCaveHole));
		TapOn(hole.JetPackPiece);
		// Collecting destroys the piece, and Unity's overloaded == treats a destroyed object as
		// null, so the wait ends once it is gone.
		Assert.True(Engine.RunUntil(() => hole.JetPackPiece == null, 5f));
		Assert.Equal("Y", Saved("cave_Hole").getValue("JET_PACK_PIECE_PICKED_UP"));

		// Leaving and coming back rebuilds the hole: the saved pickup keeps the straps away while
		// the stone is still there.
		Enter(Scene.cave_Canyon);
		Enter(Scene.cave_Hole);
		hole = Level<cave_Hole>();
		Assert.True(hole.JetPackPiece == null);
		Assert.True(hole.StonePiece != null);

		// Using the assembled jetpack on the cave top starts the chapter-ending video at once.
		UseItem(hole.gameObject, "in_jetpack_all", "cave_top");
		// The video plays with time stood still; the full jetpack, now in the bag, is crossed off.
		Assert.Equal(0f, Time.timeScale);
		// Empty arrays for the subtitle arguments mean the video plays without subtitles, as in an
		// English build.
		Assert.True(Called("playPrecachedVideo", new double[0], new double[0], new string[0], new long[0]));
		Assert.True(InJournal(PersistentLogBook.Tab.Objectives, (int)LogBookUnlocks.ChapterFour.Objective.CrossOutGetTheJetPack));
		// The chapter change waits for the video to end, then loads the next chapter's scene
		// registered above.
		AssertGoesTo(Scene.city_WindyCity);

		Assert.True(InJournal(PersistentLogBook.Tab.Entry, (int)LogBookUnlocks.ChapterFour.Entry.UseJetPack));
		Assert.True(Called("chapterEndEvent", 4));
		Assert.False(Called("gameCompletedEvent"));
		// Chapter 5 starts clean: the hole's saved key, the inventory and chapter four's
		// crossed-out objective are all cleared.
		Assert.Equal(5, StateManager.Instance.CurrentChapter);
		Assert.False(Saved("cave_Hole").hasKey("JET_PACK_PIECE_PICKED_UP"));
		Assert.Empty(StateManager.Instance.GetInventory().items);
		Assert.False(InJournal(PersistentLogBook.Tab.Objectives, (int)LogBookUnlocks.ChapterFour.Objective.CrossOutGetTheJetPack));
	}
}

public class Chapter5StoryTests : StoryTest
{
	/// <summary>Main street: the game guy's closed booth with its coin slot, and the door of the arcade.</summary>
	static void MainStreet()
	{
		city_MainSt street = Root<city_MainSt>(Scene.city_MainSt);
		GameObject go = street.gameObject;
		go.AddComponent<AudioSource>();
		street.newsPaper = Child(go, "newspaper");
		street.closedSign = Child(go, "closed_sign");
		// The door is a text popup with one message, and the coin slot is an interactive target
		// for the token.
		street.door = Touchable(go, "door", -200, 0).AddComponent<TextPopupButton>();
		street.door.messagesToDisplay.Add("It's locked.");
		street.coinTarget = Touchable(go, "coin_slot", 200, 0);
		street.coinTarget.AddComponent<InteractiveObject>();
		street.gameGuyCoinText = "Let's play!";
	}

	[Fact]
	public void TheTokenInTheSlotOpensTheForgottenGameAndTheBoothStaysOpen()
	{
		StartGame(true);
		RegisterBare(Scene.city_Forgotten);
		Load(Scene.city_MainSt, MainStreet);
		city_MainSt street = Level<city_MainSt>();
		Assert.True(InJournal(PersistentLogBook.Tab.Entry, (int)LogBookUnlocks.ChapterFive.Entry.EnterCityMainSt));

		UseItem(street.gameObject, "in_token", "coin_slot");
		// One frame is enough for the slot to be destroyed, and a destroyed object compares equal
		// to null.
		Engine.Frame();
		Assert.True(street.coinTarget == null);
		Assert.Equal("y", Saved("city_MainSt").getValue("TOKEN_USED"));
		AssertGoesTo(Scene.city_Forgotten);

		// On re-entry the door and the slot are both gone and the closed sign is hidden, so the
		// booth stays open.
		Enter(Scene.city_MainSt);
		street = Level<city_MainSt>();
		Assert.True(street.door == null && street.coinTarget == null);
		Assert.False(street.closedSign.activeSelf);
	}
}

public class EndSequenceTests : StoryTest
{
	/// <summary>The penthouse: Delia knocked out on the floor, the plane, the lever, Gideon and the way out.</summary>
	static void Penthouse()
	{
		power_Penthouse top = Root<power_Penthouse>(Scene.power_Penthouse);
		GameObject go = top.gameObject;
		top.sceneObjectMagnifierPrefab = Resources.Load("Prefabs/SceneObjectMagnifier") as GameObject;
		// The character on the floor is a touchable child of a floor object, given a renderer and
		// a GUIButton; the plane and the lever are used through their colliders.
		top.deliaOnGround = Touchable(Child(go, "floor", -200, 0), "delia", 0, 0);
		top.deliaOnGround.AddComponent<MeshRenderer>();
		top.deliaOnGround.AddComponent<GUIButton>();
		top.deliaInPlane = Child(go, "delia_in_plane");
		top.deliaPlaneTarget = Touchable(go, "plane", 200, 0).collider;
		top.leverCollider = Touchable(go, "lever", 0, 200).collider;
		top.leverCollider.gameObject.AddComponent<GUIButton>();
		top.leaveSceneButton = Touchable(go, "leave", 0, -200);
		top.leaveSceneButton.AddComponent<GUIButton>();
		top.gideon = Child(go, "gideon");
		top.biocoilOnGround = Child(go, "biocoil");
		top.leverUp = Child(go, "lever_up");
		top.leverDown = Child(go, "lever_down");
		top.biocoilPopUp = Child(go, "biocoil_popup").AddComponent<TextPopupButton>();
		top.gideonPopUp = Child(go, "gideon_popup").AddComponent<TextPopupButton>();
		top.leverPopUp = Child(go, "lever_popup").AddComponent<TextPopupButton>();
		top.screenPopUp = Child(go, "screen_popup").AddComponent<TextPopupButton>();
		top.generalBackgroundAmbience = Child(go, "ambience").AddComponent<AmbiencePlayer>();
		top.gideonBackgroundAmbience = Child(go, "gideon_ambience").AddComponent<AmbiencePlayer>();
	}

	/// <summary>A finger put down on one point, moved to another, held there, then lifted.</summary>
	static void Drag(GameObject from, GameObject to)
	{
		// The main camera turns world positions into screen points; assigning to Vector2 drops the
		// depth.
		Vector2 start = Camera.main.WorldToScreenPoint(from.transform.position);
		Vector2 end = Camera.main.WorldToScreenPoint(to.transform.position);
		// Began, then Moved, then Ended, each held for engine time so the game sees every phase on
		// some frame; the finger jumps straight to the end point with no steps in between.
		Input.SetTouches(new Touch(0, start, TouchPhase.Began));
		Engine.Run(0.2f);
		Input.SetTouches(new Touch(0, end, TouchPhase.Moved));
		Engine.Run(0.3f);
		Input.SetTouches(new Touch(0, end, TouchPhase.Ended));
		Engine.Run(0.3f);
	}

	static string[] Precached()
	{
		// File names of every precacheVideo request, in call order, for checking against the
		// videos each scene should load.
		return Device.Calls.Where(call => call.Method == "precacheVideo").Select(call => (string)call.Args[0]).ToArray();
	}

	[Fact]
	public void ThePenthousePlaysOutToTheCreditsAndTheMainMenuWithTheGameFinished()
	{
		StartGame(true);
		// The credits scene is registered by its name string with a CreditsPage root rather than a
		// plain SceneRoot.
		Engine.RegisterScene("EndCredits", () => Root<CreditsPage>(Scene.EndCredits));
		RegisterBare(Scene.MainMenu);
		Load(Scene.power_Penthouse, Penthouse);
		power_Penthouse top = Level<power_Penthouse>();
		// The saved state key names the penthouse step; the test walks it from PutDeliaInPlane to
		// ZapGideon to Leave.
		Assert.Equal("PutDeliaInPlane", Saved("power_Penthouse").getValue("SCENE_STATE_KEY"));

		// Delia carried to the plane starts Gideon's video; once it is over, he is there to zap.
		Drag(top.deliaOnGround, top.deliaPlaneTarget.gameObject);
		// Right after the drop, time stands still for the video; Settle then waits until it runs
		// again.
		Assert.Equal(0f, Time.timeScale);
		Settle();
		Assert.Equal("ZapGideon", Saved("power_Penthouse").getValue("SCENE_STATE_KEY"));
		Assert.True(top.gideon.activeSelf && top.deliaInPlane.activeSelf && !top.deliaOnGround.activeSelf);

		TapOn(top.leverCollider.gameObject);
		Settle();
		Assert.Equal("Leave", Saved("power_Penthouse").getValue("SCENE_STATE_KEY"));
		Assert.True(top.leaveSceneButton.activeSelf && !top.gideon.activeSelf);

		TapOn(top.leaveSceneButton);
		AssertGoesTo(Scene.EndCredits);
		// The HUD is gone once the credits are up.
		Assert.True(HUD.Instance == null);
		Assert.True(Saved("CHAPTER5").hasKey("COMPLETE"));
		Assert.Equal("Leave", Saved("power_Penthouse").getValue("SCENE_STATE_KEY"));
		Assert.True(Called("chapterEndEvent", 5));
		Assert.True(Called("gameCompletedEvent"));
		Assert.True(AchievementSystem.Instance.IsAchievementUnlocked(AchievementSystem.ACHIEVEMENT_TYPE.ESCAPED_FROM_THE_TRIANGLE));

		// The credits run for 35 seconds, then their video, then the main menu.
		Engine.Run(30f);
		Assert.Equal(Scene.EndCredits, SceneManager.Instance.currentScene);
		AssertGoesTo(Scene.MainMenu);
		// Four videos in order: the two penthouse clips, the ending and the post-credits clip,
		// with four plays in all.
		Assert.Equal(new[] { "end_gideonRises_HD.mp4", "end_gideonFalls_HD.mp4", "endgame_short_HD.mp4", "post_credits_HD.mp4" }, Precached());
		Assert.Equal(4, Device.Calls.Count(call => call.Method == "playPrecachedVideo"));
		Assert.Equal(1f, Time.timeScale);
		// The finished game is what makes the main menu's play start over.
		Assert.True(Saved("CHAPTER5").hasKey(Chapter5.COMPLETE));
	}

	[Fact]
	public void APenthouseLeftDuringGideonsVideoPrecachesItBeforePlayingItAgain()
	{
		StartGame(true);
		// A saved GideonIntro state sets up a player who left during that video; loading must
		// precache it and play it again, and then the state moves on.
		StateManager.Instance.GetScene("power_Penthouse").AddObject("SCENE_STATE_KEY", "GideonIntro");
		Load(Scene.power_Penthouse, Penthouse);

		// The filter keeps precache and play calls only, since deletePrecachedVideo does not end
		// in "recacheVideo"; the first two must be a precache and then a play.
		string[] videoCalls = Device.Calls.Select(call => call.Method).Where(method => method.EndsWith("recacheVideo") || method.StartsWith("play")).ToArray();
		Assert.Equal(new[] { "precacheVideo", "playPrecachedVideo" }, videoCalls.Take(2));
		Assert.Equal("end_gideonRises_HD.mp4", Precached()[0]);
		Assert.Equal("ZapGideon", Saved("power_Penthouse").getValue("SCENE_STATE_KEY"));
	}

	[Fact]
	public void TheEndOfGameplayScreenPlaysItsVideoThenResetsProgressAndReturnsToTheMainMenu()
	{
		StartGame(true);
		RegisterBare(Scene.MainMenu);
		// A chapter 2 flag set beforehand lets the test show that the end screen wipes progress.
		Chapter2.GetChapterSceneState().AddObject(Chapter2.TALKED_TO_COUPLE, "t");
		Load(Scene.Beach_m3_endSequence, () =>
		{
			Touchable(Root<beach_m3_endSequence>(Scene.Beach_m3_endSequence).gameObject, "btn_endofgameplay", 0, 0).AddComponent<GUIButton>();
		});
		// Entering the end sequence precaches and plays only the elevator video, and records the
		// scene as the last visited.
		Assert.Equal(new[] { "beach_elevator_HD.mp4" }, Precached());
		Assert.Equal(1, Device.Calls.Count(call => call.Method == "playPrecachedVideo"));
		Assert.Equal(Scene.Beach_m3_endSequence, StateManager.Instance.GetLastSceneVisited());

		TapOn(GameObject.Find("btn_endofgameplay"));
		AssertGoesTo(Scene.MainMenu);
		Assert.False(Saved("CHAPTER2").hasKey(Chapter2.TALKED_TO_COUPLE));
		// The last scene is kept in PlayerPrefs under the username followed by LAST_SCENE_LOADED,
		// and after the reset it holds NY_newspaper.
		Assert.Equal(Scene.NY_newspaper.ToString(), PlayerPrefs.GetString(StateManager.Instance.CurrentUsername + "LAST_SCENE_LOADED"));
		Assert.True(HUD.Instance == null);
	}
}

public class VideoTests : StoryTest
{
	/// <summary>
	/// Counts the recorded device calls to one method.
	/// </summary>
	static int Asked(string method)
	{
		return Device.Calls.Count(call => call.Method == method);
	}

	[Fact]
	public void AVideoStopsTimeWhileTheDevicePlaysItAndIsDeletedOnceTimeGoesOn()
	{
		StartGame(false);
		// Clearing the record drops the launch's calls, so the counts below start at zero.
		Device.Calls.Clear();
		// The device takes 2 seconds to play; at 1.5 seconds time is still stopped, and it must be
		// running again within the next second.
		Device.VideoSeconds = 2f;

		Bootloader.Instance.playVideo("beach_elevator");
		Assert.True(Called("precacheVideo", "beach_elevator_HD.mp4"));
		Assert.Equal(1, Asked("playPrecachedVideo"));
		Assert.Equal(0f, Time.timeScale);
		Engine.Run(1.5f);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(0, Asked("deletePrecachedVideo"));

		Assert.True(Engine.RunUntil(() => Time.timeScale == 1f, 1f));
		// The delete is expected only after time runs again, and within half a second of that.
		Assert.True(Engine.RunUntil(() => Asked("deletePrecachedVideo") == 1, 0.5f));
	}

	[Theory]
	[InlineData(SystemLanguage.English)]
	[InlineData(SystemLanguage.French)]
	public void SubtitlesAndTheirColoursGoToThePlayerOnlyForALanguageOtherThanEnglish(SystemLanguage language)
	{
		StartGame(false);
		// A build whose one language is the player's.
		LanguageManager.Instance.supportedLanguages = new[] { language };
		LanguageManager.Instance.OnSetLanguage(language);
		Bootloader.Instance.precacheVideo("endgame_short");

		double[] times = { 22.0, 30.0 };
		double[] durations = { 6.0, 2.0 };
		string[] lines = { "Keep Out", "To Be Continued" };
		// StartCoroutine runs the coroutine up to its first yield at once, so the play call and
		// the stopped time can be checked straight away.
		Bootloader.Instance.StartCoroutine(Bootloader.Instance.playPrecachedVideo(false, times, durations, lines, new[] { Color.white, new Color(1, 0, 0, 1) }));
		Assert.Equal(0f, Time.timeScale);
		if (language == SystemLanguage.English)
		{
			// In English the subtitle arrays reach the device empty.
			Assert.True(Called("playPrecachedVideo", new double[0], new double[0], new string[0], new long[0]));
		}
		else
		{
			// Colours go to the device as ARGB packed into longs, with alpha in the top byte:
			// white (1,1,1,1) becomes 0xFFFFFFFF and red (1,0,0,1) becomes 0xFFFF0000.
			Assert.True(Called("playPrecachedVideo", times, durations, lines, new[] { 0xFFFFFFFFL, 0xFFFF0000L }));
		}

		Assert.True(Engine.RunUntil(() => Time.timeScale == 1f, 2f));
		// This video was precached and played by the test itself, so the test deletes it at the
		// end and checks that the device was asked to.
		Bootloader.Instance.deletePrecahcedVideo();
		Assert.True(Called("deletePrecachedVideo"));
	}
}
