/*
 * Ends a match-pairs scene with a crowbar pickup: the crowbar is enabled and forced as the hint
 * target when one match remains or matching finishes, the forced hint clears once it starts
 * flying, and when it lands the scene plays the victory sound, completes, unlocks log entry 31 and
 * loads the stump path after one second.
 */
using UnityEngine;
using System.Collections;

public class beach_BoatHouse : MonoBehaviour 
{
	public GameObject CrowbarToCollect;
	
	// Use this for initialization
	void Start () 
	{	
		// A missing crowbar is only logged; nothing stops the handlers below from using it.
		if (CrowbarToCollect == null)
		{
			Debug.LogError("beach_BoatHouse doesn't have the crowbar added");
			return;
		}
	}
	
	void OnMatchPairItemFlyStarted()
	{
		if (MatchPairsScene.Instance.DoesMatchPairHaveOneItemRemaining())
		{
			HUD.Instance.SetForceHintObject(CrowbarToCollect.GetComponent<SceneObject>());
			CrowbarToCollect.GetComponent<CollectibleInventoryItem>().disabled = false;
		}
	}
	
	void MatchPairFinished()
	{
		MatchPairsScene.Instance.matchPairHUD.OnSetMessage("Collect The CROWBAR");			
		
		HUD.Instance.SetForceHintObject(CrowbarToCollect.GetComponent<SceneObject>());
		CrowbarToCollect.GetComponent<CollectibleInventoryItem>().disabled = false;
	}
	
	void CollectibleInventoryItemFlyStarted(SceneObject itemClicked)
	{
		if (itemClicked.gameObject == CrowbarToCollect)
		{
			HUD.Instance.SetForceHintObject(null);	
		}
	}
	
	void OnFlyFinished(GameObject item)
	{
		if (item == CrowbarToCollect)
		{
			AudioSource.PlayClipAtPoint(Resources.Load("Sounds/Effects/puz_victory") as AudioClip, Vector3.zero);
			SendMessage("OnCompleteScene", SendMessageOptions.DontRequireReceiver);
			HUD.Instance.SetForceHintObject(null);	
			PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 31);
			StartCoroutine(GoBack());
		}
	}
	
	IEnumerator GoBack()
	{
		yield return new WaitForSeconds(1.0f);
		SceneManager.Instance.OnLoadScene(Scene.beach_StumpPath, false, true, true, Vignette.None, false, false);
	}
}
