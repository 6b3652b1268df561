/*
 * Exercises the locker's match-pairs round. Each test passes the action returned by Locker to Play
 * or Relaunch, and that action builds the round's objects. The test then taps and collects halves
 * and checks the pairs panel text, the JSON lists saved for the scene, the hanger's disabled flag
 * and the achievements. Every build clears and refills the shared halves dictionary and the hanger
 * field, so after a relaunch both refer to the newly built objects. Chosen reads which pairs are
 * in play from whether their second halves are active. Match taps a first half, collects its
 * partner and asserts that the first half is gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class MatchPairsTests : HiddenObjectTest
{
	/// <summary>
	/// FirstHalves and SecondHalves are parallel arrays: index i of one pairs with index i of the
	/// other. Other and Chosen both depend on this alignment, so an entry must be added to both
	/// arrays at the same index.
	/// </summary>
	static readonly string[] FirstHalves = { "anchor", "bell", "cup" };
	static readonly string[] SecondHalves = { "anchor_chain", "bell_rope", "cup_saucer" };

	/// <summary>
	/// Keyed by object name, holding both halves of every pair. A destroyed object still sits here
	/// and compares equal to null through Unity's overloaded ==, which is how the tests detect a
	/// pair that flew away.
	/// </summary>
	readonly Dictionary<string, GameObject> halves = new Dictionary<string, GameObject>();
	GameObject hanger;

	/// <summary>
	/// The locker as its scene holds its round: the first halves under one parent, the second
	/// halves under another, each with its collider, and the scene's own script with the hanger.
	/// </summary>
	Action Locker(int pairsToFind, params string[] mandatory)
	{
		return () =>
		{
			GameObject root = new GameObject("sub_Locker");
			MatchPairsScene round = root.AddComponent<MatchPairsScene>();
			round.OurSceneName = Scene.sub_Locker;
			round.maxPairsToFind = pairsToFind;
			round.glowMaterial = Resources.Load("Materials/glow") as Material;
			round.normalMaterial = Resources.Load("Materials/normal") as Material;
			round.PairAHeirarchy = Child(root, "pairsA").transform;
			round.PairBHeirarchy = Child(root, "pairsB").transform;
			halves.Clear();
			for (int i = 0; i < FirstHalves.Length; i++)
			{
				// With i = 0, 1, 2 the first halves sit at x -400, -200 and 0 (y 150), and the
				// second halves sit at x 400, 200 and 0 (y -100). So anchor and anchor_chain face
				// each other from opposite ends.
				halves[FirstHalves[i]] = Item<MatchPairsObject>(round.PairAHeirarchy.gameObject, FirstHalves[i], -400f + 200f * i, 150f).gameObject;
				halves[SecondHalves[i]] = Item<MatchPairsObject>(round.PairBHeirarchy.gameObject, SecondHalves[i], 400f - 200f * i, -100f).gameObject;
				halves[FirstHalves[i]].AddComponent<BoxCollider>();
				halves[SecondHalves[i]].AddComponent<BoxCollider>();
			}
			// Mandatory names are looked up in halves after all six halves exist. A name outside
			// both arrays throws KeyNotFoundException when the scene is built.
			round.mandatoryItems = mandatory.Select(name => halves[name]).ToArray();
			CollectibleInventoryItem item = Item<CollectibleInventoryItem>(root, "in_hanger", 0f, -250f);
			// The hanger starts disabled; the tests expect it to stay disabled until the last pair
			// is matched.
			item.disabled = true;
			hanger = item.gameObject;
			hanger.AddComponent<BoxCollider>();
			root.AddComponent<sub_Locker>().HangarToCollect = hanger;
		};
	}

	/// <summary>What the pairs panel says.</summary>
	static string PanelMessage()
	{
		// Reads the first TextMesh found under the first MatchPairHUD under the HUD's minigame
		// mount.
		return Hud.minigameMount.GetComponentInChildren<MatchPairHUD>().GetComponentInChildren<TextMesh>().text;
	}

	static List<string> SavedList(string key)
	{
		// The saved value is a JSON array of names, parsed with LitJson into a list.
		return JsonMapper.ToObject<List<string>>(Saved(Scene.sub_Locker).getValue(key));
	}

	/// <summary>The pairs in play: their second halves are shown.</summary>
	string[] Chosen()
	{
		// Uses the index overload of Where: the first half at index i counts as chosen when the
		// second half at the same index is active.
		return FirstHalves.Where((name, i) => halves[SecondHalves[i]].activeSelf).ToArray();
	}

	string Other(string firstHalf)
	{
		// For a name not in FirstHalves, IndexOf returns -1, and the indexer then throws
		// IndexOutOfRangeException.
		return SecondHalves[Array.IndexOf(FirstHalves, firstHalf)];
	}

	void Match(string firstHalf)
	{
		TapOn(halves[firstHalf]);
		Collect(halves[Other(firstHalf)]);
		// The == null check goes through Unity's overloaded equality, so a destroyed object counts
		// as null; Assert.Null would see a live reference.
		Assert.True(halves[firstHalf] == null);
	}

	static bool Glows(GameObject half)
	{
		// Only the prefix of the first child's material name is checked, so a suffix appended to
		// the name still matches.
		return half.transform.GetChild(0).renderer.material.name.StartsWith("glow");
	}

	[Fact]
	public void BothHalvesOfAPairFlyAwayAndTheLastPairFinishes()
	{
		// Two pairs are played and cup is mandatory. The test does not fix which other pair joins,
		// so it reads that pair through Chosen.
		Play(Scene.sub_Locker, Locker(2, "cup"));

		string[] chosen = Chosen();
		Assert.Equal(2, chosen.Length);
		Assert.Contains("cup", chosen);
		Assert.Equal("2 Related Pairs To Find.", PanelMessage());

		TapOn(halves["cup"]);
		Assert.True(Glows(halves["cup"]));
		Collect(halves["cup_saucer"]);
		Assert.True(halves["cup"] == null);
		Assert.Equal("1 Related Pair Left!", PanelMessage());
		Assert.Equal(new[] { "cup" }, SavedList("FOUND_MATCH_PAIR_OBJECTS"));
		Assert.Equal(chosen.Except(new[] { "cup" }), SavedList("REMAINING_MATCH_PAIR_OBJECTS"));
		Assert.True(hanger.GetComponent<CollectibleInventoryItem>().disabled);

		// After cup, exactly one chosen pair is left, so Single finds it and matching it ends the
		// round.
		Match(chosen.Single(name => name != "cup"));

		// The scene's own script gets MatchPairFinished.
		Assert.Equal("Collect The WIRE HANGER", PanelMessage());
		Assert.False(hanger.GetComponent<CollectibleInventoryItem>().disabled);
		Assert.Empty(SavedList("REMAINING_MATCH_PAIR_OBJECTS"));
		Assert.True(Unlocked(AchievementSystem.ACHIEVEMENT_TYPE.PERFECT_PAIRER));
		AssertNoExceptions();
	}

	[Fact]
	public void ARoundFinishedLiveCompletesTheMiniGameAndEarnsTheNoHintsAchievement()
	{
		Play(Scene.sub_Locker, Locker(1, "cup"));

		Match("cup");

		Assert.True(StateManager.Instance.GetScene("MINIGAME").hasKey("COMPLETEDsub_Locker"));
		Assert.True(Unlocked(AchievementSystem.ACHIEVEMENT_TYPE.I_FOUND_I_SOUGHT_I_CONQUERED));
	}

	[Fact]
	public void APickThatIsNotThePartnerIsAnErrorAndFourErrorsLoseThePerfectPairer()
	{
		// No mandatory names and three pairs, so all three are in play. The five taps that follow
		// never complete a pair, and the test expects four errors from them.
		Play(Scene.sub_Locker, Locker(3));

		TapOn(halves["anchor"]);
		TapOn(halves["bell_rope"]);
		Assert.False(Glows(halves["anchor"]));
		// After a wrong pick the glow moves to the half tapped last, not the one tapped first.
		Assert.True(Glows(halves["bell_rope"]));
		TapOn(halves["cup"]);
		TapOn(halves["anchor_chain"]);
		TapOn(halves["bell"]);
		Assert.Equal(4, SceneManager.CumulativeStats.matchPairErrors);
		// bell was the last half tapped, so collecting bell_rope completes the bell pair.
		Collect(halves["bell_rope"]);
		Match("anchor");
		Match("cup");

		Assert.Equal("Collect The WIRE HANGER", PanelMessage());
		Assert.False(Unlocked(AchievementSystem.ACHIEVEMENT_TYPE.PERFECT_PAIRER));
	}

	[Fact]
	public void TheMandatoryPairsAreInPlayAndTheNextLaunchRestoresThem()
	{
		// Both mandatory names fill the two slots, so Chosen returns exactly these in array order.
		Play(Scene.sub_Locker, Locker(2, "anchor", "bell"));
		Assert.Equal(new[] { "anchor", "bell" }, Chosen());
		Match("bell");

		// The same builder runs again and refills halves, so the lookups below see the relaunched
		// objects restored from saved state.
		Relaunch(Scene.sub_Locker, Locker(2, "anchor", "bell"));
		Assert.True(halves["bell"] == null && halves["bell_rope"] == null);
		Assert.NotNull(halves["anchor"].collider);
		Assert.True(halves["anchor_chain"].activeSelf);
		// The pair not in play stays, with nothing to touch.
		Assert.True(halves["cup"].collider == null);
		Assert.False(halves["cup_saucer"].activeSelf);
		Assert.Equal("1 Related Pair Left!", PanelMessage());

		Match("anchor");
		Assert.Equal("Collect The WIRE HANGER", PanelMessage());
		AssertNoExceptions();
	}
}
