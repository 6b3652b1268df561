/*
 * An arm with open, closed and wrong-closed looks, driven by buttons and gated by the pipe mount.
 * Open reports whether the dyn_armOpen object is shown; SetOff shows that object and SetOn shows
 * dyn_armClosed. When the pipe mount holds its correct piece, the Closed button only shakes the
 * arm, and the Open button flashes the wrong look for one second before returning to open.
 * Otherwise the Closed button calls SetOff and the Open button calls SetOn.
 */
using UnityEngine;
using System.Collections;

public class TrannyArm : MonoBehaviour
{
    public EngineMount pipeMount;
    public EngineMount trannyMount;
    public bool locked = false;
    public bool inWrongState;
    public Animation shakeAnimation = null;
    public AudioClip openSound = null;
    public AudioClip closedSound = null;

    private GameObject onObj = null;
    private GameObject offObj = null;
    private GameObject wrongObj = null;
    private bool busy = false;

    public bool Open
    {
        get
        {
            return offObj.active;
        }
        set
        {
            if (value)
            {
                SetOff();
            }
            else
            {
                SetOn();
            }
        }
    }

    private void Awake()
    {
        offObj = transform.FindChild("dyn_armOpen").gameObject;
        onObj = transform.FindChild("dyn_armClosed").gameObject;
        wrongObj = transform.FindChild("dyn_armClosedWrong").gameObject;
        
        // Every arm starts open, with the closed sound played.
        SetOff();
    }

    private void OnGUIButtonPressed(GUIButton b)
    {
        // busy is set only by Shake and SetWrong, so clicks are ignored until their wait ends.
        if (busy)
        {
            return;
        }

        // Button names are matched by substring, and Closed is tested first.
        if (b.name.Contains("Closed"))
        {
            if (pipeMount.HasCorrectPiece)
            {
                StartCoroutine(Shake());
            }
            else
            {
                SetOff();
            }
        }
        else if (b.name.Contains("Open"))
        {
            if (pipeMount.HasCorrectPiece)
            {
                StartCoroutine(SetWrong());
            }
            else
            {
                SetOn();
            }
        }
    }

    private IEnumerator Shake()
    {
        busy = true;
        shakeAnimation.Play();
        AudioSource.PlayClipAtPoint(closedSound, Vector3.zero);
        yield return new WaitForSeconds(shakeAnimation.clip.length);
        busy = false;
    }

    private void SetOn()
    {
        AudioSource.PlayClipAtPoint(openSound, Vector3.zero);
        onObj.active = true;
        offObj.active = false;
        wrongObj.active = false;
    }

    private void SetOff()
    {
        AudioSource.PlayClipAtPoint(closedSound, Vector3.zero);
        onObj.active = false;
        offObj.active = true;
        wrongObj.active = false;
    }

    private IEnumerator SetWrong()
    {
        // inWrongState stays true for the one-second wrong display.
        inWrongState = true;
        busy = true;
        onObj.active = false;
        offObj.active = false;
        wrongObj.active = true;
        AudioSource.PlayClipAtPoint(openSound, Vector3.zero);
        yield return new WaitForSeconds(1.00f);
        SetOff();
        busy = false;
        inWrongState = false;
    }
}
