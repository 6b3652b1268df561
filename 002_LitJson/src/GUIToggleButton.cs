/*
 * A two-state button that shows either its on or its off child, and a grey child while disabled.
 * Children not assigned in the inspector are found in Start by name prefix. setOn, setOff and
 * toggle do nothing while disabled; enable clears the flag first and then reapplies the stored
 * state. Clicks toggle only when the button is enabled and active, and report the change upward as
 * OnGUIButtonToggle.
 */
using UnityEngine;

public class GUIToggleButton : MonoBehaviour
{
	private bool isOn;
	public GameObject onObj;
	public GameObject offObj;
	public GameObject greyObj;
	private bool disabled;
	private Transform myTransform;
	public bool isOnByDefault;
	/// <summary>
	/// Blocks clicks only; setOn, setOff and toggle still work when this is false.
	/// </summary>
	protected bool isActive = true;

	protected virtual void Awake()
	{
		myTransform = transform;
	}

    public bool IsOn
    {
        get { return isOn; }
    }

    public bool IsActive
    {
        get { return isActive; }
        set { isActive = value; }
    }

    public bool IsDisabled
    {
        get { return disabled; }
    }

    protected virtual void Start()
    {
        if (onObj == null)
        {
            // Takes the first direct child whose name starts with the prefix.
            foreach (Transform t in myTransform)
            {
                if (t.name.StartsWith("on"))
                {
                    onObj = t.gameObject;
                    break;
                }
            }
        }

        if (offObj == null)
        {
            foreach (Transform t in myTransform)
            {
                if (t.name.StartsWith("off"))
                {
                    offObj = t.gameObject;
                    break;
                }
            }
        }

        if (greyObj == null)
        {
            foreach (Transform t in myTransform)
            {
                if (t.name.StartsWith("grey"))
                {
                    greyObj = t.gameObject;
                    break;
                }
            }
        }
        
        // Runs after the lookups so the chosen state's children are found before they are shown.
        if (disabled)
            disable();
        else if (isOnByDefault)
            setOn();
        else
            setOff();
    }

    public void setOn()
    {
        if (disabled)
            return;
        isOn = true;
        if (onObj != null)
            onObj.gameObject.SetActiveRecursively(true);
        if (offObj != null)
            offObj.gameObject.SetActiveRecursively(false);
    }

    public void setOff()
    {
        if (disabled)
            return;
        isOn = false;
        if (onObj != null)
            onObj.gameObject.SetActiveRecursively(false);
        if (offObj != null)
            offObj.gameObject.SetActiveRecursively(true);
    }

    public void toggle()
    {
        if (disabled)
            return;
        if (IsOn)
            setOff();
        else
            setOn();
    }

    public void disable()
    {
        disabled = true;
        if (onObj != null)
            onObj.gameObject.SetActiveRecursively(false);
        if (offObj != null)
            offObj.gameObject.SetActiveRecursively(false);
        if (greyObj != null)
            greyObj.gameObject.SetActiveRecursively(true);
    }

    public void enable()
    {
		// Cleared before setOn or setOff, which would otherwise return early.
		disabled = false;
        if (isOn)
            setOn();
        else
            setOff();
        if (greyObj)
            greyObj.gameObject.SetActiveRecursively(false);
    }

    void OnEnable()
    {
        // Reapplies the visuals each time the object is enabled. On first enable this can run
        // before Start, while child references may still be null, which the null checks allow.
        if (disabled)
            disable();
        else
            enable();
    }
	
	public void OnButtonClicked()
	{
		if(!disabled && isActive)
		{
			toggle();
			gameObject.SendMessageUpwards("OnGUIButtonToggle",this,SendMessageOptions.DontRequireReceiver);
		}
	}
}
