/*
 * Displays the in-game log book as tabs of two-page spreads. On load it spawns the chapter's
 * border, background and overlay, keeps either the page-turn buttons or the tablet slider, and a
 * frame later opens on the Entry tab. Each tab change or page turn destroys the current articles
 * and instantiates the prefabs in the tab's Resources folder for an odd page and the even page
 * after it. Only prefabs that PersistentLogBook reports as unlocked are kept, and tab highlight
 * animations follow its read flags.
 */
using System.Collections.Generic;
using UnityEngine;

public class LogBookScene : SceneRoot
{
    #region Sounds
    public AudioClip onOpenSound;
    public AudioClip onCloseSound;
    public AudioClip onPageChangeSound;
    #endregion

    #region Chapter Specific Images
    /// <summary>
    /// Indexed by StateManager's current chapter, so each array needs an entry for every chapter
    /// number.
    /// </summary>
    public string[] backgroundPaths;
    public string[] borderPaths;
    public string[] overlayPaths;

    private GameObject border;
    private GameObject background;
    private GameObject overlay;
    #endregion

    #region UI Buttons
    public GUIToggleButton entryTabButton;
    public GUIToggleButton objectiveTabButton;
    public GUIToggleButton characterTabButton;

    public GUIButton leftPageTurn;
    public GUIButton rightPageTurn;

    public GUITumbler pageTurnSlider;
    #endregion

    #region Animations
    public Animation entryTabAlertAnimation;
    public Animation objectiveTabAlertAnimation;
    public Animation characterTabAlertAnimation;
    public Animation newspaperTabAlertAnimation;
    #endregion

    #region Content Paths
    public string entryPath = "LogBook/Entries/";
    public string objectivesPath = "LogBook/Objectives/";
    public string characterPath = "LogBook/Characters/";
    public string newspaperPath = "LogBook/Newspaper/";
    #endregion

    /// <summary>
    /// Resources folder of the current tab; page folders are this prefix plus "Page" and the
    /// number, e.g. "LogBook/Entries/Page3".
    /// </summary>
    private string CurrentPath
    {
        get
        {
            switch (currentTab)
            {
                case PersistentLogBook.Tab.Entry: return entryPath;
                case PersistentLogBook.Tab.Objectives: return objectivesPath;
                case PersistentLogBook.Tab.Character: return characterPath;
                case PersistentLogBook.Tab.Newspaper: return newspaperPath;
            }

            Debug.LogError("LogBook - did not find path for current tab");
            return null;
        }
    }

    private const int FIRST_PAGE = 1;
    private const int INIT_LIST_SIZE = 5;

    /// <summary>
    /// Article instances on screen, destroyed on each page change.
    /// </summary>
    private List<GameObject> articles = new List<GameObject>(INIT_LIST_SIZE);
    /// <summary>
    /// Page numbers start at 1; each spread is an odd page and the even page after it.
    /// </summary>
    private int currentPage = FIRST_PAGE;
    /// <summary>
    /// Highest page for the current tab, from PersistentLogBook.GetLastPage; it stays 0 until
    /// GoToTab first switches tab.
    /// </summary>
    private int lastPage;
    /// <summary>
    /// Starts as Character so that Open's switch to Entry counts as a change and loads the first
    /// pages.
    /// </summary>
    private PersistentLogBook.Tab currentTab = PersistentLogBook.Tab.Character;

    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();
        this.LoadLevelSpecificObjects();

        // Tablets turn pages with the slider and other devices with the two buttons; the unused
        // controls are destroyed.
        if (Bootloader.Instance.IsTablet())
        {
            Destroy(this.leftPageTurn.gameObject);
            Destroy(this.rightPageTurn.gameObject);
        }
        else
        {
            Destroy(this.pageTurnSlider.gameObject);
        }

        StartCoroutine(this.DelayOpen());
    }

    private System.Collections.IEnumerator DelayOpen()
    {
        yield return null;
        this.Open();
    }

    public override void OnSceneFadeInComplete()
    {
        base.OnSceneFadeInComplete();

        // The page-change gesture hint appears only when there is more than one spread, i.e. a
        // lastPage of 3 or more.
        if (Bootloader.Instance.IsTablet() && this.lastPage > FIRST_PAGE + 1)
        {
            GestureStacker.Transition(GestureType.Logbook_Change_Page);
        }
    }

    private void LoadLevelSpecificObjects()
    {
        int chapter = StateManager.Instance.CurrentChapter;
        Transform trans = this.transform;

        Object borderAsset = Resources.Load(this.borderPaths[chapter]);
        this.border = (GameObject)Instantiate(borderAsset);
        this.border.transform.parent = trans;

        Object backgroundAsset = Resources.Load(this.backgroundPaths[chapter]);
        this.background = (GameObject)Instantiate(backgroundAsset);
        this.background.transform.parent = trans;

        Object overlayAsset = Resources.Load(this.overlayPaths[chapter]);
        this.overlay = (GameObject)Instantiate(overlayAsset);
        this.overlay.transform.parent = trans;
    }

    #region UI Button Events
    public void OnGUIButtonClicked(GUIButton b)
    {
        if (b.name == "newspaper")
        {
            this.GoToTab(PersistentLogBook.Tab.Newspaper);
        }
        else if (b.name == "exit_tab")
        {
            this.Close();
        }
        else if (b == this.leftPageTurn)
        {
            this.PreviousPage();
        }
        else if (b == this.rightPageTurn)
        {
            this.NextPage();
        }
    }

    public void OnGUIButtonToggle(GUIToggleButton button)
    {
        switch (button.name)
        {
            case "entries_tab": this.GoToTab(PersistentLogBook.Tab.Entry); break;
            case "objectives_tab": this.GoToTab(PersistentLogBook.Tab.Objectives); break;
            case "character_tab": this.GoToTab(PersistentLogBook.Tab.Character); break;
        }
    }
    #endregion

    private void GoToTab(PersistentLogBook.Tab tab)
    {
        // Marks the tab as read and refreshes highlights even when it is already open; pages
        // reload only on an actual tab change.
        this.SetButtonStates(tab);
        PersistentLogBook.Instance.SetReadFlag(tab, true);
        this.UpdateHighlightTabs();

        if (tab != this.currentTab)
        {
            this.currentTab = tab;
            this.lastPage = PersistentLogBook.Instance.GetLastPage(tab);
            // Opens at the newest spread: with lastPage 6, GoToPage(6) shows pages 5 and 6 while
            // currentPage stays 6.
            this.currentPage = this.lastPage;
            this.GoToPage(this.lastPage);
        }
    }
    private void SetButtonStates(PersistentLogBook.Tab tab)
    {
        this.entryTabButton.setOff();
        this.objectiveTabButton.setOff();
        this.characterTabButton.setOff();

        switch (tab)
        {
            case PersistentLogBook.Tab.Entry: this.entryTabButton.setOn(); break;
            case PersistentLogBook.Tab.Objectives: this.objectiveTabButton.setOn(); break;
            case PersistentLogBook.Tab.Character: this.characterTabButton.setOn(); break;
        }
    }

    private void NextPage()
    {
        // Moves one spread forward. Past lastPage it clamps without reloading: currentPage 6 with
        // lastPage 6 gives 8, which resets to 6.
        this.currentPage += 2;

        if (currentPage <= lastPage)
        {
            this.GoToPage(this.currentPage);
        }
        else
        {
            this.currentPage = this.lastPage;
        }
    }

    private void PreviousPage()
    {
        // Moves one spread back: from 6 it goes to 4, which GoToPage shows as pages 3 and 4. From
        // 1 it gives -1, which resets to 1 without reloading.
        this.currentPage -= 2;

        if (currentPage >= FIRST_PAGE)
        {
            this.GoToPage(this.currentPage);
        }
        else
        {
            this.currentPage = FIRST_PAGE;
        }
    }

    private void GoToPage(int pageNumber)
    {
        // Pages are always odd numbers. If someone requests an even page, show the previous odd page.
        if (pageNumber % 2 == 0)
        {
            pageNumber--;
        }

        // Old articles are removed only when a valid page is requested.
        if (pageNumber >= FIRST_PAGE)
        {
            this.UnloadCurrentPage();
            this.LoadPage(pageNumber);
            this.LoadPage(pageNumber + 1);

            this.PlaySound(this.onPageChangeSound);
        }
        else
        {
            Debug.LogError("Tring to go to page " + pageNumber + " which does not exist.");
        }
    }

    private void LoadPage(int pageNumber)
    {
        if (pageNumber >= FIRST_PAGE)
        {
            Transform trans = this.transform;
            // Loads every asset in the page folder; each must be a GameObject, and its name
            // supplies the id checked by IsUnlocked.
            Object[] contentForPage = Resources.LoadAll(this.CurrentPath + "Page" + pageNumber);

            for (int i = 0; i < contentForPage.Length; i++)
            {
                GameObject resource = (GameObject)contentForPage[i];

                if (PersistentLogBook.Instance.IsUnlocked(this.currentTab, resource.name))
                {
                    GameObject instance = (GameObject)Instantiate(resource);
                    instance.transform.parent = trans;
                    this.articles.Add(instance);
                }
            }
        }
        else
        {
            Debug.LogError("Tring to load page " + pageNumber + " which does not exist.");
        }
    }

    private void UnloadCurrentPage()
    {
        foreach (GameObject go in this.articles)
        {
            Destroy(go);
        }

        this.articles.Clear();

        // This call does not destroy scripts since those are Game Objects (not assets)
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Plays the open sound, marks the log as opened since the last addition, and shows the Entry
    /// tab.
    /// </summary>
    private void Open()
    {
        this.PlaySound(this.onOpenSound);
        PersistentLogBook.Instance.MarkedAsOpened();
        this.UpdateHighlightTabs();
        this.GoToTab(PersistentLogBook.Tab.Entry);
    }

    private void UpdateHighlightTabs()
    {
        // A tab's alert animation plays while its read flag is false, which includes a tab with no
        // stored flag.
        this.SetTabAnimation(this.entryTabAlertAnimation, !PersistentLogBook.Instance.GetReadFlag(PersistentLogBook.Tab.Entry));
        this.SetTabAnimation(this.objectiveTabAlertAnimation, !PersistentLogBook.Instance.GetReadFlag(PersistentLogBook.Tab.Objectives));
        this.SetTabAnimation(this.characterTabAlertAnimation, !PersistentLogBook.Instance.GetReadFlag(PersistentLogBook.Tab.Character));
        this.SetTabAnimation(this.newspaperTabAlertAnimation, !PersistentLogBook.Instance.GetReadFlag(PersistentLogBook.Tab.Newspaper));
    }

    private void SetTabAnimation(Animation animation, bool isPlaying)
    {
        if (isPlaying)
        {
            animation.Play();
        }
        else
        {
            // Stopping leaves the last sampled pose, so the clip is sampled at time 0 to return
            // the tab to its first frame.
            animation.Stop();
            animation.gameObject.SampleAnimation(animation.clip, 0);
        }
    }

    private void Close()
    {
        SceneManager.Instance.OnLoadLastSavedScene(false);
        this.PlaySound(this.onCloseSound);
    }

    private void PlaySound(AudioClip clip)
    {
        AudioSource.PlayClipAtPoint(clip, Vector3.zero);
    }

    public void TumblerValueSet(GUITumbler.GUITumblerEvent tumblerEvent)
    {
        // Positive slider values turn forward, negative values turn back, and zero does nothing.
        if (tumblerEvent.newValue > 0)
        {
            NextPage();
        }
        else if (tumblerEvent.newValue < 0)
        {
            PreviousPage();
        }
        
    }
}
