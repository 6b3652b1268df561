/*
 * Runs the scrolling inventory bar on the HUD and keeps it in step with the saved inventory state
 * held by StateManager. Saved item names become instances of chapter prefabs parented under
 * objectRootMount. Whenever the list changes or an arrow is held, refreshItemDisplay lays the
 * items side by side, hides those past the edge markers, toggles the arrows and clamps the scroll
 * offset. reserveSpot opens a gap for an item still flying in, and the combine path animates two
 * items into a new one before swapping them in the state. Awake sets the static Instance, so other
 * scripts can reach it only after that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InventoryManager : MonoBehaviour
{
    public GameObject magnifierPrefab;
	public GameObject combineItemPrefab;
	public Transform leftEdge;
	public Transform rightEdge;
	public GameObject leftArrow;
	public GameObject rightArrow;
	/// <summary>
	/// Cached in Awake for the touch raycasts in Update.
	/// </summary>
	private Collider leftArrowCollider;

	private Collider rightArrowCollider;

	public Transform objectRootMount;
	/// <summary>
	/// Largest scroll distance either way from centre, recomputed in refreshItemDisplay.
	/// </summary>
	private float maxOffsetAllowed;

	/// <summary>
	/// World width between the outer edges of the two arrows; kept from the last refresh in which
	/// both arrows were active.
	/// </summary>
	private float arrowSpan;

	/// <summary>
	/// Current scroll of objectRootMount along x, kept within plus or minus maxOffsetAllowed.
	/// </summary>
	private float currentInventoryOffset;

	public GameObject leftArrowUp;

	public GameObject leftArrowPress;

	public GameObject rightArrowUp;

	public GameObject rightArrowPress;

	/// <summary>
	/// Scroll speed in world units per second while an arrow is held.
	/// </summary>
	private float slideSpeed = 250f;

	/// <summary>
	/// The visual items now in the bar; the saved names live separately in inventoryState.
	/// </summary>
	private List<InventoryItem> inventoryItems = new List<InventoryItem>();

	private static InventoryManager instance;

	public InventoryState inventoryState
	{
		get
		{
			// Read from StateManager on every access, so a reset there is seen at once.
			return StateManager.Instance.GetInventory();
		}
	}

	public static InventoryManager Instance
	{
		get
		{
			return InventoryManager.instance;
		}
	}

	public List<InventoryItem> InventoryItems
	{
		get
		{
			return this.inventoryItems;
		}
	}

	public int Size
	{
		get
		{
			return this.inventoryItems.Count;
		}
	}

	public InventoryManager()
	{
	}

	private void Awake()
	{
		InventoryManager.instance = this;
		// Both arrows must be assigned; their colliders are cached for Update.
		this.leftArrowCollider = this.leftArrow.collider;
		this.rightArrowCollider = this.rightArrow.collider;
	}

	public bool Combine(InventoryItem itemA, InventoryItem itemB)
	{
		// Recipes are tried on itemA first and then on itemB, so either item may hold the recipe.
		if (this.CheckCombine(itemA, itemB))
		{
			return true;
		}
		if (this.CheckCombine(itemB, itemA))
		{
			return true;
		}
		return false;
	}

	private bool CheckCombine(InventoryItem itemA, InventoryItem itemB)
	{
        // Only indexes present in both arrays are checked, entries with an empty partner or result
        // are skipped, and the first match wins.
        int pairCount = Mathf.Min(itemA.canCombineWithArr.Length, itemA.combinedItemArr.Length);
		for (int i = 0; i < pairCount; i++)
		{
			if (!string.IsNullOrEmpty(itemA.combinedItemArr[i]) && !string.IsNullOrEmpty(itemA.canCombineWithArr[i]) && itemA.canCombineWithArr[i] == itemB.name)
			{
				// StartCoroutine runs CombineAnimation up to its first yield at once, so both
				// items are reparented under the combine object before this returns true.
				base.StartCoroutine(this.CombineAnimation(itemA, itemB, itemA.combinedItemArr[i]));
				return true;
			}
		}
		return false;
	}

	private IEnumerator CombineAnimation(InventoryItem itemA, InventoryItem itemB, string newItemName)
	{
		GameObject combineItem = (GameObject)UnityEngine.Object.Instantiate(this.combineItemPrefab);
		// The result prefab is loaded by name from the current chapter's inventory folder.
		GameObject newItem = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Inventory/Chapter" + SceneManager.Instance.GetChapter() + "/" + newItemName));
		// Posing the clip at time zero places the mounts before the items are attached to them.
		combineItem.SampleAnimation(combineItem.animation.clip, 0f);
		itemA.transform.parent = combineItem.transform.Find("Left_Mount");
		itemA.transform.localPosition = Vector3.zero;
		itemB.transform.parent = combineItem.transform.Find("Right_Mount");
		itemB.transform.localPosition = Vector3.zero;
		newItem.transform.parent = combineItem.transform.Find("center_mount");
		newItem.transform.localPosition = Vector3.zero;
		newItem.transform.localScale = Vector3.one;
		combineItem.animation.Play();
		// The swap waits for the full length of the clip.
		yield return new WaitForSeconds(combineItem.animation.clip.length);
		this.removeItem(itemA);
		this.removeItem(itemB);
		// Both source names are always dropped from the saved state, and OnAddItem then records
		// the result.
		this.inventoryState.RemoveItem(itemA.name);
		this.inventoryState.RemoveItem(itemB.name);
		this.OnAddItem(newItemName, false);
		this.refreshItemDisplay(0f, 0f);
		UnityEngine.Object.Destroy(combineItem);
	}

	public InventoryItem GetItem(string itemName)
	{
		for (int i = 0; i < this.inventoryItems.Count; i++)
		{
			if (this.inventoryItems[i].name == itemName)
            {
				return this.inventoryItems[i];
			}
		}
		return null;
	}

	public void GiveFullInventoryForCurrentChapter()
	{
		// Does nothing for chapter numbers below 1.
		if (SceneManager.Instance.GetChapter() < 1)
		{
			return;
		}
		// The saved state is cleared and the bar rebuilt from it, so the bar is empty before every
		// prefab in the chapter folder is added by its asset name.
		StateManager.Instance.ResetInventory();
		this.ReloadInventory();
        UnityEngine.Object[] objArray = Resources.LoadAll("Prefabs/Inventory/Chapter" + SceneManager.Instance.GetChapter());
		for (int i = 0; i < objArray.Length; i++)
		{
			this.OnAddItem(objArray[i].name, false);
		}
	}

	public bool HasItem(string itemName)
    {
		return this.GetItem(itemName) != null;
	}

	private void loadInventory()
	{
		for (int i = 0; i < this.inventoryItems.Count; i++)
		{
			LORVOZALib.printXCodeLog(string.Concat("curItem = ", this.inventoryItems[i]));
		}
		// Items are rebuilt with save false, since the names already come from the saved state.
		for (int j = 0; j < this.inventoryState.items.Count; j = j + 1)
		{
			this.addItem(this.inventoryState.items[j], false);
		}
		for (int k = 0; k < this.inventoryItems.Count; k++)
		{
			LORVOZALib.printXCodeLog(string.Concat("curItem = ", this.inventoryItems[k]));
		}
		this.refreshItemDisplay(0f, 0f);
	}

	public void OnAddItem(string inventoryItemName, bool save = false)
	{
		// A name already in the state is not stored or announced again, but a new visual item is
		// created either way.
		if (!this.inventoryState.items.Contains(inventoryItemName))
		{
			this.inventoryState.AddItem(inventoryItemName);
			Chapter.SendMessage(Chapter.Message.AddedToInventory, inventoryItemName);
		}
		this.addItem(inventoryItemName, save);
		this.refreshItemDisplay(0f, 0f);
	}

	public void OnGUIButtonPressed(GUIButton b)
	{
		if (b.GetComponent<InventoryItem>())
		{
        	GameObject magnifier = (GameObject)UnityEngine.Object.Instantiate(this.magnifierPrefab);
			magnifier.GetComponent<ItemMagnifier>().Init(b.gameObject);
			// The bar's item is removed without touching the saved state. The magnifier holds its
			// own clone, which either flies back through FlyToInventory (whose OnAddItem recreates
			// it here) or is dropped from the state in ItemMagnifier when used up.
			this.RemoveItem(b.name, false);
		}
	}

	public void ReloadInventory()
	{
		LORVOZALib.printXCodeLog("ReloadInventory called");
		// Each removeItem shrinks the list by one, so index 0 is always the next item to remove.
		while (this.inventoryItems.Count > 0)
		{
			this.removeItem(this.inventoryItems[0]);
		}
		this.loadInventory();
	}

	public UnityEngine.Vector3 reserveSpot(string objectName)
	{
		// Returns the world point where an item named objectName should land, or Vector3.zero with
		// a logged error when no such prefab exists.
		UnityEngine.Object prefab = Resources.Load(string.Concat("Prefabs/Inventory/Chapter", SceneManager.Instance.GetChapter(), "/", objectName));
		if (prefab == null)
		{
			Debug.LogError(string.Concat("Could not find Prefabs/Inventory/Chapter", SceneManager.Instance.GetChapter(), "/", objectName));
			return Vector3.zero;
		}
		// A throwaway copy placed far away serves only to measure the item's collider width.
		GameObject sizingCopy = UnityEngine.Object.Instantiate(prefab) as GameObject;
		sizingCopy.transform.position = new Vector3(1000000f, 0f, 0f);
		// Laying the bar out with that width reserved leaves a gap after the last item and scrolls
		// to that end.
		this.refreshItemDisplay(0f, sizingCopy.collider.bounds.size.x);
        InventoryItem inventoryItem = null;
		// The last active item in the list sits next to the gap; hidden items are skipped.
		for (int i = this.inventoryItems.Count - 1; i >= 0; i--)
		{
			if (this.inventoryItems[i].gameObject.active)
            {
				inventoryItem = this.inventoryItems[i];
				break;
			}
		}
		Vector3 position = this.objectRootMount.position;
		if (inventoryItem != null)
		{
			position = inventoryItem.transform.position;
			// Items run from positive toward negative x, so the gap lies one copy width further
			// toward negative x; a last item at x 2 and a copy 1.5 wide give x 0.5.
			position.x -= sizingCopy.collider.bounds.size.x;
		}
		UnityEngine.Object.Destroy(sizingCopy);
		return position;
	}

	public bool RemoveItem( string itemName, bool save = true )
	{
		bool toReturn = false;
		//attempt to find the item to remove
		InventoryItem itemToRemove = GetItem( itemName );
		if( itemToRemove == null )
			return false;
		
		//remove the item from
		//internal state as well as
		//visual state
		toReturn = this.removeItem( itemToRemove );
		//if the user wants to save the state to disc,
		//remove it from the saved internal state
		if (save)
			this.inventoryState.RemoveItem( itemName );
		//refresh the visual display of the inventory
		this.refreshItemDisplay(0f, 0f);
		//return the value
		return toReturn;
	}

	private bool removeItem(InventoryItem itemToRemove)
	{
        // Returns whether the item was in the list; the GameObject is destroyed either way.
        bool toReturn = this.inventoryItems.Remove(itemToRemove);
		UnityEngine.Object.Destroy(itemToRemove.gameObject);

		return toReturn;
	}

	/// <summary>
	/// change is a scroll step added to the offset; reserveAmount is extra width held open after
	/// the last item.
	/// </summary>
	private void refreshItemDisplay(float change, float reserveAmount = 0f)
	{
		float totalWidthOfObjects = reserveAmount;
		foreach (InventoryItem inventoryItem in this.inventoryItems)
		{
			// Every item is reactivated before measuring, so items hidden by the previous pass are
			// counted and placed again.
			inventoryItem.gameObject.SetActiveRecursively(true);
			totalWidthOfObjects += inventoryItem.collider.bounds.size.x;
		}
		// Items are packed edge to edge from +total/2 toward -total/2. Example: widths 2 and 4
		// with no reserve give a total of 6 and centres at x 2 and x -1.
		float slotEdge = -totalWidthOfObjects / 2f;
		foreach (InventoryItem inventoryItem in this.inventoryItems)
		{
			Collider collider = inventoryItem.collider;
			inventoryItem.transform.localPosition = new Vector3(-slotEdge - collider.bounds.extents.x, 0f, 0f);
			slotEdge += collider.bounds.size.x;
		}
		// A first visibility pass runs on the new layout before any scrolling.
		this.checkForDisablingObjects(totalWidthOfObjects);
		if (this.leftArrow.active && this.rightArrow.active)
		{
			this.arrowSpan = Mathf.Abs(this.leftArrow.collider.bounds.min.x - this.rightArrow.collider.bounds.max.x);
		}
		// The component, and with it Update's arrow polling, is enabled only while the items are
		// wider than the arrow span.
		if (totalWidthOfObjects > this.arrowSpan)
		{
			if (!base.enabled)
			{
				base.enabled = true;
				this.leftArrow.SetActiveRecursively(true);
				this.rightArrow.SetActiveRecursively(true);
			}
		}
		else if (base.enabled)
		{
			base.enabled = false;
			this.leftArrow.SetActiveRecursively(false);
			this.rightArrow.SetActiveRecursively(false);
		}
		// Example: a total of 6 and a span of 4 allow an offset of up to 1 each way; a bar
		// narrower than the span allows none.
		this.maxOffsetAllowed = Mathf.Max(0f, totalWidthOfObjects / 2f - this.arrowSpan / 2f);
		if (reserveAmount != 0f)
		{
			// The oversized step is clamped to the maximum, scrolling fully to the end that shows
			// the reserved gap, and visibility is checked again after the move.
			this.updateOffset(100000f);
			this.checkForDisablingObjects(totalWidthOfObjects);
		}
		else
		{
			this.updateOffset(change);
		}
	}

	private void checkForDisablingObjects(float totalWidthOfObjects)
	{
		foreach (InventoryItem inventoryItem in this.inventoryItems)
		{
			Collider collider = inventoryItem.collider;
			// An item is hidden when its bounds reach past leftEdge toward higher x or past
			// rightEdge toward lower x.
			if (collider.bounds.max.x > this.leftEdge.position.x || collider.bounds.min.x < this.rightEdge.position.x)
			{
				inventoryItem.gameObject.SetActiveRecursively(false);
			}
			else
			{
				inventoryItem.gameObject.SetActiveRecursively(true);
			}
		}
	}

	private void updateOffset(float change)
	{
		this.currentInventoryOffset += change;
		// Clamps to the range from -maxOffsetAllowed to maxOffsetAllowed; with a max of 1, an
		// offset of 0.8 and a change of 0.5 give 1.
		if (Mathf.Abs(this.currentInventoryOffset) > this.maxOffsetAllowed)
		{
			if (this.currentInventoryOffset >= 0f)
			{
				this.currentInventoryOffset = this.maxOffsetAllowed;
			}
			else
			{
				this.currentInventoryOffset = -this.maxOffsetAllowed;
			}
		}
		this.objectRootMount.localPosition = new Vector3(this.currentInventoryOffset, this.objectRootMount.localPosition.y, this.objectRootMount.localPosition.z);
	}

	private void addItem(string newName, bool save = false)
	{
		// A missing prefab only logs an error; nothing is added to the bar or the state.
		UnityEngine.Object prefab = Resources.Load(string.Concat("Prefabs/Inventory/Chapter", SceneManager.Instance.GetChapter(), "/", newName));
		if (prefab == null)
		{
			Debug.LogError(string.Concat("Could not find Prefabs/Inventory/Chapter", SceneManager.Instance.GetChapter(), "/", newName));
		}
		else
		{
			GameObject newItem = (GameObject)UnityEngine.Object.Instantiate(prefab);
			newItem.transform.parent = this.objectRootMount;
			newItem.transform.localEulerAngles = Vector3.zero;
			newItem.transform.localScale = Vector3.one;
			// The clone gets the plain prefab name instead of Unity's "(Clone)" suffix, because
			// GetItem, HasItem and the combine recipes all match on this name.
			newItem.name = newName;
			// Placed on the HUD layer with the rest of the bar.
			newItem.layer = LayerMask.NameToLayer("HUD");
			// The prefab is expected to carry an InventoryItem component.
			this.inventoryItems.Add(newItem.GetComponent<InventoryItem>());
			if (save)
            {
				this.inventoryState.AddItem(newName);
			}
			HUD.Instance.ShowInventory();
		}
	}

	private void Start()
	{
		this.loadInventory();
	}

	private void Update()
	{
		// Arrow visuals reset to their up state every frame and switch to pressed only while a
		// single touch is on an arrow.
		this.leftArrowPress.active = false;
		this.leftArrowUp.active = true;
		this.rightArrowPress.active = false;
		this.rightArrowUp.active = true;
		if (Input.touchCount == 1)
		{
			Ray ray = HUD.Instance.HUDCamera.ScreenPointToRay(Input.GetTouch(0).position);
			RaycastHit raycastHit = new RaycastHit();
			if (this.leftArrowCollider.Raycast(ray, out raycastHit, 5000f))
			{
				this.leftArrowPress.active = true;
				this.leftArrowUp.active = false;
				// Left scrolls by a negative step; at 250 units per second and a 0.02 second
				// frame, that step is -5.
				this.refreshItemDisplay(-this.slideSpeed * Time.deltaTime, 0f);
			}
			else if (this.rightArrowCollider.Raycast(ray, out raycastHit, 5000f))
			{
				this.rightArrowPress.active = true;
				this.rightArrowUp.active = false;
				this.refreshItemDisplay(this.slideSpeed * Time.deltaTime, 0f);
			}
		}
	}
}
