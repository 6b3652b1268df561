/*
 * Tracks whether the hallway key and piece have been picked up and whether the lab door is open,
 * and shows or hides objects to match. The two pickup flags are saved as "t" or "f" strings. The
 * door state comes from the chapter's COMPLETED_WINDOW value and is only read here, never saved.
 */
using UnityEngine;

public class house_Hallway : SceneRoot
{
	private const string TOOK_KEY_KEY = "tookKeyKey";
	private const string TOOK_PIECE_KEY = "tookPieceKey";
	
	private bool tookKey;
	private bool tookPiece;
	private bool doorOpen;
	
	public GameObject key;
	public GameObject piece;
	public GameObject openDoor;
	public GameObject closedDoor;
	public GameObject toLabButton;
	public GameObject toLabTextPopUp;
	
	protected override void OnSceneLoaded ()
	{
		base.OnSceneLoaded ();
		tookKey = TryGetValueFromFile(this.SceneState, TOOK_KEY_KEY);
		tookPiece = TryGetValueFromFile(this.SceneState, TOOK_PIECE_KEY);
		doorOpen = TryGetValueFromFile(Chapter3.GetChapterSceneState(), "COMPLETED_WINDOW");
		SetState(tookKey, tookPiece, doorOpen);
	}
	
	public override void OnSceneFadeInComplete ()
	{
		base.OnSceneFadeInComplete ();
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 37);
	}
	
	
	private bool TryGetValueFromFile(SceneState sceneState, string key) {
		bool value = false;
		if (sceneState.hasKey(key)) {
			// Only the first character is checked: "t" from BoolToString reads as true and "f"
			// reads as false.
			value = sceneState.getValue(key)[0] == 't';
		}
		return value;
	}
	
	public void OnFlyFinished(GameObject gameObject) {
		// Only the flag for the collected item changes; the other two keep their current values.
		if (gameObject == key.gameObject) {
			SetState(true, tookPiece, doorOpen);
		} else if (gameObject == piece.gameObject) {
			SetState(tookKey, true, doorOpen);
		}
	}
	
	private void SetState(bool tookKey, bool tookPiece, bool doorOpen) {
		this.tookKey = tookKey;
		this.tookPiece = tookPiece;
		this.doorOpen = doorOpen;
		Save();
		// The lab button and the text popup are mutually exclusive: one is active exactly when the
		// other is not.
		toLabButton.SetActiveRecursively(doorOpen);
		toLabTextPopUp.SetActiveRecursively(!doorOpen);
		UpdateDisplay();
	}
	
	private void Save() {
		this.SceneState.AddObject(TOOK_KEY_KEY, BoolToString(tookKey));
		this.SceneState.AddObject(TOOK_PIECE_KEY, BoolToString(tookPiece));
	}
	
	private void UpdateDisplay() {
		if (key != null) {
			key.SetActiveRecursively(!tookKey);
		}
		if (piece != null) {
			piece.SetActiveRecursively(!tookPiece);
		}
		openDoor.SetActiveRecursively(doorOpen);
		closedDoor.SetActiveRecursively(!doorOpen);
	}
	
	private static string BoolToString(bool b) {
		string str;
		if (b) {
			str = "t";
		} else {
			str = "f";
		}
		return str;
	}
}
