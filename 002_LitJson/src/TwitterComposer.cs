/*
 * Lets the player edit and post a Twitter status, then removes itself. Sending subscribes both
 * request events before posting, and whichever handler fires unsubscribes both and destroys the
 * composer; the achievement drop-down is told the composer closed on send and again in OnDestroy.
 */
using UnityEngine;

public class TwitterComposer : MonoBehaviour 
{
    private string tweetToSend = string.Empty;
    private InputField inputField = null;
    private AchievementDropDown achievementDropDown;
    
	private void Awake()
	{
        inputField = GetComponentInChildren<InputField>();
        // Looked up anywhere in the scene; both sending and OnDestroy call it.
        achievementDropDown = (AchievementDropDown)FindObjectOfType(typeof(AchievementDropDown));	
	}
    
    public void OnInputFieldChanged(InputField s)
    {
        // Only updated on edits, so text the player never touched can leave this empty.
        tweetToSend = s.actualString;
    }
    
    void OnGUIButtonClicked(GUIButton b)
    {   
        switch (b.name)
        {
            case ("cancel_btn") :
                Destroy(gameObject);
                break;
            case ("send_btn") :
                // With no text in either place nothing happens and the composer stays open.
                if(tweetToSend != string.Empty)
                {
                    achievementDropDown.OnComposerClosed();
                    sendTwitterMessage();
                }
                // if the player didn't click in the box, it won't have a tweet. 
                // but there might be some text there
                else if(inputField.textMesh.text.Length > 0)
                {
                    achievementDropDown.OnComposerClosed();
                    tweetToSend = inputField.textMesh.text;
                    sendTwitterMessage();
                }
                
                break;
        }
    }
    
    public void setAchievementName(string achievementName)
    {
        // Fills the %Achievement placeholder in the shown text and writes the result back through
        // the text processor.
        inputField.actualString = inputField.textMesh.text.Replace("%Achievement",achievementName);
        inputField.textProcessor.OnSetTextNoLocalizing(inputField.actualString);
    }
   
    public void postFailed(string error)
	{
		// Unsubscribing both keeps later requests' events from reaching this composer once it is
		// destroyed.
		TwitterAndroidManager.requestSucceededEvent -= postSucceeded;
	    TwitterAndroidManager.requestFailedEvent -= postFailed;
        
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        Destroy(gameObject);	
	}
	
	public void postSucceeded(object result)
	{
		TwitterAndroidManager.requestSucceededEvent -= postSucceeded;
	    TwitterAndroidManager.requestFailedEvent -= postFailed;
		
        // Unity's overloaded bool on gameObject is false once it has been destroyed.
        if(gameObject)
        {
		    Destroy(gameObject);
        }
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
	}
    
    private void sendTwitterMessage()
    {
        TwitterAndroidManager.requestSucceededEvent += postSucceeded;
	    TwitterAndroidManager.requestFailedEvent += postFailed;
	    
        TwitterAndroid.postUpdate(tweetToSend);
    }
    
    void OnDestroy()
    {
        achievementDropDown.OnComposerClosed();
    }
}
