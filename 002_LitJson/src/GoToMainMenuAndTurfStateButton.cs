/*
 * Sends the player back to the main menu after clearing saved progress through StateManager;
 * clicks while disabled or inactive are ignored.
 */
using UnityEngine;

public class GoToMainMenuAndTurfStateButton : GUIButton
{
	protected override void OnButtonClicked()
	{
		if(disabled || inactive)
			return;

		base.OnButtonClicked();		
		
		if(SceneManager.Instance != null)
		{
			StateManager.Instance.Reset();
			SceneManager.Instance.OnLoadScene(Scene.MainMenu, true, false, false);
		}
	}
}
