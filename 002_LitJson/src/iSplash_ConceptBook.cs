/*
 * Flips through a list of page objects one at a time with back and next buttons, playing a sound
 * on each turn. It saves the index in SceneState so re-entering the scene resumes on that page,
 * and quit goes to the main menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class iSplash_ConceptBook : SceneRoot 
{
   public List<GameObject> Pages;
   public GameObject backButton;
   public GameObject nextButton;
   public GameObject quitButton;
   public AudioClip pageTurnSound;
   private static string LAST_PAGE_LOOKED_AT = "LAST_PAGE_LOOKED_AT"; 
   private int currentPage;
   
   protected override void OnSceneLoaded()
   {
        base.OnSceneLoaded();
        
        // Stored as a string by ToString below and read back as an int; with no saved index the
        // first page shows.
        if( SceneState.hasKey( LAST_PAGE_LOOKED_AT ) ) 
        {
            currentPage = SceneState.getValueAsInt( LAST_PAGE_LOOKED_AT);
        }
        else
        {
            currentPage = 0;
        }
        
        updateDisplay();
   }
   
   private void updateDisplay()
   {
        foreach( GameObject page in Pages )
        {
            page.SetActiveRecursively( false );
        }
        
        Pages[ currentPage ].SetActiveRecursively( true );
   }
   
   void OnGUIButtonClicked(GUIButton b)
   {
        // Back stops at the first page and next at the last, with no wraparound; at an end a press
        // does nothing.
        if( b.gameObject == backButton && currentPage > 0 )
        {
            currentPage--;
            SceneState.AddObject( LAST_PAGE_LOOKED_AT, currentPage.ToString() );
            updateDisplay();
            AudioSource.PlayClipAtPoint( pageTurnSound, Vector3.zero );
        }
        
        if( b.gameObject == nextButton && currentPage < Pages.Count - 1 )
        {
            currentPage++;
            SceneState.AddObject( LAST_PAGE_LOOKED_AT, currentPage.ToString() );
            updateDisplay();
            AudioSource.PlayClipAtPoint( pageTurnSound, Vector3.zero );
        }
        
        if( b.gameObject == quitButton )
        {
            SceneManager.Instance.OnLoadScene(Scene.MainMenu,true,false,false,Vignette.None,false,false);
        }
   }
}
