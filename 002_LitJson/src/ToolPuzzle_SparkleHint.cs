using UnityEngine;

public class ToolPuzzle_SparkleHint : ToolPuzzle_HintResponse
{
	//The object needs to be NULL for the hint to work
	public GameObject mustBeNullFirst;
	public string mustBeNullFirstMessage;
	
	protected override bool OnUseHint()
	{
		SceneObject sceneObj	= GetComponent<SceneObject>();
		sceneObj.PlayHintEffect();
		if(mustBeNullFirst!=null)
		{
			HUD.Instance.DisplayPopupText(mustBeNullFirstMessage);
		}	
		// Always counts as a used hint, even when the obstacle message shows.
		return true;
	}
}
