// The stand-in's own control panel (no engine counterpart): the player loop, scenes, timers and records for the host and the tests.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Engine
	{
		// Every live game object (templates too), in the order made.
		internal static readonly List<GameObject> objects = new List<GameObject>();
		// Every live script, in the order added.
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		// While above 0, new and changed objects are not woken yet (a scene or a copy being built).
		internal static int wakeSuspended;

		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<Tuple<double, int, Action>> timers = new List<Tuple<double, int, Action>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<Tuple<Action, AsyncOperation, int>> pendingScenes = new List<Tuple<Action, AsyncOperation, int>>();

		// "Log: msg", "Warning: msg", "Error: msg" (and "Break").
		public static List<string> Log { get; } = new List<string>();
		// Also print each log entry to the console.
		public static bool Echo { get; set; }
		// Names asked for by Application.LoadLevelAdditiveAsync, in order.
		public static List<string> LoadedScenes { get; } = new List<string>();
		// Addresses given to Application.OpenURL, in order.
		public static List<string> OpenedUrls { get; } = new List<string>();
		// Whether Application.Quit was called.
		public static bool QuitRequested { get; internal set; }

		public static event Action Resetting;

		// Back to a clean engine: no objects, time 0 (timeScale 1), empty records, no scenes or timers, default settings.
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
				{
					c.destroyed = true;
				}
			}
			foreach (Coroutine c in coroutines.ToArray())
			{
				c.Stop();
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			timers.Clear();
			scenes.Clear();
			pendingScenes.Clear();
			wakeSuspended = 0;
			Time.Clear();
			Log.Clear();
			LoadedScenes.Clear();
			OpenedUrls.Clear();
			QuitRequested = false;
			Application.Defaults();
			Random.Reseed();
			Input.ResetState();
			Screen.ResetState();
			PlayerPrefs.ResetState();
			Resources.ResetState();
			Device.ResetState();
			if (Resetting != null)
			{
				Resetting();
			}
		}

		// One frame of dt real seconds: input, scenes asked for, Start of new scripts, Update, coroutines, LateUpdate,
		// the objects destroyed in the frame, due timers.
		public static void Frame(float dt = 1f / 30f)
		{
			Time.Advance(dt);
			Input.BeginFrame();
			BuildPendingScenes();
			for (int pass = 0; pass < 10 && StartNewScripts(); pass++)
			{
			}
			SendToAll("Update");
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.Over)
				{
					continue;
				}
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
				{
					c.Stop();
				}
				else if (c.Ready)
				{
					c.Step();
				}
			}
			SendToAll("LateUpdate");
			Input.EndFrame();
			for (int pass = 0; pass < 10 && destroyQueue.Count > 0; pass++)
			{
				Object[] doomed = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in doomed)
				{
					Object.DestroyNow(o);
				}
			}
			RunDueTimers();
		}

		// Frames until that much real (unscaled) time has passed.
		public static void Run(float seconds, float dt = 1f / 30f)
		{
			double end = Time.realTime + seconds;
			while (Time.realTime + 1e-6 < end)
			{
				Frame(dt);
			}
		}

		// Frames until done() is true (true) or maxSeconds of real time have passed (false).
		public static bool RunUntil(Func<bool> done, float maxSeconds = 30f, float dt = 1f / 30f)
		{
			double end = Time.realTime + maxSeconds;
			while (true)
			{
				if (done())
				{
					return true;
				}
				if (Time.realTime + 1e-6 >= end)
				{
					return false;
				}
				Frame(dt);
			}
		}

		// Runs a in a later frame, once that much real time has passed.
		public static void After(float realSeconds, Action a)
		{
			timers.Add(Tuple.Create(Time.realTime + realSeconds, Time.frameCount, a));
		}

		// What Application.LoadLevelAdditiveAsync(name) builds.
		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		// Removes that very item (a destroyed object equals every other destroyed one).
		internal static void Forget<T>(List<T> list, T item) where T : class
		{
			int i = list.FindIndex(x => ReferenceEquals(x, item));
			if (i >= 0)
			{
				list.RemoveAt(i);
			}
		}

		internal static void QueueDestroy(Object obj)
		{
			if (!destroyQueue.Contains(obj))
			{
				destroyQueue.Add(obj);
			}
		}

		// A registered scene is built in the next frame; an unknown one fails at once, as a level missing from the build.
		internal static AsyncOperation QueueScene(string name)
		{
			Action build;
			if (name == null || !scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.\nTo add a level to the build settings use the menu File->Build Settings...");
				return new AsyncOperation();
			}
			AsyncOperation op = new AsyncOperation();
			op.isDone = false;
			pendingScenes.Add(Tuple.Create(build, op, Time.frameCount));
			return op;
		}

		// The whole scene is made before any of it wakes (Awake, OnEnable), as when the engine loads a level.
		static void BuildPendingScenes()
		{
			foreach (Tuple<Action, AsyncOperation, int> load in pendingScenes.ToArray())
			{
				if (load.Item3 >= Time.frameCount)
				{
					continue;
				}
				pendingScenes.Remove(load);
				wakeSuspended++;
				try
				{
					load.Item1();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				finally
				{
					wakeSuspended--;
				}
				foreach (GameObject go in objects.ToArray())
				{
					if (!go.destroyed && (object)go.transform.parent == null)
					{
						go.Refresh();
					}
				}
				load.Item2.isDone = true;
			}
		}

		static bool StartNewScripts()
		{
			bool any = false;
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.live && !mb.started && !mb.destroyed)
				{
					mb.started = true;
					any = true;
					mb.Message("Start");
				}
			}
			return any;
		}

		static void SendToAll(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.live && mb.started && !mb.destroyed)
				{
					mb.Message(message);
				}
			}
		}

		static void RunDueTimers()
		{
			List<Tuple<double, int, Action>> due = timers
				.Where(t => t.Item2 < Time.frameCount && Time.realTime + 1e-6 >= t.Item1)
				.OrderBy(t => t.Item1)
				.ToList();
			foreach (Tuple<double, int, Action> t in due)
			{
				timers.Remove(t);
				try
				{
					t.Item3();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
