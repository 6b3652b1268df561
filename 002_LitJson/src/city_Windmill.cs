/*
 * Handles the windmill: a water bucket that is removed once picked up, and a kite bird lure
 * triggered when the magnifier hits the kite collider. Luring sets the chapter-wide BIRD_LURED
 * flag, removes the bird pieces, and plays the precached kite video followed by the victory sound.
 * The museum reads the same flag to open the nest game.
 */
using UnityEngine;
using System.Collections;

public class city_Windmill : SceneRoot
{
	private const string WATER_BUCKET_PICKED_UP = "WATER_BUCKET_PICKED_UP";
	private const string KITE_BIRD_VIDEO = "city_kite";	

	public GameObject WaterBucket;
	public GameObject KiteCollider;
	
	public AudioClip PuzzleVictorySound;
	
	public System.Collections.Generic.List<GameObject> BirdPieces;
	
	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded();
		if(SceneState.hasKey(WATER_BUCKET_PICKED_UP)) {
			Destroy(WaterBucket);
		}
		
		//Once the user has beaten this puzzle, hide all the relevent game objects
		if(Chapter5.GetChapterSceneState().hasKey("BIRD_LURED"))
		{
			foreach(GameObject piece in BirdPieces)
			{
				Destroy(piece);
			}
		}
		//Otherwise, if the user has found the kite, start caching the video...
		else if(SceneRoot.HasSceneBeenCompleted(Scene.city_Shed) && !Chapter5.GetChapterSceneState().hasKey("BIRD_LURED"))
		{
			// The video is precached only after the shed is completed and before the bird is
			// lured, so it is ready when the magnifier hits the kite.
			Bootloader.Instance.precacheVideo(KITE_BIRD_VIDEO);
		}
	}
	
	public override void OnSceneFadeInComplete()
	{
		base.OnSceneFadeInComplete();
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 90);
	}
	
	private void OnFlyFinished(GameObject flyObject) 
	{
		if(flyObject == WaterBucket) {
			SceneState.AddObject(WATER_BUCKET_PICKED_UP, "Y");
		}
	}
	
	private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit) 
	{
		// The hit is matched by collider name, not by object reference.
		if(magnifierHit.colliderName == KiteCollider.name){
			Chapter5.GetChapterSceneState().AddObject("BIRD_LURED", "Y");
			StartCoroutine(PlayVideoAndSound());
			HUD.Instance.DisplayPopupText("The bird has left her nest, now is my chance!");
			PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 99);
			foreach(GameObject piece in BirdPieces)
			{
				Destroy(piece);
			}
		}
	}	
	
	private IEnumerator PlayVideoAndSound()
	{
		// Waits for the whole video coroutine to finish, then half a second, then frees the
		// precached video before playing the victory sound.
		yield return StartCoroutine(Bootloader.Instance.playPrecachedVideo(false, null, null, null, null));
		
		//Wait to do the sound a little...
		yield return new WaitForSeconds(.5f);
		
		//Delete the precached video
		Bootloader.Instance.deletePrecahcedVideo(true);
		
		AudioSource.PlayClipAtPoint(PuzzleVictorySound, Vector3.zero);
	}
}
