using UnityEngine;

/// <summary>
/// Holds the player's running stats in public fields and mirrors them into one shared scene state
/// under fixed string keys, so they survive between sessions.
/// </summary>
public class CumulativeStats
{
	// Track variables that pop-up in editor to update hints sent to designers
	public int sceneVisitThreshold = 20;
	/// <summary>
	/// Par time in seconds for the bear puzzle; a float because it is compared against accumulated
	/// frame time.
	/// </summary>
	public float bearPuzzleParTime = 180f; // 3 minutes = 180 sec
	public int brassPowerPuzzlePar = 15;
	public int monkeyWinThreshold = 3;
	/// <summary>
	/// Seconds of find-and-seek play with no hints in the scene before HINT_HOARDER unlocks; 600
	/// here means ten minutes.
	/// </summary>
	public float hintHoarderTime = 600f; // 10 min = 600 sec
	public int scoutBadgeThreshold = 105;
	
	// Constant keys for stat state objects
	const string NUMBER_OF_TIMES_SCENE_VISITED = "NUMBER_OF_TIMES_SCENE_VISITED";
	const string TOTAL_HINTS_USED = "TOTAL_HINTS_USED";
	const string HINTS_USED_IN_SCENE = "HINTS_USED_IN_SCENE";
	const string ERRANT_TOUCHES = "ERRANT_TOUCHES";
	const string MATCH_PAIR_ERRORS = "MATCH_PAIR_ERRORS";
	const string NUMBER_OF_ENGINE_PUZZLE_ERRORS = "NUMBER_OF_ENGINE_PUZZLE_ERRORS";
	const string BEAR_PUZZLE_TIME = "BEAR_PUZZLE_TIME";
	const string NUMBER_OF_BRASS_POWER_STEPS = "NUMBER_OF_BRASS_POWER_STEPS";
	const string NUMBER_OF_POWER_CONTROL_ERRORS = "NUMBER_OF_POWER_CONTROL_ERRORS";
	const string NUMBER_OF_MONKEY_WINS = "NUMBER_OF_MONKEY_WINS";
	const string TIME_IN_FIND_AND_SEEK = "TIME_IN_FIND_AND_SEEK";
	const string TEXT_POPUPS_SEEN = "TEXT_POPUPS_SEEN";

	// keep these as simple public variables since any script can access these elements at any time
	public int numberOfTouches;
	public int numberOfTimesSceneVisited;
	public int totalNumberOfHintsUsed;
	public int totalNumberOfHintsUsedInFindAndSeekInChapter;
	public int numberOfHintsUsedInScene;
	public int matchPairErrors;
	public int numberOfEnginePuzzleErrors;
	public float bearPuzzleTime;
	public int stepsUsedInBrassPowerPuzzle;
	public int numberOfPowerControlErrors;
	public int numberOfMonkeyWins;
	public float currentTimeInFindAndSeek;
	public int textPopupsSeen;
	
	// Loaded in/persisted with StateManager
	SceneState statState;
	
	#region Initialization
	/// <summary>
	/// Every stat shares the single state entry named CUMULATIVE_STATS, so keys must stay unique
	/// across scenes and puzzles. Only the popup count loads here; the other Load methods are
	/// called by their scenes.
	/// </summary>
	public CumulativeStats ()
	{
		statState = StateManager.Instance.GetScene("CUMULATIVE_STATS");
		LoadTotalTextPopups();
	}
	#endregion
	#region Reporting/Loading to State Manager
	
	/// <summary>
	/// Sends the errant touch count to analytics and also stores it. The analytics label joins the
	/// enum's number and name, e.g. value 7 named city_Museum gives "7-city_Museum".
	/// </summary>
	void ReportSceneTouches(Scene scene)
	{
		// cleave the Scene enum as we don't care about its whole value here. 
		// Also a string is needed for this method and would require a .ToString() on the first parameter when passing it if we didn't do it here.
		LORVOZALib.errantTouchesEvent(numberOfTouches, ((int)scene).ToString() + "-" + scene.ToString());
		// Per-scene keys are the scene name followed by the stat name, e.g.
		// "city_MuseumERRANT_TOUCHES".
		statState.AddObject(scene.ToString() + ERRANT_TOUCHES, numberOfTouches.ToString());
	}
	
	/// <summary>
	/// When no key is stored the field keeps whatever value it already has (LoadSceneHintsUsed gives
	/// zero instead), so callers needing zero must reset it first. int.Parse throws if the stored
	/// text is not a whole number.
	/// </summary>
	public void LoadSceneTouches(Scene scene)
	{
		if (statState.hasKey(scene.ToString() + ERRANT_TOUCHES))
		{
			numberOfTouches = int.Parse(statState.getValue(scene.ToString() + ERRANT_TOUCHES));
		}
	}
	
	public void ResetNumberOfTimesSceneVisited()
	{
		numberOfTimesSceneVisited = 0;
	}

	void ReportSceneVisits(Scene scene)
	{
		statState.AddObject(scene.ToString() + NUMBER_OF_TIMES_SCENE_VISITED, numberOfTimesSceneVisited.ToString());
	}
	
	public void LoadSceneVisits(Scene scene)
	{
		if (statState.hasKey(scene.ToString() + NUMBER_OF_TIMES_SCENE_VISITED))
		{
			numberOfTimesSceneVisited = int.Parse(statState.getValue(scene.ToString() + NUMBER_OF_TIMES_SCENE_VISITED));
		}
	}	
	
	void ReportSceneHintsUsed(Scene scene)
	{
		statState.AddObject(scene.ToString() + HINTS_USED_IN_SCENE, numberOfHintsUsedInScene.ToString());
	}
	
	public void LoadSceneHintsUsed(Scene scene)
	{
		numberOfHintsUsedInScene = 0;
		if (statState.hasKey(scene.ToString() + HINTS_USED_IN_SCENE))
		{
			numberOfHintsUsedInScene = int.Parse(statState.getValue(scene.ToString() + HINTS_USED_IN_SCENE));
		}
	}
	
	void ReportSceneMatchPairErrors(Scene scene)
	{
		statState.AddObject(scene.ToString() + MATCH_PAIR_ERRORS, matchPairErrors.ToString());
	}
	
	/// <summary>
	/// Unlike the scene-taking loaders, this reads the key for the scene SceneManager currently
	/// reports, so it must run after the current scene has been set.
	/// </summary>
	public void LoadSceneMatchPairErrors()
	{
		if (statState.hasKey(SceneManager.Instance.currentScene.ToString() + MATCH_PAIR_ERRORS))
		{
			matchPairErrors = int.Parse(statState.getValue(SceneManager.Instance.currentScene.ToString() + MATCH_PAIR_ERRORS));
		}
	}
	
	/// <summary>
	/// Puzzle stats use global keys with no scene prefix, so one value exists per puzzle, not per
	/// visit.
	/// </summary>
	void ReportEnginePuzzleErrors()
	{
		statState.AddObject(NUMBER_OF_ENGINE_PUZZLE_ERRORS, numberOfEnginePuzzleErrors.ToString());
	}
	
	public void LoadEnginePuzzleErrors()
	{
		if (statState.hasKey(NUMBER_OF_ENGINE_PUZZLE_ERRORS))
		{
			numberOfEnginePuzzleErrors = int.Parse(statState.getValue(NUMBER_OF_ENGINE_PUZZLE_ERRORS));
		}
	}
	
	void ReportBearPuzzleTime()
	{
		statState.AddObject(BEAR_PUZZLE_TIME, bearPuzzleTime.ToString());
	}
	
	/// <summary>
	/// Floats are written with float.ToString and read back with float.Parse, both in the current
	/// culture, so the device culture settings at write and read must agree.
	/// </summary>
	public void LoadBearPuzzleTime()
	{
		if (statState.hasKey(BEAR_PUZZLE_TIME))
		{
			bearPuzzleTime = float.Parse(statState.getValue(BEAR_PUZZLE_TIME));
		}
	}
	
	void ReportBrassPuzzleSteps()
	{
		statState.AddObject(NUMBER_OF_BRASS_POWER_STEPS, stepsUsedInBrassPowerPuzzle.ToString());
	}
	
	public void LoadBrassPuzzleSteps()
	{
		if (statState.hasKey(NUMBER_OF_BRASS_POWER_STEPS))
		{
			stepsUsedInBrassPowerPuzzle = int.Parse(statState.getValue(NUMBER_OF_BRASS_POWER_STEPS));
		}
	}
	
	void ReportPowerControlErrors()
	{
		statState.AddObject(NUMBER_OF_POWER_CONTROL_ERRORS, numberOfPowerControlErrors.ToString());
	}
	
	public void LoadPowerControlErrors()
	{
		if (statState.hasKey(NUMBER_OF_POWER_CONTROL_ERRORS))
		{
			numberOfPowerControlErrors = int.Parse(statState.getValue(NUMBER_OF_POWER_CONTROL_ERRORS));
		}
	}
	
	void ReportMonkeyWins()
	{
		statState.AddObject(NUMBER_OF_MONKEY_WINS, numberOfMonkeyWins.ToString());
	}
	
	public void LoadMonkeyWins()
	{
		if (statState.hasKey(NUMBER_OF_MONKEY_WINS))
		{
			numberOfMonkeyWins = int.Parse(statState.getValue(NUMBER_OF_MONKEY_WINS));
		}
	}

	void ReportFindAndSeekTime(Scene scene)
	{
		statState.AddObject(scene.ToString() + TIME_IN_FIND_AND_SEEK, currentTimeInFindAndSeek.ToString());
	}
	
	/// <summary>
	/// Uses the current scene, matching the key ReportFindAndSeekTime writes for that scene.
	/// </summary>
	public void LoadFindAndSeekTime()
	{
		if (statState.hasKey(SceneManager.Instance.currentScene.ToString() + TIME_IN_FIND_AND_SEEK))
		{
			currentTimeInFindAndSeek = float.Parse(statState.getValue(SceneManager.Instance.currentScene.ToString() + TIME_IN_FIND_AND_SEEK));
		}
	}
	
	public void ReportTextPopupsSeen()
	{
		statState.AddObject(TEXT_POPUPS_SEEN, textPopupsSeen.ToString());
	}
	
	void LoadTotalTextPopups()
	{
		if (statState.hasKey(TEXT_POPUPS_SEEN))
		{
			textPopupsSeen = int.Parse(statState.getValue(TEXT_POPUPS_SEEN));
		}
	}
	
	// This accepts a scene as a parameter and determines all the stats to write for that scene only
	// This is used when transitioning from a Scene to HUB and for writing out the stats at the end of the game. 
	public void Report( Scene scene )
	{
		// add scene errors
		switch( scene ) 
		{
		case Scene.sub_engine_minigame:
			ReportEnginePuzzleErrors();
			break;
		case Scene.cave_Delia:
			ReportBearPuzzleTime();
			break;
		case Scene.power_Instruments:
			ReportBrassPuzzleSteps();
			break;
		case Scene.power_Ramp:
			ReportPowerControlErrors();
			break;
		case Scene.city_Museum:
			ReportMonkeyWins();
			break;
		default:
			break;
		}
		
		ReportSceneVisits( scene );
		ReportSceneTouches( scene );
		ReportSceneHintsUsed( scene );
		ReportSceneMatchPairErrors( scene );
		ReportFindAndSeekTime( scene );
	}
	
	/// <summary>
	/// Losing focus is the usual hint that a mobile app is being backgrounded, so stats are saved
	/// here in case the process is killed without a quit.
	/// </summary>
	public void OnApplicationFocus( bool focus )
	{
		if ( !focus )
		{
			WriteCumlativeStats(true);
		}
	}
	
	/// <summary>
	/// The only path that shuts LORVOZALib down, and it does so after the hint event has been sent.
	/// </summary>
	public void OnApplicationQuit( )
	{
		WriteCumlativeStats(true, true);
	}
	
	// This is used to write the stats out to the state manager.
	// sendHintUsedEvent - boolean, because reporting the stats is mucking up our hint rate at quitting
	public void WriteCumlativeStats( bool sendHintUsedUpdate, bool shutDownLORVOZALib = false )
	{
		// set scene specific error counts
		ReportSceneVisits( SceneManager.Instance.currentScene );
		ReportSceneTouches(SceneManager.Instance.currentScene);
		ReportSceneHintsUsed(SceneManager.Instance.currentScene);
		ReportSceneMatchPairErrors(SceneManager.Instance.currentScene);
		ReportFindAndSeekTime(SceneManager.Instance.currentScene);
		
		ReportEnginePuzzleErrors();
		ReportBearPuzzleTime();
		ReportBrassPuzzleSteps();
		ReportPowerControlErrors();
		ReportMonkeyWins();
		
		if (sendHintUsedUpdate)
		{
			LORVOZALib.hintUsedEvent(totalNumberOfHintsUsed);
		}
		
		if (shutDownLORVOZALib)
		{
			LORVOZALib.shutDownLORVOZALib();
		}
	}
	#endregion
}
