/*
 * Runs a staged collection puzzle: four item groups are collected in turn, then the dials are
 * turned to their correct sections, then orbs roll in and are picked up before the library scene
 * loads. A State value drives the flow. SetState starts a coroutine for that state and saves,
 * GoToNextState advances in a fixed order, and callbacks from groups, dials and flying orbs
 * trigger the advances. Progress survives reloads through SceneState keys for the state, the
 * chosen group indexes, per-group item flags, the current selection, dial sections and orb flags.
 * Grind mode plays two fixed batches of four groups before the dials.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;

public class house_Mona : SceneRoot
{
	#region Constants
	private const string PUZZLE_STATE_KEY = "puzzleStateKey";
	private const string GROUPS_KEY = "groupsKey";
	private const string GROUP_STATES_KEY = "groupStateKey";
	private const string GROUP_CURRENT_SELECTION_KEY = "groupCurrentSelectionKey";
	private const string DIAL_ROTATION_KEY = "dialRotation";
	private const string COLLECTED_ORBS_KEY = "collectedOrbsKey";
	
	/// <summary>
	/// Number of groups played per run; selectedIndexs, circles and the save string all assume this
	/// many.
	/// </summary>
	private const int TOTAL_ACTIVE_GROUPS = 4;
	#endregion

	#region Enums
	/// <summary>
	/// GrindMode1 plays groups 0 to 3 and GrindMode2 plays groups 4 to 7; Load plays the saved
	/// selection and New picks a random one.
	/// </summary>
	private enum LoadType
	{
		New,
		Load,
		GrindMode1,
		GrindMode2
	}
	
	/// <summary>
	/// The states run in declaration order; PUZZLE_STATE_KEY stores the name, which GetStartState
	/// parses back with getValueAsEnum.
	/// </summary>
	private enum State
	{
		GroupOne,
		GroupTwo,
		GroupThree,
		GroupFour,
		RotateDials,
		DispenseOrbs,
		PickUpOrbs,
		Done
	}
	#endregion
	
	#region Variables
	private State currentState	= State.GroupOne;

	public mona_Circle[] circles;
	
	public mona_CollectibleGroup[] groups;
	/// <summary>
	/// Maps play position (0 to 3, matching circles and progress bars) to an index into groups;
	/// GetGroup goes through it.
	/// </summary>
	private int[] selectedIndexs;

	public mona_Dial[] dials;
	public Animation orbsRollIn;
	/// <summary>
	/// True means the orb is still in the scene. SetOrbs shows only those entries, and a pickup
	/// clears the entry.
	/// </summary>
	private bool[] collectedOrb;
	public CollectibleInventoryItem[] collectibleOrbs;

	/// <summary>
	/// Play position of the group being collected; it is set to -1 by every non-collecting scene
	/// setup.
	/// </summary>
	private int currentGroupIndex = 0;
	
	public Material glowMat;
	public AudioClip completionSound;
	public AudioClip lightDialsSound;
	public AudioClip orbDispenseSound;
	
	/// <summary>
	/// Set only when the first grind batch is loaded, so that finishing group four loads the second
	/// batch instead of moving to the dials.
	/// </summary>
	private bool loadGrindMode2 = false;
	public ParticleSystem[] attentionDirectors;
	#endregion
	
	#region Methods
	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded();
		
		MiniGame.Start(SceneManager.Instance.currentScene.ToString());

		//turn off all attention directors at start of scene.
		for (int i=0; i<attentionDirectors.Length; ++i)
		{
			attentionDirectors[i].Stop();			
		}
		
		// Load needs the scene's base setup done first; the attention directors are stopped here
		// so that only group starts and the dial stage light them.
		Load(GetLoadType(), GetStartState());
	}
	
	protected override bool NeedsMiddleBarOpen()
	{
		return false;
	}

	/// <summary>
	/// Grind mode takes precedence over saved data; a saved group list means a reload, and anything
	/// else starts a new run.
	/// </summary>
	private LoadType GetLoadType()
	{
		LoadType type = LoadType.New;
		if (CheatSystem.Instance.GrindModeEnabled)
		{
			type = LoadType.GrindMode1;
		}
		else if (SceneState.hasKey(GROUPS_KEY))
		{
			type = LoadType.Load;
		}
		
		return type;
	}

	private void Load(LoadType loadType, State state)
	{
		// True only for the first grind batch. Loading GrindMode2 sets it to false, so the second
		// batch leads on to the dials.
		loadGrindMode2 = (loadType == LoadType.GrindMode1);
		
		// On the first load the dials have no Game yet, so restoring their saved sections triggers
		// no save or completion callbacks.
		SetDialRotations();
		for (int i = 0; i < dials.Length; i++) {
			dials[i].Game = this;
		}
		
		// Every group is hidden first; Use reactivates only the four selected ones.
		for (int i = 0; i < groups.Length; i++) {
			groups[i].gameObject.SetActiveRecursively(false);
		}
		
		selectedIndexs = GetSelectedGroups(loadType);
		for (int i = 0; i < selectedIndexs.Length; i++) {
			// Per-group trim flags are read under GROUP_STATES_KEY plus the group index, as Save
			// writes them.
			string key = GROUP_STATES_KEY + selectedIndexs[i];
			string flags = null;
			if (SceneState.hasKey(key))
			{
				flags = SceneState.getValue(key);
			}
			
			mona_CollectibleGroup group = GetGroup(i);
			// Group at play position i reports progress through circle i's progress bar. A null
			// flags value makes Use pick a fresh random set of items.
			group.Use(this, circles[i].progressBar, flags);
		}
		
		LoadCollectedOrbsState();
		SetState(state);
		
		// Load the flags if in collection state
		if (IsCollectingState(currentState) && SceneState.hasKey(GROUP_CURRENT_SELECTION_KEY))
		{
			GetGroup(currentGroupIndex).ApplySelectionFlags(SceneState.getValue(GROUP_CURRENT_SELECTION_KEY));
		}
	}
	
	public override void OnSceneFadeInComplete()
	{
		base.OnSceneFadeInComplete();
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry,48);
	}

	/// <summary>
	/// Without a saved string every orb counts as still present. A saved string such as "tft" marks
	/// orbs 0 and 2 as present and orb 1 as picked up.
	/// </summary>
	private void LoadCollectedOrbsState()
	{
		collectedOrb = new bool[collectibleOrbs.Length];
		if (SceneState.hasKey(COLLECTED_ORBS_KEY))
		{
			string flags = SceneState.getValue(COLLECTED_ORBS_KEY);
			for (int i = 0; i < flags.Length; i++)
			{
				collectedOrb[i] = flags[i]=='t';
			}
		}
		else
		{
			for (int i = 0; i < collectedOrb.Length; i++)
			{
				collectedOrb[i] = true;
			}
		}
	}
	
	private State GetStartState()
	{
		State state = State.GroupOne;
		// Auto-complete skips the groups and the dials and goes straight to the orb dispensing.
		if (CheatSystem.Instance.AutoCompletePuzzles)
		{
			state = State.DispenseOrbs;
		}
		else if (SceneState.hasKey(PUZZLE_STATE_KEY))
		{
			state = SceneState.getValueAsEnum<State>(PUZZLE_STATE_KEY);
		}
		return state;
	}

	private void GoToNextState()
	{
		// The saved in-progress selection belongs to the group just finished, so it is cleared
		// before any advance; otherwise a reload would apply it to the next group.
		ClearSaveSelection();
		if (currentState == State.GroupOne)
		{
			currentState = State.GroupTwo;
		}
		else if (currentState == State.GroupTwo)
		{
			currentState = State.GroupThree;
		}
		else if (currentState == State.GroupThree)
		{
			currentState = State.GroupFour;
		}
		else if (currentState == State.GroupFour)
		{
			// Load then calls SetState(GroupOne) for the second batch; after that, the SetState
			// below runs again with the state that Load left.
			if (loadGrindMode2)
			{
				loadGrindMode2 = false;
				Load(LoadType.GrindMode2, State.GroupOne);
			}
			else
			{
				currentState = State.RotateDials;
			}
		}
		else if (currentState == State.RotateDials)
		{
			currentState = State.DispenseOrbs;
		}
		else if (currentState == State.DispenseOrbs)
		{
			currentState = State.PickUpOrbs;
		}
		else if (currentState == State.PickUpOrbs)
		{
			currentState = State.Done;
		}
		else if (currentState == State.Done)
		{
			currentState = State.Done;
		}
		else
		{
			Debug.LogError("Case for state is missing: state = " + currentState);
		}
		
		SetState(currentState);
	}

	/// <summary>
	/// Called by each dial whenever it lands on its correct section, so completion is re-checked on
	/// every correct turn. Once all dials match, they are locked.
	/// </summary>
	public void OnDialCorrect()
	{
		if (AreAllDialsCorrect())
		{
			AudioSource.PlayClipAtPoint(completionSound, Vector3.zero);
			for (int i = 0; i < dials.Length; i++)
			{
				dials[i].disabled = true;
			}

			if (currentState == State.RotateDials)
			{
				GoToNextState();
			}
			else
			{
				Debug.LogError(string.Format("Game recieved Dial Completed event when the game was not in a proper state. Current State = {0}", currentState));
			}
		}
	}
	
	private bool AreAllDialsCorrect()
	{
		bool allCorrect = true;
		// The loop's increment reads dials[i].IsCorrect before i++. It checks dials in order,
		// stops after the first wrong one, and returns true when there are no dials.
		for (int i = 0; (i < dials.Length && allCorrect); allCorrect = dials[i].IsCorrect, i++) { }
		return allCorrect;
	}
	
	private void SetBallPickUp(bool isEnabled)
	{
		for (int i = 0; i < collectibleOrbs.Length; i++)
		{
			if (collectibleOrbs[i] != null)
			{
				collectibleOrbs[i].disabled = !isEnabled;
			}
		}
	}
	
	/// <summary>
	/// Raised when an object finishes flying. A matching orb is marked gone and saved at once, and
	/// the stage advances only when no orb is left.
	/// </summary>
	public void OnFlyFinished(GameObject gameObject)
	{
		for (int i = 0; i < collectibleOrbs.Length; i++)
		{
			if (collectibleOrbs[i] != null && collectibleOrbs[i].gameObject == gameObject)
			{
				collectedOrb[i] = false;
				SaveOrbState();
				break;
			}
		}
		
		bool noneLeft = true;
		for (int i = 0; i < collectibleOrbs.Length && noneLeft; i++)
		{
			noneLeft = !collectedOrb[i];
		}
		
		if (noneLeft)
		{
			GoToNextState();
		}
	}

	/// <summary>
	/// The coroutine runs up to its first yield during this call. Save then stores the new state
	/// straight away, even while the coroutine is still waiting.
	/// </summary>
	private void SetState(State state)
	{
		currentState = state;
		if (currentState == State.GroupOne)
		{
			StartCoroutine(SetSceneForGroupOne());
		}
		else if (currentState == State.GroupTwo)
		{
			StartCoroutine(SetSceneForGroupTwo());
		}
		else if (currentState == State.GroupThree)
		{
			StartCoroutine(SetSceneForGroupThree());
		}
		else if (currentState == State.GroupFour)
		{
			StartCoroutine(SetSceneForGroupFour());
		}
		else if (currentState == State.RotateDials)
		{
			StartCoroutine(SetSceneForRotateDials());
		}
		else if (currentState == State.DispenseOrbs)
		{
			StartCoroutine(SetSceneForDispenseOrbs());
		}
		else if (currentState == State.PickUpOrbs)
		{
			StartCoroutine(SetSceneForPickUpOrbs());
		}
		else if (currentState == State.Done)
		{
			StartCoroutine(SetSceneForDone());
		}
		else
		{
			Debug.LogError("Case for state is missing: state = " + currentState);
		}
		
		// Save the state
		Save();
	}

	/// <summary>
	/// When the covers are already open, as on the second grind batch, all of them close and the
	/// wait is the first cover's animation length before the group starts.
	/// </summary>
	private IEnumerator SetSceneForGroupOne()
	{
		bool needsToClose = false;
		for (int i = 0; i < circles.Length && !needsToClose; i++)
		{
			needsToClose = circles[i].cover.IsOpen;
		}
		
		if (needsToClose)
		{
			for (int i = 0; i < circles.Length; i++)
			{
				circles[i].cover.Close();
			}
			yield return new WaitForSeconds(circles[0].cover.AnimationLength);
		}
		
		OnGroupStart(0);
		yield return null;
	}
	
	private IEnumerator SetSceneForGroupTwo()
	{
		OnGroupStart(1);
		yield return null;
	}
	
	private IEnumerator SetSceneForGroupThree()
	{
		OnGroupStart(2);
		yield return null;
	}
	
	private IEnumerator SetSceneForGroupFour()
	{
		OnGroupStart(3);
		yield return null;
	}
	
	/// <summary>
	/// Dials are enabled (ShowDials(false)), the orbs are hidden and every attention director plays
	/// without a timed stop.
	/// </summary>
	private IEnumerator SetSceneForRotateDials()
	{
		currentGroupIndex = -1;
		DisableAllGroups();
		ShowDials(false);
		SetOrbs(false, false, false, 0);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry,49);
		
		// Play the attention getters
		for (int i = 0; i < attentionDirectors.Length; ++i)
		{
			attentionDirectors[i].Play();	
		}
		
		yield return null;
	}

	/// <summary>
	/// The orbs animate from time 0 with pickup disabled; after the clip's length the state moves
	/// on to PickUpOrbs.
	/// </summary>
	private IEnumerator SetSceneForDispenseOrbs()
	{
		yield return new WaitForSeconds(1);
		currentGroupIndex = -1;
		DisableAllGroups();
		ShowDials(true);
		SetOrbs(true, true, false, 0);
		AudioSource.PlayClipAtPoint(orbDispenseSound, Vector3.zero);
		yield return new WaitForSeconds(orbsRollIn.clip.length);
		GoToNextState();
	}

	/// <summary>
	/// The roll-in is sampled at its end so the orbs sit at rest without playing. If every orb was
	/// already collected before a reload, the puzzle goes straight to Done.
	/// </summary>
	private IEnumerator SetSceneForPickUpOrbs()
	{
		currentGroupIndex = -1;
		DisableAllGroups();
		ShowDials(true);
		SetOrbs(true, false, true, orbsRollIn.clip.length);
		int numLeft = 0;
		for (int i = 0; i < collectedOrb.Length; i++)
		{
			if (collectedOrb[i])
			{
				numLeft++;
			}
		}
		if (numLeft == 0)
		{
			SetState(State.Done);
		}
		yield return null;
	}

	/// <summary>
	/// Records completion in the chapter state, waits one second, then loads the library scene.
	/// </summary>
	private IEnumerator SetSceneForDone()
	{
		MiniGame.Complete(SceneManager.Instance.currentScene.ToString());
		currentGroupIndex = -1;
		DisableAllGroups();
		ShowDials(true);
		SetOrbs(false, false, false, 0);
		Chapter3.GetChapterSceneState().AddObject("COMPLETED_MONA", "t");
		yield return new WaitForSeconds(1);
		
		SceneManager.Instance.OnLoadScene(Scene.house_Library, false, true, true, Vignette.None, false, false);
	}
	
	/// <summary>
	/// isEnabled shows the roll-in object and samples it at time; isPlaying also plays it. Each orb
	/// is shown only while its collectedOrb entry is true, and allowPickUp switches their disabled
	/// flags.
	/// </summary>
	private void SetOrbs(bool isEnabled, bool isPlaying, bool allowPickUp, float time)
	{
		orbsRollIn.gameObject.SetActiveRecursively(isEnabled);
		if (isEnabled)
		{
			orbsRollIn.gameObject.SampleAnimation(orbsRollIn.clip, time);
			if (isPlaying)
			{
				orbsRollIn.Play();
			}
		}
		for (int i = 0; i < collectedOrb.Length; i++)
		{
			if (collectibleOrbs[i] != null)
			{
				collectibleOrbs[i].gameObject.SetActiveRecursively(collectedOrb[i]);
			}
		}
		SetBallPickUp(allowPickUp);
	}
	
	/// <summary>
	/// The parameter is the dials' disabled value. Every circle goes back to icon 0, and dials is
	/// indexed by circle count, so it needs at least as many entries.
	/// </summary>
	private void ShowDials(bool disabled)
	{
		for (int i = 0; i < circles.Length; i++)
		{
			circles[i].ChangeTo(0);
			dials[i].disabled = disabled;
		}
	}
	
	/// <summary>
	/// Locks every selected group, marks earlier groups finished (hidden, icon shown, bar full),
	/// and unlocks only the current one. The icon is offset by one, so selected group 5 shows icon
	/// 6, which leaves icon 0 for the dial stages.
	/// </summary>
	private void OnGroupStart(int groupIndex)
	{
		currentGroupIndex = groupIndex;
		for (int i = 0; i < selectedIndexs.Length; i++)
		{
			GetGroup(i).DisableCollection();
		}
		ProcessGroupsTill(currentGroupIndex);
		GetGroup(currentGroupIndex).EnabledCollection();
		circles[groupIndex].ChangeTo(selectedIndexs[groupIndex] + 1);
		
		// Play the attention getter
		StartCoroutine(playAttentionDirector(groupIndex));
		
		SetOrbs(false, false, false, 0);
	}
	
	/// <summary>
	/// Lights one group's attention director for five seconds.
	/// </summary>
	private IEnumerator playAttentionDirector (int a) 
	{
		attentionDirectors[a].Play();
		yield return new WaitForSeconds(5);
		attentionDirectors[a].Stop();
	}
	
	private void ProcessGroupsTill(int exclusiveEnd)
	{
		for (int i = 0; i < exclusiveEnd; i++)
		{
			GetGroup(i).gameObject.SetActiveRecursively(false);
			circles[i].ChangeTo(selectedIndexs[i] + 1);
			circles[i].progressBar.SetToFull();
		}
	}

	private void DisableAllGroups()
	{
		for (int i = 0; i < selectedIndexs.Length; i++)
		{
			GetGroup(i).gameObject.SetActiveRecursively(false);
		}
	}
	
	private mona_CollectibleGroup GetGroup(int index)
	{
		return groups[selectedIndexs[index]];
	}

	public void OnItemSelected()
	{
		SaveSelection();
	}

	public void OnDialTurned()
	{
		SaveDials();
	}

	public void OnGroupCompleted(mona_CollectibleGroup group)
	{		
		if (IsCollectingState(currentState))
		{
			GoToNextState();
		}
		else
		{
			Debug.LogError(string.Format("Game recieved Group Completed event when the game was not in a proper state. Current State = {0}", currentState));
		}
	}
	
	/// <summary>
	/// Returns null if the type matches no case.
	/// </summary>
	private int[] GetSelectedGroups(LoadType type)
	{
		int[] indexes = null;
		if (type == LoadType.GrindMode1 || type == LoadType.GrindMode2)
		{
			indexes = LoadGrindGroups(type == LoadType.GrindMode2);
		}
		else if (type == LoadType.Load)
		{
			indexes = LoadSelectedGroups();
		}
		else if (type == LoadType.New)
		{
			indexes = CreateGroupsToUse();
		}
		else
		{
			Debug.LogError("No case for LoadType " + type);
		}
		return indexes;
	}
	
	/// <summary>
	/// Second batch: with four slots the indexes are 4, 5, 6 and 7, so groups needs at least eight
	/// entries in grind mode.
	/// </summary>
	private int[] LoadGrindGroups(bool secondBatch)
	{
		int[] indexes = new int[TOTAL_ACTIVE_GROUPS];

		if (secondBatch)
		{
			// Use the groups after the original TOTAL_ACTIVE_GROUPS
			for (int i = 0; i < indexes.Length; i++)
			{
				indexes[i] = indexes.Length + i;
			}
		}
		else
		{
			// Use the first TOTAL_ACTIVE_GROUPS
			for (int i = 0; i < indexes.Length; i++)
			{
				indexes[i] = i;
			}
		}
		
		return indexes;
	}
	
	/// <summary>
	/// Parses a string such as "2 0 5 3". If the count is wrong, the error is logged and every slot
	/// stays 0.
	/// </summary>
	private int[] LoadSelectedGroups()
	{
		int[] indexes = new int[TOTAL_ACTIVE_GROUPS];
		string value = SceneState.getValue(GROUPS_KEY);
		string[] split = value.Split(' ');

		if (split.Length == TOTAL_ACTIVE_GROUPS)
		{
			for (int i = 0; i < split.Length; i++)
			{
				indexes[i] = int.Parse(split[i]);
			}
		}
		else
		{
			Debug.LogError(string.Format("There should only be {1} indexes, why is there {0}?", split.Length, TOTAL_ACTIVE_GROUPS));
		}
		
		return indexes;
	}
	
	/// <summary>
	/// Writes the state, the selected indexes joined by spaces with the trailing space removed, and
	/// the active-item flags of every group keyed by its index in groups, which is what Load reads
	/// back.
	/// </summary>
	private void Save()
	{
		// Save the current state
		SceneState.AddObject(PUZZLE_STATE_KEY, currentState.ToString());
		
		// Save the current indexes
		StringBuilder builder = new StringBuilder(32);
		for (int i = 0; i < selectedIndexs.Length; i++)
		{
			builder.Append(selectedIndexs[i]);
			builder.Append(' ');
		}
		builder.Remove(builder.Length - 1, 1);
		SceneState.AddObject(GROUPS_KEY, builder.ToString());
		
		// Save the state of each group
		for (int i = 0; i < groups.Length; i++)
		{
			SceneState.AddObject(GROUP_STATES_KEY + i, groups[i].CreateFlags());
		}
	}
	
	private void SaveOrbState()
	{
		char[] chars = new char[collectibleOrbs.Length];
		for (int i = 0; i < chars.Length; i++)
		{
			if (collectedOrb[i])
			{
				chars[i] = 't';
			}
			else
			{
				chars[i] = 'f';
			}
		}
		SceneState.AddObject(COLLECTED_ORBS_KEY, new string(chars));
	}
	
	/// <summary>
	/// Keys are DIAL_ROTATION_KEY plus the dial index, e.g. "dialRotation0", which SetDialRotations
	/// reads back and defaults to section 0.
	/// </summary>
	private void SaveDials()
	{
		for (int i = 0; i < dials.Length; i++)
		{
			SceneState.AddObject(DIAL_ROTATION_KEY + i, dials[i].CurrentSection.ToString());
		}
	}

	private void SaveSelection()
	{
		SceneState.AddObject(GROUP_CURRENT_SELECTION_KEY, GetGroup(currentGroupIndex).CreateSelectionFlags());
	}
	
	private void ClearSaveSelection()
	{
		SceneState.removeValue(GROUP_CURRENT_SELECTION_KEY);
	}
	
	private void SetDialRotations()
	{
		for (int i = 0; i < dials.Length; i++)
		{
			int section = 0;
			if (SceneState.hasKey(DIAL_ROTATION_KEY + i))
			{
				section = int.Parse(SceneState.getValue(DIAL_ROTATION_KEY + i));
			}
			dials[i].SetSector(section);
		}
	}

	/// <summary>
	/// While collecting, a hint is used only if an unselected active item remains, but the method
	/// reports true in both cases. In RotateDials the first wrong dial snaps to its correct
	/// section, and that can complete the dials through SetSector. Other states return false.
	/// </summary>
	protected override bool OnHintUsed()
	{
		bool hintUsed = false;
		if (IsCollectingState(currentState))
		{
			mona_CollectibleObject item = GetGroup(currentGroupIndex).GetNextItem();
			if (item != null)
			{
				item.Hint();
				HUD.Instance.DecHint();
			}
			else
			{
				HUD.Instance.DisplayPopupText("That seems to be it for that group.");
			}
			hintUsed = true;
		}
		else if (currentState == State.RotateDials)
		{
			for (int i = 0; i < dials.Length && !hintUsed; i++)
			{
				if (!dials[i].IsCorrect)
				{
					dials[i].SetSector(dials[i].correctSection);
					hintUsed = true;
					HUD.Instance.DecHint();
				}
			}
		}
		
		return hintUsed;
	}

	protected override bool HasHints()
	{
		return true;
	}
	
	/// <summary>
	/// Makes one random swap per entry to mix 0..groups.Length-1, then keeps the first four. With 8
	/// groups, the result could be 5, 2, 7, 0, and groups needs at least four entries.
	/// </summary>
	private int[] CreateGroupsToUse()
	{
		int[] groupIndexes = new int[TOTAL_ACTIVE_GROUPS];

		int[] possibleIndexes = new int[groups.Length];
		for (int i = 0; i < possibleIndexes.Length; i++)
		{
			possibleIndexes[i] = i;
		}
		for (int i = 0; i < possibleIndexes.Length; i++)
		{
			int end = UnityEngine.Random.Range(0, possibleIndexes.Length);
			int start = UnityEngine.Random.Range(0, possibleIndexes.Length);
			int temp = possibleIndexes[end];
			possibleIndexes[end] = possibleIndexes[start];
			possibleIndexes[start] = temp;
		}
		
		for (int i = 0; i < groupIndexes.Length; i++)
		{
			groupIndexes[i] = possibleIndexes[i];
		}
		
		return groupIndexes;
	}
	
	private static bool IsCollectingState(State state)
	{
		return state == State.GroupOne || state == State.GroupTwo || state == State.GroupThree || state == State.GroupFour;
	}
	#endregion
}
