/*
 * Plays particle systems from a list by position. Ten parameterless methods, one per slot from
 * index 0 to 9, can be called by name from animation events. Entries beyond the tenth have no
 * method.
 */
using UnityEngine;
using System.Collections.Generic;
	
    public class PlayParticles : MonoBehaviour
    {
        public List<ParticleSystem> particles = new List<ParticleSystem>();

        void Awake()
        {
            // Ten matches the number of PlayParticle methods below, so a longer list is accepted
            // but its extra entries never play.
            if (particles.Count > 10)
            {
                Debug.LogWarning("PlayParticles animation script only accepts 10 max particle systems");
            }
        }

        private void PlayParticleOne()
        {
            playParticle(0);
        }

        private void PlayParticleTwo()
        {
            playParticle(1);
        }

        private void PlayParticleThree()
        {
            playParticle(2);
        }

        private void PlayParticleFour()
        {
            playParticle(3);
        }

        private void PlayParticleFive()
        {
            playParticle(4);
        }

        private void PlayParticleSix()
        {
            playParticle(5);
        }

        private void PlayParticleSeven()
        {
            playParticle(6);
        }

        private void PlayParticleEight()
        {
            playParticle(7);
        }

        private void PlayParticleNine()
        {
            playParticle(8);
        }

        private void PlayParticleTen()
        {
            playParticle(9);
        }

        private void playParticle(int partcileNumber)
        {
            // An index past the end of the list, or an empty slot, logs an error instead of
            // throwing.
            if (partcileNumber < particles.Count && particles[partcileNumber] != null)
            {
                particles[partcileNumber].Play();
            }
            else
            {
                Debug.LogError("ParticleSytem: " + partcileNumber + " isn't in the list or is null.");
            }
        }
    }
