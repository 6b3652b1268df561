/*
 * Drives CameraZoomer with simulated touches and reads back the main camera's orthographic size,
 * 384 unzoomed in NY_port, and its x position. One finger pans, with momentum after release,
 * inside limits that open up only as a pinch zooms in. A pinch is capped at both ends and springs
 * back from an over-zoom-out. A touch on the HUD, or in a scene loaded with a different last flag,
 * must leave the camera in place. The last test checks in screen pixels where MakeFullScreen art
 * and a HUD corner piece end up.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Panning and zooming the scene camera with one and two fingers (CameraZoomer), and the helpers
/// that fit objects and cameras to it.
/// </summary>
public class CameraTests : PlayTest
{
	/// <summary>
	/// The centre of the 1280 by 800 screen that the Screen stub starts with.
	/// </summary>
	static readonly Vector2 Middle = new Vector2(640, 400);

	static Camera Main
	{
		get { return CameraZoomer.Instance.camera; }
	}

	/// <summary>One finger put down at from and moved to to over five frames, still down.</summary>
	static void Drag(Vector2 from, Vector2 to)
	{
		Input.SetTouches(new Touch(0, from, TouchPhase.Began));
		Engine.Frame();
		for (int i = 1; i <= 5; i++)
		{
			// Each frame moves the finger a fifth of the way, so the fifth frame ends exactly at
			// to.
			Input.SetTouches(new Touch(0, from + (to - from) * (i / 5f), TouchPhase.Moved));
			Engine.Frame();
		}
	}

	/// <summary>Two fingers put down a gap apart around the middle and moved to another gap, still down.</summary>
	static void Pinch(float fromGap, float toGap)
	{
		Vector2 half = new Vector2(fromGap / 2, 0);
		Input.SetTouches(new Touch(0, Middle - half, TouchPhase.Began), new Touch(1, Middle + half, TouchPhase.Began));
		Engine.Frame();
		half = new Vector2(toGap / 2, 0);
		Input.SetTouches(new Touch(0, Middle - half, TouchPhase.Moved), new Touch(1, Middle + half, TouchPhase.Moved));
		// The new gap is held for a full simulated second so the zoom can reach it before any
		// assert.
		Engine.Run(1f);
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 0.01f, expected + " expected, was " + actual);
	}

	static void Lift()
	{
		Input.SetTouches();
		// Three seconds with no touches let momentum and springs settle.
		Engine.Run(3f);
	}

	[Fact]
	public void OneFingerPansWithMomentumInsideTheLimitsAndAPinchZoomsIn()
	{
		BootToMenu();
		GoTo(Scene.NY_port);
		Assert.Equal(384f, Main.orthographicSize);

		Pinch(200, 300);
		Lift();
		float size = Main.orthographicSize;
		// Widening the pinch from 200 to 300 pixels zooms in: the size falls below 384 but stays
		// above the 210 cap the next test pins down.
		Assert.InRange(size, 211f, 300f);

		Drag(Middle, Middle + new Vector2(100, 0));
		float dragged = Main.transform.position.x;
		// At size 384 the 800-pixel screen height shows 768 units, so 100 pixels is 100 * 768 /
		// 800 = 96 units, scaled down by size / 384 once zoomed in. The drag may lag, but it must
		// move at least 30.
		Assert.InRange(dragged, 30f, 100 * 768 / 800f * size / 384);
		Input.SetTouches(new Touch(0, Middle + new Vector2(100, 0), TouchPhase.Ended));
		Engine.Run(3f);
		// The flick carries on past the finger, and stays inside the room that zooming in gave.
		float limit = (384 - size) * Main.aspect;
		Assert.InRange(Main.transform.position.x, dragged + 10, limit);
		// FlyCamera must follow the main camera in both position and size.
		Transform fly = GameObject.Find("FlyCamera").transform;
		Near(Main.transform.position, fly.position);
		Assert.Equal(size, fly.camera.orthographicSize);

		Drag(Middle, Middle + new Vector2(600, 0));
		// While the finger is down the pan may pull past the limit.
		Assert.True(Main.transform.position.x > limit + 1);
		Lift();
		// After lifting, it springs back to the limit to one decimal.
		Assert.Equal(limit, Main.transform.position.x, 1);

		CameraZoomer.Instance.Reset(3f);
		Engine.Frame();
		// One frame into a 3-second Reset the camera is strictly between the origin and the limit,
		// so it eases back rather than jumps; three seconds later it is at the origin and
		// unzoomed.
		Assert.InRange(Main.transform.position.x, 1f, limit - 1);
		Engine.Run(3f);
		Near(Vector3.zero, Main.transform.position);
		Assert.Equal(384f, Main.orthographicSize);
	}

	[Theory]
	[InlineData(600f, 210f, 210f)]
	[InlineData(20f, 434f, 384f)]
	public void APinchStopsAtItsCapsAndAnOverZoomOutSpringsBack(float toGap, float pinched, float settled)
	{
		BootToMenu();
		GoTo(Scene.NY_port);

		Pinch(200, toGap);
		// To one decimal, a 600-pixel gap stops at the 210 cap and a 20-pixel gap at 434, beyond
		// 384. Only the zoomed-out case springs back to 384 after lifting.
		Assert.Equal(pinched, Main.orthographicSize, 1);
		Lift();

		Assert.Equal(settled, Main.orthographicSize, 1);
		Near(Vector3.zero, Main.transform.position);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ATouchOnTheHudOrInASceneWithoutZoomingDoesNotPan(bool onHud)
	{
		BootToMenu();
		Engine.RegisterScene("NY_port", () => Level(Scene.NY_port));
		// The scene is loaded through OnLoadScene so the last flag can be set to the opposite of
		// onHud. InstantReset then puts the camera at its start, so any movement would come from
		// the drag.
		SceneManager.Instance.OnLoadScene(Scene.NY_port, false, true, !onHud);
		Settle(Scene.NY_port);
		CameraZoomer.Instance.InstantReset();
		// In the HUD case the finger starts on btn_lookclose's screen point.
		Vector2 from = onHud ? ScreenPoint(GameObject.Find("btn_lookclose")) : Middle;

		Drag(from, from + new Vector2(100, -100));

		// The camera must not have moved even with the finger still down, and the size stays
		// unzoomed after lifting.
		Near(Vector3.zero, Main.transform.position);
		Lift();
		Assert.Equal(384f, Main.orthographicSize);
	}

	[Fact]
	public void HudPiecesKeepTheirScreenCornerAndFullScreenArtFillsTheScreen()
	{
		BootToMenu();
		GameObject backdrop = null;
		GoTo(Scene.NY_newspaper, () =>
		{
			// The art starts off-centre at (30, 20, 10) and scaled to 100 by 50, so only
			// MakeFullScreen can bring it to fill the screen.
			backdrop = Child(Level(Scene.NY_newspaper).gameObject, "article", new Vector3(30, 20, 10));
			backdrop.transform.localScale = new Vector3(100, 50, 1);
			backdrop.AddComponent<MeshRenderer>();
			backdrop.AddComponent<MakeFullScreen>();
		});

		Bounds bounds = backdrop.renderer.bounds;
		Vector3 onScreen = Main.WorldToScreenPoint(bounds.max) - Main.WorldToScreenPoint(bounds.min);
		// Through the main camera the renderer's bounds must span 1280 by 800 pixels, to two
		// decimals.
		Assert.Equal(1280f, onScreen.x, 2);
		Assert.Equal(800f, onScreen.y, 2);
		GameObject corner = GameObject.Find("corner");
		// Through the HUD camera, corner must sit at screen point (1230, 40) with depth 7, that is
		// 50 pixels in from the 1280-pixel right edge, and it must carry no KeepScreenPosition
		// component.
		Near(new Vector3(1230, 40, 7), HUD.Instance.HUDCamera.WorldToScreenPoint(corner.transform.position));
		Assert.Null(corner.GetComponent<KeepScreenPosition>());
	}
}
