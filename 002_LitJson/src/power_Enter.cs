/*
 * On scene load, unlocks an achievement if the chapter state has POWER_ON set to "Y". It then
 * starts the swinging-door animation and a coroutine that plays a slam sound four times per loop.
 */
using UnityEngine;
using System.Collections;

public class power_Enter : SceneRoot {
    public GameObject SwingingDoor = null;
    public AudioClip DoorSlamSound = null;

	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded ();
		if( Chapter5.GetChapterSceneState().getValue("POWER_ON") == "Y" )
		{
			AchievementSystem.Instance.UnlockAchievement( AchievementSystem.ACHIEVEMENT_TYPE.PHANTOM_OF_THE_ADVENTURER );
		}
	
		StartCoroutine(handleDoorSlamSynchronization());
	}

    IEnumerator handleDoorSlamSynchronization()
    {
        SwingingDoor.animation.Play();
        //hardcoded timings to match the animation
        while (true)
        {
            yield return new WaitForSeconds(0.85f);
            AudioSource.PlayClipAtPoint(DoorSlamSound, Vector3.zero);

            yield return new WaitForSeconds(1.83f);
            AudioSource.PlayClipAtPoint(DoorSlamSound, Vector3.zero);

            yield return new WaitForSeconds(0.62f);
            AudioSource.PlayClipAtPoint(DoorSlamSound, Vector3.zero);

            yield return new WaitForSeconds(1.52f);
            AudioSource.PlayClipAtPoint(DoorSlamSound, Vector3.zero);

            yield return new WaitForSeconds(0.26f);
        }
    }
}
