/*
 * Drives the tomb doors as a three-state machine (Closed, Opening, Opened) and saves the current
 * state's name under CANYON_SCENE_STATE. Each SetState call starts the matching coroutine and then
 * saves. Closed shows only the key vignette button. Opening activates the doors and glow, plays
 * their animations and the sliding sound, waits for the longest of them and then moves itself to
 * Opened. Opened snaps every animation to its last frame and shows the tomb button. The start
 * state is recomputed on load and again after every vignette completes.
 */
using UnityEngine;
using System.Collections;

public class cave_Canyon : SceneRoot
{
    private const string CANYON_SCENE_STATE = "CANYON_SCENE_STATE";
    private enum State
    {
        Closed,
        Opening,
        Opened
    }

    private State currentState;

    public GameObject insideTomb;
    public Animation leftDoor;
    public Animation rightDoor;
    public Animation glow;
    public GameObject toTombKeyVignetteButton;
    public GameObject toTombButton;

    public AudioClip doorSlidingSound;

    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();

        SetState(GetStartState());
    }

    public override void OnSceneFadeInComplete()
    {
        base.OnSceneFadeInComplete();

        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 62);
    }

    protected override void OnCompleteVignette(string vignetteName)
    {
        base.OnCompleteVignette(vignetteName);

        // Recomputing here lets a chapter key earned during a vignette open the doors without a
        // reload.
        SetState(GetStartState());
    }

    private State GetStartState()
    {
        State startState = State.Closed;

        // With no saved key the doors start Closed even if UNLOCKED_TOMB is set. Closed is saved
        // at once, though, so the next GetStartState call promotes it to Opening.
        if (SceneState.hasKey(CANYON_SCENE_STATE))
        {
            startState = SceneState.getValueAsEnum<State>(CANYON_SCENE_STATE);

            // Only a saved Closed is promoted. A saved Opened is restored directly, and a saved
            // Opening replays the door animation.
            if(startState == State.Closed && Chapter4.GetChapterSceneState().hasKey("UNLOCKED_TOMB"))
            {
                //If we have loaded a previously saved game, that game could have been saved
                //after we earned the key, so we need to check the chapter state and open the 
                //tomb doors so the player can get in
                startState = State.Opening;
            }
        }

        return startState;
    }

    private void SetState(State state)
    {
        currentState = state;

        switch(currentState)
        {
            case State.Closed:
                StartCoroutine(OnSetSceneToClosed());
                break;

            case State.Opening:
                StartCoroutine(OnSetSceneToOpening());
                break;

            case State.Opened:
                StartCoroutine(OnSetSceneToOpened());
                break;

            default:
                Debug.LogError(string.Format("Missing case for state={0}",currentState));
                break;
        }

        // Runs after the coroutine's first step, so Opening is saved first and Opened only after
        // the wait. Leaving mid-animation therefore replays the opening on the next load.
        Save();
    }

    private void Save()
    {
        SceneState.AddObject(CANYON_SCENE_STATE, currentState.ToString());
    }

    private IEnumerator OnSetSceneToClosed()
    {
        insideTomb.SetActiveRecursively(false);
        leftDoor.gameObject.SetActiveRecursively(false);
        rightDoor.gameObject.SetActiveRecursively(false);
        glow.gameObject.SetActiveRecursively(false);

        toTombKeyVignetteButton.SetActiveRecursively(true);
        toTombButton.SetActiveRecursively(false);

        yield return null;
    }

    private IEnumerator OnSetSceneToOpening()
    {
        insideTomb.SetActiveRecursively(true);
        leftDoor.gameObject.SetActiveRecursively(true);
        rightDoor.gameObject.SetActiveRecursively(true);
        glow.gameObject.SetActiveRecursively(true);

        toTombKeyVignetteButton.SetActiveRecursively(false);
        toTombButton.SetActiveRecursively(false);

        leftDoor.Play();
        rightDoor.Play();
        glow.Play();

        AudioSource.PlayClipAtPoint(doorSlidingSound, Vector3.zero);

        // Waits for the longest of the four. For example, doors at 2s, glow at 3s and sound at
        // 2.5s give a 3s wait.
        yield return new WaitForSeconds(Mathf.Max(leftDoor.clip.length,rightDoor.clip.length,glow.clip.length, doorSlidingSound.length));

        SetState(State.Opened);

        yield return null;
    }

    private IEnumerator OnSetSceneToOpened()
    {
        insideTomb.SetActiveRecursively(true);
        leftDoor.gameObject.SetActiveRecursively(true);
        rightDoor.gameObject.SetActiveRecursively(true);
        glow.gameObject.SetActiveRecursively(true);

        toTombKeyVignetteButton.SetActiveRecursively(false);
        toTombButton.SetActiveRecursively(true);

        // Sampling at the clip's length poses each object on its final frame without playing the
        // animation.
        leftDoor.gameObject.SampleAnimation(leftDoor.clip, leftDoor.clip.length);
        rightDoor.gameObject.SampleAnimation(rightDoor.clip, rightDoor.clip.length);
        glow.gameObject.SampleAnimation(glow.clip, glow.clip.length);

        yield return null;
    }
}
