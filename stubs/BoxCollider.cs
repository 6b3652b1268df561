// Stand-in for UnityEngine.BoxCollider (engine): a box in the object's local space (a unit box by default).
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get { return WorldBox(transform, center, size); }
		}
	}
}
