/*
 * Drags a clone of a tapped inventory item under the player's touch and decides what happens when
 * it is released. Each frame it raycasts the HUD camera for another inventory item to combine with
 * and, failing that, the main camera for an InteractiveObject that accepts the held item. It sends
 * enter and exit messages to that object's root as the hover changes. On release it combines two
 * inventory items, uses the item on an interactive object, or reports a hit on a Text-layer
 * object. Unless the item was combined or used up, it flies the clone back into the inventory
 * before destroying itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemMagnifier : Magnifier
{
	/// <summary>
	/// The InventoryItem on the held clone, sent in every hit message.
	/// </summary>
	private InventoryItem inventoryItem;

	private SceneRoot currentSceneRoot;

	private VignetteRoot currentVignette;

	/// <summary>
	/// The interactive object currently hovered; null when none.
	/// </summary>
	private InteractiveObject interactiveObject;

	/// <summary>
	/// Colliders of inventory items whose recipes list the held item's name, filled in Init.
	/// </summary>
	private List<Collider> inventoryItemColliders = new List<Collider>();

	/// <summary>
	/// Colliders of scene objects that accept the held item, filled in Init.
	/// </summary>
	private List<Collider> interactiveObjectColliders = new List<Collider>();

	public ItemMagnifier()
	{
	}

	public override void OnAwake()
	{
	}

	public void Init(GameObject selectedItem)
	{
		// The magnifier works on a clone; InventoryManager.OnGUIButtonPressed removes the bar's
		// own item after Init returns.
		this.HeldItem = UnityEngine.Object.Instantiate(selectedItem) as GameObject;
		// Keeps the plain name so name-based recipes and InteractsWith checks still match.
		this.HeldItem.name = selectedItem.name;
		// Camera scrolling stays off until the item is released or used up.
		HUD.Instance.canScrollCamera = false;
		this.inventoryItem = this.HeldItem.GetComponent<InventoryItem>();
		foreach (InventoryItem inventoryItem in InventoryManager.Instance.InventoryItems)
		{
			for (int i = 0; i < inventoryItem.canCombineWithArr.Length; i++)
			{
				if (inventoryItem.canCombineWithArr[i] == this.HeldItem.name)
				{
					this.inventoryItemColliders.Add(inventoryItem.collider);
				}
			}
		}
		InteractiveObject[] interactiveObjectArray = UnityEngine.Object.FindObjectsOfType(typeof(InteractiveObject)) as InteractiveObject[];
		for (int j = 0; j < interactiveObjectArray.Length; j++)
		{
			InteractiveObject interactiveObject = interactiveObjectArray[j];
			if (interactiveObject.InteractsWith(this.HeldItem))
			{
				this.interactiveObjectColliders.Add(interactiveObject.collider);
			}
		}
		this.HeldItem.transform.parent = this.Mount;
		this.HeldItem.transform.localPosition = Vector3.zero;
		this.HeldItem.transform.localEulerAngles = Vector3.zero;
		this.HeldItem.transform.localScale = Vector3.one;
		// Either root may be absent; both are checked before messages are sent to them.
		this.currentSceneRoot = UnityEngine.Object.FindObjectOfType(typeof(SceneRoot)) as SceneRoot;
		this.currentVignette = UnityEngine.Object.FindObjectOfType(typeof(VignetteRoot)) as VignetteRoot;
	}

	public override void OnUpdate()
	{
		if (this.HeldItem != null)
		{
			InventoryItem targetItem = null;
			// The mask covers every layer except Text, and CheckForObject returns only objects
			// that accept or combine with the held item.
			GameObject hudObject = this.CheckForObject(HUD.Instance.HUDCamera, ~(1 << LayerMask.NameToLayer("Text")));
			if (hudObject != null)
			{
				targetItem = hudObject.GetComponent<InventoryItem>();
			}
			// Scene objects are checked only when no inventory item is under the touch.
			if (targetItem == null)
			{
				GameObject sceneObject = this.CheckForObject(Camera.main, ~(1 << LayerMask.NameToLayer("Text")));
				if (sceneObject != null)
				{
					InteractiveObject hoveredObject = sceneObject.GetComponent<InteractiveObject>();
					// Moving from one interactive object to another sends exit for the old one
					// before enter for the new one.
					if (this.interactiveObject != null && this.interactiveObject != hoveredObject)
					{
						ItemMagnifier.ItemMagnifierHit exitHit = new ItemMagnifier.ItemMagnifierHit();
						exitHit.item = this.inventoryItem;
						exitHit.colliderName = this.interactiveObject.name;
						this.interactiveObject.transform.root.SendMessage("OnInteractiveObjectExit", exitHit, SendMessageOptions.DontRequireReceiver);
						this.interactiveObject = null;
					}
					if (hoveredObject != null && hoveredObject != this.interactiveObject)
					{
						this.interactiveObject = hoveredObject;
						ItemMagnifier.ItemMagnifierHit enterHit = new ItemMagnifier.ItemMagnifierHit();
						enterHit.item = this.inventoryItem;
						enterHit.colliderName = this.interactiveObject.name;
						this.interactiveObject.transform.root.SendMessage("OnInteractiveObjectEnter", enterHit, SendMessageOptions.DontRequireReceiver);
					}
				}
				else if (sceneObject == null && this.interactiveObject != null)
				{
					ItemMagnifier.ItemMagnifierHit leaveHit = new ItemMagnifier.ItemMagnifierHit();
					leaveHit.item = this.inventoryItem;
					leaveHit.colliderName = this.interactiveObject.name;
					this.interactiveObject.transform.root.SendMessage("OnInteractiveObjectExit", leaveHit, SendMessageOptions.DontRequireReceiver);
					this.interactiveObject = null;
				}
			}
			bool combined = false;
			// On release, the hovered object first gets an exit message.
			if (IsTouchUp())
			{
			    if (this.interactiveObject != null)
			    {
				    ItemMagnifier.ItemMagnifierHit releaseHit = new ItemMagnifier.ItemMagnifierHit();
				    releaseHit.item = this.inventoryItem;
				    releaseHit.colliderName = this.interactiveObject.name;
				    this.interactiveObject.transform.root.SendMessage("OnInteractiveObjectExit", releaseHit, SendMessageOptions.DontRequireReceiver);
			    }
			    GameObject textObject = this.CheckForObject(Camera.main, 1 << LayerMask.NameToLayer("Text"));
                if (targetItem != null)
			    {
				    //we must be trying to combine items here if an inventory item was hit
                    if (this.inventoryItem.HasCanCombine() && hudObject != null && targetItem != null)
				    {
					    // Combining needs recipes on both items, and Combine tries each one's
					    // recipes against the other.
					    if (targetItem.HasCanCombine())
					    {
						    // combined true means the held copy becomes part of the combine result and
						    // must not fly back.
						    combined = InventoryManager.Instance.Combine(this.inventoryItem, targetItem);
					    }
				    }
			    }
			    else if (this.interactiveObject != null && !this.interactiveObject.disabled)
			    {
				    ItemMagnifier.ItemMagnifierHit useHit = new ItemMagnifier.ItemMagnifierHit();
				    useHit.item = this.inventoryItem;
				    useHit.colliderName = this.interactiveObject.name;
				    // InteractsWith is checked again against the held item's name; when it fails,
				    // nothing is sent and the item flies back.
				    if (this.interactiveObject.InteractsWith(this.inventoryItem.gameObject))
				    {
					    // Object.Destroy removes the component only at the end of the frame, so
					    // the messages below can still go through it.
					    UnityEngine.Object.Destroy(this.interactiveObject);
					    if (this.currentSceneRoot)
					    {
						    this.currentSceneRoot.gameObject.SendMessage("OnItemMagnifierHit", useHit, SendMessageOptions.DontRequireReceiver);
					    }
					    if (this.currentVignette)
					    {
						    this.currentVignette.gameObject.SendMessage("OnItemMagnifierHit", useHit, SendMessageOptions.DontRequireReceiver);
					    }
					    this.interactiveObject.SendMessage("OnItemMagnifierHit", useHit, SendMessageOptions.DontRequireReceiver);
					    // When the object consumes the item, its name is dropped from the saved
					    // state and the clone goes with this magnifier instead of flying back.
					    if (this.interactiveObject.destroyAfterInteraction)
					    {
						    HUD.Instance.canScrollCamera = true;
						    InventoryManager.Instance.inventoryState.RemoveItem(this.inventoryItem.name);
						    UnityEngine.Object.Destroy(base.gameObject);
						    return;
					    }
				    }
			    }
			    else if (textObject != null)
			    {
				    ItemMagnifier.ItemMagnifierHit textHit = new ItemMagnifier.ItemMagnifierHit();
				    textHit.item = this.inventoryItem;
				    textHit.colliderName = textObject.name;
				    textObject.SendMessage("OnItemMagnifierHit", textHit, SendMessageOptions.DontRequireReceiver);
			    }
			    // A combined clone now belongs to the combine animation, so it is not flown back.
			    if (!combined)
			    {
				    this.PutBack();
			    }
			    HUD.Instance.canScrollCamera = true;
			    UnityEngine.Object.Destroy(base.gameObject);
			}
			else if (IsTouchDown())
			{
				// While held, the clone follows the touch, and its highlight shows whether
				// releasing here would do anything.
				this.UpdatePosition();
				if (targetItem != null && this.inventoryItem.HasCanCombine() && targetItem.HasCanCombine())
				{
					this.SetState(this.inventoryItem.ItemCanCombineWith(targetItem));
				}
				else if (this.interactiveObject == null || string.IsNullOrEmpty(this.interactiveObject.interactsWith) || this.interactiveObject.disabled)
				{
					this.SetState(false);
				}
				else
				{
					this.SetState(this.interactiveObject.InteractsWith(this.HeldItem));
				}
			}
			else
			{
				// Neither held nor released this frame, so there is no highlight.
				this.SetState(false);
			}
		}
	}

	/// <summary>
	/// Detaches the clone so it survives this magnifier's destruction and sends it back through
	/// FlyToInventory.
	/// </summary>
	protected override void PutBack()
	{
		if (this.HeldItem != null)
		{
			this.HeldItem.transform.parent = null;
			FlyToInventory flyToInventory = this.HeldItem.gameObject.AddComponent<FlyToInventory>();
			if (this.interactiveObject != null)
			{
				// Initializing here with the hovered object's root as listener keeps the
				// component's Start from initializing it again; with no hovered object, Start does
				// it with the clone itself as listener.
				flyToInventory.Initialize(this.interactiveObject.transform.root.gameObject);
			}
			// The clone spins on its way back.
			UnityEngine.Animation animation = this.HeldItem.gameObject.AddComponent<Animation>();
			animation.AddClip(Resources.Load("Animations/FS_spin") as AnimationClip, "spin");
			animation.Play("spin");
		}
	}

	/// <summary>
	/// Casts from the mouse position as far as the camera's far clip plane through the masked
	/// layers. It returns the first hit, in RaycastAll's unsorted order, that accepts the held item
	/// or can combine with it either way, or null.
	/// </summary>
	private GameObject CheckForObject(Camera rayCamera, int layer)
	{
		Ray ray = rayCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] raycastHitArray = Physics.RaycastAll(ray, rayCamera.farClipPlane, layer);
		for (int i = 0; i < raycastHitArray.Length; i++)
		{
			RaycastHit raycastHit = raycastHitArray[i];
			InteractiveObject component = raycastHit.transform.GetComponent<InteractiveObject>();
			if (component != null && component.InteractsWith(this.HeldItem))
			{
				// A matching interactive object also sets the highlight colour to its overColor.
				base.SetOverColor(component.overColor);
				return raycastHit.transform.gameObject;
			}
			InventoryItem inventoryItem = raycastHit.transform.GetComponent<InventoryItem>();
			if (inventoryItem != null && (inventoryItem.ItemCanCombineWith(this.HeldItem.GetComponent<InventoryItem>()) || this.HeldItem.GetComponent<InventoryItem>().ItemCanCombineWith(inventoryItem)))
			{
				return raycastHit.transform.gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Payload for the OnItemMagnifierHit and OnInteractiveObjectEnter/Exit messages: the held item
	/// and the name of the object it was over.
	/// </summary>
	public class ItemMagnifierHit
	{
		public InventoryItem item;

		public string colliderName = string.Empty;

		public ItemMagnifierHit()
		{
		}
	}
}
