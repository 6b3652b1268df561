/*
 * Runs a strong box scene with four separate persisted states: the lid and tray, the note, and
 * whether the matches and the watch were picked up. Each state is read from SceneState on load,
 * changed by clicks or by collected items landing, and saved as its enum name. UpdateDisplay
 * reflects all four after each change. Collecting both the watch and the matches completes the
 * scene and returns to beach_Landing.
 */
using UnityEngine;

public class beach_StrongBox : SceneRoot {
	private const string STRONG_BOX_STATE = "STRONG_BOX_STATE";
	private const string STRONG_BOX_NOTE_SEEN = "STRONG_BOX_NOTE_SEEN";
	private const string STRONG_BOX_MATCHES_RETRIEVED = "STRONG_BOX_MATCHES_RETRIEVED";
	private const string STRONG_BOX_WATCH_RETREIVED = "STRONG_BOX_WATCH_RETREIVED";

	/// <summary>
	/// Advances from CLOSED to OPENED to TRAY_REMOVED, one step per click on the visible box
	/// object.
	/// </summary>
	enum StrongBoxState {
		CLOSED,
		OPENED,
		TRAY_REMOVED,
	};
	
	/// <summary>
	/// UNSEEN shows the note, WATCHING shows its popup, and SEEN shows neither.
	/// </summary>
	enum StrongBoxNoteSeenState {
		UNSEEN,
		WATCHING,
		SEEN,	
	};

	enum StrongBoxMatchesState {
		LEFT,
		PICKED_UP
	}

	enum StrongBoxWatchState {
		LEFT,
		PICKED_UP
	}
	
	public GameObject Closed;
	public GameObject OpenA;
	public GameObject Note;
	public GameObject Note_Popup;
	public GameObject Matches;
	public GameObject Watch;

	public AudioClip toolboxOpenSound;
	public AudioClip trayRemovedSound;

	StrongBoxState currentState;
	StrongBoxNoteSeenState noteState;
	StrongBoxMatchesState matchesState;
	StrongBoxWatchState watchState;

	protected override void  OnSceneLoaded() {
		base.OnSceneLoaded();
		
		currentState = SceneState.getValueAsEnum<StrongBoxState>(STRONG_BOX_STATE);
		noteState = SceneState.getValueAsEnum<StrongBoxNoteSeenState>(STRONG_BOX_NOTE_SEEN);
		matchesState = SceneState.getValueAsEnum<StrongBoxMatchesState>(STRONG_BOX_MATCHES_RETRIEVED);
		watchState = SceneState.getValueAsEnum<StrongBoxWatchState>(STRONG_BOX_WATCH_RETREIVED);

		UpdateDisplay();
	}
	
	
	/// <summary>
	/// In TRAY_REMOVED neither box object is shown; the watch and matches are optional and skipped
	/// when unassigned.
	/// </summary>
	private void UpdateDisplay()
	{
		Closed.SetActiveRecursively(currentState == StrongBoxState.CLOSED);
		OpenA.SetActiveRecursively(currentState == StrongBoxState.OPENED);
		Note.SetActiveRecursively(noteState == StrongBoxNoteSeenState.UNSEEN);
		Note_Popup.SetActiveRecursively(noteState == StrongBoxNoteSeenState.WATCHING);

		if (Watch != null) {
			Watch.SetActiveRecursively(watchState == StrongBoxWatchState.LEFT);
		}

		if (Matches != null) {
			Matches.SetActiveRecursively(matchesState == StrongBoxMatchesState.LEFT);
		}
	}

	/// <summary>
	/// Every click, even one that matches no object, saves and refreshes the display.
	/// </summary>
	void OnGUIButtonClicked(GUIButton buttonClicked)
	{
		
		if (buttonClicked.name == Closed.name)
		{
			AudioSource.PlayClipAtPoint(toolboxOpenSound, Vector3.zero);
			currentState = StrongBoxState.OPENED;
		}
		else if (buttonClicked.name == OpenA.name)
		{
			AudioSource.PlayClipAtPoint(trayRemovedSound, Vector3.zero);
			currentState = StrongBoxState.TRAY_REMOVED;
		}
		else if (buttonClicked.name == Note.name)
		{
			AudioSource.PlayClipAtPoint(Resources.Load("Sounds/Effects/item_pickup") as AudioClip, Vector3.zero);
			noteState = StrongBoxNoteSeenState.WATCHING;
		}
		else if (buttonClicked.name == Note_Popup.name)
		{
			noteState = StrongBoxNoteSeenState.SEEN;
		}
		
		Save();
		UpdateDisplay();
	}


	/// <summary>
	/// The completion check runs after any landing item, so it fires as soon as the second of the
	/// two is collected, in either order.
	/// </summary>
	private void OnFlyFinished(GameObject collectedItem) {
		if (collectedItem == Watch) {
			watchState = StrongBoxWatchState.PICKED_UP;
			Save();
			UpdateDisplay();
		} else if (collectedItem == Matches) {
			matchesState = StrongBoxMatchesState.PICKED_UP;
			Save();
			UpdateDisplay();
		}

		if (watchState == StrongBoxWatchState.PICKED_UP && matchesState == StrongBoxMatchesState.PICKED_UP) {
			PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 26);
			PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 28);
			OnCompleteScene();
			SceneManager.Instance.OnLoadScene(Scene.beach_Landing, false, true, true, Vignette.None, false, false);
		}
	}


	/// <summary>
	/// Stores each state as its enum name so getValueAsEnum can parse it back on the next load.
	/// </summary>
	void Save() {
		SceneState.AddObject(STRONG_BOX_STATE, currentState.ToString());
		SceneState.AddObject(STRONG_BOX_NOTE_SEEN, noteState.ToString());
		SceneState.AddObject(STRONG_BOX_MATCHES_RETRIEVED, matchesState.ToString());
		SceneState.AddObject(STRONG_BOX_WATCH_RETREIVED, watchState.ToString());
	}
}
