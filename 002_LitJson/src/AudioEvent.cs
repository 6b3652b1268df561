/*
 * Lets callers start and stop the AudioSource attached to this same object.
 */
using UnityEngine;
	
    public class AudioEvent : MonoBehaviour
    {
        public void AudioEventPlay()
        {
            gameObject.audio.Play();
        }

        public void AudioEventStop()
        {
            gameObject.audio.Stop();
        }
    }
