/*
 * Every test builds a fresh port close-up whose root carries a Probe that records the messages the
 * controls send to their parents. A simulated finger is then driven through the harness: Press,
 * MoveTo and Lift each take effect over engine frames, and Engine.Run adds hold time. Buttons get
 * "on", "off" and "grey" children whose active state is read as the look. Knobs are driven by
 * points on a circle round their centre, sliders along their axis, and tumblers by vertical drags.
 * The events a control sends are cast back to their event types to read divisions and values.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static InventoryTests;

/// <summary>
/// Touch controls: GUIController turns one finger into press, hold, click and release messages for
/// the control under it; buttons and toggles show their looks; knobs, sliders and tumblers turn a
/// drag into values that they report to their parents.
/// </summary>
public class TouchControlTests : GameTest
{
	/// <summary>A close-up of the port (no pan or zoom) that build fills; its root holds a probe.</summary>
	static SceneRoot Puzzle(System.Action<GameObject> build)
	{
		return StartScene<SceneRoot>(Scene.NY_port, root => build(root.gameObject), false);
	}

	static GUIButton PlainButton(GameObject root, string name, float x)
	{
		// Placed at depth 10 with size 100, the same depth the At helper maps to. Looks adds the
		// three look children.
		GUIButton button = Button<GUIButton>(root, name, new Vector3(x, 0, 10), 100);
		Looks(button.gameObject);
		return button;
	}

	static string Look(Component control)
	{
		// Joins the names of the active look children in the order on, off, grey. A pressed button
		// gives "on", and a child left active by mistake would show as e.g. "on,off".
		return string.Join(",", new[] { "on", "off", "grey" }.Where(look => control.transform.Find(look).gameObject.activeSelf));
	}

	static Vector2 Offset(Vector2 point, float dx, float dy)
	{
		return new Vector2(point.x + dx, point.y + dy);
	}

	/// <summary>The screen point of a spot in the scene.</summary>
	static Vector2 At(float x, float y)
	{
		// Depth 10 matches the plane the controls are built on, so a spot given in scene units
		// lands on them.
		return Camera.main.WorldToScreenPoint(new Vector3(x, y, 10));
	}

	[Fact]
	public void ATappedButtonLooksPressedThenSendsItsClickToItsParents()
	{
		SceneRoot puzzle = Puzzle(root => PlainButton(root, "btn_go", 0));
		GUIButton button = GameObject.Find("btn_go").GetComponent<GUIButton>();
		Probe probe = puzzle.GetComponent<Probe>();
		Assert.Equal("off", Look(button));

		Press(ScreenPoint(button.gameObject));
		Assert.Equal("on", Look(button));
		Assert.Equal(new object[] { button }, probe.All("OnGUIButtonPressed"));
		Assert.Empty(probe.All("OnGUIButtonClicked"));

		Lift();
		Assert.Equal("off", Look(button));
		Assert.Equal(new object[] { button }, probe.All("OnGUIButtonClicked"));
	}

	public enum Release { SlidOff, Drifted, HeldTooLong }

	[Theory]
	[InlineData(Release.SlidOff)]
	[InlineData(Release.Drifted)]
	[InlineData(Release.HeldTooLong)]
	public void AButtonThatCannotBeHeldIsReleasedWithoutAClick(Release how)
	{
		SceneRoot puzzle = Puzzle(root => PlainButton(root, "btn_go", 0));
		GUIButton button = GameObject.Find("btn_go").GetComponent<GUIButton>();
		Vector2 point = ScreenPoint(button.gameObject);

		Press(point);
		switch (how)
		{
			case Release.SlidOff:
				// 200 pixels takes the finger well off the 100-wide button, and 30 pixels is a
				// small drift. A second of holding counts as too long. Each of the three must drop
				// the press before the lift.
				MoveTo(Offset(point, 200, 0));
				break;
			case Release.Drifted:
				MoveTo(Offset(point, 30, 0));
				break;
			case Release.HeldTooLong:
				Engine.Run(1f);
				break;
		}
		Assert.Equal("off", Look(button));
		Lift();

		// The press was reported once, but no click follows any of the three releases.
		Assert.Single(puzzle.GetComponent<Probe>().All("OnGUIButtonPressed"));
		Assert.Empty(puzzle.GetComponent<Probe>().All("OnGUIButtonClicked"));
	}

	[Fact]
	public void AButtonThatAllowsHoldStaysPressedThroughDriftAndTimeAndClicksOnRelease()
	{
		SceneRoot puzzle = Puzzle(root => PlainButton(root, "btn_go", 0).allowHold = true);
		GUIButton button = GameObject.Find("btn_go").GetComponent<GUIButton>();
		Vector2 point = ScreenPoint(button.gameObject);

		Press(point);
		MoveTo(Offset(point, 30, 0));
		Engine.Run(1f);
		Assert.Equal("on", Look(button));
		Lift();

		Assert.Equal("off", Look(button));
		Assert.Equal(new object[] { button }, puzzle.GetComponent<Probe>().All("OnGUIButtonClicked"));
	}

	[Fact]
	public void ReleasingOverAnotherButtonClicksNeither()
	{
		SceneRoot puzzle = Puzzle(root =>
		{
			PlainButton(root, "btn_a", -150);
			PlainButton(root, "btn_b", 150);
		});

		Press(ScreenPoint(GameObject.Find("btn_a")));
		// Lifted over btn_b after pressing btn_a: btn_a goes back to "off", and neither button
		// reports a click.
		LiftAt(ScreenPoint(GameObject.Find("btn_b")));

		Assert.Equal("off", Look(GameObject.Find("btn_a").transform));
		Assert.Single(puzzle.GetComponent<Probe>().All("OnGUIButtonPressed"));
		Assert.Empty(puzzle.GetComponent<Probe>().All("OnGUIButtonClicked"));
	}

	[Theory]
	[InlineData(true, "grey")]
	[InlineData(false, "off")]
	public void ADisabledButtonIsGreyAndAnInactiveOneKeepsItsLookAndNeitherAnswers(bool disabled, string look)
	{
		SceneRoot puzzle = Puzzle(root => PlainButton(root, "btn_go", 0));
		GUIButton button = GameObject.Find("btn_go").GetComponent<GUIButton>();
		if (disabled)
		{
			button.disable();
		}
		else
		{
			button.inactive = true;
		}

		Press(ScreenPoint(button.gameObject));
		Assert.Equal(look, Look(button));
		Lift();

		Assert.Equal(look, Look(button));
		// Neither a disabled nor an inactive button may send any message at all, not even a press.
		Assert.Empty(puzzle.GetComponent<Probe>().Heard);
	}

	[Fact]
	public void ATouchOnNothingIsCountedAsAnErrantTouch()
	{
		Puzzle(root => PlainButton(root, "btn_go", 0));
		// Only a touch that hits no control adds to the stats' touch count. The tap on the button
		// leaves it unchanged.
		int before = SceneManager.CumulativeStats.numberOfTouches;

		TapOn(GameObject.Find("btn_go"));
		Assert.Equal(before, SceneManager.CumulativeStats.numberOfTouches);
		Tap(At(300, 200));
		Assert.Equal(before + 1, SceneManager.CumulativeStats.numberOfTouches);
	}

	[Fact]
	public void ATappedToggleFlipsAndTellsItsParentsWhileADisabledOneShowsOnlyGrey()
	{
		SceneRoot puzzle = Puzzle(root => Looks(Button<GUIToggleButton>(root, "btn_lamp", new Vector3(0, 0, 10), 100).gameObject));
		GUIToggleButton toggle = GameObject.Find("btn_lamp").GetComponent<GUIToggleButton>();
		Probe probe = puzzle.GetComponent<Probe>();
		Assert.Equal("off", Look(toggle));

		TapOn(toggle.gameObject);
		Assert.True(toggle.IsOn);
		Assert.Equal("on", Look(toggle));
		Assert.Equal(new object[] { toggle }, probe.All("OnGUIButtonToggle"));

		// Disabled, it shows grey and ignores taps; enabled again, it shows the state it had.
		toggle.disable();
		Assert.Equal("grey", Look(toggle));
		// This tap on the disabled toggle must neither flip it nor be reported.
		TapOn(toggle.gameObject);
		toggle.enable();
		Assert.Equal("on", Look(toggle));

		// Not active, it ignores taps without greying.
		toggle.IsActive = false;
		TapOn(toggle.gameObject);
		Assert.Equal("on", Look(toggle));
		// Of all the taps, only the first one reached the parents.
		Assert.Single(probe.All("OnGUIButtonToggle"));
	}

	static GUIKnobControl Knob(GameObject root, GUIKnobControl.ResetType reset)
	{
		// Size 300 makes the collider span the circle of radius 100 that AtAngle uses.
		// DIVISION_CHANGE_ONLY sends a change event only when the division changes.
		GUIKnobControl knob = Button<GUIKnobControl>(root, "knob", new Vector3(0, 0, 10), 300);
		knob.knob = Child(knob.gameObject, "dial");
		knob.dataType = GUIKnobControl.SendDataFilter.DIVISION_CHANGE_ONLY;
		knob.resetType = reset;
		return knob;
	}

	/// <summary>A point on the circle of radius 100 round the knob, at that angle.</summary>
	static Vector2 AtAngle(float degrees)
	{
		// Converts degrees to radians and takes a point at radius 100 round the knob's centre. For
		// example, 90 degrees gives (0, 100).
		double radians = degrees * System.Math.PI / 180;
		return At((float)(100 * System.Math.Cos(radians)), (float)(100 * System.Math.Sin(radians)));
	}

	/// <summary>The finger moves there for a single frame and is lifted there.</summary>
	static void FlickAndLift(Vector2 point)
	{
		// The last move lasts a single frame before the lift, so the control must still take it
		// into account.
		Input.SetTouches(new Touch(0, point, TouchPhase.Moved));
		Engine.Frame();
		LiftAt(point);
	}

	static int[] Divisions(Probe probe, string message)
	{
		// Each recorded event must be a GUIKnobEvent, otherwise the cast throws.
		return probe.All(message).Select(e => ((GUIKnobControl.GUIKnobEvent)e).newDivision).ToArray();
	}

	[Fact]
	public void AKnobReportsEachNewDivisionItIsTurnedToAndTheOneItIsLeftAt()
	{
		SceneRoot puzzle = Puzzle(root => Knob(root, GUIKnobControl.ResetType.NO_RESET));
		Probe probe = puzzle.GetComponent<Probe>();

		Press(AtAngle(0));
		MoveTo(AtAngle(100));
		FlickAndLift(AtAngle(200));

		// With ten divisions of 36 degrees numbered from 1, 100 degrees falls in division 3 (72 to
		// 108) and 200 in division 6 (180 to 216). With NO_RESET the dial stays at 200.
		Assert.Equal(new[] { 3, 6 }, Divisions(probe, "GUIKnobControlChanged"));
		Assert.Equal(new[] { 6 }, Divisions(probe, "GUIKnobControlSet"));
		Assert.Equal(200f, GameObject.Find("dial").transform.localEulerAngles.z, 1);
		Assert.True(HUD.Instance.canScrollCamera);
	}

	[Theory]
	[InlineData(GUIKnobControl.TurnDirection.CLOCKWISE_POSITIVE, GUIKnobControl.BoundingType.BOUND_TO_ARC, 180, 170, 200, 180)]
	[InlineData(GUIKnobControl.TurnDirection.COUNTER_CLOCKWISE_POSITIVE, GUIKnobControl.BoundingType.WRAPPING_BOUND_TO_ARC, 90, -45, -110, 270)]
	public void AKnobTurnedPastTheEndOfItsArcStopsAtThatEndOnItsLastDivision(GUIKnobControl.TurnDirection direction, GUIKnobControl.BoundingType bounding, float arc, float near, float past, float end)
	{
		SceneRoot puzzle = Puzzle(root =>
		{
			GUIKnobControl knob = Knob(root, GUIKnobControl.ResetType.NO_RESET);
			knob.turnDireciton = direction;
			knob.boundingType = bounding;
			knob.arcSize = arc;
		});

		Press(AtAngle(0));
		MoveTo(AtAngle(near));
		MoveTo(AtAngle(past));
		Lift();

		// Clockwise with a 180-degree arc, 200 is past the end, so the dial holds at 180.
		// Counter-clockwise with a 90-degree arc, -110 stops at -90, which reads as 270 in
		// localEulerAngles. Either way the knob ends on its last division, 10.
		Assert.Equal(new[] { 10 }, Divisions(puzzle.GetComponent<Probe>(), "GUIKnobControlSet"));
		Assert.Equal(end, GameObject.Find("dial").transform.localEulerAngles.z, 1);
	}

	[Fact]
	public void AnAnimatedKnobTurnsOnToTheMiddleOfItsDivisionAndThenReportsIt()
	{
		SceneRoot puzzle = Puzzle(root => Knob(root, GUIKnobControl.ResetType.ANIMATE_TO_DIVISION_POSITION));
		Probe probe = puzzle.GetComponent<Probe>();

		Press(AtAngle(0));
		MoveTo(AtAngle(100));
		Lift();
		Engine.Run(2f);

		// Division 3 of 10 spans 72 to 108 degrees; the knob stops within a degree of its middle.
		GUIKnobControl.GUIKnobEvent set = (GUIKnobControl.GUIKnobEvent)probe.All("GUIKnobControlSet").Single();
		Assert.Equal(3, set.newDivision);
		// The middle of division 3 is 90 degrees.
		Assert.InRange(set.newDegrees, 89f, 91f);
		Assert.Equal(set.newDegrees, GameObject.Find("dial").transform.localEulerAngles.z, 3);
	}

	[Theory]
	[InlineData(GUISliderControl.SlideDirection.UP_POSITIVE, 0, 1)]
	[InlineData(GUISliderControl.SlideDirection.RIGHT_POSITIVE, 1, 0)]
	[InlineData(GUISliderControl.SlideDirection.LEFT_POSITIVE, -1, 0)]
	public void ASliderReportsTheDivisionsItIsDraggedToAndSnapsToTheMiddleOfTheLast(GUISliderControl.SlideDirection direction, float x, float y)
	{
		SceneRoot puzzle = Puzzle(root =>
		{
			GUISliderControl slider = Button<GUISliderControl>(root, "slider", new Vector3(0, 0, 10));
			// The collider is 400 along the slide direction and 100 across it.
			slider.GetComponent<BoxCollider>().size = new Vector3(x != 0 ? 400 : 100, y != 0 ? 400 : 100, 1);
			slider.sliderObject = Child(slider.gameObject, "thumb");
			slider.slideDirection = direction;
			slider.minDivisionValue = 0;
			slider.maxDivisionValue = 9;
			slider.slideDataType = GUISliderControl.SlideDataType.INTEGER;
			slider.resetType = GUISliderControl.ResetType.INSTANT_RESET_TO_DIVISION_POSITION;
		});
		Probe probe = puzzle.GetComponent<Probe>();
		Transform thumb = GameObject.Find("thumb").transform;
		// Ten divisions of 40 along the slide, -200 to 200: the thumb starts in the middle of
		// division 5, and the last move lasts a single frame before the lift.
		Assert.Equal(new Vector3(20 * x, 20 * y, 0), thumb.localPosition);

		Press(At(20 * x, 20 * y));
		MoveTo(At(-130 * x, -130 * y));
		FlickAndLift(At(130 * x, 130 * y));

		// -130 lies in division 1 (-160 to -120) and 130 lies in division 8 (120 to 160). Each
		// division change is reported, and the lift sets 8.
		Assert.Equal(new[] { 1, 8 }, probe.All("SliderValueChanged").Select(e => ((GUISliderControl.GUISliderEvent<int>)e).newValue));
		Assert.Equal(new[] { 8 }, probe.All("SliderValueSet").Select(e => ((GUISliderControl.GUISliderEvent<int>)e).newValue));
		// INSTANT_RESET_TO_DIVISION_POSITION snaps the thumb to the middle of division 8, which is
		// 140.
		Assert.Equal(new Vector3(140 * x, 140 * y, 0), thumb.localPosition);
	}

	[Theory]
	[InlineData(GUITumbler.TumblerRollTypes.BOUND_BOTH_WRAP, 100, 4)]
	[InlineData(GUITumbler.TumblerRollTypes.BOUND_BOTH_WRAP, -70, 9)]
	[InlineData(GUITumbler.TumblerRollTypes.BOUND_BOTH_NO_WRAP, -70, 1)]
	public void ATumblerStepsOncePerFlickDistanceWithinItsBounds(GUITumbler.TumblerRollTypes roll, float pixelsUp, int value)
	{
		SceneRoot puzzle = Puzzle(root =>
		{
			GUITumbler tumbler = Button<GUITumbler>(root, "tumbler", new Vector3(0, 0, 10), 100);
			tumbler.rollType = roll;
		});
		GUITumbler dial = GameObject.Find("tumbler").GetComponent<GUITumbler>();
		Vector2 point = ScreenPoint(dial.gameObject);

		Press(point);
		MoveTo(Offset(point, 0, pixelsUp));
		Lift();

		// The tumbler starts at 1. A 100-pixel drag up gives 4. A 70-pixel drag down wraps to 9
		// with BOUND_BOTH_WRAP and stays at 1 with BOUND_BOTH_NO_WRAP.
		Assert.Equal(value, dial.currentNumber);
		// A value that did not change is not reported.
		int[] reported = value == 1 ? new int[0] : new[] { value };
		Probe probe = puzzle.GetComponent<Probe>();
		Assert.Equal(reported, probe.All("TumblerValueChanged").Select(e => ((GUITumbler.GUITumblerEvent)e).newValue));
		Assert.Equal(reported, probe.All("TumblerValueSet").Select(e => ((GUITumbler.GUITumblerEvent)e).newValue));
	}
}
