/*
 * Confirmation dialog: NoButton or the fader backdrop destroys it, while YesButton calls
 * LORVOZALib.showiSplash and leaves the dialog open.
 */
using UnityEngine;

public class iSplashConfirmScript : MonoBehaviour {
    
    public void OnGUIButtonClicked(GUIButton b)
    {   
        switch ( b.name )
        {
            case( "NoButton" ):
            case( "fader" ):
            {
                Debug.Log("canceling iSplasy Menu");
                Destroy( this.gameObject );
                break;
            }
            case( "YesButton" ):
            {
                LORVOZALib.showiSplash();
                break;
            }
        }   
    }
}
