/*
 * Drives the desktop box vignette. On load, a saved BOX_OPEN flag decides whether the box appears
 * open, with its key and flask, or closed, with its text popup. Using an item on the box opens it
 * and records that flag. Collecting the square or the flask records a taken flag for that item,
 * and the vignette completes once both are recorded. Items already taken are destroyed on later
 * loads.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class house_Desktop : VignetteRoot
{
	private const string BOX_OPEN = "BOX_OPEN";
	private const string FLASK_TAKEN = "FLASK_TAKEN";
	private const string SQUARE_TAKEN = "SQUARE_TAKEN";
	private const string KEY_NAME = "in_boxkey";
	
	public CollectibleInventoryItem flask;
	public CollectibleInventoryItem square;
	public GameObject key;
	
	public GameObject boxLidOpen;
	public GameObject boxLidClosed;
	
	public TextPopupButton boxText;
	
	protected override void OnVignetteLoaded (SceneRoot curRoot)
	{
		base.OnVignetteLoaded (curRoot);
		if (this.SceneState.activeObjects.ContainsKey(BOX_OPEN)) {
			if (boxLidClosed != null) {
				GameObject.Destroy(boxLidClosed);
			}
			if (boxText != null) {
				GameObject.Destroy(boxText.gameObject);
			}
		} else {
			// The open-box objects stay hidden until a magnifier hit opens the box and shows them
			// again.
			boxLidOpen.active = false;
			key.active = false;
			flask.gameObject.active = false;
		}
		
		if (this.SceneState.activeObjects.ContainsKey(SQUARE_TAKEN) && square != null) {
			GameObject.Destroy(square.gameObject);
		}
		if (this.SceneState.activeObjects.ContainsKey(FLASK_TAKEN)) {
			GameObject.Destroy(flask.gameObject);
		}
	}
	
	private void OnFlyFinished(object obj) {
		GameObject obj2 = (GameObject)obj;
		// This is a prefix match, so any flown object whose name begins with the square's name
		// also counts as the square.
		if (square != null && obj2.name.StartsWith(square.gameObject.name)) {
			this.SceneState.AddObject(SQUARE_TAKEN, "y");
		}
		if (flask != null && obj2.name.StartsWith(flask.gameObject.name)) {
			this.SceneState.AddObject(FLASK_TAKEN, "y");
		}
		// This is checked after every fly, so completion happens when the second of the two items
		// is collected, in either order.
		if (this.SceneState.activeObjects.ContainsKey(FLASK_TAKEN) && this.SceneState.activeObjects.ContainsKey(SQUARE_TAKEN)) {
			Complete();
		}
	}
	
	private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit) {
		// The hit item is not checked here: any magnifier hit removes the box key from the
		// inventory and opens the box.
		InventoryManager.Instance.RemoveItem(KEY_NAME, true);
		if (boxLidClosed != null) {
			Destroy(boxLidClosed);
		}
		boxLidOpen.active = true;
		key.active = true;
		this.SceneState.AddObject(BOX_OPEN, "y");
		flask.gameObject.active = true;
		if (boxText != null) {
			Destroy(boxText.gameObject);
		}
	}
}
