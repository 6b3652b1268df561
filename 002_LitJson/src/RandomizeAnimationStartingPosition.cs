/*
 * Plays the object's default animation from a random point in its clip; for example, a 2-second
 * clip starts anywhere from 0 to 2 seconds in.
 */
using UnityEngine;

public class RandomizeAnimationStartingPosition : MonoBehaviour 
{
	private Animation	ourAnimation;
	
	// Unity Functions
	private void Start() 
	{
		ourAnimation = GetComponent<Animation>();
		
		if (ourAnimation == null)
		{
			Debug.LogError("RandomizeAnimationStartingPosition was attached to a GameObject that doesn't have an animation component");
			return;
		}
		
		ourAnimation.Play();
		
		ourAnimation[ourAnimation.clip.name].time = Random.Range(0.0f, ourAnimation.clip.length);
	}
}
