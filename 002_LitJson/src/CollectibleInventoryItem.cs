/*
 * A scene object the player taps to collect. The tap disables it and grabs it, and the grab plays
 * a pickup sound and counts the item as flying. The keyframes from GetKeyframes then spin it at
 * screen centre, hold it there and shrink it into a slot reserved in the inventory bar. When the
 * flight ends, the item is added to the inventory under its inventory name and the flying count
 * drops again. Every instance shares the static count, so AreItemsFlying reports whether any
 * collectible is still in the air.
 */
using UnityEngine;

public class CollectibleInventoryItem : SceneObject
{
	/// <summary>
	/// Shared by all instances; raised once per successful grab and lowered in OnFlyFinished.
	/// </summary>
	private static int currentFlyingItems;

	private Vector2 inventoryPosition;

	private Vector2 middleOfScreenPosition;

	/// <summary>
	/// Name of the inventory prefab to add; when empty, GetInventoryItemName falls back to the
	/// object's own name.
	/// </summary>
	public string inventoryPrefabName = string.Empty;

	/// <summary>
	/// Played instead of the default pickup sound when assigned.
	/// </summary>
	public AudioClip overrideCollectionSound;

	/// <summary>
	/// Set on the first grab so later grabObject calls do nothing and the flying count is raised
	/// only once per item.
	/// </summary>
	private bool hasBeenGrabbed;

	public CollectibleInventoryItem()
	{
	}

	public static bool AreItemsFlying()
	{
		return CollectibleInventoryItem.currentFlyingItems > 0;
	}

	protected override void grabObject()
	{
		LORVOZALib.printXCodeLog(string.Concat("this.hasBeenGrabbed for item: ", base.name, " = ", this.hasBeenGrabbed));
		if (this.hasBeenGrabbed)
		{
			LORVOZALib.printXCodeLog("this.grabObject has already been called, so we are ignoring extra grab");
		}
		else
		{
			LORVOZALib.printXCodeLog("this.grabObject hasn't yet been called, so we are continuing");
			this.hasBeenGrabbed = true;
			base.grabObject();
			CollectibleInventoryItem.currentFlyingItems++;
			LORVOZALib.printXCodeLog(string.Concat(new object[] { "incremented CollectibleInventoryItem.currentFlyingItems = ", CollectibleInventoryItem.currentFlyingItems, " for item, ", base.name }));
			HUD.Instance.ForceShowInventory();
			// Either sound plays at the world origin, not at the item's position.
			if (this.overrideCollectionSound == null)
			{
				AudioSource.PlayClipAtPoint(Resources.Load("Sounds/Effects/item_pickup") as AudioClip, Vector3.zero);
			}
			else
			{
				AudioSource.PlayClipAtPoint(this.overrideCollectionSound, Vector3.zero);
			}
		}
	}

	protected override SceneObject.KeyFrame[] GetKeyframes()
	{
		// Three legs of one second each: spin at screen centre, hold there, then fly to the
		// inventory. Screen centre uses integer division, so a 1024x768 screen gives (512, 384).
		SceneObject.KeyFrame[] keyFrameArray = new SceneObject.KeyFrame[] { new SceneObject.KeyFrame(), new SceneObject.KeyFrame(), new SceneObject.KeyFrame() };
		keyFrameArray[0].position = new Vector2((float)(Screen.width / 2), (float)(Screen.height / 2));
		keyFrameArray[0].scale = new Vector3(1.25f, 1.25f, 1.25f);
		keyFrameArray[0].time = 1f;
		keyFrameArray[0].animationClip = SceneObject.SPIN_ANIMATION;
		keyFrameArray[1].position = new Vector2((float)(Screen.width / 2), (float)(Screen.height / 2));
        keyFrameArray[1].scale = new Vector3(1.25f, 1.25f, 1.25f);
		keyFrameArray[1].time = 1f;
		keyFrameArray[1].animationClip = null;
		// Reserving the spot makes the inventory open a gap of this item's width now. The HUD
		// camera turns that world point into the screen point where the flight ends, and the
		// Vector2 conversion drops its z.
		keyFrameArray[2].position = HUD.Instance.HUDCamera.WorldToScreenPoint(InventoryManager.Instance.reserveSpot(this.GetInventoryItemName()));
        keyFrameArray[2].scale = new Vector3(0.25f, 0.25f, 0.25f);
		keyFrameArray[2].time = 1f;
		keyFrameArray[2].animationClip = null;
		return keyFrameArray;
	}

	private string GetInventoryItemName()
	{
		string itemName = this.inventoryPrefabName;
		if (itemName == string.Empty)
		{
			itemName = base.name;
		}
		return itemName;
	}

	/// <summary>
	/// Clears disabled, so the item can be tapped again.
	/// </summary>
	public void MatchPairFinished()
	{
		this.disabled = false;
	}

	protected override void OnButtonClicked()
	{
		LORVOZALib.printXCodeLog("OnButtonClicked called for item: " + base.name);
		// Disabled is set before grabbing, so a second tap during the flight is turned away here.
		if (this.disabled || this.inactive)
		{
			LORVOZALib.printXCodeLog(string.Concat("Item: ", base.name, " is disabled so no flying for us"));
		}
		else
		{
			LORVOZALib.printXCodeLog("Starting fly for: " + base.name);
			this.disabled = true;
			this.grabObject();
			// Parents are told through SendMessageUpwards; no receiver is required.
			base.SendMessageUpwards("CollectibleInventoryItemFlyStarted", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	protected override void OnFlyFinished(GameObject obj)
	{
		// Balances the increment made in grabObject.
		CollectibleInventoryItem.currentFlyingItems--;
		LORVOZALib.printXCodeLog(string.Concat(new object[] { "Decrementing CollectibleInventoryItem.currentFlyingItems = ", CollectibleInventoryItem.currentFlyingItems, ", for item: ", base.name }));
		if (FindAndSeekScene.Instance != null)
		{
			FindAndSeekScene.Instance.OnSceneObjectGrabbed(base.name);
		}
		// Added without saving; OnAddItem still records the name in the inventory state if it is
		// not there yet.
		InventoryManager.Instance.OnAddItem(this.GetInventoryItemName(), false);
		base.OnFlyFinished(obj);
	}

	protected override void OnGracefulDestroy()
	{
		base.OnGracefulDestroy();
	}
}
