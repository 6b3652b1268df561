// Stand-in for UnityEngine.Collider (engine): a component that rays can hit, with world-space bounds.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Hit tests use the collider's world bounds (an axis-aligned box; SphereCollider tests its sphere).
	/// A ray that starts inside a collider does not hit it, as in the engine.
	/// </summary>
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		public virtual Bounds bounds
		{
			get { return WorldBox(transform, Vector3.zero, Vector3.one); }
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy)
			{
				return false;
			}
			Vector3 dir = ray.direction.normalized;
			float t;
			if (!Intersect(ray.origin, dir, out t) || t > distance)
			{
				return false;
			}
			hitInfo.point = ray.origin + dir * t;
			hitInfo.distance = t;
			hitInfo.collider = this;
			return true;
		}

		/// <summary>Distance along dir (unit length) to where the ray enters this collider.</summary>
		internal virtual bool Intersect(Vector3 origin, Vector3 dir, out float t)
		{
			return IntersectBox(bounds, origin, dir, out t);
		}

		internal static bool IntersectBox(Bounds box, Vector3 origin, Vector3 dir, out float t)
		{
			Vector3 min = box.min;
			Vector3 max = box.max;
			float enter = float.NegativeInfinity;
			float exit = float.PositiveInfinity;
			float[] o = { origin.x, origin.y, origin.z };
			float[] d = { dir.x, dir.y, dir.z };
			float[] lo = { min.x, min.y, min.z };
			float[] hi = { max.x, max.y, max.z };
			t = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
					{
						return false;
					}
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i];
				float t2 = (hi[i] - o[i]) / d[i];
				enter = Math.Max(enter, Math.Min(t1, t2));
				exit = Math.Min(exit, Math.Max(t1, t2));
			}
			if (enter > exit || enter < 0f)
			{
				return false;
			}
			t = enter;
			return true;
		}

		/// <summary>World axis-aligned bounds of a box given in the transform's local space.</summary>
		internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
			Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3(
					center.x + ((i & 1) == 0 ? -0.5f : 0.5f) * size.x,
					center.y + ((i & 2) == 0 ? -0.5f : 0.5f) * size.y,
					center.z + ((i & 4) == 0 ? -0.5f : 0.5f) * size.z);
				Vector3 w = t.TransformPoint(corner);
				min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
				max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
			}
			Bounds b = new Bounds();
			b.SetMinMax(min, max);
			return b;
		}
	}
}
