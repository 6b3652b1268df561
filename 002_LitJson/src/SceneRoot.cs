/*
 * Runs a scene after it loads. It localizes materials, hides nav buttons for completed scenes and
 * vignettes, resets nav animations and the HUD, and loads each uncompleted vignette additively,
 * one at a time. Loaded vignettes wait inactive in loadedVignettes until OnShowVignette opens one.
 * A click that comes before loading ends waits through DelayedOpenVignette with GUI input off.
 * Completion is stored as keys in the shared SceneState: the scene's under COMPLETED_KEY, each
 * vignette's under its name plus that key. Hint use tries scene hints first, then points out a
 * collectible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneRoot : MonoBehaviour
{
   public const string COMPLETED_KEY = "Completed";
	
	// MUST DECLARE WHICH SCENE THE ROOT IS
	public Scene OurSceneName;
	
	// OPTIONAL set of scenes close to this scene that should be loaded in the background to help prevent hitching during scene transition
	public List<Scene> AdditionalAdjacentScenes;
	public List<Scene> AdjacentScenesToNotLoad;
	
	public	List<Material> MaterialsToLocalize;
	public	List<string>	LocalizationDirectoryNames;
	
	private SceneState ourSceneState = null;
	
	/// <summary>
	/// Looked up from the current scene's name on first access and then cached, so it stays bound
	/// to whichever scene was current at that moment.
	/// </summary>
	public SceneState SceneState
	{
		get
		{
			if( ourSceneState == null)
			{
				ourSceneState = StateManager.Instance.GetScene(SceneManager.Instance.currentScene.ToString());
			}
			return ourSceneState;
		}
	}
	
	public List<Vignette> vignettes = new List<Vignette>();
	
	[HideInInspector]
	public Vignette	lastLoadedVignette;
	
	[HideInInspector]
	public bool allVignettesLoaded	= false;
	

	private VignetteRoot currentVignette = null;
	public Dictionary<Vignette, GameObject> loadedVignettes = new Dictionary<Vignette, GameObject>();
	
	/// <summary>
	/// Returns null when there is no child named BACK_ENABLED. When that child exists but has no
	/// SceneSpecifier, it logs an error and still returns null.
	/// </summary>
	public SceneSpecifier GetReturnScene()
	{
		Transform backEnabledObject = transform.Find("BACK_ENABLED");
		if(backEnabledObject != null)
		{
			SceneSpecifier specifier = backEnabledObject.gameObject.GetComponent<SceneSpecifier>();
			if(specifier == null) { Debug.LogError("You have a BACK_ENABLED object, but you haven't specified any scene to return to by adding a SceneSpecifier script!"); }
			return specifier;
		}
		return null;
	}
    
	/// <summary>
	/// The vignette loader starts only after completed buttons are hidden. The HUD then takes this
	/// root for its return scene and sets the hint button from UsesHintButton.
	/// </summary>
	protected virtual void OnSceneLoaded()
	{
		SceneObject.ResetFlyingObjects();
		LanguageManager.Instance.LocalizeMaterials(MaterialsToLocalize, LocalizationDirectoryNames);
		
		HideCompletedScenes();
		HideCompletedVignette();
		
		StartCoroutine("loadVignettes");
				
		HUD hud = HUD.Instance;
		if(hud != null)
		{
			hud.SetReturnSceneFor(this);
			hud.UpdateLookCloserButton();
			hud.HideMiddleBar(true);
			if(UsesHintButton()) { hud.hintButton.enable(); }
			else { hud.hintButton.disable(); }
		}
		StopNavAnimations();
		CameraZoomer.Instance.InstantReset();
	}
	
	public virtual void OnSceneFadeInComplete()
	{
		if(HUD.Instance != null)
		{
			StartCoroutine(DelayPopIn());
		}
	}
	
	/// <summary>
	/// Waits one second after fade-in, then opens the middle bar only when NeedsMiddleBarOpen
	/// holds, which by default means the inventory is not empty.
	/// </summary>
	IEnumerator DelayPopIn()
	{
		yield return new WaitForSeconds(1f);
		if(NeedsMiddleBarOpen())
		{
			HUD.Instance.ShowMiddleBar(false);
		}
	}
	
	protected virtual bool NeedsMiddleBarOpen()
	{
		return InventoryManager.Instance.Size > 0;
	}
	
	/// <summary>
	/// Deactivates each SceneChangeButton under the _nav child whose target scene has its completed
	/// key stored. Does nothing when there is no _nav child.
	/// </summary>
	void HideCompletedScenes()
	{
		Transform navGroup = transform.Find("_nav");
		if(navGroup != null)
		{
			foreach(SceneChangeButton button in	navGroup.GetComponentsInChildren<SceneChangeButton>())
			{
				if(HasSceneBeenCompleted(button.scene))
				{
					button.gameObject.SetActiveRecursively(false);
				}	
			}
		}
	}
	
	/// <summary>
	/// Completed vignette buttons stay active but are marked disabled, so VignetteShowButton
	/// ignores their clicks, and the renderer of their pulse animation is hidden.
	/// </summary>
	void HideCompletedVignette()
	{
		Transform navGroup = transform.Find("_nav");
		if(navGroup != null)
		{
			foreach(VignetteShowButton button in	navGroup.GetComponentsInChildren<VignetteShowButton>())
			{
				if(HasVignetteBeenCompleted(button.vignette))
				{
					button.disabled = true;
					Animation anim = button.GetComponentInChildren<Animation>();
					if(anim != null)
					{
						anim.renderer.enabled = false;
					}	
				}	
			}
		}
	}
	
	/// <summary>
	/// After stopping each clip, sampling it at time zero puts the nav objects back in the clip's
	/// first-frame pose.
	/// </summary>
	void StopNavAnimations()
	{
		Transform nav = transform.FindChild("_nav");
		if(nav != null)
		{
			foreach(Animation clip in nav.GetComponentsInChildren<Animation>())
			{
				clip.playAutomatically = false;
				clip.Stop();
				clip.gameObject.SampleAnimation(clip.clip, 0);
			}
		}
	}
	
	/// <summary>
	/// Only the presence of the key counts; the stored value is not read.
	/// </summary>
	public static bool HasSceneBeenCompleted(Scene testScene){
		return StateManager.Instance.GetScene(testScene.ToString()).hasKey(COMPLETED_KEY);
		}
	
	/// <summary>
	/// For a vignette whose ToString is Kitchen, the key checked in this scene's state is
	/// KitchenCompleted, the same key that OnCompleteVignette writes.
	/// </summary>
	public bool HasVignetteBeenCompleted(Vignette testVignette){
		return SceneState.hasKey(testVignette.ToString() + COMPLETED_KEY);
	}
	
	private bool cancelLoadingVignettes = false;
	
	public void DelayedOpenVignette(Vignette vignette)
	{
		StartCoroutine( _DelayedOpenVignette( vignette ) );
	}
	
	/// <summary>
	/// GUI input stays off while waiting, so no second click can queue another open. With no
	/// vignettes it breaks out early after turning GUI input back on.
	/// </summary>
	IEnumerator _DelayedOpenVignette( Vignette vignette )
	{
		GUIController.Instance.IsActive = false;
		if( vignettes.Count == 0 ) { GUIController.Instance.IsActive = true; yield break; }
		// Polls every 0.1 s until the background loader reports that it has finished.
		while( !allVignettesLoaded ) { yield return new WaitForSeconds( 0.1f ); }		
		OnShowVignette( vignette );
		GUIController.Instance.IsActive = true;
	}
	
	public void StopLoadingVignettes()
	{
		StopCoroutine("loadVignettes");
		cancelLoadingVignettes = true;
	}
	
	/// <summary>
	/// Waits 0.1 s, then clears earlier results and loads uncompleted vignettes one after another,
	/// each finishing before the next starts. Completed ones are skipped and never enter
	/// loadedVignettes. Clearing first keeps the Add in backgroundVignetteLoad from meeting a
	/// duplicate key when the loader runs again.
	/// </summary>
	IEnumerator loadVignettes()
	{
		yield return new WaitForSeconds(0.1f);
	
		loadedVignettes.Clear();
		allVignettesLoaded = false;
	
		foreach(Vignette v in vignettes)
		{
			if (!HasVignetteBeenCompleted (v)) {
				LanguageManager.Instance.ReplaceTexturesInScene(v.ToString());
				yield return StartCoroutine( backgroundVignetteLoad(v) );
				// The cancel flag is checked after each load finishes, so a load already in
				// progress completes.
				if(cancelLoadingVignettes) { break; }
				yield return new WaitForSeconds(0.1f);
			}
		}
		allVignettesLoaded = true;
	}
	
	IEnumerator backgroundVignetteLoad(Vignette vignette){
		AsyncOperation vignetteLoad = Application.LoadLevelAdditiveAsync(vignette.ToString ());
		SceneManager.Instance.OnStartLoadVignette(vignetteLoad);
		yield return vignetteLoad;

		// Vignettes loaded earlier here are deactivated below, and FindObjectOfType skips inactive
		// objects, which is what lets this call find the one just loaded.
		VignetteRoot newVignette = FindObjectOfType(	typeof(VignetteRoot)	) as VignetteRoot;
		if(newVignette == null) { Debug.LogError("Vignette " + vignette + " didn't load properly, we can't find a vignetteRoot for it"); yield break; }
		
		// Moved to z 1500 and deactivated; it stays that way until OnShowVignette opens it.
		newVignette.transform.position = new Vector3(0, 0, 1500);
		newVignette.GetComponentInChildren<VignetteRoot>().vignetteName = vignette.ToString();
		newVignette.gameObject.SetActiveRecursively(false);
		loadedVignettes.Add(vignette,newVignette.gameObject);
	}
	
	/// <summary>
	/// Only vignettes that finished loading can open; completed or still-loading ones just log a
	/// warning. After Open it broadcasts OnVignetteLoaded with this root, which is how the
	/// VignetteRoot learns its parent scene.
	/// </summary>
	public void OnShowVignette(Vignette v)
	{
		if(loadedVignettes.ContainsKey(v))
		{
			CameraZoomer.Instance.Reset(3f);
			AudioSource.PlayClipAtPoint( Resources.Load("Sounds/Effects/vig_open") as AudioClip, Vector3.zero );
			VignetteRoot vRoot = loadedVignettes[v].GetComponent<VignetteRoot>();
			if(vRoot != null)
			{
				vRoot.Open();
				currentVignette = vRoot;
				this.lastLoadedVignette = v;
				loadedVignettes[v].BroadcastMessage("OnVignetteLoaded", this, SendMessageOptions.DontRequireReceiver);
				if(HUD.Instance != null) 
				{
					HUD.Instance.UpdateLookCloserButton();
				}
			}
			else
			{
				Debug.LogWarning("vignette: " + v + " does not extend VignetteRoot!");
			}
		}
		else
		{
			Debug.LogWarning("vignette: " + v + " does not exist!");
		}
	}
	
	public VignetteRoot getCurrentVignette()
	{
		return currentVignette;
	}
	
	public virtual void OnVignetteClosed()
	{
		currentVignette = null;
		HUD hud = HUD.Instance;
		if(hud != null)
		{
			hud.UpdateLookCloserButton();
			if(UsesHintButton()) { hud.hintButton.enable(); }
			else { hud.hintButton.disable(); }
		}
	}
	
	/// <summary>
	/// Scene completion is stored as the key Completed with the string value True.
	/// </summary>
	protected virtual void OnCompleteScene()
	{
		CameraZoomer.Instance.Reset(3f);
		SceneState.AddObject(COMPLETED_KEY, true.ToString());
		SceneManager.CumulativeStats.ResetNumberOfTimesSceneVisited();
	}
	
	/// <summary>
	/// Called by VignetteRoot through SendMessage with the vignette's name. Refreshing the nav
	/// buttons right away disables this vignette's button.
	/// </summary>
	protected virtual void OnCompleteVignette(string	vignetteName)
	{
		SceneState.AddObject(vignetteName + COMPLETED_KEY, true.ToString());
		HideCompletedVignette(); 
		CameraZoomer.Instance.Reset(3f);
	}
	
	/// <summary>
	/// Destroys every vignette object this root loaded; OnDestroy calls this so they go when the
	/// scene root does.
	/// </summary>
	public virtual void DestroyVignettes()
	{
		foreach(KeyValuePair<Vignette,GameObject> item in loadedVignettes)
		{
			Destroy(item.Value);
		}

	}
	
	protected virtual void OnDestroy()
	{
		DestroyVignettes();
	}
	
	protected virtual void OnSceneFadeOut()
	{
	}
	
	private bool UsesHintButton()
	{
		return HasHints() || HasCollectiblesToPointOut();
	}
	
	/// <summary>
	/// Scene-specific hints are tried first, and only when none was used does it point out a
	/// collectible. Returns whether anything was shown.
	/// </summary>
	public bool UseHint()
	{
		bool usedHint = false;
		if(HasHints())
		{
			usedHint = OnHintUsed();
		}
		if(!usedHint && HasCollectiblesToPointOut())
		{
			usedHint = PointPointCollectible();
		}
		return usedHint;
	}
	
	CollectibleInventoryItem[] collectibles;
	/// <summary>
	/// Refreshes the collectibles field as a side effect. PointPointCollectible reads that field,
	/// so this must run first, as it does in UseHint.
	/// </summary>
	private bool HasCollectiblesToPointOut()
	{
		collectibles = FindObjectsOfType(typeof(CollectibleInventoryItem)) as CollectibleInventoryItem[];
		return collectibles.Length > 0;
	}
	
	/// <summary>
	/// Plays the hint effect on the first collectible that is not flying and takes one hint from
	/// the HUD. Returns false when every collectible is flying.
	/// </summary>
	private bool PointPointCollectible()
	{
		bool pointedOutCollectible = false;
		for(int i = 0; i < collectibles.Length && !pointedOutCollectible; i++)
		{
			if(!collectibles[i].IsFlying())
			{
				collectibles[i].PlayHintEffect();
				pointedOutCollectible = true;
				HUD.Instance.DecHint();
			}
		}
		return pointedOutCollectible;
	}
	
	/// <summary>
	/// Overridden by scenes that have their own hints. The defaults report none, so UseHint falls
	/// through to collectibles.
	/// </summary>
	protected virtual bool OnHintUsed()
	{
		return false;
	}
	
	protected virtual bool HasHints()
	{
		return false;
	}
}
