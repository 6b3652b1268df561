using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.Linq;

/*
 * MatchPairScene Overview
 *  
 *  - Like the FindAndSeekScene, this scene involves trying to find items hidden in a scene.
 *  - However, there are subtle differences between this and the findAndSeek scene.
 *    1. In this scene, there are sets of matching pair objects. You must find the matching 
 *       object of each object that you find.
 * 
 *    2. Some objects are mandatory in this scene. They are always part of the pairs to find.
 *  
 *  - This Scene has two parent objects named PairAHeirarchy and PairBHeirarchy.
 *    Their MatchPairsObjects are paired up by name order, each one's other being its match in the other heirarchy.
 */

public class MatchPairsScene : SceneRoot
{
	
    // Static instance to reference our match pair scene.
	private static MatchPairsScene instance;
	
	/*
	 * Internal State Variables
	 */
	private const string REMAINING_MATCH_PAIR_OBJECTS = "REMAINING_MATCH_PAIR_OBJECTS";
	private const string FOUND_MATCH_PAIR_OBJECTS = "FOUND_MATCH_PAIR_OBJECTS";
	private bool alreadyLoaded = false;
	
    public Transform PairAHeirarchy; // Reference to our PairAHeirarchy
    public Transform PairBHeirarchy; // Reference to our PairBHeirarchy (should match centered with PairAHeirarchy)

    public Material glowMaterial; // Glow material is applied to the next object to find
    public Material normalMaterial; // normal material reverses the glowing effect once we find an object*

    /* 
     * The mandatory items in our scene.
     * These are always added to the pairs the player has to find.
     */ 
	public GameObject[] mandatoryItems;
	private MatchPairsObject lastObjectSelected = null; // Reference to the last object selected
	private MatchPairHUD currentHUD; // Reference to the HUD specific to MatchPairs
	private MatchPairsObject lastHintObject = null; // Reference to the last object we hinted towards
    public bool startAutomatically = true;
    public int maxPairsToFind = 10;
    
    /* Our tracked match pair sets, divided up by a list of pairs as well as specific objects referenced by their names, A and B. These should match!
    *  A public view of these was not created as these are read only and we only have a getter for a limited few values.
    */
    private Dictionary<string, CollectibleInventoryItem> inventoryObjects = new Dictionary<string, CollectibleInventoryItem>();
    /// <summary>
    /// Keys are A-side names. A pair lives in exactly one of remaining or found once play has
    /// started.
    /// </summary>
    private Dictionary<string, Pair<MatchPairsObject, MatchPairsObject>> remainingMatchPairsToFind  = new Dictionary<string, Pair<MatchPairsObject, MatchPairsObject>>(); // Our remaining objects still not found by the player.
    private Dictionary<string, Pair<MatchPairsObject, MatchPairsObject>> allMatchPairsToFind = new Dictionary<string, Pair<MatchPairsObject, MatchPairsObject>>(); // The objects we need to find (we can use this to repopulate our currentMatchPairs object, which may have removed objects
    private Dictionary<string, Pair<MatchPairsObject, MatchPairsObject>> foundMatchPairs = new Dictionary<string, Pair<MatchPairsObject, MatchPairsObject>>(); // Our found objects by the player

    /*
     * Static instance of our MatchPair scene.
     */
	public static MatchPairsScene Instance {
		get { return instance;}
	}

    /*
     * Public Objects
     * These are the values and objects other scenes/classes may want to reference.
     */

    // Pairs Left to find
    public int PairsLeft {
        get {
            return remainingMatchPairsToFind.Count;
        }
    }
	public MatchPairHUD matchPairHUD { // MatchPair specific hud
		get {
			return currentHUD;
		}
	}

	void Awake() {
        instance = this; // Set our current MP instance.
	}

	/*
	 * This occurs when the scene loads.
	 * This includes all assets in the scene. However, we should not show the scene,
     * so we have to start it.
	 */
	override protected void OnSceneLoaded() {
		base.OnSceneLoaded(); // Should call our default behavior of loading the save file, and starting any cutscense if there is one.

        SceneManager.CumulativeStats.LoadFindAndSeekTime();

        if (startAutomatically)
        {
            StartLoad();
        }

        // Error counts load here while ILoadScene is still waiting, so they are in place before
        // its completion check reads them.
        SceneManager.CumulativeStats.LoadSceneMatchPairErrors();

        //Send minigame started stat
        MiniGame.Start(SceneManager.Instance.currentScene.ToString());
	}

    //Called when the scene has faded in
    public override void OnSceneFadeInComplete()
    {
        //Reset the timer
        SceneManager.CumulativeStats.currentTimeInFindAndSeek = 0;
        base.OnSceneFadeInComplete();

        //If the hint hoarder achievement is still locked, start the timer
        if (!AchievementSystem.Instance.IsAchievementUnlocked(AchievementSystem.ACHIEVEMENT_TYPE.HINT_HOARDER))
        {
            // The coroutine is started by name, so renaming StartTimer breaks this call without a
            // compile error.
            StartCoroutine("StartTimer");
        }
    }

    /*
     * This coroutine checks to see if we have surpassed our hint hoarder time.
     * If we have, we process the achievement and stop the timer.
     */
    IEnumerator StartTimer()
    {
        while (true)
        {
            SceneManager.CumulativeStats.currentTimeInFindAndSeek += Time.deltaTime;

            //Check if it's time to update hint hoarder acheivement
            if (SceneManager.CumulativeStats.currentTimeInFindAndSeek >= SceneManager.CumulativeStats.hintHoarderTime &&
                SceneManager.CumulativeStats.numberOfHintsUsedInScene == 0)
            {
                AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.HINT_HOARDER);
                break;
            }

            yield return null;
        }
    }
	
    /*
     * This is called when we select a new object.
     * Since we can only have two matching pairs selected at any time, we will unselect an
     * object if we hit more than 2 since two objects are selected.
     * 
     * Params:
     * MatchPairsObject pairObject - reference to the object selected
     */
	public void OnObjectSelected( MatchPairsObject pairObject ) {
        if (lastObjectSelected != null && lastObjectSelected != pairObject)
		{
			lastObjectSelected.UnselectObject();
            // Picking a different object that is not the partner of the previous one counts as one
            // error. Reselecting the same object changes nothing.
            if (pairObject.other != lastObjectSelected)
            {
                SceneManager.CumulativeStats.matchPairErrors += 1;
            }
		}
        
        lastObjectSelected = pairObject;

		updateHintObject();
	}

    /* 
    *  Calling StartLoad is only used when we are not loading this
    *  scene automatically. For example, in a level with multiple minigames,
    *  we may not want to automatically load each minigame as we enter the scene.
    *  So, we can pass false for the class member startAutomatically so that the class
    *  does not load initially, and swoop in later when we need to.
    */
    public void StartLoad()
    {
        if (alreadyLoaded) {
            Debug.LogError("MatchPairScene is already loaded, why are we trying to load it again?");
        }

        alreadyLoaded = true;

        StartCoroutine(ILoadScene());
    }

    /* 
    *  This enumerator takes the objects in our PairAHeirarchy and PairBHeirarchy
    *  and assigns them as matching pairs.
    *  
    *  This function first finds and orders our pair objects alphabetically,
    *  and then searches for our inventory objects. Finally, we load our state
    *  so we know what remaining objects still exists, if anything.
    *  
    *  We save this state every time we process the object is found somewhere else
    */
	IEnumerator ILoadScene() {
		// currentHUD is only assigned after this delay. Selections or hint updates before then
		// would find it null.
		yield return new WaitForSeconds(0.1f);
		
		currentHUD = HUD.Instance.LoadMatchPairHUD(); // We load and fetch our MatchPair HUD
		
		/*
		 * Here we linq query our MatchPairs objects to order them
		 */ 
		IEnumerable<MatchPairsObject> matchPairAObjects = new List<MatchPairsObject>(PairAHeirarchy.GetComponentsInChildren<MatchPairsObject>()).OrderBy(pair => pair.name); // Make sure they are all in the same order
		IEnumerable<MatchPairsObject> matchPairBObjects = new List<MatchPairsObject>(PairBHeirarchy.GetComponentsInChildren<MatchPairsObject>()).OrderBy(pair => pair.name); // by first name first

		// This is how we asset that both of our heirarchies should be the same size for match pairs.
		// If they are not the same, we have made a mistake, and some pairs will not connect at all.
		if (matchPairAObjects.Count() != matchPairBObjects.Count()) {
			Debug.LogError("Match pairs are not equal in length! Missing something?");
		}

        // For every pair, we need to set disabled to true by default for both, which keeps our save states from getting screwed up.
		for (int i = 0; i < matchPairAObjects.Count(); i++) {
            MatchPairsObject pairObjectA = matchPairAObjects.ElementAt(i);
            MatchPairsObject pairObjectB = matchPairBObjects.ElementAt(i);
			
            pairObjectA.other = pairObjectB;
            pairObjectB.other = pairObjectA;

            // Every pair starts disabled. Only pairs chosen in PickCurrentList or listed as
            // remaining in LoadState are switched back on.
            pairObjectA.disabled = true;
            pairObjectB.disabled = true;

            // Pairs are keyed by the A object's name only. Saved state, inventory lookups and
            // OnSceneObjectGrabbed all use these A names.
            allMatchPairsToFind[pairObjectA.name] = new Pair<MatchPairsObject, MatchPairsObject>(pairObjectA, pairObjectB);
            
            // A objects stay active and B objects start inactive. Chosen pairs have both sides
            // activated later.
            pairObjectA.gameObject.SetActiveRecursively(true);
            pairObjectB.gameObject.SetActiveRecursively(false);
        }

		//Find all the inventory objects in the scene
		CollectibleInventoryItem[] invObjects = FindObjectsOfType(typeof(CollectibleInventoryItem)) as CollectibleInventoryItem[];
		foreach(CollectibleInventoryItem invObj in invObjects)
		{
			inventoryObjects.Add(invObj.name, invObj);
		}

        // The remaining list only exists after a first visit, so its absence means this is a fresh
        // start and pairs are picked at random.
        if (!SceneState.hasKey(REMAINING_MATCH_PAIR_OBJECTS)) {
            PickCurrentList();
        }
		else {
			LoadState();
        }
		
		updateHintObject();
		
		// Update our match pair HUD to track the first pair object
		// This initializes our HUD.
        MatchPairsScene.Instance.matchPairHUD.UpdateMessage();

        /*
         * We loop through our all objects loop, and figure out whether we have already found the object.
         * If we found the object, we should remove the colliders from that object.
         * This is our default behavior, but mostly our check in OnSceneObjectGrabbed should take care of
         * removing the collider properly.
         * This check is put in for testing besides putting hours to load the scene and find each item.
         * As such, we grab from our remainingMatchPairs, which in the case of our loaded state, is only
         * our unfound objects.
         */
        IEnumerable<Pair<MatchPairsObject, MatchPairsObject>> remainingMatchPairsList = remainingMatchPairsToFind.Values;
        foreach (Pair<MatchPairsObject, MatchPairsObject> curPair in allMatchPairsToFind.Values) {
            // Contains compares Pair references. This works because LoadState and PickCurrentList
            // store the same Pair instances taken from allMatchPairsToFind. Every pair not still
            // remaining loses its colliders, including pairs never chosen.
            if (!remainingMatchPairsList.Contains(curPair)) {
                // Removing our collider with respect to whether it exists.
                Collider curCollider;

                curCollider = curPair.First.gameObject.collider;
                if (curCollider != null) {
                    Destroy(curCollider);
                }

                curCollider = curPair.Second.gameObject.collider;
                if (curCollider != null) {
                    Destroy(curCollider);
                }
            }
        }

        // Finish the minigame if everything has already been found
        if (IsMatchPairComplete())
        {
            // A puzzle already finished on load, such as one restored from a save or
            // auto-completed, is completed again here, and its achievements are rechecked.
            OnCompleteMatchPairScene();
            // SendMessage reaches only components on this GameObject, and DontRequireReceiver
            // keeps it from logging when none handles it.
            SendMessage("MatchPairFinished", SendMessageOptions.DontRequireReceiver);

        }
    }

    /*
     * This function populates our current list by finding unused objects to add to
     */
    private void PickCurrentList() {
        /* Loop through our inventory items searching for match pair objects, so we dont double up
         * on items. For example, we cant have a randomly generated key and also the chest key once we
         * begin randomly generating.
         */
        List<string> usedMatchPairItems = new List<string>();
		foreach(CollectibleInventoryItem curItem in inventoryObjects.Values)
		{
            MatchPairsObject matchPairsObject = curItem.GetComponent<MatchPairsObject>();
            if (matchPairsObject != null && !usedMatchPairItems.Contains(matchPairsObject.name))
            {
                usedMatchPairItems.Add(matchPairsObject.name);
            }
		}
        // Then we add our mandatory items
        for(int i = 0; i < mandatoryItems.Length; i++) {
            usedMatchPairItems.Add(mandatoryItems[i].name);
        }


        // Then, we pick random items if needed until we have enough 
        while ((usedMatchPairItems.Count < maxPairsToFind || CheatSystem.Instance.GrindModeEnabled) && usedMatchPairItems.Count < allMatchPairsToFind.Count) {
            KeyValuePair<string, Pair<MatchPairsObject, MatchPairsObject>> randomMatchPair = allMatchPairsToFind.ElementAt(Random.Range(0, allMatchPairsToFind.Count));
            if (!usedMatchPairItems.Contains(randomMatchPair.Key)) {
                usedMatchPairItems.Add(randomMatchPair.Key);
            }
        }

		if(CheatSystem.Instance.AutoCompletePuzzles)
		{
			foreach(CollectibleInventoryItem inventoryObject in inventoryObjects.Values)
			{
				if(inventoryObject.gameObject.GetComponent<MatchPairsObject>() != null)
				{
					InventoryManager.Instance.OnAddItem(inventoryObject.inventoryPrefabName, false);	
				}
			}
			// Clearing the list means no pair is enabled and nothing remains to find, so
			// ILoadScene treats the puzzle as already complete.
			usedMatchPairItems.Clear();	
		}

        // Then we actually setup our current pairs, and enable our value pairs.
        foreach(string key in usedMatchPairItems) {
            // Each key here must be an A-side name in allMatchPairsToFind, or the lookup throws.
            // This applies to inventory and mandatory item names too.
            allMatchPairsToFind[key].First.gameObject.SetActiveRecursively(true);
            allMatchPairsToFind[key].Second.gameObject.SetActiveRecursively(true);

            allMatchPairsToFind[key].First.disabled = false;
            allMatchPairsToFind[key].Second.disabled = false;

            remainingMatchPairsToFind[key] = allMatchPairsToFind[key];
        }
        usedMatchPairItems.Clear();
    }

    /* 
    * This simply saves the objects still remaining or found.
    */
    private void SaveState() {
        SceneState.AddObject(REMAINING_MATCH_PAIR_OBJECTS, JsonMapper.ToJson(new List<string>(remainingMatchPairsToFind.Keys)));
        SceneState.AddObject(FOUND_MATCH_PAIR_OBJECTS, JsonMapper.ToJson(new List<string>(foundMatchPairs.Keys)));
    }

    /*
    * This loads our current state for our objects. We add the found to our found dictionary
    * and remove them as necessary.
    */
	private void LoadState() {
        if (SceneState.hasKey(REMAINING_MATCH_PAIR_OBJECTS)) {
            List<string> remainingMatchPairList = JsonMapper.ToObject<List<string>>(SceneState.getValue(REMAINING_MATCH_PAIR_OBJECTS));
            for (int i = 0; i < remainingMatchPairList.Count; i++) {
                // A saved name with no matching pair in allMatchPairsToFind throws here, so
                // renaming scene objects breaks existing saves.
                remainingMatchPairsToFind[remainingMatchPairList[i]] = allMatchPairsToFind[remainingMatchPairList[i]];
                remainingMatchPairsToFind[remainingMatchPairList[i]].First.disabled = false;
                remainingMatchPairsToFind[remainingMatchPairList[i]].Second.disabled = false;
                remainingMatchPairsToFind[remainingMatchPairList[i]].First.gameObject.SetActiveRecursively(true);
                remainingMatchPairsToFind[remainingMatchPairList[i]].Second.gameObject.SetActiveRecursively(true);
            }
        }

        if (SceneState.hasKey(FOUND_MATCH_PAIR_OBJECTS)) {
            List<string> foundMatchPairList = JsonMapper.ToObject<List<string>>(SceneState.getValue(FOUND_MATCH_PAIR_OBJECTS));
            for (int i = 0; i < foundMatchPairList.Count; i++) {
                foundMatchPairs[foundMatchPairList[i]] = allMatchPairsToFind[foundMatchPairList[i]];
                // Found pairs are destroyed outright rather than re-enabled, so they never take
                // part in play again.
                Destroy(foundMatchPairs[foundMatchPairList[i]].First.gameObject);
                Destroy(foundMatchPairs[foundMatchPairList[i]].Second.gameObject);
            }
        }

		
	}

    /*
    * This updates our matching pair hint object as necessary.
    * Initially, we simply select a random remaining object to point to, but once an object is
    * selected, we try and give the player the matching object of the one of the two selected
    * objects.
    */
    private void updateHintObject() {
        // Once we select an object, update the hint object to an object that matches the currently selected object
        if (lastObjectSelected != null)
        {
            // While an object is selected, the hint always points at its partner rather than a
            // random object.
            lastHintObject = lastObjectSelected.other;
			currentHUD.setNextHintObject(lastHintObject, true);
            return;
        }

        // Ignore this is we only have one or less items left
        if (remainingMatchPairsToFind.Values.Count > 1)
        {
            do
            {
                Pair<MatchPairsObject, MatchPairsObject> objectPair = remainingMatchPairsToFind.Values.ToList()[Random.Range(0, remainingMatchPairsToFind.Values.Count)]; // Randomize hints

                if (Random.Range(0, 2) == 1)
                {
                    lastHintObject = objectPair.First;
                }
                else
                { 
                    lastHintObject = objectPair.Second;

                }
            }
            while (lastHintObject.IsGrabbed());
            currentHUD.setNextHintObject(lastHintObject, false);
        }
    }
	
    /*
    * Called by our parent SceneRoot. Disable the item and send a message for the parent class(es) to take ownership.
    * 
    * Parameters:
    * SceneObject curItem - the inventory item to process and unparent to a new owner.
    */
	private void OnFlyStarted(SceneObject curItem) {
        SendMessage("OnMatchPairItemFlyStarted", curItem, SendMessageOptions.DontRequireReceiver);
		// Clearing the selection makes the next hint a random remaining object again.
		lastObjectSelected = null;
		updateHintObject();
		
	}
	
    /* 
     * Called by our inventory object fly finished. In this case, this is called
     * after our parent class (the room scene) has taking care of the object once grabbed.
     * 
     * Parameters:
     * GameObject item - the inventory object to destroy.
     */
	public void OnFlyFinished(GameObject item) {
		Destroy(item);
	}
	
    /*
     * Called by the object that is being grabbed. "Grabbed" simply means it is the selected
     * object that was just clicked on.
     * 
     * Parameters:
     * string objName - the name of game object being grabbed removes it from the remaining objects list.
     */
	public void OnSceneObjectGrabbed(string objName) {
		// Only A-side names of pairs still remaining are handled. B names and repeated grabs are
		// ignored.
		if (!remainingMatchPairsToFind.ContainsKey(objName)) {
			return;
		}
		
		foundMatchPairs[objName] = remainingMatchPairsToFind[objName];
		remainingMatchPairsToFind.Remove(objName);
        // State is saved after every grab, so leaving mid-puzzle resumes with the same remaining
        // pairs.
        SaveState(); // We save our state in case the player exits the puzzle before completing it. 

		//Is this match pair complete? Finish the scene, otherwise update the HUD
		if (IsMatchPairComplete()) {
            OnCompleteMatchPairScene();
			SendMessage("MatchPairFinished", SendMessageOptions.DontRequireReceiver); //The "normal" behavior will add the item to the inventory
		} else {
			MatchPairsScene.Instance.matchPairHUD.UpdateMessage();
		}
	}
    /*
     * Tallys up achievements at the end of our match pair scene.
     */
    private void OnCompleteMatchPairScene() {
        MiniGame.Complete(SceneManager.Instance.currentScene.ToString());
        if (SceneManager.CumulativeStats.numberOfHintsUsedInScene == 0)
        {
            AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.I_FOUND_I_SOUGHT_I_CONQUERED);
        }
        // Up to 3 wrong picks still earn this achievement.
        if (SceneManager.CumulativeStats.matchPairErrors <= 3)
        {
            AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.PERFECT_PAIRER);
        }
    }
	
	/*
     * Called from our member function OnSceneObjectGrabbed. If our remaining objects to find list
     * is empty, simply return true.
     */
	private bool IsMatchPairComplete() {
		return remainingMatchPairsToFind.Count == 0;
	}

	public bool DoesMatchPairHaveOneItemRemaining() {
		return remainingMatchPairsToFind.Count == 1;
	}
    
    /* 
     * These are settings for our MatchPair scene. 
     * The middle bar is open, and we have hints.
     */
    override protected bool NeedsMiddleBarOpen() {
        return true;
    }
    
    override protected bool HasHints() {
        return true;
    }
	
	
}
