/*
 * Runs a crate whose four screws are drilled out one at a time, after which the lid opens and a
 * bioCoil can be collected. Start restores the overall state and each screw's state from
 * SceneState. OnVignetteLoaded settles screws left mid-flight, opens the box if no screws remain,
 * and refreshes the display. A magnifier hit on a placed screw starts a coroutine that animates
 * the screw away and marks it removed, and the last removal calls setToPostScrewState. Every
 * change is written back through Serialize, and UpdateDisplay maps vignetteState onto which lid
 * and coil objects are active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NY_PortVignette : VignetteRoot
{
	public enum NY_PortVignetteState
	{
		RemovingScrews,
		BoxOpened,
		BioCoilRemoved,
	}
	
	public enum ScrewState
	{
		Placed,
		Flying,
		Removed,
	}
	private const  string 		NY_PORT_VIGNETTE_OVERALL_STATE 	= "NY_PORT_VIGNETTE_OVERALL_STATE";
	private const  string		SCREW_STATE						= "SCREW_STATE";
	/// <summary>
	/// The per-index loops below run to this count, not to screws.Count, so the inspector list is
	/// expected to hold exactly four entries.
	/// </summary>
	private const int			NUM_SCREWS						= 4;
	
	private NY_PortVignetteState	vignetteState;
	public  GameObject		lidClosed;
	public  GameObject		lidOpen;
	public  GameObject 		bioCoil;
	
	public  AudioClip		drillSound;
	public  AudioClip		crateOpenSound;
	
	/// <summary>
	/// Index i here, screws[i] and the SceneState key SCREW_STATE + i all refer to the same screw.
	/// </summary>
	private List<ScrewState>		screwStates				= new List<ScrewState>(NUM_SCREWS);
	private List<Transform>			screwTransforms			= new List<Transform>(NUM_SCREWS);
	public	List<GameObject>		screws					= new List<GameObject>(NUM_SCREWS);
	
	
	// Unity Functions
	protected void Start()
	{
		this.enabled = false;
		
		if (screws.Count != NUM_SCREWS)
		{
			Debug.LogError("NY_PortVignette is expecting " + NUM_SCREWS + " screw references, but there were: " + screws.Count);	
		}
		
		if (lidClosed == null)
		{
			Debug.LogError("NY_PortVignette doesn't have a lidClosed reference");		
		}
		
		if (lidOpen == null)
		{
			Debug.LogError("NY_PortVignette doesn't have a lidOpen reference");		
		}
		
		if (bioCoil == null)
		{
			Debug.LogError("NY_PortVignette doesn't have a bioCoil reference");
		}
		
		foreach(GameObject curScrew in screws)
		{
			screwTransforms.Add(curScrew.transform);	
		}
		
		// Restores the saved state from its string. Each screw is then read under SCREW_STATE plus
		// its index, e.g. "SCREW_STATE2" for the third screw.
		vignetteState = SceneState.getValueAsEnum<NY_PortVignetteState>(NY_PORT_VIGNETTE_OVERALL_STATE);
		
		for(int i = 0; i < NUM_SCREWS; i++)
		{
			screwStates.Add(SceneState.getValueAsEnum<ScrewState>(SCREW_STATE + i));
		}
	}
	
	// VignetteRoot Overrides
	protected override void OnVignetteLoaded(SceneRoot curRoot)
	{
		base.OnVignetteLoaded(curRoot);
		
		// destroy a screw if it was still flying
		for(int i = 0; i < NUM_SCREWS; i++)
		{
			// Any screw still marked Flying is destroyed and counted as Removed, so no screw is
			// left part-way through its animation.
			if (screwStates[i] == ScrewState.Flying)
			{
				Destroy(screws[i]);
				screwStates[i] = ScrewState.Removed;
			}
		}
		
		// if all the screws are out, change the state
		if (allScrewsRemoved() && vignetteState == NY_PortVignetteState.RemovingScrews)
		{
			// The state check keeps the crate sound and the OnBoxOpened message from repeating
			// once the box is already open or the coil is taken.
			setToPostScrewState();
		}
		
		// update the display
		UpdateDisplay();
		
		// The tutorial is only scheduled when the inventory holds this item id.
		if(InventoryManager.Instance.HasItem("in_Drill_YesBit")){
			StartCoroutine( DelayUseItemTutorial());
		}
	}
	//show drill tutorial after 5 seconds
	IEnumerator DelayUseItemTutorial(){
		yield return new WaitForSeconds(5);
		// After the 5-second wait, the hint shows only if every screw is still Placed. The loop
		// stops at the first screw that is not.
		bool allPlaced = true;
		for(int i = 0; i < NUM_SCREWS && allPlaced; i++){
			allPlaced = (screwStates[i] == ScrewState.Placed);
		}
		if(allPlaced){
			GestureStacker.Transition( GestureType.Use_Item);			
		}
	}
	
	// ItemMagnifier Callbacks
	private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit)
	{
		// Hits without an item are ignored. Otherwise each Placed screw whose GameObject name
		// equals the hit's collider name starts its removal.
		if (magnifierHit.item != null)
		{
			for(int i = 0; i < NUM_SCREWS; i++)
			{
				if (screwStates[i] == ScrewState.Placed  &&  screws[i].name == magnifierHit.colliderName)
				{
					StartCoroutine(WaitForScrewFlyToBeFinished(i));
				}
			}
		}
	}

	private bool allScrewsRemoved()
	{
		foreach(ScrewState curState in screwStates)
		{
			// Returns true only when every entry is Removed. A Placed or Flying screw ends the
			// check at once.
			if (curState == ScrewState.Flying || curState == ScrewState.Placed)
			{
				return false;
			}
		}
		
		return true;
	}
	
	private void setToPostScrewState()
	{
		// The state is set first so that Serialize and UpdateDisplay both see BoxOpened.
		vignetteState = NY_PortVignetteState.BoxOpened;
		AudioSource.PlayClipAtPoint(crateOpenSound, Vector3.zero);
		ParentScene.SendMessage("OnBoxOpened", SendMessageOptions.DontRequireReceiver);
		Serialize();	
		UpdateDisplay();
	}

	
	private IEnumerator WaitForScrewFlyToBeFinished(int screwIndex)
	{
		AudioSource.PlayClipAtPoint(drillSound, Vector3.zero);
		
		// if 3 others have flown or been removed, destroy this one after it flies
		int numScrewsRemoved = 0;
		// Counts screws already Flying or Removed before this one is marked. If that count is 3,
		// this is the last screw. Every screw not yet Flying or Removed, including this one, then
		// gets destroyAfterInteraction set.
		foreach(ScrewState curState in screwStates)
		{
			if (curState == ScrewState.Flying ||
				curState == ScrewState.Removed)
			{
				numScrewsRemoved ++;
			}
		}
		if (numScrewsRemoved == 3)
		{
			for( int i = 0; i < screwStates.Count; i++ )
			{
				if (screwStates[i] != ScrewState.Flying &&
					screwStates[i] != ScrewState.Removed)
				{
					screws[i].GetComponent<InteractiveObject>().destroyAfterInteraction = true;
				}
			}
		}
		
		// The screw is saved while Flying, but Serialize writes Flying as Removed, so a reload
		// mid-flight treats it as gone.
		screwStates[screwIndex] = ScrewState.Flying;
		Animation flyAnimation = screws[screwIndex].GetComponent<Animation>();
		flyAnimation.Play();
		Serialize();
		
		// Waits the length of the default clip, then marks the screw Removed. UpdateDisplay then
		// destroys its object.
		yield return new WaitForSeconds(flyAnimation.clip.length);
		screwStates[screwIndex] = ScrewState.Removed;
		Serialize();
		UpdateDisplay();
		
		// if all the screws are out, change the state
		if (allScrewsRemoved())
		{
			setToPostScrewState();
		}
	}
	
	
	// IAnimationCompleteCallback
	private void OnFlyFinished(GameObject obj)
	{
		// Only the coil's message counts. It reports the collection to the parent scene, saves
		// BioCoilRemoved and then calls Complete.
		if (obj == bioCoil)
		{
			ParentScene.SendMessage("OnBioCoilCollected", SendMessageOptions.DontRequireReceiver);
			vignetteState = NY_PortVignetteState.BioCoilRemoved;
			Serialize();	
			Complete();	
		}
	}
	
	
	public void UpdateDisplay()
	{
		// destroy any screws that have been removed
		for(int i = 0; i < NUM_SCREWS; i++)
		{
			// Unity's == reports destroyed objects as null, so a screw destroyed earlier is
			// skipped on later calls.
			if (screws[i] != null && screwStates[i] == ScrewState.Removed)
			{
				GameObject.Destroy(screws[i]);
			}			
		}
		
		// set the display according to what state we're in
		switch(vignetteState)
		{
		case NY_PortVignetteState.RemovingScrews:
			lidClosed.SetActiveRecursively(true);
			lidOpen.SetActiveRecursively(false);
			if (bioCoil != null)
			{
				bioCoil.SetActiveRecursively(false);
			}
			break;
			
		case NY_PortVignetteState.BoxOpened:
			lidClosed.SetActiveRecursively(false);
			lidOpen.SetActiveRecursively(true);
			if (bioCoil != null)
			{
				bioCoil.SetActiveRecursively(true);
			}
			break;
			
		// Same look as BoxOpened but with the coil hidden; the coil object may already be gone here, hence the null check.
		case NY_PortVignetteState.BioCoilRemoved:
			lidClosed.SetActiveRecursively(false);
			lidOpen.SetActiveRecursively(true);
			if (bioCoil != null)
			{
				bioCoil.SetActiveRecursively(false);
			}
			break;
		}
	}
	
	
	private void Serialize()
	{
		// Enum values are stored by name, which Start reads back with getValueAsEnum.
		SceneState.AddObject(NY_PORT_VIGNETTE_OVERALL_STATE, vignetteState.ToString());

		for(int i = 0; i < NUM_SCREWS; i++)
		{
			// Flying is never stored; it is saved as Removed.
			if (screwStates[i] == ScrewState.Flying)
			{
				SceneState.AddObject(SCREW_STATE + i, ScrewState.Removed.ToString());
			}
			else
			{
				SceneState.AddObject(SCREW_STATE + i, screwStates[i].ToString());
			}
		}
	}
}
