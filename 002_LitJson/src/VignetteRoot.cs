/*
 * Opens, completes and closes one additively loaded vignette on behalf of its SceneRoot. SceneRoot
 * calls Open and then broadcasts OnVignetteLoaded, which supplies the parent scene that Complete
 * and Close later report to, so those calls need that message first. A static field tracks the one
 * open vignette; Open sets it and closing clears it. Closing is refused with a popup while flying
 * objects exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VignetteRoot : MonoBehaviour {
	
	static VignetteRoot	currentlyOpen	= null;
	public static bool	IsVignetteOpen	{	get { return currentlyOpen != null; }	}
	public static VignetteRoot CurrentlyOpen	{	get { return currentlyOpen; }	}
	
	protected	const string	CLOSE_BUTTON_NAME 	= "btn_close";
	
	public List<Material> MaterialsToLocalize;
	public List<string> LocalizationDirectoryNames;

	[HideInInspector]
	public string vignetteName;
	
	private SceneState ourSceneState = null;
	
	private SceneRoot parentScene = null;
	protected SceneRoot ParentScene	{	get	{	return parentScene;	}	}
    
	protected SceneState SceneState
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

	protected virtual void OnVignetteLoaded(SceneRoot curRoot)
	{
		LanguageManager.Instance.LocalizeMaterials(MaterialsToLocalize, LocalizationDirectoryNames);
		parentScene = curRoot;
		StateManager.Instance.SetLastSceneOpenVignette(parentScene.lastLoadedVignette);
		StateManager.Instance.SetPreviousSceneOpenVignette(parentScene.lastLoadedVignette);
	}
	
	protected virtual void OnGUIButtonClicked(GUIButton b)
	{
		if (b.name == CLOSE_BUTTON_NAME)
		{
			Close();
		}
	}
	
	public void Open()
	{
		currentlyOpen = this;
		this.gameObject.SetActiveRecursively( true );
		StartCoroutine(waitOneFrameThenPutInPlaceBackTutorial());
	}
	
	/// <summary>
	/// Runs one frame after Open, after the rest of SceneRoot.OnShowVignette, so the HUD ends up
	/// with this vignette's return button and hint state.
	/// </summary>
	public IEnumerator waitOneFrameThenPutInPlaceBackTutorial()
	{
		yield return null;

		HUD hud = HUD.Instance;
		if(hud)
		{
			hud.EnableReturnButton();
			if(HasHints()) 
			{ 
				hud.hintButton.enable(); 
			}
			else
			{
				hud.hintButton.disable();
			}
		}
	}
	
	public void Complete()
	{
		// On failure it only logs and pauses the editor. Completion is still sent, and the Close
		// below then shows the can't-leave popup instead of closing.
		if(!CanClose()) { Debug.LogError("Registering completed but is not able to close. Vignette = " + vignetteName); Debug.Break(); }
		parentScene.SendMessage("OnCompleteVignette", vignetteName);
		SceneManager.CumulativeStats.ResetNumberOfTimesSceneVisited();
		Close();
	}
	
	public void CompleteWithoutClosing()
	{
		if(!CanClose()) { Debug.LogError("Registering completed but is not able to close. Vignette = " + vignetteName); Debug.Break(); }
		parentScene.SendMessage("OnCompleteVignette", vignetteName);
		SceneManager.CumulativeStats.ResetNumberOfTimesSceneVisited();
	}
	
	protected virtual bool CanClose() 
	{ 
		return !SceneObject.AreThereFlyingObjects();
	}
	
	public void Close() 
	{
		if(!CanClose()) 
		{ 
			if(HUD.Instance) { HUD.Instance.DisplayPopupText(SceneObject.GetCurrentCantLeaveMessage()); }
		}
		else
		{
			OnClose();
		}
	}

	private void OnClose()
	{
		AudioSource.PlayClipAtPoint( Resources.Load("Sounds/Effects/vig_close") as AudioClip, Vector3.zero );
		// Broadcast before the object is deactivated, so its children still receive the message.
		BroadcastMessage("OnVignetteClosing",SendMessageOptions.DontRequireReceiver);
		OnVignetteClosed();
		ParentScene.OnVignetteClosed();
		this.gameObject.SetActiveRecursively( false );
		StateManager.Instance.SetLastSceneOpenVignette(Vignette.None);
		StateManager.Instance.SetPreviousSceneOpenVignette(Vignette.None);
		HUD hud = HUD.Instance;
		if(hud != null)
		{
			hud.SetReturnSceneFor(parentScene);
		}
		currentlyOpen = null;
	}

	protected virtual void OnVignetteClosed()
	{
		
	}
	
	public bool UseHint()
	{
			bool has = HasHints();
			bool used = false;
			if(has)
			{
				used = OnHintUsed();
			}
			// True when there are no hints or a hint was used; false only when hints exist but
			// none was used.
			return !(has && !used);
	}
	
	protected virtual bool OnHintUsed()
	{
		return false;
	}
	
	protected virtual bool HasHints()
	{
		return false;
	}
}
