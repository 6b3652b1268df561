/*
 * A touch-driven ring on the HUD follows the finger, switches between its "up" and "press"
 * visuals, and tilts away from screen edges while the held object turns the opposite way. Awake
 * finds the ring's child objects, places the ring under the current touch, shows the "up" state
 * and then calls the subclass's OnAwake. Each Update passes the magnifier and held item to
 * MagnifierStateMachine before calling OnUpdate, so HeldItem must be set before the first Update.
 * The state machine keeps the tilt state between frames; each frame it first picks a target angle
 * from how far probe points pass the screen edges, then eases toward it.
 */
using UnityEngine;

public abstract class Magnifier : MonoBehaviour
{
	private Transform myTransform;
	private GameObject heldItem;
	private Transform mount;
	private GameObject off;
	private GameObject over;

	private MagnifierStateMachine stateMachine;

	protected Transform MyTransform{ get{ return myTransform; } }

	protected GameObject HeldItem{ get{ return heldItem; } set { heldItem = value; } }
	protected Transform Mount{ get { return mount; } }

	public void SetOverColor( Color color )
	{
		// Colours the "press" visual, including renderers on inactive children, since
		// GetComponentsInChildren is called with true.
		SetChildrenToColor( over, color );
	}

	private void SetChildrenToColor( GameObject parent, Color color )
	{
		Renderer[] renderers = parent.GetComponentsInChildren<Renderer>( true );
		for( int i = 0; i < renderers.Length; i++ )
		{
			renderers[i].material.color = color;
		}
		parent.renderer.material.color = color;
	}

	public void Awake()
	{
		stateMachine = new MagnifierStateMachine();

		myTransform = transform;

		// Reads touch 0, so the magnifier relies on a touch being present when it wakes.
		UpdatePosition();

		mount = myTransform.Find( "ring/mountPoint" );
		off = myTransform.Find( "ring/up" ).gameObject;
		over = myTransform.Find( "ring/press" ).gameObject;

		// Every magnifier starts in the "up" state.
		SetState(false);

		OnAwake();
	}

	public void Update()
	{
		// heldItem is dereferenced here, so the subclass must set HeldItem before this component
		// runs Update.
		stateMachine.Update( myTransform, heldItem.transform );
		OnUpdate();
	}

	protected void SetState( bool isOver )
	{
		if( isOver )
		{
			OnOver();
		}
		else
		{
			OnOff();
		}
	}

	private void OnOff()
	{
		off.SetActiveRecursively( true );
		over.SetActiveRecursively( false );
	}

	private void OnOver()
	{
		off.SetActiveRecursively( false );
		over.SetActiveRecursively( true );
	}

	protected Vector3 GetTouchPosition()
	{
		return Input.GetTouch(0).position;
	}

	protected Vector3 GetWorldTouchPosition()
	{
		Vector3 worldPosition = GetTouchPosition();
		// Depth 1 in front of the HUD camera is used only for the conversion; UpdatePosition then
		// replaces z.
		worldPosition.z = 1f;

		return HUD.Instance.HUDCamera.ScreenToWorldPoint( worldPosition );
	}

	protected bool IsTouchDown()
	{
		return Input.touchCount > 0;
	}

	protected bool IsTouchUp()
	{
		// True with no touches, or with exactly one touch that has Ended or been Canceled; with
		// two or more touches it is false.
		return( Input.touchCount <= 0 || ( Input.touchCount == 1 && (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled ) ) );
	}

	protected void UpdatePosition()
	{
		Vector3 worldPos = GetWorldTouchPosition();

		// Keeps the ring at a fixed depth 100 units beyond the HUD's z, whatever depth the touch
		// conversion gave.
		myTransform.position = new Vector3( worldPos.x, worldPos.y, HUD.Instance.transform.position.z + 100);
	}

	public abstract void OnAwake();
	public abstract void OnUpdate();

	protected abstract void PutBack();

	private void OnDestroy()
	{
		// Turns HUD camera scrolling back on however the magnifier is removed.
		HUD.Instance.canScrollCamera = true;
	}
}

/// <summary>
/// Its states are angles in degrees: 0, 30, 60, 120, 150, 210, 240, 300 or 330. Every handler
/// returns one of these values, so the switch always finds a case.
/// </summary>
public class MagnifierStateMachine
{
	private const float TURN_SPEED = 10f;
	private const float INDICATOR_HEIGHT = 300f;

	private const int LEFT = 0;
	private const int RIGHT = 1;
	private const int TOP = 2;
	private const int BOTTOM = 3;

	/// <summary>
	/// Pressure is in units of the screen length of a probe; with a 200-pixel probe, 0.1 means a
	/// probe 20 pixels past an edge.
	/// </summary>
	private const float PRESSURE_THRESHOLD = .1f;

	private float startRotation;
	private float targetRotation;
	private float lerpAmount;

	private int currentState;
	private int previousState;

	private float[] pressureFactors = new float[4];


	public MagnifierStateMachine()
	{
	}

	public void Update( Transform magnifier, Transform heldItem )
	{
		// Target must run first because RotateTo resets lerpAmount, which UpdateVisualRotation
		// then advances.
		UpdateTargetRotation( magnifier );
		UpdateVisualRotation( magnifier, heldItem );
	}

	private void UpdateTargetRotation( Transform transform )
	{
		float targetAngle = 0;

		// Kept so that previousState changes only on a real transition; staying in the same state
		// keeps the old previousState.
		int tempState = currentState;

		Camera cam = HUD.Instance.HUDCamera;

		Vector3 current = transform.position;
		Vector3 screenPosition = cam.WorldToScreenPoint( current );

		Vector3 up = transform.position + new Vector3(0, INDICATOR_HEIGHT, 0);
		Vector3 upScreenPosition = cam.WorldToScreenPoint( up );

		Vector3 down = transform.position - new Vector3(0, INDICATOR_HEIGHT, 0);
		Vector3 downScreenPosition = cam.WorldToScreenPoint( down );

		Vector3 left = transform.position - new Vector3(INDICATOR_HEIGHT, 0, 0);
		Vector3 leftScreenPosition = cam.WorldToScreenPoint( left );

		Vector3 right = transform.position + new Vector3(INDICATOR_HEIGHT, 0, 0);
		Vector3 rightScreenPosition = cam.WorldToScreenPoint( right );


		// The screen length of the up probe is used as the unit for all four sides.
		float distance = upScreenPosition.y - screenPosition.y;

		// LEFT grows once the left probe is past the left edge (x below 0), so it becomes positive
		// while the magnifier itself is still on screen.
		pressureFactors[LEFT] = ( -leftScreenPosition.x ) / distance;
		// Pressure is how far a probe lies beyond the screen edge, divided by that unit and
		// clamped to 0..1. If distance is 200 and the right probe is at width + 50, RIGHT is 0.25.
		pressureFactors[RIGHT] = ( rightScreenPosition.x - cam.GetScreenWidth() ) / distance;
		pressureFactors[TOP] = ( upScreenPosition.y - cam.GetScreenHeight() ) / distance;
		pressureFactors[BOTTOM] = ( -downScreenPosition.y ) / distance;

		pressureFactors[LEFT] = Mathf.Clamp01( pressureFactors[LEFT] );
		pressureFactors[RIGHT] = Mathf.Clamp01( pressureFactors[RIGHT] );
		pressureFactors[TOP] = Mathf.Clamp01( pressureFactors[TOP] );
		pressureFactors[BOTTOM] = Mathf.Clamp01( pressureFactors[BOTTOM] );

		// The handler for the state at entry gives both the angle for this frame and the next
		// state, so a transition only shows in the angle on the following frame.
		switch( currentState )
		{
			case 0:
				currentState = OnState_0( pressureFactors, out targetAngle );
				break;
			case 30:
				currentState = OnState_30( pressureFactors, out targetAngle );
				break;
			case 60:
				currentState = OnState_60( pressureFactors, out targetAngle );
				break;
			case 120:
				currentState = OnState_120( pressureFactors, out targetAngle );
				break;
			case 150:
				currentState = OnState_150( pressureFactors, out targetAngle );
				break;
			case 210:
				currentState = OnState_210( pressureFactors, out targetAngle );
				break;
			case 240:
				currentState = OnState_240( pressureFactors, out targetAngle );
				break;
			case 300:
				currentState = OnState_300( pressureFactors, out targetAngle );
				break;
			case 330:
				currentState = OnState_330( pressureFactors, out targetAngle );
				break;
		}

		if( currentState != tempState )
		{
			previousState = tempState;
		}

		RotateTo( transform, targetAngle );
	}

	private int OnState_0( float[] pressure, out float angle )
	{
		int newState = 0;
		angle = 0;

		// Top pressure takes priority; at the top, 240 is chosen unless left pressure gives 30.
		if( pressure[TOP] > PRESSURE_THRESHOLD )
		{
			if( pressure[LEFT] > PRESSURE_THRESHOLD )
			{
				newState = 30;
			}
			else if( pressure[RIGHT] > PRESSURE_THRESHOLD )
			{
				newState = 240;
			}
			else
			{
				newState = 240;
			}
		}
		else if( pressure[BOTTOM] > PRESSURE_THRESHOLD )
		{
			if( pressure[LEFT] > PRESSURE_THRESHOLD )
			{
				newState = 30;
			}
			else if( pressure[RIGHT] > PRESSURE_THRESHOLD )
			{
				newState = 330;
			}
			else
			{
				newState = 0;
			}
		}
		else if( pressure[LEFT] > PRESSURE_THRESHOLD )
		{
			newState = 30;
		}
		else if( pressure[RIGHT] > PRESSURE_THRESHOLD )
		{
			newState = 330;
		}
		else
		{
			newState = 0;
		}

		return newState;
	}

	private int OnState_30( float[] pressure, out float angle )
	{
		int newState = 0;
		// The angle blends from the previous state's angle toward this one by the edge pressure.
		// Pressure 0 gives the previous angle and pressure 1 gives this state's angle.
		angle = SLerp( previousState, currentState, pressure[LEFT] );

		if( pressure[TOP] > PRESSURE_THRESHOLD )
		{
			newState = 120;
		}
		else if( pressure[LEFT] > PRESSURE_THRESHOLD )
		{
			newState = 30;
		}
		else
		{
			newState = 0;
		}

		return newState;
	}

	private int OnState_60( float[] pressure, out float angle )
	{
		int newState = 0;
		angle = SLerp( previousState, currentState, pressure[BOTTOM] );

		if( pressure[RIGHT] > PRESSURE_THRESHOLD )
		{
			newState = 330;
		}
		else if( pressure[LEFT] > PRESSURE_THRESHOLD )
		{
			newState = 60;
		}
		else if( pressure[TOP] > PRESSURE_THRESHOLD )
		{
			newState = 120;
		}
		else
		{
			newState = 0;
		}

		return newState;
	}

	private int OnState_120( float[] pressure, out float angle )
	{
		int newState = 0;
		angle = SLerp( previousState, currentState, pressure[TOP] );

		if( pressure[RIGHT] > PRESSURE_THRESHOLD )
		{
			newState = 210;
		}
		else if( pressure[TOP] > PRESSURE_THRESHOLD )
		{
			newState = 120;
		}
		else if( pressure[BOTTOM] > PRESSURE_THRESHOLD )
		{
			newState = 60;
		}
		else if( pressure[LEFT] > PRESSURE_THRESHOLD )
		{
			newState = 30;
		}
		else
		{
			newState = 0;
		}

		return newState;
	}

	private int OnState_150( float[] pressure, out float angle )
	{
		int newState = 0;
		angle = SLerp( previousState, currentState, pressure[LEFT] );

		if( pressure[RIGHT] > PRESSURE_THRESHOLD )
		{
			newState = 210;
		}
		else if( pressure[BOTTOM] > PRESSURE_THRESHOLD )
		{
			newState = 60;
		}
		else if( pressure[LEFT] > PRESSURE_THRESHOLD )
		{
			newState = 150;
		}
		else if( pressure[TOP] > PRESSURE_THRESHOLD )
		{
			newState = 150;
		}
		else
		{
			newState = 0;
		}

		return newState;
	}

	private int OnState_210( float[] pressure, out float angle )
	{
		int newState = 0;
		angle = SLerp( previousState, currentState, pressure[RIGHT] );

		if( pressure[BOTTOM] > PRESSURE_THRESHOLD )
		{
			newState = 300;
		}
		else if( pressure[RIGHT] > PRESSURE_THRESHOLD )
		{
			newState = 210;
		}
		else if( pressure[LEFT] > PRESSURE_THRESHOLD )
		{
			newState = 150;
		}
		else if( pressure[TOP] > PRESSURE_THRESHOLD )
		{
			newState = 210;
		}
		else
		{
			newState = 0;
		}

		return newState;
	}

	private int OnState_240( float[] pressure, out float angle )
	{
		int newState = 0;
		angle = SLerp( previousState, currentState, pressure[TOP] );

		if( pressure[BOTTOM] > PRESSURE_THRESHOLD )
		{
			newState = 300;
		}
		else if( pressure[LEFT] > PRESSURE_THRESHOLD )
		{
			newState = 150;
		}
		else if( pressure[TOP] > PRESSURE_THRESHOLD )
		{
			newState = 240;
		}
		else if( pressure[RIGHT] > PRESSURE_THRESHOLD )
		{
			newState = 330;
		}
		else
		{
			newState = 0;
		}

		return newState;
	}

	private int OnState_300( float[] pressure, out float angle )
	{
		int newState = 0;
		angle = SLerp( previousState, currentState, pressure[BOTTOM] );

		// Combined corner checks come first, so left plus top leads to 150 before any single side
		// is tested.
		if( pressure[LEFT] > PRESSURE_THRESHOLD && pressure[TOP] > PRESSURE_THRESHOLD )
		{
			newState = 150;
		}
		else if( pressure[LEFT] > PRESSURE_THRESHOLD && pressure[BOTTOM] > PRESSURE_THRESHOLD )
		{
			newState = 30;
		}
		else if( pressure[RIGHT] > PRESSURE_THRESHOLD )
		{
			newState = 300;
		}
		else if( pressure[TOP] > PRESSURE_THRESHOLD )
		{
			newState = 300;
		}
		else
		{
			newState = 0;
		}

		return newState;
	}

	private int OnState_330( float[] pressure, out float angle )
	{
		int newState = 0;
		angle = SLerp( previousState, currentState, pressure[RIGHT] );

		if( pressure[TOP] > PRESSURE_THRESHOLD )
		{
			newState = 240;
		}
		else if( pressure[RIGHT] > PRESSURE_THRESHOLD )
		{
			newState = 330;
		}
		else
		{
			newState = 0;
		}

		return newState;
	}

	private void RotateTo( Transform transform, float angle )
	{
		Vector3 euler = transform.localEulerAngles;
		// Both angles are brought into [-180, 180] so the easing starts from the current real z
		// rotation.
		startRotation = WrapAngle( euler.z, -180, 180 );

		targetRotation = WrapAngle( angle, -180, 180 );

		// Because this runs every frame before UpdateVisualRotation, lerpAmount never builds up
		// across frames.
		lerpAmount = 0;
	}

	private void UpdateVisualRotation( Transform magnifier, Transform heldItem )
	{
		// Each frame covers deltaTime × 10 of the remaining gap. At 60 fps that is about 0.17 of
		// the way, which gives an eased approach; at deltaTime 0.1 or more it snaps to the target.
		lerpAmount += Time.deltaTime * TURN_SPEED;
		lerpAmount = Mathf.Clamp01( lerpAmount );

		float angle = SLerp( startRotation, targetRotation, lerpAmount );

		SetZRotation( magnifier, angle );
		// The held item gets the opposite z angle, so it turns back by the amount the ring tilts.
		SetZRotation( heldItem, -angle );
	}

	private void SetZRotation( Transform transform, float rotation )
	{
		Vector3 euler = transform.localEulerAngles;
		euler.z = rotation;
		transform.localEulerAngles = euler;
	}

	private static float SLerp( float start, float end, float factor )
	{
		// Moves end within 180° of start so the blend takes the short way round. With start 330
		// and end 0, end becomes 360, and a factor of 0.5 gives 345.
		end = WrapAngle( end, start - 180, start + 180 );

		return Mathf.Lerp( start, end, factor );
	}

	private static float WrapAngle( float angle, float min, float max )
	{
		float range = max - min;

		// Adds or subtracts the range until the angle fits; 370 in [-180, 180] becomes 10.
		while( angle < min )
		{
			angle += range;
		}
		while( angle > max )
		{
			angle -= range;
		}

		return angle;
	}
}
