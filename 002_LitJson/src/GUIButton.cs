using UnityEngine;

/// <summary>
/// Push button driven by GUIController: the press shows onObj, release or a drift away shows
/// offObj again, and a click is passed to the parents as OnGUIButtonClicked with the button itself.
/// disabled blocks the button and shows greyObj; inactive blocks it without changing its look. Any
/// of the three looks left unset falls back to the first child whose name starts with "on", "off"
/// or "grey", as in GUIToggleButton.
/// </summary>
public class GUIButton : MonoBehaviour
{
	public GameObject onObj;
	public GameObject offObj;
	public GameObject greyObj;
	public bool disabled;
	public bool inactive;
	public bool allowHold;
	public float selectionDelay;
	protected Transform myTransform;

	protected virtual void Awake()
	{
		myTransform = transform;
	}

	protected virtual void Start()
	{
		if (onObj == null)
		{
			onObj = FindChildStartingWith("on");
		}
		if (offObj == null)
		{
			offObj = FindChildStartingWith("off");
		}
		if (greyObj == null)
		{
			greyObj = FindChildStartingWith("grey");
		}
		// disable() may have run before Start, when the looks were not known yet.
		ShowLook(false);
	}

	/// <summary>
	/// On first activation OnEnable runs before Start and the looks may still be null; ShowLook
	/// checks each one. Later activations (SetActiveRecursively on a parent switches every child on)
	/// put the right look back.
	/// </summary>
	void OnEnable()
	{
		ShowLook(false);
	}

	public void disable()
	{
		disabled = true;
		ShowLook(false);
	}

	public void enable()
	{
		disabled = false;
		ShowLook(false);
	}

	public bool isDisabled()
	{
		return disabled;
	}

	void OnButtonPressed()
	{
		if (disabled || inactive)
		{
			return;
		}
		ShowLook(true);
		SendMessageUpwards("OnGUIButtonPressed", this, SendMessageOptions.DontRequireReceiver);
	}

	void OnButtonHeld()
	{
		// Sent only for buttons with allowHold; the pressed look stays while the finger does.
		if (!disabled && !inactive)
		{
			ShowLook(true);
		}
	}

	/// <summary>
	/// The finger left the button or the selection timed out: no click, the button looks released.
	/// </summary>
	public void OnButtonDepressed()
	{
		ShowLook(false);
	}

	protected virtual void OnButtonClicked()
	{
		ShowLook(false);
		if (disabled || inactive)
		{
			return;
		}
		SendMessageUpwards("OnGUIButtonClicked", this, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Grey when disabled (or the normal look when there is no grey child), pressed only when there
	/// is an on child to show, otherwise the normal look.
	/// </summary>
	private void ShowLook(bool pressed)
	{
		bool grey = disabled && greyObj != null;
		bool showPressed = pressed && !disabled && onObj != null;
		SetShown(onObj, showPressed);
		SetShown(offObj, !grey && !showPressed);
		SetShown(greyObj, grey);
	}

	private static void SetShown(GameObject look, bool shown)
	{
		if (look != null)
		{
			look.SetActiveRecursively(shown);
		}
	}

	private GameObject FindChildStartingWith(string prefix)
	{
		foreach (Transform t in transform)
		{
			if (t.name.StartsWith(prefix))
			{
				return t.gameObject;
			}
		}
		return null;
	}
}
