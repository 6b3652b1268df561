using UnityEngine;
using System.Collections;

/// <summary>
/// Routes a single touch to the object hit by the deepest camera whose culling mask overlaps
/// layerMask, and drives one button at a time through press, hold, click and release messages.
/// </summary>
public class GUIController : MonoBehaviour
{
	
	public LayerMask layerMask;
	private GameObject currentlySelectedObject;					// we only want to be able to select one button at a time.
	private GUIButton currentlySelectedButton;
	private Vector2 startTouchPosition;
	private double startTouchTime;
	private bool isActive = true;
	private float deselectionDistance = 20;
	private float deselectionTime = 0.75f;
	
	/// <summary>
	/// Only the first instance to wake is stored here; later instances still run Update but are not
	/// reachable through Instance.
	/// </summary>
	private static GUIController instance = null;
	
	public bool IsActive {
		get {return isActive;}
		set {isActive = value;}
	}
	
	public static GUIController Instance {
		get {return instance;}
	}

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		currentlySelectedObject = null;
	}

	/// <summary>
	/// Update this instance. 
	/// Takes any touches in the game, and manages the state of GUIButtons in the game depending on those touches.
	/// </summary>
	public void Update()
	{
		if (!isActive)
		{
			return;
		}
		// Starts below any normal camera depth so the first camera with a hit always wins; a
		// camera at depth -100 or lower is never used.
		float greatestCameraDepth = -100.0f;
		GameObject hitObject = null;
		// With zero or two or more touches nothing happens, so a held button keeps its state until
		// a single touch returns.
		if (Input.touchCount == 1)  // one touch detected
		{
			Touch touch = Input.GetTouch(0);
			foreach (Camera cam in Camera.allCameras)  // For each camera...
			{
				Ray ray = cam.ScreenPointToRay(touch.position);
				RaycastHit hit;
				// Cameras that render none of the GUI layers are skipped before any raycast is
				// made.
				if ((cam.cullingMask & layerMask) != 0)
				{
					// Only a camera deeper than the current best is tested, so the frontmost drawn
					// hit wins when GUI cameras overlap.
					if (cam.depth > greatestCameraDepth)
					{
						if (Physics.Raycast(ray.origin, ray.direction, out hit, cam.farClipPlane, cam.cullingMask))
						{
							GameObject rayHitObject = hit.transform.gameObject;  // check to see if we hit any objects in this camera's cull layer mask
							// Confirms the hit object's own layer is rendered by this camera; the
							// raycast mask alone could return an object from a layer the camera
							// does not draw.
							if ((cam.cullingMask & 1 << rayHitObject.layer) != 0)
							{
								greatestCameraDepth = cam.depth;
								hitObject = rayHitObject;
							}
						}
					}
				}
			}
			if (hitObject != null)
			{
				// "currentlySelectedObject == null && touch.phase == TouchPhase.Began" means that there is not an existing object that we are inspecting... meaning that we should be setting off inspection routine on it.  
				// StopCoroutine is just a precaution against errors.
				if (currentlySelectedObject == null && touch.phase == TouchPhase.Began) {
					// The coroutine is started by name, so it can also only be stopped by name,
					// and a selection still waiting on its delay is cancelled here.
					StopCoroutine ("delayedButtonSelect");
					StartCoroutine ("delayedButtonSelect",hitObject);
					// Start position and time feed the drift and timeout checks that release
					// buttons without allowHold.
					startTouchPosition = touch.position;
					startTouchTime = Time.time;
				// "touch.phase == TouchPhase.Ended" means that the user is no longer touching the screen -- so we finish the selection started on button press
				} else if (touch.phase == TouchPhase.Ended && currentlySelectedObject != null){
					if (hitObject == currentlySelectedObject)  // if the touch released is still over the same object...
					{
						// A click is sent only when the release happens over the same object that
						// was pressed.
						hitObject.SendMessage("OnButtonClicked",SendMessageOptions.DontRequireReceiver);  // ... call the OnButtonClicked function on objects if applicable
						currentlySelectedObject = null;
					}
					else  // if it's not over the same button, call the OnButtonDepressed function to stop inspecting the object that is not longer targeted.
					{  
						currentlySelectedObject.SendMessage("OnButtonDepressed",SendMessageOptions.DontRequireReceiver);
						currentlySelectedObject = null;
					}
				// when we are dragging a non hold-able button around, we want to act as if we are no longer interested in hitting that non hold-able button -- so check for Depressed
				} else if (currentlySelectedObject != null) {
					if (hitObject != currentlySelectedObject) {
						currentlySelectedObject.SendMessage("OnButtonDepressed",SendMessageOptions.DontRequireReceiver);
						currentlySelectedObject = null;
					// If we still have touch over the currently selected object, call OnButtonHeld -- checking for buttons that don't have allowHold on -- we don't want to call OnButtonHeld on those guys
					} else if (currentlySelectedButton != null && currentlySelectedButton.allowHold) { 
						currentlySelectedObject.SendMessage("OnButtonHeld",SendMessageOptions.DontRequireReceiver);
					} else {
						// Input.mousePosition is compared with a touch position; on touch devices
						// Unity mirrors the first touch into mousePosition.
						float distance = Vector2.Distance(Input.mousePosition, startTouchPosition);			
						// Example: with the defaults, moving more than 20 pixels or holding past
						// 0.75 seconds releases a button that does not allow hold.
						if ((distance > deselectionDistance) || (Time.time > (startTouchTime+deselectionTime) )) {
							currentlySelectedObject.SendMessage("OnButtonDepressed",SendMessageOptions.DontRequireReceiver);
							currentlySelectedObject = null;
						} 					
					} 
				}
			}
			 else if (currentlySelectedObject != null) {
				currentlySelectedObject.SendMessage("OnButtonDepressed",SendMessageOptions.DontRequireReceiver);
				currentlySelectedObject = null;
			}
			else if (touch.phase == TouchPhase.Ended)
			{
				Debug.Log("Tracking errant touch");
				SceneManager.CumulativeStats.numberOfTouches++;
			}
		}
		
	}
	
	/// <summary>
	/// Selection is set before the delay, so Update can clear it while the coroutine waits; the
	/// null check after the wait then stops a late OnButtonPressed.
	/// </summary>
	IEnumerator delayedButtonSelect (GameObject button) {
		// currentlySelectedButton is overwritten even when the object has no GUIButton, so
		// Update's allowHold check sees null and falls to the drift and timeout rule.
		currentlySelectedButton = button.GetComponent<GUIButton>();
		if (currentlySelectedButton != null) {
			currentlySelectedObject = button;
			if (currentlySelectedButton.selectionDelay > 0) {
				yield return new WaitForSeconds(currentlySelectedButton.selectionDelay);
			}
			if (currentlySelectedObject != null)
			{
				currentlySelectedObject.SendMessage("OnButtonPressed",SendMessageOptions.DontRequireReceiver);
			}
		} else 		{
			currentlySelectedObject = button;
			if (currentlySelectedObject != null)
			{
				currentlySelectedObject.SendMessage("OnButtonPressed",SendMessageOptions.DontRequireReceiver);
			}
		}
	}

}
