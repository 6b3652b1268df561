/*
 * Runs a two-stage letter minigame whose progress is kept in SceneState. Opening the letter
 * scatters the letters onto random empty mounts; pressing a mount creates a LetterMagnifier for
 * its letter, and OnLettersFound marks a letter found. When every letter is found, the puzzle
 * letters are dealt at random onto message mounts, and the player swaps pairs by clicking two
 * message buttons until their first characters spell puzzleSolution, ignoring case. Each change is
 * saved as comma-separated text, which Load reads back when the vignette loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LetterPuzzle : VignetteRoot 
{
	public GameObject letterClosed;
	public GameObject letterOpen;
	public List<Transform> letters = new List<Transform>(); 
	public List<Transform> letterMounts = new List<Transform>();
	
	public GameObject letterMagnifierPrefab;
	public Transform pairingRoot;
	public GameObject[] messageMounts;
	public GameObject[] remainingLetters;
	public GameObject[] puzzleLetters; 
	public string puzzleSolution;
	public Animation spinAnimation;
	public AudioClip letterOpenSound;
	public AudioClip letterErasedSound;
	public AudioClip letterHighlightedSound;
	public AudioClip puzzleVictorySound;
	
	/// <summary>
	/// Message mount index of the first clicked message button, or -1 when no click is waiting for
	/// a partner.
	/// </summary>
	private int firstLetterSelectedIndex = -1;
	/// <summary>
	/// Indexed by letter: the mount that letter sits on, or -1.
	/// </summary>
	private int[] letterPairings;
	private bool[] completedLetters;
	/// <summary>
	/// Indexed by puzzle letter: the message mount it occupies, or -1 before stage two.
	/// </summary>
	private int[] puzzleLetterPairings;
	
	/// <summary>
	/// Set only during the cheat auto-solve loop, so OnHintUsed skips HUD.Instance.DecHint for
	/// those hints.
	/// </summary>
	private bool dontChargeForHints = false;
	
	public const string LETTER_OPEN_STATE = "LETTER_OPEN_STATE";
	public const string LETTER_SCRAMBLE = "LETTER_SCRAMBLE";
	public const string COMPLETED_LETTERS = "COMPLETED_LETTERS";
	public const string LETTER_POSITIONS = "LETTER_POSITIONS";
	
		
	void Awake()
	{
		letterPairings = new int[letterMounts.Count];
		completedLetters = new bool[letters.Count];
		puzzleLetterPairings = new int[puzzleLetters.Length];
	}
	
	protected override void OnVignetteLoaded(SceneRoot sceneRoot)
	{
		base.OnVignetteLoaded(sceneRoot);
		MiniGame.Start(vignetteName);
		Load();
	}
	
	/// <summary>
	/// The open flag is always written; each array is joined with commas and the trailing comma cut
	/// off, so letterPairings {2,-1,0} becomes "2,-1,0". The scramble is written only while the
	/// letter is open.
	/// </summary>
	void Save()
	{
		SceneState.AddObject(LETTER_OPEN_STATE, letterOpen.active.ToString());
		
		if (letterOpen.active)
		{
			string letterPairingsString = string.Empty;
			for (int i = 0; i < letterPairings.Length; ++i)
			{
				letterPairingsString += letterPairings[i].ToString() + ",";
			}
			letterPairingsString = letterPairingsString.Substring(0, letterPairingsString.Length-1);
			SceneState.AddObject(LETTER_SCRAMBLE, letterPairingsString);
		}
		
		string completedLetterString = string.Empty;
		for (int i = 0; i < completedLetters.Length; ++i)
		{
			completedLetterString += completedLetters[i].ToString() + ",";
		}
		if (completedLetterString != string.Empty)
		{
			completedLetterString = completedLetterString.Substring(0, completedLetterString.Length-1);
			SceneState.AddObject(COMPLETED_LETTERS, completedLetterString);
		}
		
		string puzzleLetterPositionsString = string.Empty;
		for (int i = 0; i < puzzleLetterPairings.Length; ++i)
		{
			// Unassigned entries are skipped, but updateStage1Completion assigns all of them at
			// once, so LETTER_POSITIONS exists only after stage two has begun; OnHintUsed relies
			// on that to tell the stages apart.
			if (puzzleLetterPairings[i] != -1)
			{
				puzzleLetterPositionsString += puzzleLetterPairings[i].ToString() + ",";
			}
		}
		if (puzzleLetterPositionsString != string.Empty)
		{
			puzzleLetterPositionsString = puzzleLetterPositionsString.Substring(0, puzzleLetterPositionsString.Length-1);
			SceneState.AddObject(LETTER_POSITIONS, puzzleLetterPositionsString);
		}
	}
	
	/// <summary>
	/// While the letter is closed nothing more is read. Otherwise it clears everything, rebuilds
	/// stage one from the scramble and the found letters, then re-enters stage two from saved
	/// positions, or calls updateStage1Completion, which starts a fresh deal only if every letter
	/// is already found.
	/// </summary>
	void Load()
	{
		if (SceneState.hasKey(LETTER_OPEN_STATE))
		{
			letterOpen.SetActiveRecursively(bool.Parse(SceneState.getValue(LETTER_OPEN_STATE)));
			letterClosed.SetActiveRecursively(!letterOpen.active);
		}
		else
		{
			letterOpen.SetActiveRecursively(false);
			letterClosed.SetActiveRecursively(true);
		}
		
		if (!letterOpen.active)
		{
			return;
		}
		
		resetValues();
		
		if (SceneState.hasKey(LETTER_SCRAMBLE))
		{
			Debug.Log("SceneState.hasKey(LETTER_SCRAMBLE) = true");
			string letterPairingsString = SceneState.getValue(LETTER_SCRAMBLE);
			string[] letterPairingsStringArray = letterPairingsString.Split(new char[] { ',' });
			for (int i = 0; i < letterPairingsStringArray.Length; ++i)
			{
				int pairIndex = int.Parse(letterPairingsStringArray[i]);
				letterPairings[i] = pairIndex;
				
				if (pairIndex != -1)
				{
					Transform currentLetter = letters[i];
				
					letters[i].gameObject.active = true;
					letterMounts[pairIndex].gameObject.SetActiveRecursively(true);
					currentLetter.parent = letterMounts[pairIndex];
					currentLetter.localPosition = Vector3.zero;
					currentLetter.localEulerAngles = Vector3.zero;
				}
			}
		}
		else
		{
			Debug.Log("SceneState.hasKey(LETTER_SCRAMBLE) = false");
		}
		
		if (SceneState.hasKey(COMPLETED_LETTERS))
		{
			Debug.Log("SceneState.hasKey(COMPLETED_LETTERS) = true");
			string completedLetterString = SceneState.getValue(COMPLETED_LETTERS);
			string[] completedLetterStringArray = completedLetterString.Split(new char[] { ',' });
			for (int i = 0; i < completedLetterStringArray.Length; ++i)
			{
				completedLetters[i] = bool.Parse(completedLetterStringArray[i]);
				// A found letter is hidden together with its counterpart named with the letter's
				// name plus "_b"; OnHintUsed finds the cutout by the same naming rule.
				if (completedLetters[i])
				{
					letters[i].gameObject.active = false;
					pairingRoot.Find(letters[i].name + "_b").gameObject.SetActiveRecursively(false);
				}
			}
		}
		else
		{
			Debug.Log("SceneState.hasKey(COMPLETED_LETTERS) = false");
		}
		
		if (SceneState.hasKey(LETTER_POSITIONS))
		{
			Debug.Log("SceneState.hasKey(LETTER_POSITIONS) = true");
			
			string puzzleLetterPairingsString = SceneState.getValue(LETTER_POSITIONS);
			string[] puzzleLetterPairingsArray = puzzleLetterPairingsString.Split(new char[] { ',' });
			for (int i = 0; i < puzzleLetterPairingsArray.Length; ++i)
			{
				puzzleLetterPairings[i] = int.Parse(puzzleLetterPairingsArray[i]);
			}
			
			initializePuzzleLetters();
		}
		else
		{
			Debug.Log("SceneState.hasKey(LETTER_POSITIONS) = false");
			updateStage1Completion();
		}
		
	}
	
	void resetValues()
	{
		for (int i = 0; i < letterPairings.Length; ++i)
		{
			letterPairings[i] = -1;
		}
		
		for (int i = 0; i < letters.Count; ++i)
		{
			letters[i].gameObject.active = false;
		}
		
		for (int i = 0; i < letterMounts.Count; ++i)
		{
			letterMounts[i].gameObject.SetActiveRecursively(false);
		}
		
		for (int i = 0; i < completedLetters.Length; ++i)
		{
			completedLetters[i] = false;
		}
		
		for (int i = 0; i < puzzleLetters.Length; ++i)
		{
			puzzleLetters[i].SetActiveRecursively(false);
		}
		
		for (int i = 0; i < messageMounts.Length; ++i)
		{
			messageMounts[i].SetActiveRecursively(false);;
		}
		
		for (int i = 0; i < puzzleLetterPairings.Length; ++i)
		{
			puzzleLetterPairings[i] = -1;
		}
	}
	
	/// <summary>
	/// Hides the found letter's mount, clears its pairing and marks it found.
	/// updateStage1Completion runs before Save, so finding the last letter also saves the new
	/// stage-two positions.
	/// </summary>
	void OnLettersFound(int letterIndex)
	{
		AudioSource.PlayClipAtPoint(letterErasedSound, Vector3.zero);
		
		letterMounts[letterPairings[letterIndex]].gameObject.SetActiveRecursively(false);
		letterPairings[letterIndex] = -1;
		completedLetters[letterIndex] = true;
		updateStage1Completion();
		Save();
	}
	
	/// <summary>
	/// Each letter gets a random start mount and probes forward, wrapping around, for the first
	/// mount with no child. Example: 5 mounts, start 3, mounts 3 and 4 taken: it tries 3, 4, then
	/// (3+2)%5 = 0. A letter that finds no free mount stays active with its pairing at -1.
	/// </summary>
	void initializeLetterScramble()
	{
		resetValues();
		for(int i = 0; i < letters.Count; ++i)
		{
			Transform currentLetter = letters[i];
			currentLetter.gameObject.active = true;
			int currentMountIndex = Random.Range(0, letterMounts.Count);
			for(int j = 0; j < letterMounts.Count; ++j)
			{
				int currentPlacingIndex = (currentMountIndex + j)%letterMounts.Count;
				if (letterMounts[currentPlacingIndex].childCount == 0)
				{
					letterMounts[currentPlacingIndex].gameObject.SetActiveRecursively(true);
					currentLetter.parent = letterMounts[currentPlacingIndex];
					currentLetter.localPosition = Vector3.zero;
					currentLetter.localEulerAngles = Vector3.zero;
					
					letterPairings[i] = currentPlacingIndex;
					break;
				}
			}
		}
		
		Save();
	}
	
	/// <summary>
	/// Mount buttons are named "mount_" plus a 1-based number, so "mount_3" is mount index 2. Only
	/// the mount's first child is used; its letter index is found by searching letterPairings and
	/// stays -1 if no letter is paired with that mount.
	/// </summary>
	protected void OnGUIButtonPressed(GUIButton b)
	{
		if (b.name.StartsWith("mount_"))
		{
			int currentMountIndex = int.Parse(b.name.Substring(6))-1;
			foreach(Transform t in b.transform)
			{
				// Find the corresponding letter
				int letterIndex = -1;
				for(int i = 0; i < letterPairings.Length; ++i)
				{
					if (letterPairings[i] == currentMountIndex)
					{
						letterIndex = i;
						break;
					}
				}
				
				GameObject letterMagnifierPurchase = Instantiate(letterMagnifierPrefab) as GameObject;
				LetterMagnifier letterScript = letterMagnifierPurchase.GetComponent<LetterMagnifier>();
				letterScript.Init(t.gameObject, letterIndex);
				letterScript.SetOverColor(Color.yellow);
				AudioSource.PlayClipAtPoint(letterHighlightedSound, Vector3.zero);
				break;
			}
		}
	}
	
	/// <summary>
	/// With every letter found (also when completedLetters is empty), it shows the message mounts
	/// and deals the puzzle letters as a random permutation: each pick removes its index from the
	/// pool, so no two letters share a mount. Each remainingLetters entry of the same index flies
	/// to that mount, and the puzzle letters appear after a delay.
	/// </summary>
	void updateStage1Completion()
	{
		// Check if first part of the puzzle is complete
		bool completed = true;
		for(int i = 0; i < completedLetters.Length; ++i)
		{
			if (!completedLetters[i])
			{
				completed = false;
			}
		}
		
		if (completed)
		{
			// Shows the message that is made up of the found letters
			for(int i = 0; i < messageMounts.Length; ++i)
			{
				messageMounts[i].SetActiveRecursively(true);;
			}
			
			// Pair the destination mounts with the puzzle letters randomly
			List<int> destinationIndexes = new List<int>();
			for(int i = 0; i < puzzleLetters.Length; ++i)
			{
				destinationIndexes.Add(i);
			}
			for(int i = 0; i < puzzleLetters.Length; ++i)
			{
				int index = Random.Range(0, destinationIndexes.Count);
				puzzleLetterPairings[i] = destinationIndexes[index];
				destinationIndexes.RemoveAt(index);
				
				// Start the fly for the remaining mail letters, which signals the end of the letter
				// finding minigame.
				FlyToLocation fly = remainingLetters[i].AddComponent<FlyToLocation>();
				fly.Initialize(messageMounts[puzzleLetterPairings[i]].transform.position);
			}
			
			StartCoroutine(delayedShowPuzzleLetters());
		}
	}
	
	/// <summary>
	/// Depends only on puzzleLetterPairings, so Load and delayedShowPuzzleLetters can both use it:
	/// it hides the scramble letters and remainingLetters, seats each puzzle letter on its message
	/// mount, enables every message button and clears any pending selection.
	/// </summary>
	void initializePuzzleLetters()
	{
		foreach(Transform t in letters)
		{
			t.gameObject.SetActiveRecursively(false);
		}
		
		for(int i = 0; i < remainingLetters.Length; ++i)
		{
			remainingLetters[i].SetActiveRecursively(false);
		}
		
		for(int i = 0; i < puzzleLetters.Length; ++i)
		{
			puzzleLetters[i].SetActiveRecursively(true);
			puzzleLetters[i].transform.parent = messageMounts[puzzleLetterPairings[i]].transform;
			puzzleLetters[i].transform.localPosition = Vector3.zero;
			puzzleLetters[i].transform.localEulerAngles = Vector3.zero;
		}
		
		for(int i = 0; i < messageMounts.Length; ++i)
		{
			messageMounts[i].SetActiveRecursively(true);
			messageMounts[i].GetComponent<GUIButton>().enable();
		}
		
		firstLetterSelectedIndex = -1;
	}
	
	/// <summary>
	/// Waits 1.5 seconds after the remaining letters start flying before showing the puzzle
	/// letters. Under the auto-complete cheat it then uses hints, free of charge, until
	/// isPuzzleFinished is true.
	/// </summary>
	IEnumerator delayedShowPuzzleLetters()
	{
		yield return new WaitForSeconds(1.5f);
		initializePuzzleLetters();
		
		if (CheatSystem.Instance.AutoCompletePuzzles)
		{
			dontChargeForHints = true;
			while(!isPuzzleFinished())
			{
				UseHint();
			}
			dontChargeForHints = false;
		}
	}
	
	/// <summary>
	/// Message buttons are named "message" plus a number; Substring(7) skips those seven
	/// characters, so "message4" is mount 4. A first click is remembered; a second click on the
	/// same mount cancels and one on another mount swaps the two letters, and in both cases the
	/// button gets enable() and the selection resets to -1.
	/// </summary>
	protected override void OnGUIButtonClicked(GUIButton b)
	{
		base.OnGUIButtonClicked(b);
		if (b.name.StartsWith("message"))
		{
			int messageIndex = int.Parse(b.name.Substring(7));
			if (firstLetterSelectedIndex == -1)
			{
				firstLetterSelectedIndex = messageIndex;	
			}
			else
			{
				if (messageIndex == firstLetterSelectedIndex)
				{
					b.enable();
				}
				else
				{
					b.enable();
					swapLettersAtIndices(firstLetterSelectedIndex, messageIndex);
				}
				firstLetterSelectedIndex = -1;
			}
		}
		else
		{
			switch(b.name)
			{
			case "letter_btn":
				{
					// Open the letter
					letterClosed.SetActiveRecursively(false);
					letterOpen.SetActiveRecursively(true);
					AudioSource.PlayClipAtPoint(letterOpenSound, Vector3.zero);
					initializeLetterScramble();
					
					// The cheat marks every letter found and hides all mounts, so
					// updateStage1Completion deals stage two at once; the Save after it records
					// that.
					if (CheatSystem.Instance.AutoCompletePuzzles)
					{
						for (int i = 0; i < completedLetters.Length; ++i)
						{
							completedLetters[i] = true;
						}
						for(int i = 0; i < letterMounts.Count; ++i)
						{
							letterMounts[i].gameObject.SetActiveRecursively(false);
						}
						updateStage1Completion();
					}
					Save();
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Both arguments are message mount indices; the parameter firstLetterSelectedIndex hides the
	/// field of the same name. The letters on the two mounts trade places, each flying to its new
	/// mount, then the pairings are updated and saved. Example: letter 0 on mount 2 and letter 3 on
	/// mount 5 end as letter 0 on 5 and letter 3 on 2.
	/// </summary>
	void swapLettersAtIndices(int firstLetterSelectedIndex, int buttonIndex)
	{
		// Figure out which letters are at the selected indices
		int firstLetterIndex = -1;
		int secondLetterIndex = -1;
		for(int i = 0; i < puzzleLetterPairings.Length; ++i)
		{
			if (puzzleLetterPairings[i] == firstLetterSelectedIndex)
			{
				firstLetterIndex = i;
			}
			else if (puzzleLetterPairings[i] == buttonIndex)
			{
				secondLetterIndex = i;
			}
		}
		
		puzzleLetters[firstLetterIndex].transform.parent = messageMounts[buttonIndex].transform;
		Destroy(puzzleLetters[firstLetterIndex].GetComponent<FlyToLocation>());
		FlyToLocation flyFirst = puzzleLetters[firstLetterIndex].AddComponent<FlyToLocation>();
		flyFirst.Initialize(messageMounts[buttonIndex].transform.position);
		
		puzzleLetters[secondLetterIndex].transform.parent = messageMounts[firstLetterSelectedIndex].transform;
		Destroy(puzzleLetters[secondLetterIndex].GetComponent<FlyToLocation>());
		FlyToLocation flySecond = puzzleLetters[secondLetterIndex].AddComponent<FlyToLocation>();
		flySecond.Initialize(messageMounts[firstLetterSelectedIndex].transform.position);
		
		messageMounts[firstLetterSelectedIndex].GetComponent<GUIButton>().enable();
		
		puzzleLetterPairings[firstLetterIndex] = buttonIndex;
		puzzleLetterPairings[secondLetterIndex] = firstLetterSelectedIndex;
		
		Save();
		
		checkForPuzzleEnd();
	}
	
	void checkForPuzzleEnd()
	{
		if (isPuzzleFinished())
		{
			MiniGame.Complete(vignetteName);
			AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.THE_SECRET_TO_BEING_A_GOOD_KING);
			
			AudioSource.PlayClipAtPoint(puzzleVictorySound, Vector3.zero);
			StartCoroutine(delayedSolutionAnimation());
		}
	}
	
	/// <summary>
	/// Writes the first character of each puzzle letter's name at the index of the mount it sits
	/// on, then compares that word with puzzleSolution, ignoring case. Example: names starting I,
	/// K, G, N on mounts 1, 0, 3, 2 spell "KING". Every pairing must be assigned before this runs.
	/// </summary>
	bool isPuzzleFinished()
	{
		char[] checkArray = new char[puzzleSolution.Length];
		for(int i = 0; i < puzzleLetterPairings.Length; ++i)
		{
			checkArray[puzzleLetterPairings[i]] = puzzleLetters[i].name[0];
		}
		string currentWord = new string(checkArray);
		
		return (currentWord.ToUpper() == puzzleSolution.ToUpper());
	}
	
	/// <summary>
	/// Keeps the GUI off through a 3 second camera reset and the spin clip, then unlocks the log
	/// entry, sends OnPuzzleSolved to the parent scene and calls Complete. beach_Airplane has such
	/// a handler; DontRequireReceiver lets the message go unhandled without error.
	/// </summary>
	IEnumerator delayedSolutionAnimation()
	{
		GUIController.Instance.IsActive = false;
		CameraZoomer.Instance.Reset(3.0f);
		
		yield return new WaitForSeconds(3.0f);
		
		spinAnimation.Play();
		
		yield return new WaitForSeconds(spinAnimation.clip.length);
		
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 32);
		ParentScene.SendMessage("OnPuzzleSolved", SendMessageOptions.DontRequireReceiver);
		
		GUIController.Instance.IsActive = true;
		Complete();
	}
	
	/// <summary>
	/// The stage is read from SceneState: opened but without LETTER_POSITIONS means stage one,
	/// where a random unfound letter and its cutout are marked with particle effects. In stage two
	/// one wrong letter is fixed by a swap. Returns false if LETTER_OPEN_STATE was never saved, or
	/// if no letter is wrong, after re-running the win check.
	/// </summary>
	protected override bool OnHintUsed()
	{
		bool hintUsed = false;
		if (SceneState.hasKey(LETTER_OPEN_STATE))
		{
			// Give hint to first component of puzzle
			if (!SceneState.hasKey(LETTER_POSITIONS))
			{
				// Get list of incomplete letters
				List<int> incompleteIndices = new List<int>(completedLetters.Length);
				for(int i = 0; i < completedLetters.Length; ++i)
				{
					if (!completedLetters[i])
					{
						incompleteIndices.Add(i);
					}
				}
				
				int hintIndex = incompleteIndices[Random.Range(0, incompleteIndices.Count)];
				Transform hintLetter = letters[hintIndex];
				GameObject cutout = GameObject.Find(hintLetter.name + "_b");
			
				Instantiate(Resources.Load("Effects/hint_particle"), hintLetter.position+new Vector3(0, 0, 100), Quaternion.identity);
				Instantiate(Resources.Load("Effects/hint_particle"), cutout.transform.position+new Vector3(0, 0, 100), Quaternion.identity);
				
				if (!dontChargeForHints)
				{
					HUD.Instance.DecHint();
				}
				hintUsed = true;
			}
			else
			{
				// Check what letters are in the wrong places
				char[] checkArray = new char[puzzleSolution.Length];
				for(int i = 0; i < puzzleLetterPairings.Length; ++i)
				{
					checkArray[puzzleLetterPairings[i]] = puzzleLetters[i].name[0];
				}
				
				List<int> incorrectIndices = new List<int>(puzzleSolution.Length);
				for(int i = 0; i < puzzleSolution.Length; ++i)
				{
					// This comparison ignores case, like isPuzzleFinished.
					if (char.ToUpper(checkArray[i]) != char.ToUpper(puzzleSolution[i]))
					{
						incorrectIndices.Add(i);
					}
				}
				
				if (incorrectIndices.Count > 0)
				{
					// Picks a random wrong position, then the first other wrong position whose
					// solution character equals the character now at the first one; the swap puts
					// that character where it belongs. Example: solution "KING", current "GINK":
					// wrong positions are 0 and 3; picking 0 (G) finds 'G' at 3, and the swap
					// gives "KING". If nothing matches, secondIndex stays 0.
					int firstRandomIndex = Random.Range(0, incorrectIndices.Count);
					int firstIndex = incorrectIndices[firstRandomIndex];
					incorrectIndices.RemoveAt(firstRandomIndex);
					
					// Search for the first occurance of the character in the incorrect list
					int secondIndex = 0;
					for(int i = 0; i < puzzleSolution.Length; ++i)
					{
						if (incorrectIndices.Contains(i) && char.ToUpper(puzzleSolution[i]) == char.ToUpper(checkArray[firstIndex]))
						{
							secondIndex = i;
							break;
						}
					}
					
					if (!dontChargeForHints)
					{
						HUD.Instance.DecHint();
					}
					
					hintUsed = true;
					
					// Automatically swap these letters, user can swap back if necessary.
					swapLettersAtIndices(firstIndex, secondIndex);
				}
				else
				{
					checkForPuzzleEnd();
				}
			}
		}
		
		return hintUsed;
	}

	protected override bool HasHints()
	{
		return true;
	}
}
