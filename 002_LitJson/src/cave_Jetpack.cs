/*
 * Handles the jetpack vignette, where a door is blocked by a crystal. A magnifier hit cuts the
 * crystal away, and after that a click on the door opens it. Two scene-state flags, CRYSTAL_CUT
 * and DOOR_OPEN, record this progress, and on load they are replayed by destroying the same
 * objects the live actions remove. While the crystal stands, door clicks run a short
 * blink-and-sound coroutine guarded by the busy flag. Flying the jetpack piece completes the
 * vignette.
 */
using System;
using UnityEngine;
using System.Collections;

public class cave_Jetpack : VignetteRoot {
	
	private const string CRYSTAL_CUT = "CRYSTAL_CUT";
	private const string DOOR_OPEN = "DOOR_OPEN";
	
	public TextPopupButton crystal;
	public TextPopupButton door;
	public GameObject closedBlocked;
	public GameObject openBlocked;
	public GameObject closedUnblocked;
	public GameObject openUnblocked;
	public GameObject jetpackPiece;
	public GameObject crystalTarget;
	
	public AudioClip doorCloseSound;
	public AudioClip crystalCutSound;
	
	
	private GameObject doorGameObj;
	/// <summary>
	/// crystalCut mirrors the CRYSTAL_CUT flag so that OnGUIButtonClicked never has to query scene
	/// state.
	/// </summary>
	private bool crystalCut = false;
	private bool busy = false;
	
	// Use this for initialization
	protected override void OnVignetteLoaded(SceneRoot curRoot) {
		base.OnVignetteLoaded (curRoot);
		
		if (this.door != null) {
			// The door's GameObject is cached because Destroy(this.door) below removes only the
			// TextPopupButton component. The object itself is destroyed only once DOOR_OPEN is
			// set.
			this.doorGameObj = this.door.gameObject;
		}
		
		if (this.SceneState.activeObjects.ContainsKey(cave_Jetpack.CRYSTAL_CUT)) {
			this.crystalCut = true;
			if (this.closedBlocked != null) {
				Destroy(this.closedBlocked);
			}
			
			if (this.openBlocked != null) {
				Destroy(this.openBlocked);
			}
			
			if (this.crystal != null) {
				Destroy(this.crystal.gameObject);
			}
			
			if (this.door != null) {
				Destroy(this.door);
			}
			
			if (this.crystalTarget != null) {
				Destroy(this.crystalTarget);
			}
		}
		
		if (this.SceneState.activeObjects.ContainsKey(cave_Jetpack.DOOR_OPEN)) {
			if (this.closedUnblocked != null) {
				Destroy(this.closedUnblocked);
			}
			
			if (this.doorGameObj != null) {
				Destroy(this.doorGameObj);
			}	
		}
		
		PersistentLogBook.Instance.Unlock( PersistentLogBook.Tab.Objectives, 27 );
		PersistentLogBook.Instance.Unlock( PersistentLogBook.Tab.Entry, 58 );
	}
	
	protected override void OnGUIButtonClicked(GUIButton b) {
		base.OnGUIButtonClicked(b);
		
		if (this.busy) {
			return;
		}
		
		// Matched by name prefix, so any button whose name starts with "door" acts as the door.
		if (b.name.StartsWith("door")) {
			if (!this.crystalCut) {
				if (this.closedBlocked != null) {
					StartCoroutine(FailOpenDoor());
				}
			} else {
				if (this.closedUnblocked != null) {
					Destroy(this.closedUnblocked);
				}
				
				AudioSource.PlayClipAtPoint( Resources.Load ("Sounds/Effects/puz_victory") as AudioClip, Vector3.zero );
				
				this.SceneState.AddObject(cave_Jetpack.DOOR_OPEN, "y");
				if (this.doorGameObj != null) {
					Destroy(this.doorGameObj);
				}
			}
		}
	}
	
	private IEnumerator FailOpenDoor() {
		this.busy = true;
		// Hides the closed, blocked door for 0.5 s while the close sound plays; busy blocks
		// further door clicks until it reappears.
		this.closedBlocked.SetActiveRecursively(false);
		AudioSource.PlayClipAtPoint(this.doorCloseSound, Vector3.zero);
		yield return new WaitForSeconds(0.5f);
		this.closedBlocked.SetActiveRecursively(true);
		this.busy = false;
	}
	
	private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit) {
		// Any magnifier hit cuts the crystal, since neither item nor collider is checked. Repeated
		// hits just run the null-guarded destroys again.
		this.SceneState.AddObject(cave_Jetpack.CRYSTAL_CUT, "y");
		this.crystalCut = true;
		
		AudioSource.PlayClipAtPoint(this.crystalCutSound, Vector3.zero);
		
		if (this.closedBlocked != null) {
			Destroy(this.closedBlocked);
		}
		
		if (this.openBlocked != null) {
			Destroy(this.openBlocked);
		}
		
		if (this.crystal != null) {
			Destroy(this.crystal.gameObject);
		}
		
		if (this.door != null) {
			Destroy(this.door);
		}
		
		if (this.crystalTarget != null) {
			Destroy(this.crystalTarget);
		}
		
		
	}
	
	private void OnFlyFinished(object obj) {
		GameObject gameObj = (GameObject) obj;
		// Compared by name, so any flown object with the jetpack piece's name completes the
		// vignette.
		if (gameObj.name == this.jetpackPiece.name) {
			this.Complete();
		}
	}
	
}
