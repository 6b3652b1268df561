/*
 * Runs a beach scene through four separate state machines: grass cutting, mail, bird and ladder.
 * Every input goes through SetState, which stores all four, sets which buttons are disabled,
 * redraws, and writes the states to SceneState as enum names so OnSceneLoaded can rebuild the
 * scene from them. Magnifier hits cut the grass, bring in the ladder or scare the bird away;
 * clicks show messages or an alert animation; the leash landing and the solved letter puzzle
 * advance cutting and mail.
 */
using UnityEngine;
using System.Collections;

public class beach_Airplane : SceneRoot 
{
	private const string BROKEN_WINDOW_MESSAGE = "I can't get in that way.";
	/// <summary>
	/// Picked at random by DisplayRandomString when the idle bird is clicked.
	/// </summary>
	private static readonly string[] BIRD_MESSAGES = new string[] { "He must be hungry.", "Ouch!" };
	
	private const string CUTTING_STATE = "cuttingState";
	private const string MAIL_STATE = "mailState";
	private const string BIRD_STATE = "birdState";
	private const string LADDER_STATE = "ladderState";
    
	public GameObject grassCutFirst;
	public GameObject grassCutSecond;
	public GameObject leash;
	public GameObject ladder;
	public GameObject ladderTextPopup;
	public GameObject window;
	public GameObject mailBoxMask;
	public GameObject bird;
	public Animation birdAlert;
	public Animation birdFlyAway;
	public ImageAnimator birdIdle;
	public InteractiveObject birdInteractive;
	public SceneChangeButton windowButton;
	public VignetteShowButton letterButton;
	public AudioClip cutSound;
	
	private CuttingState currentCutState;
	private MailState currentMailState;
	private BirdState currentBirdState;
	private LadderState currentLadderState;
	
	private enum BirdState
	{
		Idle,
		Alert,
		Fly,
		Gone
	}
	
	private enum CuttingState
	{
		NoneCut,
		OneCut,
		AllCut,
		LeashTaken
	}
	
	private enum LadderState
	{
		NotInScene,
		InScene
	}
	
	private enum MailState
	{
		NotTaken,
		Taken
	}
	
	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded();
		
		// Each missing key falls back to the first state of its enum.
		CuttingState cutState = CuttingState.NoneCut;
		if (SceneState.hasKey(CUTTING_STATE))
		{	
			cutState = SceneState.getValueAsEnum<CuttingState>(CUTTING_STATE);
		}
		
		MailState mailState = MailState.NotTaken;
		if (SceneState.hasKey(MAIL_STATE))
		{
			mailState = SceneState.getValueAsEnum<MailState>(MAIL_STATE);
		}
		
		BirdState birdState = BirdState.Idle;
		if (SceneState.hasKey(BIRD_STATE))
		{
			// The bird state will never be in the alert state, or the
			// fly away state because those states are never intended to
			// transition to another state.
			birdState = SceneState.getValueAsEnum<BirdState>(BIRD_STATE);
			// SetState saves Alert and Fly as soon as their animations begin, so a reload
			// mid-animation maps them to where the coroutine would have ended: Alert back to Idle,
			// Fly on to Gone.
			if (birdState == BirdState.Alert)
			{
				birdState = BirdState.Idle;
			}
			if (birdState == BirdState.Fly)
			{
				birdState = BirdState.Gone;
			}
		}
		
		LadderState ladderState = LadderState.NotInScene;
		if (SceneState.hasKey(LADDER_STATE))
		{
			ladderState = SceneState.getValueAsEnum<LadderState>(LADDER_STATE);
		}
		
		// A starting ladder state of InScene means that the player
		// has already clicked the window, and scene state has the 
		// ladder already in the scene.
		if (ladderState == LadderState.InScene)
		{
			Destroy(ladderTextPopup);
		}
		
		SetState(cutState, mailState, birdState, ladderState);
	}
	
	public override void OnSceneFadeInComplete()
	{
		base.OnSceneFadeInComplete();
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 18);
	}
	
	private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit)
	{
		// Hits are matched by collider name. UpdateCuttingDisplay shows grassCutFirst only in
		// NoneCut and grassCutSecond only in OneCut, so cutting advances NoneCut, OneCut, AllCut
		// in that order.
		if (magnifierHit.colliderName == grassCutFirst.name)
		{
			SetState(CuttingState.OneCut, currentMailState, currentBirdState, currentLadderState); 
			AudioSource.PlayClipAtPoint(cutSound, Vector3.zero);
		}
		else if (magnifierHit.colliderName == grassCutSecond.name)
		{
			SetState(CuttingState.AllCut, currentMailState, currentBirdState, currentLadderState);
			AudioSource.PlayClipAtPoint(cutSound, Vector3.zero);
		}
		else if (magnifierHit.colliderName == window.name)
		{
			// Examining the window brings in the ladder and removes its text popup for good.
			Destroy(ladderTextPopup);
			SetState(currentCutState, currentMailState, currentBirdState, LadderState.InScene);
		}
		else if (magnifierHit.colliderName == bird.name)
		{
			StartCoroutine(PlayBirdFly());
		}
	}
	
	private void OnGUIButtonClicked(GUIButton buttonClicked)
	{
		if (buttonClicked.gameObject == window)
		{
			// The message appears only while the ladder is absent.
			if (currentLadderState == LadderState.NotInScene)
			{
				HUD.Instance.DisplayPopupText(BROKEN_WINDOW_MESSAGE);
			}
		}
		else if (buttonClicked.gameObject == bird)
		{
			// Only an idle bird reacts, so clicks during the alert do not restart it.
			if (currentBirdState == BirdState.Idle)
			{
				StartCoroutine(PlayBirdAlert());
			}
		}
	}
	
	/// <summary>
	/// Holds Alert for the clip length, then returns to Idle; the other three states are read when
	/// it resumes, so changes made during the wait are kept.
	/// </summary>
	private IEnumerator PlayBirdAlert()
	{
		DisplayRandomString(BIRD_MESSAGES);
		SetState(currentCutState, currentMailState, BirdState.Alert, currentLadderState);
		yield return new WaitForSeconds(birdAlert.clip.length);
		SetState(currentCutState, currentMailState, BirdState.Idle, currentLadderState);
	}
	
	private IEnumerator PlayBirdFly()
	{
		SetState(currentCutState, currentMailState, BirdState.Fly, currentLadderState);
		yield return new WaitForSeconds(birdFlyAway.clip.length);
		SetState(currentCutState, currentMailState, BirdState.Gone, currentLadderState);
	}
	
	private void OnFlyFinished(GameObject objectFinishedFlying)
	{
		// The leash landing ends cutting; in LeashTaken UpdateCuttingDisplay hides both grass
		// objects and the leash.
		if (objectFinishedFlying == leash)
		{
			SetState(CuttingState.LeashTaken, currentMailState, currentBirdState, currentLadderState);
		}
	}
	
	/// <summary>
	/// LetterPuzzle sends OnPuzzleSolved to its parent scene when solved; besides taking the mail,
	/// this records COMPLETED_LETTER in the chapter's scene state.
	/// </summary>
	private void OnPuzzleSolved()
	{
		SetState(currentCutState, MailState.Taken, currentBirdState, currentLadderState);
		Chapter2.GetChapterSceneState().AddObject("COMPLETED_LETTER", true.ToString());
	}
	
	private void SetState(CuttingState cutState, MailState mailState, BirdState birdState, LadderState ladderState)
	{
		currentCutState = cutState;
		currentMailState = mailState;
		currentBirdState = birdState;
		currentLadderState = ladderState;
		
		// The window stays disabled once the cockpit scene holds COMPLETED_KEY or while no ladder
		// is in place; the letter works only after the bird is Gone, and the bird reacts only
		// while Idle.
		windowButton.disabled = StateManager.Instance.GetScene(Scene.beach_Cockpit.ToString()).hasKey(COMPLETED_KEY) || 
			ladderState == LadderState.NotInScene;
		letterButton.disabled = !(birdState == BirdState.Gone); 
		birdInteractive.disabled = !(birdState == BirdState.Idle);
		
		// Redraws before saving; every state change is persisted at once.
		UpdateDisplay();
		Serialize();
	}
	
	private void UpdateDisplay()
	{
		UpdateMailState();
		UpdateBirdDisplay();
		UpdateCuttingDisplay();
		UpdateLadderDisplay();
	}
	
	private void UpdateMailState()
	{
		mailBoxMask.SetActiveRecursively(currentMailState == MailState.NotTaken);
	}
	
	private void UpdateBirdDisplay()
	{
		// Alert
		if (currentBirdState == BirdState.Alert)
		{
			birdAlert.gameObject.SetActiveRecursively(true);
			birdAlert.Play();
		}
		else
		{
			birdAlert.Stop();
			birdAlert.gameObject.SetActiveRecursively(false);
		}
		
		// Fly Away
		if (currentBirdState == BirdState.Fly)
		{
			birdFlyAway.gameObject.SetActiveRecursively(true);
			birdFlyAway.Play();
		}
		else
		{
			birdFlyAway.Stop();
			birdFlyAway.gameObject.SetActiveRecursively(false);
		}
		
		// Idle
		if (currentBirdState == BirdState.Idle)
		{
			birdIdle.gameObject.SetActiveRecursively(true);
			birdIdle.isPlaying = true;
		}
		else
		{
			birdIdle.isPlaying = false;
			birdIdle.gameObject.SetActiveRecursively(false);
		}
	}
	
	private void UpdateCuttingDisplay()
	{
		bool noneCut = currentCutState == CuttingState.NoneCut;
		bool oneCut = currentCutState == CuttingState.OneCut;
		bool allCut = currentCutState == CuttingState.AllCut;
		
		grassCutFirst.SetActiveRecursively(noneCut);
		grassCutSecond.SetActiveRecursively(oneCut);
		if (leash != null)
		{
			leash.SetActiveRecursively(allCut);
		}
	}
	
	private void UpdateLadderDisplay()
	{
		ladder.SetActiveRecursively(currentLadderState == LadderState.InScene);
	}
	
	/// <summary>
	/// Stores enum names, which OnSceneLoaded parses back with getValueAsEnum.
	/// </summary>
	private void Serialize()
	{
		SceneState.AddObject(CUTTING_STATE, currentCutState.ToString());
		SceneState.AddObject(MAIL_STATE, currentMailState.ToString());
		SceneState.AddObject(BIRD_STATE, currentBirdState.ToString());
		SceneState.AddObject(LADDER_STATE, currentLadderState.ToString());
	}
	
	/// <summary>
	/// Random.Range with int bounds excludes the maximum, so with two messages the index is 0 or 1.
	/// </summary>
	private static void DisplayRandomString(string[] strings)
	{
		int index = Random.Range(0, strings.Length);
		string currentString = strings[index];
		HUD.Instance.DisplayPopupText(currentString);
	}
}
