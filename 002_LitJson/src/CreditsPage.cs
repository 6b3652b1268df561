/*
 * Shows the credits scene, then after 35 seconds plays the "post_credits" video and returns to the
 * main menu. The video is precached when the scene loads, and in Japanese every child TextMesh is
 * enlarged threefold.
 */
using System.Collections;
using UnityEngine;

public class CreditsPage : SceneRoot 
{
    protected override void OnSceneLoaded()
    {
        Debug.Log("CreditsPage OnSceneLoaded called");
        base.OnSceneLoaded();
        StartCoroutine(finishedTimer());
        Debug.Log("precaching post_credits video");
        Bootloader.Instance.precacheVideo ("post_credits");
        
        if ( LanguageManager.Instance.currentLanguage == SystemLanguage.Japanese)
        {
            TextMesh[] textMeshArray = base.gameObject.GetComponentsInChildren<TextMesh>();
            
            foreach( TextMesh textMesh in textMeshArray )
            {
                textMesh.characterSize *= 3.0f;
            }
        }
    }
    
    IEnumerator finishedTimer()
    {
        Debug.Log("Starting finishedTimer");
        yield return new WaitForSeconds( 35 );
        Debug.Log("Playing precached video");
        // Waits for the video coroutine to finish before loading the main menu.
        yield return StartCoroutine(Bootloader.Instance.playPrecachedVideo(true));
        SceneManager.Instance.OnLoadScene( Scene.MainMenu, true, false, false, Vignette.None, false, false );
    }
}
