/*
 * Rate vignette: rating or closing fires the matching library event, then closes the vignette.
 */
using UnityEngine;

public class RateMenu : VignetteRoot
{
	protected override void OnGUIButtonClicked(GUIButton b)
	{
		// call the base
		base.OnGUIButtonClicked(b);
		
		if (b.name == "btn_rate")
		{
			Debug.Log("Rate button clicked!");
			LORVOZALib.mainMenuRateRequested();
			Close();
		}
		else if (b.name == CLOSE_BUTTON_NAME)
		{
			Debug.Log("Close button clicked!");
			LORVOZALib.mainMenuRateCancelledEvent();
			Close();
		}
	}
}
