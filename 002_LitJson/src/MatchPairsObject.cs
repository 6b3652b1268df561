/*
 * One half of a matching pair: clicking it while its partner other is selected grabs both, and
 * otherwise it selects itself with a glow material and a float animation. Grabbing restores the
 * normal material. If either half carries a CollectibleInventoryItem, a copy of the inventory
 * prefab is spawned to fly to the inventory, the scene is told, and the object is destroyed.
 * Materials come from MatchPairsScene.Instance, which must exist.
 */
using UnityEngine;

public class MatchPairsObject : SceneObject
{
	protected const string FLOAT_ANIMATION = "FLOAT_ANIMATION";
	
	public bool selected = false;
	
	private bool isGrabbed = false;
	
	public MatchPairsObject other;
	
	private Renderer myRenderer;
	
	public bool IsGrabbed()
	{
		return isGrabbed;
	}
	
	protected override void Start()	{
		base.Start();
		
		if(MatchPairsScene.Instance == null)
			Debug.LogError("The MatchPairsObject: " + gameObject.name + " is not in a MatchPairsScene.");
		
		// With children, the renderer is searched for under the first child only, the same child
		// whose depth UnselectObject resets.
		if(transform.childCount > 0)
			myRenderer = transform.GetChild(0).GetComponentInChildren<Renderer>();
		else
			myRenderer = GetComponentInChildren<Renderer>();
		
		MyAnimation.AddClip(Resources.Load("Animations/FP_bounce") as AnimationClip, FLOAT_ANIMATION);
	}
	
	protected override void OnButtonClicked()
	{
		if(disabled || inactive)
			return;
		
		if(other.selected == true)
		{
			// Range with int bounds excludes the upper one, so one of ho_confirm_1 to ho_confirm_3
			// plays.
			AudioSource.PlayClipAtPoint(Resources.Load("Sounds/Effects/ho_confirm_" + UnityEngine.Random.Range(1, 4)) as AudioClip, Vector3.zero);
			grabObject();
			other.grabObject();
		}
		else
		{
			SelectObject();
		}
	}	
	
	protected override void grabObject()
	{
		isGrabbed = true;
		
		base.grabObject();
		
		myRenderer.material = MatchPairsScene.Instance.normalMaterial;
		
		CollectibleInventoryItem item = GetComponent<CollectibleInventoryItem>();
		
		if(item != null || other.GetComponent<CollectibleInventoryItem>() != null)
		{
			if(item != null)
			{
				// Only the half carrying the item spawns the flying prefab and reports the grab,
				// but both halves are destroyed when either carries one.
				GameObject g = (GameObject)Instantiate(Resources.Load("Prefabs/Inventory/Chapter" + SceneManager.Instance.GetChapter() + "/" + item.inventoryPrefabName), 
				                                       new Vector3(0.0f, 0.0f, HUD.Instance.transform.position.z),
				                                       Quaternion.identity);
				g.name = item.inventoryPrefabName;

                g.AddComponent<FlyToInventory>();

                if (MatchPairsScene.Instance != null)
                {
                    MatchPairsScene.Instance.OnSceneObjectGrabbed(name);
                    enabled = false;
                }
				
			}

            Destroy(gameObject);
        }

		// Destroy takes effect at the end of the frame, so unselecting still runs here.
		UnselectObject();
		
	}
	
	protected override KeyFrame[] GetKeyframes()
	{
		KeyFrame[] keyframes = new KeyFrame[1];
		
		keyframes[0] = new KeyFrame();
		// A single keyframe flies the object over 1 second to the screen position of the HUD fly
		// target, shrinking it to a quarter scale while it spins.
		keyframes[0].position = Camera.mainCamera.WorldToScreenPoint(MatchPairsScene.Instance.matchPairHUD.flyTarget.position);
		keyframes[0].scale = new Vector3(0.25f, 0.25f, 0.25f);
		
		keyframes[0].time = 1.0f;
		keyframes[0].animationClip = SPIN_ANIMATION;
		
		return keyframes;
	}
	
	protected override void OnFlyFinished(GameObject obj)
	{
		base.OnFlyFinished(obj);

		// Only this object's own flight counts as its grab.
		if(obj == gameObject)
		{
			MatchPairsScene.Instance.OnSceneObjectGrabbed(name);
		}
		
	}
	
	public void SelectObject()
	{
		AudioSource.PlayClipAtPoint(Resources.Load("Sounds/Effects/ho_hold") as AudioClip, Vector3.zero);
		
		selected = true;
		
		if(MatchPairsScene.Instance)
		{
			MatchPairsScene.Instance.OnObjectSelected(this);
		}
		
		myRenderer.material = MatchPairsScene.Instance.glowMaterial;
		MyAnimation.Play(FLOAT_ANIMATION);
	}
	
	public void UnselectObject()
	{
		selected = false;
		myRenderer.material = MatchPairsScene.Instance.normalMaterial;
		
		// Samples frame 0 of the float clip before stopping it, so the object returns to its rest
		// pose instead of freezing mid-bounce.
		gameObject.SampleAnimation(MyAnimation.GetClip(FLOAT_ANIMATION), 0.0f);
		
		MyAnimation.Stop(FLOAT_ANIMATION);
		if(transform.childCount > 0)
			SetDepth(transform.GetChild(0), 0.0f);
	}
	
	private static void SetDepth(Transform transform, float depth)
	{
		Vector3 v = transform.localPosition;
		v.z = depth;
		
		transform.localPosition = v;
	}
}
