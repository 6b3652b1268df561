/*
 * Handles a tree scene where finding a glass ornament plays a jackalope animation and sound, and
 * finishing the find-and-seek round turns the blow gun into a collectible hint target. Picking up
 * the blow gun clears that hint. When its flight ends, the scene plays a victory sound, sends
 * OnCompleteScene and loads the atrium.
 */
using UnityEngine;

public class house_Tree : MonoBehaviour {

    private const string JACKALOPE_SURPRISED = "JACKALOPE_SURPRISED";
    private const string JACKALOPE_TRIGGERING_OBJECT = "fs_Glass_Ornament";

    public GameObject BlowGun;
    public GameObject Jackalope;
    public GameObject BlowGunDarker;
    public AudioClip jackalopeSound;
    Animation jackalopeAnimation;

    private void OnSceneLoaded()
    {
        jackalopeAnimation = Jackalope.animation;

        // Poses the jackalope at the first frame of its clip, so it stays still until the ornament
        // is found.
        Jackalope.SampleAnimation(jackalopeAnimation["jackalopeAni"].clip, 0f);
    }
    
    private void CollectibleInventoryItemFlyStarted(SceneObject itemClicked)
    {
        //if the blow pipe has been touched, it will be wrecked, so remove any hints that point towards it
        if (itemClicked.gameObject == BlowGun)
            HUD.Instance.SetForceHintObject(null);
        BlowGunDarker.SetActiveRecursively(false);
    }

    private void OnFlyFinished(GameObject item) {
        if (item == BlowGun) {
            AudioSource.PlayClipAtPoint(Resources.Load("Sounds/Effects/puz_victory") as AudioClip, Vector3.zero);
            SendMessage("OnCompleteScene");           
            SceneManager.Instance.OnLoadScene(Scene.house_Atrium, false, true, true, Vignette.None, false, false);
        }
    }

    private void FindAndSeekObjectFlyStarted(FindAndSeekObject foundObject)
    {
        if (foundObject.name == JACKALOPE_TRIGGERING_OBJECT) 
        {
            AudioSource.PlayClipAtPoint(jackalopeSound, Vector2.zero);
            jackalopeAnimation.Play();
        }
    }

    private void FindAndSeekFinished()
    {
        HUD.Instance.SetSpecialMessage("Now Collect the Blow Gun");
        // The collectible and collider are added only at this point, so the blow gun becomes the
        // forced hint target after the round ends.
        HUD.Instance.SetForceHintObject(BlowGun.AddComponent<CollectibleInventoryItem>());
        BlowGun.AddComponent<MeshCollider>();
    }
}
