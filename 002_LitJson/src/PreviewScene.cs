/*
 * Cross-sale preview scene. It logs each button by product name through the library, then opens
 * that product's store page or plays a teaser video. The Titanic button is removed on tablets when
 * the scene loads.
 */
using UnityEngine;


public class PreviewScene : SceneRoot
{
	public GameObject heTitanicButton;
	public GameObject heEverestButton;
	public GameObject heAmazonButton;
	public GameObject heDevilsTriangleButton;
	public GameObject heUnchartedIslandButton;
	public GameObject he6Button;
	
	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded();
		// Need to hide Titanic AppStore info on tablets
		if (Bootloader.Instance.IsTablet())
		{
			Destroy(heTitanicButton);
		}
	}
	
	private void OnGUIButtonClicked(GUIButton clickedButton)
	{
		switch (clickedButton.name)
		{
		case "heTitanic":
			LORVOZALib.openedCrossSaleURL("Titanic");
			Application.OpenURL("http://itunes.apple.com/us/app/titanic-hidden-expedition/id311834196?mt=8");
			break;
		case "heEverest":
			LORVOZALib.openedCrossSaleURL("Everest");
			Application.OpenURL("http://itunes.apple.com/us/app/everest-hidden-expedition/id304937042?mt=8");
			break;
		case "heAmazon":
			LORVOZALib.openedCrossSaleURL("Amazon");
			if (LORVOZALib.isGooglePlayBuild())
			{
				if (LORVOZALib.isPremium())
				{
					Application.OpenURL("market://search?q=pname:com.dalrivel.google.heafull");
				}
				else
				{
					Application.OpenURL("market://search?q=pname:com.dalrivel.google.heafree");
				}
			}
			else
			{
				if (LORVOZALib.isPremium())
				{
					Application.OpenURL("amzn://apps/android?p=com.dalrivel.andramzn.heafull");
				}
				else
				{
					Application.OpenURL("amzn://apps/android?p=com.dalrivel.andramzn.heafree");
				}
			}
			break;
		case "heDevilsTriangle":
			LORVOZALib.openedCrossSaleURL("Devils Triangle");
			Application.OpenURL(LORVOZALib.getURLForOurApp());
			break;
		case "heUncharted":
			LORVOZALib.openedCrossSaleURL("Uncharted Islands");
			break;
		case "heSneakPeek":
			LORVOZALib.openedCrossSaleURL("HE6teaser");
			// The teaser plays through the bootloader with every extra argument passed as null.
			Bootloader.Instance.playVideo("HE6teaser", null, null, null, null);
			break;
		}
	}
}
