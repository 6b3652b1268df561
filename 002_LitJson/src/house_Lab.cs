/*
 * Sets up the lab from scene and chapter flags. Whether the water was drained decides which tank
 * popups, sink and tap exist, and per-item pickup flags remove the knife, key and full cup once
 * they have been collected. The tap toggles running water, and its on/off state is saved. Using
 * the empty cup on the tap swaps it for a full cup that is collected automatically. The full flask
 * flies to the inventory when a vignette completes, or on load if the book vignette is done but
 * the flask is not yet recorded as collected.
 */
using System;
using System.Collections;
using UnityEngine;

public class house_Lab : SceneRoot
{
	private const string WATER_STATE = "WATER_STATE";
	private const string KEY_PICKUP = "KEY_PICKUP";
	private const string KNIFE_PICKUP = "KNIFE_PICKUP";
	private const string CUP_FILL = "CUP_FILL";
	private const string EMPTY_CUP_NAME = "in_cup_empty";
	private const string FULL_CUP_NAME = "in_cup_full";
	
	private const string FULL_FLASK_COLLECTED = "FULLY_FLASK_COLLECTED";
	private const string FILLED_WATER_MESSAGE = "I got the filtered water.";
	
	public GameObject water;
	public GameObject waterTap;
	
	public GameObject FullFlask;
	
	public MeshRenderer fullTankMesh;
	
	public TextPopupButton waterFull;
	public TextPopupButton waterEmpty;
	public TextPopupButton sink;
	
	public CollectibleInventoryItem fullCup;
	public CollectibleInventoryItem knife;
	public CollectibleInventoryItem key;
	
	private SceneState chapterSceneState;

	private bool waterOn;
	
	public AudioSource waterSound;
	
	protected override void OnSceneLoaded() {
		base.OnSceneLoaded();
		this.chapterSceneState = Chapter3.GetChapterSceneState();
		// The full cup stays hidden until the empty cup is used on the tap; pickUpCup then
		// activates it.
		fullCup.gameObject.active = false;
		if (chapterSceneState.activeObjects.ContainsKey("WATER_DRAINED")) {
			Destroy(waterEmpty.gameObject);
			waterFull.disabled = false;
			Destroy(sink.gameObject);
			waterTap.active = true;
			fullTankMesh.enabled = true;
		} else {
			waterEmpty.disabled = false;
			waterFull.disabled = true;
			waterTap.active = false;
			fullTankMesh.enabled = false;
		}
		
		// Water runs only when the saved value is exactly "on". A missing key means off, and
		// SetWaterTo then saves "off".
		SetWaterTo((this.SceneState.activeObjects.ContainsKey(WATER_STATE) && 
			this.SceneState.activeObjects[WATER_STATE] == "on"));
				
		if (this.SceneState.activeObjects.ContainsKey(KNIFE_PICKUP)) {
			Destroy(knife.gameObject);
		}
		
		if (this.SceneState.activeObjects.ContainsKey(KEY_PICKUP)) {
			Destroy(key.gameObject);
		}
		
		if (this.SceneState.activeObjects.ContainsKey(CUP_FILL)) {
			Destroy(fullCup.gameObject);
		}
		
		// There are three cases. If the book vignette is done and the flask not collected, the fly
		// is replayed. If the book is done and the flask collected, the flask is removed. If the
		// book is not done, the flask is hidden.
		if (HasVignetteBeenCompleted (Vignette.house_Book)) {
			if (!SceneState.hasKey(FULL_FLASK_COLLECTED)) {
				StartCoroutine(playFlaskFlyAnimation());
			} else {
				Destroy (FullFlask);
			}
			
		} else {
			FullFlask.SetActiveRecursively (false);
		}
	}
	
	public override void OnSceneFadeInComplete ()
	{
		base.OnSceneFadeInComplete ();
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 39);
	}
	
	private void OnGUIButtonClicked(GUIButton b) {
		if (b.name.StartsWith("waterTap")) {
			SetWaterTo(!waterOn);
		}
	}
	
	private void OnFlyFinished(object obj) {
		GameObject gameObject = ((GameObject)obj);
		// The else-if chain on name prefixes means the first matching prefix wins, so each fly
		// records at most one flag.
		if (gameObject.name.StartsWith(FULL_CUP_NAME)) {
			this.SceneState.AddObject(CUP_FILL, "y");
		} else if (gameObject.name.StartsWith("in_knife")) {
			this.SceneState.AddObject(KNIFE_PICKUP, "y");
		} else if (gameObject.name.StartsWith("in_walkwayKey")) {
			this.SceneState.AddObject(KEY_PICKUP, "y");
		} else if (gameObject.name.StartsWith("in_vial_full")) {
			this.SceneState.AddObject(FULL_FLASK_COLLECTED, "y");
		}
	}
	
	private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit) {
		if (magnifierHit.item.name == EMPTY_CUP_NAME && magnifierHit.colliderName == waterTap.name) {
			InventoryManager.Instance.RemoveItem(EMPTY_CUP_NAME, true);
			// A destroyed Unity object compares equal to null. After CUP_FILL has been recorded,
			// the full cup is destroyed on load, so a later fill only logs the warning.
			if (fullCup != null) {
				StartCoroutine(pickUpCup());
			} else {
				Debug.LogWarning("FullCup was already claimed, using EmptyCup again.");
			}
		}
	}
	
	private IEnumerator pickUpCup() {
		HUD.Instance.DisplayPopupText(FILLED_WATER_MESSAGE);
		// The cup is activated first, and the grab message is sent on the following frame.
		fullCup.gameObject.active = true; yield return null;
		fullCup.SendMessage("grabObject");		
	}
	
	protected override void OnCompleteVignette (string vignetteName)
	{
		base.OnCompleteVignette (vignetteName);
		
		// This runs for any completed vignette, not only the book.
		StartCoroutine(playFlaskFlyAnimation());
	}
	
	private IEnumerator playFlaskFlyAnimation() {
		FullFlask.SetActiveRecursively(true);
		yield return null;
		FullFlask.SendMessage("OnButtonClicked");
	}
	
	private void SetWaterTo(bool running) {
		water.active = running;
		if (running) {
			this.SceneState.AddObject(WATER_STATE, "on");
		} else {
			this.SceneState.AddObject(WATER_STATE, "off");
		}
		waterSound.mute = !running;
		
		
		waterOn = running;
		InteractiveObject waterInstanceObject = waterTap.GetComponent<InteractiveObject>();
		if (waterInstanceObject != null) {
			// The tap's interactive component is disabled while the water is off and enabled while
			// it runs.
			waterInstanceObject.disabled = !running;
		}
	}
}
