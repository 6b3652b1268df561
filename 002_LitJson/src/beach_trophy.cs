/*
 * Unlocks persistent logbook entry 30 each time this vignette loads.
 */
using UnityEngine;

public class beach_trophy : VignetteRoot
{
	protected override void OnVignetteLoaded(SceneRoot curRoot) {
		base.OnVignetteLoaded(curRoot);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 30);
	}
				
}
