/*
 * Fills the about screen's version placeholder and routes its buttons. When the vignette loads, a
 * coroutine copies the text of the scene object named "Version_text" into this menu's own
 * TextMesh. Clicks open the privacy or terms pages, or return to the options vignette.
 */
using System.Collections;
using UnityEngine;

public class AboutMenu : VignetteRoot
{
    // ASSIGNED IN INSPECTOR
    public GameObject versionText;

    protected override void OnVignetteLoaded(SceneRoot curRoot)
    {
        base.OnVignetteLoaded(curRoot);
        StartCoroutine(handleUpdateText());
    }

    IEnumerator handleUpdateText()
    {
        // Defers the lookup by one frame after loading.
        yield return null;
        GameObject versionGameObject = GameObject.Find("Version_text");
        TextMesh versionTextObject = versionGameObject ? versionGameObject.GetComponent<TextMesh>() : null;
        
        if (versionTextObject)
        {  
            // The "Version" to "V" replacement runs last, so it also shortens any "Version" left
            // in the template around the inserted text.
            versionText.GetComponent<TextMesh>().text = versionText.GetComponent<TextMesh>().text
                .Replace("v %%%", versionTextObject.text)
                .Replace("V Number %%%", versionTextObject.text)
                .Replace("Version Number %%%", versionTextObject.text)
                .Replace("Version", "V");
        }
    }
    
    protected override void OnGUIButtonClicked(GUIButton b)
    {        
        base.OnGUIButtonClicked(b);
        if (b.name == "btn_privacy")
            LORVOZALib.showPrivacyPolicy();
        else if (b.name == "btn_terms")
            LORVOZALib.showTermsOfUse();
        else if (b.name ==  CLOSE_BUTTON_NAME)
            ParentScene.OnShowVignette(Vignette.Options);
    }
}
