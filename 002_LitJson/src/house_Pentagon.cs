/*
 * Sets up a room from chapter 3 flags and its own saved markers, destroying the water, door, lock,
 * piece and telescope objects that progress has already removed. Until the statue is blown up, a
 * coroutine flashes the spark layer and plays random particle systems. Fade-in plays a one-time
 * greeting, opens the doors once after the lock is solved and unlocks logbook items. Dropping the
 * eyepiece on the telescope button completes the telescope, removes the item and loads the
 * overlook scene, while collecting the piece is recorded through OnFlyFinished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class house_Pentagon : SceneRoot
{
    const string GIDEON_SPEACH = "I'm in here! Help!";

    const string TELESCOPE = "TELESCOPE";
    const string PENTAGON_PIECE = "PENTAGON_PIECE";

    const string EYEPIECE_NAME = "in_telescope_lens";

    const string GIDEON_FIRST = "GIDEON_FIRST";
    const string DOORS_OPEN_ONCE = "DOORS_OPEN_ONCE";

    #region Properties
    public TextPopupButton door;
    public TextPopupButton lockPanel;
    public TextPopupButton telescope;
    public TextPopupButton waterLeak;
    public GameObject waterRoot;
    public GameObject doors;
    public GameObject pentagonPiece;
    public GameObject unsolvedLock;
    public SceneChangeButton telescopeButton;
    public SceneChangeButton gPuzzle;
    public SceneChangeButton libraryDoor;

    public List<ParticleSystem> particleSystemsToStartRandomly;
    public GameObject sparkLayer;
    public AudioClip gideon;
    #endregion

    SceneState chapterSceneState;
    
    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();

        chapterSceneState = Chapter3.GetChapterSceneState();
        if (chapterSceneState.activeObjects.ContainsKey("STATUE_BLOWN_UP"))
        {
            if (waterRoot != null)
                Destroy(waterRoot);

            if (door != null)
                Destroy(door.gameObject);

            if (lockPanel != null)
                Destroy(lockPanel.gameObject);

            if (waterLeak != null)
                Destroy(waterLeak.gameObject);

            sparkLayer.active = false;
            // After the statue is blown up, gPuzzle is enabled, but a solved lock further down
            // disables it again.
            gPuzzle.disabled = false;
        }
        else
        {
            StartCoroutine(startParticleEffectsRandomly());
        }

        if (chapterSceneState.activeObjects.ContainsKey("G_LOCK_SOLVED"))
        {
            // The doors are removed on load only after their opening animation has played once at
            // fade-in; on the first visit after solving, they stay so that animation can play.
            if (this.SceneState.activeObjects.ContainsKey(DOORS_OPEN_ONCE))
                Destroy(doors);

            Destroy(unsolvedLock);

            gPuzzle.disabled = true;
            libraryDoor.disabled = false;
        }

        if (this.SceneState.activeObjects.ContainsKey(PENTAGON_PIECE))
        {
            // Once the piece has been collected, it is removed on every later load.
            Destroy(pentagonPiece);
        }

        if (this.SceneState.activeObjects.ContainsKey(TELESCOPE))
        {
            Destroy(telescope.gameObject);
            telescopeButton.disabled = false;
        }
    }

    public override void OnSceneFadeInComplete()
    {
        base.OnSceneFadeInComplete();

        if (!this.SceneState.activeObjects.ContainsKey(GIDEON_FIRST))
        {
            AudioSource.PlayClipAtPoint(gideon, Vector2.zero);
            DisplayGreeting(GIDEON_SPEACH);
            this.SceneState.AddObject(GIDEON_FIRST, "y");
        }

        // Recording the marker here makes later loads destroy the doors instead of animating them
        // again.
        if (chapterSceneState.activeObjects.ContainsKey("G_LOCK_SOLVED") && !this.SceneState.activeObjects.ContainsKey(DOORS_OPEN_ONCE))
        {
           doors.animation.Play();
           this.SceneState.AddObject(DOORS_OPEN_ONCE, "y");  
        }



        // The achievement call runs on every fade-in once the lock is solved.
        if (chapterSceneState.activeObjects.ContainsKey("G_LOCK_SOLVED"))
        {
            AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.A_G_IN_TIME_SAVES_9);
        }

        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 21);
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 34);
    }

    void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit)
    {
        // Matches only when the eyepiece item lands on the collider that carries the telescope
        // button's name.
        if (magnifierHit.item.name == EYEPIECE_NAME && magnifierHit.colliderName == telescopeButton.name)
        {
            //Remove the eye piece from the player's inventory, because the telescope is now complete
            InventoryManager.Instance.RemoveItem(EYEPIECE_NAME, true);

            //Remove the telescope from the scene
            Destroy(telescope.gameObject);

            //Activate the telescope return button on the scene
            telescopeButton.disabled = false;

            this.SceneState.AddObject(TELESCOPE, "y");

            SceneManager.Instance.OnLoadScene(Scene.house_Overlook, false, true, true, Vignette.None, false, false);
        }
    }

    void OnFlyFinished(object obj)
    {
        GameObject gameObject = (GameObject)obj;

        // StartsWith matches any object whose name begins with the piece's name, not only an exact
        // match.
        if (gameObject.name.StartsWith(pentagonPiece.name))
        {
            this.SceneState.AddObject(PENTAGON_PIECE, "y");
        }
    }

    void DisplayGreeting(string greetingText)
    {
        GameObject greet = Instantiate(Resources.Load("Prefabs/Popup_dialogue")) as GameObject;
        greet.GetComponent<DialogPopup>().OnInitialize(CharacterState.GIDEON, greetingText, 9f);
    }

    IEnumerator startParticleEffectsRandomly()
    {
        //Start the particle effect every so often, in a random fashion
        while (true)
        {
            sparkLayer.active = true;
            // The integer Random.Range excludes its upper bound, so the index stays inside the
            // list. Each pass shows sparks for 0.1 s, then pauses for 0.3 to 1.0 s.
            particleSystemsToStartRandomly[Random.Range(0, particleSystemsToStartRandomly.Count)].Play();
            yield return new WaitForSeconds(0.1f);
            sparkLayer.active = false;
            yield return new WaitForSeconds(Random.Range(0.3f, 1.0f));
        }
    }
}
