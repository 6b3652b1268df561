/*
 * Runs a tile puzzle where tiles are dealt from a stack onto random mounts, dragged through a
 * magnifier onto targets, and turned in quarter steps until every tile sits on its right target at
 * its target angle. After each change the layout is written to SceneState as one string, and Load
 * reads it back, so a revisit restores mounts, angles and pairings. Input handlers, hint logic and
 * fly callbacks share the busy, pressed and hintWait flags, which stop a new action from starting
 * while a spin, deal or hinted flight is still running. Solving it shows a coupon that flies to
 * the inventory and then loads the main street.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class RotatingGamePiece : MonoBehaviour
{
    public Vector3 targetRotation;
	
	/// <summary>
	/// Rounds each local Euler angle to the nearest integer and compares it with targetRotation, so
	/// 89.6 counts as 90. Unity reports these angles in the 0 to 360 range, so a target of -90
	/// never matches; 270 is the matching value.
	/// </summary>
	public bool IsAtTargetRotation()
	{
		if( Mathf.RoundToInt( transform.localEulerAngles.x ) == targetRotation.x )
		{
			if( Mathf.RoundToInt( transform.localEulerAngles.y ) == targetRotation.y )
			{
				if( Mathf.RoundToInt( transform.localEulerAngles.z ) == targetRotation.z )
				{
					return true;
				}				
			}
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Snaps the current angles to whole degrees, so repeated 90 degree turns stay on the exact
	/// values IsAtTargetRotation compares against.
	/// </summary>
	public void OnRotate()
	{
		Vector3 rot	= transform.localEulerAngles;		
		rot.x 		= Mathf.RoundToInt( rot.x );
		rot.y 		= Mathf.RoundToInt( rot.y );
		rot.z 		= Mathf.RoundToInt( rot.z );
		
		transform.localEulerAngles = rot;
	}
}


public class city_Forgotten : SceneRoot
{
    /// PUBLIC FIELDS --------------------
	public GameObject sceneObjectMagnifierPrefab;
	public MovableGamePiece[] tiles;
    public GamePieceTarget[] targets;
    public GameObject[] tileMounts;
	public GameObject tileStack;
    public GameObject coupon;
    public ItemTargetCompletionTracker watcher;
    public AudioClip tilePlace;
    public AudioClip tileDeal;
    public AudioClip tileSpin;

	
	
	
	/// PRIVATE FIELDS -------------------
	private const float FLY_SPEED_FACTOR 		= 4.0f;
	private const string TILE_MOUNTS 			= "TILE_MOUNTS";
	private const string COUPON_STATE 			= "COUPON_STATE";
	/// <summary>
	/// Maps each tile name to the mount it was dealt onto; DealTiles fills it and AttachToMounts
	/// reads it, so tile names must be distinct or Dictionary.Add throws.
	/// </summary>
	private Dictionary<string, GameObject> mountPairs 
												= new Dictionary<string, GameObject>();
	/// <summary>
	/// True while a spin, deal or hint is running; every input handler and OnHintUsed return early
	/// while it is set.
	/// </summary>
	private bool busy 							= false;
	/// <summary>
	/// Counts flights started by hints that have not yet reported completion; RemovePiece and
	/// HintFlyPieceToTarget raise it, OnFlyToLocationCompleted lowers it, never below zero.
	/// </summary>
	private int hintWait 						= 0;
	private GameObject[] targetGOs;
	/// <summary>
	/// Child of each tile found by the tile's own name; it is the part that rotates and whose z
	/// angle is saved.
	/// </summary>
	private GameObject[] tileObjects;
	/// <summary>
	/// The tile currently flying to its target because of a hint, so the completion callback acts
	/// only on that tile.
	/// </summary>
	private MovableGamePiece hintFlyInTile;
	/// <summary>
	/// Set during the first quarter second after a tile is pressed; a click inside that window
	/// spins the tile instead of opening the magnifier.
	/// </summary>
	private bool pressed 						= false;
	
	
	
	
	
    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();

        targetGOs 	= new GameObject[targets.Length];
        tileObjects = new GameObject[tiles.Length];
		
        // The loop runs over targets.Length but also indexes tiles, so tiles, targets and tile
        // objects are expected to line up by index.
        for (int i = 0; i < targets.Length; i++)
        {
            targetGOs[i] = targets[i].gameObject;
			tileObjects[i] = tiles[i].transform.FindChild( tiles[i].name ).gameObject;
		}
		
		Load ();
		MiniGame.Start( SceneManager.Instance.currentScene.ToString() );
		// With the auto-complete cheat on, every tile is hinted straight onto its target at the
		// right angle and the coupon is shown without a win check.
		if( CheatSystem.Instance.AutoCompletePuzzles )
		{
			for( int i = 0; i < tiles.Length; ++i )
			{
				HintFlyPieceToTarget( tiles[i] );
			}
			StartCoroutine( IShowCoupon() );
		}
		else
		{
			// A restored layout may already be solved, so the win check runs right after loading.
			CheckWin ();
		}
    }
	
	
	
	public override void OnSceneFadeInComplete()
	{
		base.OnSceneFadeInComplete();
		
		//Log entry unlock.
		PersistentLogBook.Instance.Unlock( PersistentLogBook.Tab.Entry, 95 );
	}

    /// <summary>
    /// Hides the coupon until earned, then rebuilds the board from the saved string. Each
    /// comma-separated record is mount|angle|target for the tile at the same index; for example
    /// "3|90|0,1|180|2" puts tile 0 on tileMounts[2] at 90 degrees unpaired and tile 1 on
    /// tileMounts[0] at 180 degrees paired with targets[1].
    /// </summary>
    private void Load()
    {
        if( !SceneState.activeObjects.ContainsKey( COUPON_STATE ) )
        {
            coupon.SetActiveRecursively( false );
        }

        if ( SceneState.activeObjects.ContainsKey( TILE_MOUNTS ) )
        {
            string tileMountData			= SceneState.activeObjects[TILE_MOUNTS];
            string[] indieTileMounts 	= tileMountData.Split(',');

            // A count mismatch is only logged; the loop below still reads one record per mount.
            if( indieTileMounts.Length != tileMounts.Length )
            {
                Debug.LogError( "Incorrect number of object mounts from serialized data" );
            }
	
            for ( int i = 0; i < tileMounts.Length; i++ )
            {
				string[] mountData 		= indieTileMounts[i].Split( '|' );

                // Saved mount numbers start at 1, so 3 selects tileMounts[2].
                tiles[i].transform.parent = tileMounts[ System.Convert.ToInt32( mountData[0] ) - 1 ].transform;
				
				int gamePieceTarget 	= System.Convert.ToInt32( mountData[2] );
				// Zero marks an unpaired tile, which sits at its mount's origin.
				if( gamePieceTarget == 0 )
				{
					tiles[i].transform.localPosition = Vector3.zero;
				}
				else
				{
					// A paired tile is placed 10 units in front of its target on z and linked both
					// ways, and the target object is deactivated.
					targets[gamePieceTarget-1].OnPairMade( tiles[i].gameObject );
					Vector3 newLocation 			= targets[gamePieceTarget-1].transform.position ;
					newLocation.z					+= 10.0f;
					tiles[i].transform.position		= newLocation;
					tiles[i].PairToTarget( targets[gamePieceTarget-1] );
					targets[gamePieceTarget-1].gameObject.active = false;
				}
	
				// Only the z angle is stored, so the rotating child is rebuilt with x and y at
				// zero.
				tileObjects[i].transform.localEulerAngles = new Vector3(0.0f, 0.0f, System.Convert.ToInt32( mountData[1] ) );
            }
			
            // Saved state means the tiles were already dealt, so the starting stack is removed.
            Destroy( tileStack );
		}
    }


    /// <summary>
    /// Writes the format Load reads: for each tile its mount number, its z angle and its target
    /// number, or 0 when unpaired, joined with commas.
    /// </summary>
    private void Save()
    {
		string	sceneState		= string.Empty;
		for( int i = 0; i < tileMounts.Length; ++i )
		{
			if( i > 0 )
			{
				sceneState += ",";
			}
			
			string mountName	= tiles[i].transform.parent.gameObject.name;
			// Drops the first five characters of the mount's name, keeping the trailing number
			// that Load turns back into an index.
			sceneState 			+= mountName.Substring( 5 ) + "|";
			
			sceneState 			+= tileObjects[i].transform.localEulerAngles.z.ToString();
			sceneState 			+= "|";
			
			GamePieceTarget tag	= tiles[i].GetPairedTarget();
			if( tag == null )
			{
				sceneState		+= "0";
			}
			else
			{
				string tagName 	= tag.gameObject.name;
				// Drops the first six characters of the target's name, leaving its number.
				sceneState 		+= tagName.Substring( 6 );
			}			
		}
				
		SceneState.AddObject( TILE_MOUNTS, sceneState );
    }


    /// <summary>
    /// Handles a completed click; ignored while busy or while hinted flights are pending.
    /// </summary>
    void OnGUIButtonClicked(GUIButton b)
    {
        //if we're already doing something or we're waiting for a hint
		if (busy || hintWait > 0)
		{
			return;
		}

		// A click inside the ButtonPress window stops it before the magnifier opens, gives camera
		// scrolling back and spins the tile a quarter turn.
		if(pressed)
		{
			busy = true;
			
			HUD.Instance.canScrollCamera = true;
			StopCoroutine("ButtonPress");
			StartCoroutine("SpinPiece", b.gameObject);
			return;
		}
		
		// The stack is destroyed after dealing, so this branch only applies before the first deal.
		if(tileStack != null)
		{			
            //if its a starting stack button, deal the pieces
			if (b.name.StartsWith(tileStack.name))
			{
				busy = true;
				StartCoroutine("DealTiles");				
			}
        }
    }


    /// <summary>
    /// Starts the press timer only for buttons whose parent is a movable tile; whether a click
    /// arrives within 0.25 seconds decides between spin and drag.
    /// </summary>
    void OnGUIButtonPressed(GUIButton b)
    {
		if(pressed || busy || hintWait > 0)
		{
			return;
		}
		
        GameObject frameGO = b.transform.parent.gameObject;
        MovableGamePiece mp = frameGO.transform.GetComponent<MovableGamePiece>();
		
        if (mp != null)
        {
			StartCoroutine("ButtonPress", b );
        }
    }

	
	
	
	
	
	
	
	/// <summary>
	/// Plays the victory sound, shows and animates the coupon, waits for its clip length plus one
	/// second, marks the mini game complete and sends the coupon flying to the inventory;
	/// OnFlyFinished reacts when it lands.
	/// </summary>
	private IEnumerator IShowCoupon()
	{
        AudioSource.PlayClipAtPoint( Resources.Load( "Sounds/Effects/puz_victory" ) as AudioClip, Vector3.zero);
		coupon.SetActiveRecursively( true );
        coupon.animation.Play();
		yield return new WaitForSeconds( coupon.animation.clip.length + 1.0f );

        MiniGame.Complete( SceneManager.Instance.currentScene.ToString() );

        AudioSource.PlayClipAtPoint( Resources.Load( "Sounds/Effects/item_pickup" ) as AudioClip, Vector3.zero);
        FlyToInventory fly			= coupon.AddComponent<FlyToInventory>();
        fly.Initialize( gameObject );
	}
	
	
	
	/// <summary>
	/// Opens a magnifier that lets the player drag the pressed tile onto any of the targets.
	/// </summary>
	private void CreateTileMagnifier( GUIButton b )
	{
		//Don't show magnifier in this case.
		if( Input.touchCount == 0 )
		{
			return;
		}
		
		GameObject go			= b.transform.parent.gameObject;
		Vector3 originalPosition= go.transform.parent.position;
        MovableGamePiece mp		= go.transform.GetComponent<MovableGamePiece>();
		if( mp != null )
		{
			// The tile is unpaired before dragging so it can be dropped on a different target.
			mp.UnpairFromTarget();
			
			GameObject magO					= Instantiate( sceneObjectMagnifierPrefab ) as GameObject;
			SceneObjectMagnifier magnifier	= magO.GetComponent<SceneObjectMagnifier>();
			
			magnifier.Init ( go, targetGOs, true );
			magnifier.SetFlySpeedFactor( 2.5f );
			magnifier.SetOriginalPositionOffsets( originalPosition );
		}
	}

	
	/// <summary>
	/// Adds 90 degrees to the rotating child's z modulo 360, so 270 becomes 0, then snaps it to
	/// whole degrees.
	/// </summary>
	private void RotatePiece( GameObject go )
	{
        RotatingGamePiece rgp = go.GetComponentInChildren<RotatingGamePiece>();
        Vector3 rot = rgp.transform.localEulerAngles;
		
        rot.z = ( rot.z + 90.0f ) % 360.0f;
        rgp.transform.localEulerAngles = rot;
		
		rgp.OnRotate();
	}
	
	
	/// <summary>
	/// Animates a quarter turn: lifts the rotating child 25 units on z, steps z by 10 degrees nine
	/// times 0.02 seconds apart for 90 degrees in all, puts it back, snaps the angle, then saves,
	/// checks for a win and releases both input flags.
	/// </summary>
	private IEnumerator SpinPiece( object obj )
	{
		GameObject go						= (GameObject)obj;
		RotatingGamePiece rgp 				= go.GetComponentInChildren<RotatingGamePiece>();
		Vector3 pos 						= rgp.transform.localPosition;
		pos.z 								+= 25.0f;
		rgp.transform.localPosition 		= pos;
			
		pos.z 								-= 25.0f;
		Vector3 rot 						= rgp.transform.localEulerAngles;
        AudioSource.PlayClipAtPoint( tileSpin, Vector3.zero );
		for( int i = 0; i < 9; i++ )
		{
			rot.z 						= ( rot.z + 10.0f ) % 360.0f;
			rgp.transform.localEulerAngles = rot;
			yield return new WaitForSeconds( 0.02f );
		}
		
		rgp.transform.localPosition 	= pos;
		rgp.OnRotate();
		Save();
		CheckWin( );
		pressed							= false;
		busy 							= false;
	}
	
	
	
	/// <summary>
	/// Gives each tile a random angle of 0, 90, 180 or 270, picks a mount from those still free and
	/// flies the tile there, 0.1 seconds apart. The tiles are then reparented to their mounts, the
	/// stack removed, the layout saved and input released.
	/// </summary>
	private IEnumerator DealTiles()
    {
        List<int> mounts = new List<int>( tileMounts.Length );
		
		for( int i = 0; i < tileMounts.Length; ++i )
		{
			mounts.Add( i );
		}
        for (int i = 0; i < tileMounts.Length; i++)
        {
            //rotate to be random
			tileObjects[i].transform.localEulerAngles = new Vector3( 0, 0, Random.Range( 0, 4 ) * 90 );

            //find a mount, remove from the available list
            int randomMount = Random.Range( 0, mounts.Count );
			mountPairs.Add( tiles[i].name, tileMounts[ mounts[randomMount] ] );
			// Removing the chosen index keeps each mount used once; with 4 mounts the picks come
			// from 4, then 3, 2 and 1 left.
			mounts.RemoveAt( randomMount );
			
            //slide the pieces
            FlyToLocation flier = tiles[i].gameObject.AddComponent<FlyToLocation>();
            flier.Initialize( mountPairs[tiles[i].name].transform.position );
            flier.SetSpeedFactor( FLY_SPEED_FACTOR );
            AudioSource.PlayClipAtPoint( tileDeal, Vector3.zero );
			yield return new WaitForSeconds( .1f );
        }

		AttachToMounts();

        Destroy( tileStack );
        Save ();
        busy = false;
    }

    /// <summary>
    /// Parents each tile to its dealt mount and zeroes its local position.
    /// </summary>
    private void AttachToMounts()
    {
        for (int i = 0; i < tiles.Length; i++)
        {
            tiles[i].transform.parent = mountPairs[tiles[i].name].transform;
            tiles[i].transform.localPosition = Vector3.zero;
        }
    }


    /// <summary>
    /// Wins only when the watcher reports all pairings right and every tile's rotating child is at
    /// its target angle.
    /// </summary>
    private void CheckWin()
    {
        if( watcher.CheckState() )
        {
            foreach (GameObject t in tileObjects)
            {
                if (!t.GetComponent<RotatingGamePiece>().IsAtTargetRotation())
                {
                    return;
                }
            }
			
            AudioSource.PlayClipAtPoint( Resources.Load( "Sounds/Effects/puz_victory" ) as AudioClip, Vector3.zero);
            MiniGame.Complete( SceneManager.Instance.currentScene.ToString() );
			
			StartCoroutine( IShowCoupon() );
            foreach (GameObject t in tileObjects)
            {
                // Disables the tile colliders so the solved board no longer reacts.
                t.collider.enabled = false;
            }
        }
    }
	
	
	
	/// <summary>
	/// Only the coupon's arrival completes the scene and loads the main street.
	/// </summary>
	public void OnFlyFinished( GameObject gameObject )
	{
		if( gameObject.name == coupon.name )
		{
			OnCompleteScene();
			SceneManager.Instance.OnLoadScene(Scene.city_MainSt, false, true, true, Vignette.None, false, false);
		}
	}
	
	
	/// <summary>
	/// Plays the placement sound, then saves the layout and checks for a win.
	/// </summary>
	private void PiecePlaced( object obj )
	{
		AudioSource.PlayClipAtPoint( tilePlace, Vector3.zero );
		Save();
		CheckWin();
	}
	
	
	/// <summary>
	/// Saves the layout; RemovePiece calls it after sending a tile back.
	/// </summary>
	private void OnSceneItemPutBack( object obj )
	{
		Save();
	}
	
	
	
	
	
	

	
	
	
	/// <summary>
	/// Blocks camera scrolling and opens the 0.25 second window in which a click spins the tile; if
	/// no click stops this coroutine, the window closes and the magnifier opens.
	/// </summary>
	private IEnumerator ButtonPress( object obj )
	{
		HUD.Instance.canScrollCamera	= false;
		pressed							= true;
		yield return new WaitForSeconds( 0.25f );
		pressed							= false;
		CreateTileMagnifier( (GUIButton)obj );
	}
	
	
	
	
	
	
	
	/// <summary>
	/// Spends one hint on the first action that applies: deal the tiles if not yet dealt, else
	/// place an unpaired tile, else fix a wrong pairing, else fix a wrong angle. Returns whether a
	/// hint was used.
	/// </summary>
	protected override bool OnHintUsed()
	{
		bool done = false;

		if ( !pressed && !busy && hintWait <= 0 )
		{
			busy = true;

			//if no state exists, the pieces aren't dealt yet
			if( !SceneState.activeObjects.ContainsKey( TILE_MOUNTS ) )
			{
				//deal out the pieces
				StartCoroutine( "DealTiles" );
				HUD.Instance.DecHint();
				done = true;
			}

			// Index wraps from the random offset, so with 4 tiles and offset 3 the order is 3, 0,
			// 1, 2.
			int offset = Random.Range( 0, tiles.Length );

			//find un-matched, match them
            for( int i = 0; i < tiles.Length && done == false; ++i )
			{
				int index	= ( i + offset ) % tiles.Length;
				if( tiles[index].GetPairedTarget() == null )
				{
					HintFlyPieceToTarget ( tiles[index] );
					HUD.Instance.DecHint();
					done = true;
				}
			}
			
			//find un-correct pairs
            for (int i = 0; i < tiles.Length && done == false; ++i)
			{				
				int index	= ( i + offset ) % tiles.Length;
				// Checks whether this tile's own target currently holds the right piece.
				if( !watcher.CheckSingleItem( tiles[index].target.gameObject ) )
				{
					tiles[index].UnpairFromTarget();
					HintFlyPieceToTarget ( tiles[index] );
					HUD.Instance.DecHint();
					done = true;
				}
			}
			
			//find tiles at incorrect rotations
            for (int i = 0; i < tiles.Length && done == false; ++i)
			{				
				int index	= ( i + offset ) % tiles.Length;
				// Here every pairing is right, so only the angle can be off; the hint turns it and
				// ends in CheckWin.
				RotatingGamePiece tile	= tiles[index].gameObject.GetComponentInChildren<RotatingGamePiece>();
				if( !tile.IsAtTargetRotation() )
				{
					HintFlyPieceToTarget ( tiles[index] );
					HUD.Instance.DecHint();
					done = true;
				}
			}
		}
		
		return done;
	}
	
	
	protected override bool HasHints()
	{
		return true;
	}

	
	/// <summary>
	/// Turns the tile to its target angle with at most four quarter turns. If its target does not
	/// yet hold it, another tile paired there is sent back, then this tile flies to 10 units in
	/// front of the target and is recorded for the completion callback. Otherwise the win check
	/// runs. The layout is then saved and busy cleared.
	/// </summary>
	private void HintFlyPieceToTarget( object obj )
	{
		MovableGamePiece piece	= (MovableGamePiece)obj;
		GameObject go			= piece.gameObject;
		RotatingGamePiece tile	= go.transform.GetComponentInChildren<RotatingGamePiece>();
		for( int j = 0; j < 4; j++ )
		{
            if (tile.IsAtTargetRotation())
			{
				break;
			}
			RotatePiece( tile.gameObject );
		}
		
        if( !watcher.CheckSingleItem( piece.target.gameObject ) )
		{
            for( int i = 0; i < tiles.Length; ++i )
			{
				// Skips the tile itself and unpaired tiles; the first tile paired with this target
				// is removed.
				if( tiles[i].name == go.name )
				{
					continue;
				}
                if (tiles[i].GetPairedTarget() == null)
				{
					continue;
				}
                if (tiles[i].GetPairedTarget().name == piece.target.name)
				{
					RemovePiece( tiles[i] );
					break;
				}
			}
            FlyToLocation f = go.AddComponent<FlyToLocation>();
            Vector3 location = piece.target.transform.position;
			location.z					+= 10.0f;
            f.Initialize( location );
            f.SetSpeedFactor( FLY_SPEED_FACTOR );

			//track this call so we don't trigger any actions off another piece
            hintFlyInTile = piece;
			// Blocks input until OnFlyToLocationCompleted reports this flight done.
			hintWait++;
		}
		else
		{
			CheckWin();
		}
		
		Save();
        busy = false;
	}
	
	
	/// <summary>
	/// Flies a tile back to its mount, unpairs it, saves and counts the flight in hintWait.
	/// </summary>
	private void RemovePiece( MovableGamePiece mgp )
	{
		GameObject go			= mgp.gameObject;
		FlyToLocation f			= go.AddComponent<FlyToLocation>();
		f.Initialize( mgp.transform.parent.position );
		f.SetSpeedFactor( FLY_SPEED_FACTOR );
		mgp.UnpairFromTarget();
		this.OnSceneItemPutBack( mgp.gameObject );
		hintWait++;
	}
	
	
	/// <summary>
	/// If the arrived object is the hinted tile, its target is activated, sent
	/// OnSceneMagnifierFinish with the tile, and deactivated again; RequireReceiver makes Unity log
	/// an error if nothing handles it. Each call lowers hintWait by one, clamped at zero.
	/// </summary>
	private void OnFlyToLocationCompleted ( object obj  )
	{
        if (hintFlyInTile != null)
		{
			GameObject other 			= (GameObject)obj;
			if( hintFlyInTile.name == other.name )
			{
				hintFlyInTile.target.gameObject.active			= true;
				hintFlyInTile.target.gameObject.GetComponent<GamePieceTarget>().SendMessage("OnSceneMagnifierFinish", other, SendMessageOptions.RequireReceiver);
				hintFlyInTile.target.gameObject.active			= false;
				hintFlyInTile = null;
			}
		}
		hintWait = Mathf.Max( 0, hintWait-1 );
	}
}
