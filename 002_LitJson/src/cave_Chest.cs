/*
 * Runs the chest vignette through four saved states: Locked, Melting, Opened and Finished. While
 * Locked, the lid is shown and its popup plays a locked sound. Hitting the lock with the full
 * glove jar item starts Melting, which plays the melt animation and sound, records LOCK_REMOVED
 * and moves to Opened. Opened hides the lid and shows the spray can. When the spray can's fly
 * ends, Finished hides everything and completes the vignette. Each SetState call saves the state
 * name, so reopening the vignette restores it.
 */
using UnityEngine;
using System.Collections;

public class cave_Chest : VignetteRoot
{
    private const string CAVE_CHEST_STATE = "CAVE_CHEST_STATE";

    /// <summary>
    /// Public so other code can share the key; cave_Bedroom reads the same literal to choose its
    /// lock.
    /// </summary>
    public const string LOCK_REMOVED = "LOCK_REMOVED";
    private const string GLOVE_JAR_INVENTORY_ITEM = "in_gloveJar_full";

    private enum State
    {
        Locked,
        Melting,
        Opened,
        Finished
    }

    private State currentState;

    public GameObject Lock;
	public GameObject ChestLid;
    public ImageAnimator LockMeltAnimation;
    public GameObject SprayCan;
	public GameObject TextPopupButton;

    public AudioClip BoxLockedSound;
    public AudioClip LockMeltSound;
    public AudioClip PuzzleVictorySound;

    protected override void OnVignetteLoaded( SceneRoot curRoot )
    {
        base.OnVignetteLoaded(curRoot);

        // A saved Finished state calls Complete again as soon as the vignette loads.
        SetState(GetStartState());
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 72);
    }

    private State GetStartState()
    {
        State startState = State.Locked;

        if (SceneState.hasKey(CAVE_CHEST_STATE))
            startState = SceneState.getValueAsEnum<State>(CAVE_CHEST_STATE);

        return startState;
    }

    private void SetState(State newState)
    {
        currentState = newState;

        switch(newState)
        {
            case State.Locked:
                StartCoroutine(OnStateLocked());
                break;

            case State.Melting:
                StartCoroutine(OnStateMelting());
                break;

            case State.Opened:
                StartCoroutine(OnStateOpened());
                break;

            case State.Finished:
                StartCoroutine(OnStateFinished());
                break;

            default:
                Debug.LogError("Missing case for state " + newState);
                break;
        }

        // For Melting, the wait inside the coroutine has not started yet when this save runs.
        // Melting is saved here, and Opened replaces it only after the animation, so leaving
        // mid-melt replays the melt.
        Save();
    }

	private IEnumerator OnStateLocked()
	{
        LockMeltAnimation.HoldAtFirstFrame();
        ChestLid.SetActiveRecursively(true);
		TextPopupButton.SetActiveRecursively(true);
		SprayCan.SetActiveRecursively(false);
		yield return null;
	}

    private IEnumerator OnStateMelting()
    {
        LockMeltAnimation.OnPlayAnimation();
        AudioSource.PlayClipAtPoint(LockMeltSound, Vector3.zero);
        yield return new WaitForSeconds(LockMeltAnimation.GetCurrentAnimationLength());
        
        AudioSource.PlayClipAtPoint(PuzzleVictorySound, Vector3.zero);
        // Written before switching to Opened, so the bedroom sees the lock as removed.
        SceneState.AddObject(LOCK_REMOVED, "y");
        SetState(State.Opened);
        yield return null;
    }

	private IEnumerator OnStateOpened()
	{
        LockMeltAnimation.HoldAtLastFrame();
        ChestLid.SetActiveRecursively(false);
		TextPopupButton.SetActiveRecursively(false);
		// Turning off the lock's collider stops further magnifier hits on it from restarting the
		// melt.
		Lock.collider.enabled = false;
		SprayCan.SetActiveRecursively(true);
		yield return null;
	}

	private IEnumerator OnStateFinished()
	{
        LockMeltAnimation.HoldAtLastFrame();
        ChestLid.SetActiveRecursively(false);
		TextPopupButton.SetActiveRecursively(false);
		Lock.collider.enabled = false;

        if (SprayCan != null)
        {
            SprayCan.SetActiveRecursively(false);
        }

		// Complete ends the vignette after the objects are hidden.
		Complete();
		yield return null;
	}

    private void Save()
    {
        SceneState.AddObject(CAVE_CHEST_STATE, currentState.ToString());
    }

    private void TextPopupButtonClicked(GameObject clickedTextPopup)
	{
		if (clickedTextPopup == TextPopupButton)
		{
            AudioSource.PlayClipAtPoint(BoxLockedSound, Vector3.zero);
		}
	}



    private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit)
    {
        // Both the item name and the collider name must match; any other item or target is
        // ignored.
        if (magnifierHit.item.name == GLOVE_JAR_INVENTORY_ITEM)
        {
            if (magnifierHit.colliderName == Lock.name)
            {
                SetState(State.Melting);
            }
        }
    }

    private void OnFlyFinished(GameObject flyingObject)
    {
        if (flyingObject == SprayCan)
        {
            // Compared by reference, so only the spray can finishes the chest.
            SetState(State.Finished);
        }
    }
}
