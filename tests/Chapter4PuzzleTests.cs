using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class Chapter4PuzzleTests : PuzzleTest
{
	static readonly string[] Blocks = { "circle", "pentagon", "square", "triangle", "triangleSquare", "twoTriangle" };

	/// <summary>The tombstone close-up: six slots named after their blocks, the symbol library, the door and the glove.</summary>
	static void BuildTombstone()
	{
		cave_Tombstone tomb = Closeup<cave_Tombstone>("cave_Tombstone");
		GameObject root = tomb.gameObject;
		tomb_SlotsCollection library = Add<tomb_SlotsCollection>("slots", root);
		GameObject shelf = Go("library", root);
		library.symbols = new[] { "blank" }.Concat(Blocks).Select(s => Go("symbol_" + s, shelf)).ToArray();
		tomb.slots = Enumerable.Range(0, 6).Select(i => Touchable<tomb_Slot>("slot_" + Blocks[i], library.gameObject, 2 * i - 5, 0)).ToArray();
		for (int i = 0; i < 6; i++)
		{
			tomb.slots[i].correctSymbolIndex = i + 1;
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
		BootToMenu();
		Engine.RegisterScene("cave_Tombstone", BuildTombstone);
		Load(Scene.cave_Tomb, () => Root<SceneRoot>(Scene.cave_Tomb, Vignette.cave_Tombstone), Vignette.cave_Tombstone);
		cave_Tombstone tomb = (cave_Tombstone)VignetteRoot.CurrentlyOpen;
		// A block in another block's slot stays there unlit.
		Use("in_block_square", tomb.gameObject, "slot_circle");
		Assert.Equal("300000", Saved(Scene.cave_Tomb).getValue("TOMBSTONE_SLOT_FLAGS"));
		Assert.False(tomb.slots[0].highlight.activeSelf);
		Assert.False(tomb.glove.gameObject.activeSelf);

		foreach (string block in Blocks)
		{
			Use("in_block_" + block, tomb.gameObject, "slot_" + block);
		}
		Assert.True(tomb.slots.All(s => s.highlight.activeSelf));
		Assert.Equal("123456", Saved(Scene.cave_Tomb).getValue("TOMBSTONE_SLOT_FLAGS"));
		Engine.Run(1f);
		Assert.Equal("Openned", Saved(Scene.cave_Tomb).getValue("TOMBSTONE_SCENE_STATE"));
		Assert.True(tomb.glove.gameObject.activeSelf);

		tomb.SendMessage("OnFlyFinished", tomb.glove.gameObject);
		Engine.Run(1f);
		Assert.True(Saved(Scene.cave_Tomb).hasKey("cave_TombstoneCompleted"));
		Assert.True(Saved("MINIGAME").hasKey("STARTEDcave_Tombstone") && Saved("MINIGAME").hasKey("COMPLETEDcave_Tombstone"));
		Assert.False(VignetteRoot.IsVignetteOpen);
		Assert.True(InJournal(64));
	}
}
