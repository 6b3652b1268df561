/*
 * Handles the rocks vignette. A magnifier hit on the rocks removes them and turns the webbing into
 * a scissors interaction, and a hit on the webbing cuts it. ROCKS_MOVED and WEBBING_CUT replay
 * these steps on load, and flying the grappling hook completes the vignette.
 */
using UnityEngine;

public class cave_Rocks : VignetteRoot {
	
	private const string ROCKS_MOVED = "ROCKS_MOVED";
	private const string WEBBING_CUT = "WEBBING_CUT";
	private const string SCISSORS_INVENTORY_ITEM = "in_scissors";
	
	public GameObject RemovableRocks;
	public GameObject TextPopupRocks;
	public GameObject RemovableWebbing;
	public GameObject TextPopupWebbing;
	public GameObject GrapplingHook;
	public AudioClip rockSound;
	public AudioClip webSound;
	
	protected override void OnVignetteLoaded(SceneRoot curRoot) {
		base.OnVignetteLoaded (curRoot);
		if (SceneState.hasKey(cave_Rocks.ROCKS_MOVED)) {
			if (RemovableRocks != null) {
				Destroy(RemovableRocks);
				Destroy(TextPopupRocks);
			}
			
			if (RemovableWebbing != null) {
				// The InteractiveObject is added at runtime, so it has to be rebuilt on every load
				// once the rocks are gone.
				InteractiveObject interactiveObject = (InteractiveObject) RemovableWebbing.AddComponent("InteractiveObject");
				interactiveObject.interactsWith = cave_Rocks.SCISSORS_INVENTORY_ITEM;
				interactiveObject.destroyAfterInteraction = true;
			}
		}
		
		if (SceneState.hasKey(cave_Rocks.WEBBING_CUT) && RemovableWebbing != null) {
			Destroy(RemovableWebbing);
			Destroy(TextPopupWebbing);
		}
	}
	
	private void OnItemMagnifierHit (ItemMagnifier.ItemMagnifierHit magnifierHit) {
		// Each block checks its own collider name, and the null checks skip objects that have
		// already been destroyed.
		if (RemovableRocks != null && magnifierHit.colliderName == RemovableRocks.name) {
			Destroy(RemovableRocks);
			Destroy(TextPopupRocks);
			InteractiveObject interactiveObject = (InteractiveObject) RemovableWebbing.AddComponent("InteractiveObject");
			interactiveObject.interactsWith = cave_Rocks.SCISSORS_INVENTORY_ITEM;
			interactiveObject.destroyAfterInteraction = true;
			AudioSource.PlayClipAtPoint(this.rockSound, Vector3.zero);
			SceneState.AddObject(cave_Rocks.ROCKS_MOVED, "Y");
		}
		
		if (RemovableWebbing != null && magnifierHit.colliderName == RemovableWebbing.name) {
			Destroy(RemovableWebbing);
			Destroy(TextPopupWebbing);
			AudioSource.PlayClipAtPoint(this.webSound, Vector3.zero);
			SceneState.AddObject(cave_Rocks.WEBBING_CUT, "Y");
		}
	}
	
	private void OnFlyFinished(GameObject flyGameObject) {
		// Compared by reference; only the grappling hook completes the vignette.
		if (flyGameObject == this.GrapplingHook) {
			Complete();
		}
	}
	
	
}
