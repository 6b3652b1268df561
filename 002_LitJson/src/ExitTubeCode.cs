/*
 * Shows the exit tube code on a text mesh when the object starts, reading it from the Chapter3
 * scene state.
 */
using UnityEngine;

public class ExitTubeCode : MonoBehaviour 
{
    public TextMesh codeTextMesh;

    // Use this for initialization
    void Start () 
    {    
        codeTextMesh.text = GetCode();    
    }
    
    string GetCode()
    {
        // This fallback text is shown when the state has no such key.
        string message = "No number found in Chapter Scene State";

        SceneState state = Chapter3.GetChapterSceneState();

        if (state.hasKey("EXIT_TUBE_CODE"))
        {
            message = state.getValue("EXIT_TUBE_CODE");
        }

       return message;
    }
}
