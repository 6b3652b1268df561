/*
 * Runs the radio puzzle. Wire, antenna and knob items are fitted by magnifier drops or hints. Once
 * all three are fitted, a turn-on knob appears; pressing it powers the radio. Turning the tuning
 * knob then moves a tuning line across station positions, playing each station's sound or static.
 * Releasing the knob on the headquarters station shows a dialog and completes the puzzle after a
 * delay. Part, power and tuning state are saved to scene state and restored by Load.
 */
using UnityEngine;
using System.Collections;

public class sub_radio : VignetteRoot {
	public const string ANTENNA_STATE = "ANTENNA_STATE";
	public const string CORD_STATE = "CORD_STATE";
	public const string KNOB_STATE = "KNOB_STATE";
	public const string RADIO_ON_STATE = "RADIO_ON_STATE";
	public const string TUNING_POSITION_STATE = "TUNING_POSITION_STATE";

	// Text for the speech boxes to show up
	private const string COMPLETE_ASSEMBLY_TEXT = "Great job getting the radio working.  See if you can tune it into Headquarters!";
	/// <summary>
	/// Seconds the completion dialog stays up.
	/// </summary>
	private const float COMPLETE_ASSEMBLY_TEXT_DELAY = 9f;
	private const string FOUND_STATION_TEXT = "Yes that's headquarters!  We're receiving our mission coordinates from them now.";
	private const float FOUND_STATION_TEXT_DELAY = 8;
	
	/// <summary>
	/// Index of the headquarters station, used by HasFoundStation and JumpToHQStation.
	/// </summary>
	private const int HQ_INDEX = 2;
	
	// radio items
	private const string WIRE_ITEM = "in_wire";
	private const string ANTENNA_ITEM = "in_hanger";
	private const string KNOB_ITEM = "in_knob";
	
	public float turningSpeed = 1f;
	/// <summary>
	/// The tuning line's local x is clamped between these: -45 is the right end, -155 the left end.
	/// </summary>
	private float minimumTuningValue = -45;
	private float maximumTuningValue = -155;

	// objects to turn on/off
	public GameObject antenna;
	public GameObject powerCord;
	public GameObject knob;
	public GameObject knobLines;
	public GameObject antennaText;
	public GameObject powerCordText;
	public GameObject knobText;
	public GameObject turnOnKnob;
	public GameObject turnOnKnobText;
	public Transform turnOnDial;
	
	public Animation radioLights;
	public Transform tuningLine;
	private bool radioOn;
	public GameObject tuningKnob;
	private GUIButton tuningKnobButton;
	public Transform tuningKnobDial;
	public TextPopupButton fixRadioTextButton;
	public GameObject blankRadioStation;
	public GameObject[] radioStations;
	
	private bool isCompleted=false;
	private GameObject currentDialog;
	private AudioSource myAudio;
	public AudioClip installWire;
	public AudioClip installAntenna;
	public AudioClip installKnob;
	public AudioClip staticSound;
	public AudioClip[] radioStationSounds;
	private bool firstTimeOpened = true;

	private void Awake() {
	    myAudio = audio;
	}

	protected override void OnVignetteLoaded(SceneRoot sceneRoot) {
		base.OnVignetteLoaded(sceneRoot);
		MiniGame.Start(vignetteName);

		Load();
		
		// Only the key's presence matters: it is written once, so the first-open check and
		// achievement run a single time.
		firstTimeOpened = !SceneState.hasKey("FIRST_TIME_OPENED");
		if (firstTimeOpened)
		{
			firstTimeOpened = false;
			SceneState.AddObject ("FIRST_TIME_OPENED",firstTimeOpened.ToString ());
			
			// The achievement requires holding all three radio parts when the radio is first
			// opened.
			if (InventoryManager.Instance.inventoryState.HasItem(KNOB_ITEM) && InventoryManager.Instance.inventoryState.HasItem(ANTENNA_ITEM) && InventoryManager.Instance.inventoryState.HasItem(WIRE_ITEM))
			{
				AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.ALWAYS_BE_PREPARED);
			}
		}
	}
	
	private void Save()
	{
		SceneState.AddObject (ANTENNA_STATE, antenna.active.ToString ());
		SceneState.AddObject (CORD_STATE, powerCord.active.ToString ());
		SceneState.AddObject (KNOB_STATE, knob.active.ToString ());
		SceneState.AddObject (RADIO_ON_STATE, radioOn.ToString ());
		SceneState.AddObject (TUNING_POSITION_STATE, tuningLine.localPosition.x.ToString ());
	}
	
	private void Load()
	{
		// All station displays start hidden with the blank display shown; checkTuning corrects
		// this once the radio is on.
		foreach (GameObject go in radioStations)
		{
			go.SetActive (false);
		}
		blankRadioStation.SetActive (true);
		if (SceneState.hasKey(TUNING_POSITION_STATE))
		{
			Vector3 pos = tuningLine.localPosition;
			pos.x = float.Parse (SceneState.getValue (TUNING_POSITION_STATE));
			tuningLine.localPosition = pos;
		}
		if (SceneState.hasKey (ANTENNA_STATE))
		{
			antenna.SetActive(bool.Parse (SceneState.getValue (ANTENNA_STATE)));
		}
		else
			antenna.SetActive (false);
		if (SceneState.hasKey (CORD_STATE))
		{
			powerCord.SetActive(bool.Parse (SceneState.getValue (CORD_STATE)));
		}
		else
			powerCord.SetActive (false);
		if (SceneState.hasKey (KNOB_STATE))
		{
			knob.SetActive(bool.Parse (SceneState.getValue (KNOB_STATE)));
			// The knob lines follow the knob's saved state.
			knobLines.SetActive(knob.active);
		}
		else
		{
			knob.SetActive (false);
			knobLines.SetActive(false);
		}
		
		// The hint label for each fitted part is removed so it no longer shows.
		if (antenna.active)
		{
			Destroy (antennaText);
		}
		if (powerCord.active)
		{
			Destroy (powerCordText);
		}
		if (knob.active)
		{
			Destroy (knobText);
		}
		
		if (SceneState.hasKey (RADIO_ON_STATE))
		{
			radioOn = bool.Parse (SceneState.getValue (RADIO_ON_STATE));
		}
		else
			radioOn = false;

		checkForTurnOnKnobActive();

		if (radioOn)
		{
			activateRadio();
			// Sampling the lights clip at time 1 shows them lit without replaying the turn-on
			// animation.
			radioLights.gameObject.SampleAnimation(radioLights.clip, 1);
			checkTuning();
		}

		// Cheater below.
		if (CheatSystem.Instance.AutoCompletePuzzles == true)
		{
			// Five hint steps match what OnHintUsed can do: fit three parts, turn on, and jump to
			// headquarters.
			for (int i = 0; i < 5; ++i)
			{
				UseHint();
			}
		}
	}

	private void checkForTurnOnKnobActive()
	{
		// After activateRadio destroys the turn-on knob, this check is skipped.
		if (turnOnKnob != null)
		{
			if (IsAssemblyCompleted())
			{
				turnOnKnob.SetActive(true);
				Destroy(turnOnKnobText);
			}
			else turnOnKnob.SetActive(false);	
		}
	}

	private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit)
	{
		if (magnifierHit.item != null)
		{
			// Item names are matched exactly, so only the three part items do anything.
			switch (magnifierHit.item.name)
			{
			    case WIRE_ITEM:
			        AddWire();
			        break;
			    case ANTENNA_ITEM:
			        AddAntenna();
			        break;
			    case KNOB_ITEM:
			        AddKnob();
			        break;
			}
			checkForTurnOnKnobActive();
		}
	}

	void AddWire()
    {
		powerCord.SetActive(true);
        Destroy(powerCordText);
		AudioSource.PlayClipAtPoint(installWire, Vector3.zero);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives,(int)LogBookUnlocks.ChapterOne.Objective.CrossOutRadioCord);
		if (IsAssemblyCompleted()){
			OnCompleteAssembly();
		}
		Save();

		// Each part install saves first, then tells the parent scene to refresh its radio state.
		ParentScene.SendMessage("OnUpdateRadioState");
    }

    void AddAntenna()
    {
		antenna.SetActive(true);
        Destroy(antennaText);
		AudioSource.PlayClipAtPoint(installAntenna, Vector3.zero);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives,(int)LogBookUnlocks.ChapterOne.Objective.CrossOutRadioAntenna);
		if (IsAssemblyCompleted()){
			OnCompleteAssembly();
		}
		Save();
		
		ParentScene.SendMessage("OnUpdateRadioState");
    }

    void AddKnob()
    {
		knobLines.SetActive(true);
		knob.SetActive (true);
        Destroy(knobText);
		AudioSource.PlayClipAtPoint(installKnob, Vector3.zero);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives,(int)LogBookUnlocks.ChapterOne.Objective.CrossOutRadioDial);
		if (IsAssemblyCompleted()){
			OnCompleteAssembly();
		}
		Save();
		
		ParentScene.SendMessage("OnUpdateRadioState");
    }

	/// <summary>
	/// Whether or not the items are in the radio
	/// </summary>
	/// <returns>true if all items are in the radio, false otherwise</returns>
	private bool IsAssemblyCompleted()
	{
		// All three parts must be active for the radio to be ready.
		return (powerCord.active && antenna.active && knob.active);
	}
	
	void OnCompleteAssembly()
	{
		currentDialog = Instantiate (Resources.Load ("Prefabs/Popup_dialogue")) as GameObject;
		CameraZoomer.Instance.Reset(3f);
		currentDialog.GetComponent<DialogPopup>().OnInitialize(CharacterState.EMILY_NORMAL, COMPLETE_ASSEMBLY_TEXT, COMPLETE_ASSEMBLY_TEXT_DELAY);
	}

	protected override void OnGUIButtonClicked (GUIButton b)
	{
		base.OnGUIButtonClicked (b);
		
		if (b.gameObject == turnOnKnob)
		{
			TurnOn();
		}
	}

	private void GUIKnobControlChanged(GUIKnobControl.GUIKnobEvent knobEvent) {
		moveTuningBar(knobEvent.deltaDegrees);
	}

	private void GUIKnobControlSet(GUIKnobControl.GUIKnobEvent knobEvent) {
		updateRadioTuneState();
	}
	
	private void moveTuningBar(float amount)
	{
		// Tuning moves only once the turn-on knob is gone, which activateRadio ensures when the
		// radio powers on.
		if (turnOnKnob == null)
		{
			float newX = tuningLine.localPosition.x + (amount * turningSpeed);
			// Clamps into [-155, -45]. For example, x = -150 moved by -10 becomes -155.
			newX = (newX < maximumTuningValue) ? maximumTuningValue : newX;
			newX = (newX > minimumTuningValue) ? minimumTuningValue : newX;
			tuningLine.localPosition = new Vector3(newX,tuningLine.localPosition.y,tuningLine.localPosition.z);
			checkTuning();
		}
	}
	
	void TurnOn()
	{
		activateRadio();
		radioLights.Play();
		
		// Save changes
		Save();
		
		// Let the room know changes were made
		ParentScene.SendMessage("OnUpdateRadioState");
		GestureStacker.Transition(GestureType.Sub_Radio);
	}
	
	void checkTuning()
	{
		// does the radio station match anything
		bool foundMatch = false;
        for (int i = 0; i < radioStations.Length; i++)
        {
			float tuningPosition = GetPositionForStation(i);
			// A station matches within 3 units of its position. For example, station 2 sits at
			// -105, so x from -108 to -102 (exclusive) plays it.
			if (Mathf.Abs(tuningLine.localPosition.x - tuningPosition) < 3)
			{
			    // The clip is swapped only when it differs, so dragging within a station doesn't
			    // restart the sound.
			    if (myAudio.clip != radioStationSounds[i])
			    {
			        myAudio.Stop ();
			        myAudio.clip = radioStationSounds[i];
			        myAudio.Play ();
			    }
				radioStations [i].SetActive (true);
                foundMatch = true;
			}
			else
				radioStations [i].SetActive (false);
        }
        
		// no matches
		if (!foundMatch && myAudio.clip != staticSound)
		{
			myAudio.Stop ();
			myAudio.clip = staticSound;
			myAudio.Play ();
		}
		// The blank display shows exactly when no station matched.
		blankRadioStation.SetActive(!foundMatch);

	}
    
    void updateRadioTuneState()
    {
        // Runs when the tuning knob is released. It fires only once, because HasFoundStation is
        // false after isCompleted is set.
        if (HasFoundStation())
        {
            if (currentDialog != null)
            {
                // Any earlier dialog, such as the assembly one, is replaced rather than stacked.
                Destroy(currentDialog);
            }
            CameraZoomer.Instance.Reset(3f);
            currentDialog = Instantiate (Resources.Load ("Prefabs/Popup_dialogue")) as GameObject;
            currentDialog.GetComponent<DialogPopup>().OnInitialize(CharacterState.EMILY_NORMAL, FOUND_STATION_TEXT, FOUND_STATION_TEXT_DELAY);
            MiniGame.Complete(vignetteName);
            StartCoroutine (delayedSuccess());
            
            // Removing the button stops further tuning input after success.
            Destroy(tuningKnobButton);
            isCompleted=true;
        }
    }
    
    private bool HasFoundStation()
    {
		return (Mathf.Abs(tuningLine.localPosition.x - GetPositionForStation (HQ_INDEX)) < 3) && !isCompleted;
	}
	
	private void JumpToHQStation()
	{
		Vector3 pos = tuningLine.localPosition;
		pos.x = GetPositionForStation (HQ_INDEX);
		tuningLine.localPosition = pos;
		
		checkTuning();
        updateRadioTuneState();
	}
	
	private float GetPositionForStation(int i) {
		// Stations sit 20 units apart starting at -65: index 0 is -65, 1 is -85, 2 is -105.
		return -45f - (i + 1) * 20;
	}
	
	IEnumerator delayedSuccess()
	{
		GUIController.Instance.IsActive = false;
		// The GUI is locked for five seconds (8 minus 3) while the headquarters dialog plays, then
		// the logbook entries unlock and the puzzle completes.
		yield return new WaitForSeconds(FOUND_STATION_TEXT_DELAY - 3);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives,(int)LogBookUnlocks.ChapterOne.Objective.CrossOutRadio);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, (int)LogBookUnlocks.ChapterOne.Entry.FinishRadio1);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, (int)LogBookUnlocks.ChapterOne.Entry.FinishRadio2);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, (int)LogBookUnlocks.ChapterOne.Entry.FinishRadio3);
		GUIController.Instance.IsActive = true;
		Complete();
		ParentScene.SendMessage("OnRadioFixed");
	}

	void activateRadio()
	{
		radioOn = true;
		Destroy(turnOnKnob);
		Vector3 rot = turnOnDial.localEulerAngles;
		// Sets the power dial to its on angle of 300 degrees.
		rot.z = 300;
		turnOnDial.localEulerAngles = rot;
		Destroy (fixRadioTextButton);
		Destroy (tuningKnob.GetComponent<InteractiveObject>());
		// The tuning knob's interactive component is swapped for a hold-enabled button.
		tuningKnobButton = tuningKnob.AddComponent<GUIButton>();
		tuningKnobButton.allowHold = true;
		
		// Check to see if the radio turned on at the correct frequency
		checkTuning ();
	}

#region Hints

	protected override bool OnHintUsed ()
	{
		bool usedHint = false;
		
		// Look for missing items from the radio
		if (!IsAssemblyCompleted())
		{
			// Only one missing part is fitted per hint, in wire, antenna, knob order, and only if
			// it is in the inventory.
			if (!powerCord.active && InventoryManager.Instance.HasItem (WIRE_ITEM))
	        {
       	     	AddWire ();
				InventoryManager.Instance.RemoveItem (WIRE_ITEM, true);
				usedHint = true;
        	}
       		else if (!antenna.active && InventoryManager.Instance.HasItem (ANTENNA_ITEM))
       	 	{
				AddAntenna ();
				InventoryManager.Instance.RemoveItem (ANTENNA_ITEM, true);
				usedHint = true;
        	}
			else if (!knob.active && InventoryManager.Instance.HasItem (KNOB_ITEM))
			{
				AddKnob ();
				InventoryManager.Instance.RemoveItem (KNOB_ITEM, true);
				usedHint = true;
			}
			// If no missing part is held, no hint is spent and false is returned.
			checkForTurnOnKnobActive();
		}
		else if (!radioOn)
		{
			TurnOn ();
			usedHint = true;
		}
		else if (!HasFoundStation())
		{
			JumpToHQStation ();
			usedHint = true;
		}
		
		// a hint was used, so we need to reduce the amount of hints
		if (usedHint && !CheatSystem.Instance.AutoCompletePuzzles)
		{
			HUD.Instance.DecHint ();
		}
		
		return usedHint;
	}
	
	protected override bool HasHints ()
	{
		return true;
	}

#endregion //Hints
}
