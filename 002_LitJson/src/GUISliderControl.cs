using UnityEngine;
using System.Collections;

/// <summary>
/// GUI slider control.
/// 
/// A constrained GUI slider control with many settings, extremely simple to use event messaging
///  
/// To Use:
/// All data event messages are send to the object's parents, a signature for a listener would be
/// public void SliderValueChanged(GUISliderControl.GUISliderEvent<int> e) { }
/// or
/// public void SliderValueChanged(GUISliderControl.GUISliderEvent<float> e) { }
/// </summary>
[RequireComponent (typeof (BoxCollider))]
public class GUISliderControl : MonoBehaviour 
{
	//Public
	//Required Public Fields
	/// <summary>
	/// This is the GUI Object that our control manipulates in space
	/// </summary>
	public GameObject sliderObject;
	/// <summary>
	/// please refer to SlideDataType
	/// </summary>
	public SlideDataType slideDataType;
	/// <summary>
	/// This field should be set to the direction you slif the slider.  Please use _POSITIVE if you are thinking of the slider moving in the positive x,y direction.
	/// </summary>
	public SlideDirection slideDirection;
	/// <summary>
	/// This should start at zero, and represents the minimum value of the slider.
	/// </summary>
	public int minDivisionValue;
	/// <summary>
	/// This represents the maximum division value of the slider, it should be no less than minDivisionValue.
	/// </summary>
	public int maxDivisionValue = 10;
	/// <summary>
	/// please refer to ResetType
	/// </summary>
	public ResetType resetType;
	/// <summary>
	/// This should be set to a higher value for a quicker reset and a lower position for a slower reset.  It is in LERP speed, which is a float between 0-1.0f that measures how fast our object animates toward its target -- clamped.
	/// </summary>
	public float animationSpeed = 2.0f;
		
	
	//Private
	private BoxCollider cachedBoxCollider;  //we use the box collider for out constraints
	/// <summary>
	/// Bounds come from the BoxCollider's local centre and size on the slide axis, so the collider
	/// sets how far the slider can travel.
	/// </summary>
	private Transform cachedOurTransform;
	private Transform cachedSliderTransform;
	private int numDivisions;
	private float minBounds;
	private float maxBounds;
	private float slideDistance;
	private float divisionSize;
	private int currentDivision;
	private float currentFrac;
	private bool isBeingManipulated = false;
	bool isSetUp = false;
	
	/// <summary>
	/// Defines the direction a slider moves positive, i.e. RIGHT_POSITIVE means that moving right will make you travel toward your maxDivisionValue or maximum slider travel value
	/// </summary>
	public enum SlideDirection {
		RIGHT_POSITIVE,
		LEFT_POSITIVE,
		UP_POSITIVE,
		DOWN_POSITIVE
	}
	/// <summary>
	/// Defines payloads we send on events: INTEGER->int payloads, FRACTION->float payloads, BOTH-> both.
	/// </summary>
	public enum SlideDataType {
		INTEGER,
		FRACTION,
		BOTH
	}
	/// <summary>
	/// Defines whether or not after the user moves the control we return the control to the resting position (visually resetTheSlider when the user is done manipulating the slider
	/// </summary>
	public enum ResetType {
		NO_RESET,
		INSTANT_RESET_TO_DIVISION_POSITION,
		ANIMATE_TO_DIVISION_POSITION
	}
	/// <summary>
	/// Contains data about the event we just sliced in GUISliderControl object
	/// </summary>
	public class GUISliderEvent<T> {
		public T newValue;
		public GameObject sliderChanged;
		public GUISliderEvent(T newValue, GameObject sliderChanged) {
			this.newValue = newValue;
			this.sliderChanged = sliderChanged;
		}
	}
	
	// Use this for initialization
	private void Start () {
		Initialize();
	}
	
	/// <summary>
	/// Sets us up for listener/events.
	/// </summary>
	public void Initialize () {
		if (isSetUp)
		{
			return;
		}
		isSetUp = true;
		if (sliderObject == null) {
			Debug.LogError("sliderObject was null for GUISliderControl: " + name);
			return;
		}
		cachedSliderTransform = sliderObject.transform;
		// The slider must be a direct child so its localPosition shares the collider's local space
		// used for the bounds.
		if (cachedSliderTransform.parent != transform) {
			Debug.LogError("sliderObject was given a slider that wasn't its child: " + name);
			return;
		}
		cachedOurTransform = transform;
		cachedBoxCollider = GetComponent<BoxCollider>();
		switch(slideDirection) {
			case SlideDirection.LEFT_POSITIVE:
			case SlideDirection.RIGHT_POSITIVE:
				minBounds = cachedBoxCollider.center.x - cachedBoxCollider.size.x/2;
				maxBounds = cachedBoxCollider.center.x + cachedBoxCollider.size.x/2;
				break;
			case SlideDirection.UP_POSITIVE:
			case SlideDirection.DOWN_POSITIVE:
				minBounds = cachedBoxCollider.center.y - cachedBoxCollider.size.y/2;
				maxBounds = cachedBoxCollider.center.y + cachedBoxCollider.size.y/2;
				break;
		}
		slideDistance = maxBounds - minBounds;
		// On this error numDivisions and divisionSize stay 0, and later division maths divides by
		// zero.
		if (minDivisionValue > maxDivisionValue) {
			Debug.Log ("minDivisionValue ("+ minDivisionValue + ") is bigger then maxDivisionValue ("+ maxDivisionValue +") for GUISliderControl: " + name);
			return;
		}
		numDivisions = maxDivisionValue - minDivisionValue + 1;
		// Example: a 10-unit collider with min 0 and max 9 gives 10 divisions of 1 unit each.
		divisionSize = slideDistance/numDivisions;
		// A read then write through setSliderPosition clamps the starting position into the
		// bounds.
		setSliderPosition(getSliderPosition());  //hackey way to bound our position if we weren't; otherwise, sets it to what it was
		currentDivision = getSliderCurrentDivision();
		// A snapping slider starts in the middle of its division, the same place a reset leaves
		// it.
		if (resetType == ResetType.INSTANT_RESET_TO_DIVISION_POSITION || resetType == ResetType.ANIMATE_TO_DIVISION_POSITION) {
			setSliderPosition(getPositionForDivision(currentDivision));
		}
	}
	
	/// <summary>
	/// Gets our slider's position according to its slideDirection.
	/// Position is 0.0f at the smallest bounds of our given slideDirection
	/// </summary>
	private float getSliderPosition() {
		switch (slideDirection) {
			case SlideDirection.LEFT_POSITIVE:
				// The sign depends on direction: RIGHT_POSITIVE and UP_POSITIVE return the raw
				// local coordinate, LEFT and DOWN the one mirrored within the bounds.
				// setSliderPosition mirrors the same way, so a value read here can be written back
				// unchanged.
				return minBounds + maxBounds - cachedSliderTransform.localPosition.x;
			case SlideDirection.RIGHT_POSITIVE:
				return cachedSliderTransform.localPosition.x;
			case SlideDirection.UP_POSITIVE:
				return cachedSliderTransform.localPosition.y;
			case SlideDirection.DOWN_POSITIVE:
				return minBounds + maxBounds - cachedSliderTransform.localPosition.y;
		}
		return 0;
	}
	
	/// <summary>
	/// Takes the slider from 0.0f to a positive absolute distance in the given direction
	/// </summary>
	/// <param name="newPosition">
	/// A <see cref="System.Single"/>
	/// </param>
	private void setSliderPosition(float newPosition) {
		//Make it safe to go <+> along our given trajectory
		Vector3 newLocalPos = cachedSliderTransform.localPosition;
		switch (slideDirection) {
			case SlideDirection.LEFT_POSITIVE:
				// For LEFT and DOWN the clamp applies to the mirrored value, so the bounds hold in
				// raw local coordinates in every direction.
				newLocalPos.x = bound(minBounds + maxBounds - newPosition);
				break;
			case SlideDirection.RIGHT_POSITIVE:
				newLocalPos.x = bound(newPosition);
				break;
			case SlideDirection.UP_POSITIVE:
				newLocalPos.y = bound(newPosition);
				break;
			case SlideDirection.DOWN_POSITIVE:
				newLocalPos.y = bound(minBounds + maxBounds - newPosition);
				break;
		}
		cachedSliderTransform.localPosition = newLocalPos;
		currentDivision = getSliderCurrentDivision();
		currentFrac = getSliderFrac();
	}
	
	/// <summary>
	/// Bounds a number between the minBounds and maxBounds
	/// </summary>
	/// <param name="a">
	/// A <see cref="System.Single"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Single"/>
	/// </returns>
	private float bound(float a) {
		if (a < minBounds) {
			return minBounds;
		} 
		if (a > maxBounds) {
			return maxBounds;
		}
		return a;
	}
	
	/// <summary>
	/// Returns the fraction we are at of our cross the way of our slider
	/// </summary>
	/// <returns>
	/// A <see cref="System.Single"/>
	/// </returns>
	private float getSliderFrac() {
		// Divides by slideDistance; a zero-size collider makes this a division by zero.
		return (getSliderPosition() - minBounds)/slideDistance;
	}
	
	/// <summary>
	/// Gets the current division of the slider
	/// </summary>
	/// <returns>
	/// A <see cref="System.Int32"/>
	/// </returns>
	private int getSliderCurrentDivision() {
		// Clamped both ways because positions at or past maxBounds truncate to one more than the
		// last division.
		int test = (int)((getSliderPosition() - minBounds)/divisionSize)+minDivisionValue;
		if (test < minDivisionValue) {
			test = minDivisionValue;
		}
		if (test > maxDivisionValue) {
			test = maxDivisionValue;
		}
		return test;
	}
	
	/// <summary>
	/// Updates the position of the slider while the user is manipulating it to the cursor/touch
	/// </summary>
	private void updateSliderPositionToTouchPosition() {
		Vector3 newLocalPos = cachedSliderTransform.localPosition;
		switch (slideDirection) {
			case SlideDirection.LEFT_POSITIVE:
			case SlideDirection.RIGHT_POSITIVE:
				// Pointer projected into this object's local space; only the slide axis is copied,
				// so the slider stays on its track.
				newLocalPos.x = cachedOurTransform.InverseTransformPoint(Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition)).x;
				break;
			case SlideDirection.UP_POSITIVE:
			case SlideDirection.DOWN_POSITIVE:
				newLocalPos.y = cachedOurTransform.InverseTransformPoint(Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition)).y;
				break;
			}
		// Written once unclamped, read back, then clamped and written again.
		cachedSliderTransform.localPosition = newLocalPos;
		newLocalPos = cachedSliderTransform.localPosition;
		switch (slideDirection) {
			case SlideDirection.LEFT_POSITIVE:
			case SlideDirection.RIGHT_POSITIVE:
				newLocalPos.x = bound(newLocalPos.x);
				break;
			case SlideDirection.UP_POSITIVE:
			case SlideDirection.DOWN_POSITIVE:

				newLocalPos.y = bound(newLocalPos.y);
				break;
		}
		cachedSliderTransform.localPosition = newLocalPos;
		currentDivision = getSliderCurrentDivision();
		currentFrac = getSliderFrac();
	}

	/// <summary>
	/// Raises the button pressed event.
	/// </summary>
	private void OnButtonPressed () {
		StopCoroutine("_handleAnimateToPosition");
		StartCoroutine("StartWatchingCursor");
	}
	
	private IEnumerator StartWatchingCursor () {
		HUD.Instance.canScrollCamera = false;
		isBeingManipulated = true;
		// Change detection starts from the pre-drag values, so a press with no movement sends
		// nothing.
		int lastDivision = currentDivision;
		float lastFrac = currentFrac;
		// Unlike the knob, this loop has no isBeingManipulated check, so it runs until the mouse
		// button or touch is released.
		while (Input.GetMouseButton(0)) {
			updateSliderPositionToTouchPosition();
			if (slideDataType == SlideDataType.INTEGER || slideDataType == SlideDataType.BOTH) {
				if (currentDivision != lastDivision) {
					lastDivision = currentDivision;
					SendMessageUpwards("SliderValueChanged",new GUISliderEvent<int>(currentDivision,gameObject),SendMessageOptions.DontRequireReceiver);
				}			
			}
			if (slideDataType == SlideDataType.FRACTION || slideDataType == SlideDataType.BOTH) {
				if (currentFrac != lastFrac) {
					lastFrac = currentFrac;
					SendMessageUpwards("SliderValueChanged",new GUISliderEvent<float>(currentFrac,gameObject),SendMessageOptions.DontRequireReceiver);
				}			
			}
			yield return null;
		}
		endSliderChange();
	}
	
	/// <summary>
	/// Raises the disable event.
	/// safety against errors when calling StartWatchingCursor if the given slider is disabled
	/// </summary>
	private void OnDisable() {
		if (isBeingManipulated) {
			StopCoroutine("StartWatchingCursor");
			endSliderChange();
		}
	}
	
	/// <summary>
	/// Ends the user touch handling for the slider.
	/// </summary>
	private void endSliderChange () {
		HUD.Instance.canScrollCamera = true;
		isBeingManipulated = false;
			switch (resetType) {
				case ResetType.INSTANT_RESET_TO_DIVISION_POSITION:
					// setToPosition takes a division value, so this snaps to the middle of the
					// division chosen during the drag.
					setToPosition(currentDivision);
					if (slideDataType == SlideDataType.INTEGER || slideDataType == SlideDataType.BOTH) {
						SendMessageUpwards("SliderValueSet",new GUISliderEvent<int>(currentDivision,gameObject),SendMessageOptions.DontRequireReceiver);
					} 
					if (slideDataType == SlideDataType.FRACTION || slideDataType == SlideDataType.BOTH) {
						SendMessageUpwards("SliderValueSet",new GUISliderEvent<float>(currentFrac,gameObject),SendMessageOptions.DontRequireReceiver);
					}
					break;
				case ResetType.ANIMATE_TO_DIVISION_POSITION:
					// The animated reset sends its Set messages from the coroutine once it
					// arrives.
					animateToPosition(currentDivision);
					break;
				case ResetType.NO_RESET:
					if (slideDataType == SlideDataType.INTEGER || slideDataType == SlideDataType.BOTH) {
						SendMessageUpwards("SliderValueSet",new GUISliderEvent<int>(currentDivision,gameObject),SendMessageOptions.DontRequireReceiver);
					} 
					if (slideDataType == SlideDataType.FRACTION || slideDataType == SlideDataType.BOTH) {
						SendMessageUpwards("SliderValueSet",new GUISliderEvent<float>(currentFrac,gameObject),SendMessageOptions.DontRequireReceiver);
					}
					break;
			}
		
	}
	
	/// <summary>
	/// Gets the cursor position.
	/// </summary>
	/// <returns>
	/// A <see cref="System.Single"/>
	/// </returns>
	private float getCursorPosition () {
		switch(slideDirection) {
		case SlideDirection.RIGHT_POSITIVE:
		case SlideDirection.LEFT_POSITIVE:
			return Input.mousePosition.x;
		case SlideDirection.UP_POSITIVE:
		case SlideDirection.DOWN_POSITIVE:
			return -Input.mousePosition.y;
		}
		return 0;
	}
	
	/// <summary>
	/// This function is used for mapping a division value onto the GUISlider positions.
	/// </summary>
	/// <param name="divisionValue">
	/// A <see cref="System.Int32"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Single"/>
	/// </returns>
	private float getPositionForDivision (int divisionValue) {
		// Example: min 0, 10 divisions, value 3 gives frac 0.3; the half-division added next puts
		// the target in the middle of that division.
		float frac = ((float)divisionValue - (float)minDivisionValue)/numDivisions;
		return Mathf.Lerp(minBounds,maxBounds,frac) + divisionSize/2;
		
	}
	
	/// <summary>
	/// Sets the slider control to a position that is non-animated,
	///  corresponding to the division value given
	/// </summary>
	/// <param name="divisionValue">
	/// The value that you want the slider to be set to
	/// A <see cref="System.Int32"/>
	/// </param>
	public void setToPosition(int divisionValue) {
		setSliderPosition(getPositionForDivision(divisionValue));
	}
	
	/// <summary>
	/// Animates the slider toward the division given
	/// </summary>
	/// <param name="divisionValue">
	/// A <see cref="System.Int32"/>
	/// </param>
	public void animateToPosition (int divisionValue) {
		StopCoroutine("_handleAnimateToPosition");
		StartCoroutine("_handleAnimateToPosition",divisionValue);
	}
	
	/// <summary>
	/// Animates the slider toward the division given
	/// </summary>
	/// <param name="divisionValue">
	/// A <see cref="System.Int32"/>
	/// </param>
	public IEnumerator handleAnimateToPosition (int divisionValue) {
		// Starts the animation by name, so animateToPosition and OnButtonPressed can stop it by
		// the same name.
		StopCoroutine("_handleAnimateToPosition");
		yield return (StartCoroutine("_handleAnimateToPosition",(divisionValue)));
	}
	
	private IEnumerator _handleAnimateToPosition (int divisionValue) {
		float targetPosition = getPositionForDivision(divisionValue);
		float currentPosition = getSliderPosition();
		// A new drag breaks the loop and suppresses the Set messages below; the animation ends
		// within 1 unit of the target.
		while (Mathf.Abs(currentPosition - targetPosition) > 1 && !isBeingManipulated) {
			currentPosition = Mathf.Lerp(currentPosition,targetPosition,Time.deltaTime*animationSpeed);
			setSliderPosition(currentPosition);
			yield return null;
		}
		if (!isBeingManipulated) {
			if (slideDataType == SlideDataType.INTEGER || slideDataType == SlideDataType.BOTH) {
				SendMessageUpwards("SliderValueSet",new GUISliderEvent<int>(currentDivision,gameObject),SendMessageOptions.DontRequireReceiver);
			} 
			if (slideDataType == SlideDataType.FRACTION || slideDataType == SlideDataType.BOTH) {
				SendMessageUpwards("SliderValueSet",new GUISliderEvent<float>(currentFrac,gameObject),SendMessageOptions.DontRequireReceiver);
			}
		}
		 
	}
	
	/// <summary>
	/// Gets the current division.
	/// </summary>
	/// <returns>
	/// A <see cref="System.Int32"/>
	/// </returns>
	public int getCurrentDivision() {
		return currentDivision;
	}
	
	/// <summary>
	/// Gets the current fraction of travel for the slider.
	/// </summary>
	/// <returns>
	/// A <see cref="System.Single"/>
	/// </returns>
	public float getCurrentFrac() {
		return currentFrac;
	}
}
