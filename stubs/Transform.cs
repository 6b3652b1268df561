// Stand-in for UnityEngine.Transform (engine): an object's place in the hierarchy and its local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Vector3 m_LocalPosition = Vector3.zero;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;
		Transform m_Parent;
		readonly List<Transform> children = new List<Transform>();

		internal Transform()
		{
		}

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return (object)m_Parent != null ? m_Parent.TransformPoint(m_LocalPosition) : m_LocalPosition; }
			set { m_LocalPosition = (object)m_Parent != null ? m_Parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return (object)m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation; }
			set { m_LocalRotation = (object)m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		// World scale, ignoring the skew that rotated parents with uneven scale would give (as the engine's).
		public Vector3 lossyScale
		{
			get { return (object)m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale; }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, position);
			return (object)m_Parent != null ? m_Parent.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = (object)m_Parent != null ? m_Parent.InverseTransformPoint(position) : position;
			Vector3 d = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
			return new Vector3(Divide(d.x, m_LocalScale.x), Divide(d.y, m_LocalScale.y), Divide(d.z, m_LocalScale.z));
		}

		static float Divide(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		// Setting the parent keeps the world position, rotation and scale; activation follows the new parent.
		public Transform parent
		{
			get
			{
				return m_Parent;
			}
			set
			{
				if (ReferenceEquals(value, m_Parent))
				{
					return;
				}
				for (Transform t = value; (object)t != null; t = t.m_Parent)
				{
					if (ReferenceEquals(t, this))
					{
						Debug.LogError("Setting the parent of a transform to itself or a child of it is not allowed: " + name);
						return;
					}
				}
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				Vector3 worldScale = lossyScale;
				Detach();
				Attach(value);
				position = worldPosition;
				rotation = worldRotation;
				if ((object)value != null)
				{
					Vector3 s = value.lossyScale;
					worldScale = new Vector3(Divide(worldScale.x, s.x), Divide(worldScale.y, s.y), Divide(worldScale.z, s.z));
				}
				m_LocalScale = worldScale;
				gameObject.Refresh();
			}
		}

		internal void Detach()
		{
			if ((object)m_Parent != null)
			{
				Engine.Forget(m_Parent.children, this);
				m_Parent = null;
			}
		}

		void Attach(Transform newParent)
		{
			m_Parent = newParent;
			if ((object)newParent != null)
			{
				newParent.children.Add(this);
			}
		}

		// For a copy: the same local values, under the given parent.
		internal void CopyLocal(Transform src, Transform newParent)
		{
			m_LocalPosition = src.m_LocalPosition;
			m_LocalRotation = src.m_LocalRotation;
			m_LocalScale = src.m_LocalScale;
			Attach(newParent);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while ((object)t.m_Parent != null)
				{
					t = t.m_Parent;
				}
				return t;
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			// An index outside the children throws ArgumentOutOfRangeException from the list here,
			// whereas the engine throws its own "Transform child out of bounds" exception.
			return children[index];
		}

		// A child by name, or by a path "a/b" of names (inactive children included).
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.children)
				{
					if (child.gameObject.name == part)
					{
						next = child;
						break;
					}
				}
				if ((object)next == null)
				{
					return null;
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		// The children in order, read live as the engine's enumerator does.
		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < children.Count; i++)
			{
				yield return children[i];
			}
		}
	}
}
