/*
 * Holds a scene's ambient clips, music and looper settings, and on Start hands itself to
 * SoundManager as the ambient set unless automatic play is off.
 */
using UnityEngine;

public class AmbiencePlayer : MonoBehaviour {
	public AudioClip[]	ambientSounds;
	public AudioClip[] ambientSweeteners;

	public AudioClip	backgroundMusic;
    public AudioClip	instantLooper;
    public bool 		playAutomatically;
	public float			instantLooperVolumeMod;
	
	public AmbiencePlayer()
		{
		playAutomatically = true;
		instantLooperVolumeMod = 1.0f;
		}
	
	public void Start()
	{
		if(playAutomatically) { Play(); }
	}
	
	public void Play()
	{
		SoundManager.Instance.SetAmbientSoundSet(this);
	}
}
