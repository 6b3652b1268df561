/*
 * Moves a beach crate through a fixed sequence: closed, open, then three layers of peanuts
 * removed. The current state is saved as its enum name in SceneState, and for each state only the
 * matching object is shown. A magnifier hit opens the crate, each tumbler event for a peanut layer
 * advances the state, and collecting the belt completes the scene and returns to beach_Landing.
 */
using UnityEngine;

public class beach_Crate : SceneRoot
{
    private enum BeachCrateState { Closed, Open, Peanuts1Removed, Peanuts2Removed, Peanuts3Removed };

    public GameObject BoxLid;
    public GameObject TextPopup;
    public GameObject Peanuts1;
    public GameObject Peanuts2;
    public GameObject Peanuts3;
    public GameObject Belt;

    public AudioClip CrateOpenSound;

    private BeachCrateState currentState;
    private string BEACH_CRATE_STATE = "BEACH_CRATE_STATE";

    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();
        currentState = SceneState.getValueAsEnum<BeachCrateState>(BEACH_CRATE_STATE);
        UpdateDisplay();
    }

    private void UpdateDisplay()
    {
        // Each object is tied to a single state by equality. For example, Peanuts2Removed shows
        // only Peanuts3, and Peanuts3Removed shows only the optional Belt.
        TextPopup.gameObject.SetActiveRecursively(currentState == BeachCrateState.Closed);
        BoxLid.gameObject.SetActiveRecursively(currentState == BeachCrateState.Closed);
        Peanuts1.gameObject.SetActiveRecursively(currentState == BeachCrateState.Open);
        Peanuts2.gameObject.SetActiveRecursively(currentState == BeachCrateState.Peanuts1Removed);
        Peanuts3.gameObject.SetActiveRecursively(currentState == BeachCrateState.Peanuts2Removed);
        if (Belt != null)
        {
            Belt.gameObject.SetActiveRecursively(currentState == BeachCrateState.Peanuts3Removed);
        }
    }

    private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit)
    {
        // Opening needs the Closed state plus either an item held on the magnifier or a hit on the
        // lid's own collider.
        if (currentState == BeachCrateState.Closed && (magnifierHit.item != null || BoxLid.name == magnifierHit.colliderName))
        {
            AudioSource.PlayClipAtPoint(CrateOpenSound, Vector3.zero);
            currentState = BeachCrateState.Open;
            Serialize();
            UpdateDisplay();

            // Runs only on the transition out of Closed, so the gesture change happens once per
            // opening.
            GestureStacker.Transition(GestureType.Beach_Crate);
        }
    }

    /// <summary>
    /// A tumbler that matches none of the three layers leaves the state unchanged, but the state is
    /// still saved and redrawn.
    /// </summary>
    private void TumblerValueSet(GUITumbler.GUITumblerEvent tumblerEvent)
    {
        if (tumblerEvent.tumblerChanged == Peanuts1)
        {
            currentState = BeachCrateState.Peanuts1Removed;
        }
        else if (tumblerEvent.tumblerChanged == Peanuts2)
        {
            currentState = BeachCrateState.Peanuts2Removed;
        }
        else if (tumblerEvent.tumblerChanged == Peanuts3)
        {
            currentState = BeachCrateState.Peanuts3Removed;
        }
        Serialize();
        UpdateDisplay();
    }

    private void OnFlyFinished(GameObject collectedItem)
    {
        // Only the belt ends the scene. Other collected items are ignored here.
        if (collectedItem == Belt)
        {
            OnCompleteScene();
            SceneManager.Instance.OnLoadScene(Scene.beach_Landing, false, true, true, Vignette.None, false, false);
        }
    }

    private void Serialize()
    {
        SceneState.AddObject(BEACH_CRATE_STATE, currentState.ToString());
    }
}
