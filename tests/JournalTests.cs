using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game as it stands in a level: the boot scene's objects (with the journal) once the
/// achievements are set up, the phone HUD scene and a level root, loaded through SceneManager.
/// Scenes sit in front of the main camera, one world unit to a pixel, their buttons between the
/// HUD's top row and its bars. Shared with ConversationTests, AchievementTests and GestureTutorialTests.
/// </summary>
public abstract class LevelTest : HudTest
{
	/// <summary>Records the messages that reach a level's root.</summary>
	public class Heard : MonoBehaviour
	{
		public List<string> Messages = new List<string>();
		public Vector3 FlyEnd;

		void OnConversationClosed() { Messages.Add("OnConversationClosed"); }

		void OnChatMessageDisplayed(string step) { Messages.Add("shown " + step); }

		void OnGestureTutorialCompleted(GestureType type) { Messages.Add("OnGestureTutorialCompleted"); }

		void OnFlyFinished(GameObject flown)
		{
			Messages.Add("OnFlyFinished " + flown.name);
			FlyEnd = flown.transform.position;
		}
	}

	protected static T Button<T>(GameObject parent, string name, float x, float y) where T : Component
	{
		return Touchable(parent, name, x, y, 40).AddComponent<T>();
	}

	/// <summary>An Animation with clips of five seconds (long enough to watch); the first is its default clip.</summary>
	protected static Animation Anim(GameObject go, params string[] clips)
	{
		Animation anim = go.AddComponent<Animation>();
		foreach (string clip in clips)
		{
			anim.AddClip(new AnimationClip { name = clip, length = 5f }, clip);
		}
		anim.clip = anim.GetClip(clips[0]);
		return anim;
	}

	protected static GameObject Template(string path)
	{
		return (GameObject)Resources.Load(path);
	}

	/// <summary>Boot, stopped once the achievements are set up.</summary>
	protected new static void StartGame(bool premium = false)
	{
		Engine.Echo = Environment.GetEnvironmentVariable("ECHO") != null;
		HudTest.StartGame(premium);
	}

	/// <summary>Registers a level (a plain root that hears its messages) and travels there with the HUD.</summary>
	protected static SceneRoot Level(Scene scene, Action<GameObject> fill = null)
	{
		Engine.RegisterScene(scene.ToString(), () =>
		{
			GameObject go = new GameObject(scene.ToString());
			go.transform.position = new Vector3(0, 0, Z);
			go.AddComponent<SceneRoot>().OurSceneName = scene;
			go.AddComponent<Heard>();
			if (fill != null)
			{
				fill(go);
			}
		});
		return Travel(() => SceneManager.Instance.OnLoadScene(scene, false, true));
	}

	/// <summary>Runs a scene change until the controls are back, and a second more.</summary>
	protected static SceneRoot Travel(Action start)
	{
		start();
		Assert.True(Engine.RunUntil(() => GUIController.Instance.IsActive, 15f));
		Engine.Run(1f);
		return Current();
	}

	protected static SceneRoot Current()
	{
		return (SceneRoot)UnityEngine.Object.FindObjectOfType(typeof(SceneRoot));
	}

	protected static List<string> MessagesAt(SceneRoot root)
	{
		return root.GetComponent<Heard>().Messages;
	}
}

/// <summary>
/// The journal: unlocks saved and flagged new, the HUD's indicator, the journal scene's tabs and
/// two-page spreads of unlocked articles (test articles under tests/Data/LogBook), the fly-in of
/// the book and the collectibles that fly to the journal button.
/// </summary>
public class JournalTests : LevelTest
{
	static PersistentLogBook Book
	{
		get { return PersistentLogBook.Instance; }
	}

	static LogBookScene Journal()
	{
		return (LogBookScene)Current();
	}

	static string[] Articles()
	{
		return Journal().GetComponentsInChildren<Transform>().Select(t => t.name).Where(n => n.EndsWith("(Clone)") && n != "Frame(Clone)").ToArray();
	}

	/// <summary>The journal scene: a frame for every chapter, the tabs, the page arrows and the tab alerts.</summary>
	static void RegisterJournal()
	{
		Engine.RegisterScene("LogBook", () =>
		{
			GameObject go = new GameObject("LogBook");
			go.transform.position = new Vector3(0, 0, Z);
			LogBookScene book = go.AddComponent<LogBookScene>();
			book.OurSceneName = Scene.LogBook;
			book.borderPaths = book.backgroundPaths = book.overlayPaths = Enumerable.Repeat("LogBook/Frame", 6).ToArray();
			book.entryTabButton = Button<GUIToggleButton>(go, "entries_tab", -300, 250);
			book.objectiveTabButton = Button<GUIToggleButton>(go, "objectives_tab", -200, 250);
			book.characterTabButton = Button<GUIToggleButton>(go, "character_tab", -100, 250);
			Button<GUIButton>(go, "newspaper", 0, 250);
			Button<GUIButton>(go, "exit_tab", 300, 250);
			book.leftPageTurn = Button<GUIButton>(go, "left", -300, -200);
			book.rightPageTurn = Button<GUIButton>(go, "right", 300, -200);
			book.pageTurnSlider = Child(go, "slider").AddComponent<GUITumbler>();
			book.entryTabAlertAnimation = Anim(Child(go, "entryAlert"), "alert");
			book.objectiveTabAlertAnimation = Anim(Child(go, "objectiveAlert"), "alert");
			book.characterTabAlertAnimation = Anim(Child(go, "characterAlert"), "alert");
			book.newspaperTabAlertAnimation = Anim(Child(go, "newspaperAlert"), "alert");
		});
	}

	[Fact]
	public void AnUnlockIsSavedAsNewTheIndicatorPlaysAndTheJournalShowsItsSpreadAndMarksItRead()
	{
		StartGame();
		Level(Scene.sub_Lounge);
		LogIndicator indicator = LogIndicator.Instance;
		Assert.False(indicator.gameObject.activeSelf);

		Book.Unlock(PersistentLogBook.Tab.Entry, 1);
		Book.Unlock(PersistentLogBook.Tab.Entry, 5);
		Book.Unlock(PersistentLogBook.Tab.Objectives, 1);
		Assert.True(indicator.gameObject.activeSelf);
		Assert.True(indicator.entryAnimator.isPlaying);
		Assert.False(indicator.endState.activeSelf);
		Engine.Run(1.5f);
		Assert.True(indicator.bookmarkAnimation.isPlaying);
		Assert.True(indicator.endState.activeSelf);
		SceneState saved = Saved(PersistentLogBook.LOG_BOOK_KEY);
		Assert.Equal("t", saved.getValue("logBookUnlocked"));
		Assert.Equal("f", saved.getValue("wasRead"));
		Assert.Equal("ftffft", saved.getValue("entries"));
		Assert.Equal("ft", saved.getValue("objectives"));
		Assert.Equal("ff", saved.getValue(PersistentLogBook.TAB_FLAGS));

		// The journal opens on the entries' newest spread, pages 3 and 4: entry 4 is still locked.
		RegisterJournal();
		Travel(() => TapOn(HUD.Instance.logBookButton));
		Assert.Contains("LogBook", Engine.LoadedScenes);
		Assert.Equal(new[] { "Entry_5(Clone)" }, Articles());
		saved = Saved(PersistentLogBook.LOG_BOOK_KEY);
		Assert.Equal("t", saved.getValue("wasRead"));
		Assert.Equal("tf", saved.getValue(PersistentLogBook.TAB_FLAGS));
		Assert.False(Journal().entryTabAlertAnimation.isPlaying);
		Assert.True(Journal().objectiveTabAlertAnimation.isPlaying);

		// The spread before, pages 1 and 2: entry 2 is still locked.
		TapOn(Journal().leftPageTurn.gameObject);
		Assert.Equal(new[] { "Entry_1(Clone)" }, Articles());

		TapOn(Journal().objectiveTabButton.gameObject);
		Assert.Equal(new[] { "Objective_1(Clone)" }, Articles());
		Assert.Equal("tt", Saved(PersistentLogBook.LOG_BOOK_KEY).getValue(PersistentLogBook.TAB_FLAGS));
		Assert.False(Journal().objectiveTabAlertAnimation.isPlaying);
	}

	[Fact]
	public void PagingStopsAtBothEndsAndBackInTheLevelOnlyANewUnlockRaisesTheIndicator()
	{
		StartGame();
		Level(Scene.sub_Lounge);
		Book.Unlock(PersistentLogBook.Tab.Entry, 1);
		Book.Unlock(PersistentLogBook.Tab.Entry, 5);
		RegisterJournal();
		Travel(() => TapOn(HUD.Instance.logBookButton));

		TapOn(Journal().rightPageTurn.gameObject);
		Assert.Equal(new[] { "Entry_5(Clone)" }, Articles());
		TapOn(Journal().leftPageTurn.gameObject);
		TapOn(Journal().leftPageTurn.gameObject);
		Assert.Equal(new[] { "Entry_1(Clone)" }, Articles());
		TapOn(Journal().rightPageTurn.gameObject);
		Assert.Equal(new[] { "Entry_5(Clone)" }, Articles());

		// The exit goes back to the level; the journal was read, so the indicator rests.
		Assert.Equal(Scene.sub_Lounge, Travel(() => TapOn(GameObject.Find("LogBook/exit_tab"))).OurSceneName);
		LogIndicator indicator = LogIndicator.Instance;
		Assert.True(indicator.gameObject.activeSelf);
		Assert.False(indicator.bookmarkAnimation.isPlaying);

		Book.Unlock(PersistentLogBook.Tab.Entry, 1);
		Assert.False(indicator.entryAnimator.isPlaying);
		Assert.True(Book.WasOpenSinceLastAddition());
		Book.Unlock(PersistentLogBook.Tab.Entry, 2);
		Assert.True(indicator.entryAnimator.isPlaying);
		Assert.False(Book.WasOpenSinceLastAddition());
	}

	[Fact]
	public void TheBookFliesInFromTheMiddleOfTheScreenToTheJournalButtonAndGoes()
	{
		StartGame();
		Level(Scene.sub_Lounge);
		Vector3 button = HUD.Instance.logBookButton.transform.position;
		Vector3 middle = HUD.Instance.HUDCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));

		LogIndicator.Instance.PlayLogBookFlyInAnimation();
		Engine.Frame();
		Transform book = GameObject.Find("bigLogbook(Clone)").transform;
		Engine.Run(0.2f);
		Assert.Equal(Vector3.one, book.localScale);
		Engine.Run(0.55f);
		Assert.InRange(book.position.x, middle.x + 1, button.x - 1);
		Assert.InRange(book.localScale.x, 0.2f, 0.8f);
		Engine.Run(0.6f);
		Assert.Null(GameObject.Find("bigLogbook(Clone)"));
	}

	[Fact]
	public void ABadgeOnlyFliesOnceEnabledAndEndsOnTheJournalButton()
	{
		StartGame();
		HiddenExpiditionBadge badge = null;
		SceneRoot level = Level(Scene.sub_Lounge, go =>
		{
			badge = Button<HiddenExpiditionBadge>(go, "badge", -200, 0);
			badge.SittingOnGroundIcon = Child(badge.gameObject, "ground");
			badge.SparkleEffect = Child(badge.gameObject, "sparkle");
			badge.FlyingIcon = Child(badge.gameObject, "flying");
			Anim(badge.FlyingIcon, "spin");
			badge.disabled = true;
		});
		Assert.False(badge.FlyingIcon.activeSelf);

		TapOn(badge.gameObject);
		Assert.False(badge.IsFlying());
		badge.MatchPairFinished();
		TapOn(badge.gameObject);
		Assert.True(badge.IsFlying());
		Assert.True(SceneObject.AreThereFlyingObjects());
		Assert.True(badge.SittingOnGroundIcon == null);
		Assert.True(badge.SparkleEffect == null);
		Assert.True(badge.FlyingIcon.activeSelf);
		Assert.True(badge.FlyingIcon.animation.isPlaying);

		Engine.Run(5f);
		Assert.Null(GameObject.Find("badge"));
		Assert.Contains("OnFlyFinished badge", MessagesAt(level));
		Assert.False(SceneObject.AreThereFlyingObjects());
		Vector3 end = Camera.main.WorldToScreenPoint(level.GetComponent<Heard>().FlyEnd);
		Vector3 buttonOnScreen = HUD.Instance.GetLogBookCoordinates();
		Assert.Equal(buttonOnScreen.x, end.x, 1);
		Assert.Equal(buttonOnScreen.y, end.y, 1);
	}
}
