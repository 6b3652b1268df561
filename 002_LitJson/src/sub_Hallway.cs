/*
 * Plays underwater or pirate ambience depending on the Chapter1 state. Outside the attack the
 * pirate props are hidden. During the attack each particle system gets its own looping coroutine
 * that replays its burst with a steam sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class sub_Hallway : SceneRoot
{
    public GameObject PiratyStuff;
    public AmbiencePlayer underwaterAmbience;
    public AmbiencePlayer pirateAmbience;
    public AudioClip steamEscapeSound;
    public List<ParticleSystem> particleSystems;

    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();

        if (Chapter1.CurrentState != Chapter1.Chapter1State.PIRATE_ATTACK)
        {
            underwaterAmbience.Play();
        }
        else
        {
            pirateAmbience.Play();
        }
        


        if(Chapter1.CurrentState != Chapter1.Chapter1State.PIRATE_ATTACK)
        {
            PiratyStuff.SetActiveRecursively(false);
            underwaterAmbience.Play();
        }
        else
        {
            pirateAmbience.Play();
            foreach (ParticleSystem system in particleSystems)
            {
                StartCoroutine(loopParticleEffectAndSound(system, steamEscapeSound));
            }
        }
    }

    private IEnumerator loopParticleEffectAndSound(ParticleSystem system, AudioClip sound)
    {
        // A random 0–2 s start offset staggers the systems; after that, each one repeats every
        // system.duration seconds for as long as this component runs its coroutines.
        yield return new WaitForSeconds(Random.Range(0f, 2f));
        while (true)
        {
            system.Play();
            AudioSource.PlayClipAtPoint(sound, Vector3.zero);
            yield return new WaitForSeconds(system.duration);
        }
    }

}
