/*
 * Runs the final penthouse scene as a saved state machine. Delia is carried to the plane, an intro
 * video plays, the lever zaps Gideon, a fall video plays, and the leave button then plays the
 * ending video and loads the credits. SetState stores each state and starts a coroutine that
 * either sets which objects are visible or plays a video. The video states advance by themselves
 * when playback ends, and the magnifier callback and button presses trigger the other steps. On
 * load, the saved state is restored and its video preloaded.
 */
using UnityEngine;
using System.Collections;

public class power_Penthouse : SceneRoot 
{
	private const string PUT_DELIA_IN_PLANE_MESSAGE = "Delia has been knocked unconscious! She doesn't look hurt though.";
	
	// NOTE: STATE CANNOT BE CHANGED WITHOUT HAVING A STATE MIGRATION PATH
	private enum State
	{
		/// <summary>
		/// Save stores the member name as a string, and GetStartState reads it back by key.
		/// </summary>
		PutDeliaInPlane,
		GideonIntro,	// video
		ZapGideon,
		GideonFall,	// video
		Leave,
		/// <summary>
		/// SetState never receives Credits; PlayMovie handles it and saves Leave in its place.
		/// </summary>
		Credits		// video
	}
	private const string SCENE_STATE_KEY = "SCENE_STATE_KEY";
	
	/// <summary>
	/// This is the state a scene without any saved value starts from.
	/// </summary>
	private State currentState = State.PutDeliaInPlane;
	
	// Scene Specific State 
	public	GameObject	sceneObjectMagnifierPrefab;
	
	public GameObject 	deliaOnGround;
	public GameObject 	deliaInPlane;
	public Collider 	deliaPlaneTarget;
	public Collider 	leverCollider;
	public GameObject 	gideon;
	public GameObject 	biocoilOnGround;
	public GameObject 	leverUp;
	public GameObject 	leverDown;
	public GameObject 	leaveSceneButton;
	public TextPopupButton biocoilPopUp;
	public TextPopupButton gideonPopUp;
	public TextPopupButton leverPopUp;
	public TextPopupButton screenPopUp;
	
	public AmbiencePlayer generalBackgroundAmbience;
	public AmbiencePlayer gideonBackgroundAmbience;
	
	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded();
		
		State startState = GetStartState();
    
    	// Preloads the video the loaded state plays or will play next, before SetState can start it,
    	// so a resumed save can still play its cutscene.
    	precacheVideoForState(startState);
		SetState(startState);
		
		// Only ZapGideon uses Gideon's ambience; every other restored state uses the general one.
		if(currentState == State.ZapGideon)
			SoundManager.Instance.SetAmbientSoundSet(gideonBackgroundAmbience);
		else
			SoundManager.Instance.SetAmbientSoundSet(generalBackgroundAmbience);
	}
	
	private State GetStartState()
	{
		State startState = State.PutDeliaInPlane;

		// With no saved key, the scene starts from the beginning at PutDeliaInPlane.
		if(this.SceneState.hasKey(SCENE_STATE_KEY))
		{
			startState = this.SceneState.getValueAsEnum<State>(SCENE_STATE_KEY);
		}		
		return startState;
	}
	
	private void SetState(State state)
	{		
		currentState = state;
		
		switch(currentState)
		{
		case State.PutDeliaInPlane:
			StartCoroutine(OnSceneSetPutDeliaInPlane());
			break;			
		case State.GideonIntro:
			// A video state names its successor, and PlayMovie enters that state when the video
			// ends.
			StartCoroutine(PlayMovie(State.ZapGideon));
			break;			
		case State.ZapGideon:
			StartCoroutine(OnSceneSetZapGideon());
			break;			
		case State.GideonFall:
			StartCoroutine(PlayMovie(State.Leave));
			break;			
		case State.Leave:
			StartCoroutine(OnSceneSetLeave());
			break;
		default:
			Debug.LogError(string.Format("Missing State for case {0}", currentState));
			break;
		}
		
		// Video states are saved too, so quitting during a video replays that video on the next
		// load.
		Save();
	}
	
	private IEnumerator PlayMovie(State nextState)
	{					
		if(nextState == State.ZapGideon)
		{
			Debug.Log("Setting up translation for gideon");
			
			// The three arrays match by index: the first subtitle appears at 10.0 and stays for
			// 8.5, the second appears at 19.0 and stays for 9.5.
			double[] listOfTimes = new double[] {10.0, 19.0, 28.0};
			double[] listOfDisplayTimes = new double[] {8.5, 9.5, 8.0};			
			string[] listOfMessages = new string[] 
			{
				LanguageManager.Instance.GetTranslation("To answer your earlier question.  No one has heard of the islands, because no one has ever gotten out alive."),
				LanguageManager.Instance.GetTranslation("Long life comes at a price!  The Da Vinci Node prevents us from leaving."),
				LanguageManager.Instance.GetTranslation("Welcome to your new home...")	
			}; 			
			Color[] colours = new Color[] { Color.white, Color.white, Color.white };			
			
			yield return StartCoroutine(Bootloader.Instance.playPrecachedVideo(false, listOfTimes, listOfDisplayTimes, listOfMessages, colours));			
		}
		else if(nextState == State.Credits)
		{
			Debug.Log("Setting up translation for leaving video");
			
			double[] listOfTimes = new double[] {22.0, 30.0};
			double[] listOfDisplayTimes = new double[] {6.0, 2.0};			
			string[] listOfMessages = new string[] 
			{
				LanguageManager.Instance.GetTranslation("Keep Out"),				
				LanguageManager.Instance.GetTranslation("To Be Continued")
			}; 			
			Color[] colours = new Color[] { Color.white, Color.white };			
			
			yield return StartCoroutine(Bootloader.Instance.playPrecachedVideo(false, listOfTimes, listOfDisplayTimes, listOfMessages, colours));
			
		}
		else
		{
			// default case for videos without special end game messages
			yield return StartCoroutine(Bootloader.Instance.playPrecachedVideo(false));					
		}
		
		// Credits does not go back through SetState; its state is written further down instead.
		if(nextState != State.Credits)
			SetState(nextState);

		yield return new WaitForSeconds(0.1f);
		Bootloader.Instance.deletePrecahcedVideo(false);	
		
		if(nextState == State.ZapGideon)
			SoundManager.Instance.SetAmbientSoundSet(gideonBackgroundAmbience);
		else
			SoundManager.Instance.SetAmbientSoundSet(generalBackgroundAmbience);
		
		// This preloads the video for the state just entered, for example end_gideonFalls for
		// ZapGideon, so the lever press has it ready.
		precacheVideoForState(nextState);
		
		if(nextState == State.Credits)
		{
			// This starts the next chapter and marks Chapter5 complete, then saves Leave, so a
			// reload shows the leave layout and not the credits.
			StateManager.Instance.StartNextChapter();
			Chapter5.GetChapterSceneState().AddObject("COMPLETE", true.ToString());
			currentState = State.Leave;
			
			StateManager.Instance.GetScene(SceneManager.Instance.currentScene.ToString()).AddObject(SCENE_STATE_KEY, currentState.ToString());
		}
		
		yield return null;
	}
	
    private void precacheVideoForState(State nextState)
    {
        switch (nextState)
        {
            // PutDeliaInPlane also preloads the rises video, since GideonIntro plays it right
            // after Delia is placed.
            case State.GideonIntro:
            case State.PutDeliaInPlane:
                Bootloader.Instance.precacheVideo("end_gideonRises");        
                break;
            case State.GideonFall:
            case State.ZapGideon:
                Bootloader.Instance.precacheVideo("end_gideonFalls");        
                break;
            // Credits has no case here, because it plays a video that the Leave state preloaded.
            case State.Leave:
                Bootloader.Instance.precacheVideo("endgame_short");
                break;
        }   
    }
    
	private IEnumerator OnSceneSetPutDeliaInPlane()
	{
		// The message shows each time this state is entered, including when a saved game resumes
		// here.
		HUD.Instance.DisplayPopupText(PUT_DELIA_IN_PLANE_MESSAGE);
		
		// In this layout Delia lies on the ground with the plane target active, and the lever
		// collider is off, so the lever can't be used yet.
		deliaOnGround.SetActiveRecursively(true);
		deliaInPlane.SetActiveRecursively(false);
		deliaPlaneTarget.gameObject.SetActiveRecursively(true);
		leverCollider.gameObject.SetActiveRecursively(false);
		gideon.SetActiveRecursively(false);
		biocoilOnGround.SetActiveRecursively(true);
		leverDown.SetActiveRecursively(true);
		leverUp.SetActiveRecursively(false);
		leaveSceneButton.SetActiveRecursively(false);
		
		biocoilPopUp.gameObject.SetActiveRecursively(true);
		gideonPopUp.gameObject.SetActiveRecursively(false);
		leverPopUp.gameObject.SetActiveRecursively(true);
		screenPopUp.gameObject.SetActiveRecursively(true);			
		
		yield return null;
	}
	
	private IEnumerator OnSceneSetZapGideon()
	{
		deliaOnGround.SetActiveRecursively(false);
		deliaInPlane.SetActiveRecursively(true);
		deliaPlaneTarget.gameObject.SetActiveRecursively(false);
		// Enabling the lever collider here is what lets a press move the scene on to GideonFall.
		leverCollider.gameObject.SetActiveRecursively(true);
		gideon.SetActiveRecursively(true);
		biocoilOnGround.SetActiveRecursively(false);
		leverDown.SetActiveRecursively(true);
		leverUp.SetActiveRecursively(false);
		leaveSceneButton.SetActiveRecursively(false);
		
		biocoilPopUp.gameObject.SetActiveRecursively(false);
		gideonPopUp.gameObject.SetActiveRecursively(true);
		leverPopUp.gameObject.SetActiveRecursively(false);
		screenPopUp.gameObject.SetActiveRecursively(false);	
		
		yield return null;
	}

	private IEnumerator OnSceneSetLeave()
	{
		deliaOnGround.SetActiveRecursively(false);
		deliaInPlane.SetActiveRecursively(true);
		deliaPlaneTarget.gameObject.SetActiveRecursively(false);
		leverCollider.gameObject.SetActiveRecursively(false);
		gideon.SetActiveRecursively(false);
		biocoilOnGround.SetActiveRecursively(false);
		leverDown.SetActiveRecursively(false);
		// The lever shows up and the leave button appears; nothing else in this layout can be
		// used.
		leverUp.SetActiveRecursively(true);
		leaveSceneButton.SetActiveRecursively(true);
		
		biocoilPopUp.gameObject.SetActiveRecursively(false);
		gideonPopUp.gameObject.SetActiveRecursively(false);
		leverPopUp.gameObject.SetActiveRecursively(false);
		screenPopUp.gameObject.SetActiveRecursively(false);	
		
		yield return null;
	}
	
	private void Save()
	{
		SceneState.AddObject(SCENE_STATE_KEY, currentState.ToString());
	}
	
	#region Event Handling	
	public void OnGUIButtonPressed(GUIButton b)
	{
		// The pressed button is identified by comparing its game object with the scene's
		// references.
		if(b.gameObject == deliaOnGround)
		{
			GrabDelia();			
		}
		else if(b.gameObject == leverCollider.gameObject)
		{			
			// The lever goes straight to the GideonFall video, which then enters Leave.
			SetState(State.GideonFall);
		}
		else if(b.gameObject == leaveSceneButton)
		{
			StartCoroutine(handleEndgame());
		}		
	}
	
	private IEnumerator handleEndgame()
	{		
		// The credits video and its bookkeeping finish before EndCredits loads with
		// destroyEverything set.
		yield return StartCoroutine(PlayMovie(State.Credits));	
		SceneManager.Instance.OnLoadScene(Scene.EndCredits, true, false, false);
	}
	
	private void GrabDelia()
	{
		// The parent's position is handed to the magnifier as the place the flight starts from.
		Vector3 originalPositionVector = deliaOnGround.transform.parent.position;
		
		GameObject clone = (GameObject)GameObject.Instantiate(sceneObjectMagnifierPrefab);
		SceneObjectMagnifier script = clone.GetComponent<SceneObjectMagnifier>();
		// The magnifier flies Delia to the plane target and reports back through
		// OnSceneMagnifierFinish.
		script.Init(deliaOnGround, deliaPlaneTarget.gameObject, false);
		script.SetOriginalPositionOffsets(originalPositionVector);	
		script.SetFlySpeedFactor(2.5f);	
	}
	
	public void OnSceneMagnifierFinish(GameObject heldItem)
	{			
		// Only a finished flight with Delia moves the state on; any other held item is ignored.
		if(heldItem == deliaOnGround)
		{			
			SetState(State.GideonIntro);
		}
	}
	#endregion
}
