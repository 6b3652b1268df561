/*
 * Tests for two chapter-four puzzles, the tombstone close-up and Delia's machine. Each puzzle's
 * objects are built by hand, loaded, and then played with item uses, taps and drags. The tests
 * then check saved scene values, minigame keys, journal entries, unlocked achievements and the
 * last loaded scene. The tombstone is registered as a close-up and opened as the vignette of the
 * tomb scene, while Delia's machine is built as a whole scene inside the Load callback. Each test
 * calls Start first, and the machine captured by that callback is read only after Load has
 * returned.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class Chapter4PuzzleTests : LaterPuzzleTest
{
	/// <summary>
	/// Block names in slot order. Slot i is named after Blocks[i] and expects symbol index i + 1,
	/// because the library puts the blank at index 0.
	/// </summary>
	static readonly string[] Blocks = { "circle", "pentagon", "square", "triangle", "triangleSquare", "twoTriangle" };

	/// <summary>The tombstone close-up: six slots named after their blocks, the symbol library, the door and the glove.</summary>
	static void BuildTombstone()
	{
		cave_Tombstone tomb = Closeup<cave_Tombstone>("cave_Tombstone");
		GameObject root = tomb.gameObject;
		tomb_SlotsCollection library = Add<tomb_SlotsCollection>("slots", root);
		GameObject shelf = Go("library", root);
		// The blank comes first and the six blocks follow, giving seven library entries in which
		// each block sits one place after its position in Blocks.
		library.symbols = new[] { "blank" }.Concat(Blocks).Select(s => Go("symbol_" + s, shelf)).ToArray();
		// The slots are spaced two units apart, at x = 2i - 5 (-5, -3, -1, 1, 3, 5), so each one
		// can be touched on its own.
		tomb.slots = Enumerable.Range(0, 6).Select(i => Touchable<tomb_Slot>("slot_" + Blocks[i], library.gameObject, 2 * i - 5, 0)).ToArray();
		for (int i = 0; i < 6; i++)
		{
			// This matches the library order: slot_circle (i = 0) expects symbol 1, the circle,
			// and slot_twoTriangle (i = 5) expects symbol 6.
			tomb.slots[i].correctSymbolIndex = i + 1;
			// Each slot gets its own highlight child, which the test reads to see whether the slot
			// is lit.
			tomb.slots[i].highlight = Go("highlight", tomb.slots[i].gameObject);
		}
		tomb.tombDoorAnimation = Anim(Go("door", root), 0.5f);
		tomb.slotTextPopUp = Add<TextPopupButton>("slotText", root);
		tomb.backGraveTextPopUp = Add<TextPopupButton>("backText", root);
		tomb.bottomGraveTextPopUp = Add<TextPopupButton>("bottomText", root);
		tomb.glove = Add<CollectibleInventoryItem>("in_glove", root);
	}

	[Fact]
	public void TombstoneOpensWhenEverySlotHoldsItsBlockAndFinishesWithTheGlove()
	{
		Start();
		// The close-up is registered under its vignette name before loading, so the tomb scene can
		// build it when it opens that vignette.
		Engine.RegisterScene("cave_Tombstone", BuildTombstone);
		// The tomb root is built with cave_Tombstone as its vignette and loaded with that vignette
		// open, so the close-up becomes VignetteRoot.CurrentlyOpen.
		Load(Scene.cave_Tomb, () => Root<SceneRoot>(Scene.cave_Tomb, Vignette.cave_Tombstone), Vignette.cave_Tombstone);
		cave_Tombstone tomb = (cave_Tombstone)VignetteRoot.CurrentlyOpen;
		// A block in another block's slot stays there unlit.
		Use("in_block_square", tomb.gameObject, "slot_circle");
		// The saved flags hold one digit per slot. The square's index, 3, stands in the circle
		// slot's place, and the other five slots read 0 while empty.
		Assert.Equal("300000", Saved(Scene.cave_Tomb).getValue("TOMBSTONE_SLOT_FLAGS"));
		Assert.False(tomb.slots[0].highlight.activeSelf);
		// The glove stays hidden until the tombstone opens.
		Assert.False(tomb.glove.gameObject.activeSelf);

		foreach (string block in Blocks)
		{
			// Every block is then used on its own slot, square included, and afterwards each
			// slot's digit equals its own index.
			Use("in_block_" + block, tomb.gameObject, "slot_" + block);
		}
		Assert.True(tomb.slots.All(s => s.highlight.activeSelf));
		// Digits 1 to 6 in slot order mean every slot holds the block it expects.
		Assert.Equal("123456", Saved(Scene.cave_Tomb).getValue("TOMBSTONE_SLOT_FLAGS"));
		// A second of engine time lets the half-second door animation play out before the opened
		// state and the glove are checked.
		Engine.Run(1f);
		Assert.Equal("Openned", Saved(Scene.cave_Tomb).getValue("TOMBSTONE_SCENE_STATE"));
		Assert.True(tomb.glove.gameObject.activeSelf);

		// The glove's flight is reported as finished directly, and the following second lets the
		// close-up record completion and close.
		tomb.SendMessage("OnFlyFinished", tomb.glove.gameObject);
		Engine.Run(1f);
		Assert.True(Saved(Scene.cave_Tomb).hasKey("cave_TombstoneCompleted"));
		// Both the started and the completed minigame keys are expected, so opening the close-up
		// was counted as a start.
		Assert.True(Saved("MINIGAME").hasKey("STARTEDcave_Tombstone") && Saved("MINIGAME").hasKey("COMPLETEDcave_Tombstone"));
		Assert.False(VignetteRoot.IsVignetteOpen);
		Assert.True(InJournal(64));
	}

	/// <summary>A piece that can be taken up and dropped on its target, seen from where it sits.</summary>
	static MovableGamePiece Piece(string name, GameObject parent, float x, float y, GamePieceTarget target)
	{
		// The button sits at its mount's origin, and the mount carries the x, y position.
		GameObject go = Button(name, Go("mount_" + name, parent, x, y), 0, 0);
		MovableGamePiece piece = go.AddComponent<MovableGamePiece>();
		// The piece keeps only its target's collider, not the GamePieceTarget component.
		piece.target = target.collider;
		return piece;
	}

	static GamePieceTarget Target(string name, GameObject parent, float x, float y, ItemTargetCompletionTracker watcher)
	{
		// Targets that share a tracker are judged together. The two front tiles share
		// delia.watcher, and the worm, fish and keyhole targets share a second tracker.
		GamePieceTarget target = Touchable<GamePieceTarget>(name, parent, x, y);
		target.watcher = watcher;
		return target;
	}

	/// <summary>
	/// Delia's machine: two tiles for the front doors and the door knob; behind the doors the
	/// day-night wheel, the bear, the cloud machine and its storm button, the fishing reel, the
	/// worm, fish and key with their targets, and the jetpack piece.
	/// </summary>
	static cave_Delia BuildDelia()
	{
		cave_Delia delia = Root<cave_Delia>(Scene.cave_Delia);
		GameObject root = delia.gameObject;
		delia.sceneObjectMagnifierPrefab = MagnifierPrefab;
		delia.watcher = Add<ItemTargetCompletionTracker>("watcher", root);
		// This tracker receives the three back targets but is given no targetArray here, so only
		// the two front targets form delia.watcher's set.
		ItemTargetCompletionTracker back = Add<ItemTargetCompletionTracker>("backWatcher", root);
		// The front targets sit at (-5, 2) and (-3, 2), left of the knob at x = -1.
		delia.targets = new[] { Target("target0", root, -5, 2, delia.watcher), Target("target1", root, -3, 2, delia.watcher) };
		delia.watcher.targetArray = delia.targets;
		// Each piece starts three units below its own target: piece0 belongs on target0 and piece1
		// on target1.
		delia.pieces = new[] { Piece("piece0", root, -5, -1, delia.targets[0]), Piece("piece1", root, -3, -1, delia.targets[1]) };
		Button("door_knob", root, -1, 2);
		// The doors have both an opening clip and a refusal clip. The tests pull the knob with and
		// without the tiles in place.
		delia.doors = Anim(Go("doors", root), 0.5f, "doors_open", "doors_cantOpen").gameObject;
		delia.dayNightWheel = Anim(Button("day_night_wheel", root, 1, 2.5f), 0.5f, "dayNight_toDay", "dayNight_toNight").gameObject;
		// The bear lever's three clips are named after the bear's steps, rising and handing over
		// the key.
		delia.bearButton = Anim(Button("bear_lever", root, 3, 2.5f), 0.5f, "bear_night", "bear_rise", "bear_key").gameObject;
		delia.lightningButton = Button("storm_button", root, 5, 2.5f).GetComponent<GUIButton>();
		delia.fishing = Anim(Button("fishing_reel", root, -1, 0), 0.5f, "fishing_raise", "fishing_lower").gameObject;
		delia.cloudMachine = Anim(Go("cloudMachine", root), 0.5f, "cloud_cycle", "cloud_rain", "cloud_rainFail").gameObject;
		// The machine's animation component is also kept separately on the machine.
		delia.cloudMachineAnimation = delia.cloudMachine.animation;
		delia.cloudMachineCloudSpeed = 0.01f;
		delia.cloudRainAnimation = Anim(Go("rain", root), 0.5f);
		delia.cloudScrollAnimation = Anim(Go("clouds", root), 3f, "cloud_scroll");
		delia.cloudWheel = Go("cloudWheel", root).transform;
		delia.cloudCrank = root.AddComponent<AudioSource>();
		delia.puzzle = Anim(Go("painting", root), 0.5f).gameObject;
		delia.keyLock = Add<MeshRenderer>("keyLock", root);
		delia.keyLockTurned = Add<MeshRenderer>("keyLockTurned", root);
		delia.bearLowerJaw = Go("bearLowerJaw", root);
		delia.bearFish = Go("bearFish", root);
		delia.lineWorm = Go("lineWorm", root);
		// The worm and fish targets are stored as GameObjects, so the pieces below fetch their
		// GamePieceTarget back from them.
		delia.lineWormTarget = Target("lineWormTarget", root, 1, 1, back).gameObject;
		delia.bearFishTarget = Target("bearFishTarget", root, 3, 1, back).gameObject;
		GamePieceTarget keyhole = Target("keyhole", root, 5, 1, back);
		delia.dirtWorm = Piece("worm", root, 1, -2, delia.lineWormTarget.GetComponent<GamePieceTarget>()).gameObject;
		delia.lineFish = Piece("fish_on_line", root, 3, -2, delia.bearFishTarget.GetComponent<GamePieceTarget>()).gameObject;
		// The key belongs on the keyhole, which is found by name in the test.
		delia.bearKey = Piece("key", root, 5, -2, keyhole).gameObject;
		delia.jetpackPiece = Go("jetpackPiece", root);
		delia.jetpackPieceShadow = Go("jetpackShadow", root);
		return delia;
	}

	/// <summary>
	/// Drags from the piece's spot to the target's spot, then gives the engine 1.5 seconds to
	/// settle.
	/// </summary>
	static void DragOnto(GameObject piece, GameObject target)
	{
		Drag(At(piece), At(target));
		Engine.Run(1.5f);
	}

	[Fact]
	public void AfterAFailedPullASlotLeftByAWrongTileTakesItsOwnTile()
	{
		Start();
		cave_Delia delia = null;
		Load(Scene.cave_Delia, () => delia = BuildDelia());
		// Tile 1 is dropped on tile 0's target, and then the knob is pulled while that wrong tile
		// is in place.
		DragOnto(delia.pieces[1].gameObject, delia.targets[0].gameObject);
		Tap(GameObject.Find("door_knob"), 1f);

		// Moving tile 1 to its own target leaves target 0 free, and tile 0 must then be accepted
		// there.
		DragOnto(delia.pieces[1].gameObject, delia.targets[1].gameObject);
		DragOnto(delia.pieces[0].gameObject, delia.targets[0].gameObject);

		// FRONT_PAIRS lists piece-target pairs. Both pairs match their indices, so the slot left
		// by the wrong tile took its own tile.
		Assert.Equal("0-0,1-1", Saved(Scene.cave_Delia).getValue("FRONT_PAIRS"));
	}

	[Fact]
	public void DeliasMachineOpensOnItsTilesThenTheBearTradesTheKeyForTheFishAndThePaintingRises()
	{
		Start();
		cave_Delia delia = null;
		Load(Scene.cave_Delia, () => delia = BuildDelia());
		// The knob with the tiles not in place only rattles the doors.
		Tap(GameObject.Find("door_knob"), 1f);
		Assert.False(Saved(Scene.cave_Delia).hasKey("FRONT_DONE"));
		DragOnto(delia.pieces[0].gameObject, delia.targets[0].gameObject);
		DragOnto(delia.pieces[1].gameObject, delia.targets[1].gameObject);
		// The two tiles must be saved as paired with their own targets before the knob is pulled a
		// second time.
		Assert.Equal("0-0,1-1", Saved(Scene.cave_Delia).getValue("FRONT_PAIRS"));
		Tap(GameObject.Find("door_knob"), 1f);
		Assert.True(Saved(Scene.cave_Delia).hasKey("FRONT_DONE"));

		// The wheel is tapped before the lever, and together they bring BEAR_STATE to 1.
		Tap(delia.dayNightWheel, 1f);
		Tap(delia.bearButton, 1f);
		Assert.Equal("1", Saved(Scene.cave_Delia).getValue("BEAR_STATE"));
		// One knob event is delivered first as a change and then as the final set. The storm
		// button pressed afterwards brings WORM_STATE to 1.
		GUIKnobControl.GUIKnobEvent turn = new GUIKnobControl.GUIKnobEvent(1, 0.5f, 133, 133, delia.gameObject);
		delia.SendMessage("GUIKnobControlChanged", turn);
		delia.SendMessage("GUIKnobControlSet", turn);
		Tap(delia.lightningButton.gameObject, 1f);
		Assert.Equal("1", Saved(Scene.cave_Delia).getValue("WORM_STATE"));
		// The reel is tapped once before the worm goes on the line and twice after, and the fish
		// on the line is then given to the bear.
		Tap(delia.fishing, 1f);
		DragOnto(delia.dirtWorm, delia.lineWormTarget);
		Tap(delia.fishing, 1f);
		Tap(delia.fishing, 1f);
		DragOnto(delia.lineFish, delia.bearFishTarget);
		// Feeding the fish moves the bear to state 2, and only then is the key dragged into the
		// keyhole.
		Assert.Equal("2", Saved(Scene.cave_Delia).getValue("BEAR_STATE"));
		DragOnto(delia.bearKey, GameObject.Find("keyhole"));

		Assert.Equal("y", Saved(Scene.cave_Delia).getValue("PUZZLE_STATE"));
		Assert.True(Unlocked(AchievementSystem.ACHIEVEMENT_TYPE.FEEDING_BEARS_FOR_FUN_AND_PROFIT));
		// The jetpack piece's flight is reported as finished. Six seconds later the scene must be
		// completed and the hallway loaded.
		delia.SendMessage("OnFlyFinished", delia.jetpackPiece);
		Engine.Run(6f);
		Assert.True(Saved(Scene.cave_Delia).hasKey(SceneRoot.COMPLETED_KEY));
		Assert.True(Saved("MINIGAME").hasKey("COMPLETEDcave_Delia"));
		Assert.Equal("cave_Hallway", Engine.LoadedScenes.Last());
	}
}
