/*
 * Runs a find-and-seek minigame that guards a collectible crystal key, and keeps its progress in
 * the scene's saved state. On load it picks one of three setups. If the game was finished earlier,
 * it goes straight to the collect setup. If the pool crystal was clicked before, it reopens
 * find-and-seek. Otherwise it shows the angel crystal. Clicking the pool crystal records the
 * visit, starts find-and-seek and fades the crystal out. FindAndSeekFinished records completion,
 * fades the crystal back in and plays the precached video with three subtitles. It then hands off
 * to SetToCollect, and the collectible's finished fly completes the scene and loads the tomb.
 */
using UnityEngine;
using System.Collections;

public class cave_Angel : MonoBehaviour
{
    /// <summary>
    /// Only the presence of these keys is ever checked; the "Y" stored under them is never read.
    /// </summary>
    private const string IS_NOT_FIRST_TIME_HERE = "IS_NOT_FIRST_TIME_HERE";
    private const string IS_NOT_FIRST_TIME_FINISHED = "IS_NOT_FIRST_TIME_FINISHED";
    private const string CRYSTAL_ITEM_NAME = "in_purplecrystalkey";
    private const string FS_BACKGROUND_FADE_IN_ANIMATION = "CaveAngelBGFadeIn";
    private const string FS_BACKGROUND_FADE_OUT_ANIMATION = 	"CaveAngelBGFadeOut";
    private const string FS_OBJECTS_FADE_IN_ANIMATION = "CaveAngelFSFadeIn";
    private const string FS_OBJECTS_FADE_OUT_ANIMATION =	"CaveAngelFSFadeOut";
    private const string CRYSTAL_FADE_IN_ANIMATION = "CrystalFadeIn";
    private const string CRYSTAL_FADE_OUT_ANIMTAION = "CrystalFadeOut";
    
    public FindAndSeekScene ourFSScene;
    public GameObject FindAndSeekBackground;
    public GameObject FindAndSeekObjects;
    public GameObject PoolCyrstal;
    public GameObject Ripples;
    public GameObject CaveAngleCrystal;
    public GameObject collectibleCrystal;
    
    private SceneState ourSceneState;

    private void OnSceneLoaded()
    {
        // All later hasKey and AddObject calls go through this object, so it must be set here
        // before any button click or fly event arrives.
        ourSceneState = StateManager.Instance.GetScene(SceneManager.Instance.currentScene.ToString());
        
        // Hidden on every load; SetToCollect is the only place that turns it back on.
        collectibleCrystal.SetActiveRecursively (false);
        //check to see if the player has ALREADY completed the find and seek game
        //and still hasn't collected the key
        if (ourSceneState.hasKey(IS_NOT_FIRST_TIME_FINISHED))
        {
            // The finished key already exists here, so FindAndSeekFinished takes its SetToCollect
            // branch and the video is not replayed.
            FindAndSeekFinished();
        }
        //IS_NOT_FIRST_TIME_FINISHED doesn't exist, but is_not_first_time_here does
        else if (ourSceneState.hasKey(IS_NOT_FIRST_TIME_HERE))
        {
            CaveAngleCrystal.SetActiveRecursively(false);
            ourFSScene.SetUpFindAndSeek();
        }
        else//nothing has been clicked before
        {
            CaveAngleCrystal.SetActiveRecursively(true);
        }

       // Precached on each load so that playFSFadeOut can play it without a load gap;
       // playFSFadeOut deletes it after playback.
       Bootloader.Instance.precacheVideo("cave_angelpool");
    }

    public void OnSceneFadeInComplete()
    {
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 66);
    }

    private void OnGUIButtonClicked (GUIButton buttonClicked)
    {
        // The finished-key check stops the pool crystal from restarting find-and-seek once the
        // game has been completed.
        if (buttonClicked.name == PoolCyrstal.name && ourSceneState.hasKey(IS_NOT_FIRST_TIME_FINISHED) == false)
        {
            ourSceneState.AddObject(IS_NOT_FIRST_TIME_HERE, "Y");
            // Started by name so that StopCoroutine("playFSFadeIn") in playFSFadeOut can stop it,
            // because stopping by string only works for coroutines started by string.
            StartCoroutine("playFSFadeIn");
        }
    }

    private IEnumerator playFSFadeIn()
    {
        //fade in staing for find and seek
        ourFSScene.SetUpFindAndSeek();
        //fade out crystals
        CaveAngleCrystal.animation.Play(CRYSTAL_FADE_OUT_ANIMTAION);
        // Waits the full clip length before deactivating, so the fade-out is not cut off.
        yield return new WaitForSeconds(CaveAngleCrystal.animation[CRYSTAL_FADE_OUT_ANIMTAION].length);
        CaveAngleCrystal.SetActiveRecursively(false);
    }

    private void FindAndSeekFinished()
    {
        // Only the load path reaches this with the key already set; a first finish records the key
        // and plays the fade-out sequence instead.
        if(ourSceneState.hasKey(IS_NOT_FIRST_TIME_FINISHED))
        {
            SetToCollect();
        }
        else
        {
            ourSceneState.AddObject(IS_NOT_FIRST_TIME_FINISHED, "Y");
            StartCoroutine (playFSFadeOut());
        }
    }

    private IEnumerator playFSFadeOut()
    {
        //Transition to the cave scene with all the crystals (not isCollected, fade out find and seek, fade in with all crystals)
        StopCoroutine ("playFSFadeIn");
        CameraZoomer.Instance.Reset(3);
        CaveAngleCrystal.SetActiveRecursively(true);

        //trigger crystal fade-in
        CaveAngleCrystal.animation.Play(CRYSTAL_FADE_IN_ANIMATION);
        yield return new WaitForSeconds(CaveAngleCrystal.animation[CRYSTAL_FADE_IN_ANIMATION].length);
        
        // These four arrays run in parallel, with one entry per message, and are passed together
        // to playPrecachedVideo, so they must keep the same length.
        double[] listOfTimes = {4.5, 9, 14.5};
        double[] listOfDisplayTimes = {4, 5, 9.5};
        string[] listOfMessages = {LanguageManager.Instance.GetTranslation("YOU_SHOULDNT_MONKEY_IN_BUSINESS_THAT_ISNT_YOURS_FRIEND"),
                                   LanguageManager.Instance.GetTranslation("YOU_THINK_IM_TO_BLAME_FOR_WHAT_YOU_CALL_THE_DEVILS_TRIANGLE_BALDERDASH"),
                                   LanguageManager.Instance.GetTranslation("YOU_WONT_TAKE_AWAY_MY_ISLANDS_FRIEND_ILL_BE_SEEING_YOU_SOON_AH_HA_HA_HA")};
        Color[] colours = 
        {
            Color.white,
            Color.white,
            Color.white
        };        

        // Waits for the whole video coroutine to end before pausing briefly and freeing the
        // precached video.
        yield return StartCoroutine (Bootloader.Instance.playPrecachedVideo(false,listOfTimes, listOfDisplayTimes, listOfMessages, colours));
        yield return new WaitForSeconds(.1f);
        Bootloader.Instance.deletePrecahcedVideo(false);
        SetToCollect();
    }

    private void OnFlyFinished(GameObject flyFinishedObject)
    {
        // Compared by reference, so flies of any other object are ignored.
        if(collectibleCrystal == flyFinishedObject)
        {
            // SendMessage delivers OnCompleteScene to every component on this GameObject, not only
            // to this one.
            base.SendMessage("OnCompleteScene");

            PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 67);

            SceneManager.Instance.OnLoadScene(Scene.cave_Tomb,false,true,true,Vignette.None,false,false);
        }
    }
        
    private void SetToCollect()
    {
        Animation anim = CaveAngleCrystal.animation;
        anim.gameObject.SetActiveRecursively (true);
        // Stopping and then sampling at time 0 pins the crystal on its first frame, so an
        // interrupted fade cannot leave it half-faded.
        anim.Stop ();//make sure it's not playing
        
        //lock it at the 0 frame
        CaveAngleCrystal.SampleAnimation (anim.clip, 0);
        
        //get rid of everything else you don't need and turn the collected bit on
        Destroy(FindAndSeekBackground);
        Destroy(FindAndSeekObjects);
        PoolCyrstal.SetActiveRecursively(false);
        collectibleCrystal.SetActiveRecursively (true);
        // The component is added at runtime, so the crystal only becomes collectible after this
        // point, as the item named by CRYSTAL_ITEM_NAME.
        CollectibleInventoryItem inventoryItem = collectibleCrystal.AddComponent<CollectibleInventoryItem>();
        inventoryItem.inventoryPrefabName = CRYSTAL_ITEM_NAME;
    }
}
