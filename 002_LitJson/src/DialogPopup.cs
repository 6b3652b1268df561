/*
 * Shows a speech popup with the icon for one character state and the given text. It fades and
 * destroys itself after the delay or on click. With the default 9 s delay it waits 7 s and then
 * fades for 2 s.
 */
using UnityEngine;
using System.Collections;

public class DialogPopup : OnClick 
{
    public GameObject[] icons;

    private bool isFading;

    public void OnInitialize(CharacterState state, string text, float delay = 9f)
    {
        isFading = false;
        for (int x = 0; x < icons.Length; x++)
        {
            // Icons must be ordered like the CharacterState values; every other icon is destroyed.
            if (x != (int)state)
            {
                Destroy(icons[x]);
            }
        }
        BroadcastMessage("OnSetText", text, SendMessageOptions.DontRequireReceiver);
        StartCoroutine(delayedDestroy(delay));
    }

    private IEnumerator delayedDestroy(float delay)
    {
        yield return new WaitForSeconds(Mathf.Max(0f, delay - 2f));
        TryFade();
    }

    private void TryFade()
    {
        if (!isFading)
        {
            StartCoroutine(Fade());
        }
    }

    private IEnumerator Fade()
    {
        if (gameObject.collider != null)
        {
            Destroy(gameObject.collider);
        }
        // Set before the first yield, so a click during the fade does not start a second one.
        isFading = true;
        gameObject.AddComponent<FadeOut>();
        yield return new WaitForSeconds(2f);
        Destroy(gameObject);
    }

    protected override void Action()
    {
        TryFade();
    }
}
