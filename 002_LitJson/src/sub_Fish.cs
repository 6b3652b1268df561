/*
 * Drives the message in a bottle and the fuse in this find-and-seek scene. The bottle moves from
 * NotFound to Collected when it flies in, to FoundNote when the cork is clicked, and to Completed
 * when the page is clicked. Each step is saved by name in the scene's state, and Load restores the
 * matching objects on reload. When the category search finishes, the fuse is made collectable and
 * hinted; collecting it plays the victory sound, completes the scene and loads sub_cockpit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class sub_Fish : MonoBehaviour
{
    //Game assets
    public AudioClip backgroundMusic;
    public AudioClip messageBottleSound;
    
    public GameObject BottleToCollect;
    public GameObject MessageInABottleParent;
    public GameObject BottleMessage;
    public GameObject BottleEmpty;
    public GameObject Message;
    public GameObject bottleBackground;
    public GameObject Fuse;
    
    //Internal state
    SceneState ourSceneState;

    enum Bottle_State
    {
        NotFound,
        Collected,
        FoundNote,
        Completed
    }
    /// <summary>
    /// Defaults to NotFound, which is the state that applies when no BOTTLE_STATE is saved.
    /// </summary>
    Bottle_State bottleState;

    //Constants
    const string BOTTLE_STATE = "BOTTLE_STATE";

    // Use this for initialization
    void Awake()
    {
        //suck in state
        ourSceneState = StateManager.Instance.GetScene(SceneManager.Instance.currentScene.ToString());
    }

    void OnSceneLoaded()
    {
        // The bottle group starts hidden; Load then shows the parts that match the saved state.
        BottleMessage.transform.parent.gameObject.SetActiveRecursively(false);
        bottleBackground.SetActiveRecursively(false);

        Load();
    }

    void OnSceneFadeInComplete()
    {
        SoundManager.Instance.playMusic(backgroundMusic, true);
        ComplexGuiUtilities.SetChildrenActiveState(MessageInABottleParent, false);
    }

    void OnFlyFinished(GameObject item)
    {
        if (item == BottleToCollect)
        {
            PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, (int)LogBookUnlocks.ChapterOne.Entry.MessageInABottle);
            BottleMessage.SetActiveRecursively(true);
            bottleBackground.SetActiveRecursively(true);
            bottleState = Bottle_State.Collected;
            Save();
            CameraZoomer.Instance.Reset();
        }

        if(item==Fuse)
        {
            AudioSource.PlayClipAtPoint(Resources.Load("Sounds/Effects/puz_victory") as AudioClip,
                                        Vector3.zero);
            SendMessage("OnCompleteScene", SendMessageOptions.DontRequireReceiver);
            SceneManager.Instance.OnLoadScene(Scene.sub_cockpit, false, true, true, Vignette.None,false);
        }

    }

    /// <summary>
    /// Buttons are matched by object name, so the cork and page objects must keep these names.
    /// </summary>
    void OnGUIButtonClicked(GUIButton b)
    {
        switch (b.name)
        {
            case "bottle_page_cork":
                {
                    AudioSource.PlayClipAtPoint(messageBottleSound,
                                        Vector3.zero);
                    BottleMessage.SetActiveRecursively(false);
                    BottleEmpty.SetActiveRecursively(true);
                    Message.SetActiveRecursively(true);
                    bottleState = Bottle_State.FoundNote;
                    Save();
                    break;
                }
            case "page":
                {
                    Message.SetActiveRecursively(false);
                    StartCoroutine(FadeOutBottle());
                    bottleState = Bottle_State.Completed;
                    Save();
                    break;
                }
        }
    }

    /// <summary>
    /// Adds a FadeOut and polls each frame until the component compares as null, meaning it was
    /// destroyed, then hides the backdrop and removes the whole bottle group.
    /// </summary>
    IEnumerator FadeOutBottle()
    {
        FadeOut bottleFade = BottleEmpty.AddComponent<FadeOut>();

        while (bottleFade != null)
        {
            yield return null;
        }
        bottleBackground.SetActiveRecursively(false);
        Destroy(BottleMessage.transform.parent.gameObject);
        yield break;
    }

    void Save()
    {
        ourSceneState.AddObject(BOTTLE_STATE, bottleState.ToString());
    }

    void Load()
    {
        if (ourSceneState.hasKey(BOTTLE_STATE))
        {

            // Parses the stored enum name; NotFound has no case, so nothing is shown for it.
            bottleState = (Bottle_State)System.Enum.Parse(typeof(Bottle_State), ourSceneState.getValue(BOTTLE_STATE));

            switch (bottleState)
            {
                case Bottle_State.Collected:
                    {
                        BottleMessage.SetActiveRecursively(true);
                        break;
                    }
                case Bottle_State.FoundNote:
                    {
                        BottleEmpty.SetActiveRecursively(true);
                        Message.SetActiveRecursively(true);
                        break;
                    }
                case Bottle_State.Completed:
                    {

                        // A completed bottle is removed outright on reload, as at the end of
                        // FadeOutBottle.
                        Destroy(BottleMessage.transform.parent.gameObject);
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Clears the forced hint once the fuse starts flying.
    /// </summary>
    void CollectibleInventoryItemFlyStarted(SceneObject itemClicked)
    {
        if (itemClicked.gameObject == Fuse)
        {
            HUD.Instance.SetForceHintObject(null);
        }
    }

    /// <summary>
    /// The fuse gets its CollectibleInventoryItem and collider only here, so it can't be collected
    /// before the search ends.
    /// </summary>
    void CategoryFindAndSeekFinished()
    {
        HUD.Instance.SetSpecialMessage("Now Collect the Fuse");
        HUD.Instance.SetForceHintObject(Fuse.AddComponent<CollectibleInventoryItem>());
        Fuse.AddComponent<MeshCollider>();
        Fuse.animation.Play();
    }
}
