/*
 * Tests for five chapter-five puzzles: the bomb, the forgotten tiles, the monkey's game, the
 * instruments and the power control. Each builder creates a puzzle root and wires it to hand-made
 * objects, animations, sounds and popups. A test loads the puzzle, plays it with taps, drags and
 * item uses, and checks saved scene values, minigame keys, journal entries, device calls and the
 * last loaded scene. Some tests write saved state through StateManager before Load so the puzzle
 * starts part-way. Relaunch then shows that dealt state survives. Close-ups are registered with
 * Engine.RegisterScene and opened as the vignette of a parent scene, whose root is built to name
 * that vignette.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class Chapter5PuzzleTests : LaterPuzzleTest
{
	/// <summary>The bomb: two screws on the front plate, two timing dials of three lights with their sliders, three wires, the television.</summary>
	static city_Bomb BuildBomb()
	{
		city_Bomb bomb = Root<city_Bomb>(Scene.city_Bomb);
		GameObject root = bomb.gameObject;
		// The two screws sit at x = -1 and 1, and the test removes them by using the multitool on
		// each by name.
		bomb.Screws.AddRange(Several(2, i => Box("screw" + i, root, 2 * i - 1, 2.5f)));
		bomb.FrontPlate = Go("frontPlate", root);
		bomb.FrontPanelTextPopup = Go("frontPanelText", root);
		bomb.DoorOpen = Go("doorOpen", root);
		// The dials have a plain clip and a success clip, each lasting 1.5 seconds.
		bomb.Dials = Anim(Go("dials", root), 1.5f, "dials", "dials_success").gameObject;
		bomb.BigDialSlider = Anim(Go("bigSlider", root), 1.5f).gameObject;
		for (int c = 0; c < 2; c++)
		{
			GameObject circle = Go("circle" + c, root);
			// Each circle gets three light buttons at x = 6c + 2i - 5. Circle 0 takes -5, -3 and
			// -1, and circle 1 takes 1, 3 and 5, so no two lights overlap.
			Several(3, i => Button("light" + i, circle, 6 * c + 2 * i - 5, 1));
			bomb.circleObjects.Add(circle);
			// Circle c and slider c are added to their lists in the same loop step, so they share
			// an index.
			bomb.sliderObjects.Add(Anim(Go("slider", circle), 1.5f).gameObject);
		}
		foreach (int w in Enumerable.Range(0, 3))
		{
			GameObject wire = Box("wire" + w, root, 2 * w - 2, -2);
			// Each wire is set to interact with the open multitool, which is how the test cuts it.
			wire.AddComponent<InteractiveObject>().interactsWith = "in_multitool_open";
			// The uncut wire, its glow and its cut piece go into three lists at the same index, so
			// wire w is entry w in each.
			bomb.UncutWires.Add(wire);
			bomb.UncutWireGlows.Add(Go("glow" + w, root));
			bomb.CutWires.Add(Go("cut" + w, root));
		}
		// The television has a static loop clip and fade-in and fade-out clips, at 0.2 seconds
		// each.
		bomb.tv = Anim(Go("tv", root), 0.2f, "tv_staticloop", "tv_fadein", "tv_fadeout").gameObject;
		bomb.tv.AddComponent<AudioSource>();
		bomb.sliderMovingSound = root.AddComponent<AudioSource>();
		bomb.dialsLoopSound = root.AddComponent<AudioSource>();
		// One sound serves both as the first taunt and as the warning not to cut a wire.
		bomb.firstUndertowTaunt = bomb.dontCutWireTaunt = Sound();
		bomb.UndertowTauntList.Add(Sound());
		bomb.UndertowTauntString.Add("taunt");
		bomb.wireTextPopUp = Add<TextPopupButton>("wireText", root);
		bomb.couldBeYouTextPopUp = Add<TextPopupButton>("couldBeYou", root);
		bomb.wireDiagramTextPopUp = Add<TextPopupButton>("diagram", root);
		return bomb;
	}

	[Fact]
	public void BombIsDefusedByScrewsAlignedDialsAndTheWiresInOrderWhileAWrongWirePlaysTheFailure()
	{
		Start();
		// The armor and the open multitool are added to the inventory before loading. Once the
		// bomb is defused, the armor must be gone.
		StateManager.Instance.GetInventory().AddItem("in_armor");
		StateManager.Instance.GetInventory().AddItem("in_multitool_open");
		city_Bomb bomb = null;
		Load(Scene.city_Bomb, () => bomb = BuildBomb());
		Use("in_multitool_open", bomb.gameObject, "screw0");
		Use("in_multitool_open", bomb.gameObject, "screw1");
		// One second after both screws are out, the stage must read TIMING_SLIDERS.
		Engine.Run(1f);
		Assert.Equal("TIMING_SLIDERS", Saved(Scene.city_Bomb).getValue("CURRENT_STAGE"));
		foreach (GameObject circle in bomb.circleObjects)
		{
			// Each circle's first light is tapped, and five seconds of engine time then bring the
			// stage to CUTTING_WIRES.
			Tap(circle.transform.Find("light0").gameObject);
		}
		Engine.Run(5f);
		Assert.Equal("CUTTING_WIRES", Saved(Scene.city_Bomb).getValue("CURRENT_STAGE"));

		// The last wire first: the failure video plays and the wire comes back uncut.
		Use("in_multitool_open", bomb.gameObject, "wire2");
		Engine.Run(3f);
		// The failure is seen through the device's video call list.
		Assert.Contains(Device.Calls, call => call.Method == "playPrecachedVideo");
		Assert.True(bomb.UncutWires[2].activeSelf);
		// No wire cut is recorded for the wrong wire.
		Assert.False(Saved(Scene.city_Bomb).hasKey("LAST_CUT_WIERE"));

		// Cut in order 0, 1, 2, the wires defuse the bomb, which is recorded in the chapter state
		// and in the scene's completion.
		for (int w = 0; w < 3; w++)
		{
			Use("in_multitool_open", bomb.gameObject, "wire" + w);
		}
		Assert.Equal("Y", Saved("CHAPTER5").getValue("DEFUSED_BOMB"));
		Assert.True(Saved(Scene.city_Bomb).hasKey(SceneRoot.COMPLETED_KEY));
		Assert.True(Saved("MINIGAME").hasKey("COMPLETEDcity_Bomb"));
		Assert.True(InJournal(PersistentLogBook.Tab.Objectives, 37));
		Assert.False(InventoryManager.Instance.HasItem("in_armor"));
		// Six more seconds let the scene hand over to the shed exterior.
		Engine.Run(6f);
		Assert.Equal("city_ShedExterior", Engine.LoadedScenes.Last());
	}

	[Fact]
	public void EachWrongWirePlaysAFailureVideoPrecachedForIt()
	{
		Start();
		// Saving CURRENT_STAGE before Load starts the bomb at the wire stage, skipping the screws
		// and dials.
		StateManager.Instance.GetScene(Scene.city_Bomb.ToString()).AddObject("CURRENT_STAGE", "CUTTING_WIRES");
		city_Bomb bomb = null;
		Load(Scene.city_Bomb, () => bomb = BuildBomb());

		// Two wrong wires are cut, the last and then the middle, each followed by three seconds
		// for its video.
		Use("in_multitool_open", bomb.gameObject, "wire2");
		Engine.Run(3f);
		Use("in_multitool_open", bomb.gameObject, "wire1");
		Engine.Run(3f);

		// Keeps the video calls in the order they were made. The filter on recache matches both
		// precacheVideo and playPrecachedVideo.
		string[] video = Device.Calls.Select(call => call.Method).Where(method => method.Contains("recache")).ToArray();
		// These are the positions of the play calls within that filtered list.
		int[] plays = Enumerable.Range(0, video.Length).Where(i => video[i] == "playPrecachedVideo").ToArray();
		Assert.Equal(2, plays.Length);
		// Each play must follow right after a precache, so the two plays need two precaches, one
		// just before each.
		Assert.All(plays, i => Assert.Equal("precacheVideo", video[i - 1]));
	}

	/// <summary>
	/// The forgotten tiles: a stack that deals two tiles onto two mounts, two targets. A tile is a
	/// frame holding the turning face of the same name, which is what is touched.
	/// </summary>
	static city_Forgotten BuildForgotten()
	{
		city_Forgotten game = Root<city_Forgotten>(Scene.city_Forgotten);
		GameObject root = game.gameObject;
		game.sceneObjectMagnifierPrefab = MagnifierPrefab;
		game.watcher = Add<ItemTargetCompletionTracker>("watcher", root);
		// The stack sits at (0, 2.5), the same spot the tiles' decks are placed.
		game.tileStack = Button("stack", root, 0, 2.5f);
		game.coupon = Anim(Go("in_coupon", root), 0.5f).gameObject;
		// The mounts sit at x = -4 and -2, and the targets at x = 2 and 4, all named from 1 rather
		// than 0.
		game.tileMounts = Several(2, i => Go("mount" + (i + 1), root, 2 * i - 4, -2));
		// The targets are boxes given a GamePieceTarget, and they form the set the tracker checks.
		game.targets = Several(2, i => Box("target" + (i + 1), root, 2 * i + 2, 1)).Select(t => t.AddComponent<GamePieceTarget>()).ToArray();
		game.watcher.targetArray = game.targets;
		game.tiles = new MovableGamePiece[2];
		for (int i = 0; i < 2; i++)
		{
			game.targets[i].watcher = game.watcher;
			// Each tile hangs from a deck object of its own at the stack's position, so both tiles
			// start where the stack is.
			game.tiles[i] = Add<MovableGamePiece>("tile" + (i + 1), Go("deck", root, 0, 2.5f));
			game.tiles[i].gameObject.AddComponent<MeshRenderer>();
			// Tile i belongs on target i, known through the target's collider.
			game.tiles[i].target = game.targets[i].collider;
			// The face is a button child with the same name as its tile. It carries a
			// RotatingGamePiece aimed at 90 degrees about z, and tapping it turns it.
			Button("tile" + (i + 1), game.tiles[i].gameObject, 0, 0).AddComponent<RotatingGamePiece>().targetRotation = new Vector3(0, 0, 90);
		}
		return game;
	}

	[Fact]
	public void ForgottenTilesDealtPlacedAndTurnedRightGiveTheCoupon()
	{
		Start();
		city_Forgotten game = null;
		Load(Scene.city_Forgotten, () => game = BuildForgotten());
		// Tapping the stack deals the tiles and destroys the stack. Unity's overloaded == makes a
		// destroyed object compare equal to null.
		Tap(game.tileStack, 2f);
		Assert.True(game.tileStack == null);
		// TILE_MOUNTS holds one comma-separated entry per tile.
		Assert.Equal(2, Saved(Scene.city_Forgotten).getValue("TILE_MOUNTS").Split(',').Length);

		// A tile on the other's target counts for nothing; taken up again it goes to its own.
		GameObject[] faces = game.tiles.Select(t => t.transform.GetChild(0).gameObject).ToArray();
		Drag(At(faces[0]), At(game.targets[1].gameObject));
		// An entry ends with |n for the target the tile rests on, so tile 1 on target 2 is
		// recorded as |2.
		Assert.EndsWith("|2", Saved(Scene.city_Forgotten).getValue("TILE_MOUNTS").Split(',')[0]);
		// The tracker reports false while a tile rests on the wrong target.
		Assert.False(game.watcher.CheckState());
		Drag(At(faces[0]), At(game.targets[0].gameObject));
		Drag(At(faces[1]), At(game.targets[1].gameObject));
		Assert.True(game.watcher.CheckState());
		foreach (GameObject face in faces)
		{
			// The loop stops at four taps per face or once the face reaches its target rotation,
			// whichever comes first.
			for (int turn = 0; turn < 4 && !face.GetComponent<RotatingGamePiece>().IsAtTargetRotation(); turn++)
			{
				Tap(face, 0.5f);
			}
		}
		string[] mounts = Saved(Scene.city_Forgotten).getValue("TILE_MOUNTS").Split(',');
		Assert.True(mounts[0].EndsWith("|1") && mounts[1].EndsWith("|2"));
		Assert.True(Saved("MINIGAME").hasKey("COMPLETEDcity_Forgotten"));
		// city_MainSt is registered before time is run, so the finished puzzle has a scene to move
		// to.
		Engine.RegisterScene("city_MainSt", () => Root<SceneRoot>(Scene.city_MainSt));
		Engine.Run(6f);
		Assert.True(InventoryManager.Instance.HasItem("in_coupon"));
		Assert.True(Saved(Scene.city_Forgotten).hasKey(SceneRoot.COMPLETED_KEY));
		Assert.Equal("city_MainSt", Engine.LoadedScenes.Last());
	}

	[Fact]
	public void ForgottenTilesDealtBeforeARelaunchAreDealtStill()
	{
		Start();
		Load(Scene.city_Forgotten, () => BuildForgotten());
		Tap(GameObject.Find("stack"), 2f);

		// The stack is dealt before the relaunch, and the rebuilt scene must come up without it.
		Relaunch();
		city_Forgotten game = null;
		Load(Scene.city_Forgotten, () => game = BuildForgotten());

		Assert.True(game.tileStack == null);
	}

	/// <summary>The museum around the monkey: its coconuts, the glass case and the armor inside.</summary>
	static void BuildMuseum()
	{
		city_Museum museum = Root<city_Museum>(Scene.city_Museum, Vignette.city_Monkey);
		GameObject root = museum.gameObject;
		// Each listed name gets its own half-second animated object made by the lambda.
		Wire(museum, n => Anim(Go(n, root), 0.5f).gameObject, "Coconut1", "Coconut2", "Monkey_face", "Monkey_hand");
		// The full case is animated, while the empty case is a plain mesh.
		museum.BrokenGlassFullCase = Anim(Add<MeshRenderer>("fullCase", root).gameObject, 0.5f).gameObject;
		museum.BrokenGlassEmptyCase = Add<MeshRenderer>("emptyCase", root).gameObject;
		museum.CollectibleArmor = Add<CollectibleInventoryItem>("in_armor", root).gameObject;
		museum.StaticArmor = Go("staticArmor", root);
		museum.birdShadow = Go("birdShadow", root);
	}

	/// <summary>The monkey's close-up: the three move buttons, its hands, eyes and head, the result slider, three win lamps.</summary>
	static void BuildMonkey()
	{
		city_Monkey monkey = Closeup<city_Monkey>("city_Monkey");
		GameObject root = monkey.gameObject;
		monkey.coconutButton = Button("coconut", root, -2, -2).GetComponent<GUIButton>();
		monkey.paperButton = Button("paper", root, 0, -2).GetComponent<GUIButton>();
		monkey.scissorsButton = Button("scissors", root, 2, -2).GetComponent<GUIButton>();
		// The hand, eye and slider objects are made the same way. The slider made here is the
		// parent of the eight pieces added below.
		Wire(monkey, n => Anim(Go(n, root), 0.5f).gameObject, "HandEmpty", "HandCoconut", "HandPaper", "HandScissors", "EyesGreen", "EyesYellow", "EyesRed", "slider");
		monkey.NormalHead = Go("head", root);
		monkey.sliderPieces.AddRange(Several(8, i => Go("piece" + i, monkey.slider)));
		// There are three unlit and three lit lamps, one pair for each of the three wins the test
		// waits for.
		monkey.UnlitCount.AddRange(Several(3, i => Go("unlit" + i, root)));
		monkey.LitCount.AddRange(Several(3, i => Go("lit" + i, root)));
		monkey.puzzleVictorySound = Sound();
	}

	[Fact]
	public void MonkeyGameEndsAtThreeWinsRecordedUnderOneNameAndTheMonkeyBreaksTheCase()
	{
		Start();
		Engine.RegisterScene("city_Monkey", BuildMonkey);
		Load(Scene.city_Museum, BuildMuseum, Vignette.city_Monkey);
		city_Monkey monkey = (city_Monkey)VignetteRoot.CurrentlyOpen;
		// The test plays coconut every round for at most 60 rounds and stops once the close-up has
		// closed, so the monkey's moves decide when the third win comes.
		for (int round = 0; round < 60 && VignetteRoot.IsVignetteOpen; round++)
		{
			Tap(monkey.coconutButton.gameObject);
			// A move chosen while the round is being played is not taken.
			Tap(monkey.paperButton.gameObject);
			// The paper button is still disabled right after the coconut tap.
			Assert.True(monkey.paperButton.disabled);
			Engine.Run(2.5f);
		}
		// The win count is saved under the museum scene, not under the close-up's own name.
		Assert.Equal("3", Saved(Scene.city_Museum).getValue(city_Monkey.WIN_COUNT));
		Assert.True(Saved(Scene.city_Museum).hasKey("city_MonkeyCompleted"));

		SceneState games = Saved("MINIGAME");
		Assert.True(games.hasKey("STARTEDcity_Monkey") && games.hasKey("COMPLETEDcity_Monkey"));
		// Only the start and completion events are kept, in call order, with the first argument of
		// each.
		string[] events = Device.Calls.Where(c => c.Method == "miniGameStartedEvent" || c.Method == "miniGameCompletedEvent").Select(c => (string)c.Args[0]).ToArray();
		// Both events carry the same identifier, 506-city_Monkey, so the start and the end are
		// recorded under one name.
		Assert.Equal(new[] { "506-city_Monkey", "506-city_Monkey" }, events);

		// Two more seconds pass before the armor is checked to be collectible.
		Engine.Run(2f);
		Assert.False(GameObject.Find("in_armor").GetComponent<CollectibleInventoryItem>().disabled);
	}

	/// <summary>
	/// Colour order for the builder. Index 0 is purple, the clarinet's colour.
	/// </summary>
	static readonly string[] Colours = { "Purple", "Blue", "Green", "Red", "Yellow" };

	/// <summary>
	/// The instruments: five instrument buttons (only the purple one, the clarinet's, at hand), the
	/// clarinet's six stoppers and ball spot, and the five coloured keys of the memory game.
	/// </summary>
	static power_Instruments BuildInstruments()
	{
		power_Instruments power = Root<power_Instruments>(Scene.power_Instruments);
		GameObject root = power.gameObject;
		for (int c = 0; c < 5; c++)
		{
			// Purple sits at the origin. The other four share (5, -2.5), stacked away from the
			// test's reach, and each has go-down and go-up clips.
			GameObject button = Anim(Box(Colours[c].ToLower(), root, c == 0 ? 0 : 5, c == 0 ? 0 : -2.5f), 0.3f, power_InstrumentsButton.BUTTON_GO_DOWN, power_InstrumentsButton.BUTTON_GO_UP).gameObject;
			Go("btn_glow", button);
			// The colour's button, key and two glows are wired under names built from the colour:
			// Purple gives PurpleButton, PurpleKey, PurpleKeyGlow and PurpleButtonGlow.
			Wire(power, n => button.AddComponent<power_InstrumentsButton>(), Colours[c] + "Button");
			// The keys lie at x = 2c - 4, from -4 for purple to 4 for yellow.
			Wire(power, n => Button(n, root, 2 * c - 4, -2).GetComponent<GUIButton>(), Colours[c] + "Key");
			Wire(power, n => Go(n, root), Colours[c] + "KeyGlow", Colours[c] + "ButtonGlow");
			// One key sound is added per colour, in colour order.
			power.SoundForKeys.Add(Sound(1.2f));
		}
		// The six clarinet stoppers sit at x = -5 to 5 along y = 2, and each is a toggle.
		power.ClairinetButtons.AddRange(Several(6, i => Box("stopper" + i, root, 2 * i - 5, 2)));
		power.ClairinetButtons.ForEach(b => b.AddComponent<GUIToggleButton>());
		power.SoccerBallSpot = Add<MeshRenderer>("ballSpot", root).gameObject;
		// The ball spot's mesh child is what the soccer ball is used on.
		Go("mesh", power.SoccerBallSpot);
		Wire(power, n => Go(n, root), "LeftVignetteButton", "RightVignetteButton", "LeftVignette", "RightVignette", "CannonBall", "BucketTipping", "BucketUpright", "WaterHoriz", "WaterPour", "LeftFillingParticle", "RightFillingParticle");
		// Each of these objects carries a clip with its own name and a purple ring pulse clip.
		Wire(power, n => Anim(Go(n, root), 0.5f, n, "purple_ring_pulse").gameObject, "WaterVert", "LeftFillingPlane", "RightFillingPlane", "LeftPurpleRing", "RightPurpleRing", "Sparkles");
		Wire(power, n => Add<GUIButton>(n, root), "LeftPipeLeftButton", "LeftPipeRightButton", "RightPipeLeftButton", "RightPipeRightButton", "TopPipeUpButton", "TopPipeDownButton");
		power.IncorrectClairinetStates.Add(Sound(0.3f));
		// One sound serves as the correct clarinet state, the memory-game mistake and the
		// memory-game completion.
		power.CorrectClairinetState = power.MemoryGameMistakeSound = power.MemoryGameCompletionSound = Sound(0.3f);
		return power;
	}

	[Fact]
	public void PowerInstrumentsLockTheClarinetOnItsStopperPatternAndTheColourMemoryGameTurnsThePowerOn()
	{
		Start();
		foreach (string done in new[] { "red", "yellow", "blue", "green" })
		{
			// The other four instruments are saved as locked before Load, so only purple is played
			// in this test.
			StateManager.Instance.GetScene(Scene.power_Instruments.ToString()).AddObject(done + "_locked", "Y");
		}
		power_Instruments power = null;
		Load(Scene.power_Instruments, () => power = BuildInstruments());
		// Without the ball and the right stoppers the clarinet plays wrong and its button comes back up.
		Tap(power.PurpleButton.gameObject, 1f);
		// Without the ball and the stoppers, the purple button is left unlocked.
		Assert.False(power.PurpleButton.IsLocked);
		foreach (int open in new[] { 1, 2, 5 })
		{
			// Stoppers 1, 2 and 5 are toggled open, and each open stopper is saved by its index.
			Tap(power.ClairinetButtons[open]);
		}
		Assert.Equal("Y", Saved(Scene.power_Instruments).getValue("STOPPER_IS_OPEN5"));
		Use("in_soccerball", power.gameObject, "mesh");
		// With the ball placed and the stoppers set, the purple button locks and is saved as
		// purple_locked.
		Tap(power.PurpleButton.gameObject, 1f);
		Assert.Equal("Y", Saved(Scene.power_Instruments).getValue("purple_locked"));

		// This is the order the memory game replays here. Round r taps the first r keys of this
		// array.
		GUIButton[] keys = { power.RedKey, power.GreenKey, power.YellowKey, power.PurpleKey, power.BlueKey };
		// The first tap is right, and the blue one that follows is wrong.
		Tap(power.RedKey.gameObject, 2f);
		// A wrong colour sends the game back to its first round.
		Tap(power.BlueKey.gameObject, 3f);
		// The five rounds grow from one key to all five, with three seconds after each round
		// before the next.
		for (int round = 1; round <= 5; round++)
		{
			for (int k = 0; k < round; k++)
			{
				Tap(keys[k].gameObject, 1f);
			}
			Engine.Run(3f);
		}
		// Finishing the memory game turns the power on in the chapter state and moves to
		// power_Enter.
		Assert.Equal("Y", Saved("CHAPTER5").getValue("POWER_ON"));
		Assert.True(InJournal(87));
		Assert.True(Saved("MINIGAME").hasKey("COMPLETEDpower_Instruments"));
		Assert.Equal("power_Enter", Engine.LoadedScenes.Last());
	}

	/// <summary>The power control close-up: five buttons worth 2, 3, 5, 4 and 3, their lamps and a meter of twelve lights.</summary>
	static void BuildControl()
	{
		power_Control control = Closeup<power_Control>("power_Control");
		GameObject root = control.gameObject;
		// There are five buttons at x = -4 to 4, kept by their MeshRenderers. The tests read each
		// one's GUIButton through that renderer.
		control.buttons = Several(5, i => Button("button" + (i + 1), root, 2 * i - 4, -2)).Select(b => b.GetComponent<MeshRenderer>()).ToArray();
		control.buttonLights = Several(5, i => Add<MeshRenderer>("lamp" + i, root).gameObject).Select(l => l.GetComponent<MeshRenderer>()).ToArray();
		// There are twelve meter lights, and the test reads whether each renderer is enabled.
		control.lights = Several(12, i => Add<MeshRenderer>("light" + i, root).gameObject).Select(l => l.GetComponent<MeshRenderer>()).ToArray();
		// Values follow button numbers 1 to 5: 2, 3, 5, 4 and 3.
		control.buttonValues = new[] { 2, 3, 5, 4, 3 };
		control.lightRoot = Anim(Go("lightRoot", root), 0.5f).gameObject;
		control.noPowerTexts = new[] { "No power." };
	}

	/// <summary>With the power on, the close-up opened from power_Enter, as its scene does.</summary>
	static void OpenControlWithPowerOn()
	{
		// POWER_ON is written into the chapter state before loading, so the control opens powered.
		StateManager.Instance.GetScene("CHAPTER5").AddObject("POWER_ON", "Y");
		Engine.RegisterScene("power_Control", BuildControl);
		// power_Enter is loaded with power_Control as its open vignette, so the control becomes
		// VignetteRoot.CurrentlyOpen.
		Load(Scene.power_Enter, () => Root<SceneRoot>(Scene.power_Enter, Vignette.power_Control), Vignette.power_Control);
	}

	[Fact]
	public void PowerControlStartsTheTramOnButtonsAddingUpToExactlyTenAndResetsOnAnOvershoot()
	{
		Start();
		OpenControlWithPowerOn();
		power_Control control = (power_Control)VignetteRoot.CurrentlyOpen;
		// Maps a button number from 1 to 5 onto the zero-based array.
		Func<int, GameObject> button = n => control.buttons[n - 1].gameObject;
		// 4 + 5 + 3 overshoots: the lamps flash, the buttons come back up, the meter empties.
		foreach (int n in new[] { 4, 3, 2 })
		{
			Tap(button(n), 0.5f);
		}
		Engine.Run(3f);
		// After the overshoot every button is enabled again, and no meter light is on.
		Assert.True(control.buttons.All(b => !b.GetComponent<GUIButton>().disabled));
		Assert.True(control.lights.All(l => !l.enabled));
		Assert.False(Saved("MINIGAME").hasKey("COMPLETEDpower_Control"));

		// Buttons 1, 3 and 5 are worth 2, 5 and 3, which makes exactly ten.
		foreach (int n in new[] { 1, 3, 5 })
		{
			Tap(button(n), 0.5f);
		}
		Engine.Run(2f);
		Assert.True(Saved("MINIGAME").hasKey("COMPLETEDpower_Control"));
		Assert.True(InJournal(PersistentLogBook.Tab.Objectives, 39));
		// The tram video is precached under its file name before it is played.
		Assert.Contains(Device.Calls, call => call.Method == "precacheVideo" && (string)call.Args[0] == "power_tram_HD.mp4");
		Assert.Contains(Device.Calls, call => call.Method == "playPrecachedVideo");
		Engine.Run(6f);
		// Six more seconds let the tram carry the game to power_Ramp.
		Assert.Equal("power_Ramp", Engine.LoadedScenes.Last());
	}

	[Fact]
	public void PowerControlSolvedByAHintStartsTheTramOnce()
	{
		Start();
		OpenControlWithPowerOn();
		power_Control control = (power_Control)VignetteRoot.CurrentlyOpen;
		Tap(control.buttons[0].gameObject, 0.5f);
		Tap(control.buttons[2].gameObject, 0.5f);

		// Buttons 1 and 3 (2 + 5) are down; the hint presses the 3 that makes ten.
		Tap(HUD.Instance.hintButton.gameObject, 8f);

		// Exactly one play call means the hint's press and the completion it causes start the tram
		// video only once.
		Assert.Single(Device.Calls, call => call.Method == "playPrecachedVideo");
	}

	[Fact]
	public void PowerControlAutoCompletedByTheCheatStartsTheTramOnce()
	{
		Start();
		// The cheat is switched on before the control opens, so the eight seconds that follow are
		// enough for it to complete itself.
		CheatSystem.Instance.AutoCompletePuzzles = true;
		OpenControlWithPowerOn();
		Engine.Run(8f);

		// Auto-completion must also play the tram video once and still arrive at power_Ramp.
		Assert.Single(Device.Calls, call => call.Method == "playPrecachedVideo");
		Assert.Equal("power_Ramp", Engine.LoadedScenes.Last());
	}
}
