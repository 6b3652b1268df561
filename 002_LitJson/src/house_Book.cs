/*
 * Runs a berry-mixture puzzle as an ordered stage machine. The stage is saved in SceneState under
 * SCENE_STEP, and separate flags record the vial pickup, the water and the chemical. Items dropped
 * on the fruit or mortar colliders arrive through OnItemMagnifierHit. Dragged cut fruit and the
 * pestle arrive through OnGUIButtonPressed and OnSceneMagnifierFinish. Each handler moves
 * currentStage forward, writes it to SceneState and calls UpdateDisplay, which rebuilds every
 * visual and collider rule from the stage and flags alone. OnHintUsed jumps one or more stages
 * ahead, and under the auto-complete cheat each step calls UseHint again so the puzzle chains to
 * its end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class house_Book : VignetteRoot {
    /// <summary>
    /// SceneState keys. The three flag keys are only ever tested with hasKey, so the "y" stored
    /// under them is never read back.
    /// </summary>
    private const string VIAL_X_PICKED_UP = "VIAL_X_PICKED_UP";
    private const string SCENE_STEP = "SCENE_STEP";
    private const string WATER_ADDED = "WATER_ADDED";
    private const string CHEMICAL_X_ADDED = "CHEMICAL_X_ADDED";
    
    /// <summary>
    /// Item names are matched against the magnified item's name in OnItemMagnifierHit and assigned
    /// to InteractiveObject.interactsWith in UpdateDisplay.
    /// </summary>
    private const string BERRIES_ITEM_NAME = "in_berries";
    private const string CHEMICAL_X_ITEM_NAME = "in_chemicalX";
    private const string MEASURING_CUP_ITEM_NAME = "in_cup_full";
    private const string KNIFE_ITEM_NAME = "in_knife";
    private const string EMPTY_FLASK_ITEM_NAME = "in_vial_empty";
    private const string FULL_FLASK_ITEM_NAME = "in_vial_full";
    
    /// <summary>
    /// fruitAreaCollider takes the berries and then the knife. mortarAreaCollider takes chemical X
    /// and later the empty flask, and it is the drop target for the cut fruit and pestle.
    /// mortarAreaColliderB takes the measuring cup.
    /// </summary>
    public GameObject fruitAreaCollider;
    public GameObject mortarAreaCollider;
    public GameObject mortarAreaColliderB;

    public GameObject sceneObjectMagnifierPrefab;

    /// <summary>
    /// UpdateDisplay shows each stage visual during its own stage and destroys it once that stage
    /// is passed. After that Unity treats the reference as null, and DestroyOrSetToVisible skips
    /// it.
    /// </summary>
    public GameObject WholeFruit;
    public GameObject CutFruitA;
    public GameObject CutFruitB;
    public GameObject CutFruitC;
    public GameObject Seeds;
    public GameObject CrushedPowder;
    public GameObject Goo;
    public GameObject Mush;


    /// <summary>
    /// Both are hidden on every UpdateDisplay and shown only while their coroutine plays the clip.
    /// </summary>
    public Animation Knife;
    public Animation Pestle;

    /// <summary>
    /// PestleBehindBowl is the clickable resting pestle. movablePestle replaces it while the player
    /// drags it.
    /// </summary>
    public GameObject PestleBehindBowl;
    public GameObject movablePestle;

    /// <summary>
    /// VialXPour, WaterPour and MeasuringCup become visible only inside the half-second pour
    /// coroutines.
    /// </summary>
    public GameObject VialX;
    public GameObject VialXPour;

    public GameObject WaterPour;
    public GameObject MeasuringCup;

    /// <summary>
    /// Declaration order matters: UpdateDisplay compares stages with &gt; and &gt;=. Inserting a
    /// value changes which visuals count as passed and get destroyed.
    /// </summary>
    private enum HouseBookStages {
        Starting,
        FruitPlaced,
        FruitCut1,
        FruitCut2,
        FruitCut3,
        FruitPlacedInMortar ,
        SeedsGround1 ,
        SeedsGround2 ,
        SeedsGround3 ,
        WaterAndChemicalXAdded ,
        MixtureStirred
    }

    /// <summary>
    /// Loaded from SCENE_STEP on vignette load. Every assignment in this class is followed by
    /// writing the new value back to SCENE_STEP, so a reload resumes at the same stage.
    /// </summary>
    private HouseBookStages currentStage;
    
    //Interactive Objects
    private InteractiveObject fruitAreaInteractiveObject;
    /// <summary>
    /// These two are created in UpdateDisplay, at SeedsGround3 and MixtureStirred.
    /// </summary>
    private InteractiveObject mortarAreaInteractiveObject;
    private InteractiveObject mortarAreaBInteractiveObject;
    
    //Sounds
    public AudioClip cutBerriesSound;
    public AudioClip crushBerriesSound;
    public AudioClip useChemicalXSound;
    public AudioClip useWaterSounds;
    public AudioClip stirBerriesSound;
    
    /// <summary>
    /// Recomputed on load from whether FIRST_TIME_OPENED exists. The string stored under that key
    /// does not matter, because only its presence is checked.
    /// </summary>
    private bool firstTimeOpened = true;
    /// <summary>
    /// Set only under the auto-complete cheat, so the chain of UseHint calls does not take hints
    /// off the HUD count.
    /// </summary>
    private bool dontChargeForHints = false;
    // Use this for initialization
    protected override void OnVignetteLoaded(SceneRoot curRoot) {
        base.OnVignetteLoaded(curRoot);

        firstTimeOpened = !SceneState.hasKey("FIRST_TIME_OPENED"); 
        if(firstTimeOpened) {
            firstTimeOpened= false;
            SceneState.AddObject("FIRST_TIME_OPENED", firstTimeOpened.ToString());
            if(InventoryManager.Instance.inventoryState.HasItem(KNIFE_ITEM_NAME) && 
               InventoryManager.Instance.inventoryState.HasItem(EMPTY_FLASK_ITEM_NAME) && 
                InventoryManager.Instance.inventoryState.HasItem(BERRIES_ITEM_NAME) && 
                InventoryManager.Instance.inventoryState.HasItem(MEASURING_CUP_ITEM_NAME)) 
            {
                AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.ALWAYS_BE_PREPARED);
            }
        }
            
        currentStage = SceneState.getValueAsEnum<HouseBookStages>(SCENE_STEP);
        
        if(fruitAreaInteractiveObject == null) {
            Debug.Log("Adding an interactive object to fruitAreaCollider");
            fruitAreaInteractiveObject = fruitAreaCollider.AddComponent<InteractiveObject>();
        }
        
        UpdateDisplay();
        if(CheatSystem.Instance.AutoCompletePuzzles) {
            dontChargeForHints = true;
            UseHint();
        }
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 40);
    }

    /// <summary>
    /// Destruction wins over visibility: with shouldBeDestoryed true the object is destroyed
    /// whatever shouldBeVisible says. Null or already-destroyed objects are skipped, so repeated
    /// refreshes do not touch them again.
    /// </summary>
    private void DestroyOrSetToVisible(GameObject curObject, bool shouldBeVisible, bool shouldBeDestoryed) {
        if(curObject != null) {
            if (shouldBeDestoryed ) {
                Destroy(curObject);
            } else {
                curObject.SetActiveRecursively(shouldBeVisible);
            }
        }
    }
    /// <summary>
    /// Derives the visuals from currentStage and the flags. Example at FruitCut2: WholeFruit and
    /// CutFruitA are destroyed (stage &gt; theirs), CutFruitB is shown, and CutFruitC and Seeds
    /// stay hidden.
    /// </summary>
    private void UpdateDisplay() {
        DestroyOrSetToVisible(VialX, true, SceneState.hasKey(VIAL_X_PICKED_UP));
        DestroyOrSetToVisible(WholeFruit, currentStage == HouseBookStages.FruitPlaced, currentStage > HouseBookStages.FruitPlaced);
        DestroyOrSetToVisible(CutFruitA, currentStage == HouseBookStages.FruitCut1, currentStage > HouseBookStages.FruitCut1);
        DestroyOrSetToVisible(CutFruitB, currentStage == HouseBookStages.FruitCut2, currentStage > HouseBookStages.FruitCut2);
        DestroyOrSetToVisible(CutFruitC, currentStage == HouseBookStages.FruitCut3, currentStage > HouseBookStages.FruitCut3);
        
        // Seeds show from FruitPlacedInMortar through SeedsGround3 and are destroyed once stirring
        // has been reached.
        DestroyOrSetToVisible(Seeds, currentStage >= HouseBookStages.FruitPlacedInMortar, currentStage > HouseBookStages.SeedsGround3);
        // The crushed powder shows at SeedsGround3 only until either liquid is added. After that
        // it is destroyed and the mush below takes its place.
        DestroyOrSetToVisible(CrushedPowder, currentStage == HouseBookStages.SeedsGround3 && !(SceneState.hasKey(CHEMICAL_X_ADDED) || SceneState.hasKey(WATER_ADDED)), SceneState.hasKey(CHEMICAL_X_ADDED) || SceneState.hasKey(WATER_ADDED));
        // The mush shows once the first liquid is in at SeedsGround3, stays through
        // WaterAndChemicalXAdded, and is destroyed after stirring.
        DestroyOrSetToVisible(Mush, (currentStage == HouseBookStages.SeedsGround3 && (SceneState.hasKey(CHEMICAL_X_ADDED) || SceneState.hasKey(WATER_ADDED))) || 
            currentStage == HouseBookStages.WaterAndChemicalXAdded, currentStage > HouseBookStages.WaterAndChemicalXAdded);
        // The pour props are never made visible here. They are destroyed once their flag exists.
        DestroyOrSetToVisible(VialXPour, false, SceneState.hasKey(CHEMICAL_X_ADDED));
        DestroyOrSetToVisible(WaterPour, false, SceneState.hasKey(WATER_ADDED));
        DestroyOrSetToVisible(MeasuringCup, false, SceneState.hasKey(WATER_ADDED));
        DestroyOrSetToVisible(Goo, currentStage == HouseBookStages.MixtureStirred, currentStage > HouseBookStages.MixtureStirred);
        
        Knife.gameObject.SetActiveRecursively(false);
        Pestle.gameObject.SetActiveRecursively(false);
        
        PestleBehindBowl.SetActiveRecursively(true);
        movablePestle.SetActiveRecursively(false);
        
        // Sets which item each collider accepts for the current stage. Stages without a case leave
        // the colliders as they were. FruitPlaced and FruitCut1 keep the knife interaction after
        // use so cutting can repeat. FruitCut2 marks the final cut.
        switch(currentStage) {
        case HouseBookStages.Starting:
            fruitAreaInteractiveObject.interactsWith = BERRIES_ITEM_NAME;
            fruitAreaInteractiveObject.destroyAfterInteraction = true;
            break;
        case HouseBookStages.FruitPlaced:
        case HouseBookStages.FruitCut1:
            fruitAreaInteractiveObject.interactsWith = KNIFE_ITEM_NAME;
            fruitAreaInteractiveObject.destroyAfterInteraction = false;
            break;
            
        case HouseBookStages.FruitCut2:
            fruitAreaInteractiveObject.interactsWith = KNIFE_ITEM_NAME;
            fruitAreaInteractiveObject.destroyAfterInteraction = true;
            break;
        // Turning off the fruit collider after the last cut leaves the cut fruit free to be
        // clicked and dragged to the mortar.
        case HouseBookStages.FruitCut3:
            fruitAreaCollider.collider.enabled = false;
            break;
            
        // Both mortar colliders get new InteractiveObjects here: the main one accepts chemical X
        // and the B collider accepts the measuring cup.
        case HouseBookStages.SeedsGround3:
            mortarAreaCollider.active = true;
            mortarAreaInteractiveObject = mortarAreaCollider.AddComponent<InteractiveObject>();
            mortarAreaInteractiveObject.destroyAfterInteraction = true;
            mortarAreaInteractiveObject.interactsWith = CHEMICAL_X_ITEM_NAME;
            
            mortarAreaColliderB.active = true;
            mortarAreaBInteractiveObject = mortarAreaColliderB.AddComponent<InteractiveObject>();
            mortarAreaBInteractiveObject.destroyAfterInteraction = true;
            mortarAreaBInteractiveObject.interactsWith = MEASURING_CUP_ITEM_NAME;
            
            break;
            
        // Reuses an existing InteractiveObject on the mortar collider if one is present, and
        // switches it to accept the empty flask.
        case HouseBookStages.MixtureStirred:
            mortarAreaCollider.active = true;
            mortarAreaInteractiveObject = mortarAreaCollider.GetComponent<InteractiveObject>();
            if(mortarAreaInteractiveObject == null) {
                mortarAreaInteractiveObject = mortarAreaCollider.AddComponent<InteractiveObject>();
            }
            mortarAreaInteractiveObject.destroyAfterInteraction = true;
            mortarAreaInteractiveObject.interactsWith = EMPTY_FLASK_ITEM_NAME;
            break;
        }
    }
    
    /// <summary>
    /// Records the vial pickup. When the knife lands back after every cut (FruitPlacedInMortar or
    /// later), it is removed from inventory.
    /// </summary>
    private void OnFlyFinished(GameObject flyingObject) {
        if(flyingObject == VialX) {
            SceneState.AddObject(VIAL_X_PICKED_UP, "y");
            if(CheatSystem.Instance.AutoCompletePuzzles) {
                UseHint();
            }
        }
        if(flyingObject.name == KNIFE_ITEM_NAME) {
            if(currentStage > HouseBookStages.FruitCut3) {
                InventoryManager.Instance.RemoveItem(KNIFE_ITEM_NAME, true);
            }
        }
    }
    
    /// <summary>
    /// Sends the item to its action by name. Only OnCutFruit branches on currentStage; the others
    /// act without checking it.
    /// </summary>
    private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit) {
        switch(magnifierHit.item.name) {
        case BERRIES_ITEM_NAME:
            OnPlaceFruit(); 
            break;
        case KNIFE_ITEM_NAME:
            StartCoroutine(OnCutFruit());
            break;
        case CHEMICAL_X_ITEM_NAME:
           StartCoroutine(playPourChemicalXAnimation());
            break;
        case MEASURING_CUP_ITEM_NAME:
            StartCoroutine(PlayPourWaterAnimation());
            break;
        case EMPTY_FLASK_ITEM_NAME:
            Complete();
            break;
        }
    }
    
    /// <summary>
    /// Adds a fresh InteractiveObject because the berries interaction was set to be destroyed after
    /// use.
    /// </summary>
    private void OnPlaceFruit() {
        currentStage = HouseBookStages.FruitPlaced;
        SceneState.AddObject(SCENE_STEP, currentStage.ToString());
        
        fruitAreaInteractiveObject = fruitAreaCollider.AddComponent<InteractiveObject>();
        UpdateDisplay();
    }
    
    /// <summary>
    /// Each call is one cut: FruitPlaced goes to FruitCut1, FruitCut1 to FruitCut2, and any other
    /// stage to FruitCut3. The stage is saved before the knife clip plays. The collider component
    /// and display are renewed only after the clip length has elapsed.
    /// </summary>
    private  IEnumerator OnCutFruit() {
        AudioSource.PlayClipAtPoint(cutBerriesSound, Vector3.zero);
        if(currentStage == HouseBookStages.FruitPlaced) {
            currentStage = HouseBookStages.FruitCut1;
            fruitAreaInteractiveObject.destroyAfterInteraction = false;
        } else if(currentStage == HouseBookStages.FruitCut1) {
            currentStage = HouseBookStages.FruitCut2;
            fruitAreaInteractiveObject.destroyAfterInteraction = false;
        } else {
            currentStage = HouseBookStages.FruitCut3;
            fruitAreaInteractiveObject.destroyAfterInteraction = true;
        }
        SceneState.AddObject(SCENE_STEP, currentStage.ToString());
        
        Knife.gameObject.SetActiveRecursively(true);
        Knife.Play();
        
        yield return new WaitForSeconds(Knife.clip.length);
        Knife.gameObject.SetActiveRecursively(false);
        fruitAreaInteractiveObject = fruitAreaCollider.AddComponent<InteractiveObject>();
        UpdateDisplay();
    }  
    
    /// <summary>
    /// Runs after a dragged item is released. Cut fruit released at FruitCut3 moves into the
    /// mortar. Otherwise the item is hidden and the resting pestle restored. The pestle grinds one
    /// step from FruitPlacedInMortar up to SeedsGround2 and stirs at WaterAndChemicalXAdded.
    /// Example: SeedsGround1 gives nextStage SeedsGround2, applied after the pestle clip.
    /// </summary>
    private void OnSceneMagnifierFinish(GameObject heldItem) {
        //This could be failure or success
        if(currentStage == HouseBookStages.FruitCut3 && heldItem.name == CutFruitC.name) {
            currentStage = HouseBookStages.FruitPlacedInMortar;
            SceneState.AddObject(SCENE_STEP, currentStage.ToString());
            UpdateDisplay();
        } else {
            heldItem.SetActiveRecursively(false);
            PestleBehindBowl.SetActiveRecursively(true);
            
            if(currentStage >= HouseBookStages.FruitPlacedInMortar && currentStage < HouseBookStages.SeedsGround3 && heldItem == movablePestle) {
                AudioSource.PlayClipAtPoint(crushBerriesSound, Vector3.zero);
                HouseBookStages nextStage = HouseBookStages.SeedsGround1;
                switch(currentStage) {
                case HouseBookStages.FruitPlacedInMortar:
                    nextStage = HouseBookStages.SeedsGround1;
                    break;
                case HouseBookStages.SeedsGround1:
                    nextStage = HouseBookStages.SeedsGround2;
                    break;
                case HouseBookStages.SeedsGround2:
                    nextStage = HouseBookStages.SeedsGround3;
                    break;
                // The range check above admits only the three handled stages.
                default:
                    nextStage = HouseBookStages.SeedsGround1;
                    Debug.LogError("Invalid state for crushing berries: = " + currentStage);
                    break;
                }
                StartCoroutine(PlayStirAnimation(nextStage));
            }else if(currentStage == HouseBookStages.WaterAndChemicalXAdded && heldItem == movablePestle) { //Stir after add water / chemical x
                StartCoroutine(PlayStirAnimation(HouseBookStages.MixtureStirred));
            }
        }
    }
    
    /// <summary>
    /// Only the pestle is put back on a failed drag. Other items are left as they are.
    /// </summary>
    private void OnSceneMagnifierFinishFailure(GameObject heldItem) {
        if(heldItem.name == movablePestle.name) {
            heldItem.SetActiveRecursively(false);
            PestleBehindBowl.SetActiveRecursively(true);
        }
    }
    
    /// <summary>
    /// Clicking the last cut fruit spawns a magnifier that carries it toward the mortar, offset
    /// from its parent's position. Clicking the resting pestle swaps in the movable one. Its
    /// magnifier targets the mortar only at stages where grinding or stirring advances the puzzle,
    /// and gets a null target otherwise.
    /// </summary>
    private void OnGUIButtonPressed(GUIButton b) {
        if(b.gameObject == CutFruitC) {
            Vector3 originalLocation = CutFruitC.transform.parent.transform.position;
            GameObject prefabGameObject = (GameObject) Instantiate(sceneObjectMagnifierPrefab);
            SceneObjectMagnifier magnifier = prefabGameObject.GetComponent<SceneObjectMagnifier>();
            
            magnifier.Init(b.gameObject, mortarAreaCollider, false);
            magnifier.SetOriginalPositionOffsets(originalLocation);
        }
        if(b.gameObject == PestleBehindBowl) {
            GameObject prefabGameObject = (GameObject)Instantiate(sceneObjectMagnifierPrefab);
            prefabGameObject.transform.parent = this.transform;
            
            PestleBehindBowl.SetActiveRecursively(false);
            movablePestle.SetActiveRecursively(true);
            
            mortarAreaCollider.active = true;
            mortarAreaCollider.collider.enabled = true;
            SceneObjectMagnifier pestleMagnifier = prefabGameObject.GetComponent<SceneObjectMagnifier>();
            if(currentStage == HouseBookStages.FruitPlacedInMortar || 
               currentStage == HouseBookStages.SeedsGround1 || 
               currentStage == HouseBookStages.SeedsGround2 || 
               currentStage == HouseBookStages.WaterAndChemicalXAdded) 
            {
                pestleMagnifier.Init(movablePestle, mortarAreaCollider, false);
            } else {
                pestleMagnifier.Init(movablePestle, (GameObject)null, false);
            }
        }
    }
    
    /// <summary>
    /// Sets the chemical flag at once. The stage becomes WaterAndChemicalXAdded only if water is
    /// already in. Otherwise collider B is reactivated so the cup can still be used. The pour is
    /// shown for 0.5 seconds, then destroyed and the display refreshed.
    /// </summary>
    IEnumerator playPourChemicalXAnimation() {
        AudioSource.PlayClipAtPoint(useChemicalXSound, Vector3.zero);
        SceneState.AddObject(CHEMICAL_X_ADDED, "y");
        mortarAreaColliderB.active = false;
        
        if(SceneState.hasKey(WATER_ADDED)) {
            currentStage = HouseBookStages.WaterAndChemicalXAdded;
            SceneState.AddObject(SCENE_STEP, currentStage.ToString());
        } else {
            mortarAreaColliderB.active = true;
        }
        
        VialXPour.SetActiveRecursively(true);
        yield return new WaitForSeconds(0.5f);
        if(SceneState.hasKey(WATER_ADDED)) {
            UpdateDisplay();
        }
        Destroy(VialXPour);
        
        if(SceneState.hasKey(WATER_ADDED)) {
            currentStage = HouseBookStages.WaterAndChemicalXAdded;
            SceneState.AddObject(SCENE_STEP, currentStage.ToString());
            UpdateDisplay();
        } else {
            mortarAreaColliderB.active = true;
        }
        UpdateDisplay();
        if(CheatSystem.Instance.AutoCompletePuzzles) {
            UseHint();
        }
    }
    
    /// <summary>
    /// Mirrors the chemical pour with the roles swapped: it sets the water flag and, if the
    /// chemical is still missing, re-enables the main mortar collider so chemical X can still be
    /// dropped.
    /// </summary>
    IEnumerator PlayPourWaterAnimation() {
        AudioSource.PlayClipAtPoint(useWaterSounds, Vector3.zero);
        SceneState.AddObject(WATER_ADDED, "y");
        mortarAreaCollider.active = false;
        
        MeasuringCup.SetActiveRecursively(true);
        WaterPour.SetActiveRecursively(true);
        
        if(SceneState.hasKey(CHEMICAL_X_ADDED) ) {
            currentStage = HouseBookStages.WaterAndChemicalXAdded;
            SceneState.AddObject(SCENE_STEP, currentStage.ToString());
        } else {
            mortarAreaCollider.active = true;
        }
        yield return new WaitForSeconds(0.5f);
        Destroy(MeasuringCup);
        Destroy(WaterPour);
        if(SceneState.hasKey(CHEMICAL_X_ADDED)) {
            UpdateDisplay();
        }
        UpdateDisplay();
        if(CheatSystem.Instance.AutoCompletePuzzles) {
            UseHint();
        }
    }
    
    /// <summary>
    /// The new stage is applied only after the pestle clip's length. During the animation
    /// currentStage still holds the previous value.
    /// </summary>
    IEnumerator PlayStirAnimation(HouseBookStages nextStage) {
        AudioSource.PlayClipAtPoint(stirBerriesSound, Vector3.zero);
        PestleBehindBowl.SetActiveRecursively(false);
        Pestle.gameObject.SetActiveRecursively(true);
        Pestle.Play();
        yield return new WaitForSeconds(Pestle.clip.length);
        
        currentStage = nextStage;
        SceneState.AddObject(SCENE_STEP, currentStage.ToString());
        
        UpdateDisplay();
        
        if(CheatSystem.Instance.AutoCompletePuzzles) {
            UseHint();
        }
    }
    /// <summary>
    /// Resolves the current stage in one jump. Every declared stage has a branch, so it returns
    /// true for all of them. Example: at FruitPlaced with the knife held, the stage goes straight
    /// to FruitPlacedInMortar and skips the cuts. When a needed item is missing it shows a popup
    /// and no hint is charged.
    /// </summary>
    protected override bool OnHintUsed() {
        bool isUsed = false;
        if(currentStage == HouseBookStages.Starting) {
            if(InventoryManager.Instance.HasItem(BERRIES_ITEM_NAME)) {
                currentStage = HouseBookStages.FruitPlaced;
                InventoryManager.Instance.RemoveItem(BERRIES_ITEM_NAME, true);
                StateManager.Instance.Save();
                SceneState.AddObject(SCENE_STEP, currentStage.ToString());
                UpdateDisplay();
                if(!dontChargeForHints){ HUD.Instance.DecHint(); }
                if(CheatSystem.Instance.AutoCompletePuzzles) {
                    UseHint();
                }
            } else {
                HUD.Instance.DisplayPopupText("The book says I need some Dire Shade Berries.");
            }
            isUsed = true;
        } else if(currentStage == HouseBookStages.FruitPlaced) {
            if(InventoryManager.Instance.HasItem(KNIFE_ITEM_NAME)) {
                InventoryManager.Instance.RemoveItem(KNIFE_ITEM_NAME, true);
                StateManager.Instance.Save();
                currentStage = HouseBookStages.FruitPlacedInMortar;
                SceneState.AddObject(SCENE_STEP, currentStage.ToString());
                UpdateDisplay();
                if(!dontChargeForHints) {HUD.Instance.DecHint(); }
                if(CheatSystem.Instance.AutoCompletePuzzles) {
                     UseHint();
                }
            } else {
                HUD.Instance.DisplayPopupText("I need something to chop the berries with.");
            }
            isUsed = true;
        } else if(currentStage == HouseBookStages.FruitCut1 || 
                  currentStage == HouseBookStages.FruitCut2 ||
                  currentStage == HouseBookStages.FruitCut3) 
        {
            if(InventoryManager.Instance.HasItem(KNIFE_ITEM_NAME)) {
                InventoryManager.Instance.RemoveItem(KNIFE_ITEM_NAME, true);
                StateManager.Instance.Save();
            } 
            currentStage = HouseBookStages.FruitPlacedInMortar;
            SceneState.AddObject(SCENE_STEP, currentStage.ToString());
            UpdateDisplay();
            if(!dontChargeForHints) {HUD.Instance.DecHint(); }
            if(CheatSystem.Instance.AutoCompletePuzzles) {
                    UseHint();
            }
            isUsed = true;
        } else if (currentStage == HouseBookStages.FruitPlacedInMortar || 
                   currentStage == HouseBookStages.SeedsGround1 || 
                   currentStage == HouseBookStages.SeedsGround2) 
        {
            currentStage = HouseBookStages.SeedsGround3;
            SceneState.AddObject(SCENE_STEP, currentStage.ToString());
            UpdateDisplay();
            if(!dontChargeForHints) {HUD.Instance.DecHint(); }
            if(CheatSystem.Instance.AutoCompletePuzzles) {
                UseHint();
            }
            isUsed = true;
        } else if(currentStage == HouseBookStages.SeedsGround3 ) {
            if(!SceneState.hasKey(WATER_ADDED)) {
                if(InventoryManager.Instance.HasItem(MEASURING_CUP_ITEM_NAME)) {
                    InventoryManager.Instance.RemoveItem(MEASURING_CUP_ITEM_NAME, true);
                    StateManager.Instance.Save();
                    StartCoroutine(PlayPourWaterAnimation());
                    if(!dontChargeForHints) {
                        HUD.Instance.DecHint(); 
                    }
                } else {
                    HUD.Instance.DisplayPopupText("The book says I need some water.");
                }
            } else if(!SceneState.hasKey(CHEMICAL_X_ADDED)) {
                if(InventoryManager.Instance.HasItem(CHEMICAL_X_ITEM_NAME)) {
                    InventoryManager.Instance.RemoveItem(CHEMICAL_X_ITEM_NAME, true);
                    StateManager.Instance.Save();
                    StartCoroutine(playPourChemicalXAnimation());
                    if(!dontChargeForHints) {
                        HUD.Instance.DecHint(); 
                    }
                } else {
                    HUD.Instance.DisplayPopupText("The book says I need some Chemical X.");
                }
            }
            isUsed = true;
        } else if(currentStage == HouseBookStages.WaterAndChemicalXAdded) {
            // No UseHint here, because PlayStirAnimation makes its own cheat check after the stage
            // changes.
            StartCoroutine(PlayStirAnimation(HouseBookStages.MixtureStirred));
            if(!dontChargeForHints) {HUD.Instance.DecHint(); }
            isUsed = true;
        } else if(currentStage == HouseBookStages.MixtureStirred) {
            if(InventoryManager.Instance.HasItem(EMPTY_FLASK_ITEM_NAME)) {
                InventoryManager.Instance.RemoveItem(EMPTY_FLASK_ITEM_NAME, true);
                if(!dontChargeForHints) {HUD.Instance.DecHint(); }
                Complete();
            } else {
                HUD.Instance.DisplayPopupText("I need something to carry this mixture around in.");
            }
            isUsed = true;
        }
        return isUsed;
    }

    protected override bool HasHints() {
        return true;
    }
}
