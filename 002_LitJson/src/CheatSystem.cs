/*
 * Holds the game's cheat flags on a component reachable through a static Instance set in Awake. It
 * also answers the three outcomes of a bad-object report prompt, each of which first removes all
 * three of its handlers.
 */
using UnityEngine;

public class CheatSystem: MonoBehaviour
{
	public bool GrindModeEnabled;
	public bool ObjectBordersEnabled;
	public bool AutoCompletePuzzles;
    public bool BadObjectMessaging;
    public bool InstantInventory;
    public bool UnlimitedHints;

    private string badObjectName = string.Empty;
    private string badObjectLocation = string.Empty;
	
  	/// <summary>
  	/// Awake overwrites this with the most recently woken component; Instance returns null until
  	/// some Awake has run.
  	/// </summary>
  	static CheatSystem instance= null;
  	public static CheatSystem Instance
  	{
  		get
  		{
           return instance;
  		}
  	}


   	void Awake()
    {		
        instance=this;
    }

    public void handleBadObjectMessaging(GameObject curObject)
    {
    }

    /// <summary>
    /// Builds a slash-separated path from the scene root down: a Child under Root in chapter 3
    /// gives "Chapter 3/&lt;scene&gt;:Root/Child".
    /// </summary>
    private static string getNameHistoryOfObject(GameObject curObject)
    {
        if(curObject.transform.parent == null)
        {
            return "Chapter " + SceneManager.Instance.GetChapter() + "/" + SceneManager.Instance.GetCurrentScene().ToString() + ":" + curObject.name;
        }
        else
        {
            return getNameHistoryOfObject(curObject.transform.parent.gameObject) + "/" + curObject.name;
        }
    }

    /// <summary>
    /// Removes all three handlers, so none of them runs again until subscribed anew.
    /// </summary>
    public void CancelEvent()
    {
        LORVOZALibEventListener.badObjectAlertCancelledEvent -= CancelEvent;
        LORVOZALibEventListener.badObjectAlertSuccessEvent -= SuccessEvent;
        LORVOZALibEventListener.badObjectAlertTurnOffEvent -= TurnOffEvent;
    }

    public void SuccessEvent()
    {
        CancelEvent();

        LORVOZALib.sendEmail("qa.reports@studio.example,issues@studio.example", "Issue with object: " + badObjectName, badObjectLocation + "\nHas a problem as follows:");
    }

    public void TurnOffEvent()
    {
        CancelEvent();
        Instance.BadObjectMessaging = false;
    }
}
