/*
 * Sets up the beach landing from saved state: whether the shearers were retrieved and whether the
 * hole was dug, both stored as enum names in SceneState. It also reads chapter flags for having
 * talked to the couple and having seen the book. The doorway offers either a text popup or an exit
 * depending on the couple flag. The dig target shows only after the book flag while the hole is
 * unopened, and the dug hole shows a scene-change button that is disabled once beach_StrongBox is
 * complete. Chapter.Start runs on every load, and the newspaper popup can be shown or hidden from
 * outside.
 */
using UnityEngine;


public class beach_Landing : SceneRoot
{
    private enum HoleState { UNOPENED, DUG };
    private enum ShearerState { LEFT, RETRIEVED };

    private const string PLAYED_ESCAPE_VIDEO = "PLAYED_ESCAPE_VIDEO";

    private const string SHEARER_STATE = "SHEARER_STATE";
    private const string HOLE_STATE = "HOLE_STATE";

    public GameObject DoorwayTextPopupButton;
    public SceneChangeButton DoorwayExit;
    public GameObject couple_dog;
    public GameObject hole;
    public GameObject news_dog;
    public GameObject news_open;
    public GameObject shearers;
    public InteractiveObject holeInteractiveObject;
    public GameObject holeGUIButton;
    public GameObject newspaperPopUp;

    private ShearerState shearerState;
    private HoleState holeState;

    private bool HasSeenBlandingsBook;

    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();
        shearerState = SceneState.getValueAsEnum<ShearerState>(SHEARER_STATE);
        holeState = SceneState.getValueAsEnum<HoleState>(HOLE_STATE);
        // Only the key's presence is tested, so its stored "t" or "f" value is not read here.
        HasSeenBlandingsBook = Chapter2.GetChapterSceneState().hasKey("SEEN_BLANDINGS_BOOK");

        if (HasSceneBeenCompleted(Scene.beach_StrongBox))
        {
            holeGUIButton.GetComponent<SceneChangeButton>().disabled = true;
        }

        if (shearerState == ShearerState.RETRIEVED)
        {
            Destroy(shearers);
        }

        // Exactly one of the two doorway options is removed, depending on whether the couple
        // conversation has happened.
        if (Chapter2.GetChapterSceneState().hasKey("TALKED_TO_COUPLE"))
        {
            Destroy(DoorwayTextPopupButton);
        }
        else
        {
            // Destroying a component removes only that SceneChangeButton, not its GameObject.
            Destroy(DoorwayExit);
        }

        UpdateDisplay();

        Chapter.Start();
    }

    public override void OnSceneFadeInComplete()
    {
        base.OnSceneFadeInComplete();
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 12);
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 16);
    }

    private void UpdateDisplay()
    {
        // These three objects are always hidden by this scene.
        couple_dog.SetActiveRecursively(false);
        news_dog.SetActiveRecursively(false);
        news_open.SetActiveRecursively(false);

        if (holeInteractiveObject != null)
        {
            holeInteractiveObject.gameObject.SetActiveRecursively(HasSeenBlandingsBook && holeState == HoleState.UNOPENED);
        }
        // The dug hole and its scene-change button appear and disappear together.
        holeGUIButton.gameObject.SetActiveRecursively(holeState == HoleState.DUG);
        hole.SetActiveRecursively(holeState == HoleState.DUG);

        HideNewsPaper();
    }

    private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit)
    {
        // Digging needs an item on the magnifier and a hit on the hole's own collider. A scene
        // without holeInteractiveObject can never be dug.
        if (magnifierHit.item != null
         && holeInteractiveObject != null
         && holeInteractiveObject.name == magnifierHit.colliderName)
        {
            holeState = HoleState.DUG;
            Serialize();
            UpdateDisplay();
        }
    }

    private void OnFlyFinished(GameObject objectFinishedFlying)
    {
        // Any finished flight counts as retrieving the shearers, because the object is not
        // checked.
        shearerState = ShearerState.RETRIEVED;
        Serialize();
    }

    private void Serialize()
    {
        SceneState.AddObject(SHEARER_STATE, shearerState.ToString());
        SceneState.AddObject(HOLE_STATE, holeState.ToString());
    }

    public void ShowNewsPaper()
    {
        // The camera zoom is reset before the popup is shown.
        CameraZoomer.Instance.Reset(3);
        newspaperPopUp.SetActiveRecursively(true);
    }

    public void HideNewsPaper()
    {
        newspaperPopUp.SetActiveRecursively(false);
    }
}
