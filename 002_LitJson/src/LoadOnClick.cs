/*
 * When this button is clicked, it instantiates a prefab loaded from Resources and can parent it
 * under this object.
 */
using UnityEngine;

public class LoadOnClick : GUIButton  {

    public string expandedBioResPath;
    public bool parentToSelf;

    void OnGUIButtonClicked( GUIButton b ) 
    {
        // The handler may be passed other buttons, so only a click on this one loads the prefab.
        if(b == this)
        {
            Object prefab = Resources.Load(expandedBioResPath);
            GameObject loadedBio = (GameObject)Instantiate(prefab);
            if(parentToSelf)
            {
                loadedBio.transform.parent = transform;   
            }
        }
    }
}
