using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Travel between scenes: the scene-change buttons, SceneManager's fade and load, the HUD scene
/// and its back button, the saved last and previous scenes, and the gate on chapters 2 to 5.
/// The builders here are shared with VignetteTests and MainMenuTests.
/// </summary>
public class TravelTests : GameTest
{
	/// <summary>Records the scene messages that reach its object.</summary>
	public class Probe : MonoBehaviour
	{
		public List<string> Heard = new List<string>();

		void OnSceneLoaded() { Heard.Add("OnSceneLoaded"); }

		void OnSceneFadeInComplete() { Heard.Add("OnSceneFadeInComplete"); }
	}

	/// <summary>A scene's root as the scene holds it: named after the scene, with a probe child.</summary>
	internal static T Root<T>(Scene scene) where T : SceneRoot
	{
		GameObject go = new GameObject(scene.ToString());
		T root = go.AddComponent<T>();
		root.OurSceneName = scene;
		Child(go, "probe").AddComponent<Probe>();
		return root;
	}

	/// <summary>An exit in the root's _nav group, in front of the main camera.</summary>
	internal static SceneChangeButton Exit(SceneRoot root, Scene to, float x)
	{
		Transform nav = root.transform.Find("_nav");
		GameObject navGroup = nav != null ? nav.gameObject : Child(root.gameObject, "_nav");
		SceneChangeButton exit = Button<SceneChangeButton>(navGroup, "exit_" + to, new Vector3(x, 0, 10));
		exit.scene = to;
		return exit;
	}

	internal static void BackTo(SceneRoot root, Scene back)
	{
		Child(root.gameObject, "BACK_ENABLED").AddComponent<SceneSpecifier>().sceneToGoBackTo = back;
	}

	/// <summary>The game as it stands once SceneManager's first load is done.</summary>
	internal static void StartAt(Scene scene, bool hud = true)
	{
		BootStopped();
		SceneManager.Instance.OnLoadScene(scene, false, hud);
		Settle();
	}

	/// <summary>Runs until the transition has given the controls back, and a second more.</summary>
	internal static void Settle()
	{
		Assert.True(Engine.RunUntil(() => GUIController.Instance.IsActive, 20f));
		Engine.Run(1f);
	}

	internal static void TapOn(GameObject button, Camera camera)
	{
		Tap(camera.WorldToScreenPoint(button.transform.position));
	}

	/// <summary>The active scene root (the preloaded neighbours are switched off).</summary>
	internal static SceneRoot Current()
	{
		return Object.FindObjectOfType(typeof(SceneRoot)) as SceneRoot;
	}

	static string[] Errors()
	{
		return Engine.Log.Where(line => line.StartsWith("Error")).ToArray();
	}

	/// <summary>The newspaper leads to the port; the port leads back and on to the beach.</summary>
	static void RegisterChapterOne()
	{
		InventoryTests.RegisterHud();
		Engine.RegisterScene("NY_newspaper", () => Exit(Root<SceneRoot>(Scene.NY_newspaper), Scene.NY_port, 2));
		Engine.RegisterScene("NY_port", () =>
		{
			SceneRoot port = Root<SceneRoot>(Scene.NY_port);
			BackTo(port, Scene.NY_newspaper);
			Exit(port, Scene.beach_Landing, -2);
		});
		foreach (Scene other in new[] { Scene.beach_Landing, Scene.UpSell, Scene.LogBook, Scene.StrategyGuide })
		{
			Engine.RegisterScene(other.ToString(), () => Root<SceneRoot>(other));
		}
	}

	static void TapHud(GameObject button)
	{
		TapOn(button, HUD.Instance.HUDCamera);
	}

	[Fact]
	public void AnExitFadesOutLoadsTheSceneWithTheHudAndSavesItAsTheLastScene()
	{
		RegisterChapterOne();
		StartAt(Scene.NY_newspaper, false);
		Assert.True(HUD.Instance == null);
		Fader fader = SceneManager.Instance.fader;

		TapOn(GameObject.Find("exit_NY_port"), Camera.main);
		Assert.True(Engine.RunUntil(() => fader.IsBlack(), 5f));
		Assert.Equal(Scene.NY_newspaper, Current().OurSceneName);
		Settle();

		SceneRoot port = Current();
		Assert.Equal(Scene.NY_port, port.OurSceneName);
		Assert.Equal(new[] { "OnSceneLoaded", "OnSceneFadeInComplete" }, port.GetComponentInChildren<Probe>().Heard);
		Assert.False(fader.IsBlack());
		Assert.False(fader.renderer.enabled);
		Assert.True(HUD.Instance != null);
		Assert.True(Errors().Length == 0, string.Join("\n", Errors()));
		// The port was preloaded as the newspaper's neighbour; its own neighbours follow it, and wait switched off.
		Assert.Equal(new[] { "NY_newspaper", "NY_port", "HUD_phone", "NY_newspaper", "beach_Landing" }, Engine.LoadedScenes);
		Assert.Null(GameObject.Find("beach_Landing"));
		// The port's materials take the high-resolution textures.
		Assert.Same(Resources.Load("Textures/NY_port/HD/wall"), ((Material)Resources.Load("Textures/NY_port/wall")).mainTexture);

		// The next launch finds the port saved as the last scene, with its HUD.
		Engine.Reset();
		Boot();
		Assert.Equal(Scene.NY_port, StateManager.Instance.GetLastSceneVisited());
		Assert.True(StateManager.Instance.GetLastSceneNeedsHud());
	}

	[Theory]
	[InlineData("exit_beach_Landing")]
	[InlineData("btn_back")]
	public void LeavingIsRefusedWhileAnItemIsInFlight(string exit)
	{
		RegisterChapterOne();
		StartAt(Scene.NY_port);
		GameObject button = GameObject.Find(exit);
		Camera camera = button.layer == 0 ? Camera.main : HUD.Instance.HUDCamera;

		SceneObject.ObjectFlyStarted();
		TapOn(button, camera);
		Engine.Run(2f);
		Assert.Equal(Scene.NY_port, Current().OurSceneName);
		Assert.Equal(SceneObject.GetCurrentCantLeaveMessage(), GameObject.Find("popupText(Clone)").GetComponentInChildren<TextMesh>().text);

		// Once the item has landed, the same touch leaves.
		SceneObject.ObjectFlyFinished();
		TapOn(button, camera);
		Settle();
		Assert.NotEqual(Scene.NY_port, Current().OurSceneName);
	}

	[Fact]
	public void TheBackButtonShowsWhereTheRootNamesAReturnSceneAndGoesThere()
	{
		RegisterChapterOne();
		StartAt(Scene.NY_newspaper);
		Assert.False(HUD.Instance.backButton.activeSelf);

		TapOn(GameObject.Find("exit_NY_port"), Camera.main);
		Settle();
		Assert.True(HUD.Instance.backButton.activeSelf);

		TapHud(HUD.Instance.backButton);
		Settle();
		Assert.Equal(Scene.NY_newspaper, Current().OurSceneName);
		Assert.True(HUD.Instance != null);
		Assert.False(HUD.Instance.backButton.activeSelf);
	}

	[Fact]
	public void MenusReturnToTheLastSavedOrThePreviousSceneWithItsHud()
	{
		RegisterChapterOne();
		StartAt(Scene.NY_port);

		// The journal is a menu: it drops the HUD and is not saved; leaving it resumes the last saved scene.
		TapHud(HUD.Instance.logBookButton);
		Settle();
		Assert.Equal(Scene.LogBook, Current().OurSceneName);
		Assert.True(HUD.Instance == null);
		SceneManager.Instance.OnLoadLastSavedScene();
		Settle();
		Assert.Equal(Scene.NY_port, Current().OurSceneName);
		Assert.True(HUD.Instance != null);

		// The strategy guide opened in play closes back to the scene it was opened from.
		StrategyGuide.OpenStrategyGuide(false);
		Settle();
		Assert.Equal(Scene.StrategyGuide, Current().OurSceneName);
		SceneManager.Instance.OnLoadPreviousScene();
		Settle();
		Assert.Equal(Scene.NY_port, Current().OurSceneName);
		Assert.True(HUD.Instance != null);
		Assert.Equal(Scene.NY_port, StateManager.Instance.GetLastSceneVisited());
	}

	[Theory]
	[InlineData(false, Scene.UpSell)]
	[InlineData(true, Scene.beach_Landing)]
	public void ChapterTwoOnNeedsTheFullGame(bool premium, Scene arrival)
	{
		Device.Answers["isPremiumVersion"] = premium;
		RegisterChapterOne();
		StartAt(Scene.NY_port);

		TapOn(GameObject.Find("exit_beach_Landing"), Camera.main);
		Settle();
		Assert.Equal(arrival, Current().OurSceneName);
		Assert.Equal(Scene.beach_Landing, StateManager.Instance.GetLastSceneVisited());

		// The next launch resumes the saved scene through the same gate.
		Engine.Reset();
		Device.Answers["isPremiumVersion"] = premium;
		RegisterChapterOne();
		BootStopped();
		SceneManager.Instance.OnLoadLastSavedScene();
		Settle();
		Assert.Equal(arrival, Current().OurSceneName);
	}
}
