/*
 * Moves its object in a straight line toward a target set by Initialize, at a fixed speed per
 * second. On arrival it snaps to the target, notifies its parents and removes itself. It stays
 * disabled until Initialize is called.
 */
using UnityEngine;

public class FlyToLocation : MonoBehaviour {
    private Vector3 targetPosition;
    private Transform myTransform;

    const float DEFAULT_SPEED = 1000f;
    private float flySpeed = DEFAULT_SPEED;

    // Use this for initialization
    public void Awake()
    {
        myTransform = transform;
        enabled = false;
    }

    public void Initialize(Vector3 pos)
    {
        targetPosition = pos;
        enabled = true;
    }

    public void SetSpeedFactor(float factor)
    {
        // The speed scales the default, so a factor of 0.5 gives 500 units per second.
        flySpeed = DEFAULT_SPEED * factor;
    }
	
	// Update is called once per frame
	void Update () {
        float distance = Vector3.Distance(myTransform.position, targetPosition);
        Vector3 direction = (targetPosition - myTransform.position).normalized;
        // The move is snapped when the remaining distance is no more than this frame's step, so it
        // never overshoots. For example, at 1000 speed and 0.02 s delta, the step is 20 units.
        if (distance <= (direction * flySpeed * Time.deltaTime).magnitude)
        {
            myTransform.position = targetPosition;
            SendMessageUpwards("OnFlyToLocationCompleted",gameObject, SendMessageOptions.DontRequireReceiver);
            Destroy(this);
        }
        else
        {
            myTransform.position = myTransform.position +  (direction * flySpeed * Time.deltaTime);
        }
	}
}
