/*
 * Runs the garden scene as a four-step state machine. It stays in PreGunk until a vignette
 * completes, then in PostGunk until an item is used on the gunk. Next comes Shooting, which plays
 * the statue and explosion animations and then moves itself to PostShooting. Each SetState call
 * starts that state's coroutine, which arranges the visible objects, and then saves the state name
 * and the cup and berry pickup flags, so a reload resumes at the same step. Cup and berry pickups
 * are tracked on their own through OnFlyFinished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class house_Garden : SceneRoot
{
	/// <summary>
	/// Each state is saved as the name that ToString gives, so the stored state strings are these
	/// names.
	/// </summary>
	enum State {PreGunk, PostGunk, Shooting, PostShooting}
	
	private State currentState;
	
	public GameObject measuringCup;
	public GameObject berries;
	public GameObject statueIntact;
	public GameObject statueBroken;
	public GameObject gunk;
	public GameObject explosion;
	
	public AudioClip blowgunSound;
	public AudioClip explosionSound;
	
	public const string MEASURING_CUP_PICKED_UP = "MEASURING_CUP_PICKED_UP";
	public const string BERRIES_PICKED_UP = "BERRIES_PICKED_UP";
	
	private bool berriesTaken;
	private bool cupTaken;
	
	public house_Garden()
	{
	}
	
	public VignetteShowButton toStatueButton;

	
	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded ();
		Load();
	}	
	
	
	private void Load()
	{
		// Only the presence of these keys matters. Save writes them only as "y" and never removes
		// them.
		berriesTaken = SceneState.hasKey(BERRIES_PICKED_UP);
		cupTaken = SceneState.hasKey(MEASURING_CUP_PICKED_UP);
		
		SetState(GetStartState());
	}
	
	private void Save()
	{
		SceneState.AddObject("SCENE_STATE", currentState.ToString());
		if (berriesTaken)
			SceneState.AddObject(BERRIES_PICKED_UP, "y");
		if (cupTaken)
			SceneState.AddObject(MEASURING_CUP_PICKED_UP, "y");
	}
	
	private State GetStartState()
	{
		// If no state has been saved, this is a first visit, so the scene starts at PreGunk.
		State startState = State.PreGunk;
		if (SceneState.hasKey("SCENE_STATE")) {
			startState = SceneState.getValueAsEnum<State>("SCENE_STATE");
		}
		return startState;
	}

	private void SetState(State state)
	{
		currentState = state;
		
		switch (currentState) {
		case State.PreGunk:
			StartCoroutine(OnStatePreGunk());
			break;
		case State.PostGunk:
			StartCoroutine(OnStatePostGunk());
			break;
		case State.Shooting:
			StartCoroutine(OnStateShooting());
			break;
		case State.PostShooting:
			StartCoroutine(OnStatePostShooting());
			break;
		default:
			Debug.Log("No case found for state = " + currentState.ToString());
			break;
		}
		// StartCoroutine has already run the state's coroutine up to its first yield, so the
		// objects are arranged before the state is saved. Because Shooting is saved, a reload
		// during it replays the whole explosion.
		Save();
	}
			
	private IEnumerator OnStatePreGunk() {
		Debug.Log("OnStatePreGunk() called");
		if (measuringCup != null) {
			// This reads the pickup keys directly rather than the cached bools, so an item shows
			// only if it was never recorded as taken.
			ComplexGuiUtilities.SetActiveRecursively(measuringCup, !SceneState.hasKey(MEASURING_CUP_PICKED_UP));
		}
		if (berries != null) {
			ComplexGuiUtilities.SetActiveRecursively(berries, !SceneState.hasKey(BERRIES_PICKED_UP));
		}
		
		ComplexGuiUtilities.SetActiveRecursively(statueIntact, true);
		ComplexGuiUtilities.SetChildrenActiveState(statueBroken, false, true);
		
		ComplexGuiUtilities.SetActiveRecursively(gunk, false);
		ComplexGuiUtilities.SetActiveRecursively(toStatueButton.gameObject, true);
		yield return null;
	}
	
	private IEnumerator OnStatePostGunk() {
		Debug.Log("OnStatePostGunk() called");
		if (measuringCup != null) {
			ComplexGuiUtilities.SetActiveRecursively(measuringCup, false);
		}
		if (berries != null) {
			ComplexGuiUtilities.SetActiveRecursively(berries, false);
		}
		
		ComplexGuiUtilities.SetActiveRecursively(statueIntact, true);
		ComplexGuiUtilities.SetChildrenActiveState(statueBroken, false, true);
		
		ComplexGuiUtilities.SetActiveRecursively(gunk, true);
		ComplexGuiUtilities.SetActiveRecursively(toStatueButton.gameObject, false);
		yield return null;
	}	
	
	private IEnumerator OnStateShooting() {
		Debug.Log("OnStateShooting() called");
		GUIController.Instance.IsActive = false;
		if (measuringCup != null) {
			ComplexGuiUtilities.SetActiveRecursively(measuringCup, false);
		}
		if (berries != null) {
			ComplexGuiUtilities.SetActiveRecursively(berries, false);
		}
		
		ComplexGuiUtilities.SetActiveRecursively(statueIntact, true);
		ComplexGuiUtilities.SetChildrenActiveState(statueBroken, false, true);
		
		ComplexGuiUtilities.SetActiveRecursively(gunk, true);
		ComplexGuiUtilities.SetActiveRecursively(toStatueButton.gameObject, false);
		
		// The clip played here belongs to statueIntact, whatever the variable name says.
		Animation statueBrokenAnimationPlayer = statueIntact.animation;
		statueBrokenAnimationPlayer.Play();
	
		// The explosion starts 2 seconds in, and the state moves on after a further full clip
		// length. For example, with a 3-second clip, PostShooting begins at 5 seconds.
		yield return new WaitForSeconds(2);
		explosion.animation.Play();
		yield return new WaitForSeconds(statueBrokenAnimationPlayer.clip.length);
		
		AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.THAT_WHICH_GOES_BOOM_IN_THE_NIGHT);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 22);

		// SetState saves PostShooting before the next line turns GUI input back on.
		SetState(State.PostShooting);
		GUIController.Instance.IsActive = true;
		yield return null;
	}
	
	private IEnumerator OnStatePostShooting() {
		Debug.Log("OnStatePostShooting() called");
		if (measuringCup != null) {
			ComplexGuiUtilities.SetActiveRecursively(measuringCup, false);
		}
		if (berries != null) {
			ComplexGuiUtilities.SetActiveRecursively(berries, false);
		}
		
		ComplexGuiUtilities.SetActiveRecursively(statueIntact, false);
		ComplexGuiUtilities.SetActiveRecursively(statueBroken, true);
		ComplexGuiUtilities.SetActiveRecursively(gunk, false);
		ComplexGuiUtilities.SetActiveRecursively(toStatueButton.gameObject, false);
		// This is recorded in the chapter state on every entry to PostShooting, reloads included.
		Chapter3.GetChapterSceneState().AddObject("STATUE_BLOWN_UP", "y");
		yield return null;
	}
	
	public override void OnSceneFadeInComplete ()
	{
		base.OnSceneFadeInComplete ();
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 42);
	}
	
	void OnFlyFinished(GameObject collectedItem) {
		// These are reference comparisons, so only the exact cup and berries objects count. Any
		// other flown item still triggers a Save with the flags unchanged.
		if (collectedItem == measuringCup) {
			cupTaken = true;
		}
		if (collectedItem == berries) {
			berriesTaken = true;
		}
		Save();
	}
	
	/// <summary>
	/// Completing any vignette sets PostGunk, whatever the vignette's name.
	/// </summary>
	protected override void OnCompleteVignette (string vignetteName)
	{
		base.OnCompleteVignette (vignetteName);
		SetState(State.PostGunk);
	}

	private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit) {
		// A held item is required, and the collider name must equal the gunk object's name.
		if (magnifierHit.item != null && gunk.name == magnifierHit.colliderName) {
			SetState(State.Shooting);
		}
	}
}
