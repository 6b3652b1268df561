/*
 * Shows a newspaper screen. On load, the paper is posed at its entry animation's start and
 * Chapter.Start runs. After fade-in, music plays and the entry animation runs with the GUI off
 * until it ends. Clicking the button named newspaper1 plays the exit animation and then loads
 * NY_port.
 */
using UnityEngine;
using System.Collections;

public class Newspaper : SceneRoot
{
	public	Animation		newspaperAnimation;
	
	public GUIButton 		NewsPaperGuiButton;
	
	public	AudioClip		newspaperMusic;
	
	// Unity Functions
	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded();
		
		// Sampling at time 0 poses the paper at the first frame of newspaper_in before the clip
		// plays.
		newspaperAnimation.gameObject.SampleAnimation( newspaperAnimation["newspaper_in"].clip, 0);
		Chapter.Start();
	}


	public override void OnSceneFadeInComplete()
	{
		base.OnSceneFadeInComplete();
		
		SoundManager.Instance.PlayClipAtPoint(newspaperMusic, Vector3.zero, SoundManager.AudioType.MUSIC);
		
		StartCoroutine(PlayIn());
	}
	
	
	// GUI Callbacks
	public void OnGUIButtonClicked( GUIButton b )
	{
		if(b.name == "newspaper1")
		{
			StartCoroutine(PlayOut());
			
			Destroy(NewsPaperGuiButton);
		}	
	}
	
	// Animations
	public IEnumerator PlayIn()
	{
		GUIController.Instance.IsActive = false;
		newspaperAnimation.Play("newspaper_in");
		yield return new WaitForSeconds(newspaperAnimation["newspaper_in"].clip.length);
		GUIController.Instance.IsActive = true;
	}
	
	public IEnumerator PlayOut()
	{
		newspaperAnimation.Play("newspaper_out");
		yield return new WaitForSeconds(newspaperAnimation["newspaper_out"].clip.length);
		SceneManager.Instance.OnLoadScene(Scene.NY_port, false, true, true, Vignette.None, false, false);
	}
	
}
