/*
 * Hint handler that moves a multi-state object to a target state and uses up a required item if
 * one is set. If a blocker object is still in place, its message is shown and the hint doesn't
 * count. If the required item is missing, a fallback message is shown instead. After a success,
 * every MSO hint under the same parent is replaced by a sparkle hint, so later hints on these
 * objects only sparkle.
 */
using UnityEngine;

public class ToolPuzzle_MSOHint : ToolPuzzle_HintResponse
{
	private const string MISSING_ITEM_MESSAGE	= "I think I need something else to get this...";

	public ToolPuzzle_MultiStateObject mso;
	public int targetState;
	public string itemToRemove;
	public string message;
	
	//The object needs to be NULL for the hint to work
	public GameObject mustBeNullFirst;
	public string mustBeNullFirstMessage;
	
	public string fallBackMessage;
	public bool sparkleOnFallBack;
	
	protected override bool OnUseHint()
	{
		bool hintIsUsed	= false;
		
		//Handles if something is in the way
		if(mustBeNullFirst!=null)
		{
			HUD.Instance.DisplayPopupText(mustBeNullFirstMessage);
			//Don't count as use of hint
		}	
		else if (itemToRemove == null || itemToRemove == string.Empty || InventoryManager.Instance.HasItem(itemToRemove))
		{
			if (itemToRemove != null && itemToRemove != string.Empty)
				InventoryManager.Instance.RemoveItem(itemToRemove, true);
			
			// If the object is already in the target state, the hint plays the effect instead of
			// setting the state again.
			if (mso.GetCurrentStateIndex() == targetState)
			{	
				SceneObject sceneObj	= GetComponent<SceneObject>();
				sceneObj.PlayHintEffect();
			}
			else
				mso.SetState(targetState);
			
			SwitchToSparkle();
	
			if(message!=null && message!=string.Empty)
			    HUD.Instance.DisplayPopupText(message);
				
			hintIsUsed = true;	
		}
		else
		{
			if(fallBackMessage!=null)
				HUD.Instance.DisplayPopupText(fallBackMessage);
			else
				HUD.Instance.DisplayPopupText(MISSING_ITEM_MESSAGE);
			if (sparkleOnFallBack)
			{
				SceneObject sceneObj	= GetComponent<SceneObject>();
				sceneObj.PlayHintEffect();				
			}
		}
		return hintIsUsed;
	}
	
	private void SwitchToSparkle ()
	{
		ToolPuzzle_MSOHint[] otherHints	= transform.parent.GetComponentsInChildren<ToolPuzzle_MSOHint>(true);
		foreach(ToolPuzzle_MSOHint hint in otherHints)
		{
			// Destroy takes effect at the end of the frame, so this handler's remaining steps
			// still run after it removes itself here.
			Destroy(hint);
			hint.gameObject.AddComponent<ToolPuzzle_SparkleHint>();
		}
	}
}
