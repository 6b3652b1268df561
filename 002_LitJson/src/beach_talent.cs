/*
 * Localizes the banner image animator from the beach translations on load, and unlocks logbook
 * entry 21 on each fade-in.
 */
using UnityEngine;

public class beach_talent : SceneRoot {
	public GameObject bannerImageAnimator;
	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded();
		LanguageManager.Instance.LocalizeImageAnimator(
			bannerImageAnimator,"Beach_Translations");
	}
	
	public override void OnSceneFadeInComplete() {
		base.OnSceneFadeInComplete();
		
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 21);
	}

}
