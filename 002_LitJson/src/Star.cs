/*
 * Shows one of two children, starOn or starOff, as a lit or unlit star, and starts unlit on Awake.
 */
using UnityEngine;

public class Star : MonoBehaviour {

    private GameObject onState;
    private GameObject offState;

    private void Awake() {
        onState = transform.Find("starOn").gameObject;
        offState = transform.Find("starOff").gameObject;
        
        Toggle(false);
    }

    public void Toggle(bool on) 
    {
        onState.active = on;
        offState.active = !on;

    }
}
