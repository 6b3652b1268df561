/*
 * Holds the key names for chapter-three progress flags and fetches that chapter's SceneState from
 * the StateManager singleton.
 */
using UnityEngine;

public class Chapter3 {
    public const string STATUE_BLOWN_UP = "STATUE_BLOWN_UP";
    public const string EXPLOSIVES_POURED = "EXPLOSIVES_POURED";
    public const string WATER_DRAINED = "WATER_DRAINED";
    public const string EXIT_TUBE_CODE = "EXIT_TUBE_CODE";
    public const string G_LOCK_SOLVED = "G_LOCK_SOLVED";
    public const string COMPLETED_MONA = "COMPLETED_MONA";
    public const string COMPLETED_WINDOW = "COMPLETED_WINDOW";

	/// <summary>
	/// Reads the scene state stored under the "CHAPTER3" name.
	/// </summary>
	public static SceneState GetChapterSceneState()
	{
		return StateManager.Instance.GetScene("CHAPTER3");
	}
}
