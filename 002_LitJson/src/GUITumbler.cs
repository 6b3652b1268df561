/*
 * A numeric dial driven by dragging. A press starts a coroutine that samples the cursor along one
 * axis every 0.3 s and turns the distance moved since the press into whole steps. It applies those
 * steps to the value held at the press and then clamps or wraps the result according to rollType.
 * Each change is sent upward as TumblerValueChanged. On release, TumblerValueSet follows if the
 * value differs from the start, and then resetType may put the value back. Camera scrolling is off
 * for the whole drag.
 */
using UnityEngine;
using System.Collections;

public class GUITumbler : MonoBehaviour
{
    public enum ResetType
    {
        NO_RESET,
        RESET_TO_MIN,
        RESET_TO_MAX,
        RESET_TO_INITIAL
    }

    public enum ScrollDirection
    {
        HORIZONTAL_RIGHT_POSITIVE,
        HORIZONTAL_LEFT_POSITIVE,
        VERTICAL_UP_POSITIVE,
        VERTICAL_DOWN_POSITIVE
    }

    public enum TumblerRollTypes
    {
        NO_BOUNDS,
        LOWER_BOUND_ONLY,
        UPPER_BOUND_ONLY,
        BOUND_BOTH_NO_WRAP,
        BOUND_BOTH_WRAP
    }
    
    /// <summary>
    /// Payload of both upward messages: the new value and the tumbler's own GameObject.
    /// </summary>
    public class GUITumblerEvent
    {
        public int newValue;
        public GameObject tumblerChanged;

        public GUITumblerEvent(int newValue, GameObject tumblerChanged)
        {
            this.newValue = newValue;
            this.tumblerChanged = tumblerChanged;
        }
    }

    public ScrollDirection ourScrollDirection = ScrollDirection.VERTICAL_UP_POSITIVE;
    /// <summary>
    /// Cursor distance per step, in the same units as the mouse position.
    /// </summary>
    public float distanceBetweenFlicks = 30f;

    public int minNumber = 1;
    public int maxNumber = 10;

    public TumblerRollTypes rollType;

    public int currentNumber = 1;

    /// <summary>
    /// Caps the steps counted from one press in either direction.
    /// </summary>
    public int maxStepsPerFlick = 10;

    public ResetType resetType;

    public bool adjustedForZoomLevel = false;
    public float offsetValue = 0f;
    
    /// <summary>
    /// Count of values in the inclusive range, used as the wrap period; min 1 and max 10 give 10.
    /// </summary>
    private int diffBetweenMinAndMax;
    private int initialValue;
    private int initialValueAtStartOfInteraction = 1;
    private bool isBeingManipulated;

    protected virtual void Start()
    {
        if (rollType == TumblerRollTypes.BOUND_BOTH_NO_WRAP || rollType == TumblerRollTypes.BOUND_BOTH_WRAP)
        {
            if (minNumber >= maxNumber)
            {
                // Only logged; setup continues with the bad range.
                Debug.LogError("GUITumbler " + name + " not set up properly, minValue >= maxValue: " + minNumber + " >= " + maxNumber);
            }
        }
        diffBetweenMinAndMax = maxNumber - minNumber + 1;
        // Brings the inspector value into range and then stores it as the RESET_TO_INITIAL target.
        currentNumber = boundsToTumbler(currentNumber);
        initialValue = currentNumber;
    }

    private void OnButtonPressed()
    {
        // Started by name so that OnDisable can stop it with StopCoroutine using the same name.
        StartCoroutine( "StartWatchingCursor");
        
    }

    private IEnumerator StartWatchingCursor()
    {
        HUD.Instance.canScrollCamera = false;
        isBeingManipulated = true;
        initialValueAtStartOfInteraction = currentNumber;

        // With adjustedForZoomLevel, the offset and the step distance are divided by the zoom
        // factor, so the cursor distance per step changes with zoom.
        float initialMousePosition = adjustedForZoomLevel ? getCursorPosition() + offsetValue / CameraZoomer.Instance.GetZoomFactor() : getCursorPosition() + offsetValue;
        float currentDistanceBetweenFlicks = adjustedForZoomLevel ? distanceBetweenFlicks / CameraZoomer.Instance.GetZoomFactor(): distanceBetweenFlicks;

        Debug.Log("Input.GetMouseButton(0) = " + Input.GetMouseButton(0));

        while (true)
        {
            float currentPosition = adjustedForZoomLevel ? getCursorPosition() + offsetValue / CameraZoomer.Instance.GetZoomFactor() : getCursorPosition() + offsetValue;
            // The cast truncates toward zero: with a step of 30, moving 95 gives 3 steps and
            // moving -95 gives -3.
            int stepsDifferent = (int)((currentPosition - initialMousePosition) / currentDistanceBetweenFlicks);
            if (Mathf.Abs(stepsDifferent) > maxStepsPerFlick)
            {
                stepsDifferent = stepsDifferent > 0 ? maxStepsPerFlick : -maxStepsPerFlick;
            }

            // Always measured from the value at the press, not from the previous sample, so moving
            // back undoes steps.
            int newTumblerPosition = boundsToTumbler(initialValueAtStartOfInteraction + stepsDifferent);
            if (newTumblerPosition != currentNumber)
            {
                currentNumber = newTumblerPosition;
                SendMessageUpwards("TumblerValueChanged", new GUITumblerEvent(currentNumber, gameObject), SendMessageOptions.DontRequireReceiver);
            }
            // Checked after the latest sample is applied, so the position at release still counts.
            if (!Input.GetMouseButton(0))
            {
                break;
            }
            yield return new WaitForSeconds(0.3f);
        }
        endTumblerChange();
        yield break;
    }

    private void endTumblerChange()
    {
        if (initialValueAtStartOfInteraction != currentNumber)
        {
            SendMessageUpwards("TumblerValueSet", new GUITumblerEvent(currentNumber, gameObject), SendMessageOptions.DontRequireReceiver);
        }

        switch (resetType)
        {
            case ResetType.NO_RESET:
                break;
            case ResetType.RESET_TO_INITIAL:
                currentNumber = initialValue;
                break;
            case ResetType.RESET_TO_MIN:
                currentNumber = minNumber;
                break;
            case ResetType.RESET_TO_MAX:
                currentNumber = maxNumber;
                break;
        }

        HUD.Instance.canScrollCamera = true;
        isBeingManipulated = false;
    }

    private float getCursorPosition()
    {
        switch (ourScrollDirection)
        {
            case ScrollDirection.HORIZONTAL_LEFT_POSITIVE:
                return -Input.mousePosition.x;
            case ScrollDirection.HORIZONTAL_RIGHT_POSITIVE:
                return Input.mousePosition.x;
            case ScrollDirection.VERTICAL_UP_POSITIVE:
                return Input.mousePosition.y;
            case ScrollDirection.VERTICAL_DOWN_POSITIVE:
                return -Input.mousePosition.y;
        }
        return 0;
    }

    private int boundsToTumbler(int a)
    {
        switch (rollType)
        {
            case TumblerRollTypes.NO_BOUNDS:
                return a;
            case TumblerRollTypes.LOWER_BOUND_ONLY:
                if (a < minNumber)
                {
                    return minNumber;
                }
                else
                {
                    return a;
                }
            case TumblerRollTypes.UPPER_BOUND_ONLY:
                if (a > maxNumber)
                {
                    return maxNumber;
                }
                else
                {
                    return a;
                }
            case TumblerRollTypes.BOUND_BOTH_NO_WRAP:
                if (a > maxNumber)
                {
                    return maxNumber;
                }
                else if (a < minNumber)
                {
                    return minNumber;
                }
                return a;
            case TumblerRollTypes.BOUND_BOTH_WRAP:
                // Shifts by whole periods into range: with 1 to 10, 12 becomes 2 and -1 becomes 9.
                while (a < minNumber)
                {
                    a += diffBetweenMinAndMax;
                }
                while (a > maxNumber)
                {
                    a -= diffBetweenMinAndMax;
                }
                return a;
        }
        return a;
    }

    private void OnDisable()
    {
        // Ends an interrupted drag so that camera scrolling is restored and the final messages
        // still go out.
        if (isBeingManipulated)
        {
            StopCoroutine("StartWatchingCursor");
            endTumblerChange();
        }
    }
}
