/*
 * Plays the elevator video on load; the end-of-gameplay button resets all saved state and loads
 * the main menu.
 */
using UnityEngine;

public class beach_m3_endSequence : SceneRoot {
	
	protected override void OnSceneLoaded()
	{
		Bootloader.Instance.playVideo("beach_elevator", null, null, null, null);
		
		return;
	}
	
	private void OnGUIButtonPressed(GUIButton guiButton)
	{
		if (guiButton.name == "btn_endofgameplay")
		{
			StateManager.Instance.Reset();
			SceneManager.Instance.OnLoadScene(Scene.MainMenu, true, false, false, Vignette.None, false, false);
		}
	}
	
}
