/*
 * Sets up the museum scene from saved progress and plays the monkey's glass-breaking sequence.
 * OnSceneLoaded hides or removes the coconuts, the monkey hand, the glass cases and the armor,
 * depending on whether the monkey vignette is completed and the armor collected. It also redirects
 * the nest buttons once the bird is lured. Closing a completed monkey vignette plays the throw and
 * glass break and then makes the armor collectible. Collecting the armor swaps the full case for
 * the empty one and records ARMOR_COLLECTED.
 */
using UnityEngine;
using System.Collections;

public class city_Museum : SceneRoot
{
	private const string ARMOR_COLLECTED = "ARMOR_COLLECTED";
	
	public GameObject Coconut1;
	public GameObject Coconut2;
	public GameObject Monkey_face;
	public GameObject Monkey_hand;
	public GameObject BrokenGlassEmptyCase;
	public GameObject BrokenGlassFullCase;
	public GameObject CollectibleArmor;
	public GameObject StaticArmor;
	
	public AudioClip CoconutThrowSound;
	public AudioClip GlassBreakSound;
	
	public GameObject birdShadow;
	public SceneChangeButton[] toNestButtons;
	
	#region vars
	SceneState chapterSceneState;
	#endregion
	
	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded();
		
		// Chapter-wide state holds the BIRD_LURED flag, which the windmill scene sets.
		chapterSceneState = Chapter5.GetChapterSceneState();
		
		//If the player has not already completed the monkey vignette, let's hide all the monkey's pieces
		if(!HasVignetteBeenCompleted(Vignette.city_Monkey))
		{
			
			// Before the monkey game is won, the throw props are hidden and the armor can't be
			// collected, so handleMonkeyBreakingGlass can reveal them later.
			Coconut1.SetActiveRecursively(false);
			Coconut2.SetActiveRecursively(false);
			Monkey_hand.SetActiveRecursively(false);	
			CollectibleArmor.GetComponent<CollectibleInventoryItem>().disabled = true;
			BrokenGlassFullCase.renderer.enabled = false;
			
		}
		//Else let's not, because we want to see it trigger
		else
		{
			// If the game was won on an earlier visit, the throw is not replayed: the coconuts are
			// removed and the full broken case is shown with the armor collectible.
			Destroy(Coconut1);
			Destroy(Coconut2);
			BrokenGlassFullCase.renderer.enabled = true;
			CollectibleArmor.GetComponent<CollectibleInventoryItem>().disabled = false;
		}
		
		// Runs after the vignette check, so collected armor removes the full case and the armor
		// whichever branch ran above.
		if(SceneState.hasKey(ARMOR_COLLECTED))
		{
			Destroy(BrokenGlassFullCase);
			BrokenGlassEmptyCase.renderer.enabled = true;
			Destroy(CollectibleArmor);
		}
		else
		{
			BrokenGlassEmptyCase.renderer.enabled = false;
		}
		
		if(chapterSceneState.activeObjects.ContainsKey("BIRD_LURED"))
		{
			Destroy(birdShadow);
			
			foreach(SceneChangeButton b in toNestButtons)
			{
				// Once the bird is lured, every nest button leads to city_NestGame instead of its
				// inspector target.
				b.scene = Scene.city_NestGame;
			}
		}
		
		
		
	}
	
	public override void OnSceneFadeInComplete()
	{
		base.OnSceneFadeInComplete();
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 92);
	}
	
	public override void OnVignetteClosed()
	{	
		base.OnVignetteClosed();
		if(HasVignetteBeenCompleted(Vignette.city_Monkey))
		{
			StartCoroutine(handleMonkeyBreakingGlass());
		}
	}
	
	private IEnumerator handleMonkeyBreakingGlass()
	{		
		Coconut1.SetActiveRecursively(true);
		Coconut2.SetActiveRecursively(true);
		Monkey_hand.SetActiveRecursively(true);
		
		Coconut1.animation.Play();
		Coconut2.animation.Play();
		Monkey_hand.animation.Play();
		Monkey_face.animation.Play();
		BrokenGlassFullCase.animation.Play();
		
		// The throw sound plays at 0.7 seconds and the glass break 1.1 seconds later, at 1.8
		// seconds; only then does the armor become collectible.
		yield return new WaitForSeconds(.7f);
		
		AudioSource.PlayClipAtPoint(CoconutThrowSound, Vector3.zero);
		
		//Wait until the coconut hits the display
		yield return new WaitForSeconds(1.1f);

		AudioSource.PlayClipAtPoint(GlassBreakSound, Vector3.zero);
		CollectibleArmor.GetComponent<CollectibleInventoryItem>().disabled = false;
		
	}
	
	#region events
	private void CollectibleInventoryItemFlyStarted(CollectibleInventoryItem itemCollected)
	{
		// Swaps the case visuals as soon as the armor starts flying; the collected flag is saved
		// only when the flight finishes, in OnFlyFinished.
		if(itemCollected.gameObject == CollectibleArmor) 
		{						
			Destroy(BrokenGlassFullCase);
			BrokenGlassEmptyCase.renderer.enabled = true;
		}
	}
	
	public void OnFlyFinished(GameObject flyingObject)
	{
		if(flyingObject == CollectibleArmor)
		{
			SceneState.AddObject(ARMOR_COLLECTED, "Y");
		}
	}
	#endregion events
}
