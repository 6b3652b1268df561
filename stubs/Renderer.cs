// Stand-in for UnityEngine.Renderer (engine): whether the object is drawn, its material and its bounds (nothing is drawn).
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>Stands for a unit box mesh: the bounds are that box under the object's transform.</summary>
	public class Renderer : Component
	{
		// Which renderer made each material copy: a copied renderer (Instantiate) takes its source's
		// copy as its assigned material, and makes a copy of its own on first access, as the engine does.
		private static readonly ConditionalWeakTable<Material, Renderer> owners = new ConditionalWeakTable<Material, Renderer>();

		private Material shared;
		private Material instance;

		public bool enabled { get; set; } = true;

		/// <summary>This renderer's own material: a copy of the assigned one, made on first access.</summary>
		public Material material
		{
			get
			{
				Renderer owner;
				if (!ReferenceEquals(instance, null) && !(owners.TryGetValue(instance, out owner) && ReferenceEquals(owner, this)))
				{
					shared = instance;
					instance = null;
				}
				if (ReferenceEquals(instance, null))
				{
					instance = !ReferenceEquals(shared, null) ? new Material(shared) : new Material();
					owners.Add(instance, this);
				}
				return instance;
			}
			set
			{
				shared = value;
				instance = null;
			}
		}

		public Bounds bounds
		{
			get { return Collider.WorldBox(transform, Vector3.zero, Vector3.one); }
		}
	}
}
