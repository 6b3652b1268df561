/*
 * Holds the symbol prefabs. On Awake, every child slot, inactive ones included, is linked to this
 * collection, and GetTile instantiates a prefab by index with its collectible component enabled.
 */
using UnityEngine; 

public class tomb_SlotsCollection : MonoBehaviour
{
	public GameObject[] symbols;

	// Use this for initialization
	public void Awake ()
	{
		foreach(tomb_Slot slot in GetComponentsInChildren<tomb_Slot>(true))
			slot.slots	= this;
	}
	
	public GameObject GetTile (int index)
	{
		GameObject tile	= (GameObject)(GameObject.Instantiate(symbols[index]));
		CollectibleInventoryItem collectible	= tile.GetComponent<CollectibleInventoryItem>();
		if (collectible!=null)
			collectible.enabled	= true;
		return tile;
	}
}
