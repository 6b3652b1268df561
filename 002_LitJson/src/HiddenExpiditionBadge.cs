using UnityEngine;

/// <summary>
/// The hidden vignette badge customization.  I have to do this because vignette badges currently
/// use the Dig animation
/// </summary>
public class HiddenExpiditionBadge : LogBookItem {

	/// <summary>
	/// Badge whose pickup swaps the ground icon and sparkle for a flying icon animation.
	/// </summary>
	public GameObject SittingOnGroundIcon;
	public GameObject FlyingIcon;
	public GameObject SparkleEffect;
	
	private void OnSceneLoaded() {
        // opposite of setting
        FlyingIcon.SetActiveRecursively(false);
    }

	protected override void grabObject() {
        base.grabObject();

		// Setup the things we have to turn around
        Destroy(SittingOnGroundIcon);
		Destroy (SparkleEffect);
        
		// At this point I am throwing away the sparkle effect and the sitting on ground icon        
        FlyingIcon.SetActiveRecursively(true);
        FlyingIcon.animation.Play();
        CameraZoomer.Instance.Reset(3.0f);
    }
}
