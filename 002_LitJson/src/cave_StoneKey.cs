/*
 * Vignette for the stone key with three states, NoKey, HasKey and Done, saved by name in
 * SceneState and restored on load. Using the key item while in NoKey moves to HasKey, which plays
 * the turn animation and sound and then moves itself on to Done. Done shows the key fully turned,
 * marks the tomb unlocked in chapter four's state and completes the vignette. The turningKey flag
 * stops the vignette from closing during the turn.
 */
using UnityEngine;
using System.Collections;

public class cave_StoneKey : VignetteRoot
{
	private const string STONE_KEY_SCENE_STATE	= "STONE_KEY_SCENE_STATE";

	private enum State
	{
		NoKey,
		HasKey,
		Done,
	}

	public InteractiveObject interactiveKey;
	public GameObject key;
	public Animation keyTurn;
	public AudioClip keyTurnSound;

	private State currentState;
	
	//Hack to not true animation being played
	bool turningKey = false;

	#region Overrides
	protected override void OnVignetteLoaded(SceneRoot curRoot)
	{
		base.OnVignetteLoaded(curRoot);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 63);
		SetState(GetStartState());
	}
	#endregion

	#region Scene Status
	private State GetStartState()
	{
		State startState	= State.NoKey;
		if (SceneState.hasKey(STONE_KEY_SCENE_STATE))
			startState	= SceneState.getValueAsEnum<State>(STONE_KEY_SCENE_STATE);
		return startState;
	}

	/// <summary>
	/// StartCoroutine runs each handler up to its first yield before Save, so the saved value is
	/// the state just set. HasKey saves again when it calls SetState(Done) at the end of its wait.
	/// </summary>
	private void SetState(State state)
	{
		currentState	= state;
		switch(currentState)
		{
		case State.NoKey:
			StartCoroutine(OnStateSetToNoKey());
			break;
		case State.HasKey:
			StartCoroutine(OnStateSetToHasKey());
			break;
		case State.Done:
			StartCoroutine(OnStateSetToDone());
			break;
		default:
			Debug.LogError(string.Format("Missing case for state={0}", currentState));
			break;
		}
		Save();
	}
	#endregion

	#region INputs
	public void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit)
	{
		if(magnifierHit.item.name == "in_tombstonekey")
		{
			if(currentState == State.NoKey)
				SetState(State.HasKey);
			else
				Debug.LogError(string.Format("Invalid operation for state={0}", currentState));
		}
	}
	#endregion

	#region Data
	void Save()
	{
		SceneState.AddObject(STONE_KEY_SCENE_STATE, currentState.ToString());
	}
	#endregion

	#region States Coroutine
	IEnumerator OnStateSetToNoKey()
	{
		if(interactiveKey!=null)
			interactiveKey.gameObject.SetActiveRecursively(true);
		else
			Debug.LogError("Interactive object is null when it should be assigned a value.");
		key.SetActiveRecursively(false);
		yield return null;
	}

	IEnumerator OnStateSetToHasKey()
	{
		if(interactiveKey!=null)
			interactiveKey.gameObject.SetActiveRecursively(false);
		turningKey = true;
		key.SetActiveRecursively(true);
		// Posing the clip at time 0 before Play makes the turn start from the unturned pose.
		keyTurn.gameObject.SampleAnimation(keyTurn.clip, 0);
		keyTurn.Play();
		AudioSource.PlayClipAtPoint(keyTurnSound, Vector3.zero);
		// The wait is the longer of the clip and the sound plus half a second; for example, a 2 s
		// clip and a 1.2 s sound give 2.5 s.
		yield return new WaitForSeconds(Mathf.Max(keyTurn.clip.length, keyTurnSound.length) + 0.5f);
		turningKey = false;
		SetState(State.Done);
		yield return null;
	}

	IEnumerator OnStateSetToDone()
	{
		if(interactiveKey!=null)
			interactiveKey.gameObject.SetActiveRecursively(false);
		key.SetActiveRecursively(true);
		// Sampling at the clip's end shows the key already turned, with no animation, when the
		// vignette is reopened in Done.
		keyTurn.gameObject.SampleAnimation(keyTurn.clip, keyTurn.clip.length);
		Chapter4.GetChapterSceneState().AddObject("UNLOCKED_TOMB", "true");
		Complete();
		yield return null;
	}
	#endregion

	#region Overrides
	protected override bool CanClose()
	{
		return !turningKey && !SceneObject.AreThereFlyingObjects(); //Hack since animations are stopping and rollbacking
	}
	#endregion
}
