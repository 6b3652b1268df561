/*
 * Loops the ferry by sampling its clip every frame at elapsed time modulo clip length.
 */
using UnityEngine;

public class sub_observationWindowAboveWater : SceneRoot {
	public Animation ferryAnimation;
	GameObject ferryObj ;
	
	void Awake() {
		ferryObj = ferryAnimation.gameObject ;
	}
	
	void Update() {
		// For example, with a 10-second clip at 23.5 seconds, the sampled time is 3.5.
		ferryObj.SampleAnimation(ferryAnimation.clip, Time.time % ferryAnimation.clip.length);
	}
}
