/*
 * Plays underwater ambience during the Chapter1 electrical storm state, and pirate ambience in any
 * other state.
 */
using UnityEngine;

public class sub_observationWindowBelowWater : SceneRoot {
	public AmbiencePlayer underwaterAmbience;
	public AmbiencePlayer pirateAmbience;
	
	protected override void OnSceneLoaded(){
		base.OnSceneLoaded ();
		
		if(Chapter1.CurrentState == Chapter1.Chapter1State.ELECTRICAL_STORM) {
			underwaterAmbience.Play();
		} else {
			pirateAmbience.Play();
		}
	}
}
