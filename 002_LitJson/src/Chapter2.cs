/*
 * Holds chapter-two state key names and fetches that chapter's saved scene state from the shared
 * state manager.
 */
using UnityEngine;

public class Chapter2 {

    public const string SEEN_BLANDINGS_BOOK = "SEEN_BLANDINGS_BOOK";
	public const string TALKED_TO_COUPLE = "TALKED_TO_COUPLE";
    public const string COMPLETED_LETTER = "COMPLETED_LETTER";
    
    public static SceneState GetChapterSceneState() {
        return StateManager.Instance.GetScene("CHAPTER2");
    } 
}
