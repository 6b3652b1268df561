/*
 * Destroys the topmost parent object, and everything under it, when OnComplete runs.
 */
using UnityEngine;

    public class AfterAniDestroyer : MonoBehaviour
    {
        public void OnComplete()
        {
            Destroy(transform.root.gameObject);
        }
    }
