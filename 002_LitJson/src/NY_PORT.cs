/*
 * Controls the port scene through two enums kept in the scene's SceneState: a progress state that
 * moves forward through the puzzle and a hatch state the player can toggle. Events arrive from
 * buttons, the item magnifier, flying collectibles and messages sent to the component. Each
 * handler changes state, calls UpdateDisplay to show and hide objects to match, and calls
 * serialize to save. OnSceneLoaded must run first because it sets the fields the other handlers
 * read. Update and a few coroutines show a zoom and pan tutorial the first time the player zooms.
 */
using UnityEngine;
using System.Collections;

public class NY_Port : MonoBehaviour
{
    /// <summary>
    /// Steps are in play order. OnFindAndSeekFinishedLoading compares them with &gt;=, so inserting
    /// a step in the middle changes which states count as past the drill.
    /// </summary>
    private enum NY_PortState
    {
        DoingFindAndSeek, 
        PostFindAndSeek,  
        DrillCollected,    
        OpenCrate,
        RetrievedBioCoil,
        DoorOpen,
        Completed         
    }

    /// <summary>
    /// Kept apart from progress because the hatch opens and closes freely. The Installed pair
    /// records that the coil is in place.
    /// </summary>
    private enum BioCoilHatchState
    {
        Closed,
        Open,
        BioCoilInstalledOpen,
        BioCoilInstalledClosed
    }

    /// <summary>
    /// Keys in the scene's SceneState. serialize writes enum member names under them, so renaming a
    /// member changes what is saved.
    /// </summary>
    private const string NY_PORT_OVERALL_STATE = "NY_PORT_OVERALL_STATE";
    private const string BIO_COIL_HATCH_STATE = "BIO_COIL_HATCH_STATE";

    private SceneState ourSceneState;
    private NY_PortState currentState;
    private BioCoilHatchState bioCoilState;

    public VignetteShowButton crateVignetteShowButton;
    
    public GameObject DrillToCollect;
    public GameObject doorway;
    public GameObject doorwayShimmer;

    private ParticleSystem doorwayShimmerParticles;

    public GameObject bioCoilHatchClosed;
    public GameObject bioCoilHatchOpen;
    public GameObject subBioCoil;

    public GameObject crateLidClosed;
    public GameObject crateLidOpen;
    public GameObject crateBioCoil;

    public GameObject escapePod;

	public ParticleSystem biocoilPulse;


	public AudioClip biocoilInstall,
					 escapePodLift;

    private TextPopupButton lidTextPopUp;
    #region Tutorials
    /// <summary>
    /// startingOrthoSize is the camera size captured at load, and Update measures zoom from it. The
    /// two flags make each zoom tutorial step fire only once.
    /// </summary>
    private float previousOrthoSize;
    private float startingOrthoSize;
    private const float ZOOM_IN_THRESHOLD = 100;
    private const float ZOOM_OUT_THRESHOLD = 10;
    private bool hasZoomedIn = false,
            hasZoomedOut = false;
    #endregion
    
    public void OnFindAndSeekFinishedLoading()
    {      
        // On a revisit, a drill already collected (DrillCollected or any later state) is removed.
        // A drill still waiting to be picked up gets the collider and collectible component that
        // FindAndSeekFinished would have added.
        if ( currentState >= NY_PortState.DrillCollected )
        {
            Destroy(DrillToCollect);
        }
        else if ( currentState == NY_PortState.PostFindAndSeek )
        {
            DrillToCollect.AddComponent< MeshCollider >();
            DrillToCollect.AddComponent<CollectibleInventoryItem>();
        }
    }

    private void OnSceneLoaded()
    {
        if (DrillToCollect == null)
        {
            Debug.LogError("NY_Port doesn't have the drill added");
            return;
        }
                
        // The scene state is looked up by the current scene's name. The saved values restore both
        // progress and hatch position.
        ourSceneState = StateManager.Instance.GetScene( SceneManager.Instance.currentScene.ToString() );

        currentState = ( NY_PortState) ourSceneState.getValueAsEnum< NY_PortState >( NY_PORT_OVERALL_STATE );
        bioCoilState = ( BioCoilHatchState )ourSceneState.getValueAsEnum<BioCoilHatchState>( BIO_COIL_HATCH_STATE );

        doorwayShimmerParticles = doorwayShimmer.GetComponent<ParticleSystem>();
        doorwayShimmerParticles.Stop();

        lidTextPopUp = bioCoilHatchClosed.GetComponent<TextPopupButton>();

        UpdateDisplay();
        startingOrthoSize = CameraZoomer.Instance.GetOrthoSize( );
    }

    private void OnSceneFadeInComplete()
    {
        HUD.Instance.SetSpecialMessage( string.Empty );

        UpdateDisplay();
        // The pulse hint shows only while the hatch is closed with no coil installed.
        if ( bioCoilState == BioCoilHatchState.Closed)
        {
            biocoilPulse.renderer.enabled = true;
        }
        else
        {
            biocoilPulse.renderer.enabled = false;
        }

        StartCoroutine(DelayZoomInTutorial());
    }

    private void Update()
    {
        // Without a zoomer nothing can be measured, so the component turns itself off instead of
        // failing every frame.
        if (CameraZoomer.Instance == null)
        {
            enabled = false;
            return;
        }
        float orthoSize = CameraZoomer.Instance.GetOrthoSize();
        if ( !hasZoomedIn )
        {
            // A smaller orthographic size means zoomed in. For example, starting at 400, a size of
            // 290 gives 110, which is over the threshold. StartCoroutine runs OnZoomedIn up to its
            // first yield at once, so hasZoomedIn is set in the same frame and the coroutine
            // starts only once.
            if ( ( startingOrthoSize - orthoSize ) > ZOOM_IN_THRESHOLD )
            {
                StartCoroutine(OnZoomedIn());
            }
        }
        else if (!hasZoomedOut)
        {
            // The zoom counts as back out when the size is within 10 of the start, for example 395
            // against 400.
            if( Mathf.Abs( ( startingOrthoSize - orthoSize ) ) < ZOOM_OUT_THRESHOLD )
            {
                OnZoomedOut();
            }
        }
        
    }

    private System.Collections.IEnumerator DelayZoomInTutorial()
    {
        yield return new WaitForSeconds(4.0f);
        // After four seconds, the zoom-in gesture appears only if the player has not already
        // zoomed.
        if (!hasZoomedIn )
        {
            GestureStacker.Transition(GestureType.Zoom_In);
        }
    }

    private System.Collections.IEnumerator OnZoomedIn()
    {
        hasZoomedIn = true;
        GestureStacker.Transition(GestureType.Pan);
        // The pan gesture shows at once. The zoom-out prompt follows ten seconds later unless the
        // player has already zoomed back out.
        yield return new WaitForSeconds(10.0f);
        if ( !hasZoomedOut )
        {
            GestureStacker.Transition(GestureType.Zoom_Out);
        }        
    }

    public void OnShowMiddleBar()
    {
        StartCoroutine( IOnShowMiddleBar() );
    }

    private System.Collections.IEnumerator IOnShowMiddleBar()
    {
        yield return new WaitForSeconds( 0.5f );
        // Shows the list-item gesture, then six seconds later the collect gesture.
        GestureStacker.Transition( GestureType.List_Item );
        yield return new WaitForSeconds( 6.0f );
        GestureStacker.Transition( GestureType.Item_Collect );
    }

    private void OnZoomedOut()
    {
        hasZoomedOut = true;
        GestureStacker.Transition( GestureType.Open_Inventory );
    }

    private void UpdateDisplay()
    {
        // Each case sets every object it touches, so the method can be called again on load or
        // after any change. Once the coil is installed, the lid popup is disabled.
        switch( bioCoilState )
        {
            case BioCoilHatchState.Closed:
                bioCoilHatchClosed.active = true;
                bioCoilHatchOpen.active = false;
                subBioCoil.active = false;
                lidTextPopUp.disabled = false;
                break;
            case BioCoilHatchState.Open:
                bioCoilHatchClosed.active = false;
                bioCoilHatchOpen.active = true;
                subBioCoil.active = false;
                lidTextPopUp.disabled = false;
                break;
            case BioCoilHatchState.BioCoilInstalledClosed:
                bioCoilHatchClosed.active = true;
                bioCoilHatchOpen.active = false;
                subBioCoil.active = true;
                lidTextPopUp.disabled = true;
                break;
            case BioCoilHatchState.BioCoilInstalledOpen:
                bioCoilHatchClosed.active = false;
                bioCoilHatchOpen.active = true;
                subBioCoil.active = true;
                lidTextPopUp.disabled = true;
                break;
            default:
                Debug.LogError("Somehow this.bioCoilState got set to an illegal value: " + bioCoilState );
                break;
        }

        // Completed has no case, so the objects keep whatever the previous state showed while the
        // scene unloads.
        switch( currentState )
        {
            case NY_PortState.DoingFindAndSeek:
                doorway.active = false;
                doorwayShimmerParticles.Stop();
                crateLidClosed.SetActiveRecursively( true );
                crateLidOpen.active = false;
                crateBioCoil.active = false;
                HUD.Instance.SetSpecialMessage( string.Empty );

                break;
            case NY_PortState.PostFindAndSeek:
                doorway.active = false;
                doorwayShimmerParticles.Stop();
                crateLidClosed.SetActiveRecursively( true );
                crateLidOpen.active = false;
                crateBioCoil.active = false;
                HUD.Instance.SetSpecialMessage( "Now, collect the drill" );
                // Points the forced hint at the drill. CollectibleInventoryItemFlyStarted clears
                // it once the drill starts flying.
                HUD.Instance.SetForceHintObject( DrillToCollect.GetComponent<CollectibleInventoryItem>() );

                break;
            case NY_PortState.DrillCollected:
                doorway.active = false;
                doorwayShimmerParticles.Stop();
                crateLidClosed.SetActiveRecursively( true );
                crateLidOpen.active = false;
                crateBioCoil.active = false;
                HUD.Instance.DisableMiniGamePanel();
                HUD.Instance.SetSpecialMessage( string.Empty );
                break;
            case NY_PortState.OpenCrate:
                doorway.active = false;
                doorwayShimmerParticles.Stop();
                crateLidClosed.SetActiveRecursively( false );
				HUD.Instance.DisableMiniGamePanel();
                crateLidOpen.active = true;
                crateBioCoil.active = true;
                HUD.Instance.SetSpecialMessage( string.Empty );
                break;
            case NY_PortState.RetrievedBioCoil:
                doorway.active = false;
                doorwayShimmerParticles.Stop();
                crateLidClosed.SetActiveRecursively( false );
                HUD.Instance.DisableMiniGamePanel();
                crateLidOpen.active = true;
                crateBioCoil.active = false;
                HUD.Instance.SetSpecialMessage( string.Empty );
                break;
            case NY_PortState.DoorOpen:
                doorway.active = true;
                doorwayShimmerParticles.Play(); 
                crateLidClosed.SetActiveRecursively( false );
                HUD.Instance.DisableMiniGamePanel();
                crateLidOpen.active = true;
                crateBioCoil.active = false;
                HUD.Instance.SetSpecialMessage( string.Empty );
					
				// BIOCOOIL SOUND HERE
				AudioSource.PlayClipAtPoint( biocoilInstall, Vector3.zero );
                break;
        }
    }

    private IEnumerator leaveScene()
    {
		AudioSource.PlayClipAtPoint( escapePodLift, Vector3.zero );
		
        // Closes the hatch over the installed coil and saves before the pod animation, so the
        // stored state is already final when the next scene loads one second later.
        bioCoilState = BioCoilHatchState.BioCoilInstalledClosed;
        UpdateDisplay();
        serialize();
        escapePod.animation.Play();
        yield return new WaitForSeconds(1.0f);

        SceneManager.Instance.OnLoadScene( Scene.sub_Lounge, false, true, true );
    }

    public void OnGUIButtonClicked( GUIButton buttonClicked )
    {        
        bool buttonWasPressed = false;

        // A click toggles the hatch only when it hits the button of the hatch object currently
        // shown. The pulse hint is hidden while the empty hatch is open.
        switch( bioCoilState )
        {
            case BioCoilHatchState.Closed:
                if( buttonClicked == bioCoilHatchClosed.GetComponent<GUIButton>() )
                {
                    bioCoilState = BioCoilHatchState.Open;
                    buttonWasPressed = true;
					biocoilPulse.renderer.enabled = false;
                }
                break;
            case BioCoilHatchState.Open:
                if( buttonClicked == bioCoilHatchOpen.GetComponent<GUIButton>() )
                {
                    bioCoilState = BioCoilHatchState.Closed;
					biocoilPulse.renderer.enabled = true;
                    buttonWasPressed = true;
                }
                break;
            case BioCoilHatchState.BioCoilInstalledClosed:
                if( buttonClicked == bioCoilHatchClosed.GetComponent<GUIButton>() )
                {
                    bioCoilState = BioCoilHatchState.BioCoilInstalledOpen;
                    buttonWasPressed = true;
                }
                break;
            case BioCoilHatchState.BioCoilInstalledOpen:
                if ( buttonClicked == bioCoilHatchOpen.GetComponent<GUIButton>() ) 
                {
                    bioCoilState = BioCoilHatchState.BioCoilInstalledClosed;
                    buttonWasPressed = true;
                }
                break;
            default:
                Debug.LogError("Somehow this.bioCoilState got set to an illegal value: " + bioCoilState );
                break;
        }

        if ( buttonWasPressed )
        {
            UpdateDisplay();
            serialize();
        }
        
        // The door is matched by name. Setting Completed first means a second click cannot start
        // another leaveScene, since the check requires DoorOpen.
        if( currentState == NY_PortState.DoorOpen && ( ( buttonClicked.name == doorway.name ) ) )
        {
            currentState = NY_PortState.Completed;
            StartCoroutine(leaveScene());
        }
    }

    private void FindAndSeekFinished()
    {
        // The guard keeps a repeated finish notice from adding a second collider and collectible.
        if( currentState == NY_PortState.DoingFindAndSeek )
        {
            currentState = NY_PortState.PostFindAndSeek;
            DrillToCollect.AddComponent<MeshCollider>();
            DrillToCollect.AddComponent<CollectibleInventoryItem>();

            UpdateDisplay();
            serialize();
        }
    }

    public void OnBoxOpened()
    {
        currentState = NY_PortState.OpenCrate;
        UpdateDisplay();
        serialize();
    }

    public void OnItemMagnifierHit( ItemMagnifier.ItemMagnifierHit magnifierHit )
    {
        // The coil installs only when an item whose name starts with in_BioCoil hits the open
        // hatch's collider. The hit moves both states at once and removes the coil from the
        // inventory.
        if( ( magnifierHit.item != null ) && 
            ( magnifierHit.item.name.StartsWith( "in_BioCoil" ) ) && 
            ( bioCoilState == BioCoilHatchState.Open ) && 
            ( magnifierHit.colliderName == bioCoilHatchOpen.name ) )
        {
            bioCoilState = BioCoilHatchState.BioCoilInstalledOpen;
            currentState = NY_PortState.DoorOpen;

            InventoryManager.Instance.RemoveItem( "in_BioCoil", true );
			biocoilPulse.renderer.enabled = false;
            HUD.Instance.DisplayPopupText( "I'll need to get underway.");

            serialize();
            UpdateDisplay();
        }
    }

    public void OnBioCoilCollected()
    {
        AudioSource.PlayClipAtPoint( Resources.Load("Sounds/Effects/puz_victory") as AudioClip, Vector3.zero );
        currentState = NY_PortState.RetrievedBioCoil;
        UpdateDisplay();
        serialize();
    }
    
    private void CollectibleInventoryItemFlyStarted( SceneObject itemClicked )
    {
        if( itemClicked.gameObject == DrillToCollect )
        {
            HUD.Instance.SetForceHintObject( null );
        }
    }

    public void OnFlyFinished( GameObject obj )
    {
        // Every finished flight shows the hint gesture. Only the drill's arrival advances progress
        // and adds the combine gesture.
        if( Bootloader.Instance.IsTablet() )
        {
            GestureStacker.Transition(GestureType.Hint_Tablet);
        }
        else
        {
            GestureStacker.Transition(GestureType.Hint_Phone);
        }

        if ( obj == DrillToCollect )
        {
            currentState = NY_PortState.DrillCollected;
            serialize();
            UpdateDisplay();
            GestureStacker.Transition(GestureType.Item_Combine);
        }
    }

    private void serialize()
    {
        // Both values are written as enum member names, and OnSceneLoaded reads them back with
        // getValueAsEnum.
        ourSceneState.AddObject( NY_PORT_OVERALL_STATE, currentState.ToString() );
        ourSceneState.AddObject( BIO_COIL_HATCH_STATE, bioCoilState.ToString() );

    }

    private System.Collections.IEnumerator DelayTutorial(GestureType gesture, float delay)
    {
        yield return new WaitForSeconds(delay);
        GestureStacker.Transition(gesture);
    }
}
