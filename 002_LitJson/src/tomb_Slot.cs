/*
 * A single tombstone slot, which shows a symbol instantiated from the shared collection. A correct
 * symbol turns on the highlight and stops both the symbol from being collected and the slot from
 * accepting blocks. A wrong symbol stays collectible, and when it starts flying the slot records
 * this. A later reset then blanks the slot and makes it accept in_block_ items again.
 */
using UnityEngine; 

public class tomb_Slot : MonoBehaviour
{
	public GameObject highlight;
	public int correctSymbolIndex;

	[HideInInspector] public tomb_SlotsCollection slots;
	private GameObject currentSymbol;
	private int currentSymbolIndex;
	#region Inputs
	public int GetCurrentIndex()
	{	
		return currentSymbolIndex;
	}
	
	public void Set(int index)
	{
		if (currentSymbol!=null)
			Destroy(currentSymbol);
		currentSymbolIndex	= index;
		currentSymbol		= slots.GetTile(index);
		SetSymbolTransform();
		if (IsCorrect())
			EnableHighlight();
		else
			DisableHighlight();
	}

	public bool IsCorrect()
	{
		return (currentSymbolIndex==correctSymbolIndex);
	}
	
	private void SetSymbolTransform()
	{
		Transform symbolTransform	= currentSymbol.transform;
		symbolTransform.parent		= transform;
	// The symbol is placed at the collider's centre and then moved 10 units along world forward.
	symbolTransform.position	= collider.bounds.center;
		symbolTransform.position	+= Vector3.forward * 10;
		symbolTransform.localRotation = Quaternion.identity;		
	}

	public void TryToResetToDefault()
	{
		if(IsRequiringReset())
			ResetToDefault();
	}
		
	private bool IsRequiringReset()
	{
		return currentSymbol == null;
	}
	
	private void ResetToDefault()
	{
		InteractiveObject interactiveObject	= gameObject.AddComponent<InteractiveObject>();
		interactiveObject.interactsWith		= "in_block_";
		interactiveObject.matchType			= InteractiveObject.InteractionMatch.StartsWith;
		interactiveObject.overColor			= InteractiveObject.YELLOW_COLOUR;
		Set(0);
	}	

	private void EnableHighlight()
	{
		highlight.SetActiveRecursively(true);
		Destroy(currentSymbol.GetComponent<CollectibleInventoryItem>());
		InteractiveObject interactiveObject	= GetComponent<InteractiveObject>();
		if(interactiveObject!=null)
			Destroy(interactiveObject);
	}
	
	private void DisableHighlight()
	{
		highlight.SetActiveRecursively(false);
	}
	
	public void AutoComplete ()
	{
		Set(correctSymbolIndex);			
	}

	public bool TryToReturnToPlayer ()
	{
		// Only a wrong, non-blank symbol that is still in the slot is sent back. The reset then
		// applies only if that message has already cleared currentSymbol.
		bool shouldClearSlot	=	currentSymbol != null && !IsCorrect() && currentSymbolIndex != 0;
		if (shouldClearSlot)
		{
			currentSymbol.SendMessage("OnButtonClicked", SendMessageOptions.RequireReceiver);
			TryToResetToDefault();
		}
		return shouldClearSlot;
	}
	#endregion

	#region TILE IS GONE!!! NO MORE CAN GET
	void CollectibleInventoryItemFlyStarted(CollectibleInventoryItem itemFound)
	{
		// A null currentSymbol is the mark that IsRequiringReset looks for, and it makes Set skip
		// destroying the symbol.
		currentSymbol	= null;
	}
	#endregion
}
