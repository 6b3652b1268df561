/*
 * Keeps the trunk's lock state and the four-digit code it shares with the bulletin board, opening
 * the lid once the dials match the code. Start loads the locked or unlocked state and reads the
 * chapter-wide "TRUNK_CODE", creating it if it is absent. OnVignetteLoaded puts the dials back to
 * their saved positions. Each dial change saves the combination and checks it against the code,
 * but only after the bulletin board is done. Collecting the wire marks the trunk complete for the
 * lounge.
 */
using System.Collections.Generic;
using UnityEngine;

public class sub_Trunk : VignetteRoot {
    public enum TrunkState : int {LOCKED, UNLOCKED}                 //DIFFERENT STATES WE CAN BE IN - SERIALIZABLE

    public const string TRUNK_COMPLETE = "TRUNK_COMPLETE";

    private const string CURRENT_STATE = "CURRENT_STATE";
    private const string CURRENT_COMBINATION = "CURRENT_COMBINATION";

    public GameObject openState;
    public GameObject closedState;
    
    public AudioClip successSound;
    
    /// <summary>
    /// The dials are matched to trunkCode by index, so dial i is checked against digit i.
    /// </summary>
    public List<TrunkNumberDial> numberDials = new List<TrunkNumberDial>(4);
    public CollectibleInventoryItem Wire;
    
    public List<int> trunkCode = new List<int>(4);
    
    /// <summary>
    /// Chapter-wide state, shared with the bulletin board and the lounge. The lock state and dial
    /// positions are kept in the scene's own SceneState instead.
    /// </summary>
    private SceneState chapterSceneState;
    private TrunkState currentState;

    protected void Start() {
        chapterSceneState = Chapter1.GetChapterSceneState();
    
        currentState = SceneState.getValueAsEnum<TrunkState>(CURRENT_STATE);
        
        // Whichever of this vignette or the bulletin board runs first creates the code, and the
        // other reads it, so both always use the same digits.
        if (chapterSceneState.hasKey("TRUNK_CODE")) {
            string getTrunkCode = chapterSceneState.getValue("TRUNK_CODE");
            
            // Parsed values are added after any entries the list already holds.
            string[] vals = getTrunkCode.Split(':');
            for (int i = 0; i < vals.Length; i++) {
                trunkCode.Add(int.Parse(vals[i]));
            }
        } else {
            string getTrunkString = string.Empty;
            for (int i = 0; i < 4; i++) {
                // The upper bound of the integer Random.Range is excluded, so each digit is 1 to
                // 9. The result is stored like "3:7:1:9", and Substring(1) drops the leading
                // colon.
                int newVal = Random.Range(1, 10);
                trunkCode.Add(newVal);
                getTrunkString += ":" + newVal;
            }
            
            chapterSceneState.AddObject("TRUNK_CODE", getTrunkString.Substring(1));
        }
    }
    
    protected override void OnVignetteLoaded(SceneRoot curRoot)
    {
        base.OnVignetteLoaded(curRoot);
        
        if (SceneState.hasKey(CURRENT_COMBINATION))
        {
            // A saved value such as "3:7:1:9" sets dials 0 to 3 in order.
            string[] vals = SceneState.getValue(CURRENT_COMBINATION).Split(':');
            
            for (int i = 0; i < vals.Length; i++)
            {
                numberDials[i].setCurrentNumber(int.Parse(vals[i]));
            }
        }
        
        GestureStacker.Transition(GestureType.Sub_Trunk);
        
        UpdateDisplay();
    }

    public void UpdateDisplay() {
        switch(currentState)
        {
        case TrunkState.LOCKED:
            openState.SetActiveRecursively(false);
            closedState.SetActiveRecursively(true);
            break;
        case TrunkState.UNLOCKED:
            openState.SetActiveRecursively(true);
            closedState.SetActiveRecursively(false);
            break;
        }
    }

    //Get the current combination on the locks and if it matches, unlock the lock. Otherwise, do nothing.
    void TrunkNumberDialUpdated()
    {
        string newVal = string.Empty;
        foreach (TrunkNumberDial numberDial in numberDials)
        {
            // The combination is saved before the check, so the dial positions are kept even while
            // the lock stays shut.
            newVal += ":" + numberDial.getCurrentNumber().ToString();
        }
        SceneState.AddObject(CURRENT_COMBINATION, newVal.Substring(1));
               
        //The bulletin board code needs to be complete before we can actually check our own code
        if (chapterSceneState.hasKey("BULLITIN_BOARD_COMPLETE"))
        {
            for (int i = 0; i < numberDials.Count; i++)
            {
                // The first dial that does not match ends the check and the trunk stays locked.
                if (numberDials[i].getCurrentNumber() != trunkCode[i])
                {
                    return;
                }
            }
            //Completed condition: Unlock the lock
            AudioSource.PlayClipAtPoint(successSound, Vector3.zero);
            
            currentState = TrunkState.UNLOCKED;
            
            SceneState.AddObject(CURRENT_STATE, currentState.ToString());

            UpdateDisplay();
        }
    }

    private void OnFlyFinished(GameObject finishedFlyingObject)
    {
        if (finishedFlyingObject == Wire.gameObject)
        {
            // sub_Lounge checks for this key on load and destroys the trunk object if it is
            // present.
            chapterSceneState.AddObject(TRUNK_COMPLETE, "t");
            // sub_Lounge handles this message by destroying its Trunk object. If no receiver
            // exists, nothing happens.
            ParentScene.SendMessage("OnWireCollected", SendMessageOptions.DontRequireReceiver);
            
            Complete();
        }
    }

}
