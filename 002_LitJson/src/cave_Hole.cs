/*
 * Restores the cave hole scene from its flags, removing the jetpack and stone pieces once they
 * have been picked up. It precaches the chapter's closing video when the Delia scene is complete.
 * A magnifier hit on the cave top runs the leaving sequence, which plays that precached video with
 * one caption, advances the chapter and loads the Windy City scene.
 */
using UnityEngine;
using System.Collections;

public class cave_Hole : SceneRoot {
	private const string JET_PACK_PIECE_PICKED_UP = "JET_PACK_PIECE_PICKED_UP";
	private const string STONE_PIECE_PICKED_UP = "STONE_PIECE_PICKED_UP";
	
	public GameObject JetPackPiece;
	public GameObject StonePiece;
	public GameObject CaveTop;
	
	
	
	// Use this for initialization
	protected override void OnSceneLoaded () {
		base.OnSceneLoaded ();
		if (this.SceneState.hasKey(JET_PACK_PIECE_PICKED_UP)) {
			Destroy(JetPackPiece);
		}
		
		if (this.SceneState.hasKey(STONE_PIECE_PICKED_UP)) {
			Destroy(StonePiece);
		}
		
		// handleLeavingSequence plays the precached video, so this precache has to happen before
		// that call.
		if( SceneRoot.HasSceneBeenCompleted( Scene.cave_Delia ) ) {
			Bootloader.Instance.precacheVideo( "cave_jetpack" );
		}
	}
	
	public override void OnSceneFadeInComplete () {
		base.OnSceneFadeInComplete ();
		
		PersistentLogBook.Instance.Unlock( PersistentLogBook.Tab.Entry, 74 );
	}

	void OnFlyFinished(GameObject flyingObject) {

		// Compared by reference, so only these exact scene objects set their flags.
		if (flyingObject == JetPackPiece) {
			this.SceneState.AddObject(JET_PACK_PIECE_PICKED_UP, "Y");
		}
		
		if (flyingObject == StonePiece) {
			this.SceneState.AddObject(STONE_PIECE_PICKED_UP, "Y");
		}
	}
	
	private void OnItemMagnifierHit (ItemMagnifier.ItemMagnifierHit magnifierHit) {
		// Only the collider name is checked; the item used on it does not matter.
		if (magnifierHit.colliderName == this.CaveTop.name) {
			StartCoroutine(handleLeavingSequence());
		}
	}
	
	/// <summary>
	/// The logbook entry and the full jetpack item are granted before the video; the chapter is
	/// completed while this scene is still the current one, then the next chapter's scene loads.
	/// </summary>
	private IEnumerator handleLeavingSequence() {
		PersistentLogBook.Instance.Unlock( PersistentLogBook.Tab.Entry, 75 );
		
		InventoryManager.Instance.OnAddItem("in_jetpack_all", true);
		Debug.Log ("handleLeavingSequence called");
		// Each array holds one entry, giving the single translated caption a time of 14.0, a
		// display time of 6.0 and the colour white.
		double[] listOfTimes = { 14.0f };
		double[] listOfDisplayTimes = { 6.0f };
		string[] listOfMessages = { LanguageManager.Instance.GetTranslation("Showdown at Windy City") };
		Color[] colours = { Color.white };
		
		yield return StartCoroutine(Bootloader.Instance.playPrecachedVideo(true, listOfTimes, listOfDisplayTimes, listOfMessages, colours));
		yield return new WaitForSeconds(0.1f);
		StateManager.Instance.StartNextChapter();
		SceneManager.Instance.OnLoadScene(Scene.city_WindyCity, false, true, true, Vignette.None, false, false);
		// The inventory is reloaded only after the chapter change and the scene load have been
		// requested.
		InventoryManager.Instance.ReloadInventory();
		
	}
}
