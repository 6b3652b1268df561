/*
 * Drives the nest puzzle. After the find-and-seek finishes, the cannonball becomes a collectible
 * with a forced hint. Collecting it plays the victory sound, saves CANNONBALL_STATE, lowers the
 * ladder and then enables the ladder navigation button. On later loads the saved key removes the
 * cannonball and snaps the ladder to its lowered pose.
 */
using UnityEngine;
using System.Collections;

public class city_NestGame : MonoBehaviour
{
	private const string PUZZLE_COMPLETED = "The way forward is clear!";

	private const string CANNONBALL_STATE = "CANNONBALL_STATE";
	
	#region inspector fields
	public GameObject ladder;
	public GameObject cannonBall;
	public SceneChangeButton ladderNav;
	public GameObject findAndSeek;
	#endregion
	
	
	#region cur scene state fields
	SceneState mySceneState;
	#endregion
	
	#region built in methods
	void OnSceneLoaded()
	{
		// This scene's state is looked up by the current scene's name and kept so OnFlyFinished
		// can write to it.
		mySceneState = StateManager.Instance.GetScene(SceneManager.Instance.currentScene.ToString());
		
		ladderNav.gameObject.SetActiveRecursively(false);
		
		if(mySceneState.activeObjects.ContainsKey(CANNONBALL_STATE)){
			Destroy(cannonBall);
			ladder.animation.Play();
			// Setting the clip time to its length right after Play jumps the ladder to its last
			// frame, so it shows lowered without replaying the motion.
			ladder.animation[ladder.animation.clip.name].time = ladder.animation.clip.length;
			ladderNav.gameObject.SetActiveRecursively(true);
		}
	}
	#endregion builtinmethods
	
	#region events
	private void CollectibleInventoryItemFlyStarted(SceneObject itemClicked)
	{
		//kind of unnecessary at this point, left in for future extensibility
		if(itemClicked.gameObject == cannonBall) 
		{
			//hide the cannonball hint
			HUD.Instance.SetForceHintObject(null);
		}
	}
	
	private void FindAndSeekFinished()
	{
		// The cannonball is already gone if it was collected on an earlier visit, and the
		// collectible setup is skipped then.
		if(cannonBall != null) {
			StartCoroutine("CannonBallSetup");
		}
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 100);
	}
	
	private IEnumerator CannonBallSetup()
	{
		yield return new WaitForSeconds(1f);
		// The collectible component is added only one second after find-and-seek ends, so the
		// cannonball can't be collected before that.
		CollectibleInventoryItem cannonBallCollectible = cannonBall.AddComponent<CollectibleInventoryItem>();
		cannonBallCollectible.inventoryPrefabName = "in_cannonball_3";
		HUD.Instance.SetSpecialMessage("Collect the Cannonball");
		HUD.Instance.SetForceHintObject(cannonBallCollectible);
	}
	
	private void OnFlyFinished(object obj)
	{
		GameObject flyGameObj = (GameObject)obj;
		if(flyGameObj.name == cannonBall.name)
		{
			
			//play the puzzle victory sound
			AudioClip theVic = Resources.Load("Sounds/Effects/puz_victory") as AudioClip;
			AudioSource.PlayClipAtPoint(theVic, Vector3.zero);
			mySceneState.AddObject(CANNONBALL_STATE, "y");
			StartCoroutine("LadderDown");
			
			HUD.Instance.DisableMiniGamePanel();
		}
		// The special message is cleared after any flight finishes, not just the cannonball's.
		HUD.Instance.SetSpecialMessage(string.Empty);
	}
	#endregion
	
	#region animation
	
	private IEnumerator LadderDown()
	{
		ladder.animation.Play();
		yield return new WaitForSeconds(ladder.animation.clip.length);
		ladderNav.gameObject.SetActiveRecursively(true);
		HUD.Instance.DisplayPopupText(PUZZLE_COMPLETED);
	}
	#endregion
}
