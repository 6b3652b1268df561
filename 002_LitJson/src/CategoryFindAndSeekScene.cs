/*
 * Runs a category-based hidden-object scene. On load it indexes every FindAndSeekCategory under
 * this object and their FindAndSeekCategoryObject children. It then either restores the chosen
 * categories and found objects from SceneState or picks a random subset. Found objects are
 * destroyed; the rest get trigger MeshColliders and are counted per category, and the HUD is built
 * from the selected list. Each grab arrives through OnSceneObjectGrabbed, which updates counts and
 * lists, saves, then checks for completion, the same save-then-check order loadScene ends with.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class CategoryFindAndSeekScene : SceneRoot 
{
	/// <summary>
	/// SceneState keys; per-category keys append '_' and the category name, e.g.
	/// FOUND_OBJECTS_IN_Tools for a category named Tools.
	/// </summary>
	private const string CATEGORIES_TO_FIND = "CATEGORIES_TO_FIND";
	private const string REMAINING_OBJECTS_IN = "REMAINING_OBJECTS_IN";
	private const string FOUND_OBJECTS_IN = "FOUND_OBJECTS_IN";	
	
	/// <summary>
	/// Upper bound on categories kept by buildNewList; not applied in grind mode or when a saved
	/// selection is restored.
	/// </summary>
	public int categoriesToFind;
	
	// from scene
	private Dictionary<string, FindAndSeekCategory> findAndSeekCategories = new Dictionary<string, FindAndSeekCategory>();
	/// <summary>
	/// Categories in play, a subset of findAndSeekCategories, and the list saveState writes out.
	/// </summary>
	private List<FindAndSeekCategory> selectedCategories = new List<FindAndSeekCategory>();	
	/// <summary>
	/// Keyed by GameObject name, so object names must be unique across all categories or
	/// Dictionary.Add throws in loadScene.
	/// </summary>
	private Dictionary<string, FindAndSeekCategoryObject> sceneObjects = new Dictionary<string, FindAndSeekCategoryObject>();
	private Dictionary<string, List<FindAndSeekCategoryObject>> sceneObjectsByCategory = new Dictionary<string, List<FindAndSeekCategoryObject>>();
	/// <summary>
	/// Reverse lookup from object name to its category name, used to route grabs and HUD positions.
	/// </summary>
	private Dictionary<string, string> categoryNameForSceneObject = new Dictionary<string, string>();
	// loaded/generated list
	private Dictionary<string, List<FindAndSeekCategoryObject>> remainingObjectsToFind = new Dictionary<string, List<FindAndSeekCategoryObject>>();
	/// <summary>
	/// Holds names, which stay usable after found objects are destroyed on reload.
	/// </summary>
	private Dictionary<string, List<string>> foundObjects = new Dictionary<string, List<string>>();

	private CategoryFindAndSeekHUD curHUD;
	/// <summary>
	/// Object the HUD points at for the next hint; null when no eligible object remains.
	/// </summary>
	private SceneObject forcedHintObject;
	
	private static CategoryFindAndSeekScene instance;
	public static CategoryFindAndSeekScene Instance { get { return instance; } }
	void Awake() 
	{
		// Single static reference set here; object scripts read it in their Start.
		instance = this;
	}
	
	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded();
		
		// Load FindAndSeek Time
		SceneManager.CumulativeStats.LoadFindAndSeekTime();
		
		StartCoroutine(loadScene());
		
		MiniGame.Start(SceneManager.Instance.currentScene.ToString());
	}
	
	/// <summary>
	/// Zeroes the time counter before the base fade-in handling, then runs the timer only while
	/// HINT_HOARDER is still locked; starting it by name lets StopCoroutine("StartTimer") end it.
	/// </summary>
	public override void OnSceneFadeInComplete()
	{
		// reset the time stat
		SceneManager.CumulativeStats.currentTimeInFindAndSeek = 0f;
		
		base.OnSceneFadeInComplete();
		
		// If they have 'gotten' the achievement, hinting won't matter
		if (!AchievementSystem.Instance.IsAchievementUnlocked(AchievementSystem.ACHIEVEMENT_TYPE.HINT_HOARDER))
			StartCoroutine("StartTimer");
	}
	
	// Time stat counter
	IEnumerator StartTimer()
	{
		// Adds each frame's time; with the default hintHoarderTime of 600 seconds and no hints
		// used, the achievement unlocks once 600 seconds have accumulated and the loop ends,
		// otherwise it keeps counting.
		while (true)
		{	
			// Keep track of time they spend in a sceen doing FindAndSeek
			SceneManager.CumulativeStats.currentTimeInFindAndSeek += Time.deltaTime;
			// If they get to the threashold and they have used no hints
			if (SceneManager.CumulativeStats.currentTimeInFindAndSeek >= SceneManager.CumulativeStats.hintHoarderTime && SceneManager.CumulativeStats.numberOfHintsUsedInScene == 0)
			{
				AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.HINT_HOARDER);
				yield break;	
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Each step reads what the one before filled in: indexing, then load or build of the
	/// selection, then counts and colliders, HUD, hint, save and finish check.
	/// </summary>
	IEnumerator loadScene()
	{
		// for some reason without this wait the coroutine will never run
		yield return new WaitForSeconds(.1f);
		
		// build list of categories prior to loading incase any listener is trying 
		// to register before we load the scene.  Don't send lists of elements at this time
		foreach(FindAndSeekCategory curCategory in GetComponentsInChildren<FindAndSeekCategory>()) // List of categories TOOL BELT
		{	
			// Keyed by GameObject name, so two categories with the same name make Add throw.
			findAndSeekCategories.Add(curCategory.name, curCategory);
			
			List<FindAndSeekCategoryObject> curListOfSceneObjects = new List<FindAndSeekCategoryObject>();
			sceneObjectsByCategory.Add(curCategory.name, curListOfSceneObjects);
			
			foreach(FindAndSeekCategoryObject curSceneObject in curCategory.GetComponentsInChildren<FindAndSeekCategoryObject>()) // List of objects
			{
				sceneObjects.Add(curSceneObject.name, curSceneObject);				
				curListOfSceneObjects.Add(curSceneObject);				
				categoryNameForSceneObject.Add(curSceneObject.name, curCategory.name);
			}
		}
		
		foreach(FindAndSeekCategoryObject curCatObject in sceneObjects.Values)
		{
			// Case-insensitive, so Key_STATIC also matches; the object is reparented to the
			// hierarchy root but stays indexed under its category because the lists were filled
			// before the move.
			if(curCatObject.name.ToLower().Contains("_static")){
				curCatObject.transform.parent = curCatObject.transform.root;
			};
		}

		// A saved selection takes priority; buildNewList runs only when there is no
		// CATEGORIES_TO_FIND entry.
		if( SceneState.hasKey(CATEGORIES_TO_FIND) )
		{
			loadFromSerializedData();
		}
		else
		{
			buildNewList();
		}
			
		foreach( FindAndSeekCategory curCategory in selectedCategories )
		{
			// Recounted rather than taken from the inspector: each object named in the found list
			// is destroyed, every other one adds one. Example: 4 objects with 1 found gives
			// objectsRemaining 3.
			curCategory.objectsRemaining = 0;
			
			foreach( FindAndSeekCategoryObject curObject in sceneObjectsByCategory[curCategory.name] )
			{
				if( foundObjects[curCategory.name].Contains(curObject.name) )
				{
					Destroy(curObject.gameObject);
					continue;
				}
				
				curCategory.objectsRemaining ++;
				
				// Only objects still to be found get a trigger MeshCollider.
				MeshCollider m = curObject.gameObject.AddComponent<MeshCollider>(); 
				m.isTrigger = true;
			}
		}
		
		curHUD = HUD.Instance.LoadCategoryFindAndSeekHUD();
		curHUD.InitializeFindAndSeekList(selectedCategories);

		// Needs curHUD, so it must follow LoadCategoryFindAndSeekHUD.
		SelectNewForcedHintObject();
		
		// Saving straight away stores a freshly built selection, so a reload restores the same
		// categories.
		saveState();
		
		// With auto-complete on, every object is in the found list, all counts are zero and the
		// scene completes at once.
		HandleFinishState();
	}
	
	private void loadFromSerializedData()
	{
		// Each name must exist in findAndSeekCategories or the lookup throws; names must not
		// contain ':'.
		string[] loadedCategoryNames = SceneState.getValue(CATEGORIES_TO_FIND).Split(':');
		
		foreach( string loadedCategoryName in loadedCategoryNames )
		{
			selectedCategories.Add( findAndSeekCategories[loadedCategoryName] );
			
			List<FindAndSeekCategoryObject> curList = new List<FindAndSeekCategoryObject>();
			
			// An empty saved value splits into a single empty entry, which matches no object name.
			foundObjects.Add( loadedCategoryName, new List<string>(SceneState.getValue(FOUND_OBJECTS_IN + '_' + loadedCategoryName).Split(':')) );
			
			string objectNamesSerialized = SceneState.getValue(REMAINING_OBJECTS_IN + '_' + loadedCategoryName);
			// Null or empty means nothing remains in this category, so the list stays empty.
			if( objectNamesSerialized != null && objectNamesSerialized.Length > 0 )
			{
				foreach( string curObjName in objectNamesSerialized.Split(':') )
				{
					curList.Add( sceneObjects[curObjName] );
				}
			}
			
			remainingObjectsToFind.Add( loadedCategoryName, curList );	
		}
	}
	
	private void buildNewList()
	{
		foreach(FindAndSeekCategory curCategory in findAndSeekCategories.Values)
		{
			selectedCategories.Add( curCategory );			
		}
		
		// Drops random categories until the target is met, e.g. 5 categories with categoriesToFind
		// 3 loses two; a target of zero or less removes all, grind mode keeps all.
		while(selectedCategories.Count > categoriesToFind && !CheatSystem.Instance.GrindModeEnabled)
		{
			int randomCategory = UnityEngine.Random.Range(0, selectedCategories.Count);
			selectedCategories.RemoveAt( randomCategory );
		}
					
		foreach( FindAndSeekCategory curCategory in selectedCategories )
		{
			List<FindAndSeekCategoryObject> curList = new List<FindAndSeekCategoryObject>();
			remainingObjectsToFind.Add(curCategory.name, curList);
			foundObjects.Add(curCategory.name, new List<string>());
			
			foreach( FindAndSeekCategoryObject curObject in sceneObjectsByCategory[curCategory.name] )
			{
				// Auto-complete marks every object found without adding it to the remaining list,
				// so loadScene destroys them all.
				if( !CheatSystem.Instance.AutoCompletePuzzles )
				{
					curList.Add( curObject );
				}
				else
				{
					// if auto complete is on, we just want to add it to the list of found objects without touching it
					foundObjects[curCategory.name].Add(curObject.name);
				}
			}
		}
	}
	
	/// <summary>
	/// Picks uniformly from remaining objects that still exist and are not flying; with none, the
	/// HUD is given null.
	/// </summary>
	private void SelectNewForcedHintObject()
	{
		List<FindAndSeekCategoryObject> validCategoryObjects = new List<FindAndSeekCategoryObject>();
		foreach(List<FindAndSeekCategoryObject> curList in remainingObjectsToFind.Values)
		{
			foreach( FindAndSeekCategoryObject sceneObject in curList )
			{
				// Unity's overloaded null check also filters out destroyed objects.
				if(sceneObject != null && !sceneObject.IsFlying())
				{
					validCategoryObjects.Add(sceneObject);
				}
			}			
		}
		
		if( validCategoryObjects.Count > 0 )
		{
			int index = UnityEngine.Random.Range(0, validCategoryObjects.Count);
			forcedHintObject = validCategoryObjects[index];
			curHUD.setNextHintObject(forcedHintObject);
		}
		else
		{
			// set the null hint
			forcedHintObject = null;
			curHUD.setNextHintObject(forcedHintObject);
		}
	}
	
	public Vector2 GetCategoryPosition(string objName)
	{
		// Throws KeyNotFoundException for a name not indexed in loadScene.
		return curHUD.GetTextPosition(categoryNameForSceneObject[objName]);
	}
	
	public void OnFlyStarted(SceneObject curObject)
	{
		// Re-rolls only when the object taking flight is the current hint target, moving the hint
		// off it.
		if( forcedHintObject != null && forcedHintObject == curObject )
		{
			SelectNewForcedHintObject();
		}
	}
	
	public void OnSceneObjectGrabbed(string objName)
	{
		// Names not indexed at load are ignored.
		if( !sceneObjects.ContainsKey(objName) )
		{
			return;
		}

		string categoryName = categoryNameForSceneObject[objName];
		
		FindAndSeekCategory category = findAndSeekCategories[categoryName];
		// Decremented before the HUD call so the HUD sees the new count; e.g. going from 2 to 1
		// makes getCurrentName return the singular name.
		category.objectsRemaining --;
		
		// Sent to this scene's own GameObject; DontRequireReceiver makes it a no-op when nothing
		// there handles it.
		SendMessage("OnFlyFinished", sceneObjects[objName].gameObject, SendMessageOptions.DontRequireReceiver);
		
		curHUD.OnDiscoverCategorySceneObject(selectedCategories);
		
		remainingObjectsToFind[categoryName].Remove( sceneObjects[objName] );
		foundObjects[categoryName].Add( objName );
		
		saveState();
		
		HandleFinishState();
	}
	
	private void HandleFinishState()
	{
		// Runs whenever every count is zero, including when loadScene reloads a completed scene.
		if( IsCategoryFindAndSeekComplete() )
		{
			MiniGame.Complete(SceneManager.Instance.currentScene.ToString());

			if( SceneManager.CumulativeStats.numberOfHintsUsedInScene == 0 )
			{
				AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.I_FOUND_I_SOUGHT_I_CONQUERED);
			}
			SendMessage("CategoryFindAndSeekFinished", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public bool IsCategoryFindAndSeekComplete()
	{
		// Also true for an empty selection, as there is nothing to check.
		foreach(FindAndSeekCategory curCat in selectedCategories)
		{
			if( curCat.objectsRemaining > 0 )
			{
				return false;
			}	
		}		
		
		return true;
	}
	
	private void saveState()
	{
		// loadFromSerializedData splits these values on ':'.
		SceneState.AddObjectNameList(CATEGORIES_TO_FIND, selectedCategories);
		
		foreach( FindAndSeekCategory curCat in selectedCategories )
		{
			SceneState.AddObjectNameList<FindAndSeekCategoryObject>(REMAINING_OBJECTS_IN + '_' + curCat.name, remainingObjectsToFind[curCat.name]);
			SceneState.AddObject(FOUND_OBJECTS_IN + '_' + curCat.name, string.Join(":", foundObjects[curCat.name].ToArray()));
		}
	}

	#region LANGUAGE_STUFF
	public string getJsonItemsForTranslationFile()
	{
		// Adds singular and plural names of every indexed category, not only selected ones, then
		// drops the final character; with no categories the empty string is returned.
		string p_return = string.Empty;
		
		foreach(FindAndSeekCategory cat in findAndSeekCategories.Values)
		{
			p_return += LanguageManager.ConvertStringToTranslationFileEntry(cat.singularName);
			p_return += LanguageManager.ConvertStringToTranslationFileEntry(cat.pluralName);
		}
		
		if(p_return.Length > 0)
		{
			return p_return.Substring(0, p_return.Length - 1);
		}	
		
		return p_return;
	}
	
	protected override bool NeedsMiddleBarOpen()
	{
		return true;
	}
	
	protected override bool HasHints ()
	{
		return true;
	}
	#endregion
}
