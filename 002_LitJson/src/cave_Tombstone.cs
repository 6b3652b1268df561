/*
 * Tombstone puzzle vignette. Symbol blocks from the inventory go into slots, and when every slot
 * holds its correct symbol the door opens to show a glove. Collecting the glove completes the
 * vignette. The state enum and the slot contents are written to SceneState on each change and read
 * back on load. SetScene is the single place where the state changes, and each state's coroutine
 * sets the door pose, popups and glove for that state.
 */
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class cave_Tombstone : VignetteRoot
{
	private enum State
	{
		Placing,
		Openning,
		Openned,
		Taken,
		Done,
	}
	
	/// <summary>
	/// Index 0 is the empty slot. The other names are joined to in_block_ for inventory items and
	/// to slot_ for slot objects, so index 2 gives in_block_pentagon and slot_pentagon.
	/// </summary>
	private static string[] symbolsTable = new string[] {
		"blank", 
		"circle", 
		"pentagon", 
		"square", 
		"triangle", 
		"triangleSquare", 
		"twoTriangle", 
	};

	private const string TOMBSTONE_SCENE_STATE	= "TOMBSTONE_SCENE_STATE";
	private const string TOMBSTONE_SLOT_FLAGS	= "TOMBSTONE_SLOT_FLAGS";

	private State currentState;
	private bool firstTimeOpened = true;

	public tomb_Slot[] slots;
	public Animation tombDoorAnimation;
	public TextPopupButton slotTextPopUp;
	public TextPopupButton backGraveTextPopUp;
	public TextPopupButton bottomGraveTextPopUp;
	public CollectibleInventoryItem glove;
	public AudioClip setSlotSound;
	public AudioClip slideSound;

	#region Overrides

	protected override void OnVignetteLoaded (SceneRoot curRoot)
	{
		base.OnVignetteLoaded (curRoot);
		MiniGame.Start(vignetteName);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 64);
		// Only the first load finds no FIRST_TIME_OPENED key; holding all six blocks at that
		// moment unlocks the achievement.
		firstTimeOpened = !SceneState.hasKey("FIRST_TIME_OPENED");
		if (firstTimeOpened)
		{
			firstTimeOpened = false;
			SceneState.AddObject("FIRST_TIME_OPENED", firstTimeOpened.ToString());
			
			if (InventoryManager.Instance.inventoryState.HasItem("in_block_circle") &&
				InventoryManager.Instance.inventoryState.HasItem("in_block_pentagon") &&
				InventoryManager.Instance.inventoryState.HasItem("in_block_square") &&
				InventoryManager.Instance.inventoryState.HasItem("in_block_triangle") &&
				InventoryManager.Instance.inventoryState.HasItem("in_block_triangleSquare") &&
				InventoryManager.Instance.inventoryState.HasItem("in_block_twoTriangle") )
			{
				AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.ALWAYS_BE_PREPARED);
			}	
		}

		SetScene(GetStartState());
	}
	/// <summary>
	/// Cheat path: each wrong non-blank symbol goes back to the inventory as its block and its slot
	/// is blanked. Then every block the player holds is placed into its own slot, and the door
	/// opens if that makes all slots correct.
	/// </summary>
	private void AutoComplete()
	{
		for (int i = 0; i < slots.Length; i++)
		{
			if (!slots[i].IsCorrect() && slots[i].GetCurrentIndex() != 0)
			{
				InventoryManager.Instance.OnAddItem("in_block_"+symbolsTable[slots[i].GetCurrentIndex()], false);
				slots[i].Set(0);
			}
		}

		for (int i =1;i<symbolsTable.Length;i++)
			TrySlot(symbolsTable[i]);
		
		if (IsCorrect())
			SetScene(State.Openning);
	}
	#endregion

	#region Scene Status

	private State GetStartState()
	{
		State startState	= State.Placing;
		if(SceneState.hasKey(TOMBSTONE_SCENE_STATE))
			startState	= SceneState.getValueAsEnum<State>(TOMBSTONE_SCENE_STATE);
		return startState;
	}

	#endregion

	#region Item Hit Inputs

	/// <summary>
	/// The item's name gives the symbol and the hit collider's name gives the slot; if either
	/// lookup fails, the call ends without saving. A correct board opens the door only from
	/// Placing.
	/// </summary>
	public void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit)
	{
		int symbolIndex = -1;
		int slotIndex = -1;
		symbolIndex = GetSymbolIndexFromName(magnifierHit.item.name);
		if (symbolIndex < 0) return ;
		
		slotIndex = GetSlotIndexFromName(magnifierHit.colliderName);
		if (slotIndex < 0) return ;
		slots[slotIndex].Set(symbolIndex);
		AudioSource.PlayClipAtPoint(setSlotSound, Vector3.zero);
		if (IsCorrect())
		{
			if(currentState == State.Placing)
				SetScene(State.Openning);
			else
				Debug.LogError(string.Format("Invalid operation for current state. CurrentState = {0}", currentState));			
		}
		Save();
	}

	public void OnFlyFinished (GameObject gameObject)
	{		         
		if (gameObject == glove.gameObject)
			SetScene(State.Done);
		else
		    StartCoroutine(DelayReset ());		       
	}
		

	IEnumerator DelayReset ()
	{
		// After one frame, each slot whose symbol has flown off is blanked and made to accept
		// blocks again, and then the board is saved.
		yield return null;
		foreach (tomb_Slot slot in slots)			
			slot.TryToResetToDefault();
		Save();		
	}	
	#endregion		
		
	#region Slots helpers

	private int GetSlotIndexFromName(string name) 
	{
		for (int i = 0; i < slots.Length; i++)
			if (slots[i].name == name)
				return i;
		Debug.LogError("Did not find tile: " + name);
		return -1;
	}
	
	private int GetSymbolIndexFromName(string name) 
	{
		for (int i = 0; i < symbolsTable.Length; i++)
		{
			// EndsWith is case-sensitive, so in_block_twoTriangle doesn't match triangle and
			// in_block_triangleSquare doesn't match square.
			if (name.EndsWith(symbolsTable[i]))
				return i;
		}
		Debug.LogError(string.Format("Could not find an index for the name {0}", name));		
		return -1;
	}
	
	private bool IsCorrect()
	{
		bool correct = true;
		// The step clause reads slot i before incrementing, so the loop stops after the first
		// wrong slot; with no slots, the result is true.
		for (int i=0; i<slots.Length && correct; correct = slots[i].IsCorrect(), i++);
		return correct;
	}
	
	private void AutoCompleteSlots()
	{
		foreach (tomb_Slot slot in slots) 
			if (!slot.IsCorrect())
				slot.AutoComplete();
	}
	
	private void LoadSlotsFromString(string flags)
	{
		if (flags.Length!=slots.Length)
			Debug.LogError(string.Format("Invalid flag length of {0} should be {1}", flags.Length, slots.Length));
		else
		{
			for (int i=0; i<flags.Length; i++)
			{
				// Subtracting 48, the code of the character 0, turns each digit back into a symbol
				// index, so "031" gives 0, 3 and 1. Save does the reverse. If the length doesn't
				// match, this is only logged and the slots keep their contents.
				int index = flags[i]-48;
				slots[i].Set(index);
			}
		}
	}

	#endregion

	#region State Coroutine
	
	/// <summary>
	/// The handler runs up to its first yield before Save, so slot changes made on entry, such as
	/// flags loaded in Placing, are included in the save.
	/// </summary>
	void SetScene(State state)
	{
		currentState	= state;
		switch(currentState)
		{
		case State.Placing:
			StartCoroutine(OnSetSceneToPlacing());
			break;
		case State.Openning:
			StartCoroutine(OnSetSceneOpenningTomb());
			break;
		case State.Openned:
			StartCoroutine(OnSetSceneOpenTomb());
			break;
		case State.Taken:
			StartCoroutine(OnSetSceneTaken());
			break;
		case State.Done:
			StartCoroutine(OnSetSceneDone());
			break;
		default:
			Debug.LogError(string.Format("Missing case for state = {0}", state));
			break;
		}
		Save();
	}

	//Animation
	private void SetTombToClose()
	{
		tombDoorAnimation.gameObject.SampleAnimation(tombDoorAnimation.clip, 0);
	}

	private void SetTombToOpen()
	{
		tombDoorAnimation.gameObject.SampleAnimation(tombDoorAnimation.clip, tombDoorAnimation.clip.length);
	}

	private void OpenTombDoor()
	{
		SetTombToClose();
		tombDoorAnimation.Play();
		AudioSource.PlayClipAtPoint(slideSound, Vector3.zero);
	}

	//Data
	private void Save()
	{
		SceneState.AddObject(TOMBSTONE_SCENE_STATE, currentState.ToString());
		char[] symbolIndexes = new char[slots.Length];
		for (int i = 0; i < symbolIndexes.Length; i++)
			symbolIndexes[i] = (char)(slots[i].GetCurrentIndex() + 48);
		string slotString = new string(symbolIndexes);
		SceneState.AddObject(TOMBSTONE_SLOT_FLAGS, slotString);
	}

	IEnumerator OnSetSceneToPlacing()
	{
		if (SceneState.hasKey(TOMBSTONE_SLOT_FLAGS))
			LoadSlotsFromString(SceneState.getValue(TOMBSTONE_SLOT_FLAGS));
		else	//Reset board
		{
			for (int i=0; i<slots.Length; i++)
				slots[i].Set(0);
		}
		SetTombToClose();
		
		slotTextPopUp.gameObject.SetActiveRecursively(true);
		backGraveTextPopUp.gameObject.SetActiveRecursively(true);
		bottomGraveTextPopUp.gameObject.SetActiveRecursively(true);
		
		glove.gameObject.SetActiveRecursively(false);
		
		if (CheatSystem.Instance.AutoCompletePuzzles)
			AutoComplete();
		yield return null;
	}
	
	IEnumerator OnSetSceneOpenningTomb()
	{
		AutoCompleteSlots();
		OpenTombDoor();

		slotTextPopUp.gameObject.SetActiveRecursively(false);
		backGraveTextPopUp.gameObject.SetActiveRecursively(true);
		bottomGraveTextPopUp.gameObject.SetActiveRecursively(false);

		glove.gameObject.SetActiveRecursively(true);
		
		// Openned is entered once the door clip's length has passed.
		yield return new WaitForSeconds(tombDoorAnimation.clip.length);
		SetScene(State.Openned);
		yield return null;
	}

	IEnumerator OnSetSceneOpenTomb()
	{
		// Openned and Taken pose the board and door without animation, so reloading in these
		// states shows the tomb already open; the two states differ only in whether the glove is
		// shown.
		AutoCompleteSlots();
		SetTombToOpen();

		slotTextPopUp.gameObject.SetActiveRecursively(false);
		backGraveTextPopUp.gameObject.SetActiveRecursively(true);
		bottomGraveTextPopUp.gameObject.SetActiveRecursively(false);

		glove.gameObject.SetActiveRecursively(true);
		
		yield return null;
	}

	IEnumerator OnSetSceneTaken()
	{
		AutoCompleteSlots();
		SetTombToOpen();

		slotTextPopUp.gameObject.SetActiveRecursively(false);
		backGraveTextPopUp.gameObject.SetActiveRecursively(true);
		bottomGraveTextPopUp.gameObject.SetActiveRecursively(false);
		
		glove.gameObject.SetActiveRecursively(false);

		yield return null;
	}

	IEnumerator OnSetSceneDone()
	{
		Complete();
		MiniGame.Complete(vignetteName);
		yield return null;
	}
	#endregion

	#region Overrides
	protected override bool OnHintUsed ()
	{
		bool slotWasCleared = false;
		// The first loop returns the first wrong non-blank symbol to the player. Only if none was
		// returned does the second loop place the first block the player holds into its own slot,
		// so each hint does at most one action.
		for (int i = 0; i < slots.Length && !slotWasCleared; slotWasCleared = slots[i].TryToReturnToPlayer(), i++);
		for (int i = 1; i < symbolsTable.Length && !slotWasCleared; slotWasCleared = TrySlot(symbolsTable[i]), i++);	
		
		if (currentState == State.Placing && IsCorrect())
		        SetScene(State.Openning);					
		
		// A hint is charged only when one of those actions happened, and not when the
		// auto-complete cheat is on.
		if (slotWasCleared && !CheatSystem.Instance.AutoCompletePuzzles)
			HUD.Instance.DecHint();	
		
		Save();
		return slotWasCleared;	
	}
	
	protected override bool HasHints ()
	{
		return true;
	}
	
	private bool TrySlot (string symbol)
	{
		bool itemWasRemoved = false;
		// For the symbol circle, in_block_circle is removed from the inventory and slot_circle is
		// set to its correct symbol. It returns false when the player doesn't hold the block.
		string itemName = "in_block_"+symbol; 
		if (InventoryManager.Instance.HasItem(itemName))
		{
			InventoryManager.Instance.RemoveItem(itemName, true);
			string slotName = "slot_"+symbol;
			int slotIndex = GetSlotIndexFromName(slotName);
			slots[slotIndex].AutoComplete ();	
			itemWasRemoved = true;	
		}
		return itemWasRemoved;
	}
	#endregion	
}
