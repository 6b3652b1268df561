/*
 * Displays a chapter-based guide whose page images are downloaded on demand. It keeps the
 * previous, current and next page textures cached so a page turn can cross-fade at once. Button
 * presses go through OnGUIButtonClicked to ChangeChapter or the page-turn methods, which start
 * LoadTexture coroutines. A download is dropped if its page stops being one of the three wanted;
 * otherwise it lands in the slot matching its position, or goes straight to handlePageChange. The
 * chapter and page on show are saved in SceneState, so reopening the scene resumes there, and page
 * numbers start at 1 and wrap at both ends of a chapter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StrategyGuide : SceneRoot
{
    /// <summary>
    /// Chapter values start at 0 so a cast to int indexes numPagesPerChapter; the two negative
    /// values are views without pages.
    /// </summary>
    public enum DisplayState
    {
        ChapterSelect = -1,
        Chapter_1 = 0,
        Chapter_2,
        Chapter_3,
        Chapter_4,
        Chapter_5,
        StartegyGuideKey = -2,
    }
    
    public enum TargetPageOnceDoneLoad
    {
        None = 0,
        PrevPage,
        NextPage,
    }
    
    public GameObject chapterSelector;
    public GameObject pageDisplayer;
    public GameObject strategyGuideKey;
    public GameObject nextButton;
    public GameObject prevButton;
    public GameObject chapterButton;
    public GameObject keyButton;
    public GameObject closeButton;
    public GameObject frontPage;
    public GameObject rearPage;
    public GameObject chapterSelectBG;
    public GameObject loadingFromNetworkBook;
    /// <summary>
    /// Page count per chapter, indexed by the chapter's enum value; valid page numbers run from 1
    /// to that count.
    /// </summary>
    public int[] numPagesPerChapter;
    public int currentPageNumber = 0;
    /// <summary>
    /// The grey tint matches the colour handlePageChange writes during its fade, so only alpha
    /// differs between these two and the fade.
    /// </summary>
    public Color COLOR_TRANSPARENT = new Color(.5f,.5f,.5f,0f);
	public Color COLOR_OPAQUE = new Color(.5f,.5f,.5f,1f);
	
	/// <summary>
	/// Cache around the page on show; null means that page is not loaded yet, and any null slot
	/// makes the next page turn refetch all three.
	/// </summary>
	private Texture2D previousTexture;
	private Texture2D currentTexture;
	private Texture2D nextTexture;
	
	private DisplayState displayState = DisplayState.ChapterSelect;
    private string LAST_CHAPTER_VIEWED = "lastChapterViewed";
    private string LAST_PAGE_VIEWED = "lastPageViewed";
    /// <summary>
    /// Page numbers with a download in flight, so a second request for the same number returns at
    /// once.
    /// </summary>
    private List<int> currLoadingPages = new List<int>();
    
    
    /// <summary>
    /// Static so it survives the scene load started by OpenStrategyGuide; it decides where the
    /// close button leads.
    /// </summary>
    private static bool JustCameFromMainMenu = false;
    public static void OpenStrategyGuide( bool justCameFromMainMenu ) 
    {
        JustCameFromMainMenu = justCameFromMainMenu;
        SceneManager.Instance.OnLoadScene(Scene.StrategyGuide,true,false,false,Vignette.None,false,false);
    }
    
    protected override void OnSceneLoaded()
    {   
        base.OnSceneLoaded();
        
        // load the old chapter and pages
        if(SceneState.hasKey(LAST_CHAPTER_VIEWED) && SceneState.hasKey(LAST_PAGE_VIEWED))
        {
            // Both keys must exist; a saved chapter-select view restores nothing more, since that
            // view has no page.
            displayState = SceneState.getValueAsEnum<DisplayState>(LAST_CHAPTER_VIEWED);
            if(displayState != DisplayState.ChapterSelect)
            {
                currentPageNumber = SceneState.getValueAsInt(LAST_PAGE_VIEWED,1);
                // Only the current page is fetched here; the neighbour slots stay null, so the
                // first turn takes the refetch branch.
                StartCoroutine(LoadTexture(displayState,currentPageNumber));
            }
        }
        
        UpdateDisplay();
    }
    
    void OnGUIButtonClicked(GUIButton buttonPressed)
    {
        // Buttons are matched by name against the assigned objects.
        if(buttonPressed.name == chapterButton.name) 
        {
            StartCoroutine(ChangeChapter(DisplayState.ChapterSelect));
        }
        else if(buttonPressed.name == keyButton.name) 
        {
            StartCoroutine(ChangeChapter(DisplayState.StartegyGuideKey));
        }
        else if(buttonPressed.name == nextButton.name) 
        {
            GoToNextPage();
        }
        else if(buttonPressed.name == prevButton.name) 
        {
            GoToPrevPage();
        }
        else if( buttonPressed.name == closeButton.name )
        {
            if( JustCameFromMainMenu )
            {
                SceneManager.Instance.OnLoadScene(Scene.MainMenu,true,false,false,Vignette.None,false,false);
            }
            else
            {
                SceneManager.Instance.OnLoadPreviousScene(false); 
            }
        }
        // open the chapter
        else
        {
            // Any other button must be named after a chapter member, such as Chapter_2; a name
            // matching no member makes Enum.Parse throw.
            DisplayState chapterNum = (DisplayState)System.Enum.Parse(typeof(DisplayState), buttonPressed.name);
            StartCoroutine(ChangeChapter(chapterNum));
        }
    }
	
	private IEnumerator ChangeChapter(DisplayState newChapter)
	{
		// Dropping the old chapter's textures before UnloadUnusedAssets lets Unity free them, as
		// nothing here references them any longer.
		previousTexture = null;
		nextTexture = null;
		currentTexture = null;
		Resources.UnloadUnusedAssets();
		
		displayState = newChapter;
		currentPageNumber = 1;
		
		if (displayState == DisplayState.ChapterSelect 
			|| displayState == DisplayState.StartegyGuideKey)
		{
			UpdateDisplay();
            yield break;
		}
		
		// Waits for page 1 before switching views, so the page view opens with its image;
		// LoadTexture keeps the network loading image visible meanwhile.
		yield return StartCoroutine(LoadTexture(displayState,currentPageNumber));
		
        UpdateDisplay();
	}
    
    private void UpdateDisplay()
    {
        if(displayState == DisplayState.ChapterSelect)
        {
            // A new list forgets pages still downloading, so reopening a chapter can request them
            // again; those downloads later remove their number from the new list, which does
            // nothing.
            currLoadingPages = new List<int>();
            chapterSelector.SetActiveRecursively(true);
            pageDisplayer.SetActiveRecursively(false);
            strategyGuideKey.SetActiveRecursively(false);
        }
        else if(displayState == DisplayState.StartegyGuideKey)
        {
            chapterSelector.SetActiveRecursively(false);
            pageDisplayer.SetActiveRecursively(false);
            strategyGuideKey.SetActiveRecursively(true);
        }
        else
        {
            chapterSelector.SetActiveRecursively(false);
            pageDisplayer.SetActiveRecursively(true);
            strategyGuideKey.SetActiveRecursively(false);
        }
    }
	
	private void GoToNextPage() 
	{
        // Advancing first makes the neighbour lookups below relative to the new page.
        currentPageNumber = getNextPageNumber();
		
		if (currentTexture == null || 
            nextTexture == null || 
            previousTexture == null)
        {
            // Any empty slot means the cache cannot be shifted, so all three are refetched around
            // the new page; the current one arrives with currentTexture null and is shown without
            // a fade.
            previousTexture = null;
            currentTexture = null;
            nextTexture = null;
            StartCoroutine(LoadTexture(displayState,currentPageNumber));
            StartCoroutine(LoadTexture(displayState,getNextPageNumber()));
            StartCoroutine(LoadTexture(displayState,getPrevPageNumber()));
        }
        else if (nextTexture != null)
        {
            // Slots shift left: with 5 pages and page 5 shown, the new current is 1, page 5
            // becomes previous, and page 2 is fetched as next.
            StartCoroutine( handlePageChange(currentTexture, nextTexture));
            previousTexture = currentTexture;
            currentTexture = nextTexture;
            nextTexture = null;
            StartCoroutine(LoadTexture(displayState,getNextPageNumber()));
        } 
    }
	
	private void GoToPrevPage()
	{
        currentPageNumber = getPrevPageNumber();
		
        if (	currentTexture == null || 
				nextTexture == null || 
				previousTexture == null) 
        {
            previousTexture = null;
            currentTexture = null;
            nextTexture = null;
            StartCoroutine(LoadTexture(displayState,currentPageNumber));
            StartCoroutine(LoadTexture(displayState,getNextPageNumber()));
            StartCoroutine(LoadTexture(displayState,getPrevPageNumber()));
        } 
        else if (previousTexture != null)
        {
			// Slots shift right: with 5 pages and page 1 shown, the new current is 5, page 1
			// becomes next, and page 4 is fetched as previous.
			StartCoroutine( handlePageChange(currentTexture, previousTexture));
            nextTexture = currentTexture;
            currentTexture = previousTexture;
            previousTexture = null;
            StartCoroutine(LoadTexture(displayState,getPrevPageNumber()));
        }
    }
	
	/// <summary>
	/// Cross-fades between two quads: the rear takes the new texture while the front, still showing
	/// the old one, fades out; at the end the front takes the new texture too, so both match for
	/// the next call.
	/// </summary>
	private IEnumerator handlePageChange(Texture2D oldTexture, Texture2D newTexture)
	{
		// if the prev page is null, just render and leave
		if(oldTexture == null)
		{
			// With no old page there is nothing to fade, so both quads switch at once and the
			// front is made opaque a frame later.
			frontPage.renderer.material.mainTexture = newTexture;
			rearPage.renderer.material.mainTexture = newTexture;
			yield return null;
			frontPage.renderer.material.color = COLOR_OPAQUE;
			yield break;
		}
		
		/* 
         * This makes sure the front page is showing the old page.
         * if for some reason it is not, let's wait for it to transfer.
         * otherwise things will look bad.
         * After 50 frames, the front still doesn't match, go ahead and 
         * stop the animation, we'll get stutter frames
         */ 
		int waitCount = 0;
		// A fade still running leaves the front on an older texture that differs from the rear, so
		// a new change waits here until that fade ends.
		while (frontPage.renderer.material.mainTexture != oldTexture || frontPage.renderer.material.mainTexture != rearPage.renderer.material.mainTexture)
		{
			yield return null;
			waitCount++;
			if(waitCount > 50)
			{
				frontPage.renderer.material.mainTexture = newTexture;
				rearPage.renderer.material.mainTexture = newTexture;
				yield return null;
				frontPage.renderer.material.color = COLOR_OPAQUE;
				yield break;
			}
		}
		
		frontPage.renderer.material.color = COLOR_OPAQUE;
		rearPage.renderer.material.color = COLOR_OPAQUE;
		rearPage.renderer.material.mainTexture = newTexture;
		
		yield return new WaitForSeconds(.1f);
		
		// Alpha starts at 1 and drops by the frame time each frame, so the fade lasts about one
		// second.
		float currAlpha = frontPage.renderer.material.color.a;
		while (currAlpha > 0)
		{
			currAlpha -= Time.deltaTime;
			frontPage.renderer.material.color = new Color(.5f,.5f,.5f,currAlpha);
			yield return null;
		}
		// The front keeps near-zero alpha here; the next change makes it opaque again once both
		// quads match.
		frontPage.renderer.material.mainTexture = newTexture;
	}
    
    private int getNextPageNumber()
    {
        // Wraps past the last page: with 12 pages, page 12 gives 1.
        return (currentPageNumber + 1 > numPagesPerChapter[(int)displayState]) ? 1 : currentPageNumber + 1;
    }
    
    private int getPrevPageNumber()
    {
        // Wraps before the first page: with 12 pages, page 1 gives 12.
        return (currentPageNumber - 1 <= 0) ? numPagesPerChapter[(int)displayState] : currentPageNumber - 1;
    }
    
	private bool keepDownloading(DisplayState chapter, int page)
	{
        // only keep downloading IF we're actually seeing this chapter
        // and we actually still care about this page
		return ((displayState == chapter) && (page == currentPageNumber || page == getNextPageNumber() || page == getPrevPageNumber()));
	}
	
	/// <summary>
	/// Downloads one page image and stores it by where that page sits when the download ends, not
	/// when it began.
	/// </summary>
	private IEnumerator LoadTexture(DisplayState chapter, int page)
	{
        // don't load this page if we're already loading it
        if (currLoadingPages.Contains(page)) yield break;
        
        // add it to the currentLoadingPages, nothing else can download
        currLoadingPages.Add(page);
        
        // Every request, including neighbour prefetches, saves the page on show as the position.
        SceneState.AddObject(LAST_CHAPTER_VIEWED,chapter.ToString());
        SceneState.AddObject(LAST_PAGE_VIEWED,currentPageNumber.ToString());
		
		// Pads to two digits: page 7 becomes 07, page 12 stays 12.
		string pageNumber = (page < 10) ? "0" + page.ToString() : page.ToString();
		DownloadResult result = new DownloadResult();
		
		// The address is built from the chapter's enum name and the padded page number.
		string url= "http://cdn-games.example/mobile/en_hidden-expedition-devils-triangle-strategy-guide/StrategyGuideSheets-cropped-resized/" + chapter + "/page" + pageNumber + ".jpg";
		
		LORVOZALib.printXCodeLog( "url loaded = " + url );
		
		StartCoroutine( DownloadManager.Instance.getURL( url, true, result) );
		
		// Polled once per frame; a page that is no longer current or a neighbour is cancelled,
		// which ends the loop.
		while (!result.isDone() && !result.cancelled)
		{
			if(!keepDownloading(chapter,page))
			{
				result.cancel();
			}
			else
			{
				// While the page on show is still downloading, the network loading image is kept
				// visible.
				if(currentPageNumber == page && loadingFromNetworkBook.renderer.material.color != COLOR_OPAQUE)
				{
					loadingFromNetworkBook.renderer.material.color = COLOR_OPAQUE;
				}
				yield return null;
			}
		}
        
		// we're done downloading, so stop showing the network loading image
        if (currentPageNumber == page)
        {
            loadingFromNetworkBook.renderer.material.color = COLOR_TRANSPARENT;
        }
		
		// if we didn't cancel(we wanted to download it), display it or save it in memory for display
		if (!result.cancelled)
		{
			if (result.error != null) 
			{
				Debug.LogError(result.error);
			}
			else if (displayState == chapter)
			{
				if (currentPageNumber == page)
				{
					// handlePageChange receives the texture still on show, or null after a
					// refetch, which makes it switch without a fade.
					StartCoroutine(handlePageChange(currentTexture, result.texture));
					currentTexture = result.texture;
				}
                else if (getNextPageNumber() == page)
				{
					nextTexture = result.texture;
				}
                else if (getPrevPageNumber() == page)
				{
					previousTexture = result.texture;
				}
			}
		}
		
        Resources.UnloadUnusedAssets();
        
        // allow this page to be downloaded again if it needs to
        currLoadingPages.Remove(page);
		
		if (result.cancelled)
		{
			Debug.Log("Done with page"+page+". It was cancelled.");
		}
	}
}
