/*
 * Spawns a gesture tutorial on request. When one actually appears and carries a GestureTutorial
 * component, it fades out the previously tracked tutorial and tracks the new one instead.
 */
using UnityEngine;

public static class GestureStacker {

  private static GestureTutorial lastTutorial = null;
  
  public static void Transition(GestureType gesture) {
    GameObject go = GestureTutorialPlayer.TryPlayGesture(gesture);
    if (go != null) {
      GestureTutorial currentTutorial = go.GetComponent<GestureTutorial>();
      if (currentTutorial != null) {
        // Unity's overloaded null check treats a tutorial that has already been destroyed after
        // completing as null, so that one is skipped.
        if (lastTutorial != null) {
          lastTutorial.StartFadeOut();
        }
        lastTutorial = currentTutorial;
      }
    }
  }
}
