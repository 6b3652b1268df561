/*
 * Base for hint handlers: UseHint returns the subclass's result, which tells whether the hint
 * counted.
 */
using UnityEngine;

public abstract class ToolPuzzle_HintResponse : MonoBehaviour
{
	public bool UseHint()
	{
		return OnUseHint();
	}
	protected abstract bool OnUseHint();
}
