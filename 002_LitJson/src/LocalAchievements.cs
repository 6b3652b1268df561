using System;
using UnityEngine;
using System.Collections.Generic;

public class LocalAchievements : SceneRoot
{
	public AudioClip onOpenSound;
	public AudioClip onCloseSound;
	public AudioClip onPageChangeSound;
	
	public GameObject achievementPages;
	
	/// <summary>
	/// Page order is the display order; paging wraps around, and an empty list makes the modulo in
	/// the page-number helpers divide by zero.
	/// </summary>
	public List<GameObject> pages;
	public int currentPage;
	
	public void OnSceneLoaded()
	{
		// play the sound
		PlaySound(onOpenSound);
		
		// start us out on the first page
		loadPage(0);
	}
	
	
	public void OnGUIButtonClicked(GUIButton b)
	{
		// Buttons are matched by GameObject name, so renaming a button in the scene silently
		// disables its branch.
		if(b.name == "Quit_button")
		{
			// we're closing this window with no action
			SceneManager.Instance.OnLoadLastSavedScene(false);
			
			// play the close sound
			PlaySound(onCloseSound);
		}
		else if(b.name == "RightPageButton")
		{
			loadPage(getNextPageNumber());
		}
		else if(b.name == "LeftPageButton")
		{
			loadPage(getPrevPageNumber());
		}
	}
	
	
	private void PlaySound(AudioClip clip)
	{
		AudioSource.PlayClipAtPoint(clip, Vector3.zero);
	}
	
	private int getNextPageNumber()
	{
		// Wraps to the first page, e.g. with 4 pages, page 3 goes to (3+1)%4 = 0.
		return (currentPage+1) % pages.Count;
	}
	
	private int getPrevPageNumber()
	{
		// Adding pages.Count keeps the operand non-negative, since C# % keeps the sign of the
		// dividend: from page 0 with 4 pages, (0-1+4)%4 = 3 instead of -1.
		return (currentPage - 1 + pages.Count) % pages.Count;
	}
	
	
	// load a page from an index
	private void loadPage(int newPageNumber)
	{
		// disable all pages
		foreach(GameObject page in pages)
		{
			ComplexGuiUtilities.SetActiveRecursively(page, false);
		}
		
		// play the page change sound
		PlaySound(onPageChangeSound);
		
		// enable the new page
		currentPage = newPageNumber;
		ComplexGuiUtilities.SetActiveRecursively(pages[currentPage], true);
		// Called after activation because BroadcastMessage only reaches active objects.
		pages[currentPage].BroadcastMessage("ActivatePage");
	}
}
