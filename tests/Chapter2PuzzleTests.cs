/*
 * Tests for three chapter-two puzzles, all driven through the PuzzleTest harness. A static builder
 * adds the puzzle component and hangs a minimal tree of children, touchables and buttons off it,
 * filling the fields the puzzle reads. Each test registers that builder for its vignette (or
 * passes it to Load for a whole scene), loads the scene and opens the puzzle. It then plays the
 * puzzle with taps, drags, knob turns and swipes. The checks cover saved scene state, journal
 * entries, achievements, the closing of the vignette and the scene the game moves on to.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LetterPuzzleTests : PuzzleTest
{
	/// <summary>
	/// Four letters long, matching the four message mounts and tiles. Its characters name the tiles
	/// ("K_tile", "I_tile", …), and it becomes puzzleSolution, so a saved order of "0,1,2,3" means
	/// tile i sits on message mount i.
	/// </summary>
	const string Solution = "KING";

	/// <summary>
	/// Builds the closed letter with its tap button and the open letter, which holds three letters
	/// with their mounts and cut-outs, four message mounts, four remaining slots and the four
	/// solution tiles. The puzzle's own spin animation is attached last.
	/// </summary>
	static void BuildLetter(GameObject go)
	{
		LetterPuzzle puzzle = go.AddComponent<LetterPuzzle>();
		puzzle.letterClosed = Child(go, "closed");
		Button<GUIButton>(puzzle.letterClosed, "letter_btn", 0, 0);
		puzzle.letterOpen = Child(go, "open");
		puzzle.letterMagnifierPrefab = Resources.Load("Prefabs/LetterMagnifier") as GameObject;
		puzzle.pairingRoot = Child(puzzle.letterOpen, "cutouts").transform;
		for (int i = 0; i < 3; i++)
		{
			// Mounts sit at x = -300, -150 and 0 on the row y = 200. Cut-out i gets the same x on
			// the row y = -50, so each cut-out lies straight below its own mount.
			puzzle.letterMounts.Add(Touchable(puzzle.letterOpen, "mount_" + (i + 1), -300 + 150 * i, 200).AddComponent<GUIButton>().transform);
			GameObject letter = Child(puzzle.letterOpen, "letter" + "XYZ"[i]);
			letter.AddComponent<MeshRenderer>();
			letter.transform.localScale = new Vector3(40, 40, 1);
			puzzle.letters.Add(letter.transform);
			// Named after the letter with "_b" added, e.g. "letterY_b" for i = 1. Because the
			// cut-outs are created in letter order, pairingRoot child index i is letter i's
			// cut-out.
			Touchable(puzzle.pairingRoot.gameObject, letter.name + "_b", -300 + 150 * i, -50);
		}
		puzzle.messageMounts = new GameObject[4];
		puzzle.remainingLetters = new GameObject[4];
		puzzle.puzzleLetters = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			// Named "message0" to "message3" at x = -300 up to 150. The first test parses these
			// names back to indexes, so the name format and the order must stay as they are.
			puzzle.messageMounts[i] = Button<GUIButton>(puzzle.letterOpen, "message" + i, -300 + 150 * i, -250).gameObject;
			puzzle.remainingLetters[i] = Child(puzzle.letterOpen, "remaining" + i);
			puzzle.puzzleLetters[i] = Child(puzzle.letterOpen, Solution[i] + "_tile");
		}
		puzzle.puzzleSolution = Solution;
		puzzle.spinAnimation = Anim(go, "spin");
	}

	/// <summary>
	/// Drags from the screen point of the letter's current parent (its mount) to the cut-out at
	/// that child index. A letter and cut-out with the same index are the matching pair.
	/// </summary>
	static void DropLetter(LetterPuzzle puzzle, int letter, int cutout)
	{
		Drag(At(puzzle.letters[letter].parent.gameObject), At(puzzle.pairingRoot.GetChild(cutout).gameObject));
	}

	[Fact]
	public void LettersOnTheirCutOutsThenSwappedIntoTheSolutionSolveTheLetter()
	{
		StartGame(premium: true);
		RegisterVignette(Vignette.Beach_LetterGame, BuildLetter);
		Load(Scene.beach_Airplane, Level(Scene.beach_Airplane, Vignette.Beach_LetterGame));
		LetterPuzzle puzzle = OpenVignette<LetterPuzzle>();
		Tap(At(GameObject.Find("letter_btn")));
		Assert.True(puzzle.letterOpen.activeSelf);
		Assert.All(puzzle.letters, letter => Assert.StartsWith("mount_", letter.parent.name));

		// A letter let go over another letter's cut-out flies back to its mount.
		Transform mount = puzzle.letters[0].parent;
		// Letter 0 dropped on cut-out 1 is the mismatch case.
		DropLetter(puzzle, 0, 1);
		Assert.Equal("Hmm, that doesn't work...", Popup());
		Assert.Same(mount, puzzle.letters[0].parent);
		// COMPLETED_LETTERS holds one flag per letter, joined with commas, so a refused drop
		// leaves all three false.
		Assert.Equal("False,False,False", Saved("beach_Airplane").getValue(LetterPuzzle.COMPLETED_LETTERS));

		for (int i = 0; i < 3; i++)
		{
			DropLetter(puzzle, i, i);
		}
		Assert.Equal("True,True,True", Saved("beach_Airplane").getValue(LetterPuzzle.COMPLETED_LETTERS));
		// Once all three letters are placed, the tiles move onto the message mounts over time.
		// RunUntil gives them up to three seconds of engine time to get there.
		Assert.True(Engine.RunUntil(() => puzzle.puzzleLetters.All(tile => tile.transform.parent.name.StartsWith("message")), 3f));

		// Each place in turn gets its letter by a swap with wherever that letter stands.
		for (int place = 0; place < 4; place++)
		{
			// Substring(7) strips "message" from the parent's name, e.g. "message2" gives 2. When
			// tile 0 stands on message2, tapping message0 and then message2 swaps the two tiles.
			// After each pass, places 0 to place hold their own tiles, so later swaps never touch
			// them.
			int at = int.Parse(puzzle.puzzleLetters[place].transform.parent.name.Substring(7));
			if (at != place)
			{
				Tap(At(puzzle.messageMounts[place]));
				Tap(At(puzzle.messageMounts[at]));
			}
		}
		Assert.True(Unlocked(AchievementSystem.ACHIEVEMENT_TYPE.THE_SECRET_TO_BEING_A_GOOD_KING));
		Assert.True(Engine.RunUntil(() => !VignetteRoot.IsVignetteOpen, 10f));
		// The scene must have heard exactly one message, and that message must be OnPuzzleSolved.
		Assert.Equal(new[] { "OnPuzzleSolved" }, HeardBy(Scene.beach_Airplane));
		Assert.True(InJournal(PersistentLogBook.Tab.Entry, 32));
		SceneState saved = Saved("beach_Airplane");
		Assert.Equal("0,1,2,3", saved.getValue(LetterPuzzle.LETTER_POSITIONS));
		Assert.True(saved.hasKey("Beach_LetterGame" + SceneRoot.COMPLETED_KEY));
	}

	[Fact]
	public void ALetterLeftWithItsLettersFoundReopensOnTheSavedOrder()
	{
		StartGame(premium: true);
		RegisterVignette(Vignette.Beach_LetterGame, BuildLetter);
		Load(Scene.beach_Airplane, Level(Scene.beach_Airplane, Vignette.Beach_LetterGame));
		LetterPuzzle puzzle = OpenVignette<LetterPuzzle>();
		Tap(At(GameObject.Find("letter_btn")));
		for (int i = 0; i < 3; i++)
		{
			DropLetter(puzzle, i, i);
		}
		// order[i] is the index of the message mount that tile i stood on when the last letter was
		// placed. The reopened puzzle is checked against it.
		int[] order = Saved("beach_Airplane").getValue(LetterPuzzle.LETTER_POSITIONS).Split(',').Select(int.Parse).ToArray();

		// The next launch.
		Engine.Reset();
		StartGame(premium: true);
		RegisterVignette(Vignette.Beach_LetterGame, BuildLetter);
		Load(Scene.beach_Airplane, Level(Scene.beach_Airplane, Vignette.Beach_LetterGame));
		puzzle = OpenVignette<LetterPuzzle>();
		Assert.True(puzzle.letterOpen.activeSelf);
		// With all letters found, the puzzle reopens straight on the open letter, with the letters
		// and every cut-out hidden.
		Assert.All(puzzle.letters, letter => Assert.False(letter.gameObject.activeSelf));
		Assert.All(puzzle.pairingRoot.Cast<Transform>(), cutout => Assert.False(cutout.gameObject.activeSelf));
		for (int i = 0; i < 4; i++)
		{
			Assert.Same(puzzle.messageMounts[order[i]].transform, puzzle.puzzleLetters[i].transform.parent);
		}
	}
}

public class ElevatorKnobsTests : PuzzleTest
{
	/// <summary>
	/// Three knob controls are laid out at x = -400, 0 and 400, each turning a child "dial". The
	/// single slider is 400 wide, runs right-positive with 9 as its top division, and moves a child
	/// "arrow".
	/// </summary>
	static void BuildKnobs(GameObject go)
	{
		beach_Elevator_Knobs panel = go.AddComponent<beach_Elevator_Knobs>();
		panel.lightAnimation = Anim(go, "light");
		panel.knob = Child(go, "placedKnob");
		for (int i = 0; i < 3; i++)
		{
			GUIKnobControl control = Touchable(go, "knob" + i, -400 + 400 * i, 100, 300).AddComponent<GUIKnobControl>();
			control.knob = Child(control.gameObject, "dial");
			panel.knobs.Add(control.gameObject);
		}
		GUISliderControl slider = Touchable(go, "slider", 0, -250).AddComponent<GUISliderControl>();
		slider.GetComponent<BoxCollider>().size = new Vector3(400, 60, 1);
		slider.slideDirection = GUISliderControl.SlideDirection.RIGHT_POSITIVE;
		slider.maxDivisionValue = 9;
		slider.sliderObject = Child(slider.gameObject, "arrow");
		panel.slider = slider.gameObject;
	}

	/// <summary>The slider's arrow dragged to the middle of a division (40 units each from -200).</summary>
	static void Slide(GameObject slider, int division)
	{
		// Division d's middle lies -180 + 40·d from the slider's centre. For division 3 that is
		// -60, inside the span -80 to -40.
		GameObject arrow = slider.transform.GetChild(0).gameObject;
		Vector2 to = At(slider);
		Drag(At(arrow), new Vector2(to.x - 180 + 40 * division, to.y));
	}

	[Fact]
	public void KnobsAndSliderSetToTheAnswerOpenTheElevatorOnlyOnceTheLetterIsRead()
	{
		StartGame(premium: true);
		RegisterVignette(Vignette.beach_Elevator_Knobs, BuildKnobs);
		Load(Scene.beach_Elevator, Level(Scene.beach_Elevator, Vignette.beach_Elevator_Knobs));
		beach_Elevator_Knobs panel = OpenVignette<beach_Elevator_Knobs>();
		Assert.True(InJournal(PersistentLogBook.Tab.Entry, (int)LogBookUnlocks.ChapterTwo.Entry.LookAtElevatorControls));
		Assert.False(panel.knob.activeSelf);
		// Using the "in_dial" item on "knob_mount" is what places the knob and shows panel.knob.
		panel.SendMessage("OnItemMagnifierHit", Hit("in_dial", "knob_mount"));
		Assert.True(panel.knob.activeSelf);

		// Knob i starts in division 1, at 18 degrees; each division is 36 degrees further.
		int[] answer = { 2, 6, 5 };
		for (int i = 0; i < 3; i++)
		{
			// Answer 2 turns knob 0 to 54 degrees, inside division 2 (36 to 72). Answers 6 and 5
			// give 198 and 162.
			Turn(panel.knobs[i], 18, 18 + 36 * (answer[i] - 1));
		}
		Slide(panel.slider, 3);
		SceneState saved = Saved("beach_Elevator");
		// The knob divisions are saved joined with colons, in knob order.
		Assert.Equal("2:6:5", saved.getValue("KNOB_POSITIONS"));
		Assert.Equal("3", saved.getValue("ARROW_POSITION"));
		Assert.True(saved.hasKey("KNOB_PLACED"));

		// Before the letter is read the right settings do nothing; read, the next setting opens it.
		Engine.Run(2f);
		Assert.True(VignetteRoot.IsVignetteOpen);
		// Sets the chapter's letter flag directly. The second slide then re-sends the same correct
		// setting, and that is what opens the elevator.
		Chapter2.GetChapterSceneState().AddObject(Chapter2.COMPLETED_LETTER, true.ToString());
		Slide(panel.slider, 3);
		Assert.True(Engine.RunUntil(() => !VignetteRoot.IsVignetteOpen, 5f));
		Assert.True(Saved("beach_Elevator").hasKey("beach_Elevator_Knobs" + SceneRoot.COMPLETED_KEY));
	}

	[Fact]
	public void TheDialsHandLeadsOnToTheSlidersHand()
	{
		StartGame(premium: true);
		RegisterVignette(Vignette.beach_Elevator_Knobs, BuildKnobs);
		Load(Scene.beach_Elevator, Level(Scene.beach_Elevator, Vignette.beach_Elevator_Knobs));
		OpenVignette<beach_Elevator_Knobs>();
		Assert.NotNull(GameObject.Find("Beach_Elevator_Dial(Clone)"));

		// A tap at a fixed screen point dismisses the dial hint. Within one second the slider hint
		// replaces it.
		Tap(new Vector2(640, 400));
		Engine.Run(1f);
		Assert.Null(GameObject.Find("Beach_Elevator_Dial(Clone)"));
		Assert.NotNull(GameObject.Find("Beach_Elevator_Slider(Clone)"));
	}
}

public class CratePuzzleTests : PuzzleTest
{
	/// <summary>
	/// The lid and the three peanut layers share the same spot and size. Each layer gets a
	/// GUITumbler so that a swipe can move it.
	/// </summary>
	static void BuildCrate()
	{
		beach_Crate crate = Root<beach_Crate>("beach_Crate");
		GameObject go = crate.gameObject;
		crate.OurSceneName = Scene.beach_Crate;
		crate.BoxLid = Touchable(go, "lid", 0, 0, 300);
		crate.TextPopup = Child(go, "textPopup");
		crate.Peanuts1 = Touchable(go, "peanuts1", 0, 0, 300);
		crate.Peanuts2 = Touchable(go, "peanuts2", 0, 0, 300);
		crate.Peanuts3 = Touchable(go, "peanuts3", 0, 0, 300);
		foreach (GameObject layer in new[] { crate.Peanuts1, crate.Peanuts2, crate.Peanuts3 })
		{
			layer.AddComponent<GUITumbler>();
		}
		crate.Belt = Button<CollectibleInventoryItem>(go, "in_belt", 0, 0).gameObject;
	}

	static void Swipe(GameObject layer, float distance)
	{
		Vector2 from = At(layer);
		// A straight vertical drag of distance screen pixels, starting from the layer's screen
		// point.
		Drag(from, new Vector2(from.x, from.y + distance));
	}

	[Fact]
	public void CrateOpenedAndThreePeanutLayersClearedGiveTheBelt()
	{
		StartGame(premium: true);
		Load(Scene.beach_Crate, BuildCrate);
		beach_Crate crate = UnityEngine.Object.FindObjectOfType(typeof(beach_Crate)) as beach_Crate;
		Assert.True(crate.BoxLid.activeSelf);
		Assert.False(crate.Peanuts1.activeSelf);
		// Using "in_item" on the lid hides the lid and saves the crate state as "Open".
		crate.SendMessage("OnItemMagnifierHit", Hit("in_item", "lid"));
		Assert.False(crate.BoxLid.activeSelf);
		Assert.Equal("Open", Saved("beach_Crate").getValue("BEACH_CRATE_STATE"));

		// A swipe shorter than one step moves no peanuts.
		Swipe(crate.Peanuts1, 10);
		Assert.True(crate.Peanuts1.activeSelf);
		// Each layer shows while the ones above are cleared. A 50-pixel swipe clears it, and the
		// saved state ends as "Peanuts3Removed".
		foreach (GameObject layer in new[] { crate.Peanuts1, crate.Peanuts2, crate.Peanuts3 })
		{
			Assert.True(layer.activeSelf);
			Swipe(layer, 50);
			Assert.False(layer.activeSelf);
		}
		Assert.Equal("Peanuts3Removed", Saved("beach_Crate").getValue("BEACH_CRATE_STATE"));

		// Tapping the belt completes the crate and moves the game on to beach_Landing. The belt is
		// stored in the inventory JSON under the player's name plus "Inventory".
		Tap(At(crate.Belt));
		AssertGoesTo(Scene.beach_Landing);
		Assert.True(Saved("beach_Crate").hasKey(SceneRoot.COMPLETED_KEY));
		Assert.Contains("in_belt", LitJson.JsonMapper.ToObject<InventoryState>(PlayerPrefs.GetString(StateManager.Instance.CurrentUsername + "Inventory")).items);
	}
}
