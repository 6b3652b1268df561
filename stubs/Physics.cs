// Stand-in for UnityEngine.Physics (engine): raycasts against the enabled colliders of active objects.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Physics
	{
		/// <summary>Every layer but "Ignore Raycast" (layer 2).</summary>
		internal const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(new Ray(origin, direction), distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, DefaultRaycastLayers);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance)
		{
			return RaycastAll(ray, distance, DefaultRaycastLayers);
		}

		/// <summary>All hits, nearest first.</summary>
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Object found in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider col = found as Collider;
				RaycastHit hit;
				if (col != null && (layerMask & (1 << col.gameObject.layer)) != 0 && col.Raycast(ray, out hit, distance))
				{
					hits.Add(hit);
				}
			}
			// Unity's RaycastAll gives hits in no set order, while this stub sorts them nearest
			// first, so code that leans on the order can pass here yet fail in the engine.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}
}
