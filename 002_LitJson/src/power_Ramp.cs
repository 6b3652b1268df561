/*
 * Runs the ramp scene that leads to the penthouse. Loading preloads Delia's talk video. Fade-in
 * unlocks an objective and two log entries, and grants the button-pressing achievement when there
 * were at most one power control error. The penthouse button plays the subtitled video and then
 * loads the penthouse.
 */
using UnityEngine;
using System.Collections;


public class power_Ramp : SceneRoot 
{
	private const string PLAYED_VIDEO = "PLAYED_VIDEO";
		
	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded();
    	Bootloader.Instance.precacheVideo("end_deliaTalk");
	}
    
    public override void OnSceneFadeInComplete()
    {
        base.OnSceneFadeInComplete();
		
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 41);
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 102);
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 103);
 	 	      	
       	Debug.Log("SceneManager.CumulativeStats.numberOfPowerControlErrors = " + SceneManager.CumulativeStats.numberOfPowerControlErrors);
       	
    	// Zero or one error earns the achievement; two or more do not.
    	if(SceneManager.CumulativeStats.numberOfPowerControlErrors <= 1)
		{
			Debug.Log("oh, under the threshold, so unlocking achievement " + AchievementSystem.ACHIEVEMENT_TYPE.MASTER_OF_PRESSING_BUTTONS);
    		AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.MASTER_OF_PRESSING_BUTTONS);
		}
        else
        {
        	Debug.Log("oh, no under the threshold, no achievement for you");
        }
    }
	
	#region Event Handling
	public void OnGUIButtonPressed(GUIButton b)
	{			
		// The button is matched by its object name, so renaming it in the scene breaks this exit.
		if(b.name == "to_Power_Penthouse")
		{			
			StartCoroutine(handlePlayVideoThenExit());
		}
	}
	
	private IEnumerator handlePlayVideoThenExit()
	{
        Debug.Log("Setting up translation for Delia");
        
        // The arrays match by index: the first subtitle appears at 1.0 and stays for 5.5.
        double[] listOfTimes = new double[] {1.0, 6.0, 13.0};
        double[] listOfDisplayTimes = new double[] {5.5, 8.5, 4.0};            
        string[] listOfMessages = new string[] 
        {
            LanguageManager.Instance.GetTranslation("Tell me where you went after you left the islands.  I need to know."),
            LanguageManager.Instance.GetTranslation("Mother, I can't understand. The connection is too weak."),
            LanguageManager.Instance.GetTranslation("I'm going to increase the power!")
        }; 
        Color[] colours = new Color[] { Color.white, Color.white, Color.white };            
        
        yield return StartCoroutine(Bootloader.Instance.playPrecachedVideo(false, listOfTimes, listOfDisplayTimes, listOfMessages, colours));
        
		// This loads the penthouse only after the video ends, keeping objects and showing the HUD
		// with zooming allowed.
		SceneManager.Instance.OnLoadScene(Scene.power_Penthouse, false, true, true);
	}
	#endregion
}
