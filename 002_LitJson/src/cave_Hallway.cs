/*
 * Restores and drives the cave hallway. On load it reads two scene-state flags: one removes the
 * stone piece, and the other, once the worm puzzle is solved, removes the web, its text popup and
 * the worm while keeping the linked puzzle button disabled until then. Picking up the stone sets
 * the first flag. The first magnifier hit sets the second and starts a timed coroutine that sprays
 * the web, plays the worm's exit animation, then enables the puzzle button and unlocks a logbook
 * objective. Both flags are stored as soon as the action starts, so a reload part-way through
 * shows the finished state.
 */
using UnityEngine;
using System.Collections;

public class cave_Hallway : SceneRoot {
	
	private const string STONE_PIECE_STATE = "STONE_PIECE_STATE";
	private const string WORM_WEB_STATE = "WORM_WEB_STATE";
	private const string WORM_OUT_ANIM_NAME = "worm_out";
	
	
	public GameObject stonePiece;
	public GameObject wormRoot;
	public GameObject web;
	public GameObject sprayCan;
	
	private ParticleSystem spray;	// this will be in the sprayCan
	
	public SceneChangeButton deliaPuzzle;
	
	public TextPopupButton webText;
	
	public AudioClip wormWiggle;
	public AudioClip webSpray;
	
	// Use this for initialization
	protected override void OnSceneLoaded () {
		base.OnSceneLoaded ();
		
		// get the particle system on our enabled spray can
		if ( sprayCan != null ) {
			// The particle system is fetched before the can is hidden so that RemoveWorm can call
			// Play after reactivating it; if sprayCan is unassigned, spray stays null.
			this.spray = sprayCan.GetComponentInChildren< ParticleSystem >();
			sprayCan.SetActiveRecursively( false );
		}
		
		if( this.SceneState.activeObjects.ContainsKey( cave_Hallway.STONE_PIECE_STATE ) ) {
			Destroy(this.stonePiece);
		}
		
		if( this.SceneState.activeObjects.ContainsKey( cave_Hallway.WORM_WEB_STATE ) ) {
			Destroy(this.web);
			Destroy(this.webText.gameObject);
			Destroy(this.wormRoot);
			this.deliaPuzzle.inactive = false;
		} else {
			// Until the worm is gone, the puzzle exit stays inactive and the wiggle clip plays on
			// every load of this scene.
			this.deliaPuzzle.inactive = true;
			AudioSource.PlayClipAtPoint( this.wormWiggle, Vector3.zero );
		}
	}
	
	public override void OnSceneFadeInComplete () {
		base.OnSceneFadeInComplete ();
		PersistentLogBook.Instance.Unlock( PersistentLogBook.Tab.Objectives, 31 );
		PersistentLogBook.Instance.Unlock( PersistentLogBook.Tab.Entry, 70 );
	}
	
	private void OnFlyFinished( object obj ) {
		GameObject gameObj = (GameObject) obj;
		// Compared by name, not by reference, so any flown object that shares the stone piece's
		// name sets the flag.
		if( gameObj.name == this.stonePiece.name ) {
			this.SceneState.AddObject( cave_Hallway.STONE_PIECE_STATE, "y" );
		}
	}
	
	private void OnItemMagnifierHit( ItemMagnifier.ItemMagnifierHit magnifierHit ) {
		// This guard makes the spray sequence run only once. The hit's item and collider are not
		// checked, so any magnifier hit starts it.
		if( this.SceneState.activeObjects.ContainsKey( cave_Hallway.WORM_WEB_STATE ) ) {
			return;
		}
		this.SceneState.AddObject( cave_Hallway.WORM_WEB_STATE, "y" );
		StartCoroutine( this.RemoveWorm() );
	}
	
	private IEnumerator RemoveWorm() {
		sprayCan.SetActiveRecursively( true );
		this.spray.Play();
		this.sprayCan.audio.Play();
		
		// Timeline: the spray sound stops at 1.9 s, and the can, web and popup go at 3.0 s. The
		// worm is destroyed after a further wait equal to the worm_out clip length.
		yield return new WaitForSeconds( 1.9f );
		
		this.sprayCan.audio.Stop();
		
		yield return new WaitForSeconds( 1.1f );
		Destroy( sprayCan );
		Destroy( web );
		Destroy(this.webText.gameObject);
		wormRoot.animation.Play( cave_Hallway.WORM_OUT_ANIM_NAME );
		
		yield return new WaitForSeconds( wormRoot.animation[ cave_Hallway.WORM_OUT_ANIM_NAME ].length );
		
		this.deliaPuzzle.inactive = false;
		Destroy( this.wormRoot );
		
		PersistentLogBook.Instance.Unlock( PersistentLogBook.Tab.Objectives, 32 );
		
		AudioSource.PlayClipAtPoint( Resources.Load ("Sounds/Effects/puz_victory") as AudioClip, Vector3.zero );
	}
}
