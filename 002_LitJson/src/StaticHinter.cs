/*
 * Stops every listed particle system on Start so they stay idle. FireHint then plays the sound at
 * the world origin and starts all of them.
 */
using UnityEngine;

public class StaticHinter : MonoBehaviour {

  public AudioClip sound;
  public ParticleSystem[] particles;

  public void Start () {
    for(int i = 0; i < particles.Length; i++) {
      particles[i].Stop();
    }
  }

  public void FireHint() {
    AudioSource.PlayClipAtPoint(sound, Vector3.zero);
    for(int i = 0; i < particles.Length; i++) {
      particles[i].Play();
    }
  }
}
