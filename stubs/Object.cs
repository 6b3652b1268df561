// Stand-in for UnityEngine.Object (engine): base of everything the engine owns: names, ids, null-on-destroy, Destroy, Instantiate, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceID;
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		int m_InstanceID = ++nextInstanceID;
		string m_Name = "";
		internal bool destroyed;

		// A component's name is its game object's name.
		public string name
		{
			get
			{
				Component c = this as Component;
				if (c != null)
				{
					return (object)c.gameObject != null ? c.gameObject.name : m_Name;
				}
				return m_Name;
			}
			set
			{
				Component c = this as Component;
				if (c != null && (object)c.gameObject != null)
				{
					c.gameObject.name = value;
				}
				else
				{
					m_Name = value;
				}
			}
		}

		public int GetInstanceID()
		{
			return m_InstanceID;
		}

		public override bool Equals(object o)
		{
			return CompareBaseObjects(this, o as Object);
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		public override string ToString()
		{
			return destroyed ? "null" : name + " (" + GetType().FullName + ")";
		}

		static bool IsNull(Object o)
		{
			return (object)o == null || o.destroyed;
		}

		// A destroyed object equals null, as the engine's null checks expect.
		static bool CompareBaseObjects(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator ==(Object x, Object y)
		{
			return CompareBaseObjects(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !CompareBaseObjects(x, y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj)
		{
			if (!IsNull(obj))
			{
				Engine.QueueDestroy(obj);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
			{
				DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component c = obj as Component;
			if ((object)c == null)
			{
				obj.destroyed = true;
				return;
			}
			if (c is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				mb.Disable();
				mb.StopAllCoroutines();
				if (mb.awoken)
				{
					mb.Message("OnDestroy");
				}
				Engine.Forget(Engine.behaviours, mb);
			}
			if ((object)c.gameObject != null)
			{
				Engine.Forget(c.gameObject.components, c);
			}
			c.destroyed = true;
		}

		// The object and all below it: OnDisable, then OnDestroy, then gone (equal to null).
		static void DestroyGameObject(GameObject root)
		{
			List<GameObject> tree = root.Subtree(true);
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null)
					{
						mb.Disable();
					}
				}
			}
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && !mb.destroyed)
					{
						mb.StopAllCoroutines();
						if (mb.awoken)
						{
							mb.Message("OnDestroy");
						}
					}
				}
			}
			root.transform.Detach();
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null)
					{
						mb.StopAllCoroutines();
						Engine.Forget(Engine.behaviours, mb);
					}
					c.destroyed = true;
				}
				Engine.Forget(Engine.objects, go);
				go.destroyed = true;
			}
		}

		public static Object Instantiate(Object original)
		{
			GameObject source = SourceObject(original);
			return (object)source == null ? CopyAsset(original) : Clone(original, source, source.transform.position, source.transform.rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = SourceObject(original);
			return (object)source == null ? CopyAsset(original) : Clone(original, source, position, rotation);
		}

		// The game object to copy (a component's own), or null for a plain asset (clip, texture, ...).
		static GameObject SourceObject(Object original)
		{
			if (IsNull(original))
			{
				throw new ArgumentException("The thing you want to instantiate is null.");
			}
			Component c = original as Component;
			return (object)c != null ? c.gameObject : original as GameObject;
		}

		static Object CopyAsset(Object original)
		{
			// Only a shallow copy: reference fields stay shared with the original. A copied
			// Material shares its colour and offset dictionaries, so SetColor on one changes both,
			// unlike Unity, where an instantiated material is independent.
			Object copy = (Object)memberwiseClone.Invoke(original, null);
			copy.m_InstanceID = ++nextInstanceID;
			copy.m_Name = original.m_Name + "(Clone)";
			return copy;
		}

		// The game object is copied with its children and components, the copy's references into the copied tree
		// pointing at the copies; the copy is put in the scene as a root and woken.
		static Object Clone(Object original, GameObject source, Vector3 position, Quaternion rotation)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> sources = new List<Component>();
			GameObject root;
			Engine.wakeSuspended++;
			try
			{
				root = CloneObject(source, null, map, sources);
				foreach (Component src in sources)
				{
					CopyFields(src, (Component)map[src], map);
				}
				root.name = source.name + "(Clone)";
				root.transform.localScale = source.transform.localScale;
				root.transform.position = position;
				root.transform.rotation = rotation;
			}
			finally
			{
				Engine.wakeSuspended--;
			}
			root.Refresh();
			return original is Component ? (Object)map[original] : root;
		}

		static GameObject CloneObject(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> sources)
		{
			GameObject go = new GameObject(src.name);
			go.CopySettings(src);
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.CopyLocal(src.transform, parent);
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed)
				{
					continue;
				}
				Component copy = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
				map[c] = copy;
				sources.Add(c);
			}
			for (int i = 0; i < src.transform.childCount; i++)
			{
				CloneObject(src.transform.GetChild(i).gameObject, go.transform, map, sources);
			}
			return go;
		}

		// The engine's own components keep all their state; the game's scripts keep what the engine serializes
		// (public fields of serializable types: values, objects, arrays and lists of them, [Serializable] classes).
		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			bool engineType = IsEngineType(src.GetType());
			Behaviour b = src as Behaviour;
			if ((object)b != null)
			{
				((Behaviour)dst).m_Enabled = b.m_Enabled;
			}
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engineType || IsSerialized(f))
					{
						f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
					}
				}
			}
			MonoBehaviour mb = dst as MonoBehaviour;
			if ((object)mb != null)
			{
				FillSerializedNulls(mb, mb.GetType(), 0);
			}
		}

		static bool IsEngineType(Type t)
		{
			return t.Assembly == typeof(Object).Assembly;
		}

		static object CloneValue(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null)
			{
				return null;
			}
			object mapped;
			if (value is Object)
			{
				return map.TryGetValue(value, out mapped) ? mapped : value;
			}
			Type t = value.GetType();
			if (t.IsValueType || value is string || value is Delegate || depth > 7)
			{
				return value;
			}
			// Shared references survive the copy here: two fields holding one [Serializable]
			// object still share one copy. Unity's serializer, without SerializeReference, gives
			// each field its own copy.
			if (map.TryGetValue(value, out mapped))
			{
				return mapped;
			}
			Array array = value as Array;
			if (array != null && array.Rank == 1)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				map[value] = copy;
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
				}
				return copy;
			}
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
			{
				object copy = Activator.CreateInstance(t);
				map[value] = copy;
				IList list = copy as IList;
				if (list != null)
				{
					foreach (object item in (IList)value)
					{
						list.Add(CloneValue(item, map, depth + 1));
					}
				}
				else
				{
					foreach (DictionaryEntry e in (IDictionary)value)
					{
						((IDictionary)copy)[CloneValue(e.Key, map, depth + 1)] = CloneValue(e.Value, map, depth + 1);
					}
				}
				return copy;
			}
			if (IsEngineType(t) || IsSerializableClass(t))
			{
				// Every field is carried over, private ones too. Unity rebuilds a [Serializable]
				// object from its serialized fields only, so its non-serialized fields come back
				// at their initial values.
				object copy = memberwiseClone.Invoke(value, null);
				map[value] = copy;
				for (Type s = t; s != null && s != typeof(object); s = s.BaseType)
				{
					foreach (FieldInfo f in s.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						f.SetValue(copy, CloneValue(f.GetValue(value), map, depth + 1));
					}
				}
				return copy;
			}
			return value;
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t)
				&& !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly
				&& !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);
		}

		static bool IsSerialized(FieldInfo f)
		{
			// Only public fields count here. Unity also serializes private fields marked
			// [SerializeField] and copies them on Instantiate, but this stub leaves them at their
			// initial values in the copy.
			return f.IsPublic && !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializableType(f.FieldType, true);
		}

		static bool IsSerializableType(Type t, bool collections)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsValueType && IsEngineType(t)))
			{
				return true;
			}
			if (t.IsArray)
			{
				return collections && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return collections && IsSerializableType(t.GetGenericArguments()[0], false);
			}
			return IsSerializableClass(t);
		}

		// The engine's serializer leaves no null strings, arrays, lists or [Serializable] objects in a script's
		// serialized fields: they come out empty (as a script added with AddComponent or copied with Instantiate).
		internal static void FillSerializedNulls(object target, Type type, int depth)
		{
			if (depth > 7)
			{
				return;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f))
					{
						continue;
					}
					Type ft = f.FieldType;
					object value = f.GetValue(target);
					if (value != null || typeof(Object).IsAssignableFrom(ft))
					{
						if (value != null && !ft.IsValueType && IsSerializableClass(ft))
						{
							FillSerializedNulls(value, value.GetType(), depth + 1);
						}
						continue;
					}
					if (ft == typeof(string))
					{
						value = "";
					}
					else if (ft.IsArray)
					{
						value = Array.CreateInstance(ft.GetElementType(), 0);
					}
					else if (ft.GetConstructor(Type.EmptyTypes) != null)
					{
						value = Activator.CreateInstance(ft);
						if (IsSerializableClass(ft))
						{
							FillSerializedNulls(value, ft, depth + 1);
						}
					}
					f.SetValue(target, value);
				}
			}
		}

		// The first live component of that type on an active object, or an active game object.
		public static Object FindObjectOfType(Type type)
		{
			Object[] found = Find(type, true);
			return found.Length > 0 ? found[0] : null;
		}

		// An array of exactly that element type (so `as ParticleSystem[]` works): all on active objects.
		public static Object[] FindObjectsOfType(Type type)
		{
			return Find(type, false);
		}

		static Object[] Find(Type type, bool firstOnly)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go.components)
				{
					if (!c.destroyed && type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
				if (firstOnly && found.Count > 0)
				{
					break;
				}
			}
			Type element = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
			Object[] result = (Object[])Array.CreateInstance(element, found.Count);
			found.CopyTo(result);
			return result;
		}
	}
}
