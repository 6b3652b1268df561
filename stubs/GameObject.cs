// Stand-in for UnityEngine.GameObject (engine): an object in the scene: components, activation, messages, lookup.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Imitates a Unity scene object. Each one enters Engine.objects when made, with its Transform
	/// as first component. Scripts are woken or put to sleep through Refresh when activation
	/// changes, unless Engine.wakeSuspended holds them back. Lookups, component queries and
	/// messages walk the Transform hierarchy, parents before children.
	/// </summary>
	public sealed class GameObject : Object
	{
		static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();

		internal readonly List<Component> components = new List<Component>();
		readonly Transform m_Transform;
		bool m_Active = true;
		internal bool isAsset;

		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			Attach(m_Transform);
			Engine.objects.Add(this);
		}

		// A template (a prefab): not in the scene, never woken; what is put under it belongs to it.
		internal static GameObject CreateAsset(string name)
		{
			GameObject go = new GameObject(name);
			go.isAsset = true;
			return go;
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public bool activeSelf { get { return m_Active; } }

		// Active itself and all its parents, in the scene (a template is never active).
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !m_Active)
				{
					return false;
				}
				Transform p = m_Transform.parent;
				return (object)p == null ? !isAsset : p.gameObject.activeInHierarchy;
			}
		}

		// Active itself and all its parents, in the scene or inside a template.
		internal bool activeInTree
		{
			get
			{
				Transform p = m_Transform.parent;
				return m_Active && ((object)p == null || p.gameObject.activeInTree);
			}
		}

		// Engine 4 meaning: reads activeInHierarchy, sets activeSelf.
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_Active != value)
			{
				m_Active = value;
				Refresh();
			}
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (GameObject go in Subtree(true))
			{
				go.m_Active = state;
			}
			Refresh();
		}

		// Brings the scripts below this object in line with activation: Awake, OnEnable, OnDisable, coroutines stopped.
		internal void Refresh()
		{
			if (Engine.wakeSuspended > 0)
			{
				return;
			}
			foreach (GameObject go in Subtree(true))
			{
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null)
					{
						mb.Refresh();
					}
				}
			}
		}

		// This object and those below it, parents before children, children in order.
		internal List<GameObject> Subtree(bool includeInactive)
		{
			List<GameObject> list = new List<GameObject>();
			AddSubtree(list, includeInactive);
			return list;
		}

		void AddSubtree(List<GameObject> list, bool includeInactive)
		{
			if (!includeInactive && !m_Active)
			{
				return;
			}
			list.Add(this);
			for (int i = 0; i < m_Transform.childCount; i++)
			{
				m_Transform.GetChild(i).gameObject.AddSubtree(list, includeInactive);
			}
		}

		internal void CopySettings(GameObject src)
		{
			m_Active = src.m_Active;
			layer = src.layer;
			tag = src.tag;
		}

		internal Component Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				Engine.behaviours.Add(mb);
			}
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		// Required components first; a script is woken at once (Awake, OnEnable) when the object is active.
		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType == typeof(Transform))
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType);
				return null;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (req.m_Type0 != null && (object)GetComponent(req.m_Type0) == null)
				{
					AddComponent(req.m_Type0);
				}
			}
			Component c = Attach((Component)Activator.CreateInstance(componentType, true));
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				FillSerializedNulls(mb, componentType, 0);
				mb.Refresh();
			}
			return c;
		}

		public Component AddComponent(string className)
		{
			Type type;
			lock (typesByName)
			{
				if (!typesByName.TryGetValue(className, out type))
				{
					foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
					{
						foreach (Type t in a.GetTypes())
						{
							if ((t.Name == className || t.FullName == className) && typeof(Component).IsAssignableFrom(t))
							{
								type = t;
								break;
							}
						}
						if (type != null)
						{
							break;
						}
					}
					typesByName[className] = type;
				}
			}
			if (type == null)
			{
				Debug.LogError("AddComponent asking for \"" + className + "\" which is not a Unity engine type.");
				return null;
			}
			return AddComponent(type);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		// Depth first, this object first; only on active objects.
		public Component GetComponentInChildren(Type type)
		{
			if (!activeInTree)
			{
				return null;
			}
			foreach (GameObject go in Subtree(false))
			{
				Component c = go.GetComponent(type);
				if ((object)c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return (T)GetComponentInChildren(typeof(T));
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> found = new List<T>();
			if (includeInactive || activeInTree)
			{
				foreach (GameObject go in Subtree(includeInactive))
				{
					foreach (Component c in go.components)
					{
						T t = c as T;
						if ((object)t != null && !c.destroyed)
						{
							found.Add(t);
						}
					}
				}
			}
			return found.ToArray();
		}

		public void SampleAnimation(AnimationClip animation, float time)
		{
			animation.Sample(this, time);
		}

		public void SendMessage(string methodName) { Send(methodName, null, false, SendMessageOptions.RequireReceiver, 0); }
		public void SendMessage(string methodName, object value) { Send(methodName, value, true, SendMessageOptions.RequireReceiver, 0); }
		public void SendMessage(string methodName, SendMessageOptions options) { Send(methodName, null, false, options, 0); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, value, true, options, 0); }

		public void SendMessageUpwards(string methodName) { Send(methodName, null, false, SendMessageOptions.RequireReceiver, 1); }
		public void SendMessageUpwards(string methodName, object value) { Send(methodName, value, true, SendMessageOptions.RequireReceiver, 1); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { Send(methodName, null, false, options, 1); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { Send(methodName, value, true, options, 1); }

		public void BroadcastMessage(string methodName) { Send(methodName, null, false, SendMessageOptions.RequireReceiver, 2); }
		public void BroadcastMessage(string methodName, object parameter) { Send(methodName, parameter, true, SendMessageOptions.RequireReceiver, 2); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { Send(methodName, null, false, options, 2); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { Send(methodName, parameter, true, options, 2); }

		// mode 0: this object; 1: this object and its parents; 2: this object and all active objects below it.
		// Every script that has the method gets it; inactive objects get nothing.
		void Send(string methodName, object value, bool hasValue, SendMessageOptions options, int mode)
		{
			List<GameObject> targets;
			if (mode == 1)
			{
				targets = new List<GameObject>();
				for (Transform t = m_Transform; (object)t != null; t = t.parent)
				{
					targets.Add(t.gameObject);
				}
			}
			else
			{
				targets = mode == 2 ? Subtree(false) : new List<GameObject> { this };
			}
			bool received = false;
			foreach (GameObject go in targets)
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && !mb.destroyed && mb.Receive(methodName, value, hasValue))
					{
						received = true;
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		// An active object by name, or by a path "a/b" of names down the hierarchy ("/a/b": a is a root).
		public static GameObject Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			bool rooted = name.StartsWith("/", StringComparison.Ordinal);
			string[] parts = (rooted ? name.Substring(1) : name).Split('/');
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (go.activeInHierarchy && go.MatchesPath(parts, rooted))
				{
					return go;
				}
			}
			return null;
		}

		bool MatchesPath(string[] parts, bool rooted)
		{
			Transform t = m_Transform;
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				if ((object)t == null || t.gameObject.name != parts[i])
				{
					return false;
				}
				t = t.parent;
			}
			return !rooted || (object)t == null;
		}

		/// <summary>
		/// A tag that no object carries gives null here, and any tag string is accepted, unlike
		/// Unity, which throws a UnityException for a tag not defined in the project's tag list.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (go.activeInHierarchy && go.tag == tag)
				{
					return go;
				}
			}
			return null;
		}
	}
}
