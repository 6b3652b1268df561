/*
 * A two-state switch that checks the two pipe mounts. Turning it on slides the pipe mount in, a
 * wrong left pipe plays an error, and an empty mount makes it flick on and back off. The on and
 * off child objects hold the visible state, IsOn reads it, and busy blocks clicks while any
 * coroutine runs. Awake starts in the off state and plays its sound.
 */
using UnityEngine;
using System.Collections;

public class RedSwitch : MonoBehaviour
{
    public Animation pipeMountSlide = null;
    public Animation pipeMountError = null;
    public EngineMount rightPipeMount = null;
    public EngineMount leftPipeMount = null;
    public AudioClip onSound = null;
    public AudioClip offSound = null;
    public AudioClip errorSound = null;

    private GameObject onObj = null;
    private GameObject offObj = null;
    private bool busy = false;

    private bool locked = false;

    public bool IsOn
    {
        get
        {
            return onObj.active;
        }
        set
        {
            if (value)
            {
                StartCoroutine(SetOn());
            }
            else
            {
                StartCoroutine(SetOff());
            }
        }
    }

    private void Awake()
    {
        onObj = transform.FindChild("dyn_redActivatorOn").gameObject;
        offObj = transform.FindChild("dyn_redActivatorOff").gameObject;

        StartCoroutine(SetOff());
    }

    private void OnGUIButtonPressed(GUIButton b)
    {
        // Branch order decides the result. With both mounts correct, the first press turns the
        // switch on and locks it and both pieces. After that no branch applies: the first and last
        // need it unlocked, and the middle two need a wrong or missing pipe, so clicks do nothing.
        if (b.name == "redSwitchMount" && !busy)
        {
            if (onObj.active && !locked)
            {
                StartCoroutine(SetOff());
            }
            else if (rightPipeMount.PieceInstalled && !leftPipeMount.HasCorrectPiece)
            {
                StartCoroutine(OnError());
            }
            else if (!leftPipeMount.PieceInstalled || !rightPipeMount.PieceInstalled)
            {
                StartCoroutine(OnEmpty());
            }
            else if (!locked)
            {
                StartCoroutine(SetOn());

                if (rightPipeMount.HasCorrectPiece && leftPipeMount.HasCorrectPiece)
                {
                    locked = true;
                    // Locking the pieces makes EngineMount.PutBackPiece refuse to remove them.
                    rightPipeMount.CurrentPiece.locked = true;
                    leftPipeMount.CurrentPiece.locked = true;
                }
            }
        }
    }

    private IEnumerator SetOn()
    {
        busy = true;
        pipeMountSlide.Play("upperLPipeMountSlideIn");
        onObj.active = true;
        offObj.active = false;
        AudioSource.PlayClipAtPoint(onSound, Vector3.zero);
        yield return new WaitForSeconds(pipeMountSlide.GetClip("upperLPipeMountSlideIn").length);
        busy = false;
    }

    private IEnumerator SetOff()
    {
        busy = true;
        pipeMountSlide.Play("upperLPipeMountSlideOut");
        onObj.active = false;
        offObj.active = true;
        AudioSource.PlayClipAtPoint(offSound, Vector3.zero);
        yield return new WaitForSeconds(pipeMountSlide.GetClip("upperLPipeMountSlideOut").length);
        busy = false;
    }

    private IEnumerator OnEmpty()
    {
        yield return StartCoroutine(SetOn());

        // SetOn clears busy when it ends, so it is raised again to cover the gap before SetOff.
        busy = true;
        
        yield return StartCoroutine(SetOff());

        busy = false;
    }

    private IEnumerator OnError()
    {
        busy = true;
        onObj.active = true;
        offObj.active = false;
        pipeMountError.Play();
        AudioSource.PlayClipAtPoint(errorSound, Vector3.zero);
        // Waits the default clip's length, then restores the off look without the slide animation.
        yield return new WaitForSeconds(pipeMountError.clip.length);
        onObj.active = false;
        offObj.active = true;
        busy = false;
    }
}
