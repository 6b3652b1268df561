/*
 * Drives a lab scene through a saved sequence of states: Entering, Collecting, Movie, Puzzle and
 * Leave. The start state comes from chapter 3 progress or from the saved STATE value, and SetState
 * starts a coroutine that arranges the objects for that state and then saves. Entering plays the
 * door light animation and moves on to Collecting. A click on the coil in Collecting unlocks
 * logbook items and moves to Movie, which plays a precached video and then moves to Puzzle. Leave
 * is chosen only on load, when chapter 3 records the exit tube code.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class house_MadLab : SceneRoot
{
    private const string STATE = "STATE";

    enum State
    {
        Entering,
        Collecting,
        Movie,
        Puzzle,
        Leave
    };

    /// <summary>
    /// Mirrors the last state passed to SetState, and it is the value Save writes under STATE.
    /// </summary>
    State currentState;

    private const string ENTER_SCENE_MESSAGE = "It's the Bio-Coil!";
    private const string AFTER_DELIA_ATTACKS_MESSAGE = "What happened? I feel woozy.";

    #region Properties
    public Animation doorLightAnimation;
    public GameObject bioCoil;
    public GameObject bioCoilGlow;
    public SceneChangeButton toElevatorTube;
    public SceneChangeButton toDeskMiniGame;
    public VignetteShowButton toBluePrint;
    #endregion
    
    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();
        State startState = GetStartState();

        // The video is precached for every state that can still reach Movie, since OnStateMovie
        // plays the precached copy.
        if (startState == State.Entering || startState == State.Collecting || startState == State.Movie)
        {
            Bootloader.Instance.precacheVideo("house_madlab_delia");
        }

        SetState(startState);
    }

    private State GetStartState()
    {
        State startState = State.Entering;

        // Chapter 3's EXIT_TUBE_CODE overrides any saved state; when neither is present the scene
        // starts at Entering.
        if (Chapter3.GetChapterSceneState().hasKey("EXIT_TUBE_CODE"))
        {
            startState = State.Leave;
        }
        else
        {
            if (SceneState.hasKey(STATE))
            {
                startState = SceneState.getValueAsEnum<State>(STATE);
            }
        }

        return startState;
    }

    private void SetState(State state)
    {
        currentState = state;
        switch (currentState)
        {
            case State.Entering:
                {
                    StartCoroutine(OnStateEntering());
                    break;
                }
            case State.Collecting:
                {
                    StartCoroutine(OnStateCollecting());
                    break;
                }
            case State.Movie:
                {
                    StartCoroutine(OnStateMovie());
                    break;
                }
            case State.Puzzle:
                {
                    StartCoroutine(OnStatePuzzle());
                    break;
                }
            case State.Leave:
                {
                    StartCoroutine(OnStateLeave());
                    break;
                }
            default:
                {
                    Debug.LogError(string.Format("No case found for {0}", currentState));
                    break;
                }
        }

        // StartCoroutine runs each handler up to its first yield before returning, and no handler
        // calls SetState before then, so this records the state just entered. A reload
        // mid-sequence resumes from it, so a save made in Movie plays the video again.
        Save();
    }

    IEnumerator OnStateEntering()
    {
        bioCoil.SetActiveRecursively(true);
        bioCoilGlow.SetActiveRecursively(true);
        toElevatorTube.gameObject.SetActiveRecursively(false);
        toDeskMiniGame.gameObject.SetActiveRecursively(false);
        toBluePrint.gameObject.SetActiveRecursively(false);
        // Holds the door light at its first frame until it plays after the two-second popup delay.
        doorLightAnimation.gameObject.SampleAnimation(doorLightAnimation.clip, 0f);

        HUD.Instance.DisplayPopupText(ENTER_SCENE_MESSAGE);

        yield return new WaitForSeconds(2f);

        doorLightAnimation.Play();
        yield return new WaitForSeconds(doorLightAnimation.clip.length);
        // Collecting starts only after the full clip length, so coil clicks are ignored while the
        // door animation runs.
        SetState(State.Collecting);        
    }

    IEnumerator OnStateCollecting()
    {
        bioCoil.SetActiveRecursively(true);
        bioCoilGlow.SetActiveRecursively(true);
        toElevatorTube.gameObject.SetActiveRecursively(false);
        toDeskMiniGame.gameObject.SetActiveRecursively(false);
        toBluePrint.gameObject.SetActiveRecursively(false);
        // Sampling at the clip length poses the door light at its final frame without playing it;
        // Puzzle and Leave do the same.
        doorLightAnimation.gameObject.SampleAnimation(doorLightAnimation.clip, doorLightAnimation.clip.length);
        yield return null;
    }

    IEnumerator OnStateMovie()
    {        
        // Each array holds one entry, and together they describe a single translated caption
        // passed to the video call.
        double[] listOfTimes = { 11d };
        double[] listOfDisplayTimes = { 2d };
        string[] listOfMessages = { LanguageManager.Instance.GetTranslation("5 Minutes Later") };
        Color[] colours = { Color.white };

        yield return StartCoroutine(Bootloader.Instance.playPrecachedVideo(false, listOfTimes, listOfDisplayTimes, listOfMessages, colours));
        // The precache is released once playback finishes, and a reload in Puzzle or Leave does
        // not precache the video again.
        Bootloader.Instance.deletePrecahcedVideo(false);

        HUD.Instance.DisplayPopupText(AFTER_DELIA_ATTACKS_MESSAGE);

        SetState(State.Puzzle);
        yield return null;
    }

    IEnumerator OnStatePuzzle()
    {
        bioCoil.SetActiveRecursively(false);
        bioCoilGlow.SetActiveRecursively(false);
        toElevatorTube.gameObject.SetActiveRecursively(true);
        toDeskMiniGame.gameObject.SetActiveRecursively(true);
        toBluePrint.gameObject.SetActiveRecursively(true);
        doorLightAnimation.gameObject.SampleAnimation(doorLightAnimation.clip, doorLightAnimation.clip.length);
        yield return null;
    }

    IEnumerator OnStateLeave()
    {
        bioCoil.SetActiveRecursively(false);
        bioCoilGlow.SetActiveRecursively(false);
        toElevatorTube.gameObject.SetActiveRecursively(true);
        // Leave differs from Puzzle only in hiding the desk mini game button.
        toDeskMiniGame.gameObject.SetActiveRecursively(false);
        toBluePrint.gameObject.SetActiveRecursively(true);
        doorLightAnimation.gameObject.SampleAnimation(doorLightAnimation.clip, doorLightAnimation.clip.length);
        yield return null;
    }

    public override void OnSceneFadeInComplete()
    {
        base.OnSceneFadeInComplete();        
    }

    public void OnGUIButtonClicked(GUIButton b)
    {
        // Coil clicks count only in Collecting, so early or repeated clicks cannot start the movie
        // again.
        if (currentState == State.Collecting && b.name.Equals("dyn_bioCoil"))
        {
            PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 51);
            PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 24);
            SetState(State.Movie);
        }
    }

    private void Save()
    {
        SceneState.AddObject(STATE, currentState.ToString());
    }   
}
