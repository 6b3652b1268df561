using UnityEngine;

/// <summary>
/// Base for objects that do one thing when clicked: GUIController's OnButtonClicked runs Action.
/// </summary>
public abstract class OnClick : MonoBehaviour
{
	void OnButtonClicked()
	{
		Action();
	}

	protected abstract void Action();
}
