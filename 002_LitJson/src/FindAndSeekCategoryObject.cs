/*
 * A tappable category object: a click, unless disabled or inactive, grabs it and attaches a star
 * particle effect. Flight starts after a grow-shrink animation and a 1.5 second pause, and ends at
 * its category's label on the HUD. It then reports its name to CategoryFindAndSeekScene, which
 * updates counts and saves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FindAndSeekCategoryObject : SceneObject
{
	#region fields
	private GameObject flyingStarEffect;
	float waitingTime = 1.5f; 
	#endregion
	
	#region lifecycle
	protected override void Start ()
	{
		base.Start();
		
		if(CategoryFindAndSeekScene.Instance == null) 
		{
			Debug.LogError("The CategoryFindAndSeekScene: " + name + " is not in a CategoryFindAndSeekScene.");
		}
	}
	#endregion
	
	#region Flying to Foo
	protected override SceneObject.KeyFrame[] GetKeyframes()
	{
		KeyFrame[] keyframes = new KeyFrame[1];
		
		keyframes[0] = new KeyFrame();					
		// Looked up by this object's name, so the scene's loadScene must have indexed it.
		keyframes[0].position = CategoryFindAndSeekScene.Instance.GetCategoryPosition(name);
		keyframes[0].scale = new Vector3(.25f, .25f, .25f);
		keyframes[0].time = 1f;
		keyframes[0].animationClip = SPIN_ANIMATION;
		
		return keyframes;
	}
	
	protected override void grabObject ()
	{
		base.grabObject();

		flyingStarEffect = Instantiate( Resources.Load("Effects/FS_particle") ) as GameObject;
		
		flyingStarEffect.transform.parent = myTransform;
		flyingStarEffect.transform.localPosition = new Vector3(0, 0, -.1f);
	}
	
	protected override IEnumerator IOnStartFlying()
	{
		// starts the growing and shrinking			
		MyAnimation.Play(GROW_SHRINK_ANIMATION);
		yield return new WaitForSeconds(waitingTime);
		yield return StartCoroutine(base.IOnStartFlying());
	}
	
	protected override void OnFlyFinished (GameObject obj)
	{
		base.OnFlyFinished(obj);
		CategoryFindAndSeekScene.Instance.OnSceneObjectGrabbed(name);
	}
	#endregion
	
	#region Event Handlers
	protected override void OnGracefulDestroy()
	{
		// Relies on grabObject having created the effect; detaching it keeps the particles from
		// being destroyed with this object.
		flyingStarEffect.GetComponent<ParticleSystem>().transform.parent = null;
		flyingStarEffect.GetComponent<ParticleSystem>().animation.Play();
	}
	
	protected override void OnButtonClicked()
	{
		if(disabled || inactive) {
			return;
		}
		
		grabObject();
	}
	#endregion
}
