using UnityEngine;

public class KeepScreenPosition : MonoBehaviour {

	Transform myTransform;
	public Vector2 screenOffset;
	public float startZPos;



	void Awake() {
		myTransform = transform;	
	}

	// Use this for initialization
	void Start () {
		if (Application.isPlaying)
		{
			// Negative offsets count from the right or top edge: x = -50 on a 1920-pixel-wide
			// screen becomes 1870.
			if (screenOffset.x < 0)
				screenOffset.x = Screen.width + screenOffset.x;
			if (screenOffset.y < 0)
				screenOffset.y = Screen.height + screenOffset.y;
			
			myTransform.position = HUD.Instance.HUDCamera.ScreenToWorldPoint(screenOffset);
			Vector3 pos = myTransform.position;
			// Overrides the depth ScreenToWorldPoint derived from the offset's zero z.
			pos.z = startZPos;
			myTransform.position = pos;
			
			Destroy(this); // first use dedicated positioning script and then destroy. saves having 10 HUD position scripts running per-frame.
		}
	}
}
