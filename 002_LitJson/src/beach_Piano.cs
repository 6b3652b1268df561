/*
 * Turns the blowtorch into a hinted collectible once the find-and-seek round ends. When it is
 * collected, the scene completes and beach_Talent loads.
 */
using UnityEngine;

public class beach_Piano : MonoBehaviour
{
	public GameObject BlowTorch;
	
	void CollectibleInventoryItemFlyStarted(SceneObject itemClicked)
	{
		// Stop the hint animating as soon as the item starts to fly
		if (itemClicked.gameObject == BlowTorch)
			HUD.Instance.SetForceHintObject(null);
		
	}

	private void OnFlyFinished(GameObject item) {
		if (item == BlowTorch) {
			AudioSource.PlayClipAtPoint(Resources.Load("Sounds/Effects/puz_victory") as AudioClip, Vector3.zero);
			SendMessage("OnCompleteScene", SendMessageOptions.DontRequireReceiver);
			SceneManager.Instance.OnLoadScene(Scene.beach_Talent, false, true, true, Vignette.None, false, false);
		}
	}

	/// <summary>
	/// Adds the collectible component and a mesh collider to the torch and points the forced hint
	/// at it.
	/// </summary>
	void CategoryFindAndSeekFinished() {
		HUD.Instance.SetSpecialMessage("Now Collect the Blowtorch");
		HUD.Instance.SetForceHintObject(BlowTorch.AddComponent<CollectibleInventoryItem>());
		BlowTorch.AddComponent<MeshCollider>();
	}
	
}
