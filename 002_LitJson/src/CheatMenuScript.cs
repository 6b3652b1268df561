/*
 * Drives a cheat menu that reads a JSON list of chapters, each holding named states, and pages
 * through them on a fixed set of buttons. OnSceneLoaded parses the asset with LitJson, caches each
 * button's text, thumbnail holder and GUIButton in parallel lists, then draws the first view. The
 * menu has two modes, kept in displayingChapters: a chapter list, and a per-chapter list of states
 * paged by currentChapter and currentFirstState. Clicks move between these modes and pages, and a
 * state button hands that state's value to StateManager before loading the last saved scene;
 * toggle buttons mirror and write the flags held by CheatSystem.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using LitJson;

public class CheatMenuScript : MonoBehaviour
{
    /// <summary>
    /// JSON text parsed into the chapter list: each chapter has a name and a list of states, and
    /// each state carries a name, an icon and a state value.
    /// </summary>
    public TextAsset cheatStates;
    public GUIButton chapterButton;
    public GUIButton closeButton;
    public GUIButton nextButton;
    public GUIButton prevButton;
    public TextProcessor ChapterNumber;
    public TextProcessor ChapterName;
    /// <summary>
    /// These three lists are filled in OnSceneLoaded in the same order as buttonGameObjects, so
    /// index i in each of them refers to the same on-screen button.
    /// </summary>
    List<TextProcessor> buttonTextProcessors = new List<TextProcessor>(5);
    List<GameObject> buttonThumbnails = new List<GameObject>(5);
    public List<GameObject> buttonGameObjects;
    List<GUIButton> guiButtons = new List<GUIButton>(5);

    public GUIToggleButton GrindMode;
    public GUIToggleButton HighlightMode;
    public GUIToggleButton AutoComplete;
    public GUIToggleButton BadObjectMessaging;
    public GUIToggleButton InstantInventory;
    public GUIToggleButton UnlimitedHints;

    List<CheatChapter> cheatChapters;
    /// <summary>
    /// Starts true, so the first draw after loading shows the chapter list.
    /// </summary>
    bool displayingChapters = true;
    /// <summary>
    /// currentChapter indexes cheatChapters, and currentFirstState is the index of the state on the
    /// first button, so button i shows state currentFirstState + i.
    /// </summary>
    int currentChapter;
    int currentFirstState;

    public void Start()
    {
    }

    void OnSceneLoaded()
    {
        if (cheatStates == null)
            Debug.LogError("CheatMenu not given its list of cheat states");

        // The whole asset is deserialised at once; after this the chapter list is only read, by
        // every draw and click handler.
        cheatChapters = JsonMapper.ToObject<List<CheatChapter>>(cheatStates.text);

        foreach (GameObject buttonGameObject in buttonGameObjects)
        {
            buttonTextProcessors.Add(buttonGameObject.GetComponentInChildren(typeof(TextProcessor)) as TextProcessor);
            // Each button is expected to have a child with this name holding all of its thumbnail
            // icons; the draw methods switch these icons on one at a time.
            buttonThumbnails.Add(buttonGameObject.transform.FindChild("m3_cheatMode_thumbs").gameObject);
            guiButtons.Add(buttonGameObject.GetComponent<GUIButton>());
        }

        // The toggles are set a frame later by the coroutine, while the button list is drawn at
        // once.
        StartCoroutine(updateToggleButtons());
        UpdateDisplay();
    }

    IEnumerator updateToggleButtons()
    {
        // A yield of null resumes on the next frame; only then are the toggles set from
        // CheatSystem's flags.
        yield return null;
        setGUIToggleButtonState(GrindMode, CheatSystem.Instance.GrindModeEnabled);
        setGUIToggleButtonState(HighlightMode, CheatSystem.Instance.ObjectBordersEnabled);
        setGUIToggleButtonState(AutoComplete, CheatSystem.Instance.AutoCompletePuzzles);
        setGUIToggleButtonState(BadObjectMessaging, CheatSystem.Instance.BadObjectMessaging);
        setGUIToggleButtonState(InstantInventory, CheatSystem.Instance.InstantInventory);
        setGUIToggleButtonState(UnlimitedHints, CheatSystem.Instance.UnlimitedHints);
    }

    /// <summary>
    /// Maps a bool onto the toggle's two explicit calls; the toggle's current state is not read
    /// first.
    /// </summary>
    static void setGUIToggleButtonState(GUIToggleButton button, bool state)
    {
        if (state) button.setOn();
        else button.setOff();
    } 

    /// <summary>
    /// Every redraw goes through here, so callers set displayingChapters, currentChapter and
    /// currentFirstState and then call this.
    /// </summary>
    void UpdateDisplay()
    {
        if (displayingChapters)
            UpdateDisplayChapterList();
        else
            UpdateDisplayNormalList();
    }

    /// <summary>
    /// Shows one chapter per button, up to the smaller of the chapter and button counts: three
    /// chapters on five buttons fill buttons 0 to 2 and hide 3 and 4. A chapter's thumbnail is the
    /// icon of its first state, so every listed chapter needs at least one state.
    /// </summary>
    void UpdateDisplayChapterList()
    {
        ChapterName.OnSetTextNoLocalizing("Chapter Selection");
        ComplexGuiUtilities.SetActiveRecursively(ChapterNumber.gameObject, false);

        int i = 0;
        while (i < cheatChapters.Count && i < buttonGameObjects.Count)
        {
            ComplexGuiUtilities.SetActiveRecursively(buttonGameObjects[i], true);
            buttonTextProcessors[i].OnSetTextNoLocalizing(cheatChapters[i].name);
            // All thumbnails under the holder are switched off first, then only the child whose
            // name matches the icon is switched on; an icon with no matching child leaves the
            // button without a thumbnail.
            ComplexGuiUtilities.SetChildrenActiveState(buttonThumbnails[i], false, true);
            Transform thumbnail = buttonThumbnails[i].transform.Find(cheatChapters[i].states[0].icon);
            if (thumbnail != null)
                (thumbnail.gameObject as GameObject).SetActive(true);
            ++i;
        }
        while (i < buttonGameObjects.Count)
        {
            ComplexGuiUtilities.SetActiveRecursively(buttonGameObjects[i], false);
            ++i;
        }

        nextButton.disable();
        prevButton.disable();
    }

    /// <summary>
    /// Shows one page of the current chapter's states. The name is split at ':', so "Chapter 2:
    /// Dock" puts "Chapter 2" in ChapterNumber and " Dock", leading space kept, in ChapterName; a
    /// name with no colon hides ChapterName.
    /// </summary>
    void UpdateDisplayNormalList()
    {
        // An out-of-range chapter index is logged and the display is left unchanged.
        if (currentChapter < 0 || currentChapter >= cheatChapters.Count)
        {
            Debug.LogError("Chapter number out of range 0.." + (cheatChapters.Count - 1));
            return;
        }
        string[] chapterTitleParts = cheatChapters[currentChapter].name.Split(':');
        ChapterNumber.gameObject.SetActiveRecursively(true);
        ChapterNumber.OnSetTextNoLocalizing(chapterTitleParts[0]);
        if (chapterTitleParts.Length >= 2)
        {
            ComplexGuiUtilities.SetActiveRecursively(ChapterName.gameObject, true);
            ChapterName.OnSetTextNoLocalizing(chapterTitleParts[1]);
        }
        else
        {
            ComplexGuiUtilities.SetActiveRecursively(ChapterName.gameObject, false);
        }
        List<CheatState> cheatStates = cheatChapters[currentChapter].states;
        // The toggles are synced again from CheatSystem on every page draw, not only once after
        // loading.
        setGUIToggleButtonState(GrindMode, CheatSystem.Instance.GrindModeEnabled);
        setGUIToggleButtonState(HighlightMode, CheatSystem.Instance.ObjectBordersEnabled);
        setGUIToggleButtonState(AutoComplete, CheatSystem.Instance.AutoCompletePuzzles);
        setGUIToggleButtonState(BadObjectMessaging, CheatSystem.Instance.BadObjectMessaging);
        setGUIToggleButtonState(InstantInventory, CheatSystem.Instance.InstantInventory);
        setGUIToggleButtonState(UnlimitedHints, CheatSystem.Instance.UnlimitedHints);

        int i = 0;
        // Fills buttons from currentFirstState onward: with twelve states, five buttons and a
        // first state of 10, buttons 0 and 1 show states 10 and 11, and the loop below hides
        // buttons 2 to 4.
        while (currentFirstState + i < cheatStates.Count && i < buttonGameObjects.Count)
        {
            ComplexGuiUtilities.SetActiveRecursively(buttonGameObjects[i], true);
            buttonTextProcessors[i].OnSetTextNoLocalizing(cheatStates[currentFirstState + i].name);
            ComplexGuiUtilities.SetChildrenActiveState(buttonThumbnails[i], false, true);
            Transform thumbnail = buttonThumbnails[i].transform.Find(cheatStates[currentFirstState + i].icon);
            if (thumbnail != null)
                (thumbnail.gameObject as GameObject).SetActive(true);
            ++i;
        }

        while (i < buttonGameObjects.Count)
        {
            ComplexGuiUtilities.SetActiveRecursively(buttonGameObjects[i], false);
            ++i;
        }

        // Next stays enabled while a later chapter exists or this chapter has states past the
        // current page; in a last chapter of twelve states with five buttons it is enabled at
        // first state 0 and 5 (5 + 5 < 12) but not at 10.
        if (currentChapter < cheatChapters.Count - 1 || currentFirstState + buttonGameObjects.Count < cheatChapters[currentChapter].states.Count)
        {
            nextButton.enable();
        }
        else
        {
            nextButton.disable();
        }
        // Prev is enabled everywhere except the first page of the first chapter.
        if (currentChapter > 0 || currentFirstState > 0)
        {
            prevButton.enable();
        }
        else
        {
            prevButton.disable();
        }
    }

    /// <summary>
    /// Handles every click in the menu: close, back to the chapter list, next and prev paging, and
    /// the list buttons, whose meaning depends on displayingChapters.
    /// </summary>
    void OnGUIButtonClicked(GUIButton clickedButton)
    {
        if (clickedButton == closeButton)
        {
            SceneManager.Instance.OnLoadScene(Scene.MainMenu, false, false, false, Vignette.None);
        }
        else if (clickedButton == chapterButton)
        {
            displayingChapters = true;
            UpdateDisplay();
        }
        else if (clickedButton == nextButton)
        {
            if (displayingChapters)
            {
                // Starting at chapter 0, one page before state 0, makes the branch below advance
                // to chapter 0, state 0.
                currentChapter = 0;
                currentFirstState = -buttonGameObjects.Count;
                displayingChapters = false;
            }
            // Moves ahead a whole page while the next page still has states, otherwise to the next
            // chapter's first page; twelve states, five buttons, at 10: 15 < 12 fails, so the
            // chapter changes.
            if (currentFirstState + buttonGameObjects.Count < cheatChapters[currentChapter].states.Count)
            {
                currentFirstState += buttonGameObjects.Count;
                UpdateDisplay();
            }
            else if (currentChapter < cheatChapters.Count)
            {
                currentChapter++;
                currentFirstState = 0;
                UpdateDisplay();
            }
        }
        else if (clickedButton == prevButton)
        {
            if (displayingChapters)
            {
                currentChapter = cheatChapters.Count;
                currentFirstState = cheatChapters[cheatChapters.Count - 1].states.Count;
                displayingChapters = false;
            }
            // Steps back one page and clamps at zero, so a first state of 3 with five buttons goes
            // back to 0.
            if (currentFirstState > 0)
            {
                currentFirstState -= buttonGameObjects.Count;
                if (currentFirstState <= 0)
                    currentFirstState = 0;
                UpdateDisplay();
            }
            else if (currentChapter > 0)
            {
                currentChapter--;
                // Jumps to the last page of the previous chapter: twelve states over five buttons
                // gives (12 - 1) / 5 * 5 = 10, ten states give 5.
                currentFirstState = ((cheatChapters[currentChapter].states.Count - 1) / buttonGameObjects.Count) * (buttonGameObjects.Count);
                UpdateDisplay();
            }
        }
        else
        {
            // Any other button is looked up among the list buttons; a button not in guiButtons
            // gives -1 and is ignored.
            int index = guiButtons.IndexOf(clickedButton);
            if (index >= 0 && index < guiButtons.Count)
            {
                if (displayingChapters)
                {
                    displayingChapters = false;
                    // Button i is drawn with chapter i in chapter mode, so it opens that chapter
                    // at its first page.
                    currentChapter = index;
                    currentFirstState = 0;
                    UpdateDisplay();
                }
                else
                {
                    // An index outside the current chapter's states is logged and ignored.
                    if (currentFirstState + index < 0 || currentFirstState + index >= cheatChapters[currentChapter].states.Count)
                    {
                        Debug.LogError("Um, how did we get a click on a button that should have been disabled...");
                        return;
                    }
                    // Loads the chosen state's stored value as the current state, then asks
                    // SceneManager for the last saved scene.
                    StateManager.Instance.LoadCurrentStateJson(cheatChapters[currentChapter].states[currentFirstState + index].state);
                    SceneManager.Instance.OnLoadLastSavedScene();
                }
            }
        }
    }

    /// <summary>
    /// Each toggle field is compared separately, so the clicked toggle writes its new on/off value
    /// to the flag of every field it is assigned to.
    /// </summary>
    void OnGUIButtonToggle(GUIToggleButton buttonToggled)
    {
        if (buttonToggled == GrindMode)
            CheatSystem.Instance.GrindModeEnabled = GrindMode.IsOn;
        if (buttonToggled == HighlightMode)
            CheatSystem.Instance.ObjectBordersEnabled = HighlightMode.IsOn;
        if (buttonToggled == AutoComplete)
            CheatSystem.Instance.AutoCompletePuzzles = AutoComplete.IsOn;
        if (buttonToggled == BadObjectMessaging)
            CheatSystem.Instance.BadObjectMessaging = BadObjectMessaging.IsOn;
        if (buttonToggled == InstantInventory)
            CheatSystem.Instance.InstantInventory = InstantInventory.IsOn;
        if (buttonToggled == UnlimitedHints)
            CheatSystem.Instance.UnlimitedHints = UnlimitedHints.IsOn;
    }
}
