/*
 * Drives one dial of the constellation puzzle. It finds its wheel and peg parent by the number in
 * its own name and keeps a rotation step where each step is 45 degrees. It moves the wheel and the
 * peg parent together. A drag follows the pointer and previews the current step's stars. When the
 * drag ends, the wheel snaps to the nearest step and asks ConstellationPuzzle to check every
 * wheel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WheelButton : MonoBehaviour {

	private const int MAX_ROTATIONS = 8;

    private ConstellationPuzzle constellationPuzzle;
    private Transform wheelTransform;
    [HideInInspector]
    public Transform pegParent;
    [HideInInspector]
    public bool currentlyRotating = false;
    public int index;

    /// <summary>
    /// Rotation in 45-degree steps; setting it through the property snaps both transforms to the
    /// new angle at once.
    /// </summary>
    private int currentRotation = 1;
    public int CurrentRotation {
        get {
            return currentRotation;
        }
        set {
            currentRotation = value;
            RotateTo(value);
        }
    }
    /// <summary>
    /// For a button named Wheel_btn3, index is 3, the wheel is Wheel3 and pegParent is the child
    /// named Wheel_btn3 under WheelsSpin.
    /// </summary>
    public void FindWheels() {
        index = int.Parse(name.Replace("Wheel_btn", string.Empty));
        wheelTransform = GameObject.Find("Wheel" + index).transform;
        GameObject pegs = GameObject.Find("WheelsSpin");
        pegParent = pegs.transform.Find(name);
    }

    /// <summary>
    /// Repeats the lookup only if FindWheels has not run, and finds the puzzle that Rotate and the
    /// drag report to.
    /// </summary>
    void Start() {
        
        if(wheelTransform==null){
            index = int.Parse(name.Replace("Wheel_btn", string.Empty));
            wheelTransform = GameObject.Find("Wheel" + index).transform;
            pegParent = GameObject.Find("WheelsSpin").transform.Find(name);
        }

        if(constellationPuzzle==null){
            constellationPuzzle = (ConstellationPuzzle)FindObjectOfType(typeof(ConstellationPuzzle));
        }
    }

    /// <summary>
    /// Steps forward one position, wrapping from 8 back to 1, then animates there and saves.
    /// </summary>
    public void Rotate() {
        currentRotation++;
        currentRotation = (currentRotation > MAX_ROTATIONS) ? 1 : currentRotation;
        AudioSource.PlayClipAtPoint(constellationPuzzle.ringRotate, Vector2.zero); 
        StartCoroutine(RotateWheel());
        constellationPuzzle.Serialize();
    }

    /// <summary>
    /// Moves a fraction of the remaining angle each frame, 5 times deltaTime, until within 2
    /// degrees, then snaps exactly; pegParent copies the wheel every frame.
    /// </summary>
    private IEnumerator RotateWheel() {

        currentlyRotating = true;

        Vector3 newRotation = new Vector3(0, 0, currentRotation*45);
        float lerpSpeed = 5f;
        
        while(Mathf.Abs(newRotation.z - wheelTransform.localEulerAngles.z) >= 2f) {
            wheelTransform.localEulerAngles = Vector3.Lerp(wheelTransform.localEulerAngles, newRotation, Time.deltaTime * lerpSpeed);
            pegParent.localEulerAngles = wheelTransform.localEulerAngles;
            yield return null;
        }
        
		wheelTransform.localEulerAngles = newRotation;
		pegParent.localEulerAngles = newRotation;

        currentlyRotating = false;
    }

    private void RotateTo(int rotation) {
		wheelTransform.localEulerAngles = new Vector3(0, 0, rotation*45f);
		pegParent.localEulerAngles = new Vector3(0, 0, rotation*45f);
    }

    public void RotateToTouch() {
        StartCoroutine(_RotateToTouch());
    }

    private IEnumerator _RotateToTouch() {
        Vector3 origin = Camera.mainCamera.WorldToScreenPoint(pegParent.position);
        float angle = origin.AngleFromPoint(Input.mousePosition, false, 0f);
        // The offset between pegParent's angle and the initial pointer angle keeps the wheel from
        // jumping when the drag starts.
        float offset = pegParent.localEulerAngles.z - angle;
        while(!Input.GetMouseButtonUp(0)) {
            angle = origin.AngleFromPoint(Input.mousePosition, true, offset);
			wheelTransform.localEulerAngles = new Vector3(0, 0, angle);
			pegParent.localEulerAngles = new Vector3(0, 0, angle);

            if(constellationPuzzle.currentWheelStep < 4) {

                // Nearest step to the current angle, so 100 degrees gives 2; a target of 0 becomes
                // answer -1 and leaves that wheel's stars alone.
                int rotation = Mathf.RoundToInt(pegParent.localEulerAngles.z / 45f);
                
                //we subtract 1 so answer is not identical to the number of the dial
                int answer = int.Parse(constellationPuzzle.correctRotationsDictionary[constellationPuzzle.currentWheelStep][index - 1]) - 1;

                if(rotation != answer && answer != -1) {
                    foreach(Star star in constellationPuzzle.starPatterns[constellationPuzzle.currentWheelStep][index - 1]) {
                        if(star.enabled) {
                            star.Toggle(false);
                        }
                    }
                } 
                else if (answer != -1) {
                    foreach(Star star in constellationPuzzle.starPatterns[constellationPuzzle.currentWheelStep][index - 1]) {
                        if(star.enabled) {
                            star.Toggle(true);
                        }
                    }
                }
            }
            yield return null;
        }

        HUD.Instance.canScrollCamera = true;
        StartCoroutine(FinishRotation());
    }

    /// <summary>
    /// Rounds the released angle to the nearest 45-degree step, animates onto it, then lets the
    /// puzzle check all wheels.
    /// </summary>
    private IEnumerator FinishRotation() {
        currentRotation = Mathf.RoundToInt(pegParent.localEulerAngles.z / 45f);
        yield return StartCoroutine(RotateWheel());
        constellationPuzzle.CheckAnswer();
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so the step is 1 to 8.
    /// </summary>
    public void Reset() {
        currentRotation = UnityEngine.Random.Range(1, MAX_ROTATIONS + 1);
        wheelTransform.localEulerAngles = new Vector3(0, 0, currentRotation * 45f);
        pegParent.localEulerAngles = new Vector3(0, 0, currentRotation * 45f);
    }
}
