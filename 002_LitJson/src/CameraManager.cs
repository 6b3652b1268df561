using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Finds cameras by name. A camera once found is remembered, so it is still found after its object
/// has been switched off (switched-off cameras are not among Camera.allCameras).
/// </summary>
public class CameraManager : MonoBehaviour
{
	private static CameraManager instance;
	public static CameraManager Instance
	{
		get
		{
			return instance;
		}
	}

	private Dictionary<string, Camera> knownCameras = new Dictionary<string, Camera>();

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Looks among the cameras already found, then the active cameras, then the cameras under this
	/// object, switched off or not. Returns null, with an error, when there is none of that name.
	/// </summary>
	public Camera GetCameraByName(string cameraName)
	{
		Camera found;
		if (knownCameras.TryGetValue(cameraName, out found) && found != null)
		{
			return found;
		}
		found = FindByName(Camera.allCameras, cameraName);
		if (found == null)
		{
			found = FindByName(GetComponentsInChildren<Camera>(true), cameraName);
		}
		if (found == null)
		{
			Debug.LogError("CameraManager: no camera named " + cameraName);
			return null;
		}
		knownCameras[cameraName] = found;
		return found;
	}

	private static Camera FindByName(Camera[] cameras, string cameraName)
	{
		foreach (Camera cam in cameras)
		{
			if (cam.name == cameraName)
			{
				return cam;
			}
		}
		return null;
	}
}
