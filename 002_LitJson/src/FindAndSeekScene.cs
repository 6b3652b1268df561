/*
 * Runs a hidden-object round. When the scene loads it gathers every FindAndSeekObject and
 * CollectibleInventoryItem by GameObject name. It then either draws a fresh random set to find or
 * restores the set saved in SceneState, removes what is already found, and hands the ordered
 * remaining list to the HUD. OnSceneObjectGrabbed then removes each found item from the remaining
 * lists and dictionary, saves state after every grab, and raises achievements and the finish
 * message once nothing is left. The remaining list, remaining dictionary and found-name lists must
 * stay in step, since saveState rebuilds the saved strings from them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FindAndSeekScene : SceneRoot
{
	public Material cheatOutlineMaterial;

	/// <summary>
	/// Items that the random trim in pickCurrentList never removes; they are also moved to the
	/// front of the collect list.
	/// </summary>
	public System.Collections.Generic.List<FindAndSeekObject> MandatoryItems;
	
	private FindAndSeekHUD findAndSeekHUD;

	private Dictionary<string, CollectibleInventoryItem> inventoryObjects = new Dictionary<string, CollectibleInventoryItem>();
	private Dictionary<string, FindAndSeekObject> findAndSeekObjects = new Dictionary<string, FindAndSeekObject>();
	private Dictionary<string, SceneObject> allSceneObjects = new Dictionary<string, SceneObject>();

	public FindAndSeekHUD FindAndSeekHUD
	{
		get { return findAndSeekHUD; }
	}

	private List<FindAndSeekObject> fsObjectList = new List<FindAndSeekObject>();

	private List<FindAndSeekObject> remainingFindAndSeekObjects = new List<FindAndSeekObject>();
	private List<CollectibleInventoryItem> remainingCollectibleInventoryItems = new List<CollectibleInventoryItem>();
	private List<SceneObject> remainingSceneObjectsToCollect = new List<SceneObject>();
	private Dictionary<string, SceneObject> remainingSceneObjectDictionary = new Dictionary<string, SceneObject>();
	
	/// <summary>
	/// When false, OnSceneLoaded skips setup, and SetUpFindAndSeek must be called from elsewhere,
	/// at most once.
	/// </summary>
	public bool SetUpAutomatically = true;
	
	/// <summary>
	/// Target total of items to collect, counting collectible inventory items as well as
	/// find-and-seek objects.
	/// </summary>
	public int numObjectsToFind = 10;

	private static FindAndSeekScene instance;
	public static FindAndSeekScene Instance
	{
		get { return instance; }
	}

	void Awake()
	{
		// Set in Awake so other objects can reach the scene through Instance; a later Awake on
		// another instance replaces it.
		instance = this;
	}

	private bool isSetUp = false;

	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded();
		SceneManager.CumulativeStats.LoadFindAndSeekTime();
		if(SetUpAutomatically)
		{
			SetUpFindAndSeek();
		}


        // Registers the mini game under the current scene's name; MiniGame.Complete uses the same
        // key when the last item is collected.
        MiniGame.Start(SceneManager.Instance.currentScene.ToString());
    }

	public override void OnSceneFadeInComplete ()
	{
		// Resets the per-scene timer that StartTimer counts, so time before the fade-in finishes
		// is not counted.
		SceneManager.CumulativeStats.currentTimeInFindAndSeek = 0;
		base.OnSceneFadeInComplete ();
		
		if(!AchievementSystem.Instance.IsAchievementUnlocked(AchievementSystem.ACHIEVEMENT_TYPE.HINT_HOARDER))
		{
			// Started by name, and only while the achievement is still locked.
			StartCoroutine("StartTimer");
		}
	}
	
	IEnumerator StartTimer()
	{
		while(true)
		{
			SceneManager.CumulativeStats.currentTimeInFindAndSeek += Time.deltaTime;
			
			// Adds the frame time each frame and unlocks HINT_HOARDER once the time reaches
			// hintHoarderTime with no hints used in the scene, then ends; while hints have been
			// used it keeps running every frame.
			if((SceneManager.CumulativeStats.currentTimeInFindAndSeek >= SceneManager.CumulativeStats.hintHoarderTime) && SceneManager.CumulativeStats.numberOfHintsUsedInScene == 0)
			{
				AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.HINT_HOARDER);
				yield break;
			}
			yield return null;
		}
	}

	public SceneObject OnGetSceneObject(string name)
	{
		// Only items still to be found are returned; an item already found, or one never in play,
		// gives null and a warning.
		if(remainingSceneObjectDictionary.ContainsKey(name))
		{
			return remainingSceneObjectDictionary[name];
		}
		Debug.LogWarning("trying to get scene object: " + name + " that's not in the current scene");
		return null;
	}

	public void SetUpFindAndSeek()
	{
		// Guards against a second setup, which would add the same names to the dictionaries again.
		if(!isSetUp)
		{
			isSetUp = true;
			StartCoroutine(loadScene());
		}
		else
		{
			Debug.LogError("You are trying to set up a find and seek which is already set up.");
		}
	}

	IEnumerator loadScene()
	{
		// Dictionary.Add throws if two objects share a GameObject name, and allSceneObjects also
		// holds the inventory items, so names must be unique across both kinds.
		FindAndSeekObject[] fsObjects = FindObjectsOfType(typeof(FindAndSeekObject)) as FindAndSeekObject[];

		foreach (FindAndSeekObject fsObj in fsObjects) 
		{
			findAndSeekObjects.Add(fsObj.name, fsObj);
			allSceneObjects.Add(fsObj.name, fsObj);
		}
		
		yield return new WaitForSeconds(0.1f);
		
		CollectibleInventoryItem[] invObjects = FindObjectsOfType(typeof(CollectibleInventoryItem)) as CollectibleInventoryItem[];
		
		
		foreach (CollectibleInventoryItem invObj in invObjects) 
		{
			inventoryObjects.Add(invObj.name, invObj);
			allSceneObjects.Add(invObj.name, invObj);
		}

        // With no saved list this is a fresh visit, and a random set is drawn and saved; otherwise
        // the saved progress is restored.
        if (!SceneState.hasKey(CURRENT_FIND_AND_SEEK_OBJECTS))
		{
			pickCurrentList();
		}
		else
		{
			loadCurrentList();
		}

		foreach(FindAndSeekObject curFSObject in findAndSeekObjects.Values)
		{
			// Objects in play but no longer remaining were found on an earlier visit, so their
			// names are recorded and their whole GameObject is removed.
			if(fsObjectList.Contains(curFSObject))
			{
				//found object here so we need to remove it from the scene remaining to find
				if(!remainingFindAndSeekObjects.Contains(curFSObject))
				{
					foundSceneObjectItemNames.Add(curFSObject.name);
					foundFindAndSeekItemNames.Add(curFSObject.name);
					Destroy(curFSObject.gameObject);
				}
			}
			else
			{
				// On a restored visit, objects not in the saved list lose only their
				// FindAndSeekObject component; the GameObject itself stays in the scene.
				Destroy(curFSObject);
			}
		}

		foreach(CollectibleInventoryItem curCIObject in inventoryObjects.Values)
		{
			// Inventory items already collected are removed from the scene.
			if(!remainingCollectibleInventoryItems.Contains(curCIObject))
			{
				Destroy(curCIObject.gameObject);
			}
		}

		findAndSeekHUD = HUD.Instance.LoadFindAndSeekHUD();
		// The HUD receives the list in its saved or freshly shuffled order, with mandatory items
		// first.
		findAndSeekHUD.InitializeFindAndSeekList(remainingSceneObjectsToCollect);
		yield return new WaitForSeconds(0.1f);
        SendMessageUpwards("OnFindAndSeekFinishedLoading", SendMessageOptions.DontRequireReceiver);
        // A restored state with nothing left is finished straight away, with the same finish calls
        // as the last grab makes.
        if(isFindAndSeekComplete())
		{
			findAndSeekHUD.FindAndSeekFinished();
			SendMessage("FindAndSeekFinished", SendMessageOptions.DontRequireReceiver);
		}
	}

	private const string CURRENT_FIND_AND_SEEK_OBJECTS = "CURRENT_FIND_AND_SEEK_OBJECTS"; //combination of found and not found objects colon delimited
	private const string REMAINING_FIND_AND_SEEK_OBJECTS = "REMAINING_FIND_AND_SEEK_OBJECTS";  //remaining colon delimited
	private const string REMAINING_INVENTORY_OBJECTS = "REMAINING_INVENTORY_OBJECTS";
	private const string REMAINING_SCENE_OBJECTS = "REMAININ_SCENE_OBJECTS";

	private void pickCurrentList()
	{

		foreach(CollectibleInventoryItem invItem in inventoryObjects.Values)
		{
			remainingCollectibleInventoryItems.Add(invItem);
		}
		
		// Example: 15 find-and-seek objects, a numObjectsToFind of 10 and 2 inventory items give
		// 15 - 10 + 2 = 7 removals, leaving 8 objects plus 2 items, ten in all. With grind mode
		// on, no object is removed.
		fsObjectList = new List<FindAndSeekObject>(findAndSeekObjects.Values);
		///Must pick from the mandatory lists.
		int removeCount = fsObjectList.Count - numObjectsToFind + remainingCollectibleInventoryItems.Count;
		//while not done removing and we don't have the grind mode cheat on
		while(removeCount > 0 && !CheatSystem.Instance.GrindModeEnabled)
		{
			// Picks a random index; a mandatory item there is skipped and another draw is made
			// without counting down.
			int randomItemToRemove = UnityEngine.Random.Range(0, fsObjectList.Count);
			//here we need to check the mandatory list of items in the scene that can't be picked as random items to remove.
			if(!MandatoryItems.Contains(fsObjectList[randomItemToRemove]))
			{
				// Dropping the name from findAndSeekObjects also makes OnSceneObjectGrabbed ignore
				// that object.
				findAndSeekObjects.Remove(fsObjectList[randomItemToRemove].name);
				fsObjectList.RemoveAt(randomItemToRemove);
				removeCount--;
			}
		}

		foreach(FindAndSeekObject fsObj in fsObjectList)
		{
			remainingFindAndSeekObjects.Add(fsObj);
		}

		//remaining scene object list to find
		foreach(FindAndSeekObject fsObj in fsObjectList)
		{
			remainingSceneObjectDictionary.Add(fsObj.name, fsObj);
			// Inserting at a random index from 0 to Count shuffles the combined list of objects
			// and inventory items as it is built.
			remainingSceneObjectsToCollect.Insert(UnityEngine.Random.Range(0, remainingSceneObjectsToCollect.Count + 1), fsObj);
		}

		//remaining collectible inventory objects to find.
		foreach(CollectibleInventoryItem invItem in inventoryObjects.Values)
		{
			remainingSceneObjectDictionary.Add(invItem.name, invItem);
			remainingSceneObjectsToCollect.Insert(UnityEngine.Random.Range(0, remainingSceneObjectsToCollect.Count + 1), invItem);
		}
		
		foreach(FindAndSeekObject curFSObject in MandatoryItems)
		{
			remainingSceneObjectsToCollect.Remove(curFSObject);
			// Each mandatory item is moved to index 0 in turn, so they all lead the list, with the
			// last one in MandatoryItems first.
			remainingSceneObjectsToCollect.Insert(0, curFSObject);
		}
		
		if(CheatSystem.Instance.AutoCompletePuzzles)
		{
			AutoComplete();
		}

		// Saves at once so a later visit restores this same set instead of drawing a new one.
		saveState();
	}

	private void loadCurrentList()
	{
		// Names are in saved order; names with no matching object are skipped here, unlike the
		// lookups below.
		string[] curFound = this.SceneState.getValue(CURRENT_FIND_AND_SEEK_OBJECTS).Split(new char[]{':'});
		
		foreach(string curObjName in curFound)
		{
			if(findAndSeekObjects.ContainsKey(curObjName))
			{
				fsObjectList.Add(findAndSeekObjects[curObjName]);
			}
		}
		
		string[] curRemainingFindAndSeek = this.SceneState.getValue(REMAINING_FIND_AND_SEEK_OBJECTS).Split(new char[]{':'});
		
		// Splitting an empty string yields one empty element, so an empty saved value is caught
		// here and leaves the list empty.
		if(curRemainingFindAndSeek.Length > 0 && curRemainingFindAndSeek[0].Length > 0)
		{
			foreach(string fsObjName in curRemainingFindAndSeek)
			{
				// Every saved name must match an object gathered in loadScene, or the indexer
				// throws.
				remainingFindAndSeekObjects.Add(findAndSeekObjects[fsObjName]);
			}
		}
		
		string[] curRemainingInventoryObjects = this.SceneState.getValue(REMAINING_INVENTORY_OBJECTS).Split(new char[]{':'});

		if(curRemainingInventoryObjects.Length > 0 && curRemainingInventoryObjects[0].Length > 0)
		{
			foreach(string inventoryObjName in curRemainingInventoryObjects)
			{
				remainingCollectibleInventoryItems.Add(inventoryObjects[inventoryObjName]);
			}
		}
		
		string[] curRemainingSceneObjects = this.SceneState.getValue(REMAINING_SCENE_OBJECTS).Split(new char[]{':'});
		
		if(curRemainingSceneObjects.Length > 0 && curRemainingSceneObjects[0].Length > 0)
		{
			foreach(string sceneObjName in curRemainingSceneObjects)
			{
				// Restores the HUD order exactly as saved, and rebuilds the lookup from
				// allSceneObjects because the list mixes both kinds.
				remainingSceneObjectsToCollect.Add(allSceneObjects[sceneObjName]);
				remainingSceneObjectDictionary.Add(sceneObjName, allSceneObjects[sceneObjName]);
			}
		}

		if(CheatSystem.Instance.AutoCompletePuzzles)
		{
			AutoComplete();
		}
	}
	
	/// <summary>
	/// Treats every remaining item as found: names go to the found lists, all remaining collections
	/// are emptied, and each inventory item is handed straight to InventoryManager.
	/// </summary>
	private void AutoComplete()
	{
		foreach(FindAndSeekObject fsObj in remainingFindAndSeekObjects)
		{
			foundFindAndSeekItemNames.Add(fsObj.name);
		}
		
		remainingFindAndSeekObjects.Clear();
		
		foreach(SceneObject sObj in remainingSceneObjectsToCollect)
		{
			foundSceneObjectItemNames.Add(sObj.name);
		}

		remainingSceneObjectDictionary.Clear();
		remainingSceneObjectsToCollect.Clear();

		foreach(CollectibleInventoryItem invItem in remainingCollectibleInventoryItems)
		{
			InventoryManager.Instance.OnAddItem(invItem.name, false);
		}
		
		remainingCollectibleInventoryItems.Clear();
	}
	 
	/// <summary>
	/// For [a, b] the loop gives ":a:b" and the leading colon is cut to give "a:b"; an empty list
	/// gives an empty string.
	/// </summary>
	private static string convertListToNameString<T>(List<T> oList) where T : MonoBehaviour
	{
		string temp = string.Empty;
		foreach(T obj in oList)
		{
			temp += ":" + obj.name;
		}
		
		if(temp.Length > 0)
			return temp.Substring(1);
		
		return string.Empty;
	}

	/// <summary>
	/// Found names come first, then remaining names, with a colon only between non-empty parts:
	/// found [a] and remaining [b, c] give "a:b:c", and found [a] with nothing remaining gives "a".
	/// </summary>
	private static string convertSplitListIntoSingleList<T>(List<T> remainingList, List<string> foundList) where T : MonoBehaviour
	{
		if(foundList.Count > 0)
		{
			if(remainingList.Count > 0)
			{
				return string.Join(":", foundList.ToArray()) + ":" + convertListToNameString(remainingList);
			}
			else
			{
				return string.Join(":", foundList.ToArray());
			}
		}
		else
		{
			return convertListToNameString(remainingList);
		}
	}

	private List<string> foundFindAndSeekItemNames = new List<string>();
	private List<string> foundSceneObjectItemNames = new List<string>();

	private void saveState()
	{
		// The combined string keeps found and remaining objects so loadCurrentList can rebuild
		// fsObjectList, while the other keys hold only what is left.
		SceneState.AddObject(CURRENT_FIND_AND_SEEK_OBJECTS, convertSplitListIntoSingleList(remainingFindAndSeekObjects, foundFindAndSeekItemNames));
		SceneState.AddObject(REMAINING_FIND_AND_SEEK_OBJECTS, convertListToNameString(remainingFindAndSeekObjects));
		SceneState.AddObject(REMAINING_INVENTORY_OBJECTS, convertListToNameString(remainingCollectibleInventoryItems));
		SceneState.AddObject(REMAINING_SCENE_OBJECTS, convertListToNameString<SceneObject>(remainingSceneObjectsToCollect));
	}
	
	public void OnSceneObjectGrabbed(string objName)
	{
		// Names in neither dictionary, including objects trimmed out of play, are ignored.
		if(!inventoryObjects.ContainsKey(objName) && !findAndSeekObjects.ContainsKey(objName))
		{
			return;
		}


        findAndSeekHUD.OnDiscoverSceneObject(objName);

		// Inventory names are checked first; only find-and-seek names go into
		// foundFindAndSeekItemNames.
		if(inventoryObjects.ContainsKey(objName))
		{
			remainingCollectibleInventoryItems.Remove(inventoryObjects[objName]);
		}
		else
		{
			foundFindAndSeekItemNames.Add(objName);
			remainingFindAndSeekObjects.Remove(findAndSeekObjects[objName]);
		}
		
		remainingSceneObjectsToCollect.Remove(remainingSceneObjectDictionary[objName]);
		remainingSceneObjectDictionary.Remove(objName);
		
		// When more than five items remain, the item now at index 5 is passed to the HUD's
		// OnAddNewObjectToList.
		if(remainingSceneObjectsToCollect.Count > 5)
		{
			findAndSeekHUD.OnAddNewObjectToList(remainingSceneObjectsToCollect[5]);
		}
		
		// State is saved before the completion checks, so progress persists on every grab.
		saveState();
		
		// This achievement needs only the find-and-seek objects; completion below also waits for
		// the inventory items.
		if(remainingFindAndSeekObjects.Count == 0)
		{
			LORVOZALib.printXCodeLog("Hey we finished our find and seek so sending off the achievement for it");
			AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.I_SOUGHT_AND_FOUND);
		}
		
		if(remainingFindAndSeekObjects.Count == 1)
		{
			HUD.Instance.setLastObject(remainingFindAndSeekObjects[0]);
		}
		
		if(isFindAndSeekComplete())
		{
            MiniGame.Complete(SceneManager.Instance.currentScene.ToString());
			// The no-hint achievement checks the scene's hint count at the moment of completion.
			if(SceneManager.CumulativeStats.numberOfHintsUsedInScene == 0)
			{
				AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.I_FOUND_I_SOUGHT_I_CONQUERED);
			}
			findAndSeekHUD.FindAndSeekFinished();
			SendMessage("FindAndSeekFinished", SendMessageOptions.DontRequireReceiver);
		}
	}

	private bool isFindAndSeekComplete()
	{
		return remainingSceneObjectsToCollect.Count == 0;
	}

	/// <summary>
	/// Gives each remaining object the outline material with outline alpha set to 0, and adds an
	/// AnimatedOutline, iterating over a copy of the dictionary values.
	/// </summary>
	private void AddCheatOutlines()
	{
		List<FindAndSeekObject> temp = new List<FindAndSeekObject>(findAndSeekObjects.Values);
		
		foreach(FindAndSeekObject fsObj in temp)
		{
			if(remainingFindAndSeekObjects.Contains(fsObj))
			{
				fsObj.renderer.material = cheatOutlineMaterial;
				Color c = fsObj.renderer.material.GetColor("_OutlineColor");
				c.a = 0;
				fsObj.renderer.material.SetColor("_OutlineColor", c);
				fsObj.gameObject.AddComponent<AnimatedOutline>();		
			}
		}
	}
	
	/// <summary>
	/// Flips outlineEnabled on every object in findAndSeekObjects and resets outline alpha to 0;
	/// each needs the material and AnimatedOutline that AddCheatOutlines adds.
	/// </summary>
	private void OnToggleCheatOutline()
	{
		List<FindAndSeekObject> temp = new List<FindAndSeekObject>(findAndSeekObjects.Values);
		
		foreach(FindAndSeekObject fsObj in temp)
		{
			Color c = fsObj.renderer.material.GetColor("_OutlineColor");
			c.a = 0;
			fsObj.renderer.material.SetColor("_OutlineColor", c);
			
			fsObj.GetComponent<AnimatedOutline>().outlineEnabled = !fsObj.GetComponent<AnimatedOutline>().outlineEnabled;
		}
	}

	/// <summary>
	/// Drops the first three characters of each name and turns underscores into spaces, so
	/// "HO_Old_Key" becomes "Old Key"; names need at least three characters.
	/// </summary>
	public string getJsonItemsForTranslationFile()
	{
		string results = string.Empty;

		foreach(string s in allSceneObjects.Keys)
		{
			string sub = s.Substring(3);
			sub = sub.Replace('_', ' ');
			results += LanguageManager.ConvertStringToTranslationFileEntry(sub);
		}

		//remove the last comma.
		return results.Substring(0, results.Length - 1);
	}

    /// <summary>
    /// Both overrides tell SceneRoot that this scene keeps the middle bar open and offers hints.
    /// </summary>
    protected override bool NeedsMiddleBarOpen()
    {
        return true;
    }

    protected override bool HasHints()
    {
        return true;
    }
}
