using System.Linq;
using UnityEngine;
using Xunit;
using static InventoryTests;

/// <summary>
/// Hints: the HUD's hint button spends one of the hints saved under HINTS_LEFT (4 to start) and
/// recharges one 30 seconds after the last is spent; a hint goes to the forced hint object, else the
/// mini-game's HUD, else the open close-up, else the scene, which points at an item still to collect.
/// </summary>
public class HintTests : GameTest
{
	/// <summary>The port with an item to collect, and with the toolkit close-up behind a button.</summary>
	static SceneRoot Port()
	{
		Engine.RegisterScene("sub_toolkit", () =>
		{
			GameObject go = new GameObject("sub_toolkit");
			sub_toolkit toolkit = go.AddComponent<sub_toolkit>();
			toolkit.lid = Child(go, "lid");
			toolkit.KnobToCollect = Button<CollectibleInventoryItem>(go, "in_knob", new Vector3(0, 0, 10), 100).gameObject;
		});
		return StartScene<SceneRoot>(Scene.NY_port, root =>
		{
			root.vignettes.Add(Vignette.sub_toolkit);
			Button<CollectibleInventoryItem>(root.gameObject, "in_rope", new Vector3(200, 0, 10), 100);
			Button<CollectibleInventoryItem>(root.gameObject, "in_hook", new Vector3(-200, 0, 10), 100);
			Button<VignetteShowButton>(Child(root.gameObject, "_nav"), "vig_toolkit", new Vector3(0, 200, 10), 100).vignette = Vignette.sub_toolkit;
		});
	}

	static void TapHint()
	{
		TapOn(HUD.Instance.hintButton.gameObject);
	}

	static string HintsShown()
	{
		return HUD.Instance.hintsLeftText.text;
	}

	/// <summary>Where the hint sparkles were made: 100 behind what they point at.</summary>
	static Vector3[] Sparkles()
	{
		return ((GameObject[])UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
			.Where(go => go.name == "hint_particle(Clone)").Select(go => go.transform.position).ToArray();
	}

	static string Popup()
	{
		GameObject popup = GameObject.Find("popupText(Clone)");
		return popup == null ? null : popup.GetComponentInChildren<TextMesh>().text;
	}

	static string SavedHints()
	{
		Engine.Reset();
		Boot();
		return StateManager.Instance.GetScene("GAME_STATE").getValue("HINTS_LEFT");
	}

	static string[] Errors()
	{
		return Engine.Log.Where(line => line.StartsWith("Error")).ToArray();
	}

	[Fact]
	public void TheHintButtonPointsAtAnItemStillToCollectAndSpendsOneOfFour()
	{
		Port();
		Assert.Equal("4", HintsShown());

		TapHint();

		Assert.Equal(new[] { new Vector3(200, 0, 110) }, Sparkles());
		Assert.Equal("3", HintsShown());
		Assert.Null(Popup());
		Assert.True(Errors().Length == 0, string.Join("\n", Errors()));
		Assert.Equal("3", SavedHints());
	}

	[Fact]
	public void AnItemInFlightIsNotPointedAtAndTheHintIsKept()
	{
		Port();
		TapOn(GameObject.Find("in_rope"));
		GameObject.Find("in_hook").SetActive(false);

		TapHint();

		Assert.Empty(Sparkles());
		Assert.Equal("4", HintsShown());
		Assert.Equal(HUD.NO_HINT_MESSAGE, Popup());
		Assert.True(Errors().Length == 0, string.Join("\n", Errors()));
	}

	[Fact]
	public void SpendingTheLastHintHidesTheButtonUntilOneRechargesThirtySecondsLater()
	{
		Port();
		for (int i = 0; i < 4; i++)
		{
			TapHint();
		}
		Assert.Equal("0", HintsShown());
		Assert.Equal("hint_last", AudioSource.PlayedAtPoint.Last());
		Assert.False(HUD.Instance.hintButton.gameObject.activeSelf);
		Assert.True(HUD.Instance.hintCharger.activeSelf);
		TapHint();
		Assert.Equal(4, Sparkles().Length);

		Engine.Run(25f);
		Assert.Equal("0", HintsShown());
		Assert.True(Engine.RunUntil(() => HintsShown() == "1", 20f));
		Assert.True(HUD.Instance.hintButton.gameObject.activeSelf);
		Assert.False(HUD.Instance.hintCharger.activeSelf);
		Assert.Equal("1", SavedHints());
	}

	public enum Route { ForcedObject, MiniGame, CloseUp }

	[Theory]
	[InlineData(Route.ForcedObject)]
	[InlineData(Route.MiniGame)]
	[InlineData(Route.CloseUp)]
	public void AForcedObjectThenAMiniGameThenAnOpenCloseUpTakesTheHintBeforeTheScene(Route route)
	{
		Port();
		switch (route)
		{
			case Route.ForcedObject:
				// The scene points the player at one object only, as the port does with its drill.
				HUD.Instance.LoadMatchPairHUD();
				HUD.Instance.SetForceHintObject(GameObject.Find("in_hook").GetComponent<HintObject>());
				break;
			case Route.MiniGame:
				HUD.Instance.LoadMatchPairHUD();
				break;
			case Route.CloseUp:
				TapOn(GameObject.Find("vig_toolkit"));
				break;
		}
		Engine.Run(1f);

		TapHint();

		switch (route)
		{
			case Route.ForcedObject:
				Assert.Equal(new[] { new Vector3(-200, 0, 110) }, Sparkles());
				Assert.Equal("3", HintsShown());
				break;
			case Route.MiniGame:
				// The pairs game has no pair to point at yet: nothing is spent and the player is told.
				Assert.Empty(Sparkles());
				Assert.Equal("4", HintsShown());
				Assert.Equal(HUD.NO_HINT_MESSAGE, Popup());
				break;
			case Route.CloseUp:
				// The toolkit has no hints of its own, so the button is greyed while it is open.
				Assert.Equal(VignetteRoot.CurrentlyOpen, GameObject.Find("sub_toolkit").GetComponent<sub_toolkit>());
				Assert.True(HUD.Instance.hintButton.isDisabled());
				Assert.Empty(Sparkles());
				Assert.Equal("4", HintsShown());
				break;
		}
		Assert.True(Errors().Length == 0, string.Join("\n", Errors()));
	}
}
