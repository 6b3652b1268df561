/*
 * Nav button that opens its vignette through the scene's SceneRoot, right away when all vignettes
 * are loaded, otherwise once loading ends.
 */
using UnityEngine;

public class VignetteShowButton : GUIButton {
	
	public Vignette vignette;
	
	Animation pulse;
	protected override void Start()
	{
		base.Start();
		pulse = GetComponentInChildren<Animation>();
		// The missing-pulse warning is skipped in the BOOT scene.
		if(pulse == null && SceneManager.Instance.currentScene != Scene.BOOT)
		{
			Debug.LogWarning(string.Format("Vignette Button \"{0}\" does not have a pulse.", name));
		}
	}
	protected override void OnButtonClicked()
	{
		if(inactive || disabled) { return; }
		SceneRoot root = FindObjectOfType(typeof(SceneRoot)) as SceneRoot;
		if(pulse != null)
		{
			pulse.Play();
		}
		// Flying objects block opening with the can't-leave popup, the same check that blocks
		// closing a vignette.
		if(SceneObject.AreThereFlyingObjects())
		{
			HUD.Instance.DisplayPopupText(SceneObject.GetCurrentCantLeaveMessage());
		}
		else if(root != null && root.allVignettesLoaded)
		{
			root.OnShowVignette(vignette);
		}
		else if(root != null && !root.allVignettesLoaded)
		{
			root.DelayedOpenVignette(vignette);
			return;
		}
		else
		{
			Debug.LogWarning("no scene root found, you're doing something VERY wrong!");
		}
	}
}
