using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Sub sonar is complicated quite a bit.
/// 
/// For starts, it's in a state machine: broken, fuse panel open, fuses out and fuses in.
/// 
/// Completion plays a cut-scene and goes to another scene entirely.
/// </summary>

public class sub_Sonar : SceneRoot
{

    //Used by the FSM
    public enum SubSonarState : int {BROKEN, FUSE_PANEL_OPEN, FUSES_OUT, FUSES_IN}
    /// <summary>
    /// Per-fuse slot state; index i lines up with FUSE_INVENTORY_NAMES, Fuses, GlowingFuses,
    /// FuseParticleSystems and FuseSpots.
    /// </summary>
    public enum FuseState : int {EMPTY, PLACED}
    public enum CardState : int {PLACED, REMOVED}
    private SubSonarState currentState;
    private List<FuseState> fuseStates = new List<FuseState>(4);
    /// <summary>
    /// Order matters: index i is the inventory item that fits fuse slot i.
    /// </summary>
    private static string[] FUSE_INVENTORY_NAMES = new string[] {"in_fusered", "in_fuseorange", "in_fusegreen", "in_fusepurple"};
    private CardState cardState;


    /// <summary>
    /// Having this fuse in the inventory unlocks log entry 11 when the scene fades in.
    /// </summary>
    private const string LAST_FUSE_NAME = "in_fuseorange";
    private const string SUB_SONAR_STATE = "SUB_SONAR_STATE";
    private const string SUB_SONAR_CARD_STATE = "SUB_SONAR_CARD_STATE";
    private const string SUB_SONAR_FUSE_STATE = "SUB_SONAR_FUSE_STATE";

    //This is the open fuse box
    public GameObject Fusebox_Open;
	
    //This is the closed fuse box
    public GameObject Fusebox_Closed;
    private GUIButton Fusebox_ClosedGuiButton;

    //This is the door with cover lit
    public GameObject Cover_Lit;
    
    //These are the old fuses
    public GameObject OldFuses;
    private GUIButton OldFusesGuiButton;
    private Animation OldFusesAnimation;

    //These are the fuses which fit in the cover
    public List<GameObject> Fuses;
    public List<GameObject> GlowingFuses;
    public List<ParticleSystem> FuseParticleSystems;
    public List<GameObject> FuseSpots;
    public CollectibleInventoryItem accessCard;     //The card to gain access to electronics
    public GameObject cardShadow;
    
    //Everything audio below here
    public AudioClip FusePlaceSound;                  //Audio clip we play when placing a fuse in
    public AudioClip FuseBoxOpenedSound;              //Audio clip we play when taking down the fuse cover
    private bool alreadyPlayingCompletion;                 //Set to true when completion has occured so we dont re-do completion

    protected void Start() 
    {
        Fusebox_ClosedGuiButton = Fusebox_Closed.GetComponent<GUIButton>();
        OldFusesGuiButton = OldFuses.GetComponent<GUIButton>();
        OldFusesAnimation = OldFuses.GetComponent<Animation>();
    }
    
    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();
        
        Load();

        if(HasSceneBeenCompleted(Scene.sub_fish))
        {
            Bootloader.Instance.precacheVideo("sub_sonar_pirateAttack");
        }

        UpdateDisplay();
    }

    public override void OnSceneFadeInComplete()
    {
        base.OnSceneFadeInComplete();

        if (InventoryManager.Instance.HasItem(LAST_FUSE_NAME))
        {
            PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 11); // Unlock entry 11 on the Log tab
        }
    }

    private void UpdateDisplay()
    {
        // The closed box only shows while BROKEN; every later state shows the open box.
        Fusebox_Closed.SetActiveRecursively(currentState == SubSonarState.BROKEN);

        Fusebox_Open.SetActiveRecursively(currentState != SubSonarState.BROKEN);

        Cover_Lit.SetActiveRecursively(currentState == SubSonarState.FUSES_IN);

        OldFuses.SetActiveRecursively(currentState == SubSonarState.FUSE_PANEL_OPEN);

        // The enum order is relied on here: BROKEN and FUSE_PANEL_OPEN compare below FUSES_OUT, so
        // no fuse pieces show until the old fuses are out.
        if(currentState < SubSonarState.FUSES_OUT) 
        {
            for (int i = 0; i < Fuses.Count; i++) 
            {
                GlowingFuses[i].SetActiveRecursively(false);
                FuseSpots[i].SetActiveRecursively(false);
                Fuses[i].SetActiveRecursively(false);

            }
        } 
        else 
        {
            for (int i = 0; i < Fuses.Count; i++) 
            {
                // A placed fuse shows its glowing model and an empty one its spot; the plain fuse
                // is only shown briefly by FusePlaceSuccessfully.
                GlowingFuses[i].SetActiveRecursively(fuseStates[i] == FuseState.PLACED);
                FuseSpots[i].SetActiveRecursively(fuseStates[i] == FuseState.EMPTY);
                Fuses[i].SetActiveRecursively(false);
            }
        }
        
    }

    protected override bool OnHintUsed()
    {
        bool toReturn = false;
        //This current code could reasonably be swapped for a state maching that was followed if we find the hints are a problem
        
        if (currentState == SubSonarState.BROKEN) 
        {
            // In BROKEN the hint first takes the access card, and only on a later hint opens the
            // panel.
            if (cardState == CardState.PLACED)
            {
                cardState = CardState.REMOVED;
                accessCard.SendMessage("OnButtonClicked");
            }
            else 
            {
                currentState = SubSonarState.FUSE_PANEL_OPEN;
                AudioSource.PlayClipAtPoint(FuseBoxOpenedSound, Vector3.zero);
            }
            
            Save();
            
            UpdateDisplay();
            
            toReturn = true;
        } 
        else if (currentState == SubSonarState.FUSE_PANEL_OPEN) {
            AudioSource.PlayClipAtPoint(FuseBoxOpenedSound, Vector3.zero);
            
            StartCoroutine(OldFusesFlyOut());
            
            toReturn = true;
        } 
        else if (currentState == SubSonarState.FUSES_OUT) 
        {
            //You dont have any fuses left!
            bool tooSad = false;
            // Stops at the first slot that is neither filled nor placeable from the inventory; one
            // such slot means no fuse can finish the set.
            for (int i = 0; i < fuseStates.Count && !tooSad; i++) 
            {
                tooSad = !InventoryManager.Instance.HasItem(FUSE_INVENTORY_NAMES[i])
                  && fuseStates[i] != FuseState.PLACED;
            }
            
            if (tooSad) 
            {
                HUD.Instance.DisplayPopupText("I need to find some new fuses.");
                toReturn = false;
            } 
            else 
            {
                //Otherwise, soldier on! Find a fuse
                for (int i = 0; i < fuseStates.Count; i++) {
                    // Every empty slot with a matching fuse is filled in one hint, and the hint is
                    // charged once.
                    if (fuseStates[i] == FuseState.EMPTY && InventoryManager.Instance.HasItem(FUSE_INVENTORY_NAMES[i])) {
                        InventoryManager.Instance.RemoveItem(FUSE_INVENTORY_NAMES[i], true);
                        StartCoroutine(FusePlaceSuccessfully(i));
                        toReturn = true;
                    }
                }
            }
        }
        // A hint is only used up when it changed something.
        if(toReturn)
        {
            HUD.Instance.DecHint();
        }
        return toReturn;
    }
    
    protected override bool HasHints() {
        return true;
    }
    
    //Handles clicks on the closed fuse box and the old fuses
    private void OnGUIButtonClicked(GUIButton clickedButton)
    {
        if (clickedButton == Fusebox_ClosedGuiButton) 
        {
            currentState = SubSonarState.FUSE_PANEL_OPEN;
            AudioSource.PlayClipAtPoint(FuseBoxOpenedSound, Vector3.zero);
            
            Save();
            
            UpdateDisplay();
        } 
        else if (clickedButton == OldFusesGuiButton) 
        {
            AudioSource.PlayClipAtPoint(FuseBoxOpenedSound, Vector3.zero);
            StartCoroutine(OldFusesFlyOut());
        }
    }

    private void CollectibleInventoryItemFlyStarted(CollectibleInventoryItem invItemGathered)
    {
        if (invItemGathered == accessCard)
        {
            cardShadow.SetActiveRecursively(false);
        }
    }

    private void OnFlyFinished(GameObject invItemGathered)
    {
        if (invItemGathered == accessCard.gameObject)
        {
            PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 7); // Unlock entry 7 on the Log tab
            Debug.Log("card grabbed");
            cardState = CardState.REMOVED;
            Save();
        }
    }
    
    private IEnumerator OldFusesFlyOut()
    {
        OldFusesAnimation.Play();

        currentState = SubSonarState.FUSES_OUT;
        Save();
        
        // The display refresh waits for the fly-out clip so the old fuses stay visible while they
        // animate.
        yield return new WaitForSeconds(OldFusesAnimation.clip.length);
        
        UpdateDisplay();
    }
    
    private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit)
    {
        if (magnifierHit.item != null) 
        {
            for (int i = 0; i < FuseSpots.Count; i++) 
            {
                if (FuseSpots[i].name == magnifierHit.colliderName)
                {
                    StartCoroutine(FusePlaceSuccessfully(i));
                }
            }
        }
    }
    
    private IEnumerator FusePlaceSuccessfully(int fuseNumber)
    {
        // The placed state is saved before the effects so a scene change mid-coroutine keeps the
        // fuse.
        fuseStates[fuseNumber] = FuseState.PLACED;
        
        Save();
        
        Fuses[fuseNumber].SetActiveRecursively(true);

        FuseParticleSystems[fuseNumber].Play();

        FuseSpots[fuseNumber].SetActiveRecursively(false);
        
        AudioSource.PlayClipAtPoint(FusePlaceSound, Vector3.zero);
        
        yield return new WaitForSeconds(0.1f);
        
        UpdateDisplay();
        
        bool allIn = true;
        foreach (FuseState curState in fuseStates) {
            if (curState == FuseState.EMPTY) {
                allIn = false;
                break;
            }
        }
        
        // Several placements can finish together; alreadyPlayingCompletion keeps the completion
        // from running twice.
        if (allIn && !alreadyPlayingCompletion) 
        {
            alreadyPlayingCompletion = true;
            PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 7); // Unlock entry 7 on the Objectives tab
            PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 10); // Unlock entry 10 on the Objectives tab
            PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 12); // Unlock entry 12 on the Log tab
            //play the completion stuff;
            //Start attack
            Chapter1.CurrentState = Chapter1.Chapter1State.PIRATE_ATTACK;
            OnCompleteScene();
            yield return new WaitForSeconds(0.2f);

            // Times and messages pair by index: "Danger" at 2.5 and the pirate warning at 7.0,
            // shown until 4.0 and 11.0.
            double[] listOfTimes = {2.5, 7.0};
            double[] listOfDisplayTimes = {4.0, 11.0};
            string[] listOfMessages = {LanguageManager.Instance.GetTranslation("Danger"), LanguageManager.Instance.GetTranslation("Warning: Pirates")};
            Color[] colours = {Color.white, Color.white};

            yield return StartCoroutine(Bootloader.Instance.playPrecachedVideo(true, listOfTimes, listOfDisplayTimes, listOfMessages, colours));
            SceneManager.Instance.OnLoadScene(Scene.sub_cockpit);
            // Stops other running placement coroutines so none of them acts after the scene load.
            StopAllCoroutines();
        }
    }
    
    //Take the current state of the object and save it
    void Save()
    {        
        SceneState.AddObject(SUB_SONAR_STATE, currentState.ToString());
        SceneState.AddObject(SUB_SONAR_CARD_STATE, cardState.ToString());
        SceneState.AddEnumList<FuseState>(SUB_SONAR_FUSE_STATE, fuseStates);
    }
    
    //Pull the data of the current state out and update the object to display it
    void Load()
    {
        currentState = SceneState.getValueAsEnum<SubSonarState>(SUB_SONAR_STATE);
        cardState = SceneState.getValueAsEnum<CardState>(SUB_SONAR_CARD_STATE);
        // Four fuse slots are read back, matching the four inventory names.
        fuseStates = SceneState.getValueAsEnumList<FuseState>(SUB_SONAR_FUSE_STATE, 4);
        
        // Once taken, the card and its shadow are removed so it cannot be collected again.
        if (cardState == CardState.REMOVED) {
            Destroy(accessCard.gameObject);
            Destroy(cardShadow);
        }
    }

}
