/*
 * A tappable object for FindAndSeekScene: a click, unless disabled or inactive, sends
 * FindAndSeekObjectFlyStarted up the hierarchy and then grabs it, adding a star particle effect.
 * Flight begins after a grow-shrink animation and a 1.5 second wait and ends at the HUD text
 * matching this object's name, where it reports the grab to FindAndSeekScene.
 */
using UnityEngine;
using System.Collections;

public class FindAndSeekObject : SceneObject
{
	#region fields
	const float WAITING_TIME = 1.5f;
	private GameObject flyingStarEffect;
	#endregion
	
	#region lifecycle
	protected override void Start ()
	{
		base.Start();
		
		// Only logs an error; the object is not disabled.
		if(FindAndSeekScene.Instance == null) 
		{
			Debug.LogError("The FindAndSeekObject: " + name + " is not in a FindAndSeekScene.");
		}
	}
	#endregion
	
	#region Flying to Foo
	
	protected override void grabObject ()
	{
		base.grabObject();
	
		flyingStarEffect = Instantiate( Resources.Load("Effects/FS_particle") ) as GameObject;
		
		flyingStarEffect.transform.parent = myTransform;
		flyingStarEffect.transform.localPosition = new Vector3(0, 0, -.1f);
	}
	
	protected override IEnumerator IOnStartFlying ()
	{
		MyAnimation.Play(GROW_SHRINK_ANIMATION);
		yield return new WaitForSeconds(WAITING_TIME);
		yield return StartCoroutine(base.IOnStartFlying());
	}
	
	protected override void OnFlyFinished (GameObject obj)
	{
		base.OnFlyFinished (obj);
		FindAndSeekScene.Instance.OnSceneObjectGrabbed(name);
	}
	
	protected override SceneObject.KeyFrame[] GetKeyframes()
	{
		KeyFrame[] keyframes = new KeyFrame[1];
		
		keyframes[0] = new KeyFrame();						
		// The HUD text is found by this object's own name, so the name must match an entry in the
		// FindAndSeekHUD.
		keyframes[0].position = FindAndSeekScene.Instance.FindAndSeekHUD.GetTextPosition(name);
		keyframes[0].scale = new Vector3(.25f, .25f, .25f);
		keyframes[0].time = 1f;
		keyframes[0].animationClip = SPIN_ANIMATION;
		
		return keyframes;
	}
	#endregion
	
	#region Event Handlers	
	protected override void OnGracefulDestroy ()
	{
		// Detached so the effect is not destroyed with this object; needs grabObject to have run
		// first.
		flyingStarEffect.GetComponent<ParticleSystem>().transform.parent = null;
		flyingStarEffect.GetComponent<ParticleSystem>().animation.Play();
	}
	
	protected override void OnButtonClicked()
	{
		if(disabled || inactive) {
			return;
		}
		
		SendMessageUpwards("FindAndSeekObjectFlyStarted", this, SendMessageOptions.DontRequireReceiver);
		grabObject();
	}
	#endregion
	
}
