/*
 * Records each mini-game milestone only once. Start, Skipped and Complete look for a flag in the
 * MINIGAME scene state, keyed by the milestone prefix plus the game name. Only when that flag is
 * missing do they report the event and then store the flag, so later calls with the same name do
 * nothing.
 */
using UnityEngine;

public static class MiniGame
{
    #region State Data
    /// <summary>
    /// This is looked up again on every access, so it always reflects the StateManager's current
    /// MINIGAME scene.
    /// </summary>
    private static SceneState State
    {
        get
        {
            return StateManager.Instance.GetScene("MINIGAME");
        }
    }
    #endregion
    
    private static string STARTED = "STARTED";
    private static string SKIPPED = "SKIPPED";	
	private static string COMPLETED = "COMPLETED";
	
	
	public static void Start(string miniGameName)
	{		
		if(State.hasKey(STARTED + miniGameName) == false)
		{
		    // The event tag is the current scene's numeric enum value, a dash and the name; scene
		    // value 12 with name "Pipes" gives "12-Pipes".
		    LORVOZALib.miniGameStartedEvent((int)SceneManager.Instance.currentScene + "-" + miniGameName);
			State.AddObject(STARTED + miniGameName, true.ToString());   	
		}
	}
    
    public static void Skipped(string miniGameName)
    {       
        if(State.hasKey(SKIPPED + miniGameName) == false)
        {
            LORVOZALib.miniGameSkippedEvent((int)SceneManager.Instance.currentScene + "-" + miniGameName);
            State.AddObject(SKIPPED + miniGameName, true.ToString());       
        }
    }
	
	public static void Complete(string miniGameName)
	{		
		if(State.hasKey(COMPLETED + miniGameName) == false)
		{		    
		    LORVOZALib.miniGameCompletedEvent((int)SceneManager.Instance.currentScene + "-" + miniGameName);		    
		    // The rating prompt is left out of Apple demo builds, but the completion is still
		    // recorded below.
		    if(Bootloader.Instance.IsAppleDemoBuild == false)
		    {
		        LORVOZALib.promptForRate();
		    }		    	   				
			State.AddObject(COMPLETED + miniGameName, true.ToString());   	
            
            // The hint is awarded only when a HUD exists, yet the flag is already stored, so a
            // completion without a HUD never grants a hint later.
            if(HUD.Instance != null)
            {
	            HUD.Instance.AwardHint();
            }
		}		
	}
}
