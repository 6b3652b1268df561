/*
 * Tracks chapter-wide progress in the shared "CHAPTERS" scene state and passes chapter messages to
 * the handler for each chapter. Start and Complete each run their side effects only once per
 * chapter, guarded by a key made of a prefix plus the chapter number. The hint counter that Start
 * resets is the one Complete later checks for the no-hints achievement.
 */
using UnityEngine;

/// <summary>
/// Persistent data store that are shared between scenes in a chapter.
/// </summary>
public class Chapter
{
    public enum Message
    {
        AddedToInventory
    }

    public static SceneState State
    {
        get
        {
            return StateManager.Instance.GetScene( "CHAPTERS" );
        }
    }

	// Forwards a chapter message to the handler of the current chapter, if it has one.
	public static void SendMessage( Message message, object param ){
		int chapter = SceneManager.Instance.GetChapter();
		// Only chapters 1 and 4 have handlers; for any other chapter number the message is
		// dropped.
		switch(chapter){
			case 1:
				Chapter1.SendMessage(message,param);
				break;
			case 2:
				break;
			case 3:
				break;
			case 4:
				Chapter4.SendMessage(message,param);
				break;
			case 5:
				break;
		}
	}
	private static string COMPLETED = "COMPLETED";
	private static string STARTED = "STARTED";
	public static void Start()
    {
		string chapter = SceneManager.Instance.GetChapter().ToString();
		// The key joins prefix and number, so chapter 3 checks "STARTED3". Once that key is
		// stored, later calls skip the event and leave the hint count alone.
		if(!State.hasKey(STARTED+chapter)){
			LORVOZALib.chapterStartEvent( SceneManager.Instance.GetChapter() );
			State.AddObject(STARTED+chapter,true.ToString());
			
			SceneManager.CumulativeStats.totalNumberOfHintsUsedInFindAndSeekInChapter = 0;
		}
    }
    	
	public static void Complete()
    {
		string chapter = SceneManager.Instance.GetChapter().ToString();
		if(!State.hasKey(COMPLETED+chapter)){
			LORVOZALib.chapterEndEvent( SceneManager.Instance.GetChapter() );
			State.AddObject(COMPLETED+chapter,true.ToString());
			
			// Chapter 5 or higher counts as the end of the game.
			if ( SceneManager.Instance.GetChapter() >= 5 )  // Last chapter
			{
				AchievementSystem.Instance.UnlockAchievement( AchievementSystem.ACHIEVEMENT_TYPE.ESCAPED_FROM_THE_TRIANGLE );
				LORVOZALib.gameCompletedEvent();
			}				

			if (SceneManager.CumulativeStats.totalNumberOfHintsUsedInFindAndSeekInChapter == 0)
			{
				AchievementSystem.Instance.UnlockAchievement( AchievementSystem.ACHIEVEMENT_TYPE.HINTS_WE_DONT_NEED_NO_STINKING_HINTS );
			}
        }
    }
}
