/*
 * Drives a hide-and-seek scene as a four-state machine saved to scene state. It starts in Seeking,
 * moves to ClosedDoor when the category search finishes, to OpenDoor after the door-open
 * animation, and to Done when the key is collected. SetState stores the state and starts the
 * matching setup coroutine. On load the saved state is re-entered, so each setup must rebuild the
 * door and key from scratch. Done completes the scene and loads the hallway.
 */
using UnityEngine;
using System.Collections;

public class cave_PortriatKey : CategoryFindAndSeekScene {
	const string SCENE_STATE = "SCENE_STATE";
	const string DOOR_OPEN_ANIMATION = "doorOpen";
	const string DOOR_WIGGLE_ANIMATION = "doorWiggle";
	
	State currentState = State.Seeking;
	
	public CollectibleInventoryItem key;
	public GUIButton doorButton;
	public Animation doorAnimation;
	public AudioClip doorOpenSound;
	public AudioClip puzzleCompleteSound;
	
	private enum State {
		Seeking,
		ClosedDoor,
		OpenDoor,
		Done,
	}
	
	protected override void OnSceneLoaded() {
		base.OnSceneLoaded();
		SetState (GetStartState());
	}
	
	private State GetStartState() {
		State startState = State.Seeking;
		if (this.SceneState.hasKey( cave_PortriatKey.SCENE_STATE ) == true) {
			// A saved ClosedDoor replays the door-open animation, while a saved OpenDoor skips it.
			startState =  this.SceneState.getValueAsEnum<State>( cave_PortriatKey.SCENE_STATE );
		}
		return startState;
	}
	
	#region Handlers
	public void CategoryFindAndSeekFinished() {
		if (this.currentState == State.Seeking) {
			SetState (State.ClosedDoor);
		}
	}
	
	public void OnGUIButtonPressed(GUIButton button) {
		// The door wiggles only while seeking; presses in later states are ignored.
		if (button == this.doorButton && this.currentState == State.Seeking) {
			WiggleDoor();
		}
	}
	
	#endregion
	
	#region Animations
	private void WiggleDoor() {
		// Skipping while any clip plays stops a wiggle from restarting itself or cutting into the
		// open animation.
		if (this.doorAnimation.isPlaying == false) {
			this.doorAnimation.Play (cave_PortriatKey.DOOR_WIGGLE_ANIMATION);
		}
	}
	
	IEnumerator OpenDoor() {
		this.doorAnimation.Play (cave_PortriatKey.DOOR_OPEN_ANIMATION);
		AudioSource.PlayClipAtPoint( this.doorOpenSound, Vector3.zero );
		// Waits for the length of the doorOpen clip before moving to OpenDoor, which SetState then
		// saves.
		yield return new WaitForSeconds( this.doorAnimation[cave_PortriatKey.DOOR_OPEN_ANIMATION].length );
		SetState(State.OpenDoor);
	}
	#endregion
	
	#region Events
	void CollectibleInventoryItemFlyStarted( SceneObject itemClicked ) {
		if (itemClicked.gameObject == this.key.gameObject) {
			HUD.Instance.SetForceHintObject( null );
		}
	}
	
	public void OnFlyFinished(GameObject item) {
		if (item == this.key.gameObject) {
			SetState(State.Done);
		}
	}
	#endregion
	
	#region State
	void SetState(State state) {
		this.currentState = state;
		switch (this.currentState) {
		case State.Seeking:
			StartCoroutine( OnSetSceneToSeeking() );
			break;
		case State.ClosedDoor:
			StartCoroutine( OnSetSceneToClosedDoor() );
			break;
		case State.OpenDoor:
			StartCoroutine( OnSetSceneToOpenDoor() );
			break;
		case State.Done:
			StartCoroutine( OnSetSceneToDone() );
			break;
		default:
			Debug.LogError( string.Format("Missing case for {0}", this.currentState));
			break;
		}
		// The state is saved as its enum name, which GetStartState reads back through
		// getValueAsEnum on the next load.
		Save ();
	}
	
	IEnumerator OnSetSceneToSeeking() {
		SetDoorToClose();
		SetKey(false);
		yield return null;
	}
	
	IEnumerator OnSetSceneToClosedDoor() {
		DisplayMessage();
		SetDoorToClose();
		SetKey (true);
		HUD.Instance.SetForceHintObject( key );
		StartCoroutine (OpenDoor ());
		yield return null;
	}
	
	IEnumerator OnSetSceneToOpenDoor() {
		DisplayMessage();
		SetDoorToOpen ();
		SetKey(true);
		HUD.Instance.SetForceHintObject( key );
		yield return null;
	}
	
	IEnumerator OnSetSceneToDone() {
		SetDoorToOpen();
		SetKey (false);
		// If Done was saved, a reload runs this again, completing the scene and leaving at once.
		OnCompleteScene();
		
		AudioSource.PlayClipAtPoint( this.puzzleCompleteSound, Vector3.zero );
		
		SceneManager.Instance.OnLoadScene( Scene.cave_Hallway, false, true, true, Vignette.None, false, false );
		yield return null;
	}
	#endregion
	
	#region Helpers
	void SetDoorToClose() {
		this.doorButton.gameObject.SetActiveRecursively( true );
		// Samples the open clip at time 0 to put the door back in its closed pose.
		this.doorAnimation.gameObject.SampleAnimation( this.doorAnimation[cave_PortriatKey.DOOR_OPEN_ANIMATION].clip, 0.0f );
	}
	
	void SetDoorToOpen() {
		this.doorButton.gameObject.SetActiveRecursively( false );
	}
	
	void SetKey(bool enabled) {
		// The null guard lets a scene without a key skip the toggling.
		if (this.key != null) {
			this.key.gameObject.SetActiveRecursively(enabled);
		}
	}
	
	void DisplayMessage() {
		HUD.Instance.SetSpecialMessage( "Collect the Hidden Key");
	}
	
	void Save() {
		this.SceneState.AddObject( cave_PortriatKey.SCENE_STATE, this.currentState.ToString() );
	}
	#endregion
}
