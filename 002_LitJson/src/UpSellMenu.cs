/*
 * Runs a purchase prompt scene: a localized title fades in while two panels of screenshots slide
 * out, change image and slide back in on an endless loop. SetUpMenu must run before the scene
 * loads; it stores in statics the menu type and the scenes for success and for leaving. The buy
 * and restore buttons start a store call through LORVOZALib and subscribe GoToNextChapter and
 * RemoveLoadingIndicator to its result events. Whichever fires unsubscribes both and clears
 * isInBuyOrRestoreProcess, which blocks every button until then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpSellMenu : SceneRoot 
{
	/// <summary>
	/// Pause while a panel is out of view before its image changes.
	/// </summary>
	private const float IMAGE_CHANGE_TIME = .5f;
	/// <summary>
	/// Hold after the opening slide-in before the loop starts.
	/// </summary>
	private const float INITIAL_SCREEN_SHOT_CHANGE_TIME = 4f;
	/// <summary>
	/// Pause after one panel finishes before the other panel moves.
	/// </summary>
	private const float ADDITIONAL_TIME_BETWEEN_IMAGE_CHANGES = 2f;
	/// <summary>
	/// Speed multiplier for the title clip: 1.4 plays it in about 71 percent of its length.
	/// </summary>
	private const float TITLE_FADE_IN_SPPED = 1.4f;
	private const string SEEN_VIDEO = "SEEN_VIDEO";
	
	/// <summary>
	/// FORWARD plays a clip start to end, BACKWARD end to start, and STOP halts it; see play.
	/// </summary>
	public enum PLAY_DIRECTION
	{
		FORWARD,
		BACKWARD,
		STOP,
	}
	public enum UP_SELL_MENU_TYPE
	{
		HARD,
		SOFT,
	}
	public enum LAST_PURCHASE_TYPE
	{
		BUY,
		ALREADY_PURCHASED,
	}
	
	private GameObject loadingIndicator = null;
    private int lastLeftScreenshot = -1;
    private int lastRightScreenshot = -1;
	public Renderer titleRenderer;
	public Animation titleAnimation;
	public GameObject LeftSlider;
	public GameObject RightSlider;
	public List<GameObject> LeftGears;
	public List<GameObject> RightGears;
	public List<GameObject> LeftScreenShots;
	public List<GameObject> RightScreenShots;
	
	private static Scene sceneToGoToOnFailure;
	/// <summary>
	/// None sends the player to the main menu after a purchase.
	/// </summary>
	private static Scene sceneToGoToOnSuccess = Scene.None;
	private static UP_SELL_MENU_TYPE upSellMenuType;
	
	/// <summary>
	/// Set while a buy or restore awaits its result; button presses are ignored until a handler
	/// clears it.
	/// </summary>
	private bool isInBuyOrRestoreProcess = false;
	
	private Animation leftSliderAnimation;
	private Animation rightSliderAnimation;
	private List<Animation> leftGearAnimations;
	private List<Animation> rightGearAnimations;
	private float slideAnimationTime;
	/// <summary>
	/// The soft-menu reports in both handlers are only sent when this is BUY.
	/// </summary>
	private LAST_PURCHASE_TYPE lastPurchaseType;
	
	
	public static void SetUpMenu(UP_SELL_MENU_TYPE newUpSellMenuType, Scene newSceneToGoToOnSuccess, Scene newSceneToGoToOnFailure)
	{
		upSellMenuType = newUpSellMenuType;
		sceneToGoToOnSuccess = newSceneToGoToOnSuccess;
		sceneToGoToOnFailure = newSceneToGoToOnFailure;
	}
	
	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded();
        
        LORVOZALib.upSellMenuOpened();
		titleAnimation[titleAnimation.clip.name].speed = TITLE_FADE_IN_SPPED;
		// Unity appends " (Instance)" to a material's name once renderer.material instantiates it;
		// stripping it gives the asset name used as the localization key.
		string nameOfWordIntheMainMenu = titleRenderer.material.name.Replace(" (Instance)", string.Empty);
		titleRenderer.material.mainTexture = LanguageManager.Instance.RequestTextureForLanguage("MainMenu", nameOfWordIntheMainMenu);
		
        if(upSellMenuType == UP_SELL_MENU_TYPE.SOFT)
        {
            LORVOZALib.softUpSellMenuShown();
        }
		StartCoroutine(handleScreenShotAnimations());
		
	}
	
	private IEnumerator handleScreenShotAnimations()
	{
        leftSliderAnimation = LeftSlider.animation;
        rightSliderAnimation = RightSlider.animation;
        leftGearAnimations = new List<Animation>(LeftGears.Count);
        rightGearAnimations = new List<Animation>(RightGears.Count);
        
        foreach (GameObject curGameObject in LeftGears) 
        {
            leftGearAnimations.Add(curGameObject.animation);
        }
        
        foreach (GameObject curGameObject in RightGears) 
        {
            rightGearAnimations.Add(curGameObject.animation);
        }
        
        // Waiting for the longer clip lets both sliders finish before the next step.
        slideAnimationTime = Mathf.Max(leftSliderAnimation.clip.length, rightSliderAnimation.clip.length);
		
		// Random.Range with ints excludes the upper bound, and changeToNextScreenshot advances
		// first: with 3 shots, a draw of 2 shows shot 0.
		lastLeftScreenshot = Random.Range(0, LeftScreenShots.Count);
		lastRightScreenshot = Random.Range(0, RightScreenShots.Count);
		changeToNextScreenshot(LeftScreenShots, ref lastLeftScreenshot);
		changeToNextScreenshot(RightScreenShots, ref lastRightScreenshot);
		play(leftSliderAnimation, PLAY_DIRECTION.FORWARD);
		play(rightSliderAnimation, PLAY_DIRECTION.FORWARD);
		// The gear sets spin opposite ways on the two sides.
		playAll(leftGearAnimations, PLAY_DIRECTION.FORWARD);
		playAll(rightGearAnimations, PLAY_DIRECTION.BACKWARD);
		yield return new WaitForSeconds(slideAnimationTime);
		play(leftSliderAnimation, PLAY_DIRECTION.STOP);
		play(rightSliderAnimation, PLAY_DIRECTION.STOP);
		playAll(leftGearAnimations, PLAY_DIRECTION.STOP);
		playAll(rightGearAnimations, PLAY_DIRECTION.STOP);
		yield return new WaitForSeconds(INITIAL_SCREEN_SHOT_CHANGE_TIME);
		
		// One pass moves the left panel out, swaps its image and back, then does the same for the
		// right panel; it takes four slide times plus 5 seconds, and ends only when this object is
		// destroyed.
		while (true)
		{
			play(leftSliderAnimation, PLAY_DIRECTION.BACKWARD);
			playAll(leftGearAnimations, PLAY_DIRECTION.BACKWARD);
			yield return new WaitForSeconds(slideAnimationTime);
			play(leftSliderAnimation, PLAY_DIRECTION.STOP);
			playAll(leftGearAnimations, PLAY_DIRECTION.STOP);
			yield return new WaitForSeconds(IMAGE_CHANGE_TIME);
			changeToNextScreenshot(LeftScreenShots, ref lastLeftScreenshot);
			play(leftSliderAnimation, PLAY_DIRECTION.FORWARD);
			playAll(leftGearAnimations, PLAY_DIRECTION.FORWARD);
			yield return new WaitForSeconds(slideAnimationTime);
			play(leftSliderAnimation, PLAY_DIRECTION.STOP);
			playAll(leftGearAnimations, PLAY_DIRECTION.STOP);
			yield return new WaitForSeconds(ADDITIONAL_TIME_BETWEEN_IMAGE_CHANGES);
			play(rightSliderAnimation, PLAY_DIRECTION.BACKWARD);
			// The right gears run opposite to the left ones at each step, mirroring the panels.
			playAll(rightGearAnimations, PLAY_DIRECTION.FORWARD);
			yield return new WaitForSeconds(slideAnimationTime);
			play(rightSliderAnimation, PLAY_DIRECTION.STOP);
			playAll(rightGearAnimations, PLAY_DIRECTION.STOP);
			yield return new WaitForSeconds(IMAGE_CHANGE_TIME);
			changeToNextScreenshot(RightScreenShots, ref lastRightScreenshot);
			play(rightSliderAnimation, PLAY_DIRECTION.FORWARD);
			playAll(rightGearAnimations, PLAY_DIRECTION.BACKWARD);
			yield return new WaitForSeconds(slideAnimationTime);
			play(rightSliderAnimation, PLAY_DIRECTION.STOP);
			playAll(rightGearAnimations, PLAY_DIRECTION.STOP);
			yield return new WaitForSeconds(ADDITIONAL_TIME_BETWEEN_IMAGE_CHANGES);
		}
	}
    
	/// <summary>
	/// Hides every screenshot, advances the index with wraparound and shows only that one: with 4
	/// shots, index 3 becomes 0.
	/// </summary>
	private static void changeToNextScreenshot(List<GameObject> screenshots, ref int currentScreenshot)
	{
		foreach (GameObject curObject in screenshots)
		{
			curObject.active = false;	
		}
        
        currentScreenshot++;
        if (currentScreenshot >= screenshots.Count)
        {
            currentScreenshot = 0;
        } 
        
		// turn the active object on, and keep track of it's place
		screenshots[currentScreenshot].active = true;
	}
	
	private static void playAll(List<Animation> animationsList, PLAY_DIRECTION playDirection)
	{
		foreach (Animation curAnimation in animationsList)
		{
			play(curAnimation, playDirection);	
		}
	}
	
	/// <summary>
	/// BACKWARD starts at the clip's end with speed -1 so it plays in reverse; time and speed are
	/// set right after Play on the clip's state.
	/// </summary>
	private static void play(Animation curAnimation, PLAY_DIRECTION playDirection)
	{
		// set up the animations
		switch(playDirection)
		{
			case (PLAY_DIRECTION.FORWARD):
			{
				curAnimation.Play();
				curAnimation[curAnimation.clip.name].time = 0;
                curAnimation[curAnimation.clip.name].speed = 1;
				break;
			}
			
			case (PLAY_DIRECTION.BACKWARD):
			{
				curAnimation.Play();
				curAnimation[curAnimation.clip.name].time = curAnimation.clip.length;
                curAnimation[curAnimation.clip.name].speed = -1;
				break;
			}
			
			case (PLAY_DIRECTION.STOP):
			{
				curAnimation.Stop();	
				break;
			}
		}
	}
	
    void OnGUIButtonClicked(GUIButton b)
	{
		if (isInBuyOrRestoreProcess)
		{
			return;
		}
		
        // Created lazily on any press, including the menu button; after Destroy, Unity's
        // overloaded == treats the field as null, so a later press makes a fresh one.
        if (loadingIndicator == null)
        {
            loadingIndicator = (GameObject) Instantiate(Resources.Load("Prefabs/LoadingBook"));
            loadingIndicator.renderer.material.color = Color.gray;
        }
        switch (b.name)
		{
            case ("btn_buy")      :
            {
				isInBuyOrRestoreProcess = true;
                LORVOZALib.softUpSellMenuPurchaseAttempted();
				lastPurchaseType = LAST_PURCHASE_TYPE.BUY;
				LORVOZALib.startPurchase(false);
                // Subscribed after the store call is started; each handler unsubscribes both
                // events, so an attempt leaves no handler behind.
                LORVOZALibEventListener.purchaseSuccessful += GoToNextChapter;
                LORVOZALibEventListener.purchaseFailure += RemoveLoadingIndicator;
                break;
            }
            case ("btn_already")      :
            {
				isInBuyOrRestoreProcess = true;
				lastPurchaseType = LAST_PURCHASE_TYPE.ALREADY_PURCHASED;
				LORVOZALib.restorePurchase();
                LORVOZALibEventListener.purchaseSuccessful += GoToNextChapter;
                LORVOZALibEventListener.purchaseFailure += RemoveLoadingIndicator;
                break;
            }
            case ("btn_mainmenu")      :
            {
                LORVOZALib.upSellMenuClosed();
                // With no failure scene set, leaving goes to the main menu.
                if (sceneToGoToOnFailure == Scene.None)
				{
					SceneManager.Instance.OnLoadScene(Scene.MainMenu,true,false,false,Vignette.None,false,false);
				}
				else
				{
					SceneManager.Instance.OnLoadScene(sceneToGoToOnFailure,true,true,true,Vignette.None,false,false);
				}
                break;
            }
		}
	}
	
	/// <summary>
	/// Failure handler for both buy and restore: it reopens the buttons, reports, removes the
	/// indicator and unsubscribes.
	/// </summary>
	private void RemoveLoadingIndicator(string error)
	{
		isInBuyOrRestoreProcess = false;
        // Only the restore failure string gets an alert with translated text; other errors close
        // silently.
        if (error == "restoreFailed")
        {
            LORVOZALib.displayAlert(LanguageManager.Instance.GetTranslation("Failure"),LanguageManager.Instance.GetTranslation("We can't find a record of your purchase."));
        }
        
        if((upSellMenuType == UP_SELL_MENU_TYPE.SOFT) && (lastPurchaseType == LAST_PURCHASE_TYPE.BUY))
        {
            //that means that the user go to back from the purschase process
            LORVOZALib.softUpSellMenuPurchaseCanceled();
        }
        
		if (loadingIndicator != null)
		{
			Destroy(loadingIndicator); 
		}
		
		LORVOZALibEventListener.purchaseSuccessful -= GoToNextChapter;
        LORVOZALibEventListener.purchaseFailure -= RemoveLoadingIndicator;
	}
    
	/// <summary>
	/// Success handler: reports the close, unsubscribes, then loads the success scene, or the main
	/// menu when that is None.
	/// </summary>
	private void GoToNextChapter()
    {
        LORVOZALib.upSellMenuClosed();
        if((upSellMenuType == UP_SELL_MENU_TYPE.SOFT) && (lastPurchaseType == LAST_PURCHASE_TYPE.BUY))
        {
            LORVOZALib.softUpSellMenuPurchaseSuccessful();
        }
		isInBuyOrRestoreProcess = false;
		
		LORVOZALibEventListener.purchaseSuccessful -= GoToNextChapter;
        LORVOZALibEventListener.purchaseFailure -= RemoveLoadingIndicator;
		
		if (sceneToGoToOnSuccess == Scene.None)
		{
			SceneManager.Instance.OnLoadScene(Scene.MainMenu,true,false,false,Vignette.None,false,false);
		}
		else
		{
			SceneManager.Instance.OnLoadScene(sceneToGoToOnSuccess,true,true,true,Vignette.None,false,false);
		}
    }
}
