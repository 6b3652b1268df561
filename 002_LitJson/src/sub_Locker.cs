using UnityEngine;
using System.Collections;

/// <summary>
/// Locker scene: a match-pairs puzzle, then the wire hanger is collected and the player returns to
/// the lounge.
/// </summary>
public class sub_Locker : MonoBehaviour
{
    //Objects that will be collected in this scene for the final inventory system.
    //Used to check if we should display the magnifying glass/icon in the hintbox.
    public GameObject HangarToCollect;

    //Audio
    public AudioClip backgroundMusic;
    public AudioClip enterSceneAudioClip;

	// Use this for initialization
	void Start () {

        if (HangarToCollect == null)
        {
            Debug.LogError("sub_Locker doesn't have the hangar added");
        }
	}

    void OnSceneLoaded()
    {
        AudioSource.PlayClipAtPoint(enterSceneAudioClip, Vector3.zero);
    }

    void OnSceneFadeInComplete()
    {
        SoundManager.Instance.playMusic(backgroundMusic, true);
    }

    void OnMatchPairItemFlyStarted()
    {
        //Since we've started to fly for a match, the display up/down code won't have updated the GUI yet.
        if (MatchPairsScene.Instance.DoesMatchPairHaveOneItemRemaining())
        {
            HUD.Instance.SetForceHintObject(HangarToCollect.GetComponent<SceneObject>());
            HangarToCollect.GetComponent<CollectibleInventoryItem>().disabled = false;
        }
    }

    void MatchPairFinished()
    {
        MatchPairsScene.Instance.matchPairHUD.OnSetMessage("Collect The WIRE HANGER");
        HUD.Instance.SetForceHintObject(HangarToCollect.GetComponent<SceneObject>());
        // The hanger is enabled and hinted again here in case the fly-start check did not run.
        HangarToCollect.GetComponent<CollectibleInventoryItem>().disabled = false;
    }

    void CollectibleInventoryItemFlyStarted(CollectibleInventoryItem itemClicked)
    {
        if (itemClicked.gameObject == HangarToCollect)
        {
            HUD.Instance.SetForceHintObject(null);
        }
    }
    
    void OnFlyFinished(GameObject item)
    {
        if (item == HangarToCollect)
        {
            AudioSource.PlayClipAtPoint(Resources.Load("Sounds/Effects/puz_victory") as AudioClip,
                                        Vector3.zero);
            SendMessage("OnCompleteScene", SendMessageOptions.DontRequireReceiver);
            HUD.Instance.SetForceHintObject(null);
            StartCoroutine(GoBack());
        }
    }

    IEnumerator GoBack()
    {
        // The one-second wait lets the victory sound play before the scene changes.
        yield return new WaitForSeconds(1.0f);
        SceneManager.Instance.OnLoadScene(Scene.sub_Lounge, false, true, true, Vignette.None,false);
    }
}
