/*
 * Runs one hand-gesture tutorial from appearance to removal. Start finds the child animations and
 * records the longest clip length. It then freezes every animation on its first frame, makes all
 * renderers transparent, and after a short delay adds a FadeIn component. When OnFadeInComplete
 * runs, the animations play, and the tutorial waits the longest clip length and then for a touch
 * before fading out. The fade-out completion callback and OnVignetteClosing both report the
 * gesture type to parent objects and destroy the tutorial. isFadingOut makes a second StartFadeOut
 * call only log a warning.
 */
using UnityEngine;
using System.Collections;


public class GestureTutorial : MonoBehaviour {

  public GestureType type;
  private bool isFadingOut;
  private Animation[] animations;
  /// <summary>
  /// Length in seconds of the longest child clip; the wait for a touch begins only after this much
  /// time has passed.
  /// </summary>
  private float maxLength;

  public void Start() {
    // Covers this object and its active descendants; each is assumed to have a clip, which is read
    // on the next lines.
    animations = gameObject.GetComponentsInChildren<Animation>();
    maxLength = 0;
    for(int i = 0; i < animations.Length; i++) {
      maxLength = Mathf.Max(maxLength, animations[i].clip.length);
    }

    SetAllAnimationsAtStart();
    isFadingOut = false;
    SetAlphaToZero();
    StartCoroutine(IStart());
    // Disabling the component does not stop the coroutine started just above; coroutines keep
    // running until the GameObject is deactivated or destroyed.
    enabled = false;
    
  }

  private IEnumerator IStart() {
    //wait and then use fades to show the animations
    yield return new WaitForSeconds(0.25f);
    FadeIn fade = gameObject.AddComponent<FadeIn>();
    fade.zeroAtStart = true;
  }

  private void SetAlphaToZero() {
    // Passing true includes inactive children, so renderers activated later also start fully
    // transparent.
    Renderer[] children = GetComponentsInChildren<Renderer>(true);
    for(int i = 0; i < children.Length; i++) {
      Color color = children[i].material.color;
      color.a = 0;
      children[i].material.color = color;
    }
  }

  //fadeout with normal speed
  public void StartFadeOut() {
    if (!isFadingOut) {
      StopAllAnimation();
      FadeOut fade = gameObject.AddComponent<FadeOut>();
      fade.fadeSpeedModifier = 1f;
      enabled = false;
      isFadingOut = true;
    } else {
      Debug.LogWarning("Trying to fade out GestureTutorial when GestureTutorial is already fading out.");
    }
  }

  private void PlayAllAnimations() {
    if (animations != null) {
      for(int i = 0; i < animations.Length; i++) {
        animations[i].Play();
      }
    }
  }

  private void SetAllAnimationsAtStart() {
    for(int i = 0; i < animations.Length; i++) {
      animations[i].Stop();
		// Stop alone does not move the object; sampling the clip at time 0 puts it in its
		// first-frame pose before the fade-in reveals it.
		animations[i].gameObject.SampleAnimation(animations[i].clip,0);
    }
  }

  private void StopAllAnimation() {
    if (animations != null) {
      for(int i = 0; i < animations.Length; i++) {
        animations[i].Stop();
      }
    }
  }
  
  //Called by the fade in script attached to this object
  public void OnFadeInComplete() {
    PlayAllAnimations();

    StartCoroutine(handleWaitingForClickToClose());
  }

  //After the tutorial waited the animation length wait for the player to click to close
  private IEnumerator handleWaitingForClickToClose() {
    yield return new WaitForSeconds(maxLength);
    // Polls once per frame and leaves on any touch, or when a fade-out was already started
    // elsewhere, for example when a newer tutorial replaced this one.
    while (!HasTouched() && !isFadingOut) {
      yield return null;
    }
    if (!isFadingOut) {
      StartFadeOut();
    }
  }

  //called by the FadeOut script
  public void OnFadeOutComplete(GameObject gameObject) {
    OnComplete();
  }

  public void OnVignetteClosing() {
    OnComplete();
  }

  private void OnComplete() {
    // Delivers the gesture type to this object and its parents, which are the vignette or
    // SceneRoot chosen when the tutorial was spawned; DontRequireReceiver avoids an error if
    // nobody handles it.
    SendMessageUpwards("OnGestureTutorialCompleted", type, SendMessageOptions.DontRequireReceiver);
    Destroy(gameObject);
  }

  private bool HasTouched() {
    return Input.touchCount > 0;
  }
}
