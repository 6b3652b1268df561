/*
 * Hides the crystal on load. A magnifier hit on the pod's collider then shows the crystal and
 * plays the placing sound. After half a second it unlocks a log entry and completes the vignette.
 */
using UnityEngine;
using System.Collections;

public class cave_CrystalPod : VignetteRoot {
    public GameObject Crystal;
    public GameObject CrystalPod;
    public AudioClip CrystalPlaceSound;

    protected override void OnVignetteLoaded( SceneRoot curRoot )
	{
		base.OnVignetteLoaded ( curRoot );

		Crystal.SetActiveRecursively (false);
	}

    private void OnItemMagnifierHit( ItemMagnifier.ItemMagnifierHit magnifierHit )
	{
		// Only the collider name is compared, so any item used on the pod places the crystal.
		if (magnifierHit.colliderName == CrystalPod.name) 
		{
			StartCoroutine(handleCrystalPlaced());
		}
	}

	private IEnumerator handleCrystalPlaced()
	{
		Crystal.SetActiveRecursively(true);
		AudioSource.PlayClipAtPoint(CrystalPlaceSound, Vector3.zero);
		yield return new WaitForSeconds(0.5f);

		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 68);

		Complete ();
	}
}
