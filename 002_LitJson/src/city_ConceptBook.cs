/*
 * Pages through Pages one at a time with back and next buttons, bounded at both ends, saving the
 * open page index in SceneState and restoring it on load, where it defaults to 0.
 */
using System.Collections.Generic;
///////////////////////////////////////////////////////////////////////////////////////////////
// city_ConceptBook.cs
//
// This scene script handles the book of the city sence
//
///////////////////////////////////////////////////////////////////////////////////////////////
public class city_ConceptBook : SceneRoot
{
	#region Constants
    private const string LAST_PAGE_LOOKED_AT = "LAST_PAGE_LOOKED_AT";
	#endregion
	
	#region Inspector Variables
    public List<UnityEngine.GameObject> Pages;
    public UnityEngine.GameObject backButton;
    public UnityEngine.GameObject nextButton;
    public UnityEngine.AudioClip pageTurnSound;
	#endregion

	#region Private Variables
    int currentPage;
	#endregion
	
	#region Public Variables
	#endregion

	#region Sceneroot implementation
    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();
        
        if(SceneState.hasKey( LAST_PAGE_LOOKED_AT ))
        {
            currentPage = SceneState.getValueAsInt( LAST_PAGE_LOOKED_AT );
        }
        else
        {
            currentPage = 0;
        }
        updateDisplay();
    }

    #endregion

    #region Private Functions
    /// <summary>
    /// Deactivates all pages, then activates only the one at currentPage.
    /// </summary>
    private void updateDisplay()
    {
	    foreach (UnityEngine.GameObject page in Pages)
	    {
	        page.SetActiveRecursively( false );
	    }
	    Pages[currentPage].SetActiveRecursively( true );	    
    }
    
    private void OnGUIButtonClicked( GUIButton b )
	{
        // Each button checks its bound first, so on page 0 back is ignored; a valid turn saves the
        // new index, redraws and plays the page sound.
        if( b.gameObject == backButton && currentPage > 0 )
        {
            --currentPage;
            SceneState.AddObject( LAST_PAGE_LOOKED_AT, currentPage.ToString() );
            updateDisplay();
            UnityEngine.AudioSource.PlayClipAtPoint( pageTurnSound, UnityEngine.Vector3.zero );
        }
        if( b.gameObject == nextButton && currentPage < Pages.Count - 1 )
        {
            ++currentPage;
            SceneState.AddObject( LAST_PAGE_LOOKED_AT, currentPage.ToString() );
            updateDisplay();
            UnityEngine.AudioSource.PlayClipAtPoint( pageTurnSound, UnityEngine.Vector3.zero );
        }
    }

    #endregion

	#region SceneLogic
	#endregion
}
