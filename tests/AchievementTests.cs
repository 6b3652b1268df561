/*
 * Drives the achievement singleton through unlocks and progress and checks three records against
 * each other: the Achievements string in PlayerPrefs read back as a SceneState, the
 * achievementGainedEvent calls that Device records, and the banner names caught while stepping
 * frames at 30 per simulated second. The book test builds its own LocalAchievements scene with
 * RegisterBook before LaunchDashboard travels to it. It then learns the shown page from which page
 * object is active. In the first test, Engine.Reset followed by a new StartGame checks what an
 * unlock leaves behind after a restart.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;
using Type = AchievementSystem.ACHIEVEMENT_TYPE;

/// <summary>
/// Achievements on the local service: unlocks and progress in the shared achievement state, the
/// report to the Java side, the drop-down banner per unlock and the local achievements book.
/// </summary>
public class AchievementTests : LevelTest
{
	/// <summary>
	/// Read anew on each use, so after Engine.Reset and StartGame the tests reach whatever instance
	/// the new game holds.
	/// </summary>
	static AchievementSystem Achievements
	{
		get { return AchievementSystem.Instance; }
	}

	/// <summary>The achievements' progress as the game reads it back from the saved file.</summary>
	static SceneState SavedAchievements()
	{
		// The saved values are strings keyed by the achievement's enum number as text, which is
		// why the tests compare "40" and "100" against getValue of that number.
		return JsonMapper.ToObject<SceneState>(PlayerPrefs.GetString("Achievements"));
	}

	static string[] Reported()
	{
		// The first argument of each recorded achievementGainedEvent call, in the order
		// Device.Calls lists them; a repeated unlock must add no entry.
		return Device.Calls.Where(c => c.Method == "achievementGainedEvent").Select(c => (string)c.Args[0]).ToArray();
	}

	/// <summary>The names on the banners that drop down over that many seconds, in order.</summary>
	static List<string> BannersOver(float seconds)
	{
		// Frames are stepped at 30 per simulated second, so 10 seconds gives 300 frames and 1
		// second gives 30.
		AchievementDropDown banner = Achievements.achievementDropDown;
		List<string> shown = new List<string>();
		bool wasShowing = false;
		for (int frame = 0; frame < seconds * 30; frame++)
		{
			Engine.Frame();
			bool showing = banner.animation.IsPlaying("achievement_show");
			// A banner counts only on the frame where achievement_show starts playing after a
			// frame where it was not, so one long showing is counted once. Its name is read from
			// the TextMesh at that first frame.
			if (showing && !wasShowing)
			{
				shown.Add(banner.achievementName.GetComponent<TextMesh>().text);
			}
			wasShowing = showing;
		}
		return shown;
	}

	static TextProcessor Text(GameObject parent, string name)
	{
		// The TextMesh goes on the same object as the TextProcessor; the book test reads every
		// shown title and description back from that TextMesh.
		GameObject go = Child(parent, name);
		go.AddComponent<TextMesh>();
		return go.AddComponent<TextProcessor>();
	}

	/// <summary>The local achievements scene: three pages of achievements, the page arrows and the quit button.</summary>
	static void RegisterBook()
	{
		// Four achievements on three pages: two on page0 and one each on page1 and page2, so
		// paging runs over indices 0 to 2.
		Type[][] onPages = { new[] { Type.PERFECT_PAIRER, Type.HINT_HOARDER }, new[] { Type.LONG_WINDED }, new[] { Type.STARS_ALIGNED } };
		// The book test expects LaunchDashboard to load a scene by this name, and this builder is
		// what makes it.
		Engine.RegisterScene("LocalAchievements", () =>
		{
			GameObject go = new GameObject("LocalAchievements");
			go.transform.position = new Vector3(0, 0, Z);
			LocalAchievements book = go.AddComponent<LocalAchievements>();
			book.OurSceneName = Scene.LocalAchievements;
			// The book test finds the quit button and the two arrows by these names, so renaming
			// one breaks its TapOn lookups.
			Button<GUIButton>(go, "Quit_button", 300, 250);
			Button<GUIButton>(go, "LeftPageButton", -300, -200);
			Button<GUIButton>(go, "RightPageButton", 300, -200);
			book.pages = onPages.Select((types, i) =>
			{
				GameObject page = Child(go, "page" + i);
				foreach (Type type in types)
				{
					// Each displayer's object is named after its type, which is how the book test
					// finds PERFECT_PAIRER and HINT_HOARDER on page 0.
					LocalAchievementDisplayer shown = Child(page, type.ToString()).AddComponent<LocalAchievementDisplayer>();
					shown.ourAchievement = type;
					shown.lockIcon = Child(shown.gameObject, "lock");
					shown.unlockedIcon = Child(shown.gameObject, "unlocked");
					shown.title = Text(shown.gameObject, "title");
					shown.description = Text(shown.gameObject, "description");
					// Fixed English texts let the asserts compare exact strings. The title is the
					// enum name, and the description is one of the two sentences, chosen by
					// whether the type is unlocked.
					shown.englishTitle = type.ToString();
					shown.englishLockedDescription = "Still to earn.";
					shown.englishUnlockedDescription = "Earned.";
				}
				return page;
			}).ToList();
		});
	}

	static LocalAchievements Book()
	{
		// The cast throws InvalidCastException if the current scene is not the book.
		return (LocalAchievements)Current();
	}

	static int PageShown()
	{
		// The index of the first active page, or -1 from List.FindIndex when none is active.
		return Book().pages.FindIndex(p => p.activeSelf);
	}

	[Fact]
	public void AnUnlockIsSavedReportedAndShownOnceEachAndLastsAfterARestart()
	{
		StartGame();
		// Two unlocks of one type and one of another must give exactly two reports and two
		// banners. The repeat must not report, save or show again.
		Achievements.UnlockAchievement(Type.PERFECT_PAIRER);
		Achievements.UnlockAchievement(Type.PERFECT_PAIRER);
		Achievements.UnlockAchievement(Type.STARS_ALIGNED);

		Assert.True(Achievements.IsAchievementUnlocked(Type.PERFECT_PAIRER));
		Assert.Equal(new[] { "PERFECT_PAIRER", "STARS_ALIGNED" }, Reported());
		// An unlock saves progress 100 under the type's number.
		Assert.Equal("100", SavedAchievements().getValue(((int)Type.PERFECT_PAIRER).ToString()));
		// Ten seconds leave room for both banners to show, one after the other, each counted when
		// it starts.
		Assert.Equal(new[] { "PERFECT_PAIRER", "STARS_ALIGNED" }, BannersOver(10f));

		// After the restart the unlock is read back from the saved state, a type never touched
		// stays locked, and no banner replays for the old unlock within 30 frames.
		Engine.Reset();
		StartGame();
		Assert.True(Achievements.IsAchievementUnlocked(Type.PERFECT_PAIRER));
		Assert.False(Achievements.IsAchievementUnlocked(Type.HINT_HOARDER));
		Assert.Empty(BannersOver(1f));
	}

	[Fact]
	public void ProgressIsSavedAndUnlocksAtAHundred()
	{
		StartGame();
		// Progress 40 is saved, but it stays short of an unlock, so nothing is reported or shown.
		Achievements.ProgressAchievement(Type.HINT_HOARDER, 40);
		Assert.Equal("40", SavedAchievements().getValue(((int)Type.HINT_HOARDER).ToString()));
		Assert.False(Achievements.IsAchievementUnlocked(Type.HINT_HOARDER));
		Assert.Empty(Reported());
		Assert.Empty(BannersOver(1f));

		// Reaching 100 unlocks the type, reports it once and shows its banner within one second.
		Achievements.ProgressAchievement(Type.HINT_HOARDER, 100);
		Assert.Equal("100", SavedAchievements().getValue(((int)Type.HINT_HOARDER).ToString()));
		Assert.True(Achievements.IsAchievementUnlocked(Type.HINT_HOARDER));
		Assert.Equal(new[] { "HINT_HOARDER" }, Reported());
		Assert.Equal(new[] { "HINT_HOARDER" }, BannersOver(1f));
	}

	[Fact]
	public void TheBookPagesRoundThroughTheAchievementsShowsWhichAreEarnedAndQuitsToTheLevel()
	{
		StartGame();
		// The lounge level is loaded first so that Quit has a level to return to. The unlock comes
		// before the book opens, so page 0 must show PERFECT_PAIRER as earned.
		Level(Scene.sub_Lounge);
		Achievements.UnlockAchievement(Type.PERFECT_PAIRER);
		RegisterBook();
		Travel(() => Achievements.LaunchDashboard());

		Assert.Equal(0, PageShown());
		LocalAchievementDisplayer earned = Book().pages[0].transform.Find("PERFECT_PAIRER").GetComponent<LocalAchievementDisplayer>();
		LocalAchievementDisplayer toEarn = Book().pages[0].transform.Find("HINT_HOARDER").GetComponent<LocalAchievementDisplayer>();
		Assert.Equal("Earned.", earned.description.GetComponent<TextMesh>().text);
		Assert.True(earned.unlockedIcon.activeSelf);
		Assert.False(earned.lockIcon.activeSelf);
		Assert.Equal("Still to earn.", toEarn.description.GetComponent<TextMesh>().text);
		Assert.True(toEarn.lockIcon.activeSelf);
		Assert.Equal("HINT_HOARDER", toEarn.title.GetComponent<TextMesh>().text);

		List<int> pages = new List<int>();
		// The book opens on page 0, so Left wraps to the last page (2), and two taps on Right wrap
		// to 0 and then go on to 1.
		foreach (string arrow in new[] { "LeftPageButton", "RightPageButton", "RightPageButton" })
		{
			TapOn(Book().transform.Find(arrow).gameObject);
			pages.Add(PageShown());
		}
		Assert.Equal(new[] { 2, 0, 1 }, pages);
		// Exactly one page may be active after paging.
		Assert.Single(Book().pages, p => p.activeSelf);

		// Quit must travel back to sub_Lounge, the level that was open before LaunchDashboard.
		Assert.Equal(Scene.sub_Lounge, Travel(() => TapOn(Book().transform.Find("Quit_button").gameObject)).OurSceneName);
	}
}
