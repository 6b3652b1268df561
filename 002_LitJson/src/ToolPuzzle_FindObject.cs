/*
 * A found tool is sent to its name on the tool puzzle HUD after a short sparkle. The flight
 * override attaches a particle effect, plays a grow/shrink clip and waits before the base flight
 * runs. The keyframes give the flight's target, and on destroy the effect is detached so it can
 * play out alone.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Only for finding the tool, not for the small tools being used 
/// </summary>
public class ToolPuzzle_FindObject : SceneObject
{
	#region Const
	const float WAITING_TIME = 1.5f;
	#endregion
	
	#region Attributes
	GameObject flyingStarEffect;
	#endregion
	
	#region Overrides
	void AddFlyEffect()
	{
		flyingStarEffect		= Instantiate(Resources.Load("Effects/FS_particle")) as GameObject;
		flyingStarEffect.transform.parent 		= myTransform;
		flyingStarEffect.transform.localPosition = new Vector3(0, 0, -0.1f);
	}
	
	protected override IEnumerator IOnStartFlying()
    {
		AddFlyEffect();
		MyAnimation.Play(GROW_SHRINK_ANIMATION);
		yield return new WaitForSeconds(WAITING_TIME);
		yield return StartCoroutine(base.IOnStartFlying());
    }
	#endregion

	#region Event Handlers
	protected override KeyFrame[] GetKeyframes ()
	{
		KeyFrame[] keyframes = new KeyFrame[1];
		// There is a single keyframe: over one second the tool spins toward the HUD text that
		// matches its name and shrinks to a quarter of its size.
		keyframes	[0].position = ToolPuzzleHUD.Current.GetTextPosition(name);
		keyframes	[0].scale = new Vector3(0.25f, 0.25f, 0.25f);
		keyframes	[0].time = 1f;
		keyframes	[0].animationClip = SPIN_ANIMATION;
		
		return keyframes;
	}

	protected override void OnGracefulDestroy ()
	{
		flyingStarEffect.GetComponent<ParticleSystem>().transform.parent	= null;
		flyingStarEffect.GetComponent<ParticleSystem>().animation.Play();
	}

	public new void OnButtonClicked ()
	{
		base.OnButtonClicked ();
		if (!disabled && !inactive)
			grabObject();
	}
	#endregion
}
