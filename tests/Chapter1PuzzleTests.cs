/*
 * Tests that run single Chapter 1 puzzles from level load to completion. PuzzleTest registers
 * build actions with the engine, loads levels through SceneManager and opens close-ups with their
 * show button. It turns objects into screen points with At, so Drag, Turn and Tap act as a finger
 * would. A Heard probe on the level root records what a close-up sends back. Each test class
 * builds its puzzle scene (engine, radio, bulletin board and trunk, sonar), plays it, and then
 * checks saved SceneState, journal entries, achievements and the scene the game goes to next.
 * Relaunches are Engine.Reset followed by StartGame, so only saved state carries over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game as it stands once a level is up: the boot scene's objects with the boot sequence
/// stopped, the phone HUD scene, and a level or close-up built as its scene holds it, loaded
/// through SceneManager. Scenes sit in front of the main camera (one world unit about one pixel);
/// a close-up carries its own camera, as it is parked far behind the scene.
/// </summary>
public abstract class PuzzleTest : HudTest
{
	/// <summary>Records the messages a close-up sends its level.</summary>
	public class Heard : MonoBehaviour
	{
		/// <summary>
		/// Messages are kept in arrival order, duplicates included; the radio test takes Distinct
		/// for that reason.
		/// </summary>
		public List<string> Messages = new List<string>();

		void OnUpdateRadioState() { Messages.Add("OnUpdateRadioState"); }

		void OnRadioFixed() { Messages.Add("OnRadioFixed"); }

		void OnWireCollected() { Messages.Add("OnWireCollected"); }

		void OnPuzzleSolved() { Messages.Add("OnPuzzleSolved"); }
	}

	/// <summary>Registers the level and travels there with the HUD, as a scene-change button does.</summary>
	protected static void Load(Scene scene, Action build)
	{
		// The build action is registered before the load request, so it is in place when the load
		// reaches this name.
		Engine.RegisterScene(scene.ToString(), build);
		SceneManager.Instance.OnLoadScene(scene, false, true);
		// Fails the test if the HUD is not active within 10 seconds of engine time.
		Assert.True(Engine.RunUntil(() => GUIController.Instance.IsActive, 10f));
	}

	/// <summary>Registers a close-up under its name, for the level's root to load in the background.</summary>
	protected static void RegisterVignette(Vignette vignette, Action<GameObject> build)
	{
		Engine.RegisterScene(vignette.ToString(), () =>
		{
			GameObject go = new GameObject(vignette.ToString());
			Camera cam = Child(go, "camera").AddComponent<Camera>();
			// The camera sits 100 units behind the close-up root. A half-height of 384 units spans
			// 768 units top to bottom, and depth 2 draws it after lower-depth cameras.
			cam.transform.localPosition = new Vector3(0, 0, -100);
			cam.orthographicSize = 384;
			cam.depth = 2;
			build(go);
		});
	}

	/// <summary>A level that holds one close-up, with the button that opens it and a probe.</summary>
	protected static Action Level(Scene scene, Vignette vignette, Action<GameObject> dress = null)
	{
		return () =>
		{
			// The root is named after the scene. HeardBy finds the root under that name.
			SceneRoot root = Root<SceneRoot>(scene.ToString());
			root.OurSceneName = scene;
			root.vignettes.Add(vignette);
			root.gameObject.AddComponent<Heard>();
			// OpenVignette taps this object by its name "show", so a level holds one such button.
			Button<VignetteShowButton>(Child(root.gameObject, "_nav"), "show", -500, 0).vignette = vignette;
			if (dress != null)
			{
				dress(root.gameObject);
			}
		};
	}

	/// <summary>The close-up's button tapped.</summary>
	protected static T OpenVignette<T>() where T : VignetteRoot
	{
		Tap(At(GameObject.Find("show")));
		// The cast gives null when nothing is open or a different close-up type is open, and the
		// assert then fails.
		T opened = VignetteRoot.CurrentlyOpen as T;
		Assert.NotNull(opened);
		return opened;
	}

	protected static T Root<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		// Every root built through here sits at z = 10.
		go.transform.position = new Vector3(0, 0, 10);
		return go.AddComponent<T>();
	}

	protected static T Button<T>(GameObject parent, string name, float x, float y) where T : Component
	{
		return Touchable(parent, name, x, y).AddComponent<T>();
	}

	/// <summary>The screen point of an object, seen by the camera that draws it.</summary>
	protected static Vector2 At(GameObject go)
	{
		// A close-up root has its own camera child from RegisterVignette. A level root has none
		// and falls back to the main camera.
		Camera cam = go.transform.root.GetComponentInChildren<Camera>();
		return (cam != null ? cam : Camera.main).WorldToScreenPoint(go.transform.position);
	}

	/// <summary>A finger put down, moved and held, then lifted.</summary>
	protected static void Drag(Vector2 from, Vector2 to)
	{
		// Each phase gets its own frame, so Began and Moved arrive in separate frames.
		Input.SetTouches(new Touch(0, from, TouchPhase.Began));
		Engine.Frame();
		Input.SetTouches(new Touch(0, to, TouchPhase.Moved));
		Engine.Frame();
		// The finger is held for 0.4 s before lifting. The 0.7 s run afterwards lets what the
		// release starts play out.
		Engine.Run(0.4f);
		Input.SetTouches(new Touch(0, to, TouchPhase.Ended));
		Engine.Run(0.7f);
	}

	/// <summary>A finger on a knob, turned about its centre from one angle to another (degrees).</summary>
	protected static void Turn(GameObject knob, float from, float to)
	{
		Vector2 centre = At(knob);
		// Gives the point 100 units from the centre at angle a. For example, 0 gives (cx + 100,
		// cy) and 90 gives (cx, cy + 100).
		Func<float, Vector2> on = a => new Vector2(centre.x + 100 * (float)Math.Cos(a * Math.PI / 180), centre.y + 100 * (float)Math.Sin(a * Math.PI / 180));
		Drag(on(from), on(to));
	}

	/// <summary>The game travels on to that scene (which the test leaves unbuilt).</summary>
	protected static void AssertGoesTo(Scene scene, float seconds = 15f)
	{
		// Only the load request is checked, since no build action is registered for the target.
		Assert.True(Engine.RunUntil(() => Engine.LoadedScenes.Contains(scene.ToString()), seconds), "no load of " + scene);
	}

	protected static bool Unlocked(AchievementSystem.ACHIEVEMENT_TYPE type)
	{
		return new LocalInterface().IsAchievementUnlocked(type);
	}

	/// <summary>The text the HUD's popup shows, if one is up.</summary>
	protected static string Popup()
	{
		// The popup is found by the name Unity gives an instantiated copy, with "(Clone)"
		// appended.
		GameObject popup = GameObject.Find("popupText(Clone)");
		return popup == null ? null : popup.GetComponentInChildren<TextMesh>().text;
	}

	/// <summary>What the level's probe heard from its close-up.</summary>
	protected static List<string> HeardBy(Scene scene)
	{
		return GameObject.Find(scene.ToString()).GetComponent<Heard>().Messages;
	}
}

public class EnginePuzzleTests : PuzzleTest
{
	/// <summary>
	/// Each pair is a mount name and the piece it takes. The mount name is also the save key for
	/// its piece, as "middlePoleMount" holds "LPole". The tests fit the last pair apart from the
	/// first seven.
	/// </summary>
	static readonly string[][] Parts =
	{
		new[] { "batteryMount", "battery" }, new[] { "gaugeMount", "gauge" }, new[] { "smallWheelMount", "wheel" },
		new[] { "beltMount", "belt" }, new[] { "transmissionMount", "tranny" }, new[] { "leftPipeMount", "femalePart" },
		new[] { "rightPipeMount", "malePart" }, new[] { "middlePoleMount", "LPole" },
	};

	static void BuildEngine()
	{
		sub_engine_minigame scene = Root<sub_engine_minigame>("sub_engine_minigame");
		GameObject go = scene.gameObject;
		scene.OurSceneName = Scene.sub_engine_minigame;
		Dictionary<string, EngineMount> mounts = new Dictionary<string, EngineMount>();
		EngineMiniGameHUD hud = Child(go, "engineHUD").AddComponent<EngineMiniGameHUD>();
		hud.magnifierPrefab = Resources.Load("Prefabs/EnginePieceMagnifier") as GameObject;
		hud.phoneHUD = Child(hud.gameObject, "phone");
		hud.tabletHUD = Child(hud.gameObject, "tablet");
		for (int i = 0; i < Parts.Length; i++)
		{
			// Mounts form a row at y = 200 with x = -450 + 120i (i = 7 gives 390). Their phone
			// pieces sit below at y = -250 with the same x.
			EngineMount mount = Button<EngineMount>(go, Parts[i][0], -450 + 120 * i, 200);
			mount.correctEnginePiece = Parts[i][1];
			mount.pieces.Add(Child(mount.gameObject, "dyn_" + Parts[i][1]).AddComponent<EnginePiece>());
			mounts[mount.name] = mount;
			// The phone piece is named "in_" plus the piece name, which is how Fit finds it.
			GameObject piece = Touchable(hud.phoneHUD, "in_" + Parts[i][1], -450 + 120 * i, -250);
			piece.AddComponent<GUIButton>();
			scene.piecesPhone.Add(piece.AddComponent<EnginePiece>());
		}
		RedSwitch redSwitch = Button<GUIButton>(go, "redSwitchMount", -300, 0).gameObject.AddComponent<RedSwitch>();
		Child(redSwitch.gameObject, "dyn_redActivatorOn");
		Child(redSwitch.gameObject, "dyn_redActivatorOff");
		redSwitch.pipeMountSlide = Anim(go, "pipeSlide", "upperLPipeMountSlideIn", "upperLPipeMountSlideOut");
		redSwitch.pipeMountError = Anim(go, "pipeError");
		redSwitch.leftPipeMount = mounts["leftPipeMount"];
		redSwitch.rightPipeMount = mounts["rightPipeMount"];
		// Off in the scene until the load shows it: its Awake starts a timed slide that the load's
		// deactivation would cut short, leaving the switch busy for good.
		redSwitch.gameObject.SetActive(false);
		TrannyArm arm = Child(go, "trannyArm").AddComponent<TrannyArm>();
		Button<GUIButton>(arm.gameObject, "dyn_armOpen", -150, 0);
		Button<GUIButton>(arm.gameObject, "dyn_armClosed", -150, 0);
		Child(arm.gameObject, "dyn_armClosedWrong");
		arm.pipeMount = mounts["middlePoleMount"];
		arm.trannyMount = mounts["transmissionMount"];
		arm.shakeAnimation = Anim(go, "armShake");
		// BigWheel is added to the "bigWheel" object, the parent of the object Anim returns.
		Anim(Child(go, "bigWheel"), "wheel", "bigWheelMountSuccess", "bigWheelMountError").transform.parent.gameObject.AddComponent<BigWheel>();
		Button<GUIButton>(go, "leverMount", 300, 0);
		scene.engineLever = Child(go, "lever");
		Anim(scene.engineLever, "leverPull");
		scene.greenLight = Child(go, "greenLight");
		scene.powerArrow = Anim(go, "powerArrow", "powerArrowSuccess", "powerArrowFail");
		scene.gaugeArrowSuccess = Anim(go, "gaugeArrow");
		scene.gaugeLightAnimation = Anim(go, "gaugeLight");
		scene.leverPulse = Anim(go, "leverPulse");
		scene.redSwitchPulse = Anim(go, "switchPulse");
		scene.trannyArmOpenPulse = Anim(go, "armOpenPulse");
		scene.trannyArmClosedPulse = Anim(go, "armClosedPulse");
		scene.sparkParticle = Child(go, "spark");
	}

	static void Fit(string piece, string mount)
	{
		// Drags from the phone piece's screen point to the mount's screen point.
		Drag(At(GameObject.Find("in_" + piece)), At(GameObject.Find(mount)));
	}

	[Fact]
	public void PiecesInTheirMountsSwitchOnArmShutAndLeverPulledRepairTheEngine()
	{
		StartGame();
		Load(Scene.sub_engine_minigame, BuildEngine);
		sub_engine_minigame scene = UnityEngine.Object.FindObjectOfType(typeof(sub_engine_minigame)) as sub_engine_minigame;
		Assert.True(InJournal(PersistentLogBook.Tab.Entry, 14));
		Assert.False(scene.RedSwitch.IsOn);

		// A piece let go over a mount that does not take it flies back to its slot and counts an error.
		Fit("battery", "gaugeMount");
		Assert.Equal("Hmm, that doesn't work...", Popup());
		Assert.False(scene.Mounts["gaugeMount"].PieceInstalled);
		// One wrong fit so far, so the cumulative count is 1.
		Assert.Equal(1, SceneManager.CumulativeStats.numberOfEnginePuzzleErrors);
		Assert.True(GameObject.Find("in_battery").activeInHierarchy);

		// The first seven parts; the middle pole goes in only after the arm tap.
		foreach (string[] part in Parts.Take(7))
		{
			Fit(part[1], part[0]);
			Assert.True(scene.Mounts[part[0]].HasCorrectPiece, part[0]);
		}
		// The arm is not open after this tap, and the pole is fitted afterwards.
		Tap(At(GameObject.Find("dyn_armOpen")));
		Assert.False(scene.TrannyArm.Open);
		Fit("LPole", "middlePoleMount");
		Tap(At(GameObject.Find("redSwitchMount")));
		Assert.True(scene.RedSwitch.IsOn);
		Assert.NotNull(GameObject.Find("greenLight"));

		Tap(At(GameObject.Find("leverMount")));
		AssertGoesTo(Scene.sub_EngineRoom);
		Assert.True(Unlocked(AchievementSystem.ACHIEVEMENT_TYPE.ENGINE_INTERRUPTED));
		// Stays locked in this run, which made one wrong fit.
		Assert.False(Unlocked(AchievementSystem.ACHIEVEMENT_TYPE.MECHANICAL_GENIUS));
		SceneState saved = Saved("sub_engine_minigame");
		Assert.True(saved.hasKey(SceneRoot.COMPLETED_KEY));
		Assert.Equal("LPole", saved.getValue("middlePoleMount"));
		// Saved values are strings, so booleans read "True" and "False".
		Assert.Equal("True", saved.getValue("RED_SWITCH_STATE"));
		Assert.Equal("False", saved.getValue("TRANNY_ARM_STATE"));
	}

	[Fact]
	public void AHalfBuiltEngineComesBackAsItWasLeft()
	{
		StartGame();
		Load(Scene.sub_engine_minigame, BuildEngine);
		Fit("battery", "batteryMount");
		Tap(At(GameObject.Find("dyn_armOpen")));

		// The next launch.
		Engine.Reset();
		StartGame();
		Load(Scene.sub_engine_minigame, BuildEngine);
		sub_engine_minigame scene = UnityEngine.Object.FindObjectOfType(typeof(sub_engine_minigame)) as sub_engine_minigame;
		Assert.True(scene.Mounts["batteryMount"].HasCorrectPiece);
		Assert.False(scene.Mounts["gaugeMount"].PieceInstalled);
		// The arm was tapped before the relaunch, yet it comes back not open.
		Assert.False(scene.TrannyArm.Open);
		Assert.False(scene.RedSwitch.IsOn);
	}

	[Fact]
	public void APieceTakenBackByATapIsStillOutAfterARelaunch()
	{
		StartGame();
		Load(Scene.sub_engine_minigame, BuildEngine);
		Fit("LPole", "middlePoleMount");
		// Nothing holds the arm shut yet, so a tap on the mount takes the pole back.
		GameObject mount = GameObject.Find("middlePoleMount");
		// Mounts get no GUIButton in BuildEngine; this one is added so the mount takes the tap.
		mount.AddComponent<GUIButton>();
		Tap(At(mount));
		Engine.Run(1f);
		Assert.True(GameObject.Find("in_LPole").activeInHierarchy);

		Engine.Reset();
		StartGame();
		Load(Scene.sub_engine_minigame, BuildEngine);
		sub_engine_minigame scene = UnityEngine.Object.FindObjectOfType(typeof(sub_engine_minigame)) as sub_engine_minigame;
		Assert.False(scene.Mounts["middlePoleMount"].PieceInstalled);
		Assert.True(GameObject.Find("in_LPole").activeInHierarchy);
	}
}

public class RadioPuzzleTests : PuzzleTest
{
	static void BuildRadio(GameObject go)
	{
		// The AudioSource gives radio.audio, whose clip the test checks against the station
		// sounds.
		go.AddComponent<AudioSource>();
		sub_radio radio = go.AddComponent<sub_radio>();
		radio.antenna = Child(go, "antenna");
		radio.powerCord = Child(go, "powerCord");
		radio.knob = Child(go, "knob");
		radio.knobLines = Child(go, "knobLines");
		radio.antennaText = Child(go, "antennaText");
		radio.powerCordText = Child(go, "powerCordText");
		radio.knobText = Child(go, "knobText");
		radio.turnOnKnob = Button<GUIButton>(go, "turnOnKnob", -300, 0).gameObject;
		radio.turnOnKnobText = Child(go, "turnOnKnobText");
		radio.turnOnDial = Child(go, "turnOnDial").transform;
		radio.radioLights = Anim(go, "radioLights");
		// The needle starts at x = -45. The asserted results, -65 after a 20 degree turn and -75
		// after a 30 degree turn, both fit one unit to the left per degree turned.
		radio.tuningLine = Child(go, "tuningLine", -45, 100).transform;
		radio.tuningKnob = Touchable(go, "tuningKnob", 200, -100, 300);
		GUIKnobControl control = radio.tuningKnob.AddComponent<GUIKnobControl>();
		control.knob = Child(radio.tuningKnob, "dial");
		radio.blankRadioStation = Child(go, "blank");
		// Index 2 is the headquarters station; reaching it fixes the radio.
		radio.radioStations = new[] { Child(go, "station0"), Child(go, "station1"), Child(go, "HQ") };
		// Separate clip instances, so Assert.Same can tell which one is playing.
		radio.radioStationSounds = new[] { new AudioClip(), new AudioClip(), new AudioClip() };
		radio.staticSound = new AudioClip();
	}

	[Fact]
	public void WireAntennaAndKnobFittedSwitchedOnAndTunedToHeadquartersFixTheRadio()
	{
		StartGame();
		// All three parts are in the inventory before the close-up opens, and the test then
		// expects ALWAYS_BE_PREPARED to be unlocked.
		foreach (string item in new[] { "in_wire", "in_hanger", "in_knob" })
		{
			StateManager.Instance.GetInventory().AddItem(item);
		}
		RegisterVignette(Vignette.sub_radio, BuildRadio);
		Load(Scene.sub_Lounge, Level(Scene.sub_Lounge, Vignette.sub_radio));
		sub_radio radio = OpenVignette<sub_radio>();
		Assert.True(Unlocked(AchievementSystem.ACHIEVEMENT_TYPE.ALWAYS_BE_PREPARED));

		// The switch shows only once all three parts are in.
		radio.SendMessage("OnItemMagnifierHit", Hit("in_wire"));
		radio.SendMessage("OnItemMagnifierHit", Hit("in_hanger"));
		Assert.False(radio.turnOnKnob.activeSelf);
		radio.SendMessage("OnItemMagnifierHit", Hit("in_knob"));
		Assert.True(radio.turnOnKnob.activeSelf);
		Assert.True(InJournal(PersistentLogBook.Tab.Objectives, (int)LogBookUnlocks.ChapterOne.Objective.CrossOutRadioDial));
		Tap(At(radio.turnOnKnob));
		// The switch object is destroyed once tapped, so it compares equal to null.
		Assert.True(radio.turnOnKnob == null);

		// A turn to another station plays it and leaves the puzzle open.
		Turn(radio.tuningKnob, 0, 20);
		Assert.Equal(-65f, radio.tuningLine.localPosition.x, 3);
		Assert.True(radio.radioStations[0].activeSelf);
		Assert.Same(radio.radioStationSounds[0], radio.audio.clip);
		Assert.True(VignetteRoot.IsVignetteOpen);

		// A further 40 degrees brings the HQ station up.
		Turn(radio.tuningKnob, 20, 60);
		Assert.True(radio.radioStations[2].activeSelf);
		// The close-up closes by itself once fixed.
		Assert.True(Engine.RunUntil(() => !VignetteRoot.IsVignetteOpen, 10f));
		Assert.Equal(new[] { "OnUpdateRadioState", "OnRadioFixed" }, HeardBy(Scene.sub_Lounge).Distinct());
		Assert.True(InJournal(PersistentLogBook.Tab.Entry, (int)LogBookUnlocks.ChapterOne.Entry.FinishRadio3));
		Assert.True(InJournal(PersistentLogBook.Tab.Objectives, (int)LogBookUnlocks.ChapterOne.Objective.CrossOutRadio));
		SceneState saved = Saved("sub_Lounge");
		Assert.Equal("True", saved.getValue(sub_radio.RADIO_ON_STATE));
		// A close-up's completion key is stored in its level's state, prefixed with the close-up's
		// name.
		Assert.True(saved.hasKey("sub_radio" + SceneRoot.COMPLETED_KEY));
	}

	[Fact]
	public void TheTuningKnobGrabbedAwayFromItsMarkMovesTheNeedleByTheTurnOnly()
	{
		StartGame();
		RegisterVignette(Vignette.sub_radio, BuildRadio);
		Load(Scene.sub_Lounge, Level(Scene.sub_Lounge, Vignette.sub_radio));
		sub_radio radio = OpenVignette<sub_radio>();
		// These hits fit the parts without them first being added to the inventory.
		foreach (string item in new[] { "in_wire", "in_hanger", "in_knob" })
		{
			radio.SendMessage("OnItemMagnifierHit", Hit(item));
		}
		Tap(At(radio.turnOnKnob));

		// Grabbed at the top and turned 30 degrees.
		Turn(radio.tuningKnob, 90, 120);

		Assert.Equal(-75f, radio.tuningLine.localPosition.x, 3);
	}
}

public class TrunkCodeTests : PuzzleTest
{
	static void BuildBoard()
	{
		GameObject go = Root<SceneRoot>("sub_bulletinBoard").gameObject;
		go.GetComponent<SceneRoot>().OurSceneName = Scene.sub_bulletinBoard;
		sub_bullitinBoard board = go.AddComponent<sub_bullitinBoard>();
		board.trunkPaper = Child(go, "in_trunk", -200, 0);
		board.codeGameObject = Child(go, "code", 200, 0);
		// Both pieces are scaled up 60 times.
		board.trunkPaper.transform.localScale = board.codeGameObject.transform.localScale = new Vector3(60, 60, 1);
		board.codeFader = Child(go, "codeFader");
		board.trunkCodeTextMesh = Child(go, "codeText").AddComponent<TextMesh>();
	}

	static void BuildTrunk(GameObject go)
	{
		sub_Trunk trunk = go.AddComponent<sub_Trunk>();
		trunk.closedState = Child(go, "closed");
		trunk.openState = Child(go, "open");
		trunk.Wire = Button<CollectibleInventoryItem>(trunk.openState, "in_wire", 0, -200);
		// The dials sit at x = -300, -100, 100 and 300.
		for (int i = 0; i < 4; i++)
		{
			TrunkNumberDial dial = Button<TrunkNumberDial>(trunk.closedState, "dial" + i, -300 + 200 * i, 0);
			dial.currentPositionDisplay = Child(dial.gameObject, "number").AddComponent<TextMesh>();
			dial.numberBlur = Child(dial.gameObject, "blur");
			trunk.numberDials.Add(dial);
		}
	}

	/// <summary>A dial flicked up (or down) by that many numbers.</summary>
	static void Flick(TrunkNumberDial dial, int steps)
	{
		Vector2 from = At(dial.gameObject);
		// Each step is 30 units, plus 15 in the flick's direction. For example, 3 steps drag up
		// 105 and -2 steps drag down 75. Zero steps gives no movement. The test flicks code - 1
		// steps to reach each digit, so each dial starts at 1.
		Drag(from, new Vector2(from.x, from.y + 30 * steps + 15 * Math.Sign(steps)));
	}

	[Fact]
	public void TheBoardMakesTheCodeAndOnlyThatCodeOpensTheTrunk()
	{
		StartGame();
		Load(Scene.sub_bulletinBoard, BuildBoard);
		// The code is saved in the chapter state as four digits joined by ":".
		int[] code = Chapter1.GetChapterSceneState().getValue(Chapter1.TRUNK_CODE).Split(':').Select(int.Parse).ToArray();
		Assert.Equal(4, code.Length);
		Assert.All(code, digit => Assert.InRange(digit, 1, 9));
		Assert.Equal(string.Join(" ", code), GameObject.Find("codeText").GetComponent<TextMesh>().text);

		// The round over, the trunk paper collected, the code flies to the journal and the game returns to the lounge.
		RegisterVignette(Vignette.sub_trunk, BuildTrunk);
		// The lounge build action is registered before the round ends, so the trip back can build
		// it with its lock box text.
		Engine.RegisterScene("sub_Lounge", Level(Scene.sub_Lounge, Vignette.sub_trunk,
			go => Child(go, "lockBoxCode").AddComponent<LockBoxCode>().textMesh = Child(go, "lockBoxText").AddComponent<TextMesh>()));
		// The message is sent straight to the board instead of finding every object.
		GameObject.Find("sub_bulletinBoard").SendMessage("FindAndSeekFinished");
		Tap(At(GameObject.Find("in_trunk")));
		AssertGoesTo(Scene.sub_Lounge);
		Assert.True(Engine.RunUntil(() => GUIController.Instance.IsActive, 10f));
		Assert.True(InJournal(PersistentLogBook.Tab.Entry, 3));
		Assert.True(Saved("sub_bulletinBoard").hasKey(SceneRoot.COMPLETED_KEY));
		// The lock box shows the digits run together; the board showed them separated by spaces.
		Assert.Equal(string.Concat(code), GameObject.Find("lockBoxText").GetComponent<TextMesh>().text);

		// Three dials right and one wrong leave the trunk shut; putting the first right opens it.
		sub_Trunk trunk = OpenVignette<sub_Trunk>();
		// Gives a digit from 1 to 9 that differs from code[0]: 9 gives 1 and 4 gives 5.
		int wrong = code[0] % 9 + 1;
		Flick(trunk.numberDials[0], wrong - 1);
		for (int i = 1; i < 4; i++)
		{
			Flick(trunk.numberDials[i], code[i] - 1);
		}
		Assert.False(trunk.openState.activeSelf);
		Assert.Equal(wrong + ":" + string.Join(":", code.Skip(1)), Saved("sub_Lounge").getValue("CURRENT_COMBINATION"));
		// The step count is negative when wrong is larger than code[0]. For example, code 4 and
		// wrong 5 flick one step down.
		Flick(trunk.numberDials[0], code[0] - wrong);
		Assert.True(trunk.openState.activeSelf);
		Assert.Equal("UNLOCKED", Saved("sub_Lounge").getValue("CURRENT_STATE"));

		Tap(At(trunk.Wire.gameObject));
		Assert.True(Engine.RunUntil(() => !VignetteRoot.IsVignetteOpen, 10f));
		// Exactly one message, the wire; nothing else is sent to the level.
		Assert.Equal(new[] { "OnWireCollected" }, HeardBy(Scene.sub_Lounge));
		Assert.True(Saved("CHAPTER1").hasKey(sub_Trunk.TRUNK_COMPLETE));
		Assert.True(Saved("sub_Lounge").hasKey("sub_trunk" + SceneRoot.COMPLETED_KEY));
	}
}

public class SonarFuseTests : PuzzleTest
{
	/// <summary>
	/// Index i fits fuseSpot i.
	/// </summary>
	static readonly string[] FuseItems = { "in_fusered", "in_fuseorange", "in_fusegreen", "in_fusepurple" };

	static void BuildSonar()
	{
		sub_Sonar sonar = Root<sub_Sonar>("sub_Sonar");
		GameObject go = sonar.gameObject;
		sonar.OurSceneName = Scene.sub_Sonar;
		sonar.Fusebox_Closed = Button<GUIButton>(go, "fuseboxClosed", -300, 0).gameObject;
		sonar.Fusebox_Open = Child(go, "fuseboxOpen");
		sonar.Cover_Lit = Child(go, "coverLit");
		sonar.OldFuses = Button<GUIButton>(sonar.Fusebox_Open, "oldFuses", -100, 0).gameObject;
		Animation flyOut = sonar.OldFuses.AddComponent<Animation>();
		// The fly-out clip lasts half a second, well inside the 2 s wait for the spots.
		flyOut.clip = new AnimationClip { name = "oldFusesOut", length = 0.5f };
		sonar.Fuses = new List<GameObject>();
		sonar.GlowingFuses = new List<GameObject>();
		sonar.FuseParticleSystems = new List<ParticleSystem>();
		sonar.FuseSpots = new List<GameObject>();
		for (int i = 0; i < 4; i++)
		{
			sonar.Fuses.Add(Child(sonar.Fusebox_Open, "fuse" + i));
			sonar.GlowingFuses.Add(Child(sonar.Fusebox_Open, "glowingFuse" + i));
			sonar.FuseParticleSystems.Add(Child(sonar.Fusebox_Open, "sparks" + i).AddComponent<ParticleSystem>());
			// The spots sit at x = 0, 100, 200 and 300 inside the open fusebox.
			sonar.FuseSpots.Add(Touchable(sonar.Fusebox_Open, "fuseSpot" + i, 100 * i, 0));
		}
		sonar.accessCard = Button<CollectibleInventoryItem>(go, "in_accesscard", 300, -200);
		sonar.cardShadow = Child(go, "cardShadow");
	}

	[Fact]
	public void CardTakenPanelOpenedOldFusesOutAndFourFusesInStartTheAttack()
	{
		StartGame();
		Load(Scene.sub_Sonar, BuildSonar);
		sub_Sonar sonar = UnityEngine.Object.FindObjectOfType(typeof(sub_Sonar)) as sub_Sonar;
		Tap(At(sonar.accessCard.gameObject));
		Assert.False(sonar.cardShadow.activeSelf);
		Assert.True(Engine.RunUntil(() => InJournal(PersistentLogBook.Tab.Entry, 7), 10f));
		Tap(At(sonar.Fusebox_Closed));
		Assert.True(sonar.Fusebox_Open.activeSelf);
		Tap(At(sonar.OldFuses));
		Assert.True(Engine.RunUntil(() => sonar.FuseSpots.All(spot => spot.activeSelf), 2f));
		Assert.Equal("FUSES_OUT", Saved("sub_Sonar").getValue("SUB_SONAR_STATE"));

		// A hint with no new fuses at hand finds nothing to do and costs nothing.
		Tap(At(HUD.Instance.hintButton.gameObject));
		Assert.Equal(HUD.NO_HINT_MESSAGE, Popup());
		// The hint count still reads 4.
		Assert.Equal("4", HUD.Instance.hintsLeftText.text);

		for (int i = 0; i < 4; i++)
		{
			// Each fuse goes onto the spot with its own index.
			sonar.SendMessage("OnItemMagnifierHit", Hit(FuseItems[i], "fuseSpot" + i));
		}
		AssertGoesTo(Scene.sub_cockpit);
		// The engine's Device.Calls record shows the attack video was played.
		Assert.Contains(Device.Calls, call => call.Method == "playPrecachedVideo");
		Assert.Equal(Chapter1.Chapter1State.PIRATE_ATTACK, Chapter1.CurrentState);
		Assert.True(InJournal(PersistentLogBook.Tab.Objectives, 10));
		Assert.True(InJournal(PersistentLogBook.Tab.Entry, 12));
		SceneState saved = Saved("sub_Sonar");
		// The four fuse states are joined by ":".
		Assert.Equal("PLACED:PLACED:PLACED:PLACED", saved.getValue("SUB_SONAR_FUSE_STATE"));
		Assert.Equal("REMOVED", saved.getValue("SUB_SONAR_CARD_STATE"));
		Assert.True(saved.hasKey(SceneRoot.COMPLETED_KEY));
		Assert.Equal("PIRATE_ATTACK", Saved("CHAPTER1").getValue(Chapter1.CURRENT_STATE));
	}
}
