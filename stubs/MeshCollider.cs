// Stand-in for UnityEngine.MeshCollider (engine): no meshes here, so it is the bounds of the object's renderer (else a unit box).
namespace UnityEngine
{
	public class MeshCollider : Collider
	{
		public override Bounds bounds
		{
			get
			{
				Renderer r = GetComponent<Renderer>();
				return r != null ? r.bounds : WorldBox(transform, Vector3.zero, Vector3.one);
			}
		}
	}
}
