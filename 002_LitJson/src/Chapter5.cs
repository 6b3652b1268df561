/*
 * Holds key names for chapter five progress flags and returns that chapter's SceneState, which it
 * fetches from StateManager under the name CHAPTER5.
 */
using UnityEngine;

public class Chapter5 : MonoBehaviour
{
	//Death-Ray-Room
	public const string TALKED_TO_EARL		= "TALKED_TO_EARL";
	public const string DEFUSED_BOMB		= "DEFUSED_BOMB";

	//Crystal Chamber
	public const string BIRD_LURED			= "BIRD_LURED";
	public const string POWER_ON			= "POWER_ON";
	public const string COMPLETE			= "COMPLETE";

	public static SceneState GetChapterSceneState()
	{
		return StateManager.Instance.GetScene("CHAPTER5");
	}
}
