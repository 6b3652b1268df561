/*
 * Starts the chapter when the windy city scene loads and hides Earl once he has been talked to.
 * Delia's flight animation and sound play only on the first fade-in, and the sound fades out when
 * the scene fades out.
 */
using UnityEngine;
using System.Collections;

public class city_WindyCity : SceneRoot
{
	
	private const string SEEN_DELIA_FLY = "SEEN_DELIA_FLY";

	public AudioSource DeliaFlyingSound;
	public Animation DeliaFlyingAnimation;
	
	public GameObject EarlImage;
	
	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded();
		
		if(Chapter5.GetChapterSceneState().hasKey("TALKED_TO_EARL"))
		{
			Destroy(EarlImage);
		}
		
		Chapter.Start();
	}
	
	public override void OnSceneFadeInComplete()
	{
		if(SceneState.hasKey(SEEN_DELIA_FLY))
		{
			Destroy(DeliaFlyingAnimation);
		}
		else
		{
			SceneState.AddObject(SEEN_DELIA_FLY, "Y");
			DeliaFlyingAnimation.Play();
			DeliaFlyingSound.Play();
		}
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 35);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 76);
	}
	
	protected override void OnSceneFadeOut()
	{
		base.OnSceneFadeOut();
		StartCoroutine(fadeOutSound());
	}
	
	private IEnumerator fadeOutSound()
	{
		float initialVolume = DeliaFlyingSound.volume;
		float timer = 1.0f;
		while(timer > 0)
		{
			// Volume drops linearly from its starting value to zero over about 0.67 seconds,
			// because the timer falls from 1 by 1.5 per second.
			timer -= Time.deltaTime * 1.5f;
			DeliaFlyingSound.volume = timer * initialVolume;
			yield return null;
		}
	}
}
