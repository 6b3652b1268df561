/*
 * Runs the in-game options panel. Open and Close show or hide it and flip the FlyCamera's active
 * state the opposite way. Button clicks are routed by button name, and touches on the two slider
 * colliders set music and effects volume. isOpen is the shared state, and OnEnable closes the
 * panel if it is enabled while isOpen is false. Volume maps linearly onto the x span between
 * leftLimit and rightLimit, reaching 1 at rightLimit.
 */
using UnityEngine;

public class InGameOptions : MonoBehaviour
{
	private const string HELP_BUTTON_NAME = "btn_help";
	private const string DONE_BUTTON_NAME = "btn_done";
	private const string MENU_BUTTON_NAME = "btn_menu";
	private const string STRATEGY_GUIDE_BUTTON_NAME = "btn_guide";
	private const string TELL_A_FRIEND_BUTTON = "btn_TellAFriend";
	private const string ACHIEVMENT_BUTTON_NAME = "btn_achievements";
	
	public Collider musicCollider;
	public Collider effectsCollider;
	
	public Transform leftLimit;
	public Transform rightLimit;
	public Transform musicSlider;
	public Transform effectsSlider;
	
	public Renderer musicChargebar;
	public Renderer effectsChargebar;
	
	/// <summary>
	/// Tracks whether the panel is logically open; Toggle and OnEnable decide from it.
	/// </summary>
	bool isOpen;
	
	public void OnEnable()
	{
		if (!isOpen)
		{
			Close();
		}
	}

	public void Open()
	{
		isOpen = true;
		
		gameObject.SetActiveRecursively(true);
		
		// Sliders are placed from the SoundManager's current volumes each time the panel opens.
		setMusicVolume(SoundManager.Instance.getMusicVolume());
		setEffectsVolume(SoundManager.Instance.GetEffectsVolume());
		
		LORVOZALib.optionsMenuShownEvent();
		
		CameraManager.Instance.GetCameraByName("FlyCamera").gameObject.SetActiveRecursively(false);
		CameraZoomer.Instance.Reset(5f);
	}
	
	public void Close()
	{
		isOpen = false;
		gameObject.SetActiveRecursively(false);
		CameraManager.Instance.GetCameraByName("FlyCamera").gameObject.SetActiveRecursively(true);
	}
	
	public void Toggle()
	{
		if (isOpen)
		{
			Close();
		}
		else
		{
			Open();
		}
	}
	
	public void OnGUIButtonClicked(GUIButton b)
	{
		// Dispatch uses the clicked button's game object name, so renaming a button disconnects
		// it; unmatched names do nothing.
		switch (b.name)
		{
		case HELP_BUTTON_NAME:
			OnHelpButtonPressed();
			break;
		case DONE_BUTTON_NAME:
			OnDoneButtonPressed();
			break;
		case MENU_BUTTON_NAME:
			OnMenuButtonPressed();
			break;
		case STRATEGY_GUIDE_BUTTON_NAME:
			OnStrategyGuideButtonPressed();
			break;
		case ACHIEVMENT_BUTTON_NAME:
			OnAchievementButtonPressed();
			break;
		case TELL_A_FRIEND_BUTTON:
			{
				// The platform string is passed as dynamic text into the subject and link
				// templates, and all four strings are localized before the tell-a-friend call.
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
				
				LORVOZALib.showTellAFriend(subjectLine, hey,
				                       firstLine,
				                       link);
			}
			break;
		}
	}
	
	private void OnHelpButtonPressed()
	{
		// The panel closes first, so even when flying objects block leaving, the popup appears
		// with options already hidden.
		Close();
		if (SceneObject.AreThereFlyingObjects())
		{
			HUD.Instance.DisplayPopupText(SceneObject.GetCurrentCantLeaveMessage());
		}
		else
		{
			SceneManager.Instance.OnLoadScene(Scene.M2_tutorial, true );
		}
	}
	
	private void OnDoneButtonPressed()
	{
		Close();
	}
	
	private void OnMenuButtonPressed()
	{
		Close();
		if (SceneObject.AreThereFlyingObjects())
		{
			HUD.Instance.DisplayPopupText(SceneObject.GetCurrentCantLeaveMessage());
		}
		else
		{
			SceneManager.Instance.OnLoadScene(Scene.MainMenu, true);
		}
	}
	
	private void OnStrategyGuideButtonPressed()
	{
		if (SceneObject.AreThereFlyingObjects())
		{
			HUD.Instance.DisplayPopupText(SceneObject.GetCurrentCantLeaveMessage());
		}
		else
		{
			StrategyGuide.OpenStrategyGuide(false);
		}
	}
	
	private void OnAchievementButtonPressed()
	{
		Debug.Log("Achievements button pressed");
		if (SceneObject.AreThereFlyingObjects())
		{
			HUD.Instance.DisplayPopupText(SceneObject.GetCurrentCantLeaveMessage());
		}
		else
		{
			AchievementSystem.Instance.LaunchDashboard();
		}
	}
	
	private void setMusicVolume(float v)
	{
		Vector3 p = musicSlider.position;
		// Volume v from 0 to 1 moves the slider from leftLimit toward rightLimit, which lies at
		// smaller x; e.g. left 2, right -2, v 0.5 gives x 0.
		p.x = leftLimit.position.x - Mathf.Abs(leftLimit.position.x - rightLimit.position.x) * v;
		musicSlider.position = p;
		// Charge bar offset runs from 0.5 at volume 0 down to 0 at full volume.
		musicChargebar.material.mainTextureOffset = new Vector2(0.5f - 0.5f * v, 0.0f);
	}
	
	private void setEffectsVolume(float v)
	{
		Vector3 p = effectsSlider.position;
		p.x = leftLimit.position.x - Mathf.Abs(leftLimit.position.x - rightLimit.position.x) * v;
		effectsSlider.position = p;
		effectsChargebar.material.mainTextureOffset = new Vector2(0.5f - 0.5f * v, 0.0f);
	}
	
	public void Update()
	{
		if(HasTouch())
		{
			// One touch is tested against both sliders; volume is written only on a hit, so a miss
			// calls neither setter.
			float volume = 0;
			if(handleSlider(musicCollider, ref volume))
			{
				SoundManager.Instance.setMusicVolume(volume);
				setMusicVolume(volume);
			}
			
			if(handleSlider(effectsCollider, ref volume))
			{
				SoundManager.Instance.setEffectsVolume(volume);
				setEffectsVolume(volume);
			}
		}
	}
	
	bool handleSlider(Collider col, ref float volume)
	{
		Vector2 position;

		position = GetTouchPosition();

		Ray ray = Camera.mainCamera.ScreenPointToRay(position);
		RaycastHit hit;

		if(col.Raycast(ray, out hit, Camera.mainCamera.farClipPlane))
		{
			// Hits past rightLimit clamp to 1 and past leftLimit to 0; otherwise the distance from
			// leftLimit over the span is negated because x decreases toward full volume, e.g. left
			// 2, right -2, hit 0 gives 0.5.
			if(hit.point.x < rightLimit.position.x)
			{
				volume = 1.0f;
			}
			else if(hit.point.x > leftLimit.position.x)
			{
				volume = 0.0f;
			}
			else
			{
				volume = -((hit.point.x - leftLimit.position.x) / Mathf.Abs(leftLimit.position.x - rightLimit.position.x));
			}
			
			return true;
		}

		return false;
	}
	
	#region Input
	private bool HasTouch()
	{
		if(Input.touchCount == 0)
		{
			return false;
		}
		return true;
	}
	
	private Vector2 GetTouchPosition()
	{
		// Only the first touch is read; Update checks HasTouch first, so the array is non-empty.
		return Input.touches[0].position;
	}
	#endregion
}
