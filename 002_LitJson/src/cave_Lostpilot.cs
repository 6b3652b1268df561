/*
 * Restores the lost pilot scene: the jar is removed once picked up, and the open-door overlay is
 * shown gray when chapter 4 state has UNLOCKED_TOMB, otherwise fully transparent.
 */
using UnityEngine;

public class cave_Lostpilot : SceneRoot {
	
	private const string JAR_PICKED_UP = "JAR_PICKED_UP";
	
	public GameObject Jar;
	public GameObject DoorOpen;
	
	private static Color COLOR_OPAQUE = Color.gray;
	
	// Use this for initialization
	protected override void OnSceneLoaded () {
		base.OnSceneLoaded ();
		if (this.SceneState.hasKey(cave_Lostpilot.JAR_PICKED_UP)) {
			Destroy(this.Jar);
		}
		if (Chapter4.GetChapterSceneState().hasKey("UNLOCKED_TOMB")) {
			this.DoorOpen.renderer.material.color = cave_Lostpilot.COLOR_OPAQUE;
		} else {
			this.DoorOpen.renderer.material.color = Color.clear;
		}
	}
	
	public override void OnSceneFadeInComplete () {
		base.OnSceneFadeInComplete ();
		
		PersistentLogBook.Instance.Unlock( PersistentLogBook.Tab.Entry, 60 );
	}
	
	void OnFlyFinished(GameObject objectPickedUp) {
		// Compared by reference; only the jar sets JAR_PICKED_UP.
		if (objectPickedUp == this.Jar) {
			this.SceneState.AddObject(cave_Lostpilot.JAR_PICKED_UP, "Y");
		}
	}
}
