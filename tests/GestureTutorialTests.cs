using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The gesture tutorials: a hand prefab per gesture (blank placeholders with a renderer to fade),
/// shown once over the level, faded in, faded out on a touch or by the next hand, and saved as
/// seen.
/// </summary>
public class GestureTutorialTests : LevelTest
{
	static void WithBackButton(GameObject level)
	{
		Child(level, "BACK_ENABLED").AddComponent<SceneSpecifier>().sceneToGoBackTo = Scene.NY_port;
	}

	static Transform Hand(SceneRoot level, GestureType gesture)
	{
		return level.transform.Find(gesture + "(Clone)");
	}

	static float Alpha(Transform hand)
	{
		return hand.GetComponentInChildren<Renderer>().material.color.a;
	}

	static string SavedFlags()
	{
		return Saved(GestureTutorialPlayer.GESTURE_TUTORIAL_SCENE).getValue("GESTURE_UNLOCK_KEYS");
	}

	[Fact]
	public void AHandShowsOnceFadesOutOnATouchAndIsSavedAsSeen()
	{
		StartGame();
		SceneRoot level = Level(Scene.sub_Lounge, WithBackButton);
		Transform hand = Hand(level, GestureType.Back_Phone);
		Assert.NotNull(hand);
		Assert.Equal(1f, Alpha(hand));
		Assert.Equal('f', SavedFlags()[(int)GestureType.Back_Phone]);

		// It stays until the player touches the screen.
		Engine.Run(3f);
		Assert.Equal(1f, Alpha(hand));
		Tap(new Vector2(640, 400));
		Assert.InRange(Alpha(hand), 0.1f, 0.9f);
		Engine.Run(1f);
		Assert.True(hand == null);
		Assert.Contains("OnGestureTutorialCompleted", MessagesAt(level));

		SceneRoot next = Level(Scene.sub_Locker, WithBackButton);
		Assert.Empty(next.GetComponentsInChildren<GestureTutorial>());
	}

	[Fact]
	public void ANewHandFadesOutTheOneShowingAndASeenOneIsNotShownAgain()
	{
		StartGame();
		SceneRoot level = Level(Scene.sub_Lounge);
		GestureStacker.Transition(GestureType.Zoom_In);
		Engine.Run(2f);
		Transform zoom = Hand(level, GestureType.Zoom_In);
		Assert.Equal(1f, Alpha(zoom));

		GestureStacker.Transition(GestureType.Pan);
		GestureStacker.Transition(GestureType.Zoom_In);
		Engine.Frame();
		Assert.InRange(Alpha(zoom), 0.5f, 0.99f);
		Engine.Run(1.5f);
		Assert.True(zoom == null);
		Assert.Equal(new[] { "Pan(Clone)" }, level.GetComponentsInChildren<GestureTutorial>().Select(g => g.name).ToArray());
		Assert.Equal("ff" + new string('t', 25), SavedFlags());
	}
}
