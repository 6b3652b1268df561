// Stand-in for UnityEngine.MonoBehaviour (engine): base of the game's scripts: engine messages by name, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		internal bool awoken;
		internal bool started;
		internal bool live;

		// Awake the first time the object is active in the scene; OnEnable/OnDisable as (active and enabled) changes;
		// coroutines stop when the object is no longer active.
		internal void Refresh()
		{
			if (destroyed || Engine.wakeSuspended > 0 || (object)gameObject == null)
			{
				return;
			}
			if (!awoken && gameObject.activeInHierarchy)
			{
				awoken = true;
				Message("Awake");
			}
			if (destroyed)
			{
				return;
			}
			bool active = gameObject.activeInHierarchy;
			if (awoken && active && enabled && !live)
			{
				live = true;
				Message("OnEnable");
			}
			else if (live && !(active && enabled))
			{
				Disable();
			}
			if (!active)
			{
				StopAllCoroutines();
			}
		}

		internal void Disable()
		{
			if (live)
			{
				live = false;
				Message("OnDisable");
			}
		}

		// The script's own methods of that name (any access, no or one parameter), most derived first.
		static MethodInfo[] Methods(Type type, string name)
		{
			lock (methodCache)
			{
				Dictionary<string, MethodInfo[]> byName;
				if (!methodCache.TryGetValue(type, out byName))
				{
					byName = new Dictionary<string, MethodInfo[]>();
					methodCache[type] = byName;
				}
				MethodInfo[] found;
				if (!byName.TryGetValue(name, out found))
				{
					List<MethodInfo> list = new List<MethodInfo>();
					for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					{
						foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
							{
								list.Add(m);
							}
						}
					}
					found = list.ToArray();
					byName[name] = found;
				}
				return found;
			}
		}

		// An engine message without argument (Awake, Start, Update, ...), if the script has it.
		internal void Message(string name)
		{
			foreach (MethodInfo m in Methods(GetType(), name))
			{
				if (m.GetParameters().Length == 0)
				{
					Call(m, null);
					return;
				}
			}
		}

		// A message sent by name; false when the script has no such method.
		internal bool Receive(string name, object value, bool hasValue)
		{
			object[] args;
			MethodInfo m = Pick(name, value, hasValue, out args);
			if (m != null)
			{
				Call(m, args);
			}
			return m != null || Methods(GetType(), name).Length > 0;
		}

		// With a value: a one-parameter method that takes it, else a method without parameters.
		MethodInfo Pick(string name, object value, bool hasValue, out object[] args)
		{
			MethodInfo[] methods = Methods(GetType(), name);
			args = null;
			if (hasValue)
			{
				foreach (MethodInfo m in methods)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && !ps[0].ParameterType.IsByRef && (value == null || ps[0].ParameterType.IsInstanceOfType(value)))
					{
						args = new object[] { value };
						return m;
					}
				}
			}
			foreach (MethodInfo m in methods)
			{
				if (m.GetParameters().Length == 0)
				{
					return m;
				}
			}
			if (methods.Length > 0)
			{
				Type p = methods[0].GetParameters()[0].ParameterType;
				Debug.LogError("Failed to call function " + name + " of class " + GetType().Name + "\n" + (hasValue
					? "Calling function " + name + " with a parameter of type " + (value == null ? "null" : value.GetType().Name) + " but the function requires " + p.Name + "."
					: "Calling function " + name + " with no parameters but the function requires 1."));
			}
			return null;
		}

		// An exception is logged and ends the call; a method that returns an IEnumerator runs as a coroutine.
		object Call(MethodInfo m, object[] args)
		{
			object result;
			try
			{
				result = m.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e);
				return null;
			}
			IEnumerator routine = result as IEnumerator;
			if (routine != null)
			{
				StartCoroutine(routine);
			}
			return result;
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartRoutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartNamed(methodName, null, false);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			return StartNamed(methodName, value, true);
		}

		Coroutine StartNamed(string methodName, object value, bool hasValue)
		{
			object[] args;
			MethodInfo m = Pick(methodName, value, hasValue, out args);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine;
			try
			{
				routine = (IEnumerator)m.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e);
				return null;
			}
			return StartRoutine(routine, methodName);
		}

		// Runs at once to the first yield; then each frame after Update, when what it waits for is over.
		Coroutine StartRoutine(IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			if (destroyed || (object)gameObject == null || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine, methodName);
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}

		// Stops the coroutines of this script started by that name.
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Engine.coroutines.ToArray())
			{
				if (ReferenceEquals(c.owner, this) && c.methodName == methodName)
				{
					c.Stop();
				}
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Engine.coroutines.ToArray())
			{
				if (ReferenceEquals(c.owner, this))
				{
					c.Stop();
				}
			}
		}
	}
}
