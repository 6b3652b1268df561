using UnityEngine;

/// <summary>
/// Flies a dragged copy back onto a target (the place it was taken from) in FLIGHT_TIME seconds,
/// following the target if it moves. On arrival the copy is put under the target at its origin, where
/// it stands in for the original (which EngineMiniGameHUD destroyed when the drag began), its parents
/// get OnFlyFinished with it, and this component removes itself.
/// </summary>
public class FlyToTarget : MonoBehaviour
{
	private const float FLIGHT_TIME = 0.5f;

	private Transform target;
	private Vector3 startPosition;
	private float elapsed;

	void Awake()
	{
		// Stays disabled until Init supplies a target.
		enabled = false;
	}

	public void Init(Transform target)
	{
		this.target = target;
		startPosition = transform.position;
		elapsed = 0f;
		enabled = true;
	}

	void Update()
	{
		if (target == null)
		{
			// The target went away during the flight; the copy stays where it is.
			Destroy(this);
			return;
		}
		elapsed += Time.deltaTime;
		float ratio = Mathf.Clamp01(elapsed / FLIGHT_TIME);
		transform.position = Vector3.Lerp(startPosition, target.position, ratio);
		if (ratio >= 1f)
		{
			transform.parent = target;
			transform.localPosition = Vector3.zero;
			SendMessageUpwards("OnFlyFinished", gameObject, SendMessageOptions.DontRequireReceiver);
			Destroy(this);
		}
	}
}
