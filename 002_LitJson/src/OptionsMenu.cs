/*
 * Options vignette. Button clicks go first to the base vignette handling, then by name to about,
 * credits, support, help, done and tell-a-friend actions. It also runs two touch-driven volume
 * sliders. Each frame, the first touch is raycast against the music and effects colliders,
 * converted to a 0–1 volume, sent to SoundManager and mirrored in the slider knob and charge bar.
 * On enable, both sliders are set from SoundManager's current volumes.
 */
using UnityEngine;


public class OptionsMenu : VignetteRoot
{
	private const string ABOUT_BUTTON_NAME = "btn_about";
	private const string CREDITS_BUTTON_NAME = "btn_credits";
	private const string SUPPORT_BUTTON_NAME = "btn_support";
	private const string HELP_BUTTON_NAME = "btn_help";
	private const string DONE_BUTTON_NAME = "btn_done";
	private const string GUIDE_BUTTON = "btn_guide";
	private const string TELL_A_FRIEND_BUTTON_NAME = "btn_TellAFriend";
	
	public Collider musicCollider;
	public Collider effectsCollider;
	
	public Transform leftLimit;
	public Transform rightLimit;
	
	public Transform musicSlider;
	public Transform effectsSlider;
	
	public Renderer musicChargebar;
	public Renderer effectsChargebar;
	
	/// <summary>
	/// Syncs both slider visuals with the stored volumes each time the vignette is enabled.
	/// </summary>
	void OnEnable()
	{
		setMusicVolume(SoundManager.Instance.getMusicVolume());
		setEffectsVolume(SoundManager.Instance.GetEffectsVolume());
	}
	
	/// <summary>
	/// Names with no case, such as GUIDE_BUTTON, get only the base handling.
	/// </summary>
	protected override void OnGUIButtonClicked(GUIButton b)
	{
		// call the base
		base.OnGUIButtonClicked(b);
		
		// do our own process,ing
		switch (b.name)
		{
		case ABOUT_BUTTON_NAME: // about
			OnAboutButtonPressed();
			break;
		case CREDITS_BUTTON_NAME: // credits
			OnCreditsButtonPressed();
			break;
		case SUPPORT_BUTTON_NAME: // support
			OnSupportButtonPressed();
			break;
		case HELP_BUTTON_NAME: // game instructions
			OnHelpButtonPressed();
			break;
		case DONE_BUTTON_NAME:
			OnDoneButtonPressed();
			break;
		case TELL_A_FRIEND_BUTTON_NAME:
			OnTellAFriendButtonPressed();
			break;
		}
	}
	
	private void OnAboutButtonPressed()
	{
		// close the OV and go to the about section
		Close();
		ParentScene.OnShowVignette(Vignette.About);
	}
	
	private void OnCreditsButtonPressed()
	{
		Debug.Log("opening end credits page");
		SceneManager.Instance.OnLoadScene(Scene.EndCredits, true, false, false, Vignette.None, false, false);
	}
	
	private void OnSupportButtonPressed()
	{
		LORVOZALib.showSupport();
	}
	
	private void OnHelpButtonPressed()
	{
		SceneManager.Instance.OnLoadScene(Scene.M2_tutorial, true, false, false, Vignette.None, false, false);
	}
	
	private void OnTellAFriendButtonPressed()
	{
		string platformString = LORVOZALib.getPlatformString();
		
		string subjectLine = LanguageManager.Instance.GetTranslationWithDynamicText("Check out Devil's Triangle: Hidden Expeditions for your %%%", platformString);
		
		string hey = LanguageManager.Instance.GetTranslation("Hey!");
		
		string firstLine = LanguageManager.Instance.GetTranslation("I just played Devil's Triangle: Hidden Expedition and thought you should check it out. It's a fantastic game from Big Fish!!");
		
		string link = LanguageManager.Instance.GetTranslationWithDynamicText("Tap the link to get it for your %%%.", platformString);
		
		Debug.Log("platformString = " + platformString);
		Debug.Log("subjectLine = " + subjectLine);
		Debug.Log("hey = " + hey);
		Debug.Log("firstLine = " + firstLine);
		Debug.Log("link = " + link);
		
		LORVOZALib.showTellAFriend(subjectLine, hey, firstLine, link);
	}
	
	/// <summary>
	/// Closes the vignette; the ad removed on load is shown again only when returning to the main
	/// menu in a non-demo build with ads on.
	/// </summary>
	private void OnDoneButtonPressed()
	{
		Close();
		
		if(SceneManager.Instance.currentScene == Scene.MainMenu)
		{
			if(!Bootloader.Instance.IsAppleDemoBuild && Bootloader.Instance.ShowAds)
			{
				// when the player leaves the Options Vignette for the MainMenu
				// reshow the ad
				LORVOZALib.showAd();
			}
		}
	}
	
	protected override void OnVignetteLoaded(SceneRoot sceneRoot)
	{
		base.OnVignetteLoaded(sceneRoot);
		
		// log the activity to our backend
		LORVOZALib.optionsMenuShownEvent();
		
		// Ad should always be hidden here
		LORVOZALib.removeAd();
	}
	
	/// <summary>
	/// Volume 0 puts the knob at leftLimit, and 1 puts it the full limit distance toward lower x.
	/// Example: left x=2, right x=-2, v=0.5 gives x=2-4*0.5=0. The charge bar texture offset runs
	/// from 0.5 at v=0 to 0 at v=1.
	/// </summary>
	private void setMusicVolume(float v)
	{
		Vector3 pos = musicSlider.position;
		pos.x = leftLimit.position.x - Mathf.Abs(leftLimit.position.x - rightLimit.position.x) * v;
		musicSlider.position = pos;
		musicChargebar.material.mainTextureOffset = new Vector2(0.5f - 0.5f*v, 0f);
	}
	
	private void setEffectsVolume(float v)
	{
		Vector3 pos = effectsSlider.position;
		pos.x = leftLimit.position.x - Mathf.Abs(leftLimit.position.x - rightLimit.position.x) * v;
		effectsSlider.position = pos;
		effectsChargebar.material.mainTextureOffset = new Vector2(0.5f - 0.5f*v, 0f);
	}
	
	/// <summary>
	/// The same newVolume variable serves both sliders; each is applied only when handleSlider
	/// reports a hit, which always sets it.
	/// </summary>
	void Update()
	{
		if (HasTouch())
		{
			float newVolume = 0f;
			if (handleSlider(musicCollider, ref newVolume))
			{
				SoundManager.Instance.setMusicVolume(newVolume);
				setMusicVolume(newVolume);
			}
			
			if (handleSlider(effectsCollider, ref newVolume))
			{
				SoundManager.Instance.setEffectsVolume(newVolume);
				setEffectsVolume(newVolume);
			}
		}
	}
	
	/// <summary>
	/// The hit's x is clamped between the limits, and leftLimit is treated as the larger x. Past
	/// rightLimit gives 1, and past leftLimit gives 0. Otherwise the volume is the fraction of the
	/// distance from leftLimit: with left 2, right -2 and a hit at 0, -(0-2)/4=0.5. It returns
	/// false with volume untouched when the ray misses.
	/// </summary>
	private bool handleSlider(Collider col, ref float volume)
	{
		Vector2 pos = GetTouchPosition();
		
		Ray ray = Camera.mainCamera.ScreenPointToRay(pos);
			
		RaycastHit hit = new RaycastHit();
			
		if (col.Raycast(ray, out hit, Camera.mainCamera.farClipPlane))
		{
			if (hit.point.x < rightLimit.position.x)
			{
				volume = 1f;
			}
			else if (hit.point.x > leftLimit.position.x)
			{
				volume = 0f;
			}
			else
			{
				volume = -((hit.point.x - leftLimit.position.x) / Mathf.Abs(leftLimit.position.x - rightLimit.position.x));
			}
			return true;
		}
		return false;
	}
	
	private bool HasTouch()
	{
		if (Input.touchCount == 0)
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Only the first touch is used; callers check HasTouch first so the array is not empty.
	/// </summary>
	private Vector2 GetTouchPosition()
	{
		return Input.touches[0].position;
	}
}
