/*
 * A collectible scene object that, once grabbed, plays a confirm sound and flies through
 * screen-space keyframes toward the HUD's log book button. Both the click handler and startFly
 * grab the object and then tell parents CollectibleInventoryItemFlyStarted. Only the click handler
 * is blocked while disabled or inactive, and MatchPairFinished clears disabled.
 */
using UnityEngine;

public class LogBookItem : SceneObject 
{
	public bool isLargeLogBookItem;
	public Vector3 middleOfScreenScale = new Vector3(1.25f, 1.25f, 1.25f);
	public Vector3 logBookTransitionScale = new Vector3(0.25f, 0.25f, 0.25f);

	protected override void grabObject()
	{
		base.grabObject();
		
		AudioSource.PlayClipAtPoint(Resources.Load("Sounds/Effects/ho_confirm_1") as AudioClip, Vector3.zero);
	}
	
	protected override KeyFrame[] GetKeyframes()
	{
		KeyFrame[] frames = new KeyFrame[3];
		
		//grow to consume screen
		frames[0] = new KeyFrame();
		frames[0].position = new Vector2(Screen.width / 2, Screen.height / 2);
		frames[0].scale = middleOfScreenScale;
		frames[0].time = 1.0f;
		frames[0].animationClip = null;
		//hold on screen
		frames[1] = new KeyFrame();
		frames[1].position = new Vector2(Screen.width / 2, Screen.height / 2);
		frames[1].scale = middleOfScreenScale;
		frames[1].time = 2.0f;
		frames[1].animationClip = null;
		//move back to world position
		frames[2] = new KeyFrame();
		// The target is the log book button's world position projected through the HUD camera,
		// computed each time keyframes are requested.
		frames[2].position = HUD.Instance.HUDCamera.WorldToScreenPoint(HUD.Instance.logBookButton.transform.position);
		frames[2].scale = logBookTransitionScale;
		frames[2].time = 1.0f;
		frames[2].animationClip = null;
		
		// Large items skip the grow and hold frames and use only the final move to the button.
		if (isLargeLogBookItem) {
			return new KeyFrame[1] {frames[2]};
		}
		return frames;
	}
	
	public void MatchPairFinished() {
		disabled = false;
	}
	
	public void startFly() {
		Debug.Log("LogBookItem startFly called");
		grabObject();
		
		//tell hud that we're starting flyAway
		SendMessageUpwards("CollectibleInventoryItemFlyStarted", 
		                   this,
		                   SendMessageOptions.DontRequireReceiver);
	}
	
	protected override void OnButtonClicked() 
	{
		Debug.Log("LogBookItem OnButtonClicked called");
		if (disabled || inactive)
		{
			return;
		}
		grabObject();
		
		//tell hud that we're starting flyAway
		SendMessageUpwards("CollectibleInventoryItemFlyStarted", 
		                   this,
		                   SendMessageOptions.DontRequireReceiver);
	}
}
