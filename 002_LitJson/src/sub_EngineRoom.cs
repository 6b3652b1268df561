/*
 * Runs the submarine engine room across chapter states, choosing underwater or pirate-attack props
 * and restoring box and engine progress saved in SceneState. OnSceneLoaded reads the saved enums,
 * UpdateDisplay builds the scene from them, and Serialize writes them back after each change.
 * Three clicks on the boxes step through their animations until the fuses drop and fly to the
 * inventory; collecting them moves the chapter to ELECTRICAL_STORM_FISH. Once the engine minigame
 * is completed, the fixed engine is grabbed on fade-in. Touching the pod door opens a
 * conversation, and closing it plays a video and starts the next chapter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class sub_EngineRoom : SceneRoot
{
    //Game objects
    public GameObject UnderwaterStuff;
    public GameObject PirateStuff;
    public GameObject EngineDamaged;
    public GameObject EngineFixed;
    public GameObject FallingBoxes;
    public GameObject AnimatedFuses;
    public GameObject CollectableFuses;
    public GameObject PodDoorOpen;
    public List<Animation> lightAnimations;
    public AmbiencePlayer underwaterAmbience;
    public AmbiencePlayer pirateAmbience;
    //Audio
    public AudioClip boxMoveSound;
    public AudioClip boxFallSound;
    public List<AudioClip> BoxFallVoices;
    public List<AudioClip> PirateAttackVoices;
    //Popups
    public TextAsset conversationFile;
    public SceneChangeButton toMiniGame;
    private GameObject emilyConversation = null;
    /// <summary>
    /// Null until displayEmilyConversation creates the popup; OnSceneFadeInComplete checks it to
    /// decide whether to start the conversation's sound.
    /// </summary>
    private ConversationSystem emilyConversationSystem = null;
    private BoxState boxState;
    private EngineState engineState;
    //Internal State
    private Animation fallingBoxesAnimation;
    /// <summary>
    /// Suffix of the next clip to play, starting at fusesAni_1; PlayNextFallingBoxAnimation
    /// increments it after each click that starts a clip.
    /// </summary>
    private int nextBoxFallingAnimation = 1;
    /// <summary>
    /// Set on the first pirate-attack load so the voice line plays in OnSceneFadeInComplete, then
    /// cleared so it plays only once.
    /// </summary>
    private bool playPirateAttackAudioClip;
    private GameObject currentDialog;
    public Animation toolDropInTrashMessage;
    /// <summary>
    /// Shown by a DialogPopup on the first pirate-attack visit, with the delay passed alongside it
    /// to OnInitialize.
    /// </summary>
    private const string TAKEN_BIO_COIL_TEXT = "They've taken the Bio-Coil! Get the escape pod fixed so you can go after them!";
    private const float TAKEN_BIO_COIL_TEXT_DELAY = 14.0f;
    /// <summary>
    /// Popup text shown once the fuses have dropped, with GET_PARTS_TEXT_DELAY passed alongside it.
    /// </summary>
    private const string GET_PARTS_TEXT = "Those weren't trash! You need to get those parts back. " +
                                          "The sub's A.R.M. can hopefully retrieve them but get them now before they drift out of reach!";
    private const float GET_PARTS_TEXT_DELAY = 9.0f;

    //Constants
    const string BOX_STATE = "BOX_STATE";
    const string ENGINE_STATE = "ENGINE_STATE";
    const string PIRATE_ATTACK_VIDEO_PLAYED = "PIRATE_ATTACK_VIDEO_PLAYED";
    const string ENGINE_PLACED_IN_ESCAPE_POD = "ENGINE_PLACED_IN_ESCAPE_POD";
    /// <summary>
    /// Counter value that ends the box sequence: clicks play fusesAni_1, _2 and _3, and after the
    /// third the counter reaches 4, which fails the less-than test and triggers the fall.
    /// </summary>
    const int LAST_BOX_FALLING_ANIM = 4;
    public GameObject normalMonitor;
    public GameObject pirateMonitor;

    /// <summary>
    /// Stored by name through Serialize and read back with getValueAsEnum, so renaming a member
    /// breaks saved progress.
    /// </summary>
    private enum BoxState
    {
        STANDING,
        DROPPED
    }

    /// <summary>
    /// Persisted like BoxState; PICKED_UP is set once the fixed engine has been sent grabObject.
    /// </summary>
    private enum EngineState
    {
        NOT_PICKED_UP,
        PICKED_UP
    }

    protected override void OnSceneLoaded()
    {
        if (Chapter1.CurrentState == Chapter1.Chapter1State.PIRATE_ATTACK)
        {
            pirateAmbience.Play();
        }
        else
        {
            underwaterAmbience.Play();
        }
        // Cached before UpdateDisplay, which uses it to pose the boxes at their first frame.
        fallingBoxesAnimation = FallingBoxes.GetComponent<Animation>();
        boxState = SceneState.getValueAsEnum<BoxState>(BOX_STATE);
        engineState = SceneState.getValueAsEnum<EngineState>(ENGINE_STATE);
        // The fuses stay hidden until the last box animation reveals them.
        CollectableFuses.SetActiveRecursively(false);

        UpdateDisplay();

        base.OnSceneLoaded();

        if (Chapter1.CurrentState != Chapter1.Chapter1State.PIRATE_ATTACK)
        {
            // Outside the pirate attack, the minigame button is disabled and its pulse3 child's
            // renderer is hidden.
            toMiniGame.disabled = true;
            toMiniGame.transform.FindChild("pulse3").renderer.enabled = false;
        }

        // The "y" marker makes this intro run once: the log unlock, the video, the deferred voice
        // line and the bio-coil popup all happen on the first pirate-attack load only.
        if (Chapter1.CurrentState == Chapter1.Chapter1State.PIRATE_ATTACK && !SceneState.hasKey(PIRATE_ATTACK_VIDEO_PLAYED))
        {

            PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, (int)LogBookUnlocks.ChapterOne.Entry.ArriveInEngineRoom);
            SceneState.AddObject(PIRATE_ATTACK_VIDEO_PLAYED, "y");
            playPirateAttackAudioClip = true;
            Bootloader.Instance.playVideo("sub_pirate_steal", null);

            GameObject popup = Instantiate(Resources.Load("Prefabs/Popup_dialogue")) as GameObject;
            popup.GetComponent<DialogPopup>().OnInitialize(CharacterState.EMILY_WUSSY, TAKEN_BIO_COIL_TEXT, TAKEN_BIO_COIL_TEXT_DELAY);
        }

        // The marker set by OnItemMagnifierHit brings the conversation back on reload; its sound
        // then starts in OnSceneFadeInComplete.
        if (SceneState.hasKey(ENGINE_PLACED_IN_ESCAPE_POD))
        {
            displayEmilyConversation();
        }

        if (StateManager.Instance.GetScene(Scene.sub_engine_minigame.ToString()).hasKey(COMPLETED_KEY))
        {
            // Precaches the escape pod video once the minigame is done, ahead of
            // handleOnConversationClosed, which plays a precached video.
            Bootloader.Instance.precacheVideo("sub_escapepod");
        }

		LanguageManager.Instance.LocalizeImageAnimator(normalMonitor, "Sub_Translations");
		LanguageManager.Instance.LocalizeImageAnimator(pirateMonitor, "Sub_Translations");
    }
    
    public override void OnSceneFadeInComplete()
    {
        base.OnSceneFadeInComplete();
        if (playPirateAttackAudioClip)
        {
            // Random.Range with ints excludes the upper bound, so any index from 0 to Count-1 can
            // be picked.
            AudioSource.PlayClipAtPoint(PirateAttackVoices[Random.Range(0, PirateAttackVoices.Count)], Vector2.zero);
            playPirateAttackAudioClip = false;
        }
        if (emilyConversationSystem != null)
        {
            emilyConversationSystem.startPlaySoundIfAppropriate();
        }
        // Runs once after the minigame: the state is saved as PICKED_UP before the grab, so a
        // reload won't grab again. EngineFixed still exists here because UpdateDisplay ran on load
        // while the state was NOT_PICKED_UP.
        if (StateManager.Instance.GetScene(Scene.sub_engine_minigame.ToString()).hasKey(COMPLETED_KEY) && engineState == EngineState.NOT_PICKED_UP)
        {
            engineState = EngineState.PICKED_UP;
            Serialize();
            EngineFixed.GetComponentInChildren<CollectibleInventoryItem>().SendMessage("grabObject", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Rebuilds the visible objects from Chapter1.CurrentState, boxState and engineState; it runs
    /// again after items are collected, so it must cope with objects already destroyed.
    /// </summary>
    private void UpdateDisplay()
    {
        if (Chapter1.CurrentState == Chapter1.Chapter1State.ELECTRICAL_STORM || Chapter1.CurrentState == Chapter1.Chapter1State.ELECTRICAL_STORM_FISH)
        {
            UnderwaterStuff.SetActiveRecursively(true);
            PirateStuff.SetActiveRecursively(false);
        }
        else
        {
            UnderwaterStuff.SetActiveRecursively(false);
            PirateStuff.SetActiveRecursively(true);
        }

        // Dropped boxes are removed; otherwise the boxes are posed at time 0 of fusesAni_1 so they
        // start from the first frame.
        if (FallingBoxes != null && boxState == BoxState.DROPPED)
        {
            Destroy(FallingBoxes);
        }
        else if (fallingBoxesAnimation != null)
        {
            fallingBoxesAnimation.gameObject.SampleAnimation(fallingBoxesAnimation["fusesAni_1"].clip, 0);
        }

        //if we are in the pirate attack scene
        if (Chapter1.CurrentState == Chapter1.Chapter1State.PIRATE_ATTACK)
        {
            foreach (Animation anim in lightAnimations)
            {
                anim.Play();
            }
            // During the attack, the engine shown depends on progress: an unfinished minigame
            // keeps only the damaged engine, a finished but uncollected one keeps only the fixed
            // engine, and a collected one removes both.
            if (engineState == EngineState.NOT_PICKED_UP)
            {
                if (StateManager.Instance.GetScene(Scene.sub_engine_minigame.ToString()).hasKey(COMPLETED_KEY))
                {
                    Debug.Log("Sub Mini Game complete");
                    PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, (int)LogBookUnlocks.ChapterOne.Objective.CrossOutEngine);
                    PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, (int)LogBookUnlocks.ChapterOne.Entry.FinishEngine);
                    if (EngineDamaged != null)
                    {
                        Destroy(EngineDamaged);
                    }
                }
                else
                {
                    if (EngineFixed != null)
                    {
                        Destroy(EngineFixed);
                    }
                }
            }
            else
            {
                if (EngineFixed != null)
                {
                    Destroy(EngineFixed);
                }

                if (EngineDamaged != null)
                {
                    Destroy(EngineDamaged);
                }
            }
        }
        else
        {
            // Outside the attack, the fixed engine is removed and the damaged one loses its
            // Animation component, so it doesn't animate.
            if (EngineFixed != null)
            {
                Destroy(EngineFixed);
            }

            if (EngineDamaged.GetComponentInChildren<Animation>() != null)
            {
                Destroy(EngineDamaged.GetComponentInChildren<Animation>());
            }
        }
    }

    void OnGUIButtonClicked(GUIButton clickedButton)
    {
        // Only clicks on the boxes' own GUIButton advance the sequence; that button is destroyed
        // after the fall.
        if (FallingBoxes != null && clickedButton == FallingBoxes.GetComponent<GUIButton>())
        {
            StartCoroutine(PlayNextFallingBoxAnimation());
        }
    }

    void OnFlyFinished(GameObject collectedItem)
    {
        // Collecting the fuses advances the chapter, adds both fuse items and persists DROPPED, so
        // UpdateDisplay removes the boxes now and on later loads.
        if (collectedItem == CollectableFuses)
        {
            Chapter1.CurrentState = Chapter1.Chapter1State.ELECTRICAL_STORM_FISH;
            InventoryManager.Instance.OnAddItem("in_fusepurple", false);
            InventoryManager.Instance.OnAddItem("in_fusered", false);
            PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, (int)LogBookUnlocks.ChapterOne.Entry.GetFuses);
            boxState = BoxState.DROPPED;
            Serialize();
            UpdateDisplay();
        }
        else if (collectedItem == EngineFixed)
        {
            // The fixed engine is grabbed only after engineState became PICKED_UP, so this
            // UpdateDisplay destroys both engine models.
            UpdateDisplay();
        }
    }

    IEnumerator PlayNextFallingBoxAnimation()
    {
        // Clicks during a clip are ignored, so the counter can't run ahead of the animation.
        if (fallingBoxesAnimation.isPlaying)
        {
            yield break;
        }

        string currentAnimName = "fusesAni_" + nextBoxFallingAnimation;
        fallingBoxesAnimation.Play(currentAnimName);
        nextBoxFallingAnimation++;
        AudioSource.PlayClipAtPoint(boxMoveSound, Vector3.zero);

        // A counter of 2 or 3 means more clicks are needed, so this just waits out the clip; 4
        // means the third clip was played and the fall sequence follows.
        if (nextBoxFallingAnimation < LAST_BOX_FALLING_ANIM)
        {
            yield return new WaitForSeconds(fallingBoxesAnimation[currentAnimName].length);
        }
        else
        {
            // Fall timeline: the fall sound plays after 0.5 s. After another 1.0 s the boxes lose
            // their button and collider, and the animated fuses are swapped for the collectable
            // ones. After 0.5 s more the fuses are grabbed.
            yield return new WaitForSeconds(0.5f);
            AudioSource.PlayClipAtPoint(boxFallSound, Vector3.zero);

            yield return new WaitForSeconds(1.0f);
            Destroy(FallingBoxes.GetComponent<GUIButton>());
            Destroy(FallingBoxes.GetComponent<MeshCollider>());
            Destroy(AnimatedFuses);
            CollectableFuses.SetActiveRecursively(true);

            //wait another half second before making it collectable.
            yield return new WaitForSeconds(0.5f);

            CollectableFuses.GetComponent<CollectibleInventoryItem>().SendMessage("grabObject", SendMessageOptions.DontRequireReceiver);
            AudioSource.PlayClipAtPoint(BoxFallVoices[Random.Range(0, BoxFallVoices.Count)], Vector3.zero);
            currentDialog = Instantiate(Resources.Load("Prefabs/Popup_dialogue")) as GameObject;
            currentDialog.GetComponent<DialogPopup>().OnInitialize(CharacterState.EMILY_WUSSY, GET_PARTS_TEXT, GET_PARTS_TEXT_DELAY);
            //Start tool drop in trash animation
            toolDropInTrashMessage.Play();
        }
    }

    /// <summary>
    /// Writes both enums by name; called after each state change so the next load restores it.
    /// </summary>
    private void Serialize()
    {
        SceneState.AddObject(BOX_STATE, boxState.ToString());
        SceneState.AddObject(ENGINE_STATE, engineState.ToString());
    }

    void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit)
    {
        // Matched by name against the pod door. The marker is saved before the conversation is
        // shown, and its sound is started here directly because fade-in has already passed.
        if (magnifierHit.colliderName == PodDoorOpen.name)
        {
            SceneState.AddObject(ENGINE_PLACED_IN_ESCAPE_POD, "y");
            displayEmilyConversation();
            emilyConversationSystem.startPlaySoundIfAppropriate();
        }
    }

    private void displayEmilyConversation()
    {
        // Parented to this scene root; the conversation starts at the "start" entry of
        // conversationFile.
        emilyConversation = Instantiate(Resources.Load("prefabs/Popup_conversation")) as GameObject;
        emilyConversation.transform.parent = transform;
        emilyConversationSystem = emilyConversation.GetComponent<ConversationSystem>();
        
        emilyConversationSystem.Initialize(conversationFile, "start");
        emilyConversationSystem.SetCloseButtonState(false);
    }

    /// <summary>
    /// Runs the ending as a coroutine so it can wait for the video.
    /// </summary>
    private void OnConversationClosed()
    {
        StartCoroutine(handleOnConversationClosed());
    }

    private IEnumerator handleOnConversationClosed()
    {
        // One caption, one entry per array: the translated title at time 7.5 for 2.0, in white,
        // passed to the precached video.
        double[] listOfTimes = {7.5};
        double[] listOfDisplayTimes = {2.0};
        string[] listOfMessages = {LanguageManager.Instance.GetTranslation("DEVIL'S TRIANGLE")};
        Color[] colours = {Color.white};
        yield return StartCoroutine(Bootloader.Instance.playPrecachedVideo(true, listOfTimes, listOfDisplayTimes, listOfMessages, colours));

        yield return new WaitForSeconds(0.5f);

        // After the video and a short pause, the next chapter starts and the inventory reloads
        // before the beach landing scene loads.
        StateManager.Instance.StartNextChapter();
        InventoryManager.Instance.ReloadInventory();
        SceneManager.Instance.OnLoadScene(Scene.beach_Landing, false, true, true, Vignette.None, false, true);
    }
}
