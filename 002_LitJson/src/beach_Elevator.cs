/*
 * Keeps three persisted flags for the elevator: belt placed, shovel picked up and dials solved.
 * They are written as bool.ToString() text in SceneState and read back with bool.Parse. The
 * elevator button, with its sparkles, appears only when the belt is placed and the dials are
 * solved. The belt comes from a magnifier hit with a belt item on its mount, and the dials from a
 * completed vignette. Pressing the button plays a precached video with one caption, then starts
 * the next chapter, loads house_Gideon and reloads the inventory.
 */
using UnityEngine;
using System.Collections;

public class beach_Elevator : SceneRoot
{
    private const string BELT_PLACED = "BELT_PLACED";
    private const string SHOVEL_PICKED_UP = "SHOVEL_PICKED_UP";
    private const string DIALS_SOLVED = "DIALS_SOLVED";

    public GameObject belt;
    public GameObject shovel;

    public GUIButton elevatorButton;
    public ParticleSystem elevatorSparkles;
    public ParticleSystem smoke;

    public AudioClip engineSound;

    private bool beltPlaced;
    private bool shovelPickedUp;
    private bool dialsSolved;

    public GameObject beforeBeltPopUp;
    public GameObject afterBeltPopUp;
    public GameObject beltHintEffect;

    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();
        // Load has to run before the button check below because it fills the flags that check
        // reads.
        Load();

        elevatorButton.gameObject.SetActiveRecursively(beltPlaced && dialsSolved);
        if (beltPlaced && dialsSolved)
        {
            elevatorSparkles.Play();
        }

        // The hasKey test short-circuits, so a missing COMPLETED_LETTER simply skips precaching
        // rather than reaching bool.Parse.
        if (Chapter2.GetChapterSceneState().hasKey("COMPLETED_LETTER") && bool.Parse(Chapter2.GetChapterSceneState().getValue("COMPLETED_LETTER")))
        {
            Bootloader.Instance.precacheVideo("beach_elevator");
        }
    }
    public override void OnSceneFadeInComplete()
    {
        base.OnSceneFadeInComplete();

        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 22);
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 16);
    }

    private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHitInfo)
    {
        // All four conditions must hold. Because the check uses Contains, any item whose name
        // includes "in_belt" counts.
        if (magnifierHitInfo.item != null
            && magnifierHitInfo.item.name.Contains("in_belt")
            && magnifierHitInfo.colliderName == "belt_mount"
            && !beltPlaced)
        {
            SetBelt(true);
            Save();
        }

        // This is re-evaluated on every magnifier hit, belt or not. Once both flags are set, any
        // hit replays the engine sound and sparkles.
        elevatorButton.gameObject.SetActiveRecursively(beltPlaced && dialsSolved);
        if (beltPlaced && dialsSolved)
        {
            AudioSource.PlayClipAtPoint(engineSound, Vector3.zero);
            elevatorSparkles.Play();
        }

        Save();
    }
    private void OnGUIButtonPressed(GUIButton b)
    {
        if (b.name == "elevator_btn")
        {
            StartCoroutine(elevatorButtonPressed());
        }
    }
    private IEnumerator elevatorButtonPressed()
    {
        // These parallel arrays hold a single entry each: one translated caption in white, with
        // its two timing values passed straight to the video player.
        double[] listOfTimes = new double[] { 5 };
        double[] listOfDisplayTimes = new double[] { 3 };
        string[] listOfMessages = new string[] {LanguageManager.Instance.GetTranslation("A Strange Meeting")};
        Color[] colours = new Color[] {Color.white};
        yield return StartCoroutine(Bootloader.Instance.playPrecachedVideo(true, listOfTimes, listOfDisplayTimes, listOfMessages, colours));
        // Runs only after the video coroutine has finished, because the yield above waits on it.
        StateManager.Instance.StartNextChapter();
        SceneManager.Instance.OnLoadScene(Scene.house_Gideon, false, true, true, Vignette.None, false, false);
        InventoryManager.Instance.ReloadInventory();
    }
    private void OnFlyFinished(GameObject item)
    {
        if (item == shovel)
        {
            shovelPickedUp = true;
            Save();
        }
    }

    /// <summary>
    /// The dials count as solved whatever vignetteName is passed in.
    /// </summary>
    protected override void OnCompleteVignette(string vignetteName)
    {
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 16);
        smoke.Play();
        dialsSolved = true;
        elevatorButton.gameObject.SetActiveRecursively(beltPlaced && dialsSolved);
        if (beltPlaced && dialsSolved)
        {
            SoundManager.Instance.PlayClipAtPoint(engineSound, Vector3.zero, SoundManager.AudioType.SOUND_EFFECT);
            elevatorSparkles.Play();
        }

        Save();

        base.OnCompleteVignette( vignetteName );
    }

    private void Save()
    {
        SceneState.AddObject(BELT_PLACED, beltPlaced.ToString());
        SceneState.AddObject(SHOVEL_PICKED_UP, shovelPickedUp.ToString());
        SceneState.AddObject(DIALS_SOLVED, dialsSolved.ToString());
    }

    private void Load()
    {
        // A missing key leaves the field false. SetBelt is always called afterwards, so the popups
        // and hint match the flag either way.
        if (SceneState.hasKey(BELT_PLACED))
        {
            beltPlaced = bool.Parse(SceneState.getValue(BELT_PLACED));
        }

        SetBelt(beltPlaced);

        if (SceneState.hasKey(SHOVEL_PICKED_UP))
        {
            shovelPickedUp = bool.Parse(SceneState.getValue(SHOVEL_PICKED_UP));
            if (shovelPickedUp)
            {
                // The shovel is destroyed so a collected shovel is not shown or collected again.
                Destroy(shovel);
            }
        }

        if (SceneState.hasKey(DIALS_SOLVED))
        {
            dialsSolved = bool.Parse(SceneState.getValue(DIALS_SOLVED));
            if (dialsSolved)
            {
                smoke.Play();
            }
        }
    }

    /// <summary>
    /// The belt and its after-popup appear together, and the before-popup and hint effect appear
    /// only while there is no belt.
    /// </summary>
    private void SetBelt(bool hasBelt)
    {
        beltPlaced = hasBelt;
        belt.SetActiveRecursively(hasBelt);
        afterBeltPopUp.SetActiveRecursively(hasBelt);
        beforeBeltPopUp.SetActiveRecursively(!hasBelt);
        beltHintEffect.SetActiveRecursively(!hasBelt);
    }
}
