/*
 * Runs scene changes as coroutines: it fades to black, tears down the old scene, loads the new one
 * additively, optionally adds a HUD, then fades back in and sends lifecycle messages to the new
 * scene. OnLoadScene picks one of two loaders by device memory. The low-memory loader destroys the
 * old level outright. The high-memory loader keeps a cache of SceneRoot objects keyed by Scene,
 * preloads adjacent scenes after each change and keeps them deactivated. A loadingScene flag
 * rejects overlapping requests, and StateManager receives the previous and last-saved scene so
 * either can be reloaded later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so Instance is null until this component has awoken; a later SceneManager
	/// overwrites it.
	/// </summary>
	private static SceneManager instance;
	private static float TIME_BEFORE_AUTOMATIC_RATING = 1800.0f; // 30 minutes
	
	public static SceneManager Instance
	{
		get
		{
			return instance;
		}
	}
	
	public Fader fader;
	/// <summary>
	/// Filled by OnStartLoadVignette and emptied by VignetteLoadedCheck once every operation has
	/// finished.
	/// </summary>
	private List<AsyncOperation> vignettesBeingLoaded = new List<AsyncOperation>();
	/// <summary>
	/// Cache used only on high-memory devices. Entries other than the current scene are kept
	/// deactivated until a load reuses them.
	/// </summary>
	private Dictionary<Scene, SceneRoot> currentlyLoadedScenes = new Dictionary<Scene, SceneRoot>();
	/// <summary>
	/// Scenes with an additive load in flight, checked so the same scene is not loaded twice at
	/// once.
	/// </summary>
	private List<Scene> scenesBeingLoaded = new List<Scene>();
	
	public Scene currentScene;
	public Scene previousScene;
	/// <summary>
	/// Static so the stats object outlives any one SceneManager; Start creates it only if none
	/// exists yet.
	/// </summary>
	private static CumulativeStats cumulativeStats;
	private bool currentSceneAllowsZooming;
	/// <summary>
	/// Makes the first counted scene skip its scene-end report, because no earlier level was
	/// started.
	/// </summary>
	private bool firstSceneLoaded;
	/// <summary>
	/// Guard against overlapping loads. It is set in OnLoadScene and cleared near the end of each
	/// loader. The high-memory loader clears it before its preloading tail, so a new load may begin
	/// while that tail runs.
	/// </summary>
	private bool loadingScene;
	private SceneRoot currentSceneRoot;
	/// <summary>
	/// The flag pair lets a new high-memory load wait for the previous loader's preload tail, and
	/// lets that tail stop early once someone is waiting.
	/// </summary>
	private bool smoothLoaderIsPlaying;
	private bool anotherSmoothLoaderWantsToStart;
	
	/// <summary>
	/// Time.time after which the next rating prompt may appear; it starts one full interval after
	/// launch.
	/// </summary>
	private float nextRatingPromptTime = TIME_BEFORE_AUTOMATIC_RATING;

	public static CumulativeStats CumulativeStats
    {
		get
		{
			return cumulativeStats;
		}

		set
		{
			cumulativeStats = value;
		}
	}

	private static bool SceneLoadShouldntBeSaved(Scene scene)
	{
		// By cutting off at a scene value of 100, menu scenes don't get saved, but level scenes do.
		return (int)scene < 100;
	}

	void Awake()
	{ 
		instance = this;
	}

	// Use this for initialization
	void Start()
	{
		if (cumulativeStats == null) 
		{
			cumulativeStats = new CumulativeStats();
		}
	}
	
	/// <summary>
	/// Reloads the scene that StateManager stored as the previous one, with the HUD, zoom and
	/// open-vignette settings recorded when it was left.
	/// </summary>
	public void OnLoadPreviousScene(bool destroyEverything=false)
	{
		Scene whatSceneToLoad = StateManager.Instance.GetPreviousSceneVisited();
		bool whatSceneToLoadNeedsHud = StateManager.Instance.GetPreviousSceneNeedsHud();
		bool whatSceneAllowsZooming = StateManager.Instance.GetPreviousSceneAllowsZooming();
		Vignette autoOpenVignette = StateManager.Instance.GetPerviousSceneOpenVignette();
		OnLoadScene(whatSceneToLoad, destroyEverything, whatSceneToLoadNeedsHud, whatSceneAllowsZooming, autoOpenVignette);
	}
	
	public void OnLoadLastSavedScene(bool destroyEverything = false)
	{
		Scene whatSceneToLoad = StateManager.Instance.GetLastSceneVisited();
		bool whatSceneToLoadNeedsHud = StateManager.Instance.GetLastSceneNeedsHud();
		bool whatSceneAllowsZooming = StateManager.Instance.GetLastSceneAllowsZooming();
		Vignette autoOpenVignette = StateManager.Instance.GetLastSceneOpenVignette();
		OnLoadScene(whatSceneToLoad, destroyEverything, whatSceneToLoadNeedsHud, whatSceneAllowsZooming, autoOpenVignette);
	}

	/// <summary>
	/// Entry point for all scene changes. A request made while another load is running is not
	/// queued; it is logged and dropped. The one exception is a level requested while a menu is
	/// current: that level is still recorded as the last scene, so resuming later goes to it.
	/// </summary>
	public void OnLoadScene(Scene scene, bool destroyEverything = false, bool loadHUD = false, 
													bool allowZooming = true, Vignette autoOpenVignette = Vignette.None, 
													bool skipFadeIn = false, bool skipFadeOut = false)
	{
		if (scene == Scene.MainMenu)
		{
			LORVOZALib.mainMenuShownEvent();
		}
			
		if(!loadingScene)
		{
			loadingScene = true;
			// High-memory devices keep scenes cached and preload neighbours; other devices load
			// each scene fresh.
			if(Bootloader.Instance.isHighMemoryDevice)
			{
				StartCoroutine(smoothSceneLoadHighMemory(scene, destroyEverything, loadHUD, allowZooming, autoOpenVignette, skipFadeIn, skipFadeOut));
			}
			else
			{
				StartCoroutine(smoothSceneLoadLowMemory(scene, destroyEverything, loadHUD, allowZooming, autoOpenVignette, skipFadeIn, skipFadeOut));
			}
		}
		else
		{
			Debug.LogError("Already loading a scene! Tried to load: " + scene);
			if(SceneLoadShouldntBeSaved(currentScene) && !SceneLoadShouldntBeSaved(scene))
			{// If the current scene shouldn't get saved as a LastScene, and the new level should, save the new level as the last scene loaded.
				StateManager.Instance.SetLastSceneLoadedState(scene, loadHUD, allowZooming);
			}
		}
	}

	public void OnStartLoadVignette(AsyncOperation vignette)
	{
		vignettesBeingLoaded.Add(vignette);
	}

	/// <summary>
	/// Polls once per frame until every tracked vignette operation reports isDone. With an empty
	/// list the first pass already counts as complete, but it still waits one frame before
	/// clearing.
	/// </summary>
	IEnumerator VignetteLoadedCheck()
	{
		bool complete = false;
		
		while(!complete)
		{
			complete = true;
			foreach(AsyncOperation vignette in vignettesBeingLoaded)
			{
				if(!vignette.isDone)
				{
					complete = false;
					break;
				}
			}
			
			yield return null;
		}
		
		vignettesBeingLoaded.Clear();
	}

	/// <summary>
	/// Frees as much as possible before loading, because the old level is destroyed before the new
	/// one is requested.
	/// </summary>
	IEnumerator smoothSceneLoadLowMemory(Scene scene, bool destroyEverything, bool loadHUD, bool allowZooming, Vignette autoOpenVignette, bool skipFadeIn, bool skipFadeOut)
	{
		// Records the outgoing scene and whether it had a HUD and zooming, for
		// OnLoadPreviousScene. This must run before currentScene is overwritten below.
		StateManager.Instance.SetPreviousSceneLoadedState(currentScene, HUD.Instance != null, CameraZoomer.Instance.enabled);
		CameraZoomer.Instance.enabled = allowZooming;
		currentSceneAllowsZooming = allowZooming;
		// The requested scene is saved before the premium redirect below, so the stored last scene
		// is the level asked for, not the upsell screen.
		if( !SceneLoadShouldntBeSaved(scene) )
		{
			StateManager.Instance.SetLastSceneLoadedState(scene, loadHUD, allowZooming);
		}

		// Scenes numbered 200 or higher need premium. Otherwise the upsell menu is prepared with
		// the requested scene and MainMenu as its targets, and the load becomes a full-teardown
		// load of the upsell scene with no HUD or zoom.
		if((int)scene >= 200 && !Bootloader.Instance.IsPremium)
		{
			UpSellMenu.SetUpMenu(UpSellMenu.UP_SELL_MENU_TYPE.HARD, scene, Scene.MainMenu);
			scene = Scene.UpSell;
			destroyEverything = true;
			loadHUD = false;
			allowZooming = false;
		}
		
		if(cumulativeStats != null)
		{
			cumulativeStats.WriteCumlativeStats(false, false);
		}
		
		previousScene = currentScene;
		currentScene = scene;
		GUIController.Instance.IsActive = false;
		
		// Only one SceneRoot is expected to exist here, since this loader never keeps other scenes
		// around.
		SceneRoot oldScene = FindObjectOfType(typeof(SceneRoot)) as SceneRoot;
		if(oldScene != null)
		{
			oldScene.SendMessage("OnSceneFadeOut" , SendMessageOptions.DontRequireReceiver);
		}

		GameObject currentLevel = null;
		// With skipFadeOut the screen goes opaque at once. Otherwise SetOpaque(false) starts a
		// fade that is polled every 0.1 s until the screen is black.
		if (skipFadeOut)
		{
			fader.SetOpaque(true);	
		}
		else
		{		
			
			fader.SetOpaque(false);
			while(!fader.IsBlack())
			{
				yield return new WaitForSeconds(0.1f);
			}
		}
		
		if(HUD.Instance != null)
		{
			HUD.Instance.DestroyPopupText();
		}
		
		if(oldScene != null)
		{
			oldScene.StopLoadingVignettes();
		}
		
		// Vignette loads are stopped, and any already started must finish before the old level is
		// destroyed.
		yield return StartCoroutine(VignetteLoadedCheck());
		yield return new WaitForSeconds(0.1f);
		
		if(oldScene != null)
		{
			currentLevel = oldScene.gameObject;
			// Only the SceneRoot component is removed here. Its GameObject is kept in currentLevel
			// and destroyed later, unless destroyEverything destroys it along with everything
			// else.
			Destroy(oldScene);
		}
		
		Bootloader.Instance.deletePrecahcedVideo(false);
		fader.SetOpaque(true);


		
		// Only scene values strictly above 100 are counted and reported.
		if ((int)scene > 100)
		{
			// IDs are the numeric value, a dash and the enum name; a scene with value 105 gives
			// "105-" followed by its name.
			string currentSceneID = ((int)previousScene).ToString() + "-" + previousScene.ToString();
			string newSceneID = ((int)scene).ToString() + "-" + scene.ToString();
			
			CumulativeStats.numberOfTimesSceneVisited++;
			if (!firstSceneLoaded)
			{
				firstSceneLoaded = true;
				// no end event for first level
			}
			else
			{
				CumulativeStats.Report(previousScene);
				LORVOZALib.sceneEndEvent(currentSceneID);
			}
			
			CumulativeStats.LoadSceneVisits(previousScene);	
			CumulativeStats.LoadSceneTouches(previousScene);
			CumulativeStats.LoadSceneHintsUsed(scene);

			LORVOZALib.sceneStartEvent(newSceneID);
		}
		
		
		if (destroyEverything)
		{
			// FindObjectsOfType returns only active objects. Every one outside the Bootloader's
			// hierarchy is destroyed.
			GameObject[] allObjects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
			Transform bootloaderTransform = (FindObjectOfType(typeof(Bootloader)) as Bootloader).transform;
			foreach(GameObject obj in allObjects)
			{
				if(obj.transform.root != bootloaderTransform)
				{
					Destroy(obj);
				}
			}
		}
		else
		{
			// On a partial teardown an old root is expected unless heading to the main menu.
			if(scene != Scene.MainMenu && currentLevel == null)
			{
				Debug.LogError("Didn't find a scene root to destroy!");
			}
			Destroy(currentLevel);
		}
		
		SoundManager.Instance.FadeOutSources();
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		yield return new WaitForSeconds(0.3f);
		
		// Yielding the AsyncOperation suspends the coroutine until the additive load finishes.
		yield return Application.LoadLevelAdditiveAsync(scene.ToString());
		bool isNewHUD = false;
		// A HUD scene is added only when one is requested and none survives from the previous
		// scene; the tablet or phone variant is chosen by Bootloader.
		if(loadHUD && HUD.Instance == null)
		{
			isNewHUD = true;
			if(Bootloader.Instance.IsTablet())
			{
				yield return Application.LoadLevelAdditiveAsync("HUD_tablet");
			}
			else
			{
				yield return Application.LoadLevelAdditiveAsync("HUD_phone");
			}
		}
		
		SceneRoot newScene = FindObjectOfType(typeof(SceneRoot)) as SceneRoot;
		currentSceneRoot = newScene;
		HUD hud = FindObjectOfType(typeof(HUD)) as HUD;
		
		// Turning the new root off around the camera reset means its components are re-enabled
		// only after the camera has been reset.
		newScene.gameObject.SetActiveRecursively(false);
		CameraZoomer.Instance.Reset(3.0f);
		newScene.gameObject.SetActiveRecursively(true);
		CameraZoomer.Instance.enabled = allowZooming;
		currentSceneAllowsZooming = allowZooming;
		
		if(hud != null)
		{
			if(isNewHUD)
			{
				hud.gameObject.SetActiveRecursively(true);
			}
			hud.SendMessage("OnLoaded" , SendMessageOptions.DontRequireReceiver);
		}
		TextureChooser.Instance.UpdateTextures(scene.ToString());
		yield return new WaitForSeconds(0.5f);
		
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		newScene.BroadcastMessage("OnSceneLoaded" , SendMessageOptions.DontRequireReceiver);
		
		yield return new WaitForSeconds(1.0f);
		
		// The auto-open vignette is shown only after all vignettes of the new scene report loaded,
		// while the screen is still black.
		if(autoOpenVignette != Vignette.None)
		{
			while(!newScene.allVignettesLoaded)
			{
				yield return new WaitForSeconds(0.1f);
			}
			
			newScene.OnShowVignette(autoOpenVignette);
		}
		
		if (!skipFadeIn)
		{
			yield return StartCoroutine(fader.fadeIn());
		}
		
		// The fader is set transparent even when the fade-in was skipped. The fade-in-complete
		// messages are then sent to the scene and HUD.
		fader.SetTransparent(true);
		newScene.BroadcastMessage("OnSceneFadeInComplete" , SendMessageOptions.DontRequireReceiver);
		
		if(hud != null)
		{
			hud.BroadcastMessage("OnSceneFadeInComplete" , SendMessageOptions.DontRequireReceiver);
		}

        handleTimeBasedRating(); // will show rating popup if needed

		loadingScene = false;
		
		// The achievement is checked after each load once the counted visits reach the stats
		// threshold.
		if (CumulativeStats.numberOfTimesSceneVisited >= CumulativeStats.sceneVisitThreshold)
		{
			AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.OK_ITS_OFFICIAL_IM_LOST);
		}

		
		GUIController.Instance.IsActive = true;
	}

	/// <summary>
	/// Keeps SceneRoots of nearby scenes loaded but deactivated. A change to a cached scene then
	/// only re-activates it instead of loading it.
	/// </summary>
	IEnumerator smoothSceneLoadHighMemory(Scene scene, bool destroyEverything, bool loadHUD, bool allowZooming, Vignette autoOpenVignette, bool skipFadeIn, bool skipFadeOut)
	{
		StateManager.Instance.SetPreviousSceneLoadedState(currentScene, HUD.Instance != null, CameraZoomer.Instance.enabled);
		CameraZoomer.Instance.enabled = allowZooming;
		currentSceneAllowsZooming = allowZooming;
		if( !SceneLoadShouldntBeSaved(scene) )
		{
			StateManager.Instance.SetLastSceneLoadedState(scene, loadHUD, allowZooming);
		}
		
		if((int)scene >= 200 && !Bootloader.Instance.IsPremium)
		{
			UpSellMenu.SetUpMenu(UpSellMenu.UP_SELL_MENU_TYPE.HARD, scene, Scene.MainMenu);
			scene = Scene.UpSell;
			destroyEverything = true;
			loadHUD = false;
			allowZooming = false;
		}
		
		if(cumulativeStats != null)
		{
			cumulativeStats.WriteCumlativeStats(false, false);
		}
		
		GUIController.Instance.IsActive = false;

		// The tracked root is used rather than a search, since several roots can exist at once.
		SceneRoot oldScene = currentSceneRoot;
		if(oldScene != null)
		{
			oldScene.StopLoadingVignettes();
		}
		
		// The fade to black starts first. The loader then waits for any earlier loader's preload
		// tail, raising the flag so that tail stops after its current load.
		fader.SetOpaque(false);
		while(smoothLoaderIsPlaying)
		{
			anotherSmoothLoaderWantsToStart = true;
			yield return new WaitForSeconds(0.1f);
		}
		anotherSmoothLoaderWantsToStart = false;
		smoothLoaderIsPlaying = true;
		
		previousScene = currentScene;
		currentScene = scene;

		if(oldScene != null)
		{
			oldScene.SendMessage("OnSceneFadeOut" , SendMessageOptions.DontRequireReceiver);
		}
		
		while(!fader.IsBlack())
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		if(HUD.Instance != null)
		{
			HUD.Instance.DestroyPopupText();
		}
		
		yield return StartCoroutine(VignetteLoadedCheck());
		yield return new WaitForSeconds(0.1f);
		
		if(oldScene != null)
		{
			// The old root is hidden and its vignettes freed but not destroyed yet; it is
			// destroyed after the new scene has faded in.
			oldScene.gameObject.SetActiveRecursively(false);
			oldScene.DestroyVignettes();
		}
		
		Bootloader.Instance.deletePrecahcedVideo(false);
		fader.SetOpaque(true);


		
		if ((int)scene > 100)
		{		
			string currentSceneID = ((int)previousScene).ToString() + "-" + previousScene.ToString();
			string newSceneID = ((int)scene).ToString() + "-" + scene.ToString();

			CumulativeStats.numberOfTimesSceneVisited++;
			if(!firstSceneLoaded)
			{
				firstSceneLoaded = true;
				// no end event for first level
			}
			else
			{
				CumulativeStats.Report(previousScene);
				LORVOZALib.sceneEndEvent(currentSceneID);
			}

			CumulativeStats.LoadSceneVisits(previousScene);	
			CumulativeStats.LoadSceneTouches(previousScene);
			CumulativeStats.LoadSceneHintsUsed(scene);
			
			LORVOZALib.sceneStartEvent(newSceneID);
		}
		
		if(destroyEverything)
		{
			GameObject[] allObjects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
			Transform bootloaderTransform = (FindObjectOfType(typeof(Bootloader)) as Bootloader).transform;
			
			foreach(GameObject obj in allObjects)
			{
				if(obj.transform.root != bootloaderTransform)
				{
					Destroy(obj);
				}
			}
			

			
			// Cached roots are inactive, so the FindObjectsOfType pass above does not return them;
			// they are destroyed here and the cache is emptied.
			foreach(SceneRoot curLoadedSceneRoot in currentlyLoadedScenes.Values)
			{
				if(curLoadedSceneRoot != null &&  curLoadedSceneRoot.gameObject != null)
				{
					Destroy(curLoadedSceneRoot.gameObject);					
				}
			}
			currentlyLoadedScenes.Clear();
		}
		
		SoundManager.Instance.FadeOutSources();
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		// A cached root is reused without loading. Otherwise the scene is loaded, and the only
		// active SceneRoot found afterwards is taken as the new one, because cached roots and the
		// old root are inactive at this point.
		if(currentlyLoadedScenes.ContainsKey(scene))
		{
			currentSceneRoot = currentlyLoadedScenes[scene];
		}
		else
		{
			yield return Application.LoadLevelAdditiveAsync(scene.ToString());
			
			currentSceneRoot = FindObjectOfType(typeof(SceneRoot)) as SceneRoot;
			currentlyLoadedScenes.Add(scene, currentSceneRoot);
		}
			
		bool isNewHUD = false;
		if(loadHUD && HUD.Instance == null)
		{
			isNewHUD = true;
			if(Bootloader.Instance.IsTablet())
			{
				yield return Application.LoadLevelAdditiveAsync("HUD_tablet");
			}
			else
			{
				yield return Application.LoadLevelAdditiveAsync("HUD_phone");
			}
		}
		
		HUD hud = FindObjectOfType(typeof(HUD)) as HUD;
		
		// For a reused root this is also what re-activates it after it was cached inactive.
		currentSceneRoot.gameObject.SetActiveRecursively(false);
		CameraZoomer.Instance.Reset(3.0f);
		currentSceneRoot.gameObject.SetActiveRecursively(true);
		CameraZoomer.Instance.enabled = allowZooming;
		currentSceneAllowsZooming = allowZooming;
		
		if(hud != null)
		{
			if(isNewHUD)
			{
				hud.gameObject.SetActiveRecursively(true);
			}
			hud.SendMessage("OnLoaded" , SendMessageOptions.DontRequireReceiver);
		}
		TextureChooser.Instance.UpdateTextures(scene.ToString());
		yield return new WaitForSeconds(0.5f);
		
		currentSceneRoot.BroadcastMessage("OnSceneLoaded" , SendMessageOptions.DontRequireReceiver);
		yield return new WaitForSeconds(0.1f);
		
		if(autoOpenVignette != Vignette.None)
		{
			while(!currentSceneRoot.allVignettesLoaded)
			{
				yield return new WaitForSeconds(0.1f);
			}
			
			currentSceneRoot.OnShowVignette(autoOpenVignette);
		}
		
		
		if (!skipFadeIn)
		{
			yield return StartCoroutine(fader.fadeIn());
		}
		
		fader.SetTransparent(true);
		currentSceneRoot.BroadcastMessage("OnSceneFadeInComplete" , SendMessageOptions.DontRequireReceiver);
		
		if(hud != null)
		{
			hud.BroadcastMessage("OnSceneFadeInComplete" , SendMessageOptions.DontRequireReceiver);
		}


		loadingScene = false;
        handleTimeBasedRating(); // will show rating popup if needed

		if (CumulativeStats.numberOfTimesSceneVisited >= CumulativeStats.sceneVisitThreshold)
		{
			AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.OK_ITS_OFFICIAL_IM_LOST);
		}
		
		// The preload list starts with the current scene so that its own root is never killed
		// below. Then come the back-button target, every active SceneChangeButton's target and the
		// root's extra adjacent scenes, with duplicates skipped.
		List<Scene> scenesToPreCache = new List<Scene>();

		scenesToPreCache.Add(scene);
		
		SceneSpecifier backButtonScene = currentSceneRoot.GetReturnScene();
		if(backButtonScene != null && !scenesToPreCache.Contains(backButtonScene.sceneToGoBackTo))
		{
			scenesToPreCache.Add(backButtonScene.sceneToGoBackTo);
		}
		
		SceneChangeButton[] scvButtons = FindObjectsOfType(typeof(SceneChangeButton)) as SceneChangeButton[];
		foreach(SceneChangeButton curSceneChangeButton in scvButtons)
		{
			if(!scenesToPreCache.Contains(curSceneChangeButton.scene))
			{
				scenesToPreCache.Add(curSceneChangeButton.scene);
			}
		}
		
		foreach(Scene curScene in currentSceneRoot.AdditionalAdjacentScenes)
		{
			if(!scenesToPreCache.Contains(curScene))
			{
				scenesToPreCache.Add(curScene);
			}
		}
		
		// The old root is always released, along with any cached root that is not on the preload
		// list or that the current root excludes.
		List<SceneRoot> scenesToKill = new List<SceneRoot>();
		
		if(oldScene != null)
		{
			scenesToKill.Add(oldScene);
		}
		foreach(SceneRoot curSceneRoot in currentlyLoadedScenes.Values)
		{
			if(!scenesToPreCache.Contains(curSceneRoot.OurSceneName) || currentSceneRoot.AdjacentScenesToNotLoad.Contains(curSceneRoot.OurSceneName))
			{
				scenesToKill.Add(curSceneRoot);
			}
		}
		
		foreach(SceneRoot curSceneRoot in scenesToKill)
		{
			currentlyLoadedScenes.Remove(curSceneRoot.OurSceneName);
			Destroy(curSceneRoot.gameObject);
		}

		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		GUIController.Instance.IsActive = true;

		// Missing scenes are loaded one at a time, skipping cached, excluded and in-flight ones.
		// After each load the loop leaves early if another high-memory load is waiting to start.
		foreach(Scene sceneToPreCache in scenesToPreCache)
		{
			if(!currentlyLoadedScenes.ContainsKey(sceneToPreCache) && !currentSceneRoot.AdjacentScenesToNotLoad.Contains(sceneToPreCache) && !scenesBeingLoaded.Contains(sceneToPreCache))
			{
				scenesBeingLoaded.Add(sceneToPreCache);
				yield return Application.LoadLevelAdditiveAsync(sceneToPreCache.ToString());				
				scenesBeingLoaded.Remove(sceneToPreCache);
			}
			
			if(anotherSmoothLoaderWantsToStart)
			{
				break;
			}
		}
		
		// Each active root, the newly preloaded ones included, is registered under its own scene
		// name, replacing older entries; every root except the current one is then deactivated.
		SceneRoot[] newlyLoadedSceneRootList = FindObjectsOfType(typeof(SceneRoot)) as SceneRoot[];
		foreach(SceneRoot loadedSceneRoot in newlyLoadedSceneRootList)
		{
			currentlyLoadedScenes[loadedSceneRoot.OurSceneName] = loadedSceneRoot;
			if(loadedSceneRoot != currentSceneRoot)
			{
				loadedSceneRoot.gameObject.SetActiveRecursively(false);
			}
		}
		
		smoothLoaderIsPlaying = false;
	}

	private void handleTimeBasedRating() 
	{
		// Prompts only in scenes valued above 114, and then waits another full interval. For
		// example, a load at Time.time 1900 into scene 120 shows the popup and sets the next time
		// to 3700.
		if( (int)currentScene > 114 && Time.time > nextRatingPromptTime )
		{
			nextRatingPromptTime = Time.time + TIME_BEFORE_AUTOMATIC_RATING;
			LORVOZALib.showRatePopupNow();
		}
	}

	public void PreloadScene(Scene sceneToPreload)
	{
		// Preloading is skipped on low-memory devices and for scenes already cached or loading.
		if(!Bootloader.Instance.isHighMemoryDevice || currentlyLoadedScenes.ContainsKey(sceneToPreload) || scenesBeingLoaded.Contains(sceneToPreload))
		{
			return;
		}

		StartCoroutine(handlePreloadingScene(sceneToPreload));
	}

	/// <summary>
	/// After the additive load, only the root whose OurSceneName matches is cached and deactivated.
	/// </summary>
	public IEnumerator handlePreloadingScene(Scene sceneToPreload)
	{
		scenesBeingLoaded.Add(sceneToPreload);
		yield return Application.LoadLevelAdditiveAsync(sceneToPreload.ToString());
		scenesBeingLoaded.Remove(sceneToPreload);

		SceneRoot[] newlyLoadedSceneRootList = FindObjectsOfType(typeof(SceneRoot)) as SceneRoot[];
		foreach(SceneRoot loadedSceneRoot in newlyLoadedSceneRootList)
		{
			if(loadedSceneRoot.OurSceneName == sceneToPreload)
			{
				currentlyLoadedScenes[loadedSceneRoot.OurSceneName] = loadedSceneRoot;
				loadedSceneRoot.gameObject.SetActiveRecursively(false);
				break;
			}
		}
	}
	
	public void ResetZoomerState()
	{
		// Restores the zoom setting that the last scene load chose.
		CameraZoomer.Instance.enabled = currentSceneAllowsZooming;
	}

	public Scene GetCurrentScene()
	{
		return currentScene;
	}
	
	public int GetChapter()
	{
		// Integer division by 100, so a scene value of 215 gives 2 and menu values below 100 give
		// 0.
		return ((int) currentScene) / 100;
	}

	private void GoToMainMenu()
	{
		if( currentScene != Scene.MainMenu )
		{
			// Goes to the main menu with a full teardown, no HUD and no zoom.
			OnLoadScene(Scene.MainMenu, true, false, false);
		}
	}
	
	void OnApplicationFocus( bool focus )
	{
		if(cumulativeStats != null)
		{
			cumulativeStats.OnApplicationFocus(focus);
		}
	}
	
	void OnApplicationQuit()
	{
		if(cumulativeStats != null)
		{
			cumulativeStats.OnApplicationQuit();
		}
	}
	
	public void BackButtonPressed()
	{
		// Three cases are handled in turn. A scene valued 100 or more with a HUD toggles the
		// in-game options. Any other scene valued above MainMenu returns to the main menu.
		// MainMenu itself or lower closes an open vignette, or quits when none is open.
		if((int)currentScene >= 100 && HUD.Instance != null)		
		{
			Debug.Log("we are in game show the the in game options menu");
			HUD.Instance.ToggleInGameOptions();
		}
		else if(currentScene > Scene.MainMenu)
		{
			Debug.Log("we are on some menu, go back to the main menu");
			OnLoadScene(Scene.MainMenu, true, false, false);
		}
		else
		{
			Debug.Log("we are on the main menu, so quit the app");
			// This path assumes currentSceneRoot is set, which both loaders do once a scene has
			// loaded.
			if(currentSceneRoot.getCurrentVignette() != null)
			{
				Debug.Log("Oh there is a vignette open, we should close that");
				currentSceneRoot.getCurrentVignette().Close(); 
			}
			else
			{
				Debug.Log("On main menu, no vignettes open, kill the app");
				LORVOZALib.closeAllActivities();
				Application.Quit(); 
			}
		}
	}

	public void GDNMainMenuButtonPressed()
	{
		Debug.Log("SceneManager.GDNMainMenuButtonPressed called");
		// Same main-menu load as the back button uses, skipped when already on the main menu.
		if( currentScene != Scene.MainMenu )
		{
			OnLoadScene(Scene.MainMenu, true, false, false);
		}
	}
}
