/*
 * Marks a scene object that a held inventory item can be used on, and decides from the item's
 * GameObject name whether it accepts it, by exact match or by prefix.
 */
using System;
using UnityEngine;

public class InteractiveObject : MonoBehaviour
{
	public static Color GREEN_COLOUR = new Color(0f, 0.37254903f, 0.019607844f, 1f);

	public static Color YELLOW_COLOUR = new Color(1f, 1f, 0f, 1f);

	public bool disabled;

	public InteractiveObject.InteractionMatch matchType;

	public string interactsWith = string.Empty;

	public bool destroyAfterInteraction = true;

	public Color overColor = InteractiveObject.GREEN_COLOUR;

	public InteractiveObject()
	{
	}

	public bool InteractsWith(GameObject gameObject)
	{
		bool matches = false;
		switch (this.matchType)
		{
			case InteractiveObject.InteractionMatch.StrictMatch:
			{
				matches = gameObject.name.Equals(this.interactsWith);
				break;
			}
			case InteractiveObject.InteractionMatch.StartsWith:
			{
				// With an empty interactsWith every name matches, and "key" accepts "key_gold".
				matches = gameObject.name.StartsWith(this.interactsWith);
				break;
			}
		}
		return matches;
	}

	public enum InteractionMatch
	{
		StrictMatch,
		StartsWith
	}
}
