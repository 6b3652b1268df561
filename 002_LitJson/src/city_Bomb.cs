/*
 * Runs the three-stage bomb-defusing puzzle: unscrewing the front plate, lining up the dial
 * sliders, then cutting wires in a fixed order. Progress is kept in SceneState under string keys:
 * the stage, each removed screw, each circle's chosen light and the last cut wire index.
 * OnSceneLoaded rebuilds the lookup tables from those keys, and UpdateDisplay redraws the whole
 * scene from them whenever they change. Input arrives through OnItemMagnifierHit,
 * OnGUIButtonClicked and the interactive-object enter and exit callbacks, while coroutines drive
 * the slider timing loop, the screw animations and the taunts shown on the tv. Cutting the last
 * wire records the defusal in the chapter state and loads the shed exterior scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
///////////////////////////////////////////////////////////////////////////////////////////////
// city_Bomb.cs
//
// This scene script handles the puzzle where you defuse the bomb
//
///////////////////////////////////////////////////////////////////////////////////////////////
public class city_Bomb : SceneRoot
{
	#region Enums
	/// <summary>
	/// Stages run in declaration order and are saved by name under CURRENT_STAGE; every handler
	/// here only moves the stage forward, from one stage to the next.
	/// </summary>
	private enum BombState
	{
		REMOVING_SCREWS = 0,
		TIMING_SLIDERS,
		CUTTING_WIRES
	};
	
	#endregion
	
	#region Constants
    /// <summary>
    /// Inventory item names; on load the closed multitool is swapped for the open one, and the
    /// screw and wire interactions expect the open one.
    /// </summary>
    private const string ARMOR_ITEM_NAME = "in_armor";
    private const string MULTI_TOOL_ITEM_NAME_CLOSE = "in_multitool_close";
    private const string MULTI_TOOL_ITEM_NAME_OPEN = "in_multitool_open";

    /// <summary>
    /// SceneState keys; SCREW_REMOVED and CIRCLE_POSITIONS_ are prefixes joined to a screw or
    /// circle object name, so renaming those objects in the scene orphans their saved values.
    /// </summary>
    private const string CURRENT_STAGE = "CURRENT_STAGE";
    private const string SCREW_REMOVED = "SCREW_REMOVED";
    private const string CIRCLE_POSITIONS_ = "CIRCLE_POSITIONS_";
    private const string LAST_CUT_WIRE = "LAST_CUT_WIERE";

    /// <summary>
    /// Each light button is named this prefix plus its index, e.g. light3; OnGUIButtonClicked
    /// parses the number back out and UpdateDisplay rebuilds the name to pick which light is lit.
    /// </summary>
    private const string LIGHT = "light";
    private const string DIALS_SUCCESS_ANIMATION = "dials_success";
    private const string TV_STATIC_LOOP = "tv_staticloop";
    private const string TV_FADE_IN = "tv_fadein";
    private const string TV_FADE_OUT = "tv_fadeout";
    private const string BOMB_VIDEO = "city_bombfail";

    private const string COMPLETED_PUZZLE_STRING = "It's completely dead now."; 
    
    private const float LOOP_CYCLE_TIME = 1.5f; //total time it takes for all the dial cycles to complete
    /// <summary>
    /// Number of beats in one dial cycle, each LOOP_CYCLE_TIME / 8 = 0.1875 seconds long; Update
    /// also divides a light index by it to turn that index into a fraction of the slider clip.
    /// </summary>
    private const int NUM_DOTS_FOR_LOOPER = 8;
	#endregion
	
	#region Inspector Variables
    public GameObject ArmorVisor;
    public List<GameObject> Screws;
    public GameObject FrontPlate;
    public GameObject FrontPanelTextPopup;
    public List<GameObject> ScrewTextPopups;
    public AudioClip ScrewRemovedSound;
    public AudioClip DoorOpenedSound;
    public List<AudioClip> UndertowTauntList = new List<AudioClip>();
    public AudioClip firstUndertowTaunt;
    public string firstUndertowTauntString;
    public GameObject DoorOpen;
    public GameObject Dials;
    public GameObject BigDialSlider;
    /// <summary>
    /// Paired by position: circleObjects[c] drives sliderObjects[c], so both lists need the same
    /// order.
    /// </summary>
    public List<GameObject> circleObjects;
    public List<GameObject> sliderObjects;
    /// <summary>
    /// UncutWires order is the cutting order; UncutWireGlows and CutWires are indexed the same way.
    /// </summary>
    public List<GameObject> UncutWires;
    public List<GameObject> UncutWireGlows;
    public List<GameObject> CutWires;
    public GameObject tv;
    public AudioClip lightClickedSound;
    public AudioSource sliderMovingSound;
    public AudioSource dialsLoopSound;
    public List<string> UndertowTauntString;
    public AudioClip dontCutWireTaunt;
    public string dontCutWireTauntString;
    public AudioClip CutWireSound;
    public AudioClip PuzzleVictorySound;
    public TextPopupButton wireTextPopUp;
    public TextPopupButton couldBeYouTextPopUp;
    public TextPopupButton wireDiagramTextPopUp;
	#endregion

	#region Private Variables
    /// <summary>
    /// Current puzzle stage, loaded from CURRENT_STAGE and saved back each time it advances.
    /// </summary>
    private BombState currentStage;

    private Dictionary<string, GameObject> screwsByName = new Dictionary<string, GameObject>();
    /// <summary>
    /// Chosen light index per circle name, -1 when none is chosen yet; 0 is the aligned position
    /// that areAllSlidersAligned looks for.
    /// </summary>
    private Dictionary<string, int> selectedLights = new Dictionary<string, int>();
    /// <summary>
    /// Per circle name, that circle's child light buttons keyed by button name.
    /// </summary>
    private Dictionary<string, Dictionary<string, GameObject>> allLights = new Dictionary<string, Dictionary<string, GameObject>>();
    private Dictionary<string, GameObject> sliderByTiedCircleName = new Dictionary<string, GameObject>();
    private Dictionary<string, int> wireNamesToIndexes = new Dictionary<string, int>(); //holds each wire and the corresponding index for the cut wire list, so we know which wire should be cut next
    /// <summary>
    /// Set per circle when a light is clicked, so Update lets that slider play on toward its new
    /// position instead of snapping to it.
    /// </summary>
    private Dictionary<string, bool> justChanged = new Dictionary<string, bool>();
    /// <summary>
    /// Index of the highest wire cut so far, -1 before any cut; the correct next wire is
    /// lastCutWire + 1.
    /// </summary>
    private int lastCutWire = -1;
    private bool playingTaunt = false;
    private bool playedCutWireTaunt = false;
    /// <summary>
    /// Guard so that repeated UpdateDisplay calls in the slider stage don't start duplicate timing
    /// loops.
    /// </summary>
    private bool isSliderCoRoutinePlaying = false;
    private bool isTauntingCoRoutinePlaying = false;
	#endregion
	
	#region Public Variables
	#endregion

	#region Sceneroot implementation
    /// <summary>
    /// Builds the lookup tables from the inspector lists and restores saved progress; this has to
    /// run before anything reads screwsByName, selectedLights, allLights or wireNamesToIndexes.
    /// </summary>
    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();
        
        if( InventoryManager.Instance.inventoryState.HasItem( MULTI_TOOL_ITEM_NAME_CLOSE ) )
        {
            //Make the multi tool always be open
            InventoryManager.Instance.RemoveItem( MULTI_TOOL_ITEM_NAME_CLOSE );
            InventoryManager.Instance.OnAddItem( MULTI_TOOL_ITEM_NAME_OPEN, false ); 
        }

		foreach (GameObject screwHit in Screws)
		{
			// Add throws on a second screw with the same name, so screw names must be unique.
			screwsByName.Add(screwHit.name, screwHit);
		}

        currentStage = SceneState.getValueAsEnum<BombState>(CURRENT_STAGE);

        for (int c = 0; c < circleObjects.Count; c++)
		{
			string currentCircleName = circleObjects[c].name;
			if( SceneState.hasKey( CIRCLE_POSITIONS_ + currentCircleName ))
			{
				// Restores the light picked on an earlier visit; -1 marks a circle with no pick,
				// which leaves all its lights hidden in UpdateDisplay and keeps
				// areAllSlidersAligned false.
				selectedLights[currentCircleName] = SceneState.getValueAsInt( CIRCLE_POSITIONS_ + currentCircleName );
			}
			else
			{
				selectedLights[currentCircleName] = -1;
			}
			
			allLights[currentCircleName] = new Dictionary<string, GameObject>();
            foreach (GUIButton lightsInCircle in circleObjects[c].GetComponentsInChildren<GUIButton>())
			{
				allLights[currentCircleName][lightsInCircle.name] = lightsInCircle.gameObject;
			}
			
			// Pairing by index needs sliderObjects to have an entry for every circle.
			sliderByTiedCircleName[currentCircleName] = sliderObjects[c];
		}
		
		for (int c = 0; c < UncutWires.Count; c++)
		{
			wireNamesToIndexes[UncutWires[c].name] = c;
		}
		
		if( SceneState.hasKey( LAST_CUT_WIRE ))
		{
			// Restoring the saved index lets UpdateDisplay redraw the wires that were already cut
			// as cut.
			lastCutWire = SceneState.getValueAsInt( LAST_CUT_WIRE );
		}
		else
		{
			lastCutWire = -1;
		}
		
		for (int c = 0; c < UncutWires.Count; c++)
		{
			// Wires take magnifier hits only in the cutting stage; sliderCoRoutine and
			// UpdateDisplay enable their colliders once that stage is reached.
			UncutWires[c].collider.enabled = (currentStage == BombState.CUTTING_WIRES);
		}
        
        // Preloads the failure video so OnWrongWireCut can play it straight away.
        Bootloader.Instance.precacheVideo(BOMB_VIDEO);
        
        MiniGame.Start( SceneManager.Instance.currentScene.ToString() );

        // UpdateDisplay runs from this coroutine rather than here, so the scene is first drawn a
        // frame after load.
        StartCoroutine( waitForInventoryManagerToBeSetUp() );
    }

    public override void OnSceneFadeInComplete()
    {
        base.OnSceneFadeInComplete();
        
        //Unlock character stuff when entering the bomb scene
        PersistentLogBook.Instance.Unlock( PersistentLogBook.Tab.Entry, 80 );
        
        // With the auto-complete cheat on and both items held, the items are taken and wires 0 to
        // 4 are cut in turn; each cutWire call saves and redraws, and the call that reaches the
        // last index in CutWires finishes the scene. Without both items the cheat falls back to a
        // hint.
        if( CheatSystem.Instance.AutoCompletePuzzles )
        {
            bool hasArmor = InventoryManager.Instance.HasItem( ARMOR_ITEM_NAME );
            bool hasMultiTool = InventoryManager.Instance.HasItem( MULTI_TOOL_ITEM_NAME_OPEN ) || InventoryManager.Instance.HasItem( MULTI_TOOL_ITEM_NAME_CLOSE );
            
            if( hasArmor && hasMultiTool )
            {
                currentStage = BombState.CUTTING_WIRES;
                if( InventoryManager.Instance.HasItem( MULTI_TOOL_ITEM_NAME_CLOSE ) )
                {
                    InventoryManager.Instance.RemoveItem( MULTI_TOOL_ITEM_NAME_CLOSE );
                }
                if( InventoryManager.Instance.HasItem( MULTI_TOOL_ITEM_NAME_OPEN ) )
                {
                    InventoryManager.Instance.RemoveItem( MULTI_TOOL_ITEM_NAME_OPEN );
                }
                InventoryManager.Instance.RemoveItem( ARMOR_ITEM_NAME );
                
                for( int i = 0; i < 5; ++i )
                {
                    cutWire( i );
                }
            }
            else
            {
                UseHint();
            }
        }
    }

    /// <summary>
    /// A missing armor item removes the visor prop; a missing armor or multitool shows one random
    /// line from NOT_ENOUGH_STUFF_STRINGS.
    /// </summary>
    private IEnumerator waitForInventoryManagerToBeSetUp()
    {
        // We need to wait for the InventoryManager to get all of the data it needs 
        // (which it needs in the start function)
        yield return null;

        bool hasArmor = InventoryManager.Instance.HasItem( ARMOR_ITEM_NAME );
        bool hasMultiTool = InventoryManager.Instance.HasItem( MULTI_TOOL_ITEM_NAME_OPEN ) || InventoryManager.Instance.HasItem( MULTI_TOOL_ITEM_NAME_CLOSE );
        if( !hasArmor )
        {
            Destroy( ArmorVisor );
        }
        
        if( !hasArmor || !hasMultiTool )
        {
            // Random.Range with int bounds excludes the upper bound, so any entry can be picked
            // and the index stays inside the array.
            HUD.Instance.DisplayPopupText( NOT_ENOUGH_STUFF_STRINGS[ UnityEngine.Random.Range( 0, NOT_ENOUGH_STUFF_STRINGS.Length ) ] );
        }

        UpdateDisplay();
    }
    
	#endregion

    #region Private Functions
    /// <summary>
    /// Popup lines picked at random; callers read their count through Length, so entries can be
    /// added or removed.
    /// </summary>
    private static string[] NOT_ENOUGH_STUFF_STRINGS = { "I don't want to even get near that without some protection.",
                                                        "I've heard bad things about bombs, perhaps if I had the right tools.",
                                                        "Where could I find something to open this up?",
                                                        "I wonder if this Island has a bomb squad?" };
    
    private static string[] WRONG_WIRE_STRINGS = { "Uh-oh.",
                                                   "Mommy!",
                                                   "This is going to hurt.",
                                                   "Duck and cover!" };
    
    private static string[] CORRECT_WIRE_STRINGS = { "Phew!",
                                                     "That was lucky!",
                                                     "... another wire, another day ...",
                                                     "I'm 1/5 closer to diffusing this bomb.",
                                                     "I guess that was the right wire." };

    /// <summary>
    /// Destroyed objects compare equal to null in Unity, so this returns true once each screw has
    /// been destroyed; an empty Screws list also yields true.
    /// </summary>
    private bool areAllScrewsRemoved()
    {
        foreach (GameObject currentScrew in Screws)
        {
            if (currentScrew != null)
            {
                return false;
            }
        }
        return true;
    }
    
    private static void destroyIfNotNull( GameObject toDestroy )
    {
        if( toDestroy != null )
        {
            Destroy( toDestroy );
        }
    }

    /// <summary>
    /// Removes every screw and its text popup, used once the front plate is off.
    /// </summary>
    private void destroyAllScrews()
    {
        foreach( GameObject screw in Screws)
        {
            destroyIfNotNull( screw );
        }

        foreach( GameObject screwTextPopup in ScrewTextPopups )
        {
            destroyIfNotNull( screwTextPopup );
        }
    }

    /// <summary>
    /// Rebuilds the scene from currentStage, selectedLights and lastCutWire, so it can be called on
    /// load and after any change; it also starts the stage's coroutines when they aren't running
    /// yet.
    /// </summary>
    private void UpdateDisplay()
    {
        // Glows are switched off first so none stays lit from a wire hovered earlier.
        foreach( GameObject uncutWiregGlow in UncutWireGlows )
        {
            uncutWiregGlow.active = false;
        }
        
        switch( currentStage )
        {
            case BombState.REMOVING_SCREWS:
                DoorOpen.SetActiveRecursively( false );
                foreach (GameObject screwHit in Screws)
                {
                    // Screws saved as removed on an earlier visit are destroyed, so only the
                    // remaining ones can be hit.
                    if( SceneState.hasKey( SCREW_REMOVED + screwHit.name ) )
                    {
                        destroyIfNotNull( screwHit );
                    }
                }
                foreach( GameObject cutWire in CutWires )
                {
                    cutWire.SetActiveRecursively( false );
                }
                foreach( GameObject uncutWire in UncutWires )
                {
                    uncutWire.collider.enabled = false;
                }
                // The tv and wire popups stay hidden until the front plate is off.
                tv.SetActiveRecursively( false );
                wireTextPopUp.gameObject.SetActiveRecursively( false );
                couldBeYouTextPopUp.gameObject.SetActiveRecursively( false );
                wireDiagramTextPopUp.gameObject.SetActiveRecursively( false );
                break;

            case BombState.TIMING_SLIDERS:
                destroyAllScrews();
                destroyIfNotNull( FrontPlate );
                destroyIfNotNull( FrontPanelTextPopup );
                    
                DoorOpen.SetActiveRecursively( true );
                foreach(GameObject circle in circleObjects)
                {
                    foreach(GameObject light in allLights[circle.name].Values)
                    {
                        // Only the light named LIGHT plus the saved index renders; a circle at -1
                        // looks for light-1, matches nothing and shows no light.
                        light.renderer.enabled = ( ( light.name == ( LIGHT + selectedLights[ circle.name ] ) ) );
                    }
                }
                foreach( GameObject cutWire in CutWires )
                {
                    cutWire.SetActiveRecursively( false );
                }
                if( !isSliderCoRoutinePlaying )
                {
                    // Started by name so OnHintUsed can stop it with StopCoroutine using the same
                    // string, because Unity's string overload only stops coroutines that were
                    // started by name.
                    StartCoroutine( "sliderCoRoutine" );
                }
                if( !isTauntingCoRoutinePlaying )
                {
                    StartCoroutine( handleUndertowRandomTaunting() );
                }
                // The loop volume follows the effects setting as it stands when this runs.
                dialsLoopSound.volume = SoundManager.Instance.GetEffectsVolume();
                dialsLoopSound.Play();
                foreach( GameObject uncutWire in UncutWires )
                {
                    uncutWire.collider.enabled = false;
                }
                tv.SetActiveRecursively( true );
                tv.audio.Play();
                wireTextPopUp.gameObject.SetActiveRecursively( false );
                couldBeYouTextPopUp.gameObject.SetActiveRecursively( true );
                wireDiagramTextPopUp.gameObject.SetActiveRecursively( true );
                break;

            case BombState.CUTTING_WIRES:
                destroyAllScrews();
                destroyIfNotNull( FrontPlate );
                destroyIfNotNull( FrontPanelTextPopup );

                DoorOpen.SetActiveRecursively( true );
                // With the sliders solved, every light is shown, the sliders are removed and the
                // dials play their success clip.
                foreach( Dictionary<string, GameObject> lightDict in allLights.Values )
                {
                    foreach( GameObject light in lightDict.Values )
                    {
                        light.renderer.enabled = true;
                    }
                }
                foreach( GameObject slider in sliderObjects )
                {
                    destroyIfNotNull( slider );
                }
                destroyIfNotNull( BigDialSlider );
                Dials.animation.Play( DIALS_SUCCESS_ANIMATION );
                // Wires up to lastCutWire show as cut. For example, lastCutWire 1 swaps wires 0
                // and 1 for their cut versions and leaves index 2 onward clickable; at -1 this
                // loop does nothing.
                for (int c = 0; c <= lastCutWire; c++)
                {
                    destroyIfNotNull( UncutWires[c] );
                    CutWires[c].SetActiveRecursively( true );
                }
                for (int c = lastCutWire + 1; c < CutWires.Count; c++)
                {
                    UncutWires[c].SetActiveRecursively( true );
                    UncutWires[c].collider.enabled = true;
                    CutWires[c].SetActiveRecursively( false );
                }
                if( !isTauntingCoRoutinePlaying )
                {
                    StartCoroutine( handleUndertowRandomTaunting() );
                }
                dialsLoopSound.Stop();
                tv.SetActiveRecursively( true );
                tv.audio.Play();
                wireTextPopUp.gameObject.SetActiveRecursively( true );
                couldBeYouTextPopUp.gameObject.SetActiveRecursively( true );
                wireDiagramTextPopUp.gameObject.SetActiveRecursively( true );
                
                PersistentLogBook.Instance.Unlock( PersistentLogBook.Tab.Entry, 91 );
                break;
        }
    }

    /// <summary>
    /// Handles magnifier hits on both screws and wires, told apart by which lookup holds the
    /// collider name.
    /// </summary>
    private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit)
    {
        if( screwsByName.ContainsKey( magnifierHit.colliderName ) )
		{
			GameObject screwHit = screwsByName[ magnifierHit.colliderName ];
			
			// A screw entry becomes null once destroyed, so a hit on a screw that is already
			// removed is ignored.
			if (screwHit != null) 
			{
				if (InventoryManager.Instance.HasItem(ARMOR_ITEM_NAME))
				{
					StartCoroutine( handleScrewAniamtion( screwHit.name ) );
				}
				else 
				{
					HUD.Instance.DisplayPopupText( "I don't want to even get near that without some protection." );
					InteractiveObject lockedScrewInteractiveData = screwHit.AddComponent<InteractiveObject>();
					lockedScrewInteractiveData.interactsWith = MULTI_TOOL_ITEM_NAME_OPEN;
					lockedScrewInteractiveData.destroyAfterInteraction = false;
				}
			}
		}

        if( wireNamesToIndexes.ContainsKey( magnifierHit.colliderName ) )
        {
            int hitWireIndex = wireNamesToIndexes[ magnifierHit.colliderName ];

            // Only the wire right after the last cut one is correct: with lastCutWire 1, a hit on
            // index 2 cuts it, while a hit on any other index plays the failure.
            if( hitWireIndex != lastCutWire + 1 )
            {
                StartCoroutine( OnWrongWireCut( hitWireIndex ) );
            } 
            else
            {
                cutWire( hitWireIndex );
            }
        }
    }

    /// <summary>
    /// Shows the wire as cut, plays the failure video, then puts the wire back uncut; lastCutWire
    /// is not changed and nothing is saved, so the puzzle resumes where it was.
    /// </summary>
    private IEnumerator OnWrongWireCut( int hitWireIndex )
    {
        CutWires[ hitWireIndex ].SetActiveRecursively( true );
        UncutWires[ hitWireIndex ].SetActiveRecursively( false );
        
        int randomIndex = UnityEngine.Random.Range( 0, WRONG_WIRE_STRINGS.Length );
        HUD.Instance.DisplayPopupText( WRONG_WIRE_STRINGS[ randomIndex ] );

        yield return new WaitForSeconds( 1.0f );
        // Yielding on the nested coroutine holds the rest of this method until the video has
        // finished.
        yield return StartCoroutine( Bootloader.Instance.playPrecachedVideo( false, null ) );
        yield return new WaitForSeconds( 0.1f );

        // The precached video is released here, after it has played, and precached again for the
        // next wrong cut.
        Bootloader.Instance.deletePrecahcedVideo( false );
        Bootloader.Instance.precacheVideo( BOMB_VIDEO );

        // A fresh InteractiveObject is added so the restored wire accepts the open multitool
        // again.
        InteractiveObject newInteractiveObjectScript = UncutWires[ hitWireIndex ].AddComponent<InteractiveObject>();
        newInteractiveObjectScript.interactsWith = MULTI_TOOL_ITEM_NAME_OPEN;
        newInteractiveObjectScript.destroyAfterInteraction = false;
        CutWires[ hitWireIndex ].SetActiveRecursively( false );
        UncutWires[ hitWireIndex ].SetActiveRecursively( true );
    }
    
    /// <summary>
    /// Sets lastCutWire to the given index, saves it and redraws, then finishes the scene once the
    /// last index in CutWires is cut; callers normally pass lastCutWire + 1, which keeps the cuts
    /// in order.
    /// </summary>
    private void cutWire( int hitWireIndex )
    {
        int randomIndex = UnityEngine.Random.Range( 0, CORRECT_WIRE_STRINGS.Length );
        HUD.Instance.DisplayPopupText( CORRECT_WIRE_STRINGS[ randomIndex ] );

        lastCutWire = hitWireIndex;
        SceneState.AddObject( LAST_CUT_WIRE, lastCutWire.ToString() );
        UpdateDisplay();
        AudioSource.PlayClipAtPoint( CutWireSound, Vector3.zero );

		// When the second-to-last wire is cut, the last wire's InteractiveObject is set to be
		// removed after use; with five wires this runs after index 3 and marks wire 4.
		if( ( lastCutWire == CutWires.Count - 2 ) )
		{
			//Destroy the last Wires interactive item
			UncutWires[ lastCutWire + 1 ].GetComponent<InteractiveObject>().destroyAfterInteraction = true;
		}

        // Reaching the last index completes the puzzle: the chapter-level DEFUSED_BOMB flag is
        // set, the armor and open multitool are taken, and the shed exterior scene is loaded.
        if( lastCutWire == CutWires.Count - 1 )
        {
            //You did it!!!!!
            HUD.Instance.DisplayPopupText( COMPLETED_PUZZLE_STRING );
            Chapter5.GetChapterSceneState().AddObject( "DEFUSED_BOMB", "Y" );
            AudioSource.PlayClipAtPoint( PuzzleVictorySound, Vector3.zero );
            InventoryManager.Instance.RemoveItem( ARMOR_ITEM_NAME );
            OnCompleteScene();

            MiniGame.Complete( SceneManager.Instance.currentScene.ToString() );

            //Unlock a logbook objective
            PersistentLogBook.Instance.Unlock( PersistentLogBook.Tab.Objectives, 37 );

            if( InventoryManager.Instance.HasItem( MULTI_TOOL_ITEM_NAME_OPEN ) )
            {
                InventoryManager.Instance.RemoveItem( MULTI_TOOL_ITEM_NAME_OPEN );
            }
            SceneManager.Instance.OnLoadScene( Scene.city_ShedExterior, false, true, true );
        }
    }

    /// <summary>
    /// Plays the warning taunt the first time the open multitool enters an interactive object
    /// during the cutting stage while no taunt is playing; the flag isn't saved, so the taunt can
    /// play again on a later visit. Hovering a wire lights only that wire's glow.
    /// </summary>
    private void OnInteractiveObjectEnter(ItemMagnifier.ItemMagnifierHit magnifierHit)
    {
        if( ( magnifierHit.item.name == MULTI_TOOL_ITEM_NAME_OPEN ) && ( currentStage == BombState.CUTTING_WIRES ) && !playedCutWireTaunt && !playingTaunt )
        {
            playStartCutWiresUndertowTaunt();
            playedCutWireTaunt = true;
        }
        
        if( wireNamesToIndexes.ContainsKey( magnifierHit.colliderName ) )
        {
            int hitWireIndex = wireNamesToIndexes[ magnifierHit.colliderName ];
            foreach( GameObject uncutWiregGlow in UncutWireGlows )
            {
                uncutWiregGlow.active = false;
            }                
            
            UncutWireGlows[ hitWireIndex ].active = true;
        }
    }

    private void OnInteractiveObjectExit(ItemMagnifier.ItemMagnifierHit magnifierHit)
    {
        if( wireNamesToIndexes.ContainsKey( magnifierHit.colliderName ) )
        {
            int hitWireIndex = wireNamesToIndexes[ magnifierHit.colliderName ];
            UncutWireGlows[ hitWireIndex ].active = false;
        } 
    }

    /// <summary>
    /// Plays the screw's removal animation if it has one, records the removal, and moves to the
    /// slider stage when that was the last screw.
    /// </summary>
    private IEnumerator handleScrewAniamtion( string screwHitName )
    {
        GameObject screwHit = screwsByName[ screwHitName ];
        
        Animation screwAnimation = screwHit.animation;
        
        AudioSource.PlayClipAtPoint( ScrewRemovedSound, Vector3.zero );

        if ( screwAnimation != null) 
        {
            screwAnimation.Play();
            // Waits for the clip's length so the screw is destroyed only after its animation ends.
            yield return new WaitForSeconds( screwAnimation.clip.length );
        }
        else 
        {
            yield return null;
        }

        SceneState.AddObject( SCREW_REMOVED + screwHit.name, "Y" );
        // DestroyImmediate makes the reference compare as null straight away, which the
        // areAllScrewsRemoved check below relies on; a deferred Destroy would still count this
        // screw.
        DestroyImmediate(screwHit);

        if( areAllScrewsRemoved() )
        {
            currentStage = BombState.TIMING_SLIDERS;
            SceneState.AddObject( CURRENT_STAGE, currentStage.ToString() );
            UpdateDisplay();
            playFirstUndertowTaunt();
        }
    }
    
    /// <summary>
    /// Counts the circles sitting on light 0; sliderCoRoutine uses it to raise the slider sound as
    /// more circles line up.
    /// </summary>
    private int countCorrectSliders()
    {
        int value = 0;
        
        foreach( int sliderValue in selectedLights.Values )
        {
            if( sliderValue == 0 )
            {
                value += 1;
            }
        }
        
        return value;
    }
    
    /// <summary>
    /// True only when every circle's selected light is 0; an unset circle holds -1 and keeps this
    /// false.
    /// </summary>
    private bool areAllSlidersAligned()
    {
        foreach( int sliderValue in selectedLights.Values )
        {
            if( sliderValue != 0 )
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Steps an eight-beat loop timed to the Dials animation, keeps each slider animation present
    /// but frozen for Update to position, and moves to the wire stage once the sliders stay
    /// aligned.
    /// </summary>
    private IEnumerator sliderCoRoutine()
    {
        isSliderCoRoutinePlaying = true;
        Dials.animation.Play();
        bool didFirstCycleWithPuzzleComplete = false;
        int i = -1;
        BigDialSlider.animation.Play();
        foreach( KeyValuePair<string, GameObject> circleNameToSlider in sliderByTiedCircleName )
        {
            justChanged[circleNameToSlider.Key] = false;
        }
        while( true )
        {
            // i runs from 0 through 7 and wraps; starting at -1 makes the first beat 0.
            i = ( i + 1 ) % NUM_DOTS_FOR_LOOPER;
            if (i == 0)
            {
                //Starting a new cycle, redo the sound
                sliderMovingSound.volume = SoundManager.Instance.GetEffectsVolume() * ( 0.6f + countCorrectSliders() * 0.1f );
                sliderMovingSound.Play();
            }
            
            foreach( KeyValuePair<string, GameObject> circleNameToSlider in sliderByTiedCircleName )
            {
                // Speed 0 holds each slider still so that Update can set its time directly every
                // frame.
                if( !circleNameToSlider.Value.animation.isPlaying )
                {                    
                    circleNameToSlider.Value.animation.Play();
                    circleNameToSlider.Value.animation[ circleNameToSlider.Value.animation.clip.name ].speed = 0.0f;
                }
            }
            
            // Alignment is checked only on beat 2. The first aligned check is only noted, and the
            // next beat-2 check that finds everything aligned, at least one full cycle later, ends
            // the stage.
            if( ( i == 2 ) && ( areAllSlidersAligned() ) )
            {
                if( !didFirstCycleWithPuzzleComplete )
                {
                    //we're on the bar that starts when the player usa\ally ends it, skip the first one we hit
                    didFirstCycleWithPuzzleComplete = true;
                }
                else
                {
                    //Time to move on to the next stage
                    currentStage = BombState.CUTTING_WIRES;
                    SceneState.AddObject( CURRENT_STAGE, currentStage.ToString() );
                    UpdateDisplay();
                    
                    for (int wireIndex =0; wireIndex<UncutWires.Count; ++wireIndex)
                    {
                        UncutWires[wireIndex].collider.enabled = true;
                    }
                    yield break;
                }
            }

			// Sleeps until the next beat boundary of the Dials clip. With beats of 1.5 / 8 =
			// 0.1875 s and the clip at 0.5 s, the remainder is 0.125, so the wait is 0.1875 -
			// 0.125 + 0.01 = 0.0725 s.
			float waitLength = LOOP_CYCLE_TIME/ NUM_DOTS_FOR_LOOPER;
            float elapsedTime = Dials.animation[Dials.animation.clip.name].time % waitLength;
			yield return new WaitForSeconds( waitLength - elapsedTime + 0.01f);// using 0.01 to make sure that there is enough time to be a few milliseconds off
        }
    }
    
    /// <summary>
    /// Each frame in the slider stage, sets every slider's animation time from the Dials clip and
    /// its circle's chosen light, so each slider moves in step with the dials but shifted by that
    /// light.
    /// </summary>
    public void Update()
    {
        if( currentStage != BombState.TIMING_SLIDERS )
        {
            return;
        }
        
        foreach( KeyValuePair<string, GameObject> circleNameToSlider in sliderByTiedCircleName )
        {
            if( circleNameToSlider.Value.animation.isPlaying )
            {
                if( selectedLights[circleNameToSlider.Key] >= 0 )
                {
		            // newTime is the Dials normalized time doubled, minus the light index over 8,
		            // wrapped into 0 to 1; doubling makes each slider sweep twice per Dials cycle.
		            // With Dials at 0.3 and light 2, 0.6 - 0.25 + 1 = 1.35 wraps to 0.35, and the
		            // added 1 keeps the sum positive before the modulo.
		            float newTime = ( ( ( Dials.animation[Dials.animation.clip.name].normalizedTime * 2 ) - ( (float)selectedLights[circleNameToSlider.Key] / (float)NUM_DOTS_FOR_LOOPER ) + 1.0f ) % 1.0f );
		                               
		            if( justChanged[circleNameToSlider.Key] )
		            {
		                // After a click, if either the target time or the slider's current time
		                // lies inside (0, 4/9), the slider plays forward at normal speed and
		                // justChanged stays set; it snaps to the target only once both are outside
		                // that window.
		                if( ( ( newTime < 4.0f / 9.0f ) && ( newTime > 0.0f ) ) || 
		                    ( ( circleNameToSlider.Value.animation[ circleNameToSlider.Value.animation.clip.name ].normalizedTime < 4.0f / 9.0f) && ( circleNameToSlider.Value.animation[ circleNameToSlider.Value.animation.clip.name ].normalizedTime > 0.0f ) ) )
		                {
                            circleNameToSlider.Value.animation[ circleNameToSlider.Value.animation.clip.name ].speed = 1.0f;
		                    continue;
		                }
		            }
		                
		            circleNameToSlider.Value.animation[ circleNameToSlider.Value.animation.clip.name ].normalizedTime = newTime;
                    circleNameToSlider.Value.animation[ circleNameToSlider.Value.animation.clip.name ].speed = 0.0f;
		            justChanged[circleNameToSlider.Key] = false;
                }
            }
        }
    }
    
    /// <summary>
    /// Clicking a light makes it the circle's choice. The circle key is the button's parent name,
    /// and the index is parsed from the button name after LIGHT, so light3 gives 3; int.Parse
    /// throws if no number follows there.
    /// </summary>
    private void OnGUIButtonClicked( GUIButton buttonClicked )
	{
		string circleNumber = buttonClicked.transform.parent.name;
		string lightName = buttonClicked.name;
		int lightIndex = int.Parse( lightName.Substring( LIGHT.Length ) );
		
		// Flags the circle so Update animates its slider toward the new position.
		justChanged[circleNumber] = true;
		SceneState.AddObject( CIRCLE_POSITIONS_ + circleNumber, lightIndex.ToString());
		selectedLights[circleNumber] = lightIndex;
	
        AudioSource.PlayClipAtPoint( lightClickedSound, Vector3.zero );
        UpdateDisplay();
    }
    
    private void playFirstUndertowTaunt()
    {
        PersistentLogBook.Instance.Unlock( PersistentLogBook.Tab.Character, 8 );
        StartCoroutine( handleUndertowTaunt( firstUndertowTaunt, firstUndertowTauntString ) );
    }
    
    /// <summary>
    /// Runs for the rest of the scene: a first wait of 10 to 15 seconds, then a random taunt every
    /// 25 to 30 seconds, polling every 5 seconds while another taunt is still playing.
    /// </summary>
    private IEnumerator handleUndertowRandomTaunting()
    {
        isTauntingCoRoutinePlaying = true;
        
        yield return new WaitForSeconds( UnityEngine.Random.Range(10.0f, 15.0f ) );
        
        while( true )
        {
            while( playingTaunt )
            {
                yield return new WaitForSeconds( 5.0f );
            }
            
            int selectedTaunt = UnityEngine.Random.Range(0, UndertowTauntList.Count);
            // UndertowTauntString is read with the same index, so it must line up entry for entry
            // with UndertowTauntList.
            StartCoroutine( handleUndertowTaunt( UndertowTauntList[ selectedTaunt ], UndertowTauntString[ selectedTaunt ] ) );
            
            yield return new WaitForSeconds( UnityEngine.Random.Range(25.0f, 30.0f ) );
        }
    }
    
    private void playStartCutWiresUndertowTaunt()
    {
        StartCoroutine( handleUndertowTaunt( dontCutWireTaunt, dontCutWireTauntString ) );
    }
    
    /// <summary>
    /// Fades the tv in, plays the clip, fades out and returns to static; playingTaunt stays set for
    /// the whole run, so the other taunt paths wait or skip meanwhile. The popup text shows only
    /// when the language isn't English.
    /// </summary>
    private IEnumerator handleUndertowTaunt( AudioClip tauntSound, string popupMessageToDisplay )
    {
        playingTaunt = true;
        
        Animation tvAnimation = tv.animation;
        
        tvAnimation.Play( TV_FADE_IN );
        yield return new WaitForSeconds( tvAnimation[TV_FADE_IN].length );
        AudioSource.PlayClipAtPoint( tauntSound, Vector3.zero );
        if (LanguageManager.Instance.CurrentLanguage != SystemLanguage.English) 
        {
            HUD.Instance.DisplayPopupText( popupMessageToDisplay );
        }
		yield return new WaitForSeconds( tauntSound.length );
        tvAnimation.Play( TV_FADE_OUT );
        yield return new WaitForSeconds( tvAnimation[TV_FADE_OUT].length );
        tvAnimation.Play( TV_STATIC_LOOP );
        playingTaunt = false;
    }
    #endregion

	#region SceneLogic
    
    /// <summary>
    /// Hints go in priority order: missing items first, then a nudge in the screw stage; in the
    /// slider stage the hint stops sliderCoRoutine and jumps to the wire stage, and in the wire
    /// stage it cuts the next wire. DecHint is called only for those two skips, and every branch
    /// reports the hint as used.
    /// </summary>
    protected override bool OnHintUsed()
    {
        bool didActuallyUseHint = false;
        
        bool hasArmor = InventoryManager.Instance.HasItem( ARMOR_ITEM_NAME );
        bool hasMultiTool = InventoryManager.Instance.HasItem( MULTI_TOOL_ITEM_NAME_OPEN ) || InventoryManager.Instance.HasItem( MULTI_TOOL_ITEM_NAME_CLOSE );
        
        if( !hasArmor || !hasMultiTool )
        {
            HUD.Instance.DisplayPopupText( "I need to find a tool, and some wearable protection." );
            didActuallyUseHint = true;
        }
        else if( currentStage == BombState.REMOVING_SCREWS )
        {
            HUD.Instance.DisplayPopupText( "The door is closed, but I have a tool that can open it." );
            didActuallyUseHint = true;
        }
        else if( currentStage == BombState.TIMING_SLIDERS )
        {
            StopCoroutine( "sliderCoRoutine" );
            currentStage = BombState.CUTTING_WIRES;
            SceneState.AddObject( CURRENT_STAGE, currentStage.ToString() );
            UpdateDisplay();
            HUD.Instance.DecHint();
            didActuallyUseHint = true;
        }
        else if( currentStage == BombState.CUTTING_WIRES )
        {
            // Cuts lastCutWire + 1, the same wire a correct hit would cut, so repeated hints
            // finish the puzzle.
            cutWire( lastCutWire + 1 );
            HUD.Instance.DecHint();
            didActuallyUseHint = true;
        }
        
        return didActuallyUseHint;        
    }
    
    protected override bool HasHints()
    {
        return true;
    }
    
    #endregion
}
