/*
 * Drives the HUD log book indicator. Load hides it unless the persistent log book is unlocked;
 * otherwise it shows the end state and plays the bookmark animation if the log was not opened
 * since the last addition. PlayLogEntry plays the entry animation and sound, ignoring repeat calls
 * while playingEntryAnimation is set, and OnAnimationFinish restores the end state and bookmark.
 */
using UnityEngine;

public class LogIndicator : MonoBehaviour 
{
	private const string ENTRY_ANIMATION_NAME = "logbook";
	
	/// <summary>
	/// Set in Awake, so the last instance to wake is the one returned.
	/// </summary>
	private static LogIndicator instance;
	public static LogIndicator Instance 
	{
		get { return instance; }
	}
	
	public ImageAnimator entryAnimator;
	
	public Animation bookmarkAnimation;
	
	public GameObject endState;
	
	public AudioClip entryClip;
	
	private bool playingEntryAnimation;
	
	void Awake()
	{
		instance = this;
	}

	public void Load()
	{
		if (PersistentLogBook.Instance != null && PersistentLogBook.Instance.IsLogUnlocked()) {
			ResetAnimation();
			
			if (!PersistentLogBook.Instance.WasOpenSinceLastAddition()) {
				bookmarkAnimation.Play();
			}
		}
		else {
			gameObject.SetActiveRecursively(false);
		}
	}
	
	public void PlayLogEntry()
	{	
		if (!playingEntryAnimation)
		{
			gameObject.active = true;
			OnAnimationStart();
		}
	}
	
	public void PlayLogBookFlyInAnimation() {
		Object prefab = Resources.Load("prefabs/Logbook/bigLogbook");
		GameObject.Instantiate(prefab);
	}
	
	private void OnAnimationStart()
	{
		playingEntryAnimation = true;
		endState.SetActiveRecursively(false);
		entryAnimator.gameObject.SetActiveRecursively(true);
		entryAnimator.OnPlayAnimation(ENTRY_ANIMATION_NAME);
		AudioSource.PlayClipAtPoint(entryClip, Vector3.zero);
	}
	
	private void OnAnimationFinish()
	{
		ResetAnimation();
		
		bookmarkAnimation.gameObject.SetActiveRecursively(true);
		bookmarkAnimation.Play();
	}
	
	private void ResetAnimation()
	{
		playingEntryAnimation = false;
		entryAnimator.gameObject.SetActiveRecursively(false);
		endState.SetActiveRecursively(true);
	}
}
