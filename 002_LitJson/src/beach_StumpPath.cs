/*
 * Restores a path scene one frame after load: a collected ladder or badge is destroyed, and the
 * door is shown open or closed from saved keys. Dropping an item on the door opens it and saves
 * that. Landing ladder or badge objects record their collection. The closed-door text popup
 * depends on whether the beach key is in the inventory.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class beach_StumpPath : SceneRoot {
	private const string COLLECTED_LADDER = "COLLECTED_LADDER";
	private const string COLLECTED_BADGE = "COLLECTED_BADGE";
	private const string OPENED_DOOR = "OPENED_DOOR";
	
	public InteractiveObject interacticeDoor;
	public GameObject openDoor;
	public SceneChangeButton toHouseButton;
	public TextPopupButton couplesDoorWithOutKey;
	public TextPopupButton couplesDoorWithKey;
	public GameObject Ladder;
	public GameObject HiddenExpeditionBadge;
	public GameObject doorKnockPlayingDoor;

	public AudioClip DoorOpenSound;
	public List<AudioClip> CrabSkitterSounds;

	protected override void OnSceneLoaded() {
		base.OnSceneLoaded();
		StartCoroutine(DelayLoad());
	}

	private IEnumerator DelayLoad() {
		yield return null; // Wait a frame for everything to settle down.

		// Only the presence of each key is checked; the stored "Y" is never read.
		if (SceneState.hasKey(COLLECTED_LADDER)) {
			Destroy(Ladder);
		}
		
		if (SceneState.hasKey(COLLECTED_BADGE)) {
			Destroy(HiddenExpeditionBadge);
		}
		
		SetDoor(SceneState.hasKey(OPENED_DOOR));
	}
	
	public override void OnSceneFadeInComplete()
	{
		base.OnSceneFadeInComplete();

		// Runs on every fade-in, not only the first.
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 19);
    }

	
	private void OnFlyFinished(GameObject objectFinishedFlying) {
		if (objectFinishedFlying == Ladder) {
			SceneState.AddObject(COLLECTED_LADDER, "Y");
		}
		if (objectFinishedFlying == HiddenExpeditionBadge) {
			SceneState.AddObject(COLLECTED_BADGE, "Y");
			PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 20);

		}
	}

	private void OnGuiButtonClicked(GUIButton buttonClicked) {

	}

	private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit) {
		// Only an item dropped on the door opens it.
		if (magnifierHit.item != null && interacticeDoor.name == magnifierHit.colliderName) {
			SceneState.AddObject(OPENED_DOOR, "Y");		
			AudioSource.PlayClipAtPoint(DoorOpenSound, Vector3.zero);	
			SetDoor(true);
		}
	}

	/// <summary>
	/// While closed, exactly one of the two popups shows, chosen by the beach key; once open, only
	/// the open door remains.
	/// </summary>
	void SetDoor(bool isOpen) {
		bool hasKey = InventoryManager.Instance.HasItem("in_keyBeach");

		interacticeDoor.gameObject.SetActiveRecursively(!isOpen);
		openDoor.SetActiveRecursively(isOpen);
		couplesDoorWithOutKey.gameObject.SetActiveRecursively(!isOpen && !hasKey);
		couplesDoorWithKey.gameObject.SetActiveRecursively(!isOpen && hasKey);
	}
}
