/*
 * Plays one of up to ten sounds by slot, using parameterless methods that animation events can
 * call by name, each mapped to an index from 0 through 9. A slot may hold a clip directly or a
 * resource name under Sounds.
 */
using UnityEngine;
using System.Collections.Generic;
	
    public class PlaySound : MonoBehaviour
    {
        public List<string> sounds = new List<string>();
        public List<AudioClip> audioClips = new List<AudioClip>();

        void Awake()
        {
            // The two lists are checked separately, and each can reach at most its first ten
            // entries.
            if (sounds.Count > 10)
            {
                Debug.LogWarning("PlaySound animation script only accepts 10 max sounds");
            }

			if (audioClips.Count > 10)
			{
				Debug.LogWarning("PlaySound animation script only accepts 10 max sounds");
			}
        }

        private void PlaySoundOne()
        {
            playSound (0);
        }

        private void PlaySoundTwo()
        {
            playSound(1);
        }

        private void PlaySoundThree()
        {
            playSound(2);
        }

        private void PlaySoundFour()
        {
            playSound(3);
        }

        private void PlaySoundFive()
        {
            playSound(4);
        }

        private void PlaySoundSix()
        {
            playSound(5);
        }

        private void PlaySoundSeven()
        {
            playSound(6);
        }

        private void PlaySoundEight()
        {
            playSound(7);
        }

        private void PlaySoundNine()
        {
            playSound(8);
        }

        private void PlaySoundTen()
        {
            playSound(9);
        }

        private void playSound(int soundNumber)
        {
            // A clip in audioClips takes precedence. For example, slot 2 with a null clip and
            // sounds[2] set to "click" loads the resource "Sounds/click" instead. A slot filled in
            // neither list plays nothing and logs nothing.
            if(soundNumber < audioClips.Count && audioClips[soundNumber] != null)
            {
                // PlayClipAtPoint plays the clip at the world origin, regardless of this object's
                // position.
                AudioSource.PlayClipAtPoint(audioClips[soundNumber], Vector3.zero);
            }
            else if(soundNumber < sounds.Count && !string.IsNullOrEmpty(sounds[soundNumber]))
            {
                AudioSource.PlayClipAtPoint(Resources.Load("Sounds/" + sounds[soundNumber]) as AudioClip, Vector3.zero);
            }
        }
    }
