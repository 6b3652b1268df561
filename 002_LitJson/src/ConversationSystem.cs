/*
 * Runs a branching dialogue read from a JSON asset: steps are keyed by name, each with text,
 * optional sounds and answers that jump to another step. Initialize starts a coroutine that parses
 * the file with LitJson, loads a character prefab, caches the answer buttons and shows the first
 * step, resuming from the step last saved in the scene state. DisplayMessage lays out speaker
 * names, text, a separator and answer buttons from the top down, counts seen steps toward an
 * achievement, and closes on the end step. Answer clicks chain DisplayMessage and sound playback,
 * and a toggle stores a mute flag in the shared game state.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using LitJson;

#region ConversationSystem classes

/// <summary>
/// Mapped by LitJson from one answer entry; jump names the step shown when this answer is picked.
/// The inventory fields are kept as raw JsonData.
/// </summary>
public class ConversationAnswer
{
    public string text;
    public string jump;

    public JsonData never_in_inventory;
    public JsonData not_in_inventory;
    public JsonData was_in_inventory;
    public JsonData is_in_inventory;
}

/// <summary>
/// One step of the tree; _continue receives the JSON key "continue", which the loader renames
/// before parsing because continue is a C# keyword.
/// </summary>
public class ConversationStep
{
    public JsonData conditions;
    public string text;
    public string _continue;
    public string skip;
    public string sting;
	public string setflag;
    public string[] sound;
    /// <summary>
    /// Stays -1 unless the JSON supplies a value.
    /// </summary>
    public int sting_volume = -1;
    public List<ConversationAnswer> answers;
    public bool isAchievementItem;
}

/// <summary>
/// Root of the file; tree maps step names to steps, and multipersonConversation is matched against
/// the exact strings "no" and "yes".
/// </summary>
public class ParsedConversation
{
    public string character;
    public int achievementRequiredConversations;
    public string image;
    public double background_alpha;
    public JsonData replacements;

    public string multipersonConversation = "no";
    public Dictionary<string, ConversationStep> tree;
}
#endregion

public class ConversationSystem : MonoBehaviour {
	public GUIButton buttonClose;
	public GUIToggleButton buttonSound;
	public AudioClip DialogCloseSound;
		
	private ConversationStep currentMessage;

	/// <summary>
	/// Layout constants in local units: the least height of an answer, the gap after each answer,
	/// and the space kept below the separator.
	/// </summary>
	private const float MIN_ENTRY_SPACING = 55.0f;
	private const float ENTRY_PADDING = 20.0f;
	private const float SPACE_FOR_SEPARATION_LINE = 70.0f;
	
	public List<TextProcessor> MainChatSpaces;
	public List<TextMesh> NameTextFields;
	public GameObject SeparationLine;

    /// <summary>
    /// Parallel to ChatButtonGameObjects: index i holds that button's text processors and its
    /// GUIButton, filled in InitializeCoRoutine.
    /// </summary>
    List<TextProcessor[]> ChatButtonResponses = new List<TextProcessor[]>(4);
    List<GUIButton> ChatButtons = new List<GUIButton>(4);
	public List<GameObject> ChatButtonGameObjects;
	
	public GameObject displayCharacter;
	
	private TextAsset conversationJsonFile;
    private ParsedConversation convertedConversation;

	float conversationToSeparationBarMargin;
	float buttonMargin;
	
    public const string START = "start";
    public const string END = "end";
	
	/// <summary>
	/// Keys in the scene states: the mute flag lives in the shared GAME_STATE scene, the other
	/// three in this conversation's own scene.
	/// </summary>
	private const string SOUND_DISABLED = "SOUND_DISABLED";
	private const string LAST_STATEMENT_SHOWN = "LAST_STATEMENT_SHOWN";
    private const string STATEMENTS_SHOWN = "STATEMENTS_SHOWN";
    private const string ALL_STATEMENTS_SHOWN = "ALL_STATEMENTS_SHOWN";

    /// <summary>
    /// Names of steps already shown, each followed by '|', such as "start|ask|"; the count seen is
    /// the number of split parts minus one.
    /// </summary>
    private string statementsShown = string.Empty;
    private bool allStatementsShown = false;
	
	/// <summary>
	/// Last sound list set by a step; it is replayed when sound is switched back on.
	/// </summary>
	private string[] lastListOfAudioFiles;
	
	AudioSource ourSoundPlayer;
	
	SceneState gameSceneState;
    SceneState ourSceneState;

    /// <summary>
    /// The rest of the work runs in a coroutine, whose last step sets the sound toggle one frame
    /// after the first message is shown.
    /// </summary>
    public void Initialize(TextAsset conversationJsonFile, string initialStatement = START)
    {
        HUD.Instance.DisableLookCloserButton();

        StartCoroutine(InitializeCoRoutine(conversationJsonFile, initialStatement));
    }

	IEnumerator InitializeCoRoutine(TextAsset conversationJsonFile, string initialStatement)
    {
		// Resets the camera zoom and switches the zoomer off while the dialogue runs.
		CameraZoomer.Instance.Reset(3.0f);
		CameraZoomer.Instance.InstantReset();
		CameraZoomer.Instance.enabled = false;
        ourSceneState = StateManager.Instance.GetScene(SceneManager.Instance.currentScene.ToString());
        // Only the default entry is replaced by the saved one, so a caller asking for a named step
        // gets that step.
        if (initialStatement == START && ourSceneState.hasKey(LAST_STATEMENT_SHOWN))
            initialStatement = ourSceneState.getValue(LAST_STATEMENT_SHOWN);

		gameSceneState = StateManager.Instance.GetScene("GAME_STATE");

        ourSoundPlayer = audio;

        this.conversationJsonFile = conversationJsonFile;
		
        if (this.conversationJsonFile == null)
            Debug.LogError("Conversation: " + name + " is missing its conversationJsonFile");

        // Renames every "continue" key to "_continue" so LitJson can map it onto the field of that
        // name.
        string convertedText = this.conversationJsonFile.text.Replace("\"continue\":", "\"_continue\":");
        convertedConversation = JsonMapper.ToObject<ParsedConversation>(convertedText);
		
		UnityEngine.Object foundPersonObject = null;
        // The prefab is looked up by image when given, else by character; when none is found
        // displayCharacter keeps its Inspector value.
        if (convertedConversation.image != null)
			foundPersonObject = Resources.Load ("prefabs/conversation_ppl/" + convertedConversation.image);
		else
			foundPersonObject = Resources.Load ("prefabs/conversation_ppl/" + convertedConversation.character);
		
		if(foundPersonObject != null)
		{
			displayCharacter = Instantiate(foundPersonObject) as GameObject;
			displayCharacter.transform.parent = transform;
		}
			
        if (SeparationLine == null)
            Debug.LogError("Separation Bar is null for the ConversationSystem: " + name);
		
        // Each button is activated before its components are gathered, since
        // GetComponentsInChildren skips inactive objects by default.
        foreach (GameObject chatButton in ChatButtonGameObjects)
        {
            chatButton.SetActiveRecursively(true);
            ChatButtonResponses.Add(chatButton.GetComponentsInChildren<TextProcessor>());
            ChatButtons.Add(chatButton.GetComponent<GUIButton>());
        }

        if (ourSceneState.hasKey(STATEMENTS_SHOWN))
            statementsShown = ourSceneState.getValue(STATEMENTS_SHOWN);
        // The key's presence alone marks completion; its value is not read.
        allStatementsShown = ourSceneState.hasKey(ALL_STATEMENTS_SHOWN);

        DisplayMessage(initialStatement);
        yield return null;
        //are we muted or not at the start of this conversation...
        if(gameSceneState.getValue(SOUND_DISABLED) == "t")
			buttonSound.setOff();
		else
			buttonSound.setOn();
    }

    public void SetCloseButtonState(bool enabled)
    {
        if (enabled)
            buttonClose.enable();
        else
            buttonClose.disable();
    }

    /// <summary>
    /// Saves the step name as the resume point before anything else, then closes instead of drawing
    /// when the name is "end" in any letter case.
    /// </summary>
    public void DisplayMessage(string messageName)
    {
        ourSceneState.AddObject(LAST_STATEMENT_SHOWN, messageName);

        if(messageName.ToLower() == END)
        {
            CloseConversation();
            return;
        }
        // Counting only runs for steps marked as achievement items and only until LONG_WINDED is
        // unlocked.
        if (convertedConversation.tree[messageName].isAchievementItem && !AchievementSystem.Instance.IsAchievementUnlocked(AchievementSystem.ACHIEVEMENT_TYPE.LONG_WINDED))
        {
            if (statementsShown.Contains(messageName) == false)
            {
                statementsShown = statementsShown + messageName + "|";
                ourSceneState.AddObject(STATEMENTS_SHOWN, statementsShown);
            }

            // "a|b|c|" splits into four parts, giving 3 seen; an empty string splits into one
            // part, giving 0.
            int numStatementsSeen = statementsShown.Split('|').Length - 1;

            // Counted once per conversation scene: the flag stops recounting, and the total in the
            // achievement state goes up by one.
            if (allStatementsShown == false && numStatementsSeen >= convertedConversation.achievementRequiredConversations)
            {
                Debug.Log("Completed all statements for the current conversation");
                allStatementsShown = true;
                ourSceneState.AddObject(ALL_STATEMENTS_SHOWN, "t");
                int totalTimesCompleted = AchievementSystem.Instance.achievementSystemState.getValueAsInt(ALL_STATEMENTS_SHOWN, 0) + 1;
                Debug.Log("numConversationsCompleted = " + totalTimesCompleted);
                AchievementSystem.Instance.achievementSystemState.AddObject(ALL_STATEMENTS_SHOWN, totalTimesCompleted.ToString());
            }

            // The unlock is checked only in chapter 5, once the total of completed conversations
            // reaches 5.
            if (SceneManager.Instance.GetChapter() == 5)
            {
                Debug.Log("AchievementSystem.Instance.achievementSystemState.getValueAsInt(ALL_STATEMENTS_SHOWN) = " + AchievementSystem.Instance.achievementSystemState.getValueAsInt(ALL_STATEMENTS_SHOWN));
                if (AchievementSystem.Instance.achievementSystemState.getValueAsInt(ALL_STATEMENTS_SHOWN) >= 5)
                {
                    AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.LONG_WINDED);
                }
            }
            if (AchievementSystem.Instance.achievementSystemState.getValueAsInt(ALL_STATEMENTS_SHOWN) >= 5 && SceneManager.Instance.GetChapter() != 5)
            {
                Debug.Log("we have gone and seen every option already but we aren't in chapter 5 and didn't just finish with Earl, odd");
            }
        }

        currentMessage = convertedConversation.tree[messageName];

        if (currentMessage == null)
        {
            Debug.LogError("ConversationSystem: " + name + " was asked to display a " + messageName + " message but there wasn't one by that name in the file.");
            return;
        }

        // Layout runs downward from y 275, each block lowering yPos by its height: in
        // single-speaker mode the name sits at 275, the text at 230, then the text height plus 10
        // is taken off.
        float yPos = 275.0f;
        // Splits on newline characters; in multi-speaker mode each line has the form "Speaker:
        // text".
        string[] personStatementSplit = System.Text.RegularExpressions.Regex.Split(currentMessage.text, "\\n");
        int i = 0;
		
		//handle non multi person conversation
		if(convertedConversation.multipersonConversation == "no")
		{
            ((GameObject)NameTextFields[0].gameObject).SetActiveRecursively(true);
            ((GameObject)MainChatSpaces[0].gameObject).SetActiveRecursively(true);
            // The speaker name comes from the translation key "<character> name" and gets a
            // trailing colon if it has none.
            NameTextFields[0].text = LanguageManager.Instance.GetTranslation(convertedConversation.character + " name");
			if(NameTextFields[0].text.Contains(":") == false)
                NameTextFields[0].text = NameTextFields[0].text + ":";

            MainChatSpaces[0].OnSetText(currentMessage.text);
			i = 1;
			for(; i < NameTextFields.Count; i++)
		    {
                ((GameObject)NameTextFields[i].gameObject).SetActiveRecursively(false);
                ((GameObject)MainChatSpaces[i].gameObject).SetActiveRecursively(false);
		    }
			
			Vector3 tempPos = ((GameObject)NameTextFields[0].gameObject).transform.localPosition;
			tempPos.y = yPos;
			((GameObject)NameTextFields[0].gameObject).transform.localPosition = tempPos;
			yPos -= 45.0f;
			
		    tempPos = ((GameObject)MainChatSpaces[0].gameObject).transform.localPosition;
		    tempPos.y = yPos;
		    ((GameObject)MainChatSpaces[0].gameObject).transform.localPosition = tempPos;
			yPos -= MainChatSpaces[0].getTextHeight() + 10.0f;
		}
		else
		{
			// One name and text pair per line, so the lines must not outnumber NameTextFields or
			// MainChatSpaces.
			for(; i < personStatementSplit.Length; i++)
		    {
				// Text before the first colon, colon removed, is the speaker's translation key and
				// the trimmed rest is the statement: "Guard: Halt" gives key "Guard" and text
				// "Halt". Without a colon the index is -1, so the key is empty and the whole line
				// is the statement.
				int colonLocation = personStatementSplit[i].IndexOf(":");				
				string personString = LanguageManager.Instance.GetTranslation(personStatementSplit[i].Substring(0,colonLocation+1).Trim().Replace(":",""));
				string statementString = personStatementSplit[i].Substring(colonLocation+1).Trim();
				
                ((GameObject)NameTextFields[i].gameObject).SetActiveRecursively(true);
                ((GameObject)MainChatSpaces[i].gameObject).SetActiveRecursively(true);
				
			    NameTextFields[i].text = personString;
			    MainChatSpaces[i].OnSetText(statementString);

                Vector3 tempPos = ((GameObject)NameTextFields[i].gameObject).transform.localPosition;
				tempPos.y = yPos;
				((GameObject)NameTextFields[i].gameObject).transform.localPosition = tempPos;
				yPos -= 30.0f;
				
		        tempPos = ((GameObject)MainChatSpaces[i].gameObject).transform.localPosition;
		        tempPos.y = yPos;
		        ((GameObject)MainChatSpaces[i].gameObject).transform.localPosition = tempPos;
				yPos -= MainChatSpaces[i].getTextHeight() + 10.0f;
            }
		    // Hides the name and text pairs left over after the last line.
		    for(; i < NameTextFields.Count; i++)
		    {
                ((GameObject)NameTextFields[i].gameObject).SetActiveRecursively(false);
                ((GameObject)MainChatSpaces[i].gameObject).SetActiveRecursively(false);
		    }
		}

		// The separator sits just below the last text block, and the answers begin
		// SPACE_FOR_SEPARATION_LINE further down.
		Vector3 tempPos0 = SeparationLine.transform.localPosition;
		tempPos0.y = yPos;
		SeparationLine.transform.localPosition = tempPos0;
		yPos -= SPACE_FOR_SEPARATION_LINE;

        i = 0;
        // Each answer lowers yPos by its text height, at least MIN_ENTRY_SPACING, plus
        // ENTRY_PADDING: a 30-unit text still moves it 75, a 90-unit one moves it 110. Buttons
        // without an answer are hidden below.
        for (; i < currentMessage.answers.Count && i < ChatButtonResponses.Count; i++)
        {
            ChatButtonGameObjects[i].SetActiveRecursively(true);
            ChatButtons[i].enable();
            foreach (TextProcessor textProcessor in ChatButtonResponses[i])
            {
                // Every text processor under the button gets the same answer text; only the first
                // one's height is used for spacing.
                textProcessor.OnSetText(currentMessage.answers[i].text);
            }
            Vector3 tempPos = ChatButtonGameObjects[i].transform.localPosition;
            tempPos.y = yPos;
            ChatButtonGameObjects[i].transform.localPosition = tempPos;
			yPos -= Mathf.Max(ChatButtonResponses[i][0].getTextHeight(), MIN_ENTRY_SPACING);
			yPos -= ENTRY_PADDING;
        }
        for (; i < ChatButtonResponses.Count; i++)
        {
            ChatButtonGameObjects[i].SetActiveRecursively(false);
        }

        // Only remembers the sounds; playback starts in startPlaySoundIfAppropriate.
        if (currentMessage.sound != null && currentMessage.sound.Length > 0)
        {
            lastListOfAudioFiles = currentMessage.sound;
        }
        // This message has been loaded, notify listeners
        SendMessageUpwards("OnChatMessageDisplayed", messageName, SendMessageOptions.DontRequireReceiver);
    }
		
	/// <summary>
	/// Plays the current step's sounds unless the mute flag is "t"; when muted it only stores them
	/// so that unmuting can start them.
	/// </summary>
	public void startPlaySoundIfAppropriate()
    {
		if (currentMessage.sound != null && currentMessage.sound.Length > 0)
        {
			if (gameSceneState.getValue(SOUND_DISABLED) != "t")
			{
				stopSounds();
				StartCoroutine(PlayCurrentMessageSounds(currentMessage.sound));
			}
			else
            {
				lastListOfAudioFiles = currentMessage.sound;
			}
		}
    }

    /// <summary>
    /// StopAllCoroutines stops every coroutine on this component, including a running playback
    /// sequence.
    /// </summary>
    void stopSounds()
    {
        StopAllCoroutines();
        ourSoundPlayer.Stop();        
    }

    /// <summary>
    /// Plays the clips one after another, loaded by name from Resources/Sounds/Voices, waiting each
    /// clip's length; the do-while reads element 0 before any check, so both callers pass only
    /// non-empty lists.
    /// </summary>
    IEnumerator PlayCurrentMessageSounds(string[] audioMessages)
    {
        lastListOfAudioFiles = audioMessages;
        ourSoundPlayer.Stop();
        int currentSound = 0;
        do
        {
            AudioClip curClip = Resources.Load("Sounds/Voices/" + audioMessages[currentSound]) as AudioClip;

            currentSound++;
            ourSoundPlayer.clip = curClip;
            // With the AudioSource disabled the clip is not played, but the wait still runs,
            // keeping the sequence's timing.
            if(audio.enabled)
				ourSoundPlayer.Play();

            yield return new WaitForSeconds(curClip.length);
        } while (currentSound < audioMessages.Length);
    }

    /// <summary>
    /// Plays the close sound through a temporary source at the world origin, notifies parents, then
    /// destroys this object; Destroy takes effect at the end of the frame, so the HUD call after it
    /// still runs.
    /// </summary>
    void CloseConversation()
    {
        SceneManager.Instance.ResetZoomerState();
        AudioSource.PlayClipAtPoint(DialogCloseSound, Vector3.zero);
        SendMessageUpwards("OnConversationClosed", SendMessageOptions.DontRequireReceiver);

        Destroy(gameObject);
        HUD.Instance.UpdateLookCloserButton();
    }

    /// <summary>
    /// An answer button shows that answer's step and starts its sounds, the close button closes,
    /// and every click plays the select sound.
    /// </summary>
    void OnGUIButtonClicked(GUIButton buttonClicked)
    {
        int index = ChatButtons.IndexOf(buttonClicked);
        if (index >= 0)
        {
            DisplayMessage(currentMessage.answers[index].jump);
			startPlaySoundIfAppropriate();
		}
	
        if (buttonClicked == buttonClose)
        {
            CloseConversation();
        }
		AudioSource.PlayClipAtPoint((Resources.Load("Sounds/Effects/dialog_select") as AudioClip), Vector3.zero);
    }
	
	/// <summary>
	/// Muting stops playback and stores "t"; unmuting stores "f" and replays the last stored sound
	/// list from its start.
	/// </summary>
	void OnGUIButtonToggle(GUIToggleButton buttonClicked)
    {
        if (buttonClicked == buttonSound)
        {
            if(buttonSound.IsOn == false)
            {	
				//stop the sounds we just started
                stopSounds();
                gameSceneState.AddObject(SOUND_DISABLED, "t");
            }
            else
            {
                gameSceneState.AddObject(SOUND_DISABLED, "f");
				//start the sounds if we have something
				if(lastListOfAudioFiles != null && lastListOfAudioFiles.Length > 0)				
				{
                    StartCoroutine(PlayCurrentMessageSounds(lastListOfAudioFiles));
                }
			}
        }
    }

    /// <summary>
    /// Builds translation entries for the character, the step texts and the answers, with
    /// stringAdded skipping repeats. Multi-speaker lines add the speaker and the statement
    /// separately, while single-speaker steps add the whole step text. Newlines in answers become a
    /// backslash and an n. The final Substring drops the last character of the joined entries.
    /// </summary>
    public string getJsonItemsForTranslationFile()
    {
		List<string> stringAdded = new List<string>();
        string jsonTranslationString = LanguageManager.ConvertStringToTranslationFileEntry(convertedConversation.character);

        foreach (ConversationStep conversationStep in convertedConversation.tree.Values)
        {
            //split the conversationStep on carriage returns so that we can handle them individually
			string[] splitConversation = System.Text.RegularExpressions.Regex.Split(conversationStep.text, "\\n");
			foreach(string individualConversationLine in splitConversation)
			{		
		        if(convertedConversation.multipersonConversation == "yes")
		        {
					int colonLocation = individualConversationLine.IndexOf(":");
					
					string personString = individualConversationLine.Substring(0,colonLocation+1).Trim().Replace(":","");
					if(personString.Length > 0 && !stringAdded.Contains(personString))
					{
						stringAdded.Add(personString);
						jsonTranslationString += LanguageManager.ConvertStringToTranslationFileEntry(personString);
					}
					string statementString = individualConversationLine.Substring(colonLocation+1).Trim();
					
					if(!stringAdded.Contains(statementString))
				    {
						stringAdded.Add(statementString);
				        jsonTranslationString += LanguageManager.ConvertStringToTranslationFileEntry(statementString);
				    }
				}
				else
				{
					jsonTranslationString += LanguageManager.ConvertStringToTranslationFileEntry(conversationStep.text);
				}
	            foreach (ConversationAnswer answer in conversationStep.answers)
	            {
					string improvedAnswer = answer.text.Replace("\n", "\\n");
					if(!stringAdded.Contains(improvedAnswer))
				    {
						stringAdded.Add(improvedAnswer);
		                jsonTranslationString += LanguageManager.ConvertStringToTranslationFileEntry(improvedAnswer);	
				    }
	            }
			}
        }
        return jsonTranslationString.Substring(0, jsonTranslationString.Length - 1);
    }
}
