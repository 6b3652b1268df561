/*
 * Holds an inventory item's combine recipes as two parallel arrays: canCombineWithArr[i] names the
 * partner and combinedItemArr[i] the resulting item, paired by index in
 * InventoryManager.CheckCombine.
 */
using System;
using UnityEngine;

public class InventoryItem : MonoBehaviour
{
    public String[] canCombineWithArr;
	public String[] combinedItemArr;

	public InventoryItem()
	{
	}

	public bool HasCanCombine()
	{
		for (int i = 0; i < this.canCombineWithArr.Length; i++)
		{
			if (!string.IsNullOrEmpty(this.canCombineWithArr[i]))
			{
				return true;
			}
		}
		return false;
	}

	public bool ItemCanCombineWith(InventoryItem item)
	{
		// No combining is offered while any scene object is still flying.
		if (SceneObject.AreThereFlyingObjects())
		{
			return false;
		}
		for (int i = 0; i < this.canCombineWithArr.Length; i++)
		{
			if (this.canCombineWithArr[i] == item.name)
			{
				return true;
			}
		}
		return false;
	}
}
