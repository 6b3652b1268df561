using UnityEngine;

/// <summary>
/// Showing and hiding GUI groups. Switching a group on with SetActiveRecursively switches on every
/// child, including the looks a button keeps hidden (pressed, off, grey); these helpers put each
/// button's look back afterwards.
/// </summary>
public static class ComplexGuiUtilities
{
	public static void SetActiveRecursively(GameObject group, bool state)
	{
		group.SetActiveRecursively(state);
		if (state)
		{
			RestoreButtonLooks(group);
		}
	}

	/// <summary>
	/// Sets the state of the object's children and their whole trees when recursive, of the
	/// children alone otherwise; the object itself is left as it is.
	/// </summary>
	public static void SetChildrenActiveState(GameObject parent, bool state, bool recursive)
	{
		foreach (Transform child in parent.transform)
		{
			if (recursive)
			{
				SetActiveRecursively(child.gameObject, state);
			}
			else
			{
				child.gameObject.active = state;
			}
		}
	}

	public static void SetChildrenActiveState(GameObject parent, bool state)
	{
		SetChildrenActiveState(parent, state, false);
	}

	private static void RestoreButtonLooks(GameObject group)
	{
		foreach (GUIToggleButton toggle in group.GetComponentsInChildren<GUIToggleButton>())
		{
			if (toggle.IsDisabled)
			{
				toggle.disable();
			}
			else
			{
				toggle.enable();
			}
		}
		foreach (GUIButton button in group.GetComponentsInChildren<GUIButton>())
		{
			if (button.disabled)
			{
				button.disable();
			}
			else
			{
				button.enable();
			}
		}
	}
}
