/*
 * Flies an object into the inventory bar. On initialization it records its starting scale and
 * raises a static in-flight count. Each transition step shrinks it toward a scale of 0.35. At the
 * end it adds an inventory item under its own GameObject name, lowers the count and destroys
 * itself.
 */
using System;
using UnityEngine;

public class FlyToInventory : FlyTo
{
	private static int currentlyFlying;

	private bool initialized;

	private Vector3 startScale = new Vector3(1f, 1f, 1f);

	private Vector3 minScale = new Vector3(0.35f, 0.35f, 0.35f);

	public FlyToInventory()
	{
	}

	public static bool AreItemsFlying()
	{
		return FlyToInventory.currentlyFlying > 0;
	}

	private void Start()
	{
		// Whoever added this component may already have called Initialize, in which case Start
		// does not count the flight a second time.
		if (!this.initialized)
		{
			this.Initialize(base.gameObject);
		}
	}

	public void Initialize(GameObject listener)
	{
		base.Initialize(listener);
		SceneObject.ObjectFlyStarted(null);
		this.startScale = this.MyTransform.localScale;
		LORVOZALib.printXCodeLog("incrementing currentlyFlying in FlyToInventory for item: " + base.name);
		FlyToInventory.currentlyFlying++;
		LORVOZALib.printXCodeLog("current number flying = " + FlyToInventory.currentlyFlying);
		HUD.Instance.ForceShowInventory();
		this.initialized = true;
	}

	protected override void OnEndTransition()
	{
		SceneObject.ObjectFlyFinished();
		InventoryManager.Instance.OnAddItem(base.name, false);
		LORVOZALib.printXCodeLog("decrementing currentlyFlying in OnEndTransition for: " + base.name);
        FlyToInventory.currentlyFlying--;
		LORVOZALib.printXCodeLog("current number flying = " + FlyToInventory.currentlyFlying);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	protected override Vector3 GetEnd()
	{
		// Reserves a gap under this object's name, so that name must match a prefab in the current
		// chapter's inventory folder; the world point is converted to screen space.
		Vector3 vector3 = InventoryManager.Instance.reserveSpot(base.gameObject.name);
		return this.WorldToScreen(vector3);
	}

	protected override void OnUpdateTransition(float ratio)
	{
		// Example: at ratio 0.5, a start scale of 1 becomes 0.675 on each axis.
		this.MyTransform.localScale = Vector3.Lerp(this.startScale, this.minScale, ratio);
	}
}
