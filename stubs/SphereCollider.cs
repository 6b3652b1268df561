// Stand-in for UnityEngine.SphereCollider (engine): a sphere in the object's local space, scaled by its largest scale.
using System;

namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;

		private float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		public override Bounds bounds
		{
			get
			{
				float r = WorldRadius;
				Bounds b = new Bounds();
				Vector3 c = transform.TransformPoint(center);
				b.SetMinMax(c - new Vector3(r, r, r), c + new Vector3(r, r, r));
				return b;
			}
		}

		/// <summary>
		/// Not an engine member; it solves the ray-sphere quadratic taking dir as unit length.
		/// </summary>
		internal override bool Intersect(Vector3 origin, Vector3 dir, out float t)
		{
			Vector3 oc = origin - transform.TransformPoint(center);
			float r = WorldRadius;
			float b = oc.x * dir.x + oc.y * dir.y + oc.z * dir.z;
			float c = oc.x * oc.x + oc.y * oc.y + oc.z * oc.z - r * r;
			float disc = b * b - c;
			t = 0f;
			if (disc < 0f)
			{
				return false;
			}
			t = -b - (float)Math.Sqrt(disc);
			return t >= 0f;
		}
	}
}
