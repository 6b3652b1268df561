/*
 * Offers an OnComplete method whose body performs no action when called.
 */
using UnityEngine;
	
    public class ParticleDestroyer : MonoBehaviour
    {
        public void OnComplete()        
        {
        }
    }
