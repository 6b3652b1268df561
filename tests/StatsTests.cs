/*
 * Checks that the player's running stats and the mini-game events are reported to the device and
 * persisted. Each test boots to the menu, drives levels with the play-test helpers, then reads
 * Device.Calls, the record of what the game asked the device for, with its arguments. Reported
 * pulls one method's argument lists out of that record. Id builds the scene identifier the reports
 * carry. SavedAfterRelaunch resets the engine and boots again, so a value counts as saved only if
 * a fresh StateManager can read it back.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The player's running stats (CumulativeStats, kept by SceneManager) and the mini-game events.</summary>
public class StatsTests : PlayTest
{
	/// <summary>
	/// Gives the argument array of every recorded call to that method, in call order, so a test can
	/// compare the whole list or take the last one; a method never called gives an empty array.
	/// </summary>
	static object[][] Reported(string method)
	{
		return Device.Calls.Where(call => call.Method == method).Select(call => call.Args).ToArray();
	}

	static string Id(Scene scene)
	{
		// A scene id is the enum's integer value and its name joined by a hyphen, so a member X
		// with value n reads "n-X".
		return (int)scene + "-" + scene;
	}

	static SceneState SavedAfterRelaunch(string state)
	{
		// Resetting and booting again means the state read back comes from what the game stored,
		// not from the running session's objects.
		Engine.Reset();
		Boot();
		return StateManager.Instance.GetScene(state);
	}

	[Fact]
	public void ALevelsVisitsErrantTouchesAndHintsAreReportedAndSavedWhenThePlayerMovesOn()
	{
		BootToMenu();
		// NY_port is built with a rope collectible in it; entering it is expected to report
		// exactly one scene start, carrying the scene's id.
		GoTo(Scene.NY_port, () => Button<CollectibleInventoryItem>(Level(Scene.NY_port).gameObject, "rope", new Vector3(200, 0, 10)));
		Assert.Equal(new[] { new object[] { Id(Scene.NY_port) } }, Reported("sceneStartEvent"));

		// Two taps on empty points and one hint; the checks below expect these as 2 errant touches
		// and 1 hint.
		Tap(new Vector2(300, 500));
		Tap(new Vector2(900, 300));
		TapOn("btn_hint");
		// Leaving the level is what raises the end, errant-touch and next-start reports and the
		// save that is checked afterwards.
		GoTo(Scene.sub_Lounge);

		// Counted per player since the launch, and reported with the scene they were made in.
		Assert.Equal(new object[] { 2, Id(Scene.NY_port) }, Reported("errantTouchesEvent").Last());
		Assert.Equal(new[] { new object[] { Id(Scene.NY_port) } }, Reported("sceneEndEvent"));
		Assert.Equal(new object[] { Id(Scene.sub_Lounge) }, Reported("sceneStartEvent").Last());
		// Saved stat keys are the scene name followed by the stat name, and their values are
		// stored as strings.
		SceneState saved = SavedAfterRelaunch("CUMULATIVE_STATS");
		Assert.Equal("2", saved.getValue("NY_portERRANT_TOUCHES"));
		Assert.Equal("1", saved.getValue("NY_portHINTS_USED_IN_SCENE"));
		Assert.True(saved.hasKey("NY_portNUMBER_OF_TIMES_SCENE_VISITED"));
	}

	[Fact]
	public void EachLevelCountsItsOwnHints()
	{
		BootToMenu();
		GoTo(Scene.NY_port, () => Button<CollectibleInventoryItem>(Level(Scene.NY_port).gameObject, "rope", new Vector3(200, 0, 10)));
		TapOn("btn_hint");

		GoTo(Scene.sub_Lounge);
		// Hints are counted per scene: the lounge reads 0, and back in NY_port the earlier 1 is
		// there again.
		Assert.Equal(0, SceneManager.CumulativeStats.numberOfHintsUsedInScene);
		GoTo(Scene.NY_port);
		Assert.Equal(1, SceneManager.CumulativeStats.numberOfHintsUsedInScene);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void WanderingThroughTooManyScenesWithoutProgressEarnsTheLostAchievement(bool progressOnTheWay)
	{
		BootToMenu();
		// A threshold of 3 makes the four trips below enough to earn the achievement when nothing
		// is completed; with a scene completed midway, the test expects no unlock and no report.
		SceneManager.CumulativeStats.sceneVisitThreshold = 3;
		GoTo(Scene.NY_port);
		GoTo(Scene.sub_Lounge);
		if (progressOnTheWay)
		{
			((SceneRoot)Object.FindObjectOfType(typeof(SceneRoot))).SendMessage("OnCompleteScene");
		}
		GoTo(Scene.NY_port);

		GoTo(Scene.sub_Lounge);

		bool lost = !progressOnTheWay;
		Assert.Equal(lost, AchievementSystem.Instance.IsAchievementUnlocked(AchievementSystem.ACHIEVEMENT_TYPE.OK_ITS_OFFICIAL_IM_LOST));
		Assert.Equal(lost, Reported("achievementGainedEvent").Any(args => (string)args[0] == "OK_ITS_OFFICIAL_IM_LOST"));
	}

	[Fact]
	public void AMiniGameReportsItsStartSkipAndFirstCompletionOnceAndTheCompletionEarnsAHint()
	{
		BootToMenu();
		GoTo(Scene.sub_engine_minigame);
		// Rate prompts raised by the launch and the scene entry form the baseline, so only the
		// completion's prompt is counted.
		int ratePrompts = Reported("significantEventHappened").Length;

		// Two full rounds of start, skip and complete; each event is still expected exactly once,
		// so only the first of each is reported.
		for (int i = 0; i < 2; i++)
		{
			MiniGame.Start("engine");
			MiniGame.Skipped("engine");
			MiniGame.Complete("engine");
		}

		// The mini-game id keeps the scene's integer prefix and swaps the scene name for the
		// mini-game's, giving "n-engine" for a scene id "n-sub_engine_minigame".
		string id = Id(Scene.sub_engine_minigame).Split('-')[0] + "-engine";
		foreach (string method in new[] { "miniGameStartedEvent", "miniGameSkippedEvent", "miniGameCompletedEvent" })
		{
			Assert.Equal(new[] { new object[] { id } }, Reported(method));
		}
		Assert.Equal(ratePrompts + 1, Reported("significantEventHappened").Length);
		Assert.Equal("5", HUD.Instance.hintsLeftText.text);
		SceneState saved = SavedAfterRelaunch("MINIGAME");
		Assert.True(saved.hasKey("STARTEDengine") && saved.hasKey("SKIPPEDengine") && saved.hasKey("COMPLETEDengine"));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void LeavingTheAppSavesTheStatsAndReportsTheHintsAndQuittingShutsTheLibraryDown(bool quit)
	{
		BootToMenu();
		GoTo(Scene.NY_port);
		Tap(new Vector2(300, 500));

		// Losing focus and quitting are both expected to report the hints and save the stats; only
		// quitting is expected to shut the device library down.
		if (quit)
		{
			SceneManager.Instance.SendMessage("OnApplicationQuit");
		}
		else
		{
			SceneManager.Instance.SendMessage("OnApplicationFocus", false);
		}

		// The hint report carries 0 because no hint was used in this level.
		Assert.Equal(new[] { new object[] { 0 } }, Reported("hintUsedEvent"));
		Assert.Equal(quit, Reported("shutDownLORVOZALib").Any());
		Assert.Equal("1", SavedAfterRelaunch("CUMULATIVE_STATS").getValue("NY_portERRANT_TOUCHES"));
	}
}
