using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The tool round of chapter 4 (a paid chapter: the device answers that this copy is paid). Its
/// scene's own script is not part of the source, so the tests do its part: they fill the HUD's
/// list and call the hints.
/// </summary>
public class ToolPuzzleTests : HiddenObjectTest
{
	static readonly string[] Tools = { "fs_wrench", "fs_hammer", "fs_pliers", "fs_screwdriver" };

	readonly Dictionary<string, GameObject> tools = new Dictionary<string, GameObject>();
	GameObject toolbox;

	/// <summary>The tools under one parent, the wrench and hammer hinting at the toolbox, which opens.</summary>
	void Workshop()
	{
		GameObject root = new GameObject("city_ToolPuzzle");
		root.AddComponent<SceneRoot>().OurSceneName = Scene.city_ToolPuzzle;
		GameObject parent = Child(root, "tools");
		tools.Clear();
		for (int i = 0; i < Tools.Length; i++)
		{
			tools[Tools[i]] = Item<ToolPuzzle_FindObject>(parent, Tools[i], -450f + 300f * i, 150f).gameObject;
			tools[Tools[i]].AddComponent<BoxCollider>();
		}
		toolbox = Child(root, "toolbox", 0f, -150f);
		ToolPuzzle_MultiStateObject states = toolbox.AddComponent<ToolPuzzle_MultiStateObject>();
		states.states = new[] { Child(toolbox, "closed"), Child(toolbox, "open") };
		foreach (string tool in new[] { "fs_wrench", "fs_hammer" })
		{
			ToolPuzzle_MSOHint hint = tools[tool].AddComponent<ToolPuzzle_MSOHint>();
			hint.mso = states;
			hint.targetState = 1;
		}
	}

	void Enter()
	{
		Device.Answers["isPremiumVersion"] = true;
		Play(Scene.city_ToolPuzzle, Workshop);
	}

	/// <summary>What the scene's script does once loaded: each tool listed with itself as silhouette.</summary>
	ToolPuzzleHUD List()
	{
		ToolPuzzleHUD panel = Hud.LoadToolPuzzleHUD();
		SceneObject[] t = Tools.Select(name => tools[name].GetComponent<SceneObject>()).ToArray();
		panel.InitializeList(t[0], t[0], t[1], t[1], t[2], t[2], t[3], t[3]);
		Engine.Run(1f);
		return panel;
	}

	[Fact]
	public void FourToolsAreListedAndAFoundToolFliesToItsName()
	{
		Enter();
		ToolPuzzleHUD panel = List();
		Assert.Equal(new[] { "wrench", "hammer", "pliers", "screwdriver" }, panel.objectNameGameObject.Select(TextOf));

		GameObject hammerLabel = panel.objectNameGameObject[1];
		TapOn(hammerLabel);
		Assert.Equal("fs_hammer", Hud.getCurrentSceneObject().name);
		Assert.Equal(panel.objectSelectedColor, hammerLabel.renderer.material.color);
		Assert.NotNull(Hud.silhouetteMount.Find("fs_hammer"));

		AssertSamePoint(OnHudScreen(hammerLabel.collider.bounds.center), Collect(tools["fs_hammer"]));
		// Gone from the scene and from the silhouette.
		Assert.Null(Hud.silhouetteMount.Find("fs_hammer"));
		AssertNoExceptions();
	}

	[Fact]
	public void AHintOpensTheToolboxForGoodThenTheHintsOnlySparkle()
	{
		Enter();
		List();
		Assert.True(toolbox.transform.Find("closed").gameObject.activeSelf);
		Assert.False(toolbox.transform.Find("open").gameObject.activeSelf);

		Assert.True(tools["fs_wrench"].GetComponent<ToolPuzzle_HintResponse>().UseHint());
		Assert.True(toolbox.transform.Find("open").gameObject.activeSelf);
		Assert.False(toolbox.transform.Find("closed").gameObject.activeSelf);
		Engine.Frame();
		Assert.All(new[] { "fs_wrench", "fs_hammer" }, tool => Assert.IsType<ToolPuzzle_SparkleHint>(tools[tool].GetComponent<ToolPuzzle_HintResponse>()));

		Assert.True(tools["fs_hammer"].GetComponent<ToolPuzzle_HintResponse>().UseHint());
		Assert.NotNull(GameObject.Find("hint_particle(Clone)"));

		Engine.Reset();
		Enter();
		Assert.True(toolbox.transform.Find("open").gameObject.activeSelf);
		Assert.False(toolbox.transform.Find("closed").gameObject.activeSelf);
		AssertNoExceptions();
	}
}
