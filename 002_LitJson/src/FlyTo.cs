using UnityEngine;

/// <summary>
/// Base for a flight across the HUD camera's view, worked in screen space: from where the object
/// is when Initialize runs to the screen point GetEnd gives, in FLIGHT_TIME seconds. Subclasses
/// follow the flight in OnUpdateTransition (ratio 0 to 1) and finish it in OnEndTransition; then
/// the listener given to Initialize gets OnFlyFinished with the flying object, and this component
/// removes itself.
/// </summary>
public abstract class FlyTo : MonoBehaviour
{
	private const float FLIGHT_TIME = 1f;

	private Transform myTransform;
	private GameObject listener;
	private bool isFlying;
	private bool endKnown;
	private Vector3 startScreenPosition;
	private Vector3 endScreenPosition;
	private float elapsed;

	protected Transform MyTransform
	{
		get
		{
			if (myTransform == null)
			{
				myTransform = transform;
			}
			return myTransform;
		}
	}

	public void Initialize(GameObject listener)
	{
		this.listener = listener;
		startScreenPosition = WorldToScreen(MyTransform.position);
		elapsed = 0f;
		endKnown = false;
		isFlying = true;
	}

	void Update()
	{
		if (!isFlying)
		{
			return;
		}
		// The end is asked for on the first frame of the flight, once whatever Initialize set up
		// (such as showing the inventory) has taken effect.
		if (!endKnown)
		{
			endScreenPosition = GetEnd();
			endKnown = true;
		}
		elapsed += Time.deltaTime;
		float ratio = Mathf.Clamp01(elapsed / FLIGHT_TIME);
		Vector3 position = FlightCamera.ScreenToWorldPoint(Vector3.Lerp(startScreenPosition, endScreenPosition, ratio));
		// The object keeps its own depth; only its place on screen changes.
		position.z = MyTransform.position.z;
		MyTransform.position = position;
		OnUpdateTransition(ratio);
		if (ratio >= 1f)
		{
			isFlying = false;
			OnEndTransition();
			if (listener != null)
			{
				listener.SendMessage("OnFlyFinished", gameObject, SendMessageOptions.DontRequireReceiver);
			}
			Destroy(this);
		}
	}

	/// <summary>
	/// Screen point of a world position seen by the camera the flight is drawn with.
	/// </summary>
	protected Vector3 WorldToScreen(Vector3 worldPosition)
	{
		return FlightCamera.WorldToScreenPoint(worldPosition);
	}

	/// <summary>
	/// The HUD's camera, or the main camera when no HUD is loaded.
	/// </summary>
	private static Camera FlightCamera
	{
		get
		{
			if (HUD.Instance != null && HUD.Instance.HUDCamera != null)
			{
				return HUD.Instance.HUDCamera;
			}
			return Camera.mainCamera;
		}
	}

	/// <summary>
	/// Screen point where the flight ends.
	/// </summary>
	protected abstract Vector3 GetEnd();

	protected abstract void OnUpdateTransition(float ratio);

	protected abstract void OnEndTransition();
}
