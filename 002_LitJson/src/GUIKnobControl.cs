using UnityEngine;
using System.Collections;

/// <summary>
/// GUI knob control.
/// 
/// A constrained GUI knob control with many settings, extremely simple to use event messaging
/// Attach this script to the GUI object and specify the object whose visuals you wish to rotate in knob
/// 
/// To Use:
/// All data event messages are send to the object's parents, a signature for a listener would be
/// public void GUIKnobControlChanged(GUIKnobControl.GUIKnobEvent e) { }
/// </summary>
public class GUIKnobControl : MonoBehaviour 
{
	//Public
	/// <summary>
	/// The control object that actually spins to specify the amount of of the control we have filled.
	/// </summary>
	public GameObject knob;
	/// <summary>
	/// please refer to SendDataFilter
	/// </summary>
	public SendDataFilter dataType = SendDataFilter.CONTINUOUS;
	/// <summary>
	/// The minimum division value for the knob's full arc.
	/// </summary>
	public int minDivisionValue = 1;
	/// <summary>
	///  The max division value for the knob's full arc.
	/// </summary>
	public int maxDivisionValue = 10;
	/// <summary>
	/// The current value we are at.
	/// </summary>
	public int currentDivisionValue = 1;
	/// <summary>
	/// In degrees [0,360], specifies the total arc our knob can travel
	/// </summary>
	public float arcSize = 360;
	/// <summary>
	/// please see TurnDirection
	/// </summary>
	public TurnDirection turnDireciton;

	/// <summary>
	/// please see ResetType
	/// </summary>
	public ResetType resetType;
	/// <summary>
	/// please see BoundingType
	/// </summary>
	public BoundingType boundingType;
	/// <summary>
	/// animationSpeed is used whenever we stop manipulation and animate the knob to a new angle.
	/// </summary>
	public float animationSpeed = 5;
	
	//Private
	private Transform cachedKnobTransform;

	/// <summary>
	/// True from press until endKnobChange; OnDisable uses it to decide whether a drag must be
	/// closed.
	/// </summary>
	private bool isBeingManipulated = false;
	
	/// <summary>
	/// Working arc, measured clockwise from zero; for counter-clockwise knobs it is the part of the
	/// circle the arc does not cover.
	/// </summary>
	private float _arcSize = 360;
	/// <summary>
	/// Middle of the dead zone outside the arc; an angle past it is nearer zero than the arc end.
	/// Example: arc 270 gives (90/2)+270 = 315.
	/// </summary>
	private float endOfArcMidPoint;
	private int numDivisions = 10;
	private float currentAngle;
	private float deltaDegreeSinceLastSend = 0;
	
	private float currentFrac;

	//Whether or not we've been set up
	bool hasBeenSetUp = false;

	/// <summary>
	/// Specifies the direction traveled on the knobControl when receiving a positive value
	/// </summary>
	public enum TurnDirection
	{
		CLOCKWISE_POSITIVE,
		COUNTER_CLOCKWISE_POSITIVE
	}
	/// <summary>
	/// Specifies how the knob's rotation is bounded to its arc
	/// </summary>
	public enum BoundingType
	{
		FREE_ROTATE,
		BOUND_TO_ARC,
		WRAPPING_BOUND_TO_ARC
	}
	/// <summary>
	/// Specifies how we handle resetting the knob's position
	/// </summary>
	public enum ResetType
	{
		NO_RESET,
		INSTANT_RESET_TO_DIVISION_POSITION,
		ANIMATE_TO_DIVISION_POSITION,
		INSTANT_RESET_TO_ZERO,
		ANIMATE_TO_ZERO
	}
	/// <summary>
	/// Specifies which changes send an event to GUIKnobControl's parents
	/// on the following signature
	/// public void GUIKnobControlChanged(GUIKnobControl.GUIKnobEvent e) {}
	/// </summary>
	public enum SendDataFilter
	{
		ON_CONTROL_MANIPULATION_END_ONLY,
		DIVISION_CHANGE_ONLY,
		CONTINUOUS
	}
	/// <summary>
	/// Contains information about events the KnobControl fires 
	/// fields in this event should be read based on the SendDataType the send.
	/// </summary>
	public class GUIKnobEvent {
		public int newDivision;						//integer value of the new division
		public float newFrac;							//0.0f-1.0f of current position on knob control
		public float newDegrees;						//direction of the knob
		public float deltaDegrees;						//how many degrees did we move since last send?
		public GameObject knobChanged;					//reference to our game object implementing knob control
		
		public GUIKnobEvent(int newDivision,float newFrac, float newDegrees, float deltaDegrees, GameObject knobChanged) {
			this.newDivision = newDivision;
			this.newFrac = newFrac;
			this.newDegrees = newDegrees;
			this.deltaDegrees = deltaDegrees;
			this.knobChanged = knobChanged;
		}
	}
	
	// Use this for initialization
	public void Start () {
		Initialize();
	}
	
	public void Initialize () {
		if (hasBeenSetUp)
		{
			return;
		}
		hasBeenSetUp = true;
		if (knob == null) {
			Debug.LogError("GUIKnobControl " + name + " doesn't have a knob.");
		}
		cachedKnobTransform = knob.transform;
		if (arcSize < 0.0f || arcSize > 360.0f) {
			Debug.LogError("GUIKnobControl " + name + " was given an arcSize outside the range [0.0f, 360.0f]");
		}
		// Example: a counter-clockwise knob with arcSize 90 stores 270, so angles 270..360 are the
		// usable arc.
		_arcSize = (turnDireciton == TurnDirection.COUNTER_CLOCKWISE_POSITIVE) ? 360 - arcSize : arcSize;
		endOfArcMidPoint = (360 - _arcSize)/2 + _arcSize;
		currentAngle = 0;
		// Inclusive count. Example: min 1 and max 10 give 10 divisions.
		numDivisions = maxDivisionValue - minDivisionValue + 1;
	}
	
	/// <summary>
	/// Raises the button pressed event.
	/// </summary>
	private void OnButtonPressed () {
		StopCoroutine("_animateToPosition");
		// Stops any reset animation first so it does not fight the drag.
		StartCoroutine("StartWatchingCursor");
	}
	
	private IEnumerator StartWatchingCursor () {
		HUD.Instance.canScrollCamera = false;
		isBeingManipulated = true;
		// The knob centre in screen space; every pointer angle in the drag is measured around this
		// fixed point.
		Vector3 origin = Camera.mainCamera.WorldToScreenPoint(cachedKnobTransform.position);
		// Keeps the knob's current rotation relative to where the finger first landed, so the knob
		// does not jump under the finger.
		float offset = cachedKnobTransform.localEulerAngles.z - MathfExtension.AngleFromPoint(origin,Input.mousePosition,false,0);
		while (Input.GetMouseButton(0) && isBeingManipulated) {
			float newAngle = forceAngle0To360(MathfExtension.AngleFromPoint(origin,Input.mousePosition,true,offset));
			newAngle = boundAngle(newAngle);
			// Wrapped to -180..180 so crossing 0/360 counts as a small step, not almost a full
			// turn.
			deltaDegreeSinceLastSend += forceAngleToNeg180To180(currentAngle - newAngle);
			currentAngle = newAngle;
			float newFrac = _getCurrentFrac();
			int newDivision = _getCurrentDivision();
			// Under ON_CONTROL_MANIPULATION_END_ONLY neither test passes, so only the end-of-drag
			// Set message goes out and the delta keeps building up.
			if ((dataType == SendDataFilter.CONTINUOUS && newFrac != currentFrac)||
				(dataType == SendDataFilter.DIVISION_CHANGE_ONLY && newDivision != currentDivisionValue)) {
				//send the event for setting the value on the knob control object
				SendMessageUpwards("GUIKnobControlChanged",new GUIKnobEvent(newDivision,newFrac, currentAngle,deltaDegreeSinceLastSend,gameObject),SendMessageOptions.DontRequireReceiver);
				deltaDegreeSinceLastSend = 0;
			} 
			
			currentDivisionValue = newDivision;
			currentFrac = newFrac;
			cachedKnobTransform.localEulerAngles = new Vector3(0,0,currentAngle);
			yield return null;
		}
		endKnobChange();
	}
	
	/// <summary>
	/// Public so callers can end a drag; the watch loop then exits on its next check because
	/// isBeingManipulated is false.
	/// </summary>
	public void endKnobChange() {
		isBeingManipulated = false;
		HUD.Instance.canScrollCamera = true;
		//finish by doing our reset stuff, instant or animated
		switch (resetType) {
			case ResetType.NO_RESET:
				SendMessageUpwards("GUIKnobControlSet",new GUIKnobEvent(currentDivisionValue,currentFrac,currentAngle,deltaDegreeSinceLastSend,gameObject),SendMessageOptions.DontRequireReceiver);
				deltaDegreeSinceLastSend = 0;
				break;
			case ResetType.INSTANT_RESET_TO_DIVISION_POSITION:
				setToDivision(_getCurrentDivision());
				SendMessageUpwards("GUIKnobControlSet",new GUIKnobEvent(currentDivisionValue,currentFrac,currentAngle,deltaDegreeSinceLastSend,gameObject),SendMessageOptions.DontRequireReceiver);
				deltaDegreeSinceLastSend = 0;
				break;
			case ResetType.ANIMATE_TO_DIVISION_POSITION:
				// The animated reset sends its Set message only when the animation arrives, with
				// values recorded at that time.
				StartCoroutine("_animateToPosition",getAngleForDivision(currentDivisionValue));
				break;
			case ResetType.INSTANT_RESET_TO_ZERO:
				// Under both reset-to-zero modes the Set event carries the value the user picked,
				// sent before the knob moves back.
				SendMessageUpwards("GUIKnobControlSet",new GUIKnobEvent(currentDivisionValue,currentFrac,currentAngle,deltaDegreeSinceLastSend,gameObject),SendMessageOptions.DontRequireReceiver);
				deltaDegreeSinceLastSend = 0;
				setToDivision(minDivisionValue);
				break;
			case ResetType.ANIMATE_TO_ZERO:
				SendMessageUpwards("GUIKnobControlSet",new GUIKnobEvent(currentDivisionValue,currentFrac,currentAngle,deltaDegreeSinceLastSend,gameObject),SendMessageOptions.DontRequireReceiver);
				deltaDegreeSinceLastSend = 0;
				StartCoroutine("_animateToPosition",getAngleForDivision(minDivisionValue));
				break;
		}
	}
	
	/// <summary>
	/// handles layering knob position changes, so we don't have multiple stacked animations, only one, the latest, at a time
	/// </summary>
	/// <param name="targetAngle">
	/// A <see cref="System.Single"/>
	/// </param>
	public void animateToAngle(float targetAngle) {
		// Stopping by name first keeps only the newest target running.
		StopCoroutine("_animateToPosition");
		StartCoroutine("_animateToPosition",targetAngle);
	}
	
	/// <summary>
	/// handles layering knob position changes, so we don't have multiple stacked animations, only one, the latest, at a time
	/// </summary>
	/// <param name="targetFrac">
	/// A <see cref="System.Single"/>
	/// </param>
	public void animateToFrac(float targetFrac) {
		animateToAngle(getAngleForFrac(targetFrac));
	}
	
	/// <summary>
	/// handles layering knob position changes, so we don't have multiple stacked animations, only one, the latest, at a time
	/// </summary>
	/// <param name="targetDivision">
	/// A <see cref="System.Int32"/>
	/// </param>
	public void animateToDivision(int targetDivision) {
		animateToAngle(getAngleForDivision(targetDivision));
	}
	
	private IEnumerator _animateToPosition (float targetAngle) {
		
		float targetAngleInNormalSpace = forceAngle0To360(targetAngle);
			
		// Stops within 1 degree of the target and does not snap the last degree.
		while (Mathf.Abs(currentAngle - targetAngleInNormalSpace) > 1.0f) {
			// Reset-to-zero uses plain Lerp, which never crosses 0/360, so the knob returns back
			// through its arc; other cases take the short way around.
			if (resetType == ResetType.ANIMATE_TO_ZERO && currentFrac <= 1.0f)
			{
				currentAngle = Mathf.Lerp (currentAngle,targetAngleInNormalSpace,animationSpeed*Time.deltaTime);
			} else {
				currentAngle = Mathf.LerpAngle(currentAngle,targetAngleInNormalSpace,animationSpeed*Time.deltaTime);
			}
			setToAngle(currentAngle);
			yield return null;
		}
		SendMessageUpwards("GUIKnobControlSet",new GUIKnobEvent(currentDivisionValue,currentFrac,currentAngle,deltaDegreeSinceLastSend,gameObject),SendMessageOptions.DontRequireReceiver);
		deltaDegreeSinceLastSend = 0;
	}
	
	/// <summary>
	/// Force an angle "a" onto the set R[0,360]
	/// </summary>
	/// <param name="a">
	/// A <see cref="System.Single"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Single"/>
	/// </returns>
	private static float forceAngle0To360(float a) {
		// Exactly 360 is left as it is, so the result covers 0 to 360 inclusive.
		while (a < 0) {
			a += 360;
		}
		while (a > 360) {
			a -= 360;
		}
		return a;
	}
	
	/// <summary>
	/// Force an angle "a" onto the set R[-180,180]
	/// </summary>
	/// <param name="a">
	/// A <see cref="System.Single"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Single"/>
	/// </returns>
	private static float forceAngleToNeg180To180(float a) {
		while (a < -180) {
			a += 360;
		}
		while (a > 180) {
			a -= 360;
		}
		return a;
	} 
	
	/// <summary>
	/// Raises the disable event.
	/// Safety for if the knob control gets disabled mid manipulation, we have to end it properly.
	/// </summary>
	void OnDisable() {
		if (isBeingManipulated) {
			StopCoroutine("StartWatchingCursor");
			endKnobChange();
		}
	}
	
	/// <summary>
	/// Bound the angle according to our boundingType
	/// </summary>
	/// <param name="a">
	/// A <see cref="System.Single"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Single"/>
	/// </returns>
	private float boundAngle(float a) {
		if (turnDireciton == TurnDirection.CLOCKWISE_POSITIVE) {
			switch(boundingType) {
				case BoundingType.FREE_ROTATE:
					return a;
				case BoundingType.WRAPPING_BOUND_TO_ARC:
					// Beyond the arc end: past the dead zone's middle snaps to 0, otherwise to the
					// arc end, choosing the nearer edge.
					if (a > _arcSize) {
						if (a > endOfArcMidPoint) {
							return 0;
						}
							return _arcSize;
					}
					return a;
				case BoundingType.BOUND_TO_ARC:
					if (a > _arcSize) {
						// Picks an edge by which half of the arc the knob was last in, so a fast
						// drag through the dead zone cannot jump to the other end.
						if (currentAngle < _arcSize/2) {
							return 0;
						}
						
						return _arcSize;
					}
					return a;
			}
		} else {
			switch(boundingType) {
				case BoundingType.FREE_ROTATE:
					return a;
				case BoundingType.WRAPPING_BOUND_TO_ARC:
					// This is a < _arcSize: for counter-clockwise knobs the usable arc is
					// _arcSize..360 and the dead zone lies below it.
					if (-a > -_arcSize) {
						if (a > _arcSize/2 && a < endOfArcMidPoint) {
							return _arcSize;
						}
							return 0;
					}
					return a;
				case BoundingType.BOUND_TO_ARC:
					if (-a > -_arcSize) {
						if (currentAngle > _arcSize/2 && currentAngle < endOfArcMidPoint) {
							return _arcSize;
						}
						return 0;
					}
					return a;
			}
		}
		return a;
	}
	
	/// <summary>
	/// Set the knob to a specific angle
	/// </summary>
	/// <param name="angle">
	/// A <see cref="System.Single"/>
	/// </param>
	private void setToAngle(float angle) {
		// Adds the move to the change reported with the next event.
		deltaDegreeSinceLastSend += forceAngleToNeg180To180(currentAngle - angle);
		currentAngle = angle;
		cachedKnobTransform.localEulerAngles = new Vector3(0,0,currentAngle);
		currentDivisionValue = _getCurrentDivision();
		currentFrac = _getCurrentFrac();
	}
	
	/// <summary>
	/// This function will set the knob to a perecntage of the total travel, where 0.0f is the start of travel and 1.0f is the end.
	/// This function stops animation of the knob toward a target.
	/// </summary>
	/// <param name="frac">
	/// A <see cref="System.Single"/>
	/// </param>
	public void setToFrac (float frac) {
		StopCoroutine("_animateToPosition");
		setToAngle(getAngleForFrac(frac));
	}
	
	/// <summary>
	/// Calculates the angle for fraction.
	/// </summary>
	/// <param name="frac">
	/// A <see cref="System.Single"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Single"/>
	/// </returns>
	private float getAngleForFrac(float frac) {
		if (frac < 0.0f || frac > 1.0f) {
			Debug.LogError ("setToFrac value frac is only defined from values 0.0f to 1.0f, we were given: " + frac);
			return 0;
		}
		if (turnDireciton == TurnDirection.CLOCKWISE_POSITIVE) {
			// Counter-clockwise returns a negative angle; callers that animate wrap it into 0..360
			// first.
			return arcSize * frac;
		} else {
			return -arcSize * frac;
		}
	}
	
	/// <summary>
	/// Returns the fraction of travel we're at between 0.0f and 1.0f
	/// </summary>
	/// <returns>
	/// A <see cref="System.Single"/>
	/// </returns>
	private float _getCurrentFrac() {
		// Zero is tested first so a counter-clockwise knob at rest reads 0, not (360-0)/arcSize =
		// 1.
		if (currentAngle == 0) {
			return 0.0f;
		}
		if (turnDireciton == TurnDirection.CLOCKWISE_POSITIVE) {
			return currentAngle/arcSize;
		} else {
			return (360 - currentAngle)/arcSize;
		}
	}
	
	/// <summary>
	/// Gets the angle for division.
	/// </summary>
	/// <param name="division">
	/// A <see cref="System.Int32"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Single"/>
	/// </returns>
	private float getAngleForDivision(int division) {
		if (division < minDivisionValue) {
			division = minDivisionValue;
		}
		if (division > maxDivisionValue) {
			division = maxDivisionValue;
		}
		// Targets the middle of a division so truncation in _getCurrentDivision returns that same
		// division. Example: min 1, 10 divisions, division 3 gives 0.2 + 0.05 = 0.25.
		float frac = ((float)(division - minDivisionValue))/(float)numDivisions + (1.0f/(float)numDivisions)/2.0f;
		return getAngleForFrac(frac);
	}
	
	/// <summary>
	/// Set to a division between minDivisionValue to maxDivisionValue that won't be snapped to another closest value
	/// </summary>
	/// <param name="division">
	/// A <see cref="System.Int32"/>
	/// </param>
	public void setToDivision(int division) {
		StopCoroutine("_animateToPosition");
		setToAngle(getAngleForDivision(division));
	}
	
	/// <summary>
	/// returns our current divsion value, aka currentDivisionValue;
	/// </summary>
	/// <returns>
	/// A <see cref="System.Int32"/>
	/// </returns>
	private int _getCurrentDivision() {
		// Truncates toward zero; a fraction of exactly 1.0 is held to maxDivisionValue.
		return Mathf.Min(((int)(_getCurrentFrac()*numDivisions))+minDivisionValue, maxDivisionValue);
	}
}
