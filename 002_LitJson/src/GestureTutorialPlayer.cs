/*
 * Decides whether a gesture tutorial still needs showing and spawns it if so. The flags for all
 * gestures live as one string in the GESTURE_TUTORIAL_SCENE scene state under GESTURE_UNLOCK_KEYS.
 * Each character is indexed by the gesture's enum int value: 't' means still to play, 'f' means
 * already played. TryPlayGesture checks the flag and loads the prefab from Resources by the
 * gesture's name. It parents the prefab under the current vignette or the SceneRoot, then marks
 * the gesture played, which persists at once through SceneState.AddObject.
 */
using UnityEngine;

public class GestureTutorialPlayer : MonoBehaviour {
  private enum Flag {
    Need,
    NoNeed
  }

  public const string GESTURE_TUTORIAL_SCENE = "GESTURE_TUTORIAL_SCENE";
  public const float ZOOM_IN_THRESHOLD = 100;
  public const float ZOOM_OUT_THRESHOLD = 10;
  private const char NEED_TO_PLAY = 't';
  private const char NO_NEED_TO_PLAY = 'f';
  private const string GESTURE_UNLOCK_KEYS = "GESTURE_UNLOCK_KEYS";
  private const string PREFAB_DIRECTORY = "Prefabs/Hand_Gestures/";

  public static GameObject TryPlayGesture(GestureType gesture) {
    GameObject playedGesture = null;
    if (NeedsGesture(gesture)) {
      playedGesture = PlayGesture(gesture);
    }
    return playedGesture;
  }

  private static GameObject PlayGesture(GestureType gesture) {
    string path = GetPathFor(gesture);
    GameObject gestureObject = Instantiate(Resources.Load(path)) as GameObject;
    SceneRoot root = FindObjectOfType(typeof(SceneRoot)) as SceneRoot;
    if (root.getCurrentVignette() != null) {
      gestureObject.transform.parent =  root.getCurrentVignette().transform;
    } else {
      gestureObject.transform.parent = root.transform;
    }
    // The flag is written as soon as the prefab spawns, so the gesture counts as played even if
    // the tutorial is closed early.
    SetFlag(gesture, Flag.NoNeed);
    return gestureObject;
  }

  public static bool NeedsGesture(GestureType gesture) {
    return GetFlag(gesture) == Flag.Need;
  }

  private static Flag GetFlag(GestureType gesture) {
    Flag result = Flag.Need;
    SceneState state = GetState();
    int gestureAsInt = (int)gesture;
    // A missing key means every gesture is still needed. Example: with stored flags "tft", gesture
    // value 1 reads 'f' and yields NoNeed.
    if (state.hasKey(GESTURE_UNLOCK_KEYS) && state.getValue(GESTURE_UNLOCK_KEYS)[gestureAsInt] == NO_NEED_TO_PLAY) {
      result = Flag.NoNeed;
    }
    return result;
  }

  private static void SetFlag(GestureType gesture, Flag flag) {
    SceneState state = GetState();
    char[] flags = null;
    if (state.hasKey(GESTURE_UNLOCK_KEYS)) {
      flags = state.getValue(GESTURE_UNLOCK_KEYS).ToCharArray();
    } else {
      // On first write, builds one character per GestureType value, all set to NEED_TO_PLAY,
      // before the requested slot is overwritten.
      flags = new char[System.Enum.GetValues(typeof(GestureType)).Length];
      for (int i = 0; i < flags.Length; i++) {
        flags[i] = NEED_TO_PLAY;
      }
    }
    flags[(int)gesture] = FlagToChar(flag);
    state.AddObject(GESTURE_UNLOCK_KEYS, new string(flags));
  }

  private static string GetPathFor(GestureType gesture) {
    // Appends the enum member's name, so the prefab under Resources must be named exactly like the
    // GestureType member.
    return PREFAB_DIRECTORY + gesture;
  }

  private static SceneState GetState() {
    // GetScene creates and registers an empty state on first access, so the state is never null
    // here.
    return StateManager.Instance.GetScene(GESTURE_TUTORIAL_SCENE);
  }

  private static char FlagToChar(Flag flag) {
    char result = NO_NEED_TO_PLAY;
    if (flag == Flag.Need) {
      result = NEED_TO_PLAY;
    }
    return result;
  }
}
