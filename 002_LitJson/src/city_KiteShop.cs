/*
 * Drives the kite shop from flags in this scene's saved state. On load it shows the merchant's
 * greeting on a first visit, restores or sets up the find-and-seek, and half a second later
 * removes the kite or makes it collectible depending on progress. Finishing the find-and-seek
 * turns the soccer ball into a collectible; dropping the free kite certificate on Mori turns the
 * kite into one. Each step writes its flag, so a return visit restores the same point.
 */
using System.Collections;

using UnityEngine;

   
   
public class city_KiteShop:MonoBehaviour
{
	/// CONSTANTS ---------------------
	private const string INITIAL_GREETING_TEXT = "I am the kite merchant.  Please enjoy my shop.";
	private const string GREETING_ON_HANDING_IN_CERT = "Congratulations on passing the \"Big Bird\" brand kite flying certification course, this license entitles you to one free \"Big Bird\" brand kite.";
	private const string GREETING_ON_PICKING_UP_KITE = "Remember you need \"Big Bird\" brand string to fly the \"Big Bird\" kite. Thank you. Enjoy your new \"Big Bird\" brand kite. Tell your friends!";
	private const string FREE_KITE_CERT_NAME = "in_freekite";
	private const string COLLECT_SOCCER_BALL = "Now, collect the SOCCER BALL";

	private const string MORI_GREETING_PLAYED		= "MORI_GREETING_PLAYED";
	private const string FREE_KITE_CERT_HANDED_OVER = "FREE_KITE_CERT_HANDED_OVER";
	private const string KITE_PICKED_UP 			= "KITE_PICKED_UP";
	private const string SOCCER_BALL_COLLECTED		= "SOCCER_BALL_COLLECTED";
	private const string FIND_AND_SEEK_DONE = "FIND_AND_SEEK_DONE";
	
	/// PUBLIC FIELDS  -------------------
	public FindAndSeekScene findAndSeek;
	
	public AudioClip KiteshopSting;
	public AudioClip MoriGreeting;	
	public AudioClip MoriGreetingOnReturn;
	public AudioClip PuzzleVictory;
	
	public GameObject SoccerBall;
	public GameObject Mori;
	public GameObject FreeKite;
	
	
	/// PRIVATE FIELDS -------------------
	private SceneState ourSceneState;
	
	
	private void OnSceneLoaded ()
	{
		// Other handlers here read and write flags through this state, so they rely on this having
		// run.
		ourSceneState = StateManager.Instance.GetScene( SceneManager.Instance.currentScene.ToString() );
		if( !ourSceneState.hasKey( MORI_GREETING_PLAYED ) )
		{
			displayGreeting( INITIAL_GREETING_TEXT );
		}
		// A finished find-and-seek is not replayed; the soccer ball step is restored instead.
		if( ourSceneState.activeObjects.ContainsKey( FIND_AND_SEEK_DONE ) )
		{
			FindAndSeekFinished();
		}
		else
		{
			findAndSeek.SetUpFindAndSeek();
		}
		StartCoroutine( DelaySetKite() );
	}

	/// <summary>
	/// Removes the kite if already picked up, or rebuilds its collectible components if the
	/// certificate was handed over but the kite not yet taken.
	/// </summary>
	private IEnumerator DelaySetKite ()
	{
		yield return new WaitForSeconds( 0.5f );
	
		if( ourSceneState.hasKey( KITE_PICKED_UP ) )
		{
			Destroy( FreeKite );
		}
		else if( ourSceneState.hasKey( FREE_KITE_CERT_HANDED_OVER ) )
		{
			setUpKiteToBePickedUp();
		}
	}
	
	/// <summary>
	/// The first greeting and sting play once; the flag set here makes later visits play the return
	/// greeting.
	/// </summary>
	private void OnSceneFadeInComplete ()
	{
		if( !ourSceneState.hasKey( MORI_GREETING_PLAYED ) )
		{
			AudioSource.PlayClipAtPoint( MoriGreeting, Vector3.zero );
			AudioSource.PlayClipAtPoint( KiteshopSting, Vector3.zero );
			ourSceneState.AddObject( MORI_GREETING_PLAYED, "Y" );
		}
		else
		{
			AudioSource.PlayClipAtPoint( MoriGreetingOnReturn, Vector3.zero );
		}
		
		//Unlock log book stuff.
		PersistentLogBook.Instance.Unlock( PersistentLogBook.Tab.Character, 7 );
		
		//Log entry unlock.
		PersistentLogBook.Instance.Unlock( PersistentLogBook.Tab.Entry, 96 );
	}
	
	/// <summary>
	/// Records the find-and-seek as done. If the ball is not yet collected it gets a collectible
	/// item component, a mesh collider, a prompt and a forced hint; otherwise it is removed.
	/// </summary>
	private void FindAndSeekFinished()
	{
		ourSceneState.AddObject( FIND_AND_SEEK_DONE, "y" );
		if( !ourSceneState.hasKey( SOCCER_BALL_COLLECTED ) )
		{
			CollectibleInventoryItem itemScr = SoccerBall.AddComponent<CollectibleInventoryItem>();
			itemScr.inventoryPrefabName = "in_soccerball";
			
			SoccerBall.AddComponent<MeshCollider>();
			HUD.Instance.SetSpecialMessage( COLLECT_SOCCER_BALL );
			HUD.Instance.SetForceHintObject( SoccerBall.GetComponent<CollectibleInventoryItem>() );
		}
		else
		{
			Destroy( SoccerBall );
		}
	}
	
	/// <summary>
	/// Clears the forced hint once the soccer ball starts flying.
	/// </summary>
	private void CollectibleInventoryItemFlyStarted ( SceneObject itemClicked )
	{
		if( itemClicked.gameObject == SoccerBall )
		{
			HUD.Instance.SetForceHintObject( null );
		}
	}
	
	/// <summary>
	/// Records which object reached the inventory: the soccer ball closes the mini game panel, the
	/// kite triggers the closing greeting.
	/// </summary>
	private void OnFlyFinished ( GameObject flyingObject )
	{
		if( flyingObject == SoccerBall )
		{
			ourSceneState.AddObject( SOCCER_BALL_COLLECTED, "Y" );
			AudioSource.PlayClipAtPoint( PuzzleVictory, Vector3.zero );
			HUD.Instance.DisableMiniGamePanel();
		}
		if( flyingObject == FreeKite )
		{
			ourSceneState.AddObject( KITE_PICKED_UP, "Y" );
			displayGreeting( GREETING_ON_PICKING_UP_KITE );
		}
	}

	/// <summary>
	/// Only the certificate item dropped on Mori's collider counts.
	/// </summary>
	private void OnItemMagnifierHit( ItemMagnifier.ItemMagnifierHit magnifierHit )
	{
		if( magnifierHit.colliderName == Mori.name && magnifierHit.item.name == FREE_KITE_CERT_NAME )
		{
			ourSceneState.AddObject( FREE_KITE_CERT_HANDED_OVER, "y" );
			displayGreeting( GREETING_ON_HANDING_IN_CERT );
			setUpKiteToBePickedUp();
		}
	}
	
	private void displayGreeting( string greetingText )
	{
		GameObject go = Instantiate( Resources.Load("Prefabs/Popup_dialogue" ) ) as GameObject;
		DialogPopup popUp = go.GetComponent<DialogPopup>();
		popUp.OnInitialize( CharacterState.ROBOT , greetingText, 9.0f );
	}
	
	/// <summary>
	/// Adds a trigger mesh collider, a collectible item for the kite, and a component that
	/// reparents it under this shop on click.
	/// </summary>
	private void setUpKiteToBePickedUp()
	{
		MeshCollider mc = FreeKite.AddComponent<MeshCollider>();
		mc.isTrigger = true;
		CollectibleInventoryItem itemScr = FreeKite.AddComponent<CollectibleInventoryItem>();
		itemScr.inventoryPrefabName = "in_kite";
		
		ChangeParentOnClick scr = FreeKite.AddComponent<ChangeParentOnClick>();
		scr.newParent = transform;
	}
	
	// reset camera zoom if all objects found
	private void OnSceneFadeOut()
	{
		// Needs both kite and soccer ball; then the shop scene is marked Completed and the visit
		// count reset.
		if( ourSceneState.hasKey( KITE_PICKED_UP ) && ourSceneState.hasKey( SOCCER_BALL_COLLECTED ) )
		{
			CameraZoomer.Instance.Reset ( 3f );
			StateManager.Instance.GetScene( Scene.city_Kiteshop.ToString() ).AddObject( "Completed", true.ToString() );
			SceneManager.CumulativeStats.ResetNumberOfTimesSceneVisited();
		}
	}
}
