/*
 * Tests that play Chapter 3 puzzles through and check what they save and where the game goes. Each
 * Build method makes a scene or close-up, and the test loads it and acts on it with touches, item
 * uses and sent messages. The covered puzzles are the constellation door, glass window, Mona,
 * potion book, lever and desk. The door, window and Mona tests also seed or reload saved state
 * before loading, to check what comes back on a later visit.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class Chapter3PuzzleTests : LaterPuzzleTest
{
	/// <summary>
	/// These names are the prefixes for the star groups and the pegs on each wheel.
	/// </summary>
	static readonly string[] Shapes = { "eye", "star", "heart", "moon" };

	/// <summary>
	/// The door scene: four star shapes of six groups, six wheels with a drag button each, the
	/// stage and crank clips, the crank slot and the knob. Each stage asks for one wheel only.
	/// </summary>
	static ConstellationPuzzle BuildDoor()
	{
		ConstellationPuzzle door = Root<ConstellationPuzzle>(Scene.house_Door);
		GameObject root = door.gameObject;
		// Four stages, each listing six wheel positions separated by commas, with one wheel set
		// per stage. The test reaches stage k by turning wheel k to one less than the number given
		// here.
		door.correctRotations.AddRange(new[] { "3,0,0,0,0,0", "0,4,0,0,0,0", "0,0,5,0,0,0", "0,0,0,6,0,0" });
		GameObject spin = Go("WheelsSpin", root);
		foreach (string shape in Shapes)
		{
			GameObject stars = Go(shape + "Stars", root);
			for (int j = 0; j < 6; j++)
			{
				// Star paths read like "eyeStars/group0/star", the path the test looks up.
				GameObject star = Go("star", Go("group" + j, stars));
				Go("starOn", star);
				Go("starOff", star);
				star.AddComponent<Star>();
			}
		}
		for (int i = 1; i <= 6; i++)
		{
			// The wheels sit at x = 2i - 7 (-5 to 5) on y = 2, with their drag buttons below at y
			// = -2 under WheelsSpin.
			GameObject wheel = Go("Wheel" + i, root, 2 * i - 7, 2);
			GameObject button = Box("Wheel_btn" + i, spin, 2 * i - 7, -2);
			foreach (string shape in Shapes)
			{
				Go(shape + "Pegs", wheel);
				Go(shape + "Pegs", button);
			}
			button.AddComponent<GUIButton>();
			button.AddComponent<WheelButton>();
		}
		// Five step animations, for stages 0 through 4.
		for (int i = 0; i <= 4; i++)
		{
			GameObject step = Go("step" + i, root);
			Add<MeshRenderer>("const_main", step);
			door.stepAnimations.Add(Anim(step, 0.5f));
		}
		Go("moonAniPegs", root);
		Anim(Button("upper_stone", root, -5, 0), 0.5f, "rockWiggle_ani", "rockFall_ani");
		Anim(Button("intercom_string", root, -3, 0), 0.5f);
		Add<MeshRenderer>("bulb", root);
		Add<MeshRenderer>("ani_crank", root).enabled = false;
		Go("in_crank", Go("complete_moon", Go("crank", Go("_dynamic", root))));
		door.knob = Go("knob", root, 5, 0);
		// The knob control turns the knob object itself.
		door.knob.AddComponent<GUIKnobControl>().knob = door.knob;
		door.openDoor = Button("open_door", root, 0, 0);
		door.navArrow = Go("navArrow", root);
		Anim(Go("arrow", door.navArrow), 0.5f);
		return door;
	}

	/// <summary>Drags a wheel's button round its centre until the wheel shows the given position.</summary>
	static void TurnWheel(WheelButton wheel, int position)
	{
		Vector2 centre = At(wheel.gameObject);
		// 45 degrees per position, so eight positions make a full turn. For example, going from
		// position 0 to 2 drags 90 degrees.
		double angle = (position - wheel.CurrentRotation) * Math.PI / 4;
		// The drag starts 20 units to the right of the button's centre and ends 20 units from it
		// at the target angle.
		Drag(centre + new Vector2(20, 0), centre + new Vector2(20 * (float)Math.Cos(angle), 20 * (float)Math.Sin(angle)), 0.1f);
		Engine.Run(2f);
	}

	[Fact]
	public void ConstellationDoorOpensAfterFourStagesTheCrankAndTheKnob()
	{
		Start();
		ConstellationPuzzle door = null;
		Load(Scene.house_Door, () => door = BuildDoor());
		WheelButton[] wheels = Enumerable.Range(1, 6).Select(i => GameObject.Find("Wheel_btn" + i).GetComponent<WheelButton>()).ToArray();

		// A wheel set wrong leaves its stars dark and the stage where it is.
		TurnWheel(wheels[0], wheels[0].CurrentRotation == 4 ? 5 : 4);
		Assert.Equal(0, door.currentWheelStep);
		Assert.False(GameObject.Find("eyeStars/group0/star").transform.Find("starOn").gameObject.activeSelf);

		int[] answers = { 3, 4, 5, 6 };
		for (int stage = 0; stage < 4; stage++)
		{
			// A turn is made only when still on this stage; the check below still requires the
			// next stage to be reached.
			if (door.currentWheelStep == stage)
			{
				TurnWheel(wheels[stage], answers[stage] - 1);
			}
			Assert.Equal(stage + 1, door.currentWheelStep);
		}
		Assert.Equal("4", Saved(Scene.house_Door).getValue("CurrentStep"));

		// The knob does nothing until the crank is in its slot.
		door.SendMessage("GUIKnobControlChanged", new GUIKnobControl.GUIKnobEvent(3, 0.3f, 90, 90, door.knob));
		door.SendMessage("GUIKnobControlChanged", new GUIKnobControl.GUIKnobEvent(3, 0.3f, 90, 0, door.knob));
		Engine.Run(1f);
		Assert.False(door.puzzleCompleted);

		Use("in_crank", door.gameObject, "crank_collider");
		Assert.Equal("True", Saved(Scene.house_Door).getValue("CrankPlaced"));
		door.SendMessage("GUIKnobControlChanged", new GUIKnobControl.GUIKnobEvent(3, 0.3f, 90, 90, door.knob));
		door.SendMessage("GUIKnobControlChanged", new GUIKnobControl.GUIKnobEvent(3, 0.3f, 90, 0, door.knob));
		Engine.Run(2f);

		Assert.Equal("True", Saved(Scene.house_Door).getValue("PuzzleCompleted"));
		Assert.True(Unlocked(AchievementSystem.ACHIEVEMENT_TYPE.STARS_ALIGNED));
		// Minigame completion is saved in MINIGAME as "COMPLETED" plus the scene name.
		Assert.True(Saved("MINIGAME").hasKey("COMPLETEDhouse_Door"));
		Assert.True(InJournal((int)LogBookUnlocks.ChapterThree.Entry.EnterDoor));
		Assert.True(door.navArrow.activeSelf);
		Tap(door.openDoor);
		// Six seconds of engine time let the travel to the atrium finish.
		Engine.Run(6f);
		Assert.Equal("house_Atrium", Engine.LoadedScenes.Last());
	}

	[Fact]
	public void TheCrankTurnedBeforeTheStagesAreSolvedLeavesTheDoorShut()
	{
		Start();
		ConstellationPuzzle door = null;
		Load(Scene.house_Door, () => door = BuildDoor());
		Use("in_crank", door.gameObject, "crank_collider");
		door.SendMessage("GUIKnobControlChanged", new GUIKnobControl.GUIKnobEvent(3, 0.3f, 90, 90, door.knob));
		door.SendMessage("GUIKnobControlChanged", new GUIKnobControl.GUIKnobEvent(3, 0.3f, 90, 0, door.knob));
		Engine.Run(2f);

		Assert.False(door.puzzleCompleted);
		Assert.False(door.openDoor.activeSelf);
		Assert.False(Unlocked(AchievementSystem.ACHIEVEMENT_TYPE.STARS_ALIGNED));
	}

	[Fact]
	public void TheDoorOpenedAfterTheIntercomWasPulledIsSavedOpen()
	{
		Start();
		// Every stage solved and the crank in its slot on an earlier visit.
		StateManager.Instance.GetScene(Scene.house_Door.ToString()).AddObject("CurrentStep", "4");
		StateManager.Instance.GetScene(Scene.house_Door.ToString()).AddObject("CrankPlaced", "True");
		ConstellationPuzzle door = null;
		Load(Scene.house_Door, () => door = BuildDoor());
		// Waits 6 s after the tap for the intercom to finish.
		Tap(GameObject.Find("intercom_string"), 6f);
		Assert.Equal("True", Saved(Scene.house_Door).getValue("IntercomUsed"));

		door.SendMessage("GUIKnobControlChanged", new GUIKnobControl.GUIKnobEvent(3, 0.3f, 90, 90, door.knob));
		door.SendMessage("GUIKnobControlChanged", new GUIKnobControl.GUIKnobEvent(3, 0.3f, 90, 0, door.knob));
		Engine.Run(2f);

		// No wheel was touched this visit; the seeded step count and crank are enough.
		Assert.True(door.openDoor.activeSelf);
		Assert.Equal("True", Saved(Scene.house_Door).getValue("PuzzleCompleted"));
	}

	/// <summary>
	/// The item names are "in_glass" plus the capitalised shape, as in "in_glassOctagon".
	/// Bottom-row leaf p gets a blank of Glass[p].
	/// </summary>
	static readonly string[] Glass = { "star", "circle", "pentagon", "square", "triangle", "octagon" };

	/// <summary>
	/// The window: two rows of seven leaves (counted from the right), three wheels a row whose
	/// buttons are the wheels themselves, a blank of each shape on the bottom row. The top row is
	/// left as one turn of its first wheel leaves a solved window.
	/// </summary>
	static house_GlassWindow BuildWindow()
	{
		house_GlassWindow window = Root<house_GlassWindow>(Scene.house_GlassWindow);
		window.pieceRoot = Go("pieces", window.gameObject);
		window.solvedRoot = Go("solved", window.gameObject);
		window.glassStarPiece = Go("glassStar", window.gameObject);
		for (int row = 0; row < 2; row++)
		{
			GameObject line = Go(row == 0 ? "topRow" : "bottomRow", window.pieceRoot, 0, row == 0 ? 2 : -2);
			WindowWheel[] wheels = new WindowWheel[3];
			for (int w = 0; w < 3; w++)
			{
				// The colliders are named 1 to 3 on the top row and 4 to 6 on the bottom, at x =
				// 2, 0 and -2, counted from the right.
				wheels[w] = Touchable<WindowWheel>("circle_collider" + (3 * row + w + 1), line, 2 - 2 * w, 0);
				wheels[w].gameObject.AddComponent<GUIButton>();
			}
			for (int p = 0; p < 7; p++)
			{
				bool turned = row == 0 && p < 3;
				// On the top row, leaves 0 and 2 trade places and leaf 1 stays where it is (0 goes
				// to 2, 1 to 1, 2 to 0). Every other leaf sits at its own index.
				int place = turned && p != 1 ? 2 - p : p;
				// Odd leaves ride on wheel p / 2 (1 on wheel 0, 3 on 1, 5 on 2). Even leaves sit
				// on the row at x = 3 - place, so place 0 is at x = 3 and place 6 at x = -3.
				WindowWheelLeaf leaf = p % 2 == 1 ? Add<WindowWheelLeaf>("leaf" + row + p, wheels[p / 2].gameObject) : Add<WindowWheelLeaf>("leaf" + row + p, line, 3 - place, 0);
				leaf.correctPosition = p;
				leaf.currentPosition = place;
				leaf.currentRotation = turned ? 180 : 0;
				(row == 0 ? window.topLeaves : window.bottomLeaves).Add(leaf);
				// Six blanks for leaves 0 to 5; leaf 6 has none.
				if (row == 1 && p < 6)
				{
					BlankPiece blank = Add<BlankPiece>("blank", leaf.gameObject);
					blank.pieceName = Glass[p];
					blank.correctPosition = p;
					blank.gameObject.AddComponent<MeshRenderer>();
				}
			}
			if (row == 0)
			{
				// The first wheel is set to 180 degrees to match the turned leaves it carries.
				wheels[0].currentRotation = 180;
				wheels[0].transform.eulerAngles = new Vector3(0, 0, 180);
			}
		}
		return window;
	}

	[Fact]
	public void GlassWindowKeepsItsPiecesAndWheelTurnsOverARelaunchAndOpensWhenEveryLeafIsInPlace()
	{
		Start();
		Load(Scene.house_GlassWindow, () => BuildWindow());
		// A wrong wheel turns its leaves out of place; placing the pieces saves them as they are.
		Tap(GameObject.Find("circle_collider2"), 1f);
		foreach (string shape in Glass)
		{
			// Each shape is used on the window root.
			Use("in_glass" + char.ToUpper(shape[0]) + shape.Substring(1), GameObject.Find(Scene.house_GlassWindow.ToString()));
		}
		Engine.Run(2f);
		Assert.Null(GameObject.Find("blank"));
		Assert.Equal("True", Saved(Scene.house_GlassWindow).getValue("OCTAGON_PLACED"));
		// The wheel turn is saved as a string.
		Assert.Equal("180", Saved(Scene.house_GlassWindow).getValue("WHEEL_ROTATION1"));
		Assert.False(Saved("CHAPTER3").hasKey("COMPLETED_WINDOW"));

		Relaunch();
		Load(Scene.house_GlassWindow, () => BuildWindow());
		// The same wheel tapped again, then the top row's first wheel, leave the window solved, as
		// the asserts below expect.
		Tap(GameObject.Find("circle_collider2"), 1f);
		Tap(GameObject.Find("circle_collider1"), 1f);

		// Compared as the lowercase string "true".
		Assert.Equal("true", Saved("CHAPTER3").getValue("COMPLETED_WINDOW"));
		Assert.True(Saved(Scene.house_GlassWindow).hasKey(SceneRoot.COMPLETED_KEY));
		Assert.True(Saved("MINIGAME").hasKey("COMPLETEDhouse_GlassWindow"));
		Engine.Run(3f);
		Assert.Equal("house_Hallway", Engine.LoadedScenes.Last());
	}

	/// <summary>
	/// Mona: four display circles, five groups of five hidden items (two shown a group), four dials
	/// at the bottom and two orbs.
	/// </summary>
	static house_Mona BuildMona()
	{
		house_Mona mona = Root<house_Mona>(Scene.house_Mona);
		GameObject root = mona.gameObject;
		mona.glowMat = Add<MeshRenderer>("glow", root).material;
		mona.orbsRollIn = Anim(Go("orbs", root), 0.5f);
		mona.collectibleOrbs = new[] { Add<CollectibleInventoryItem>("orb0", mona.orbsRollIn.gameObject), Add<CollectibleInventoryItem>("orb1", mona.orbsRollIn.gameObject) };
		mona.circles = new mona_Circle[4];
		mona.dials = new mona_Dial[4];
		mona.attentionDirectors = new ParticleSystem[4];
		for (int i = 0; i < 4; i++)
		{
			// Dials sit at x = -3, -1, 1 and 3 on y = -2.5, and their correct sections are 1 to 4.
			mona_Circle circle = mona.circles[i] = Add<mona_Circle>("circle" + i, root);
			circle.cover = Add<mona_Cover>("cover", circle.gameObject);
			circle.cover.blades = new[] { Anim(Go("blade", circle.cover.gameObject), 0.3f) };
			circle.icons = Add<mona_ObjectToggler>("icons", circle.gameObject);
			circle.icons.gameObjects = Enumerable.Range(0, 6).Select(k => Go("icon" + k, circle.icons.gameObject)).ToArray();
			circle.progressBar = Add<mona_ProgressBar>("bar", circle.gameObject);
			circle.progressBar.balls = new[] { Go("ball0", circle.progressBar.gameObject), Go("ball1", circle.progressBar.gameObject) };
			mona.dials[i] = Touchable<mona_Dial>("dial" + i, root, 2 * i - 3, -2.5f);
			mona.dials[i].correctSection = i + 1;
			mona.attentionDirectors[i] = Add<ParticleSystem>("attention" + i, root);
		}
		mona.groups = new mona_CollectibleGroup[5];
		for (int g = 0; g < 5; g++)
		{
			mona_CollectibleGroup group = mona.groups[g] = Add<mona_CollectibleGroup>("group" + g, root);
			group.trimSize = 2;
			group.fadeSound = Sound();
			// Items run from x = -4 to 4 along row y = 2.5 - g, with names like "item23" for group
			// 2, item 3.
			group.items = Enumerable.Range(0, 5).Select(k => Touchable<mona_CollectibleObject>("item" + g + k, group.gameObject, 2 * k - 4, 2.5f - g)).ToArray();
			foreach (mona_CollectibleObject item in group.items)
			{
				item.gameObject.AddComponent<MeshRenderer>();
			}
		}
		return mona;
	}

	static string GroupFlags(house_Mona mona)
	{
		// One flag string per group, joined by spaces, so the whole state can be compared across a
		// relaunch.
		return string.Join(" ", mona.groups.Select(g => g.CreateFlags()).ToArray());
	}

	/// <summary>Taps the shown items of the group whose items can be picked, then waits out its fade.</summary>
	static void CollectGroup(house_Mona mona)
	{
		// Single throws unless exactly one active group has pickable items.
		mona_CollectibleGroup group = mona.groups.Single(g => g.gameObject.activeInHierarchy && !g.items[0].disabled);
		foreach (mona_CollectibleObject item in group.items.Where(i => i.gameObject.activeInHierarchy))
		{
			Tap(item.gameObject);
		}
		// Waits 4 s for the group's fade.
		Engine.Run(4f);
	}

	[Fact]
	public void MonaGroupsComeBackAsTheyWereAfterARelaunchAndTheDialsAndOrbsFinishThePuzzle()
	{
		Start();
		house_Mona mona = null;
		Load(Scene.house_Mona, () => mona = BuildMona());
		// An item of a group that is not being collected yet cannot be picked.
		mona_CollectibleObject waiting = mona.groups.SelectMany(g => g.items).First(i => i.gameObject.activeInHierarchy && i.disabled);
		Tap(waiting.gameObject);
		Assert.False(waiting.IsSelected);
		CollectGroup(mona);
		// One group collected moves the state on to GroupTwo.
		Assert.Equal("GroupTwo", Saved(Scene.house_Mona).getValue("puzzleStateKey"));
		string groups = GroupFlags(mona);

		Relaunch();
		Load(Scene.house_Mona, () => mona = BuildMona());
		Assert.Equal(groups, GroupFlags(mona));
		// Three more groups, four in all, bring the state to RotateDials.
		for (int g = 1; g < 4; g++)
		{
			CollectGroup(mona);
		}
		Assert.Equal("RotateDials", Saved(Scene.house_Mona).getValue("puzzleStateKey"));
		foreach (mona_Dial dial in mona.dials)
		{
			// Allows up to correctSection + 1 taps and stops tapping once the dial reads right.
			// For example, section 3 allows 4 taps.
			for (int turn = 0; turn <= dial.correctSection; turn++)
			{
				if (!dial.IsCorrect)
				{
					Tap(dial.gameObject);
				}
			}
		}
		Engine.Run(3f);
		Assert.Equal("PickUpOrbs", Saved(Scene.house_Mona).getValue("puzzleStateKey"));
		foreach (CollectibleInventoryItem orb in mona.collectibleOrbs)
		{
			// Each orb's flight is reported finished directly, instead of flying it.
			mona.SendMessage("OnFlyFinished", orb.gameObject);
		}
		Engine.Run(2f);
		Assert.Equal("t", Saved("CHAPTER3").getValue("COMPLETED_MONA"));
		Assert.True(Saved("MINIGAME").hasKey("COMPLETEDhouse_Mona"));
		Assert.Equal("house_Library", Engine.LoadedScenes.Last());
	}

	[Fact]
	public void MonasDialsComeBackAsTheyWereSaved()
	{
		Start();
		for (int i = 0; i < 4; i++)
		{
			// Seeds all four dials at section 2 before the load.
			StateManager.Instance.GetScene(Scene.house_Mona.ToString()).AddObject("dialRotation" + i, "2");
		}
		house_Mona mona = null;
		Load(Scene.house_Mona, () => mona = BuildMona());

		Assert.Equal(new[] { 2, 2, 2, 2 }, mona.dials.Select(d => d.CurrentSection));
		// Loading leaves the saved rotations as they were.
		Assert.Equal(new[] { "2", "2", "2", "2" }, Enumerable.Range(0, 4).Select(i => Saved(Scene.house_Mona).getValue("dialRotation" + i)));
	}

	/// <summary>The potion book close-up: the fruit area, the fruit in its stages, the mortar, knife, pestle and pours.</summary>
	static void BuildBook()
	{
		house_Book book = Closeup<house_Book>("house_Book");
		GameObject root = book.gameObject;
		book.sceneObjectMagnifierPrefab = MagnifierPrefab;
		book.fruitAreaCollider = Box("fruitArea", root, -4, 0);
		book.mortarAreaCollider = Box("mortar", root, 0, -2);
		book.mortarAreaColliderB = Box("mortarB", root, 0, -2);
		Wire(book, n => Go(n, root), "WholeFruit", "CutFruitA", "CutFruitB", "Seeds", "CrushedPowder", "Goo", "Mush", "VialX", "VialXPour", "WaterPour", "MeasuringCup");
		book.CutFruitC = Button("CutFruitC", root, -2, 1);
		book.PestleBehindBowl = Button("pestleBehindBowl", root, 3, -2);
		book.movablePestle = Add<MeshRenderer>("movablePestle", root, 3, -2).gameObject;
		book.Knife = Anim(Go("knife", root), 0.5f);
		book.Pestle = Anim(Go("pestle", root), 0.5f);
	}

	[Fact]
	public void PotionBookTakesTheFruitThroughCuttingGrindingBothLiquidsAndStirringIntoTheFlask()
	{
		Start();
		Engine.RegisterScene("house_Book", BuildBook);
		// The extra argument opens the book close-up once the lab is up.
		Load(Scene.house_Lab, () => Root<SceneRoot>(Scene.house_Lab, Vignette.house_Book), Vignette.house_Book);
		house_Book book = (house_Book)VignetteRoot.CurrentlyOpen;
		GameObject mortar = book.mortarAreaCollider;
		Use("in_berries", book.gameObject);
		// Three knife uses, with one second after each.
		for (int cut = 0; cut < 3; cut++)
		{
			Use("in_knife", book.gameObject);
			Engine.Run(1f);
		}
		// The last cut piece is dragged into the mortar.
		Drag(At(book.CutFruitC), At(mortar));
		Assert.Equal("FruitPlacedInMortar", Saved(Scene.house_Lab).getValue("SCENE_STEP"));

		// The pestle let go away from the mortar goes back behind the bowl and grinds nothing.
		Drag(At(book.PestleBehindBowl), At(book.fruitAreaCollider));
		Engine.Run(1f);
		Assert.True(book.PestleBehindBowl.activeSelf);
		Assert.False(book.movablePestle.activeSelf);
		Assert.Equal("FruitPlacedInMortar", Saved(Scene.house_Lab).getValue("SCENE_STEP"));

		// Three grinds bring the step to SeedsGround3.
		for (int grind = 0; grind < 3; grind++)
		{
			Drag(At(book.PestleBehindBowl), At(mortar));
			Engine.Run(1f);
		}
		Assert.Equal("SeedsGround3", Saved(Scene.house_Lab).getValue("SCENE_STEP"));
		Use("in_chemicalX", book.gameObject);
		Use("in_cup_full", book.gameObject);
		Engine.Run(1f);
		// Stirring after both liquids are in gives MixtureStirred.
		Drag(At(book.PestleBehindBowl), At(mortar));
		Engine.Run(1f);
		Assert.Equal("MixtureStirred", Saved(Scene.house_Lab).getValue("SCENE_STEP"));
		Use("in_vial_empty", book.gameObject);
		Engine.Run(1f);

		// The close-up's completion is saved in the lab's state as its name plus "Completed".
		Assert.True(Saved(Scene.house_Lab).hasKey("house_BookCompleted"));
		Assert.False(VignetteRoot.IsVignetteOpen);
		Assert.True(InJournal(40));
	}

	/// <summary>The lever close-up: a key dial of three places, the lever (pulled down), the key hole, the drain.</summary>
	static void BuildLever()
	{
		house_Lever lever = Closeup<house_Lever>("house_Lever");
		GameObject root = lever.gameObject;
		GUITumbler dial = Touchable<GUITumbler>("dial", root, -2, 0);
		dial.minNumber = 0;
		dial.maxNumber = 2;
		dial.currentNumber = 0;
		// The dial runs 0 to 2 without wrapping, so the second place is 1.
		dial.rollType = GUITumbler.TumblerRollTypes.BOUND_BOTH_NO_WRAP;
		lever.dial = dial.gameObject;
		GUITumbler pull = Touchable<GUITumbler>("leverIdle", root, 2, 0);
		pull.minNumber = 0;
		pull.maxNumber = 1;
		pull.currentNumber = 0;
		pull.rollType = GUITumbler.TumblerRollTypes.BOUND_BOTH_NO_WRAP;
		pull.ourScrollDirection = GUITumbler.ScrollDirection.VERTICAL_DOWN_POSITIVE;
		// The lever scrolls down and resets to its start when let go, which is the spring back the
		// tests check.
		pull.resetType = GUITumbler.ResetType.RESET_TO_INITIAL;
		lever.leverIdle = pull.gameObject;
		lever.leverPulled = Go("leverPulled", root);
		lever.keyStates = Enumerable.Range(0, 3).Select(i => Go("key" + i, root)).ToArray();
		lever.lightStates = Enumerable.Range(0, 3).Select(i => Go("light" + i, root)).ToArray();
		lever.keyHole = Touchable<TextPopupButton>("keyHole", root, -2, -2);
		lever.drainWater = Add<ImageAnimator>("drain", root);
		lever.drainWater.gameObject.AddComponent<MeshRenderer>();
		// The drain plays an 18-frame water animation.
		lever.drainWater.animations = new[] { new ImageAnimator.ImageAnimation { name = "water", frameCount = 18 } };
	}

	/// <summary>The walkway with the lever's close-up open.</summary>
	static house_Lever OpenLever()
	{
		Start();
		Engine.RegisterScene("house_Lever", BuildLever);
		Load(Scene.house_Walkway, () => Root<SceneRoot>(Scene.house_Walkway, Vignette.house_Lever), Vignette.house_Lever);
		return (house_Lever)VignetteRoot.CurrentlyOpen;
	}

	[Fact]
	public void LeverPulledAtTheSecondPlaceWithoutTheKeyDrainsNothing()
	{
		house_Lever lever = OpenLever();
		Vector2 dial = At(lever.dial);
		// Dragging up 45 units moves the dial one place; the same drag later saves KEY_INDEX as
		// "1".
		Drag(dial, dial + new Vector2(0, 45), 0.1f, 0.4f);
		Vector2 handle = At(lever.leverIdle);
		// The handle is pulled down 45 units.
		Drag(handle, handle - new Vector2(0, 45), 0.1f, 0.4f);
		Engine.Run(2f);

		Assert.True(lever.leverIdle.activeSelf);
		Assert.False(Saved("CHAPTER3").hasKey("WATER_DRAINED"));
	}

	[Fact]
	public void LeverDrainsTheWaterOnlyWithTheKeyTurnedToTheSecondPlace()
	{
		house_Lever lever = OpenLever();
		Use("in_walkwayKey", lever.gameObject);
		// Using the key removes the key hole object.
		Assert.True(lever.keyHole == null);
		Assert.Equal("0", Saved(Scene.house_Walkway).getValue("KEY_INDEX"));

		// Pulled with the key in the first place, the lever springs back and nothing drains.
		Vector2 handle = At(lever.leverIdle);
		Drag(handle, handle - new Vector2(0, 45), 0.1f, 0.4f);
		Engine.Run(1f);
		Assert.True(lever.leverIdle.activeSelf);
		Assert.False(Saved("CHAPTER3").hasKey("WATER_DRAINED"));

		Vector2 dial = At(lever.dial);
		Drag(dial, dial + new Vector2(0, 45), 0.1f, 0.4f);
		Assert.Equal("1", Saved(Scene.house_Walkway).getValue("KEY_INDEX"));
		Assert.True(lever.lightStates[1].activeSelf);
		Drag(handle, handle - new Vector2(0, 45), 0.1f, 0.4f);
		Engine.Run(2f);

		Assert.Equal("y", Saved("CHAPTER3").getValue("WATER_DRAINED"));
		Assert.True(Saved(Scene.house_Walkway).hasKey("house_LeverCompleted"));
		Assert.False(VignetteRoot.IsVignetteOpen);
		Assert.True(InJournal(36));
	}

	/// <summary>The desk: a related-pairs round (its pairs all found) with the closed letter and the letter to open.</summary>
	static void BuildDesk()
	{
		MatchPairsScene round = Root<MatchPairsScene>(Scene.house_Desk);
		round.PairAHeirarchy = Go("PairA", round.gameObject).transform;
		round.PairBHeirarchy = Go("PairB", round.gameObject).transform;
		house_Desk desk = round.gameObject.AddComponent<house_Desk>();
		desk.closedLetter = Touchable<HintObject>("closed_letter", round.gameObject, -2, 0);
		desk.letter = Go("letter", round.gameObject);
		Anim(desk.letter, 0.5f);
		desk.code = Add<TextMesh>("code", desk.letter);
		Button("open_letter", desk.letter, 2, 0);
	}

	[Fact]
	public void DeskLetterMakesOneExitTubeCodeOfFourDistinctDigitsWithoutOneOrSevenAndTheTubeShowsIt()
	{
		Start();
		Load(Scene.house_Hallway, () => Root<SceneRoot>(Scene.house_Hallway));
		// The match-pair HUD prefab is set before the desk loads.
		HUD.Instance.matchPairHUD = (GameObject)Resources.Load("Prefabs/MatchPairHUD");
		// An empty remaining list saves the pairs round as already done.
		StateManager.Instance.GetScene(Scene.house_Desk.ToString()).AddObject("REMAINING_MATCH_PAIR_OBJECTS", "[]");
		Load(Scene.house_Desk, BuildDesk);
		house_Desk desk = GameObject.Find("house_Desk").GetComponent<house_Desk>();
		Assert.False(desk.letter.activeSelf);
		Tap(desk.closedLetter.gameObject);
		string code = desk.code.text;
		// Four distinct characters, all digits and none of them 1 or 7.
		Assert.Equal(4, code.Distinct().Count());
		Assert.True(code.All(c => char.IsDigit(c) && c != '1' && c != '7'), code);
		Assert.Equal(code, Saved("CHAPTER3").getValue("EXIT_TUBE_CODE"));

		// Opening the letter again shows the code already made.
		desk.code.text = string.Empty;
		Tap(desk.closedLetter.gameObject);
		Assert.Equal(code, desk.code.text);

		// Registered before the tap that leads to the lab.
		Engine.RegisterScene("house_MadLab", () => Root<SceneRoot>(Scene.house_MadLab));
		Tap(GameObject.Find("open_letter"), 1f);
		Assert.True(InJournal(52) && InJournal(54));
		Assert.True(Saved(Scene.house_Desk).hasKey(SceneRoot.COMPLETED_KEY));
		Engine.Run(6f);
		Assert.Equal("house_MadLab", Engine.LoadedScenes.Last());

		TextMesh tube = null;
		Load(Scene.house_ExitTube, () =>
		{
			tube = Add<TextMesh>("code", Root<SceneRoot>(Scene.house_ExitTube).gameObject);
			tube.gameObject.AddComponent<ExitTubeCode>().codeTextMesh = tube;
		});
		// The tube shows the code the desk saved in CHAPTER3.
		Assert.Equal(code, tube.text);
	}
}
