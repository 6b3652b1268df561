/*
 * Lets the player edit and post a Facebook message about an achievement. Awake finds the child
 * InputField and the scene's AchievementDropDown, and edits update messageToSend. The send button
 * passes the text to SocialNetworkingSystem with postCallback as its completion handler, which
 * clears the sending flags, logs the result and destroys the composer. Cancel destroys it
 * directly, and OnDestroy tells the drop-down that the composer is closed.
 */
using System.Collections;
using UnityEngine;

public class FacebookComposer : MonoBehaviour
{
    private string messageToSend = string.Empty;
    private InputField inputField;
    private AchievementDropDown achievementDropDown;
    private bool isCurrentlySending = false;

    void Awake()
    {
        this.inputField = this.GetComponentInChildren<InputField>();
        this.achievementDropDown = FindObjectOfType(typeof(AchievementDropDown)) as AchievementDropDown;
    }

    void OnInputFieldChanged(InputField s)
    {
        // Stays empty until the player edits, so untouched prefilled text is sent from the text
        // mesh instead.
        this.messageToSend = s.actualString;
    }

    // received message from the GUI
    private void OnGUIButtonClicked(GUIButton b)
    {
        switch (b.name)
        {
            case "cancel_btn":
                Destroy(this.gameObject);
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
                break;
                
            case "send_btn":
                {
                    // Guards against double-taps. The flag is set when a post is sent and cleared
                    // in postCallback.
                    if( isCurrentlySending )
                    {
                        return;
                    }
                    
                    if (this.messageToSend != string.Empty)
                    {
                        this.achievementDropDown.OnComposerClosed();
                        this.sendFacebookMessage();
                    }
                    else if (this.inputField.textMesh.text.Length > 0)
                    {
                        this.achievementDropDown.OnComposerClosed();
                        this.messageToSend = inputField.textMesh.text;
                        this.sendFacebookMessage();
                    }
                    break;
            }
        }
    }
    
    public void setAchievementName(string achievementName)
    {
        // Replaces the "%Achievement" marker in the shown text and stores the result as the
        // field's value, so both the send fallback and any later edit start from it.
        this.inputField.actualString = this.inputField.textMesh.text.Replace("%Achievement", achievementName);
        this.inputField.textProcessor.OnSetTextNoLocalizing(this.inputField.actualString); 
    }
    
    #region postToWall methods
    public void postFailed(string error)
    {
        FacebookManager.customRequestFailedEvent -= postFailed;
        FacebookManager.customRequestReceivedEvent -= postSucceeded;
    }
    
    public void postSucceeded(object o)
    {
        FacebookManager.customRequestFailedEvent -= postFailed;
        FacebookManager.customRequestReceivedEvent -= postSucceeded;
    }
    
    public void postCallback( string error, System.Object result)
    {
        // Clears both sending flags first, so another post can start whether this one succeeded or
        // failed.
        this.achievementDropDown.setInTheMiddleOfAFBPost(false);
        this.isCurrentlySending = false;
        
        if (result != null)
        {
            Hashtable hashTableResult = result as Hashtable;

            // Log the result hashtable as JSON if it's not empty
            string jsonString = hashTableResult.toJson();
            if (!string.IsNullOrEmpty(jsonString))
            {
                LORVOZALib.printXCodeLog(hashTableResult.toJson());
            }
            
            foreach (var key in hashTableResult.Keys)
            {
                LORVOZALib.printXCodeLog(key + " : " + hashTableResult[key]);
            }
        }
        
        if (error == null)
        {
            LORVOZALib.printXCodeLog("Posted to facebook successfully!");
        }
        else
        {
            LORVOZALib.printXCodeLog("Unable to post to facebook: " + error);
        }
        // Destroys the object only if it still exists.
        if( gameObject )
        {
            Destroy(this.gameObject);
        }
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        
        LORVOZALib.printXCodeLog("Destroying FacebookComposer succeeded" );
    }
    #endregion
    
    private void sendFacebookMessage()
    {
        isCurrentlySending = true;
        this.achievementDropDown.setInTheMiddleOfAFBPost(true);
        // Newlines become spaces before posting, e.g. "Got it\nYay" is sent as "Got it Yay".
        SocialNetworkingSystem.Instance.PostMessageToFacebook( messageToSend.Replace("\n"," "), postCallback );
    }

    /// <summary>
    /// Runs for both cancel and post completion; on the send path OnComposerClosed has already been
    /// called once before posting.
    /// </summary>
    private void OnDestroy()
    {
        LORVOZALib.printXCodeLog("FaceBook composer OnDestroy called");
        this.achievementDropDown.OnComposerClosed();
    }
}
