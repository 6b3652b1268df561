/*
 * Tests the close-up lifecycle: RegisterPort registers scene factories with the fake Engine, each
 * test starts or boots into NY_port, taps objects through a given camera, and then checks
 * VignetteRoot's static open state, the port's SceneRoot and StateManager. Engine.Reset, followed
 * by registering the scenes again, stands for a new launch, and the tests expect the saved state
 * to survive it.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Close-up views: loaded by the scene root in the background, opened by a VignetteShowButton,
/// closed by their own close button or the HUD's back button, and completed for good.
/// </summary>
public class VignetteTests : GameTest
{
	/// <summary>
	/// The port with a close-up button (and its pulse) in _nav; the close-up has its own camera
	/// and a close button. Other close-ups, with no button, may be loaded before it.
	/// </summary>
	static void RegisterPort(params Vignette[] loadedBefore)
	{
		InventoryTests.RegisterHud();
		foreach (Vignette other in loadedBefore)
		{
			// Each earlier close-up is a scene holding only a bare VignetteRoot, with no camera or
			// close button.
			Engine.RegisterScene(other.ToString(), () => new GameObject(other.ToString()).AddComponent<VignetteRoot>());
		}
		Engine.RegisterScene("NY_port", () =>
		{
			SceneRoot port = TravelTests.Root<SceneRoot>(Scene.NY_port);
			// The earlier close-ups are listed ahead of NY_portVignette, and the second test
			// relies on that order to keep its close-up loading past the fade-in.
			port.vignettes.AddRange(loadedBefore);
			port.vignettes.Add(Vignette.NY_portVignette);
			GameObject nav = Child(port.gameObject, "_nav");
			VignetteShowButton show = Button<VignetteShowButton>(nav, "vig_NY_portVignette", new Vector3(3, 0, 10));
			show.vignette = Vignette.NY_portVignette;
			GameObject pulse = Child(show.gameObject, "pulse");
			pulse.AddComponent<MeshRenderer>();
			// The pulse needs a renderer because the first test checks that it is hidden once the
			// close-up is completed.
			pulse.AddComponent<Animation>().clip = new AnimationClip();
		});
		Engine.RegisterScene("NY_portVignette", () =>
		{
			GameObject root = new GameObject("NY_portVignette");
			root.AddComponent<VignetteRoot>();
			// Close taps through this camera, so the close button must sit in its view.
			Camera camera = Child(root, "camera", new Vector3(0, 0, -10)).AddComponent<Camera>();
			camera.depth = 2;
			Button<GUIButton>(root, "btn_close", Vector3.zero);
		});
	}

	static GameObject ShowButton()
	{
		return GameObject.Find("NY_port/_nav/vig_NY_portVignette");
	}

	static void Close(VignetteRoot vignette)
	{
		// The close button is found by its path under the root, and the tap goes through the
		// close-up's own camera rather than Camera.main.
		TravelTests.TapOn(vignette.transform.Find("btn_close").gameObject, vignette.GetComponentInChildren<Camera>());
	}

	[Fact]
	public void ACloseUpLoadsInTheBackgroundOpensOnATouchClosesAndOnceCompletedStaysShut()
	{
		RegisterPort();
		TravelTests.StartAt(Scene.NY_port, false);
		SceneRoot port = TravelTests.Current();
		Assert.True(port.allVignettesLoaded);
		Assert.Contains("NY_portVignette", Engine.LoadedScenes);
		// GameObject.Find skips inactive objects, so the close-up is loaded but kept inactive
		// until it is opened.
		Assert.Null(GameObject.Find("NY_portVignette"));

		TravelTests.TapOn(ShowButton(), Camera.main);
		Assert.True(VignetteRoot.IsVignetteOpen);
		VignetteRoot vignette = VignetteRoot.CurrentlyOpen;
		Assert.Same(vignette, port.getCurrentVignette());
		Assert.Equal(Vignette.NY_portVignette, StateManager.Instance.GetLastSceneOpenVignette());

		Close(vignette);
		Assert.False(VignetteRoot.IsVignetteOpen);
		Assert.False(vignette.gameObject.activeSelf);
		Assert.Null(port.getCurrentVignette());
		Assert.Equal(Vignette.None, StateManager.Instance.GetLastSceneOpenVignette());

		// Its puzzle solved, the close-up completes and closes.
		TravelTests.TapOn(ShowButton(), Camera.main);
		// Complete is called directly in place of solving a puzzle; it closes the close-up as well
		// as marking it completed.
		vignette.Complete();
		Assert.False(VignetteRoot.IsVignetteOpen);

		// The next visit neither loads it nor lets its button open it, and the pulse is hidden.
		Engine.Reset();
		RegisterPort();
		TravelTests.StartAt(Scene.NY_port, false);
		// The completion key is stored on the port's scene state, not on the close-up's.
		Assert.True(StateManager.Instance.GetScene("NY_port").hasKey("NY_portVignetteCompleted"));
		Assert.DoesNotContain("NY_portVignette", Engine.LoadedScenes);
		VignetteShowButton show = ShowButton().GetComponent<VignetteShowButton>();
		Assert.True(show.disabled);
		Assert.False(show.transform.Find("pulse").renderer.enabled);
		TravelTests.TapOn(show.gameObject, Camera.main);
		Assert.False(VignetteRoot.IsVignetteOpen);
	}

	[Fact]
	public void ATouchWhileTheCloseUpsAreStillLoadingOpensItOnceTheyAre()
	{
		// Chapter 3's nine close-ups load first, which outlasts the fade-in.
		RegisterPort(Enum.GetValues(typeof(Vignette)).Cast<Vignette>().Where(v => (int)v > 300 && (int)v < 400).ToArray());
		// Booting stopped and then loading the scene exercises the real fade-in, which the tap
		// below interrupts before all close-ups are loaded.
		BootStopped();
		SceneManager.Instance.OnLoadScene(Scene.NY_port);
		Assert.True(Engine.RunUntil(() => GUIController.Instance.IsActive, 20f));
		SceneRoot port = TravelTests.Current();

		TravelTests.TapOn(ShowButton(), Camera.main);
		Assert.False(port.allVignettesLoaded);
		Assert.False(VignetteRoot.IsVignetteOpen);
		// A tap that arrives while loading is held: the GUI stays inactive until the close-up can
		// open.
		Assert.False(GUIController.Instance.IsActive);

		Assert.True(Engine.RunUntil(() => VignetteRoot.IsVignetteOpen, 5f));
		Assert.Equal("NY_portVignette", VignetteRoot.CurrentlyOpen.vignetteName);
		Assert.True(GUIController.Instance.IsActive);
	}

	[Fact]
	public void TheLaunchAfterLeavingACloseUpOpenResumesWithItOpen()
	{
		RegisterPort();
		TravelTests.StartAt(Scene.NY_port, false);
		TravelTests.TapOn(ShowButton(), Camera.main);
		Assert.True(VignetteRoot.IsVignetteOpen);

		Engine.Reset();
		RegisterPort();
		BootStopped();
		// The close-up recorded as open by the tap above is restored after the launch.
		SceneManager.Instance.OnLoadLastSavedScene();
		TravelTests.Settle();
		Assert.True(VignetteRoot.IsVignetteOpen);
		Assert.Equal("NY_portVignette", VignetteRoot.CurrentlyOpen.vignetteName);
		Assert.Same(VignetteRoot.CurrentlyOpen, TravelTests.Current().getCurrentVignette());
	}

	[Fact]
	public void TheHudsBackButtonShowsForAnOpenCloseUpAndClosesItWithoutLeaving()
	{
		RegisterPort();
		TravelTests.StartAt(Scene.NY_port);
		GameObject back = HUD.Instance.backButton;
		Assert.False(back.activeSelf);

		TravelTests.TapOn(ShowButton(), Camera.main);
		Assert.True(back.activeSelf);

		TravelTests.TapOn(back, HUD.Instance.HUDCamera);
		// The closing step needs engine time before the state can be checked.
		Engine.Run(1f);
		Assert.False(VignetteRoot.IsVignetteOpen);
		Assert.Equal(Scene.NY_port, SceneManager.Instance.currentScene);
		Assert.False(back.activeSelf);
	}
}
