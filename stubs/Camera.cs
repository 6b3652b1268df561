// Stand-in for UnityEngine.Camera (engine): an orthographic camera's settings and its screen/world conversions.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Always orthographic (the game's cameras are): the view is centred on the camera's position,
	/// looks along its forward axis, and is 2 * orthographicSize high and aspect times that wide.
	/// The camera covers the whole screen.
	/// </summary>
	public class Camera : Behaviour
	{
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;

		/// <summary>The first enabled camera tagged "MainCamera", else the first enabled camera.</summary>
		public static Camera main
		{
			get
			{
				Camera[] cameras = allCameras;
				foreach (Camera cam in cameras)
				{
					if (cam.tag == "MainCamera")
					{
						return cam;
					}
				}
				return cameras.Length > 0 ? cameras[0] : null;
			}
		}

		/// <summary>Unity 4's older name of main.</summary>
		public static Camera mainCamera
		{
			get { return main; }
		}

		/// <summary>The enabled cameras on active objects.</summary>
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> result = new List<Camera>();
				foreach (Object found in Object.FindObjectsOfType(typeof(Camera)))
				{
					Camera cam = found as Camera;
					if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy)
					{
						result.Add(cam);
					}
				}
				return result.ToArray();
			}
		}

		public float aspect
		{
			get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
		}

		public float GetScreenWidth()
		{
			return Screen.width;
		}

		public float GetScreenHeight()
		{
			return Screen.height;
		}

		/// <summary>position.z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float halfHeight = orthographicSize;
			float halfWidth = orthographicSize * aspect;
			Vector3 local = new Vector3(
				(position.x / Screen.width * 2f - 1f) * halfWidth,
				(position.y / Screen.height * 2f - 1f) * halfHeight,
				position.z);
			return transform.position + transform.rotation * local;
		}

		/// <summary>z of the result is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = orthographicSize;
			float halfWidth = orthographicSize * aspect;
			return new Vector3(
				(local.x / halfWidth + 1f) * 0.5f * Screen.width,
				(local.y / halfHeight + 1f) * 0.5f * Screen.height,
				local.z);
		}

		/// <summary>A ray from the near plane at that screen point, along the camera's forward axis.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(origin, transform.rotation * Vector3.forward);
		}
	}
}
