/*
 * Follows the same flow for the knob: after find-and-seek the knob becomes a hinted collectible.
 * Collecting it plays a victory sound, completes the scene and loads beach_Talent.
 */
using UnityEngine;

public class beach_Strawhut : MonoBehaviour
{
    public GameObject Knob;

    void CollectibleInventoryItemFlyStarted(SceneObject itemClicked)
    {
        // Stop the hint animating as soon as the item starts to fly
        if (itemClicked.gameObject == Knob)
            HUD.Instance.SetForceHintObject(null);

    }

    private void OnFlyFinished(GameObject item)
    {
        if (item == Knob)
        {
            AudioSource.PlayClipAtPoint(Resources.Load("Sounds/Effects/puz_victory") as AudioClip, Vector3.zero);
            // DontRequireReceiver keeps SendMessage from erroring when no component on this object
            // handles OnCompleteScene.
            SendMessage("OnCompleteScene", SendMessageOptions.DontRequireReceiver);
            SceneManager.Instance.OnLoadScene(Scene.beach_Talent, false, true, true, Vignette.None, false, false);
        }
    }

    void FindAndSeekFinished()
    {
        HUD.Instance.SetSpecialMessage("Now Collect the Knob");
        HUD.Instance.SetForceHintObject(Knob.AddComponent<CollectibleInventoryItem>());
        Knob.AddComponent<MeshCollider>();
    }

}
