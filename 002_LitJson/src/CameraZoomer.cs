/*
 * Drives an orthographic camera from touch input: one finger pans it, two fingers pinch-zoom
 * around their midpoint, and lifting every finger leaves momentum that fades under friction.
 * Update first plays any pending return to the start view. Otherwise it calls updateTouches to
 * keep activeTouches in step with Input.touches, then acts on how many tracked touches remain. The
 * pan limits in the four max offset fields depend on the current orthographic size and are
 * recomputed by UpdateOffsets. LateUpdate uses those limits to pull the camera back inside only
 * while no finger is down, and a static instance gives other code access to zoom state and resets.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraZoomer : MonoBehaviour
{
    /// <summary>
    /// Set by Awake and by ClaimInstance, so whichever component ran either of them last is the one
    /// Instance returns.
    /// </summary>
    protected static CameraZoomer instance = null;

    /// <summary>
    /// Per-finger record, keyed by fingerId in activeTouches, holding where the finger first
    /// touched and where the camera was then; pans are measured from these starting values rather
    /// than from the previous frame.
    /// </summary>
    protected class TouchInfo
    {
        public Vector2 startPosition;
        public Vector3 startCameraPos;
        public bool isUsedForZooming;

        public TouchInfo (Vector2 pos, Vector3 camPos)
        {
            this.startPosition = pos;
            this.startCameraPos = camPos;
            this.isUsedForZooming = false;
        }
    }

    /// <summary>
    /// Orthographic sizes in world units: a smaller size shows less of the world, so it is more
    /// zoomed in. Pinching can go down to maximumZoomInAmountIgnoringBounds (210), and clampCamera
    /// later pulls the size back up to at least maximumZoomInSize.
    /// </summary>
    protected float maximumZoomInSize = 100f;
    protected float maximumZoomInAmountIgnoringBounds = 210f;
    protected float maximumZoomOutSize = 384f;
    protected float additionalPanAmountAtMaxZoom = 60f;

    /// <summary>
    /// Weight of a new velocity sample when it agrees in direction with the current momentum; the
    /// old momentum keeps 0.7, so the two weights sum to 1.
    /// </summary>
    protected const float SCROLL_MOMENTUM_ALPHA = 0.3f;

    /// <summary>
    /// Public rates for the rubber-band Lerps in clampCamera; they are multiplied by
    /// Time.deltaTime, so 10 at 60 fps closes about a sixth of the remaining gap each frame.
    /// </summary>
    public float snapFactor = 10.0f;
    public float zoomFactor = 10.0f;
    public bool rubberBandLeft = true;
    public bool rubberBandRight = true;
    public bool rubberBandTop = true;
    public bool rubberBandBottom = true;
    public bool rubberBandZoomIn = true;
    public bool rubberBandZoomOut = true;
    protected float snapSpeed = 10.0f;
    protected float zoomSpeedMultiplier = 0.0035f;
    
    protected const float MIN_TIME_TO_DO_MOMENTUM = 0f;
    protected const float FRICTION_COEFFECIENT = 8.0f;
    protected const float MINIMUM_FRICTION_PER_SECOND = 10.0f;
    protected const float SLIDE_LERP_AMOUNT = 15.0f;
    protected const float ZOOM_LERP_AMOUNT = 15.0f;
    protected const int FRAMES_TO_WAIT_BETWEEN_SLIDES = 1;
    private const float  ZOOM_OUT_HARD_CAP_OFFSET = 50f;
    private const float  ZOOM_IN_HARD_CAP_OFFSET = 20f;
    
    protected Camera myCamera;
    protected Transform myTransform;
    protected Vector3 scrollMomentum = Vector3.zero;
    protected Vector3 targetPosition = Vector3.zero;
    /// <summary>
    /// Extra distance that a drag or a pinch may push past the pan limits before LateUpdate pulls
    /// the camera back; Awake sets both to 0 on tablets, so there is no overshoot there.
    /// </summary>
    protected float horizontalMaxDistance = 90.0f;
    protected float verticalMaxDistance = 40.0f;
    protected float extraSnapAmount = 0.0f;
    /// <summary>
    /// Camera position when the second finger went down; handleTouchZooming builds its pan from
    /// this point plus currentZoomOffset.
    /// </summary>
    protected Vector3 startZoomPoint;
    protected float startDistance;
    protected float startOrthographicSize;
    /// <summary>
    /// Running sum of the corrections that keep the world point under the pinch midpoint fixed
    /// while the size changes; it is reset to zero when a pinch starts.
    /// </summary>
    protected Vector3 currentZoomOffset;

    public LayerMask blockMask;

    protected Vector3 startPosition;

    public bool canZoomCamera = true;

    protected bool isAutoZoomingOut = false;
    protected float autoZoomOutSpeed = 3.0f;

    protected bool wasZooming = false;

    /// <summary>
    /// Only touches that began off the HUD are tracked here, and its Count selects between sliding,
    /// momentum and zooming in Update.
    /// </summary>
    protected Dictionary<int, TouchInfo> activeTouches = new Dictionary<int, TouchInfo>();
    protected Vector3 oldPos;

    protected float slidingMovementTime;
    protected Vector3 oldSlidingTouchPosition;

    /// <summary>
    /// Frames for which handleTouchSliding re-bases oldSlidingTouchPosition and clears momentum, so
    /// the first velocity sample is zero rather than a jump from an older finger position.
    /// </summary>
    protected int framesBeforeNextSlide;

    protected float currentDistance;

    protected float zoomInHardCap;
    protected float zoomOutHardCap;

    /// <summary>
    /// Pan limits for the camera's localPosition: maxLeftOffset is the upper x bound and
    /// maxRightOffset the lower one, while maxUpOffset and maxDownOffset bound y.
    /// </summary>
    protected float maxLeftOffset;
    protected float maxRightOffset;
    protected float maxUpOffset;
    protected float maxDownOffset;

    /// <summary>
    /// Doubles as a flag, where 0 means not moving; it is set only on the first moving frame, so it
    /// holds when the current movement began.
    /// </summary>
    float lastCameraMoveStartTime = 0f;
    public bool getIsCameraMoving()
    {
        return lastCameraMoveStartTime > 0f;
    }

    public bool getDidCameraJustStartMove()
    {
        return Time.time - lastCameraMoveStartTime < 0.1f;
    }

    public static CameraZoomer Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Needs Bootloader.Instance to exist already, because the tablet check picks the hard caps and
    /// the overshoot distances.
    /// </summary>
    void Awake ()
    {
        CameraZoomer.instance = this;
        this.myCamera = this.GetComponent<Camera> ();
        this.myTransform = this.GetComponent<Transform> ();

        if (Bootloader.Instance.IsTablet())
        {
            // On both branches the zoom-in cap is 100 − 20 = 80; only the zoom-out cap differs, at
            // 384 on tablets and 384 + 50 = 434 elsewhere.
            this.zoomInHardCap = maximumZoomInSize - ZOOM_IN_HARD_CAP_OFFSET;
            this.zoomOutHardCap = maximumZoomOutSize;

            this.horizontalMaxDistance = 0;
            this.verticalMaxDistance = 0;
        }
        else
        {
            this.zoomInHardCap = maximumZoomInSize - ZOOM_IN_HARD_CAP_OFFSET;
            this.zoomOutHardCap = maximumZoomOutSize + ZOOM_OUT_HARD_CAP_OFFSET;
        }

        // Scales pixel movement to a 768-pixel-tall reference screen; on a 1536-pixel-tall screen
        // this is 0.5, so a swipe covering the same share of the screen pans the same world
        // distance.
        this.deviceMultiplier = 768f / Screen.height;

        // Home position that the reset paths return to.
        startPosition = myTransform.localPosition;
    }

    protected void handleMouseInputs()
    {
    }

    protected float deviceMultiplier;

    /// <summary>
    /// Starts an animated return to the fully zoomed-out start view, which Update carries out while
    /// all touch handling is skipped.
    /// </summary>
    public void Reset (float newAutoZoomOutSpeed = 3.0f)
    {
        this.isAutoZoomingOut = true;
        this.autoZoomOutSpeed = newAutoZoomOutSpeed;
    }

    public void InstantReset ()
    {
        // The flag is still set, so the next Update finds the size within 1 unit of the target,
        // snaps it and clears the flag.
        this.isAutoZoomingOut = true;
        this.myCamera.orthographicSize = maximumZoomOutSize;
        this.myTransform.localPosition = startPosition;
    }

    /// <summary>
    /// Keeps the hard zoom-out cap consistent with Awake: equal to the new size on tablets, and 50
    /// above it elsewhere.
    /// </summary>
    public void SetMaxOrthoSize(float size)
    {
        this.maximumZoomOutSize = size;
        if (Bootloader.Instance.IsTablet())
        {
            this.zoomOutHardCap = maximumZoomOutSize;
        }
        else
        {
            this.zoomOutHardCap = maximumZoomOutSize + ZOOM_OUT_HARD_CAP_OFFSET;
        }
    }

    public void SetMinOrthoSize(float size)
    {
        this.maximumZoomInSize = size;
        this.zoomInHardCap = maximumZoomInSize - ZOOM_IN_HARD_CAP_OFFSET;
    }

    public void ClaimInstance()
    {
        CameraZoomer.instance = this;
    } 

    /// <summary>
    /// Moves the camera with Z/X (zoom at 150 units per second) and the arrow keys (pan at 200
    /// units per second), with no bounds checks of its own; the left arrow raises x, which is the
    /// same direction maxLeftOffset bounds.
    /// </summary>
    protected virtual void handleKeyboardInputs ()
    {
        bool isMoving = false;
        float zoomSpeed = 150.0f;
        float moveSpeed = 200.0f;
        if (Input.GetKey (KeyCode.Z))
        {
            this.myCamera.orthographicSize -= zoomSpeed * Time.deltaTime;
            isMoving = true;
        }

        if (Input.GetKey (KeyCode.X))
        {
            this.myCamera.orthographicSize += zoomSpeed * Time.deltaTime;
            isMoving = true;
        }

        Vector3 newPosition = this.myTransform.localPosition;

        if (Input.GetKey (KeyCode.LeftArrow))
        {
            newPosition.x += moveSpeed * Time.deltaTime;
            isMoving = true;
        }

        if (Input.GetKey (KeyCode.RightArrow))
        {
            newPosition.x -= moveSpeed * Time.deltaTime;
            isMoving = true;
        }

        if (Input.GetKey (KeyCode.UpArrow))
        {
            newPosition.y += moveSpeed * Time.deltaTime;
            isMoving = true;
        }

        if (Input.GetKey (KeyCode.DownArrow))
        {
            newPosition.y -= moveSpeed * Time.deltaTime;
            isMoving = true;
        }

        this.myTransform.localPosition = newPosition;

        if (isMoving)
        {
            // Records the start time only on the first moving frame, so getDidCameraJustStartMove
            // stays true for just 0.1 seconds.
            if (getIsCameraMoving() == false)
            {
                lastCameraMoveStartTime = Time.time;
            }
        }
        else
        {
            lastCameraMoveStartTime = 0f;
        }
    }

    protected void Update ()
    {
        // A pending reset takes priority over touches: size and position ease toward the start
        // view, land exactly on it once the size is within 1 unit, and the early return skips
        // input for that frame.
        if (isAutoZoomingOut) {
            this.myCamera.orthographicSize = Mathf.Lerp (this.myCamera.orthographicSize, maximumZoomOutSize, autoZoomOutSpeed * Time.deltaTime);
            this.myTransform.localPosition = Vector3.Lerp (this.myTransform.localPosition, startPosition, autoZoomOutSpeed * Time.deltaTime);
            if (Mathf.Abs (this.myCamera.orthographicSize - maximumZoomOutSize) < 1f) {
                this.myCamera.orthographicSize = maximumZoomOutSize;
                this.myTransform.localPosition = startPosition;
                isAutoZoomingOut = false;
            }
            return;
        } else {
            // The speed passed to Reset applies to a single return only.
            this.autoZoomOutSpeed = 3.0f;
        }

        if ((HUD.Instance == null || HUD.Instance.canScrollCamera == true) && canZoomCamera == true)
        {
            this.updateTouches ();
            // After a pinch, wasZooming stays true until momentum handling runs with all fingers
            // up, so lifting one finger of a pinch does not turn into a one-finger drag. Three or
            // more touches do nothing.
            if (this.activeTouches.Count == 1 && wasZooming == false)
            {
                this.handleTouchSliding ();
            }
            else if (this.activeTouches.Count == 0)
            {
                this.handleSlidingMomentum ();
            }
            else if (this.activeTouches.Count == 2)
            {
                this.handleTouchZooming ();
            }
        }
        else
        {
            lastCameraMoveStartTime = 0f;
        }
    }

    protected virtual void handleTouchSliding ()
    {
        if (getIsCameraMoving() == false)
        {
            lastCameraMoveStartTime = Time.time;
        }

        // Steps by Time.fixedDeltaTime rather than Time.deltaTime, so each frame counts as one
        // fixed step.
        slidingMovementTime += Time.fixedDeltaTime;
        // Panning scales with zoom: at size 192 of 384 the factor is 0.5, so a finger drag moves
        // the camera half as far as when fully zoomed out.
        float zoomFactor = this.myCamera.orthographicSize / maximumZoomOutSize;

        Touch touch = new Touch ();
        bool wasUsed = false;

        // Picks the last tracked finger not marked for zooming; if there is none, sliding waits
        // and re-arms the frame delay.
        foreach (Touch possiblyUsedTouch in Input.touches) {
            if (this.activeTouches.ContainsKey (possiblyUsedTouch.fingerId) && this.activeTouches [possiblyUsedTouch.fingerId].isUsedForZooming == false) {
                touch = possiblyUsedTouch;
                wasUsed = true;

            }
        }

        if (wasUsed == false) {
            this.framesBeforeNextSlide = FRAMES_TO_WAIT_BETWEEN_SLIDES;
            return;
        }

        if (this.framesBeforeNextSlide > 0)
        {
            this.oldSlidingTouchPosition.x = touch.position.x;
            this.oldSlidingTouchPosition.y = touch.position.y;
            scrollMomentum = Vector3.zero;
            this.framesBeforeNextSlide--;
        }

        Vector2 startPosition = this.activeTouches [touch.fingerId].startPosition;
        Vector3 startCameraPosition = this.activeTouches [touch.fingerId].startCameraPos;

        Vector3 newPosition = this.myTransform.localPosition;

        // Position is absolute from the finger's start, not accumulated: for example, 100 px × 0.5
        // device multiplier × 0.5 zoom gives 25 units. x follows the finger and y moves opposite
        // to it, and both are clamped to the limits widened by the overshoot distances.
        newPosition.x = Mathf.Min (Mathf.Max (startCameraPosition.x + (touch.position.x - startPosition.x) * this.deviceMultiplier * zoomFactor, maxRightOffset - horizontalMaxDistance), maxLeftOffset + horizontalMaxDistance);
        newPosition.y = Mathf.Min (Mathf.Max (startCameraPosition.y - (touch.position.y - startPosition.y) * this.deviceMultiplier * zoomFactor, maxDownOffset - verticalMaxDistance), maxUpOffset + verticalMaxDistance);

        targetPosition = newPosition;
        // Eases toward the target, moving 15 × fixedDeltaTime of the gap per frame, which is 0.3
        // with a 0.02 step.
        this.myTransform.localPosition = Vector3.Lerp (this.myTransform.localPosition, targetPosition, Time.fixedDeltaTime*SLIDE_LERP_AMOUNT);

        // With near-zero momentum the new velocity in pixels per second is taken directly;
        // otherwise each axis blends when the direction agrees (for example 0.7 × 100 + 0.3 × 200
        // = 130) and is replaced outright when the direction reverses.
        if (scrollMomentum.x < 0.01f && scrollMomentum.x > -0.01f && scrollMomentum.y < 0.01f && scrollMomentum.y > -0.01f) {
            scrollMomentum.x = (touch.position.x - this.oldSlidingTouchPosition.x) / Time.fixedDeltaTime;
            scrollMomentum.y = (touch.position.y - this.oldSlidingTouchPosition.y) / Time.fixedDeltaTime;
        } else {
            if ((scrollMomentum.x < 0 && touch.position.x - this.oldSlidingTouchPosition.x < 0) || (scrollMomentum.x > 0 && touch.position.x - this.oldSlidingTouchPosition.x > 0))
            {
                //combine old and new
                scrollMomentum.x = scrollMomentum.x * 0.7f + SCROLL_MOMENTUM_ALPHA * ((touch.position.x - this.oldSlidingTouchPosition.x) / Time.fixedDeltaTime);
            }
            else
            {
                scrollMomentum.x = ((touch.position.x - this.oldSlidingTouchPosition.x) / Time.fixedDeltaTime);
            }

            if ((scrollMomentum.y < 0 && touch.position.y - this.oldSlidingTouchPosition.y < 0) || (scrollMomentum.y > 0 && touch.position.y - this.oldSlidingTouchPosition.y > 0))
            {
                //combine old and new
                scrollMomentum.y = scrollMomentum.y * 0.7f + SCROLL_MOMENTUM_ALPHA * ((touch.position.y - this.oldSlidingTouchPosition.y) / Time.fixedDeltaTime);
            }
            else
            {
                scrollMomentum.y = ((touch.position.y - this.oldSlidingTouchPosition.y) / Time.fixedDeltaTime);
            }
        }
        this.oldSlidingTouchPosition.x = touch.position.x;
        this.oldSlidingTouchPosition.y = touch.position.y;
    }

    /// <summary>
    /// Coasts the camera on the velocity left from the last drag once no finger is down. When
    /// momentum is near zero it also resets the sliding state and ends the no-slide-after-pinch
    /// lock.
    /// </summary>
    protected virtual void handleSlidingMomentum ()
    {
        // Dampen velocity
        if (scrollMomentum.x < 0.01f && scrollMomentum.x > -0.1f && scrollMomentum.y < 0.01f && scrollMomentum.y > -0.01f) {
            slidingMovementTime = 0f;
            scrollMomentum.x = 0f;
            scrollMomentum.y = 0f;
            wasZooming = false;
            framesBeforeNextSlide = FRAMES_TO_WAIT_BETWEEN_SLIDES;
            return;
        }

        float zoomFactor = this.myCamera.orthographicSize / maximumZoomOutSize;
        Vector3 newPosition = this.myTransform.localPosition;
        // Friction is proportional to speed (8 × fixedDeltaTime of it per frame), with a floor of
        // 10 × fixedDeltaTime; with a 0.02 step, 500 becomes 420, and once the step exceeds the
        // remaining speed that axis stops at 0.
        float amountToDecreaseVelocityByX = scrollMomentum.x * FRICTION_COEFFECIENT * Time.fixedDeltaTime;
        

        if (Mathf.Abs (amountToDecreaseVelocityByX) < MINIMUM_FRICTION_PER_SECOND * Time.fixedDeltaTime) {
            if (amountToDecreaseVelocityByX < 0) {
                amountToDecreaseVelocityByX = -MINIMUM_FRICTION_PER_SECOND * Time.fixedDeltaTime;
            } else {
                amountToDecreaseVelocityByX = +MINIMUM_FRICTION_PER_SECOND * Time.fixedDeltaTime;
            }
        }
        if (Mathf.Abs (amountToDecreaseVelocityByX) > Mathf.Abs (scrollMomentum.x)) {
            scrollMomentum.x = 0f;
        } else {
            scrollMomentum.x -= amountToDecreaseVelocityByX;
        }

        float amountToDecreaseVelocityByY = scrollMomentum.y * FRICTION_COEFFECIENT * Time.fixedDeltaTime;

        if (Mathf.Abs (amountToDecreaseVelocityByY) < MINIMUM_FRICTION_PER_SECOND * Time.fixedDeltaTime) {
            if (amountToDecreaseVelocityByY < 0) {
                amountToDecreaseVelocityByY = -MINIMUM_FRICTION_PER_SECOND * Time.fixedDeltaTime;
            } else {
                amountToDecreaseVelocityByY = +MINIMUM_FRICTION_PER_SECOND * Time.fixedDeltaTime;
            }
        }

        if (Mathf.Abs (amountToDecreaseVelocityByY) > Mathf.Abs (scrollMomentum.y)) {
            scrollMomentum.y = 0;
        } else {
            scrollMomentum.y -= amountToDecreaseVelocityByY;
        }

        // Calculate new position
        newPosition.x = this.myTransform.localPosition.x + scrollMomentum.x * Time.fixedDeltaTime * deviceMultiplier * zoomFactor ;
        newPosition.y = this.myTransform.localPosition.y - scrollMomentum.y * Time.fixedDeltaTime *deviceMultiplier  * zoomFactor ;

        // Hitting a widened limit stops that axis so the camera does not push against it.
        if (newPosition.x < maxRightOffset - horizontalMaxDistance) {
            newPosition.x = maxRightOffset - horizontalMaxDistance;
            this.scrollMomentum.x = 0;
        }

        if (newPosition.x > maxLeftOffset + horizontalMaxDistance) {
            newPosition.x = maxLeftOffset + horizontalMaxDistance;
            this.scrollMomentum.x = 0;
        }

        if (newPosition.y < maxDownOffset - verticalMaxDistance) {
            newPosition.y = maxDownOffset - verticalMaxDistance;
            this.scrollMomentum.y = 0;
        }

        if (newPosition.y > maxUpOffset + verticalMaxDistance) {
            newPosition.y = maxUpOffset + verticalMaxDistance; 
            this.scrollMomentum.y = 0;
        }

        this.myTransform.localPosition = newPosition;
    }

    /// <summary>
    /// Pinch-zooms with two tracked fingers, combining a two-finger pan with a zoom that keeps the
    /// world point under their midpoint in place.
    /// </summary>
    protected virtual void handleTouchZooming ()
    {
        if (getIsCameraMoving() == false)
        {
            lastCameraMoveStartTime = Time.time;
        }

        // Marks the gesture as a pinch and clears any pending slide, so a later single finger
        // starts fresh.
        this.wasZooming = true;
        this.scrollMomentum = Vector3.zero;
        this.framesBeforeNextSlide = FRAMES_TO_WAIT_BETWEEN_SLIDES;

        Vector3 oldCameraPosition = this.myTransform.localPosition;
        // Sampled before the size changes this frame, so the pan below uses last frame's scale.
        float zoomFactor = this.myCamera.orthographicSize / maximumZoomOutSize;

        //touches
        Touch[] actualTouches = new Touch[2];
        Vector2[] touchStartPositions = new Vector2[2];
        Vector3[] touchStartCameraPositions = new Vector3[2];
        int i = 0;
        foreach (Touch touch in Input.touches) {
            if (this.activeTouches.ContainsKey (touch.fingerId)) {
                touchStartCameraPositions [i] = this.activeTouches [touch.fingerId].startCameraPos; 
                touchStartPositions [i] = this.activeTouches [touch.fingerId].startPosition;
                actualTouches [i] = touch;
                i++;
            }
        }

        if (i == 2) {
            float currentTouchDistance = Vector2.Distance (actualTouches [0].position, actualTouches [1].position);
            // Smooths the finger spread, moving 0.3 of the way each frame with a 0.02 step, so
            // jitter in finger distance does not shake the zoom.
            currentDistance = Mathf.Lerp (currentDistance, currentTouchDistance, ZOOM_LERP_AMOUNT*Time.fixedDeltaTime);
            Vector2 zoomPoint = (actualTouches [0].position + actualTouches [1].position) / 2.0f;

            //find point1
            Vector3 cameraPos1 = Vector3.zero;
            // Each finger gives its own camera position using the same pan mapping as sliding;
            // their mean is the two-finger pan.
            cameraPos1.x = startZoomPoint.x + (actualTouches [0].position.x - touchStartPositions [0].x) * this.deviceMultiplier * zoomFactor ;
            cameraPos1.y = startZoomPoint.y - (actualTouches [0].position.y - touchStartPositions [0].y) * this.deviceMultiplier * zoomFactor ;            

            //find point2
            Vector3 cameraPos2 = Vector3.zero;
            cameraPos2.x = startZoomPoint.x + (actualTouches [1].position.x - touchStartPositions [1].x) * this.deviceMultiplier * zoomFactor ;
            cameraPos2.y = startZoomPoint.y - (actualTouches [1].position.y - touchStartPositions [1].y) * this.deviceMultiplier * zoomFactor ;




            //average point
            Vector3 resultPosition = this.myTransform.localPosition;

            resultPosition.x = (cameraPos1.x + cameraPos2.x) / 2.0f;
            resultPosition.y = (cameraPos1.y + cameraPos2.y) / 2.0f;
            this.myTransform.localPosition = resultPosition + currentZoomOffset;



            // The world point under the midpoint is read before and after resizing, and the camera
            // is shifted by the difference so that point stays under the fingers.
            Vector3 preZoomDistance = myCamera.ScreenToWorldPoint (zoomPoint);
            // Spreading fingers lowers the size: starting at 300 and going from 200 px to 300 px
            // apart with a device multiplier of 1 gives 300 × (1 − 100 × 0.0035) = 195, which the
            // line below raises to 210.
            myCamera.orthographicSize = this.startOrthographicSize * (1f + (this.startDistance - this.currentDistance) * this.zoomSpeedMultiplier * this.deviceMultiplier);
            if (myCamera.orthographicSize < maximumZoomInAmountIgnoringBounds) {
                myCamera.orthographicSize = maximumZoomInAmountIgnoringBounds;
            }
            if (myCamera.orthographicSize > zoomOutHardCap) {
                myCamera.orthographicSize = zoomOutHardCap;
            }
            Vector3 postZoomDistance = myCamera.ScreenToWorldPoint (zoomPoint);
            // The shift is also stored so the next frame's pan, rebuilt from startZoomPoint, keeps
            // it.
            currentZoomOffset -= (postZoomDistance - preZoomDistance);
            this.myTransform.localPosition = this.myTransform.localPosition - (postZoomDistance - preZoomDistance);
            // Limits are recomputed for the new size before clamping.
            this.UpdateOffsets ();
            Vector3 resultVec = this.myTransform.localPosition;
            resultVec.x = Mathf.Min (Mathf.Max (resultVec.x, maxRightOffset - horizontalMaxDistance), maxLeftOffset + horizontalMaxDistance);
            resultVec.y = Mathf.Min (Mathf.Max (resultVec.y, maxDownOffset - verticalMaxDistance), maxUpOffset + verticalMaxDistance);
            // Blends from this frame's starting position, so the pan and zoom corrections arrive
            // smoothed rather than at once.
            this.myTransform.localPosition = Vector3.Lerp (oldCameraPosition, resultVec, Time.fixedDeltaTime * ZOOM_LERP_AMOUNT);
        }
    }

    /// <summary>
    /// Keeps activeTouches in step with Input.touches and captures the pinch baseline when a second
    /// finger lands.
    /// </summary>
    protected void updateTouches ()
    {
        if (Input.touchCount == 0)
        {
            // No fingers at all clears every record, so stale entries cannot survive a missed
            // Ended phase.
            lastCameraMoveStartTime = 0;
            this.activeTouches.Clear ();
        }
        else
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    // Touches that start on the HUD are never tracked, so they neither pan nor
                    // zoom the camera.
                    if (HUD.Instance == null || !HUD.Instance.isHitting (touch.position))
                    {
                        if (!this.activeTouches.ContainsKey (touch.fingerId))
                        {
                            this.activeTouches.Add (touch.fingerId, new TouchInfo (touch.position, this.myTransform.localPosition));

                            // Kill any momentum left on the sliding
                            this.scrollMomentum = Vector3.zero;
                            this.framesBeforeNextSlide = FRAMES_TO_WAIT_BETWEEN_SLIDES;

                            // On the second finger, both records are re-based to the fingers'
                            // current positions and the current camera position, so the pinch
                            // starts from zero pan with no jump.
                            if (this.activeTouches.Count == 2)
                            {
                                //Calculate zooming factors
                                Vector2[] touchPositions = new Vector2[2];
                                int i = 0;
                                foreach (int tempTouch in this.activeTouches.Keys)
                                {
                                    TouchInfo tempTouchInfo = this.activeTouches[tempTouch];
                                    tempTouchInfo.isUsedForZooming = true;
                                    tempTouchInfo.startCameraPos = this.myTransform.localPosition;

                                    foreach (Touch possibleTouch in Input.touches)
                                    {
                                        if (possibleTouch.fingerId == tempTouch)
                                        {
                                            tempTouchInfo.startPosition = possibleTouch.position;
                                            break;
                                        }
                                    }

                                    touchPositions [i] = tempTouchInfo.startPosition;
                                    i++;
                                }

                                startZoomPoint = this.myTransform.localPosition;
                                currentZoomOffset = Vector3.zero;

                                // Baseline spread and size for the zoom ratio in
                                // handleTouchZooming.
                                this.startDistance = Vector2.Distance (touchPositions [0], touchPositions [1]);
                                this.currentDistance = this.startDistance;
                                this.startOrthographicSize = myCamera.orthographicSize;
                            }
                        }
                    }
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    if (this.activeTouches.ContainsKey (touch.fingerId))
                    {
                        this.activeTouches.Remove (touch.fingerId);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Bounds are enforced only when no finger is down, so drags and pinches can overshoot and then
    /// spring back.
    /// </summary>
    protected void LateUpdate ()
    {
        if (this.activeTouches.Count == 0)
        {
            this.UpdateOffsets ();
            clampCamera ();
        }
    }

    /// <summary>
    /// The camera may pan as far as the zoom margin: at size 192 of 384, y may range over ±192, and
    /// x over ±256 at a 4:3 aspect. Outside tablets, both ranges widen by extraSnapAmount scaled by
    /// zoom and the device multiplier.
    /// </summary>
    protected void UpdateOffsets ()
    {
        float zoomFactor = this.myCamera.orthographicSize / maximumZoomOutSize;

        if (Bootloader.Instance.IsTablet())
        {
            // On tablets, x gets extra room that grows as the camera zooms in: Mathf.Lerp clamps
            // its fraction to 0..1, so the extra is 0 at 384, 30 at 297 and 60 at or below 210.
            float additionalPan = additionalPanAmountAtMaxZoom * Mathf.Lerp(0, 1f, (maximumZoomOutSize - myCamera.orthographicSize) / (maximumZoomOutSize - maximumZoomInAmountIgnoringBounds));
            maxUpOffset = maximumZoomOutSize - myCamera.orthographicSize;
            maxDownOffset = -maximumZoomOutSize + myCamera.orthographicSize;
            maxLeftOffset = maximumZoomOutSize - myCamera.orthographicSize + additionalPan;
            maxRightOffset =  -maximumZoomOutSize + myCamera.orthographicSize - additionalPan;
        }
        else
        {
            this.maxUpOffset = maximumZoomOutSize - myCamera.orthographicSize + this.extraSnapAmount * zoomFactor * this.deviceMultiplier;
            this.maxDownOffset = -maximumZoomOutSize + myCamera.orthographicSize - this.extraSnapAmount * zoomFactor * this.deviceMultiplier;
            this.maxLeftOffset = (maximumZoomOutSize - myCamera.orthographicSize) * myCamera.aspect + this.extraSnapAmount * zoomFactor * this.deviceMultiplier;
            this.maxRightOffset = (-maximumZoomOutSize + myCamera.orthographicSize) * myCamera.aspect - this.extraSnapAmount * zoomFactor * this.deviceMultiplier;
        }
    }

    /// <summary>
    /// Eases the size back to the zoom-out limit and the position inside bounds computed from that
    /// size; while over-zoomed, the bounds collapse to 0, which pulls the camera toward the origin.
    /// Unlike clampCamera it ignores extraSnapAmount and the rubber-band flags.
    /// </summary>
    protected virtual void snapCamera ()
    {
        float newClampSize = myCamera.orthographicSize;
        if (myCamera.orthographicSize > maximumZoomOutSize)
        {
            myCamera.orthographicSize = Mathf.Lerp (myCamera.orthographicSize, maximumZoomOutSize, Time.deltaTime * snapSpeed);
            if (Mathf.Abs (myCamera.orthographicSize - maximumZoomOutSize) < 1f)
            {
                myCamera.orthographicSize = maximumZoomOutSize;
            }
            newClampSize = maximumZoomOutSize;
        }

        Vector3 newPosition = this.myTransform.localPosition;
        float yMax = maximumZoomOutSize - newClampSize;
        if (newPosition.y > yMax)
        {
            newPosition.y = Mathf.Lerp (newPosition.y, yMax, snapSpeed * Time.deltaTime);
        }
        float yMin = -maximumZoomOutSize + newClampSize;
        if (newPosition.y < yMin)
        {
            newPosition.y = Mathf.Lerp (newPosition.y, yMin, snapSpeed * Time.deltaTime);
        }

        float xMax = (maximumZoomOutSize - newClampSize) * myCamera.aspect;
        if (newPosition.x > xMax)
        {
            newPosition.x = Mathf.Lerp (newPosition.x, xMax, snapSpeed * Time.deltaTime);
        }
        float xMin = (-maximumZoomOutSize + newClampSize) * myCamera.aspect;
        if (newPosition.x < xMin)
        {
            newPosition.x = Mathf.Lerp (newPosition.x, xMin, snapSpeed * Time.deltaTime);
        }

        this.myTransform.localPosition = newPosition;
    }

    /// <summary>
    /// Pulls the size into maximumZoomInSize..maximumZoomOutSize and the position into the offsets
    /// from UpdateOffsets. Each side either eases back or snaps at once, depending on its
    /// rubber-band flag.
    /// </summary>
    protected virtual void clampCamera ()
    {
        // Clamp camera 
        float minSize = maximumZoomInSize;

        if (myCamera.orthographicSize > maximumZoomOutSize)
        {
            if (rubberBandZoomOut)
            {
                // zoomFactor here is the public rate field, because this method declares no local
                // of that name.
                myCamera.orthographicSize = Mathf.Lerp (myCamera.orthographicSize, maximumZoomOutSize, Time.deltaTime * zoomFactor);
            }
            else 
            {
                myCamera.orthographicSize = maximumZoomOutSize;
            }
        }
        else if (myCamera.orthographicSize < minSize)
        {
            if (rubberBandZoomIn)
            {
                myCamera.orthographicSize = Mathf.Lerp (myCamera.orthographicSize, minSize, Time.deltaTime * zoomFactor);
            } 
            else 
            {
                myCamera.orthographicSize = minSize;
            }
        }

        Vector3 newPosition = this.myTransform.localPosition;
        if (newPosition.y > maxUpOffset)
        {
            if (rubberBandTop)
            {
                newPosition.y = Mathf.Lerp (newPosition.y, maxUpOffset, Time.deltaTime * snapFactor);
            } 
            else 
            {
                newPosition.y = maxUpOffset;
            }
        }

        if (newPosition.y < maxDownOffset)
        {
            if (rubberBandBottom)
            {
                newPosition.y = Mathf.Lerp (newPosition.y, maxDownOffset, Time.deltaTime * snapFactor);
            }
            else
            {
                newPosition.y = maxDownOffset;
            }
        }

        if (newPosition.x > maxLeftOffset)
        {
            if (rubberBandLeft)
            {
                newPosition.x = Mathf.Lerp (newPosition.x, maxLeftOffset, Time.deltaTime * snapFactor);
            }
            else
            {
                newPosition.x = maxLeftOffset;
            }
        }

        if (newPosition.x < maxRightOffset)
        {
            if (rubberBandRight)
            {
                newPosition.x = Mathf.Lerp (newPosition.x, maxRightOffset, Time.deltaTime * snapFactor);
            }
            else
            {  
                newPosition.x = maxRightOffset;
            }
        }

        this.myTransform.localPosition = newPosition;
    }

    public float GetOrthoSize ()
    {
        return myCamera.orthographicSize;
    }

    public float GetMaxOrthoSize ()
    {
        return maximumZoomOutSize;
    }

    /// <summary>
    /// Zoom as a fraction of the fully zoomed-out size, for example 192 / 384 = 0.5.
    /// </summary>
    public float GetZoomFactor ()
    {
        return myCamera.orthographicSize / maximumZoomOutSize;
    }
}
