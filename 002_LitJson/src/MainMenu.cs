/*
 * Runs the main menu scene. On load it removes buttons that the build type, cheat mode, premium
 * state or newsletter status rule out, shows an ad, greets the current user and localizes the
 * title art. Button clicks are routed by GameObject name to scene loads, vignettes, platform
 * library calls or a data reset. Newsletter status is read from both the platform library and a
 * PlayerPrefs string that is written on fade-out.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class MainMenu : SceneRoot
{
	
	public TextProcessor lastUserNameText;
	public GameObject buyButton;
	public GameObject buyButtonFoam;
	
	/// <summary>
	/// the save ref button art
	/// </summary>
	public GameObject saveButtonArt;
	public GameObject conceptArtButton;

	public GameObject saveButtonCollider;
	
	/// <summary>
	/// PlayerPrefs key that holds true.ToString() ("True") once the newsletter is known to be sent.
	/// A missing key or any other value counts as not sent.
	/// </summary>
	private const string SENT_NEWSLETTER = "SENT_NEWSLETTER";
	private const string IS_SECOND_TIME_AT_MENU = "IS_SECOND_TIME_AT_MENU";
	
	public List<GameObject> RateButtonItems;
	public List<GameObject> FreeGamesItesm;
	
	/// <summary>
	/// Popup created by a data reset; while it exists, further reset clicks do nothing.
	/// </summary>
	private GameObject currentTextPopup;
	
	public Renderer titleRenderer;
	
	public GUIButton resetDataButton;
	public GUIButton cheatModeButton;
	
	public GameObject buyButtonFader;
	
	public List<GameObject> appleDemoBuildHiddenObjects;
	
	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded();
		 				
		CameraZoomer.Instance.InstantReset();
				
		// Demo builds destroy every listed object and skip the rate and free-games checks. Other
		// builds destroy those items only when the bootloader turns them off, skipping entries
		// that are already null.
		if (Bootloader.Instance.IsAppleDemoBuild)
		{
			for (int i = 0; i < appleDemoBuildHiddenObjects.Count; i++)
			{
				Destroy(appleDemoBuildHiddenObjects[i]);
			}
		} else {
		if(!Bootloader.Instance.ShowRateButton)
		{
			foreach(GameObject obj in RateButtonItems)
			{
				if(obj != null)
					Destroy(obj);
			}
		}
		
		if(!Bootloader.Instance.ShowFreeGamesButton)
		{
			foreach(GameObject obj in FreeGamesItesm)
			{
				if(obj != null)
					Destroy(obj);
			}
		}
		}
		
//		if cheat mode is not on we can hide the cheat mode and reset data buttons
		if(!LORVOZALib.isCheatModeEnabled())
		{
			Destroy(cheatModeButton.gameObject);
		}
		
		if(!LORVOZALib.isCheatModeEnabled())
		{
			Destroy(resetDataButton.gameObject);
		}

		if(!Bootloader.Instance.IsAppleDemoBuild && Bootloader.Instance.ShowAds)
		{	
			LORVOZALib.showAd();
		}
		
		// Exactly one of the save button art and the concept art button is removed. If the
		// newsletter is sent (by stored flag or by library), the save art goes; otherwise the
		// concept art goes.
		if(PlayerPrefs.GetString(SENT_NEWSLETTER) == true.ToString() ||
			LORVOZALib.hasSentNewsletter())
		{
			destroySaveButton();
		}
		else
		{
			destroyConceptArtButton();
		}
		
		OnUserChanged();
		
		// Unity names an instanced material "<name> (Instance)", so the suffix is stripped to get
		// the base name used as the sprite key.
		string spriteName = titleRenderer.material.name.Replace(" (Instance)", string.Empty);
		// use the language manager
		titleRenderer.material.mainTexture = LanguageManager.Instance.RequestTextureForLanguage(OurSceneName.ToString(), spriteName);
		/*if premium hide buy button */
		if(Bootloader.Instance.IsPremium == true)
		{
			if(buyButton != null)
			{
				Destroy(buyButton);
			}
			if(buyButtonFoam != null)
			{
				Destroy(buyButtonFoam);
			}
		} else {
		}
		
		if(buyButtonFader != null)
		{
			LanguageManager.Instance.LocalizeImageAnimator(buyButtonFader, "MainMenu");
		}
	}
	
	public override void OnSceneFadeInComplete()
	{
		// Initializes the achievement system after the fade-in, only if it is not already
		// initialized.
		AchievementSystem achSystem = Bootloader.Instance.AchievementSystem.GetComponent<AchievementSystem>();
		if(achSystem != null)
		{
			if(!achSystem.isIntialized())
			{
				achSystem.Initialize();
			}
		}
		
		
	}
	
	/// <summary>
	/// Polls the library every 0.1 seconds until it reports the newsletter sent. It then removes
	/// the save art and the given popup, loads the concept book splash scene and ends.
	/// </summary>
	private IEnumerator checkForSentNewsletter(GameObject toDestroyOnSuccess)
	{
		while(true)
		{
			if(LORVOZALib.hasSentNewsletter())
			{
				destroySaveButton();
				if(toDestroyOnSuccess != null)
				{
					Destroy(toDestroyOnSuccess);
				}
				
				SceneManager.Instance.OnLoadScene(Scene.iSplash_ConceptBook, true, false, true, Vignette.None, false, false);
				
				break;
			}
			
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	private void destroySaveButton()
	{
		if (saveButtonArt != null)
		{
			Destroy(saveButtonArt);
		}
	}
	
	
	private void destroyConceptArtButton()
	{
		if(conceptArtButton != null)
		{
			Destroy(conceptArtButton);
		}
	}
	
	
	/// <summary>
	/// Builds the greeting in two passes. The template goes through OnSetText, then the %%% in the
	/// resulting TextMesh text is replaced with the username without localizing; only the default
	/// name "Explorer" is translated.
	/// </summary>
	private void OnUserChanged()
	{
		lastUserNameText.OnSetText("Welcome, %%%");
				
		string username = StateManager.Instance.CurrentUsername;
		
		if (username == "Explorer")
		{
			username = LanguageManager.Instance.GetTranslation("Explorer");
		}
		lastUserNameText.OnSetTextNoLocalizing(lastUserNameText.GetComponent<TextMesh>().text.Replace("%%%", username));
		
		// On high-memory devices, the last visited scene is added once as an adjacent scene (no
		// duplicates) and preloaded.
		if (Bootloader.Instance.isHighMemoryDevice)
		{
			// preload the last saved scene
			if (!AdditionalAdjacentScenes.Contains(StateManager.Instance.GetLastSceneVisited()))
			{
				AdditionalAdjacentScenes.Add(StateManager.Instance.GetLastSceneVisited());
			}
		
			SceneManager.Instance.PreloadScene(StateManager.Instance.GetLastSceneVisited());
		}


		 
		
	}
	
	
	public void OnGUIButtonClicked(GUIButton b)
	{
		AudioSource.PlayClipAtPoint(Resources.Load("Sounds/Effects/gen_click") as AudioClip, Vector3.zero);
		
		switch (b.name)
		{
		case "btn_resetdata": // reset all of the game data for all states
			if (this.currentTextPopup == null)
			{
				StateManager.Instance.ResetAchievements();
				StateManager.Instance.Reset();
				AchievementSystem.Instance.ResetAchievements();
				SceneManager.CumulativeStats = new CumulativeStats();
				
				currentTextPopup = Instantiate(Resources.Load("prefabs/popupText") as GameObject) as GameObject;
				currentTextPopup.transform.parent = transform;
				
				currentTextPopup.GetComponentInChildren<TextMesh>().text = "All Game Data has been reset";
			}
			break;
		case "btn_play": // start the game
			// A COMPLETE key in chapter 5's scene state resets all states before the last saved
			// scene loads.
			if (Chapter5.GetChapterSceneState().hasKey("COMPLETE"))
			{
				// we need to get clear the states
				StateManager.Instance.Reset();
			}
			SceneManager.Instance.OnLoadLastSavedScene(false);
			break;
		case "btn_moreGames": // more games
			LORVOZALib.showMoreGames();
			break;
		case "btn_strategy_guide":
			StrategyGuide.OpenStrategyGuide(true);
		break;
		case "btn_coupon":
			// When the newsletter is not sent, the confirm popup opens and any running poll is
			// stopped first, so only one poller runs.
			if (PlayerPrefs.GetString(SENT_NEWSLETTER) != true.ToString() && !LORVOZALib.hasSentNewsletter())
			{
				GameObject ourOpenMenu = Instantiate(Resources.Load("prefabs/Confirm_Scene") as GameObject) as GameObject;
				StopAllCoroutines();
				StartCoroutine(checkForSentNewsletter(ourOpenMenu));
			}
			else
			{
				SceneManager.Instance.OnLoadScene(Scene.iSplash_ConceptBook, true, false, true, Vignette.None, false, false);
			}
			break;
		case "btn_buy": // buy
			LORVOZALib.logPurchaseMainMenuShown();
			UpSellMenu.SetUpMenu(UpSellMenu.UP_SELL_MENU_TYPE.HARD, Scene.MainMenu, Scene.MainMenu);
			SceneManager.Instance.OnLoadScene(Scene.UpSell, true, false, false, Vignette.None, false, false);
			break;
		case "btn_sneakpeek": // sneak peek
			// Players who have rated get the preview scene directly; others trigger the library's
			// rate event and the sneak peek vignette.
			if (LORVOZALib.hasRatedGame())
			{
				SceneManager.Instance.OnLoadScene(Scene.preview_scene, true, false, false, Vignette.None, false, false);
			}
			else
			{
				LORVOZALib.mainMenuRateOpened();
				OnShowVignette(Vignette.SneakPeek);
			}
			break;
		}
	}
	
	protected override void OnSceneFadeOut()
	{
		base.OnSceneFadeOut();
		// Stores the library's newsletter status as the string "True" so the next load sees it
		// even if only PlayerPrefs has it.
		if (LORVOZALib.hasSentNewsletter())
		{
			// can playerprefs hold a bool?  no, but it can hold a string
			PlayerPrefs.SetString(SENT_NEWSLETTER, true.ToString());
		}

		LORVOZALib.removeAd();
	}
	
	private void PurchaseSuceeded()
	{
		// Success and failure both detach both handlers, so neither fires again for this instance.
		LORVOZALibEventListener.purchaseSuccessful -= PurchaseSuceeded;
		LORVOZALibEventListener.purchaseFailure -= PurchaseFailed;
		SceneManager.Instance.OnLoadScene(Scene.MainMenu, true, false, false, Vignette.None, false, false);
	}
	
	private void PurchaseFailed(string error)
	{
		if(error == "restoreFailed")
			LORVOZALib.displayAlert(LanguageManager.Instance.GetTranslation("Failure"),LanguageManager.Instance.GetTranslation("We can't find a record of your purchase."));	
		
		LORVOZALibEventListener.purchaseSuccessful -= PurchaseSuceeded;
		LORVOZALibEventListener.purchaseFailure -= PurchaseFailed;
	}
}
