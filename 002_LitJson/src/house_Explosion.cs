/*
 * Runs the pour vignette. Using an item on the Pour object plays its animation and sound with GUI
 * input turned off. When it ends, EXPLOSIVES_POURED is recorded in the chapter state and the
 * vignette completes. A scene flag marks a pour in progress, so loading the vignette while that
 * flag is set starts the pour again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class house_Explosion : VignetteRoot
{
	private const string IS_POURING_KEY = "IS_POURING_KEY";
	
	public GameObject Pour;
	
	public AudioClip pourSound;
	
	protected override void OnVignetteLoaded (SceneRoot curRoot)
	{
		base.OnVignetteLoaded (curRoot);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 44);
		
		if (this.SceneState.hasKey(IS_POURING_KEY)) {
			StartPour();
		}
	}
	
	private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit) {
		// The pour starts only when an item is used on the object named like Pour.
		if (magnifierHit.item != null && Pour.name == magnifierHit.colliderName) {
			StartPour();
		}
	}
	
	private void StartPour() {
		StartCoroutine(startPourAnimation());
	}
	
	private IEnumerator startPourAnimation() {
		GUIController.Instance.IsActive = false;
		// The flag is set before the wait and removed after it, so it exists only while the
		// animation is running.
		this.SceneState.AddObject(IS_POURING_KEY, "t");
		AudioSource.PlayClipAtPoint(pourSound, Vector3.zero);
		Animation pourAnimation = Pour.animation;
		pourAnimation.Play();
		
		yield return new WaitForSeconds(pourAnimation.clip.length);
		
		Chapter3.GetChapterSceneState().AddObject("EXPLOSIVES_POURED", "y");
		this.SceneState.removeValue(IS_POURING_KEY);
		
		GUIController.Instance.IsActive = true;
		Complete();
	}
}
