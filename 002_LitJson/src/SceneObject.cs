/// <summary>
/// Generic scene object can animate, keyframe movement though object frames, and send messages at various states to its parents 
/// When F/ing interacting with it, it will destroy itself
/// </summary>
using UnityEngine;
using System.Collections;

/// <summary>
/// Base for collectable scene objects: once grabbed, the object flies through the frames from
/// GetKeyframes(), then destroys itself and notifies its parents.
/// </summary>
public abstract class SceneObject : HintObject
{	
	private const string FLY_LAYER_NAME = "Fly";
	private const string STANDARD_I_CANT_LEAVE_MESSAGE = "I can't leave while collecting an item.";
	protected const float Z_AXIS_POSITION = 2600;
	
	protected const string GROW_SHRINK_ANIMATION = "GROW_SHRINK_ANIMATION";
	protected const string SPIN_ANIMATION = "SPIN_ANIMATION";
			
	public struct KeyFrame
	{
		public Vector3 position;
		public Vector3 scale;
		public float time;
		public string animationClip;
	}
	
	/// <summary>
	/// Each frame's position is in screen space, because Update lerps toward it and converts
	/// through SetWorldPositionFromScreenPosition. The array must not be null, and an empty array
	/// ends the flight on the first Update.
	/// </summary>
	abstract protected KeyFrame[] GetKeyframes();
	
	//------------------------------------------------
	//	STATIC "STATE" INTERFACE 
	//------------------------------------------------	
	
	/*
	 * This appears to be a global system for tracking "flying objects" in a given scene;
	 * presumably so that no one can spam click on flight events to please the eye
	 * 
	 * It also appears to track different "can't leave while *x*" messages, and won't let 
	 * you do whatever when there are still things flying around
	 */
	private static int numberOfFlyingObjects = 0;
	private static string currentCantLeaveMessage = STANDARD_I_CANT_LEAVE_MESSAGE;
	/// <summary>
	/// Every call must be matched by one ObjectFlyFinished, or AreThereFlyingObjects stays true and
	/// the scene can't be left. A null message keeps whatever message is current.
	/// </summary>
	public static void ObjectFlyStarted( string newMessage = null)
	{
		if (newMessage != null)
		{
			currentCantLeaveMessage = newMessage;
		}
		numberOfFlyingObjects++;
	}
	/* Return true if you should wait for the next FlyFinished 
	 * (there are more)
	 * 
	 * Also clears our custom "can't leave message" if there are no more objects
	 */
	public static bool ObjectFlyFinished()
	{
		// The count can go below zero if finishes outnumber starts. Using <= resets the message
		// anyway, and later checks still read negative as "nothing flying".
		numberOfFlyingObjects--;
		if (numberOfFlyingObjects <= 0) {
			currentCantLeaveMessage = STANDARD_I_CANT_LEAVE_MESSAGE;
        }
		return (numberOfFlyingObjects > 0);
	}
	
	public static string GetCurrentCantLeaveMessage()
	{
		return currentCantLeaveMessage;
	}
	
	/// <summary>
	/// This drops the count without resetting currentCantLeaveMessage, so a custom message can
	/// outlive the reset.
	/// </summary>
	public static void ResetFlyingObjects(){
		numberOfFlyingObjects = 0;
	}
	
	// If this returns false, the scene should be able to be exited!
	public static bool AreThereFlyingObjects()
	{
		return numberOfFlyingObjects > 0;
	}
	
	//------------------------------------------------
	//	ANIMATION INTERFACE
	//------------------------------------------------	
	
	private Animation myAnimation;
	
	public Animation MyAnimation
	{
		get
		{
			return this.myAnimation;
		}
	}
	
	[HideInInspector]
	public float flightDuration;
	
	private Vector3 startPosition;
	private Vector3 startScale;
	
	private KeyFrame[] frames;
	private float startFlyTime;
	
	private bool isFlying = false;
	private int currentFrame = 0;
	
	
	//------------------------------------------------
	//	UNITY OVERRIDES
	//------------------------------------------------	
	
	protected override void Start()
	{
		base.Start();
		
		// The component stays disabled until a flight starts, because Update dereferences frames,
		// which is null before IOnStartFlying assigns it.
		if (!isFlying) {
			this.enabled = false;
		}
		
		if ( CheatSystem.Instance.ObjectBordersEnabled ) {
			if ( renderer != null ) {
				 renderer.enabled = true;
        	}
		}
		
		myAnimation = gameObject.GetComponent<Animation>();
		
		if (myAnimation == null) {
			myAnimation = gameObject.AddComponent<Animation>();
		}
		
		
		
	}
	
	
	
	/// <summary>
    /// User has clicked and grabbed this! Can be called the first time...
    /// </summary>
	protected virtual void grabObject()
	{
		HUD.Instance.OnRemoveSilhouette(name);
	
		// grabObject can run before Start has cached the Animation, so it is looked up or added
		// again here.
		if ( myAnimation == null && gameObject.animation == null ) {
			myAnimation = gameObject.AddComponent(typeof(Animation)) as Animation;
		} else if ( gameObject.animation ) {
			myAnimation = gameObject.animation;
		}
		
		if (collider != null) {
			// Removing the collider stops a second click from grabbing the object while it flies.
			Destroy(collider);
		} 
		
		myAnimation.AddClip(Resources.Load( "Animations/FS_clickedAni" ) as AnimationClip, GROW_SHRINK_ANIMATION);
		myAnimation.AddClip(Resources.Load( "Animations/FS_spin" ) as AnimationClip, SPIN_ANIMATION);
		
		ChangeLayers(FLY_LAYER_NAME);
		
		startScale = myTransform.localScale;
		// The start is stored in screen space, so all keyframe lerps happen in screen coordinates.
		// Setting the position back from it pins z to Z_AXIS_POSITION before the first frame.
		startPosition = Camera.mainCamera.WorldToScreenPoint(myTransform.position);
		SetWorldPositionFromScreenPosition( startPosition );		
		StartFlying();
	}
	
	private void ChangeLayers(string newLayer)
	{
		Renderer[] allRenderers = gameObject.GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in allRenderers)
		{
			renderer.gameObject.layer = LayerMask.NameToLayer(newLayer);
		}
	}
	
	/// <summary>
	/// Unity Update
	/// </summary>
	public void Update()
	{
		if (currentFrame < frames.Length) {
			KeyFrame frame = frames[currentFrame];
			// t is not clamped, so on the frame that crosses the end the lerp can slightly
			// overshoot. For example, frame.time 0.5 with 0.52 s elapsed gives t = 1.04. A
			// frame.time of 0 gives infinity or NaN.
			float t = ( Time.time - startFlyTime ) / frame.time;
			SetWorldPositionFromScreenPosition( Vector3.Lerp( startPosition, frame.position, t ) );
			myTransform.localScale = Vector3.Lerp( startScale, frame.scale, t );
			
			
			// check to see if we've reached the end of the section
			if (t >= 1.0f) {
				// if we have an animation, sample this to the last frame
				// this prevents us having to record the animations at 
				// the end of the movementFrame
				// moderate success
				if (frames[currentFrame].animationClip != null &&
					 MyAnimation.GetClip( frames[currentFrame].animationClip ) != null) {
						// This snaps the clip to its last frame so the pose at the end of a
						// segment doesn't depend on where playback happened to be.
						gameObject.SampleAnimation( MyAnimation.GetClip( frames[currentFrame].animationClip ), 
												   MyAnimation[frames[currentFrame].animationClip].length );
				}
					
					
				// The next segment starts from this frame's target, not from the overshot lerp
				// position.
				startPosition = frame.position;
				startScale = frame.scale;
								
				GoToFrame(currentFrame + 1);
			}
		}
		else {
			// Disabling first keeps the else branch from running again next Update, which would
			// start a second destroy and send a second OnFlyFinished.
			this.enabled = false;
			StartCoroutine( IGracefulDestroy() );			
			// The message reaches this object's own OnFlyFinished as well as its parents'. That is
			// what calls StopFlying and decrements the global count.
			SendMessageUpwards("OnFlyFinished", gameObject, SendMessageOptions.DontRequireReceiver);
		}
		
	}
	
	private void GoToFrame(int nextFrame)
	{
		// Each segment's timer restarts here, so a frame's time is the duration of that segment,
		// not an absolute timestamp.
		startFlyTime = Time.time;
		
		// if we can - play either the next frame or stop the animation
		if (nextFrame < frames.Length) {
			// stop the animation
			if (frames[ nextFrame ].animationClip == null) {
				MyAnimation.Stop();
			} 
			// play next animation
			else {
				// loop different frames, play the same frame.
				
				if (nextFrame == 0 || frames[ nextFrame ].animationClip != frames[ currentFrame ].animationClip) {
					MyAnimation.Play( frames[ nextFrame ].animationClip );
				}
				
			}
		}
		
		currentFrame = nextFrame;
		
	}
	
	private IEnumerator IGracefulDestroy()
	{
		OnGracefulDestroy();
		// The 0.2 s delay gives OnGracefulDestroy effects time before the object is removed and
		// OnDestroyed is sent.
		yield return new WaitForSeconds( 0.2f );
		SendMessageUpwards( "OnDestroyed", gameObject, SendMessageOptions.DontRequireReceiver );
		Destroy (gameObject);
	}

	virtual protected void OnGracefulDestroy()
	{
		
	}
	
	//------------------------------------------------
	//	START/STOP flying
	//------------------------------------------------	
	private void StartFlying()
	{
		// The isFlying guard keeps the global fly count at one per object, even if grabObject is
		// called again.
		if (!isFlying) {				
				
			StartCoroutine( IOnStartFlying() );
		}	
	}
	
	virtual protected IEnumerator IOnStartFlying()
	{
		// isFlying and the count are set before anything can fail, so StopFlying in OnDestroy
		// always balances ObjectFlyStarted.
		isFlying = true;
		
		this.enabled = true;
		ObjectFlyStarted();			
	
		frames = GetKeyframes();
	 	GoToFrame(0);
	 	// This repeats the time set in GoToFrame(0) and has the same value.
	 	startFlyTime = Time.time;
	 		
		SendMessageUpwards("OnFlyStarted", this, SendMessageOptions.DontRequireReceiver);
		
		yield return null;
	}
	
	private void StopFlying()
	{	
		// This only decrements the global count if this object is the one that incremented it, so
		// destroying an object that never flew changes nothing.
		if (isFlying) {
			isFlying = false;			
			ObjectFlyFinished();	
		}
	}
	
	virtual protected void OnFlyFinished(GameObject obj)
	{	
		if ( obj == gameObject ) {
			StopFlying();
		}
	}
	
	protected void OnDestroy()
	{
		StopFlying();
	}
	
	//------------------------------------------------
	//	POSITION STUFF 
	//------------------------------------------------	
	
	private void SetWorldPositionFromScreenPosition(Vector3 screenPosition)
	{
		Vector3 sp = Camera.mainCamera.ScreenToWorldPoint( screenPosition );
		// The depth is always forced to Z_AXIS_POSITION, whatever depth ScreenToWorldPoint
		// returned.
		sp.z = Z_AXIS_POSITION;
		myTransform.position = sp;
	}	
	
	public bool IsFlying()
	{
		return isFlying;
	}
}
