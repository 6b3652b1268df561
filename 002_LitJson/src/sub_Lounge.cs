using UnityEngine;
using System.Collections;
using System.Collections.Generic;
//Master Lounge Script which acts as an abstraction layer between the scene state logic and the Lounge scene object.
//Scenes can have multiple states which work in a hierarchy. Overall State deals with conversations with people.
//The Scene has 3 other states, which are managed elsewhere. Each state has a prefab, and update individually.

public class sub_Lounge : SceneRoot
{
    /// <summary>
    /// Key under which the Emily conversation state is saved as the enum name, via Serialize and
    /// read back in OnSceneLoaded.
    /// </summary>
    private const string SUB_LOUNGE_OVERALL_STATE = "SUB_LOUNGE_OVERALL_STATE";

    /// <summary>
    /// Message id that, once shown, lets the player close the Emily conversation and may unlock the
    /// log book.
    /// </summary>
    private const string MESSAGE_TO_UNLOCK_LOG_ON = "SE3";
    private const string pathToSceneStates = "Prefabs/Chapters/One/Lounge/";  //Directory where the lounge state prefabs are

    public TextAsset conversationFile;      //Used to speak with "Emily"
    
    public List<string> sceneStates = new List<string>();  //List of paths to Lounge state prefabs
    
    public GameObject catA;
    public GameObject catB;
    public GameObject catC;
    
    public AudioClip catSound;
    
    public GameObject BullitinBoard;
    public GameObject Trunk;
    
    public GameObject Locker;
    public GameObject Radio;
    
    public GameObject OpenedDoor;
    public SceneChangeButton doorSceneChangeButton;

    public AmbiencePlayer harberAmbience;               //Used when the Sub is in harbour
    public AmbiencePlayer underwaterAmbience;           //Used whenthe Sub goes underwater
    public AmbiencePlayer pirateAttackAmbience;         //Used when the Sub is attacked by pirates

    public AudioClip emilyStingAudioClip;

    //FSM Variables
    private enum SubLounge_State : int {preTalkedToEmily, postTalkedToEmily}         //Used in our state machine
    private SceneState chapterState;                                                 //Used to keep track of the lounge state as a whole.
    private SubLounge_State currentState;                                            //Whether or not Emily and the player have conversed

    //Emily Conversation Variables
    private GameObject emilyConversation;           //The stream overlay so you can converse with Emily
    private ConversationSystem emilyConversationSystem;
    
    //Game Play Variables
    private GameObject currentSceneState;           //Gameobject which contains different levels of activity and graphics
    public GameObject antennaAttached;
    public GameObject knobAttached;
    public GameObject radioOn;

    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();
        
        //Play the ambience tracks we need to
        switch (Chapter1.CurrentState)
        {
            case Chapter1.Chapter1State.IN_PORT:
                harberAmbience.Play();
                break;
            case Chapter1.Chapter1State.ELECTRICAL_STORM:
            case Chapter1.Chapter1State.ELECTRICAL_STORM_FISH:
                underwaterAmbience.Play();
                break;
            case Chapter1.Chapter1State.PIRATE_ATTACK:
                pirateAttackAmbience.Play();
                break;
        }
        
        //Update the scene state as the first line of updating
        UpdateState();
        
        if (conversationFile == null)
            Debug.LogError("Sub_Lounge scene not supplied conversation file.");

        chapterState = Chapter1.GetChapterSceneState();
        if (chapterState.hasKey("ENGINE_DOOR_OPENED"))
        {
            doorSceneChangeButton.scene = Scene.sub_Hallway;
        }
        else 
        {
            OpenedDoor.active = false;
        }
        
        // Random.Range with ints excludes the upper bound, so rand is 0 or 1 and exactly one of
        // catA and catB is shown; catC only appears while catB's head is turned.
        int rand = Random.Range(0,2);
        catA.SetActiveRecursively((rand == 0));
        catB.SetActiveRecursively((rand == 1));
        catC.SetActiveRecursively(false);
        
        chapterState = Chapter1.GetChapterSceneState();

        // A missing key is read back as whatever getValueAsEnum returns by default; if that is the
        // first member, preTalkedToEmily, the conversation starts on a first visit.
        currentState = (SubLounge_State)SceneState.getValueAsEnum<SubLounge_State>(SUB_LOUNGE_OVERALL_STATE);
        if (currentState == SubLounge_State.preTalkedToEmily) 
        {
            startEmilyConversation();
        }
        
        if (BullitinBoard != null && chapterState.hasKey("BULLITIN_BOARD_COMPLETE"))
        {
            Destroy(BullitinBoard);
        }
        if (Trunk != null && chapterState.hasKey("TRUNK_COMPLETE"))
        {
            Destroy(Trunk);
        }
        
        // Precache the travel video once the locker and bulletin board are done in port, so it is
        // ready when the radio is fixed and playPrecachedVideo runs.
        if (Chapter1.CurrentState == Chapter1.Chapter1State.IN_PORT && SceneRoot.HasSceneBeenCompleted(Scene.sub_Locker) && SceneRoot.HasSceneBeenCompleted(Scene.sub_bulletinBoard))
        {
            Bootloader.Instance.precacheVideo("sub_travel");
        }

        OnUpdateRadioState();
    }

    //Show or hide the relevant radio items based on current scene state
    private void OnUpdateRadioState() {
        // Each radio part is hidden unless its key holds a string bool.Parse accepts; a stored
        // value it rejects throws.
        if (SceneState.hasKey("ANTENNA_STATE")) {
            antennaAttached.active = bool.Parse(SceneState.getValue("ANTENNA_STATE"));
        } else {
            antennaAttached.active = false;
        }

        if (SceneState.hasKey("KNOB_STATE")) {
            knobAttached.active = bool.Parse(SceneState.getValue("KNOB_STATE"));
        } else {
            knobAttached.active = false;
        }

        if (SceneState.hasKey("RADIO_ON_STATE")) {
            radioOn.active = bool.Parse(SceneState.getValue("RADIO_ON_STATE"));
        } else {
            radioOn.active = false;
        }
    }
    
    public override void OnSceneFadeInComplete()
    {
        base.OnSceneFadeInComplete();
        
        //Only want to play when we start a convo
        if (emilyConversationSystem != null)
        {
            emilyConversationSystem.startPlaySoundIfAppropriate();
        }
        // The sting only plays while the conversation has not yet been finished.
        if (currentState == SubLounge_State.preTalkedToEmily)
        {
            SoundManager.Instance.PlayClipAtPoint(emilyStingAudioClip, Vector3.zero, SoundManager.AudioType.MUSIC);
        }
    }
    
    //Based on the fixed Radio, update the Lounge state to reflect the resulting Sub state
    private void UpdateState()
    {
        // Destroy the previous state prefab first so a second call, as after the radio is fixed,
        // leaves only one state object under the lounge.
        if(currentSceneState != null)
        {
            GameObject.Destroy(currentSceneState);
        }
        
        // sceneStates must hold at least three entries, in port, storm and pirate attack order;
        // any other chapter state leaves no state prefab.
        switch (Chapter1.CurrentState) {
        case Chapter1.Chapter1State.IN_PORT:
            currentSceneState = Instantiate(Resources.Load(pathToSceneStates + sceneStates[0])) as GameObject;
            currentSceneState.transform.parent = transform;
            break;
        case Chapter1.Chapter1State.ELECTRICAL_STORM:
        case Chapter1.Chapter1State.ELECTRICAL_STORM_FISH:
            currentSceneState = Instantiate(Resources.Load(pathToSceneStates + sceneStates[1])) as GameObject;
            currentSceneState.transform.parent = transform;
            break;
        case Chapter1.Chapter1State.PIRATE_ATTACK:
            currentSceneState = Instantiate(Resources.Load(pathToSceneStates + sceneStates[2])) as GameObject;
            currentSceneState.transform.parent = transform;
            break;
        }
    }

    //Radio has been fixed meaning you can turn it on
    void OnRadioFixed()
    {
        StartCoroutine(handleOnRadioFixedRoutine());
    }

    private IEnumerator handleOnRadioFixedRoutine() 
    {
        // The chapter state is set before the video and scene load so UpdateState and the next
        // scene see the storm state.
        Chapter1.CurrentState = Chapter1.Chapter1State.ELECTRICAL_STORM;

        yield return StartCoroutine(Bootloader.Instance.playPrecachedVideo());

        SceneManager.Instance.OnLoadScene(Scene.sub_cockpit);
        UpdateState();
    }
    
    //Create Emily and start a conversation
    private void startEmilyConversation()
    {
        emilyConversation = Instantiate(Resources.Load("prefabs/Popup_conversation")) as GameObject;
        emilyConversation.transform.parent = transform;   //Parented to current GameObject as an overlay
        
        emilyConversationSystem = emilyConversation.GetComponent<ConversationSystem>();
        emilyConversationSystem.Initialize(conversationFile, "start");
        emilyConversationSystem.SetCloseButtonState(false);
    }
    
    //Unlocks the log book if SE3 is displayed
    private void OnChatMessageDisplayed(string messageDisplayed)
    {
        if(messageDisplayed == MESSAGE_TO_UNLOCK_LOG_ON)
        {
            emilyConversationSystem.SetCloseButtonState(true);
            
            // Only the first time through runs the fly-in; the entries unlock after a 1.25 second
            // delay.
            if(!PersistentLogBook.Instance.IsLogUnlocked())
            {
                LogIndicator.Instance.PlayLogBookFlyInAnimation();
                StartCoroutine(OnBookEntryCoroutine());
            }
        }
    }
    
    private IEnumerator OnBookEntryCoroutine()
    {
        yield return new WaitForSeconds(1.25f);
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Character, 1); // Unlock the second entry on the Character tab
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 1); // Unlock the second entry on the Objectives tab
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Newspaper, 1); // Unlock the second entry on the Newspaper tab
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 1); // Unlock the second entry on the Log tab
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 2); // Unlock the third entry on the Log tab
    }

    private void OnConversationClosed()
    {
        // Saving postTalkedToEmily stops the conversation from starting again on the next load.
        currentState = SubLounge_State.postTalkedToEmily;
        Serialize();

        if(Bootloader.Instance.IsTablet())
        {
            GestureStacker.Transition(GestureType.Menu_Tablet);
        }
        else
        {
            GestureStacker.Transition(GestureType.Menu_Phone);
        }
    }
    
    private void OnWireCollected()
    {
        Destroy(Trunk);
    }
    
    private void OnGUIButtonClicked(GUIButton clickedButton)
    {
        // catA and catC only meow; catB also turns its head for two seconds.
        if (clickedButton == catA.GetComponent<GUIButton>()
            || clickedButton == catC.GetComponent<GUIButton>())
        {
            AudioSource.PlayClipAtPoint(catSound, Vector3.zero);
        }
        else if (clickedButton == catB.GetComponent<GUIButton>())
        {
            AudioSource.PlayClipAtPoint(catSound, Vector3.zero);
            StartCoroutine(TurnCatHead());
        }
    }
    
    //When the catB is clicked we now switch to the appropriate cat model
    private IEnumerator TurnCatHead()
    {
        catB.SetActiveRecursively(false);
        catC.SetActiveRecursively(true);
        yield return new WaitForSeconds(2);
        catB.SetActiveRecursively(true);
        catC.SetActiveRecursively(false);
    }

    private void Serialize() {
        SceneState.AddObject(SUB_LOUNGE_OVERALL_STATE, currentState.ToString());
    }
}
