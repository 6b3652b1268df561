/*
 * Runs a scene with a telescope viewfinder pickup and a conversation with a character, and keeps
 * both as "t"/"f" flags in the scene state. On load, SetScene restores the viewfinder's
 * visibility, starts the opening conversation until one has been closed, sets the Mona button from
 * chapter 3 progress and saves. Pressing the character's button opens one of two conversation
 * entry points, depending on whether chapter 3 records Mona as completed. The button stays
 * disabled until OnConversationClosed marks the conversation complete and saves again.
 */
using UnityEngine;

public class house_Library : SceneRoot
{
    //consts
    private const string TELESCOPE_VIEW_FINDER_KEY = "telescopeViewFinderKey";
    private const string TELESCOPE_VIEW_FINDER_INVENTORY_ITEM = "in_telescope";
    private const string CONVERSATION_COMPLETE_KEY = "conversationCompleteKey";
    private const string CONVERSATION_START = "start";
    private const string CONVERSATION_GO_TO_MONA = "G18";
	private const string CONVERSATION_POST_MONA = "G19";
    private const string FIRST_TIME = "FIRST_TIME";

    //gideon convo stuff
    public GameObject telescopeViewFinder;
	public AudioClip gideonVoice;
	public AudioClip introMusic;
    private bool tookTelescopeViewFinder;
    public TextAsset conversationFile;
    private GameObject conversation;
    private ConversationSystem conversationSystem;    
    public GUIButton gideonConversationButton;
    private bool isConversationComplete;
    public SceneChangeButton toMonaButton;

    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();
        SetScene(GetValueForKey(TELESCOPE_VIEW_FINDER_KEY));
    }
    
    /// <summary>
    /// SetScene also re-reads the conversation flag, so landing the viewfinder starts the opening
    /// conversation again if none has been closed yet.
    /// </summary>
    public void OnFlyFinished(GameObject gameObject)
    {
        if (gameObject == telescopeViewFinder)
        {
            SetScene(true);
        }
    }

    public void SetScene(bool tookTelescopeViewFinder)
    {
        this.tookTelescopeViewFinder = tookTelescopeViewFinder;
        
        if(telescopeViewFinder != null)
            telescopeViewFinder.SetActiveRecursively(!tookTelescopeViewFinder);

        isConversationComplete = GetValueForKey(CONVERSATION_COMPLETE_KEY);
        if (!isConversationComplete)
        {
            StartConversation(CONVERSATION_START);
        }

        // The scene-change button to Mona is disabled once chapter 3's state holds COMPLETED_MONA.
        toMonaButton.disabled = Chapter3.GetChapterSceneState().hasKey("COMPLETED_MONA");
            
        Save();
    }

    public override void OnSceneFadeInComplete()
    {
        base.OnSceneFadeInComplete();

        // The intro voice and music play only on the first fade-in; the FIRST_TIME marker stops
        // them on later visits.
        if (!this.SceneState.activeObjects.ContainsKey(FIRST_TIME))
        {
			AudioSource.PlayClipAtPoint(gideonVoice, Vector2.zero);
            SoundManager.Instance.PlayClipAtPoint(introMusic,Vector2.zero,SoundManager.AudioType.MUSIC);
            this.SceneState.AddObject(FIRST_TIME, "y");
			
        }

        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Character, 3);
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 20);
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 23);
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 46);
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 47);
    }

    private void Save()
    {
        this.SceneState.AddObject(TELESCOPE_VIEW_FINDER_KEY, BoolToString(tookTelescopeViewFinder));
        this.SceneState.AddObject(CONVERSATION_COMPLETE_KEY, BoolToString(isConversationComplete));
    }

    private bool GetValueForKey(string key)
    {
        bool value = false;

        if (this.SceneState.hasKey(key))
        {
            // Only the first character is compared, so the "t" written by BoolToString, or any
            // value starting with 't', reads as true; a missing key reads as false.
            value = this.SceneState.getValue(key)[0] == 't';
        }

        return value;
    }

    private void OnGUIButtonPressed(GUIButton button)
    {
        if (button.name == "gideon")
        {
            if (Chapter3.GetChapterSceneState().hasKey("COMPLETED_MONA"))
            {
               StartConversation(CONVERSATION_POST_MONA);
            }
            else
            {
                StartConversation(CONVERSATION_GO_TO_MONA);
            }
        }        
    }

    private void StartConversation(string startingPoint)
    {
        // Each call creates a new popup parented to this scene and disables the character button,
        // which OnConversationClosed enables again.
        conversation = Instantiate(Resources.Load("prefabs/Popup_conversation")) as GameObject;
        conversation.transform.parent = transform;
        conversationSystem = conversation.GetComponent<ConversationSystem>();
        conversationSystem.Initialize(conversationFile, startingPoint);
        conversationSystem.SetCloseButtonState(false);
        gideonConversationButton.disabled = true;
    }

    private void OnConversationClosed()
    {
        isConversationComplete = true;
        gideonConversationButton.disabled = false;

        Save();
    }

    /// <summary>
    /// Flags are encoded as single letters to match the first-character test in GetValueForKey.
    /// </summary>
    private static string BoolToString(bool b)
    {
        if (b)
        {
            return "t";
        }
        return "f";
    }
}
