/*
 * Loads the inspector-chosen scene with its three load flags, but refuses while objects are still
 * flying, showing the HUD's can't-leave message instead.
 */
using UnityEngine;

public class SceneChangeButton : GUIButton 
{
	public Scene scene;
	
	public bool destroyEverything = false;
	public bool showHUD = true;
	public bool allowZooming = true;
	
	protected override void OnButtonClicked()
	{
		if(disabled || inactive)
			return;
		
		base.OnButtonClicked();		
		
		if(SceneManager.Instance != null)
		{
			if(SceneObject.AreThereFlyingObjects())
			{
				HUD.Instance.DisplayPopupText(SceneObject.GetCurrentCantLeaveMessage());
				return;
			}
			
			SceneManager.Instance.OnLoadScene(scene, destroyEverything, showHUD, allowZooming);
		}
	}
}
