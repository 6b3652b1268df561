/*
 * Runs the painting puzzle. Until the gem key is used on the key socket, the in-scene key is
 * hidden and the listed match-pair objects are inactive. Using the key plays the boards animation,
 * starts the match-pairs scene and stores BEDROOM_PAINTING_UNLOCKED in chapter 4 state; later
 * loads replay this by removing the key, boards and socket at once. Finishing the pairs animates
 * the mouth, removes colliders and forces a hint onto the flint. Flying the flint completes the
 * scene and loads the bedroom.
 */
using UnityEngine;
using System.Collections;

public class cave_Painting : MonoBehaviour {
	
	private const string KEY_INV_ITEM_NAME = "in_gemkey";
	
	public MatchPairsScene matchingScene;
	public GameObject KeyInScene;
	public GameObject KeySocket;
	public GameObject Boards;
	public GameObject MouthMask;
	public GameObject Flint;
	
	public Collider BackdropCollider;
	
	public MatchPairsObject[] deactivateUntilOpen;

	public AudioClip SlatSlideSound;
	
	
	private void OnSceneLoaded() {
				if (Chapter4.GetChapterSceneState().hasKey("BEDROOM_PAINTING_UNLOCKED")) {
					Destroy(this.KeyInScene);
					Destroy(this.Boards);
					Destroy(this.KeySocket);
					// matchingScene.StartLoad runs here and in playOpenAnimation, so the pairs
					// start both on the first unlock and on any later load.
					this.matchingScene.StartLoad();
				} else {
					KeyInScene.SetActiveRecursively(false);
			foreach (MatchPairsObject obj in deactivateUntilOpen) {
						obj.inactive = true;
					}
				}
	}
	
	public void OnSceneFadeInComplete() {
		
		PersistentLogBook.Instance.Unlock( PersistentLogBook.Tab.Entry, 73 );
		
	}
	
	private void OnItemMagnifierHit (ItemMagnifier.ItemMagnifierHit magnifierHit) {
		// Both the item name and the socket's collider name must match; any other pairing is
		// ignored.
		if(magnifierHit.item.name == KEY_INV_ITEM_NAME && magnifierHit.colliderName == KeySocket.name ) {
			StartCoroutine(playOpenAnimation());
		}
	}
	
	private IEnumerator playOpenAnimation() {
		KeyInScene.SetActiveRecursively(true);
		foreach (MatchPairsObject obj in deactivateUntilOpen) {
			obj.inactive = false;
		}
		matchingScene.StartLoad();
		Chapter4.GetChapterSceneState().AddObject("BEDROOM_PAINTING_UNLOCKED", "Y");
		
		Boards.animation.Play();
		AudioSource.PlayClipAtPoint(SlatSlideSound, Vector3.zero);
		yield return new WaitForSeconds( Boards.animation.clip.length );
		
		Destroy(this.KeyInScene);
		Destroy(this.Boards);
		Destroy(KeySocket);
	}
	
	private void MatchPairFinished() {
		StartCoroutine( playMouthMoveAnimation() );
	}
	
	private void OnMatchPairItemFlyStarted () {
		// Once only one pair item remains, the flint is made collectible and hinted early.
		if( MatchPairsScene.Instance.DoesMatchPairHaveOneItemRemaining() ) {
			this.setupFlintForCollection();
		}
	}
	
	private void setupFlintForCollection() {
		CollectibleInventoryItem itemFlint = Flint.GetComponent< CollectibleInventoryItem >();
		// The collectible component is added only when absent, so repeated calls reuse the same
		// component.
		if( itemFlint == null ) {
			itemFlint = Flint.AddComponent< CollectibleInventoryItem >();
		}
		HUD.Instance.SetForceHintObject( itemFlint );
	}
	
	IEnumerator playMouthMoveAnimation() {
		MouthMask.animation.Play();
		MatchPairsScene.Instance.matchPairHUD.OnSetMessage( "Collect The FLINT PIECE" );
		this.setupFlintForCollection();
		
		
		Destroy(MouthMask.collider);
		Destroy(this.BackdropCollider);
		
		// After the mouth clip ends, a flint that is not already flying is moved to z 600, keeping
		// the x and y read from its localPosition.
		yield return new WaitForSeconds( MouthMask.animation.clip.length );
		
		if( !Flint.GetComponent< CollectibleInventoryItem >().IsFlying() ) {
			Vector3 newFlintPosition = Flint.transform.localPosition;
			newFlintPosition.z = 600;
			Flint.transform.position = newFlintPosition;
		}
	}
	
	private void CollectibleInventoryItemFlyStarted( SceneObject itemClicked ) {
		if( itemClicked.gameObject == Flint ) {
			HUD.Instance.SetForceHintObject( null );
		}
	}
	
	private void OnFlyFinished( GameObject flyObject ) {
		if( flyObject == Flint ) {
			AudioSource.PlayClipAtPoint( Resources.Load ("Sounds/Effects/puz_victory") as AudioClip, Vector3.zero );
 			// Sends OnCompleteScene to this object's components before cave_Bedroom is loaded.
 			SendMessage ("OnCompleteScene");
			SceneManager.Instance.OnLoadScene( Scene.cave_Bedroom, false, true, true, Vignette.None, false, false );
		}
	}
}
