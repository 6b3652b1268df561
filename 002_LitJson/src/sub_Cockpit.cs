/*
 * Builds the cockpit scene from Chapter1.CurrentState. It picks the ambience, shows one random
 * cat, and swaps in a state prefab while setting up the sonar and window buttons. One-time
 * dialogue popups and a big-fish warning are gated by flags saved in SceneState. The pirate-attack
 * voice is held back until the fade-in completes. Clicking a cat plays a mew that depends on
 * whether the attack state is current.
 */
using UnityEngine;
using System.Collections.Generic;

public class sub_Cockpit : SceneRoot
{	
	private	const  	string			UNDER_ATTACK_TEXT				= "We're under attack! Get back here!";	
	private const 	float			UNDER_ATTACK_TEXT_DELAY			= 14;
	private const  	string			ELECTRIC_STORM_TEXT				= "We've hit some kind of electrical storm and our sonar has been fried.  We can't go anywhere until you get it working again.";
	private const 	float			ELECTRIC_STORM_TEXT_DELAY		= 14;
	
	private const	string			SEEN_BIG_FISH_WARNING			= "SEEN_BIG_FISH_WARNING";
	private const	string			SEEN_TRAVEL_VIDEO				= "SEEN_TRAVEL_VIDEO";
	private const	string			SEEN_PIRATE_ATTACK				= "SEEN_PIRATE_ATTACK";
	
	/// <summary>
	/// sceneStates entries 0 to 3 are appended to this path for IN_PORT, ELECTRICAL_STORM,
	/// ELECTRICAL_STORM_FISH and PIRATE_ATTACK, so the list needs at least four names.
	/// </summary>
	private const 	string			pathToSceneStates				= "Prefabs/Chapters/One/Cockpit/";
	
	public	SceneChangeButton		sonarButton;
	public	GameObject				sonarTextButton;
	public	GameObject				windowsTextButton;
	public	SceneChangeButton		windowButton;
	
	public	List<string>			sceneStates						= new List<string>();
	
	public	List<GameObject>		cats							= new List<GameObject>();
	
	public	Renderer				sonarStatic;
	
	public	List<string>			BigFishWarnings;
	
	public	AmbiencePlayer			harberAmbience;
	public	AmbiencePlayer			underwaterAmbience;
	public	AmbiencePlayer			pirateAttackAmbience;
	public	List<AudioClip>			PirateAttackVoices;
	
	public	AudioClip				NormalCatMew;
	public 	AudioClip				PirateCatMew;
	
	/// <summary>
	/// The instantiated state prefab is parented under this object. UpdateState destroys the
	/// previous one before creating the next.
	/// </summary>
	private GameObject				currentState;
	
	/// <summary>
	/// Set when the attack popup is first shown, so one voice clip plays after the fade-in rather
	/// than during loading. It is cleared after that single play.
	/// </summary>
	private bool					playPirateAttackAudioClip;
	
	// SceneRoot Overrides
	protected override void OnSceneLoaded()
	{
		switch (Chapter1.CurrentState)
		{
		case Chapter1.Chapter1State.IN_PORT:
			{
				harberAmbience.Play();
				break;
			}
			
		case Chapter1.Chapter1State.ELECTRICAL_STORM:
		case Chapter1.Chapter1State.ELECTRICAL_STORM_FISH:
			{
				underwaterAmbience.Play();
				break;
			}
			
		case Chapter1.Chapter1State.PIRATE_ATTACK:
			{
				pirateAttackAmbience.Play();
				break;
			}
		}
		
		// All cats are hidden, then one is shown. Random.Range with int arguments excludes the
		// upper bound, so with 3 cats the index is 0, 1 or 2, and the list must not be empty.
		foreach(GameObject curCat in cats)
		{
			curCat.active = false;
		}
		
		cats[ Random.Range(0, cats.Count) ].active = true;
		
		
		UpdateState();

		
		// the first time in to the cockpit during the storm, show the storm dialogue
		if (Chapter1.CurrentState == Chapter1.Chapter1State.ELECTRICAL_STORM && SceneState.hasKey(SEEN_TRAVEL_VIDEO) == false)
		{
			// Only the presence of the key matters to hasKey. Writing it before the popup limits
			// the storm dialogue to the first visit in that state.
			SceneState.AddObject(SEEN_TRAVEL_VIDEO, "y");
			GameObject curPopup = (GameObject)Instantiate(Resources.Load("Prefabs/Popup_dialogue"));
			curPopup.GetComponent<DialogPopup>().OnInitialize(CharacterState.EMILY_WUSSY, ELECTRIC_STORM_TEXT, ELECTRIC_STORM_TEXT_DELAY);
		}
		
		// the first time in to the cockpit during the attack, show the attack dialogue
		if (Chapter1.CurrentState == Chapter1.Chapter1State.PIRATE_ATTACK && SceneState.hasKey(SEEN_PIRATE_ATTACK) == false)
		{
			SceneState.AddObject(SEEN_PIRATE_ATTACK, "y");
			playPirateAttackAudioClip = true;
			GameObject curPopup = (GameObject)Instantiate(Resources.Load("Prefabs/Popup_dialogue"));
			curPopup.GetComponent<DialogPopup>().OnInitialize(CharacterState.EMILY_WUSSY, UNDER_ATTACK_TEXT, UNDER_ATTACK_TEXT_DELAY);
		}
		
		// The sonar text button survives only in port, and the window text button survives only
		// during the attack.
		if (Chapter1.CurrentState != Chapter1.Chapter1State.IN_PORT)
		{
			Destroy(sonarTextButton);
		}
		
		if (Chapter1.CurrentState != Chapter1.Chapter1State.PIRATE_ATTACK)
		{
			Destroy(windowsTextButton);
		}
		
		// The base setup runs last, after the state prefab, cats and buttons are in place.
		base.OnSceneLoaded();
	}
	
	
	// Overrides SceneRoot
	public override void OnSceneFadeInComplete()
	{
		base.OnSceneFadeInComplete();
		
		if (playPirateAttackAudioClip)
		{
			// Play the sound here...
			AudioSource.PlayClipAtPoint(PirateAttackVoices[ Random.Range(0, PirateAttackVoices.Count) ], Vector2.zero);
			playPirateAttackAudioClip = false;
		}
	}
	
	// GUI Callbacks
	private void OnGUIButtonClicked(GUIButton buttonClicked)
	{
		foreach(GameObject curCat in cats)
		{
			// Skips destroyed cats. The first cat whose GUIButton is the clicked one plays its
			// mew, and the loop stops.
			if (curCat != null && curCat.GetComponent<GUIButton>() == buttonClicked)
			{
				if (Chapter1.CurrentState == Chapter1.Chapter1State.PIRATE_ATTACK)
				{
					AudioSource.PlayClipAtPoint(PirateCatMew, Vector3.zero);
				}
				else
				{
					AudioSource.PlayClipAtPoint(NormalCatMew, Vector3.zero);
				}
				break;
			}
		}
	}
	
	private void UpdateState()
	{
		// The sonar starts disabled, and only the two storm cases enable it again.
		sonarButton.disabled = true;
		
		if (currentState != null)
		{
			Destroy(currentState);
		}
		
		switch(Chapter1.CurrentState)
		{
			case Chapter1.Chapter1State.IN_PORT:
				// In port, the sonar static and the sonar button's renderer are hidden, and the
				// window leads to sub_obseravtionwindow_abovewater.
				sonarStatic.enabled = false;
				sonarButton.GetComponentInChildren<Renderer>().enabled = false;
				windowButton.scene = Scene.sub_obseravtionwindow_abovewater;
				currentState = (GameObject)Instantiate(Resources.Load(pathToSceneStates + sceneStates[0]));
				currentState.transform.parent = transform;
				break;
			
			case Chapter1.Chapter1State.ELECTRICAL_STORM:
				currentState = (GameObject)Instantiate(Resources.Load(pathToSceneStates + sceneStates[1]));
				currentState.transform.parent = transform;
				sonarButton.disabled = false;
				sonarButton.GetComponentInChildren<Renderer>().enabled = true;
				windowButton.scene = Scene.sub_obseravtionwindow_underwater;
				PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 6);
				break;
				
			case Chapter1.Chapter1State.ELECTRICAL_STORM_FISH:
				currentState = (GameObject)Instantiate(Resources.Load(pathToSceneStates + sceneStates[2]));
				currentState.transform.parent = transform;
				sonarButton.disabled = false;
				sonarButton.GetComponentInChildren<Renderer>().enabled = true;
				
				// Premium or Apple demo builds open sub_fish directly. Other builds route the
				// window to UpSell with zooming and the HUD off, and the up-sell menu gets
				// sub_fish as both destinations.
				if ( Bootloader.Instance.IsPremium  || Bootloader.Instance.IsAppleDemoBuild )
				{
					windowButton.scene = Scene.sub_fish;	
				}
				else
				{
					windowButton.scene = Scene.UpSell;
					
					windowButton.allowZooming = false;
					windowButton.destroyEverything = true;
					windowButton.showHUD = false;
				
					UpSellMenu.SetUpMenu( UpSellMenu.UP_SELL_MENU_TYPE.SOFT, Scene.sub_fish, Scene.sub_fish);
				}
			
				// The warning is shown once per saved state, with its text picked at random from
				// BigFishWarnings.
				if (SceneState.hasKey(SEEN_BIG_FISH_WARNING) == false)
				{
					SceneState.AddObject(SEEN_BIG_FISH_WARNING, "y");
					HUD.Instance.DisplayPopupText(BigFishWarnings[UnityEngine.Random.Range(0, BigFishWarnings.Count)]);
				}
				PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 9);
				break;
			
			case Chapter1.Chapter1State.PIRATE_ATTACK:
				currentState = (GameObject)Instantiate(Resources.Load(pathToSceneStates + sceneStates[3]));
				currentState.transform.parent = transform;
				
				sonarButton.disabled = true;
				sonarButton.GetComponentInChildren<Renderer>().enabled = false;
				
				windowButton.scene = Scene.sub_obseravtionwindow_underwater;
				
				// During the attack, the static's whole GameObject is deactivated, not just its
				// renderer.
				sonarStatic.gameObject.SetActiveRecursively(false);
				break;
		}
	}
}
