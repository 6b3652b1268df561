/*
 * Runs the lever puzzle. Inserting the walkway key shows the key and light for the current dial
 * position, and turning the dial changes which pair is shown. Pulling the lever wins only when the
 * key is inserted and the dial is at position 1. A win records WATER_DRAINED in the chapter state,
 * plays the drain animation and completes the vignette; a wrong pull lets the lever spring back.
 * The dial position is saved as KEY_INDEX, and hints take the player through insert, turn and
 * pull.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class house_Lever : VignetteRoot
{
	private const string KEY_INDEX = "KEY_INDEX";
	private const string KEY = "in_walkwayKey";
	private const string WATER_DRAINING_MESSAGE = "The water drained to somewhere.";
	
	public GameObject dial;
	/// <summary>
	/// These are parallel arrays indexed by dial position. keyStates must be at least as long as
	/// lightStates, because the loops iterate over lightStates' length.
	/// </summary>
	public GameObject [] keyStates;
	public GameObject [] lightStates;
	public GameObject leverIdle;
	public GameObject leverPulled;
	public ImageAnimator drainWater;
	public TextPopupButton keyHole;
	
	private int index;
	private bool keyUsed;
	
	private SceneState chapterSceneState;

	public AudioClip leverPullSound;
	public AudioClip keyInsertedSound;
	public AudioClip keyRotatedSound;
	public AudioClip leverPulledCorrectSound;
	
	private bool playedTutorial;
	
	private static string[] NO_KEY_MESSAGES = new string[] {"There is a slot for a key.",
		"I need to find the key somewhere else."};
	
	protected override void OnVignetteLoaded (SceneRoot curRoot)
	{
		base.OnVignetteLoaded (curRoot);
		drainWater.HoldFrame("water", 0);
		// Auto-complete sets position 1, hides the other positions, inserts the key and then pulls
		// the lever.
		if (CheatSystem.Instance.AutoCompletePuzzles) {
			index = 1;
			for (int i = 0; i < lightStates.Length; i++) {
				if (i == index) {
					continue;
				}
				keyStates[i].active = false;
				lightStates[i].active = false;
			}
			DoKeyInsert();
			if (InventoryManager.Instance.inventoryState.HasItem(KEY)) {
				InventoryManager.Instance.RemoveItem(KEY, true);
			}
			keyStates[index].active = true;
			lightStates[index].active = true;
			
			StartCoroutine(PullLever());
		} else {
			Load();
		}
		PersistentLogBook.Instance.Unlock (PersistentLogBook.Tab.Entry, 36);
	}
	
	private void Load() {
		leverPulled.active = false;
		index = 0;
		// A saved KEY_INDEX is taken to mean the key is already inserted, so the keyhole is
		// removed and only the saved position's pair is left alone.
		if (this.SceneState.activeObjects.ContainsKey(KEY_INDEX)) {
			// This reads back the decimal string that Save writes; for example, "2" gives index 2.
			index = Convert.ToInt32(this.SceneState.activeObjects[KEY_INDEX]);
			for (int i = 0; i < lightStates.Length; i++) {
				if (i == index) {
					continue;
				}
				keyStates[i].active = false;
				lightStates[i].active = false;
			}
			if (keyHole != null) {
				Destroy(keyHole.gameObject);
			}
			keyUsed = true;
		} else {
			for (int i = 0; i < lightStates.Length; i++) {
				keyStates[i].active = false;
				lightStates[i].active = false;
			}
		}
	}
	
	private void Save() {
		this.SceneState.AddObject(KEY_INDEX, index.ToString());
	}
	
	private void TumblerValueChanged(GUITumbler.GUITumblerEvent tumblerEvent) {
		if (tumblerEvent.tumblerChanged == leverIdle) {
			StartCoroutine(PullLever());
		}
		else if (tumblerEvent.tumblerChanged == dial) {
			AudioSource.PlayClipAtPoint(keyRotatedSound, Vector3.zero);
			// The previous position's pair is switched off before the new position's pair is
			// shown.
			keyStates[index].active = false;
			lightStates[index].active = false;
			index = tumblerEvent.newValue;
			keyStates[index].active = true;
			lightStates[index].active = true;
			Save();
		}
	}

	public void TumblerValueSet(GUITumbler.GUITumblerEvent tumblerEvent) {
		// The dial tutorial plays the first time the dial is set. The flag is not saved, so it
		// plays again on each load.
		if (tumblerEvent.tumblerChanged == dial && !this.playedTutorial) {
			GestureStacker.Transition(GestureType.House_Lever_Lever);
			this.playedTutorial = true;
		}
	}

	private IEnumerator PullLever() {
		yield return null;
		AudioSource.PlayClipAtPoint(leverPullSound, Vector3.zero);
		leverIdle.active = false;
		leverPulled.active = true;
		if (CheckWin()) {
			chapterSceneState = Chapter3.GetChapterSceneState();
			chapterSceneState.AddObject("WATER_DRAINED", "y");
			HUD.Instance.DisplayPopupText(WATER_DRAINING_MESSAGE);
			AudioSource.PlayClipAtPoint(leverPulledCorrectSound, Vector3.zero);
			drainWater.OnPlayAnimation("water");
			// Completion waits for the full length of the drain animation.
			yield return new WaitForSeconds(drainWater.GetCurrentAnimationLength());
			Complete();
		} else {
			// After a wrong pull, the pulled lever shows for half a second before the idle one
			// comes back.
			yield return new WaitForSeconds(0.5f);
			leverPulled.active = false;
			leverIdle.active = true;
		}
	}
	
	private bool CheckWin() {
		return keyUsed && index == 1;
	}
	
	private void OnAnimationFinish() {
		// When the drain animation finishes, it is held on a later frame; load holds it on frame
		// 0.
		drainWater.HoldFrame("water", 17);
	}
	
	private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit) {
		// Any magnifier hit inserts the key; the hit itself is not inspected.
		DoKeyInsert();
	}
	
	private void DoKeyInsert() {
		AudioSource.PlayClipAtPoint(keyInsertedSound, Vector3.zero);
		Destroy(keyHole.gameObject);
		keyStates[index].active = true;
		lightStates[index].active = true;
		keyUsed = true;
		Save();
		GestureStacker.Transition(GestureType.House_Lever_Key);
	}
	
	protected override bool OnHintUsed ()
	{
		bool gave_hint = false;
		// If the key is neither inserted nor held, the hint only shows a random message and no
		// hint is used up.
		if (!keyUsed && !InventoryManager.Instance.HasItem(KEY)) {
			DisplayRandomString(NO_KEY_MESSAGES);
		} else if (leverIdle.active) {
			if (!keyUsed) {
				DoKeyInsert();
				InventoryManager.Instance.RemoveItem(KEY, true);
			} else if (index != 1) {
				keyStates[index].active = false;
				lightStates[index].active = false;
				index = 1;
				keyStates[index].active = true;
				lightStates[index].active = true;
			} else {
				StartCoroutine(PullLever());
			}
			
			Save();
			HUD.Instance.DecHint();
		}
		// True is returned in every case.
		gave_hint = true;
		return gave_hint;
	}
	
	protected override bool HasHints ()
	{
		return true;
	}
	
	private static void DisplayRandomString(string[] strings) {
		int randomIndex = UnityEngine.Random.Range(0, strings.Length);
		HUD.Instance.DisplayPopupText(strings[randomIndex]);
	}
}
