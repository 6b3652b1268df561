// Stand-in for UnityEngine.Input (engine): touches, mouse and keys, set by the host or a test for the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Input
	{
		private static Touch[] touchList = new Touch[0];
		private static Vector3 mousePos;
		private static bool mouseDown;
		private static bool mouseUp;
		private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		// Queued for the next frame.
		private static Touch[] queuedTouches;
		private static bool mouseQueued;
		private static Vector3 queuedMousePos;
		private static bool queuedMouseDown;
		private static readonly Dictionary<KeyCode, bool> queuedKeys = new Dictionary<KeyCode, bool>();

		/// <summary>
		/// The touches of the next frame. Touches not set again stay on the screen as Stationary;
		/// Ended and Canceled ones leave after their frame. SetTouches() with none lifts every finger.
		/// Unless SetMouse is called for that frame, the mouse follows the first touch (as on a device).
		/// </summary>
		public static void SetTouches(params Touch[] touches)
		{
			queuedTouches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
		}

		/// <summary>The mouse position and left button of the next frame.</summary>
		public static void SetMouse(Vector3 position, bool button0Down)
		{
			mouseQueued = true;
			queuedMousePos = position;
			queuedMouseDown = button0Down;
		}

		/// <summary>Holds (true) or releases (false) a key from the next frame on.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			queuedKeys[key] = down;
		}

		public static int touchCount
		{
			get { return touchList.Length; }
		}

		public static Touch[] touches
		{
			get { return (Touch[])touchList.Clone(); }
		}

		public static Touch GetTouch(int index)
		{
			return touchList[index];
		}

		public static Vector3 mousePosition
		{
			get { return mousePos; }
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && mouseDown;
		}

		/// <summary>True in the frame the button went from down to up.</summary>
		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && mouseUp;
		}

		public static bool GetKey(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		internal static void BeginFrame()
		{
			bool wasDown = mouseDown;
			if (queuedTouches != null)
			{
				touchList = queuedTouches;
				queuedTouches = null;
			}
			if (mouseQueued)
			{
				mousePos = queuedMousePos;
				mouseDown = queuedMouseDown;
				mouseQueued = false;
			}
			else if (touchList.Length > 0)
			{
				Touch first = touchList[0];
				mousePos = first.position;
				mouseDown = first.phase != TouchPhase.Ended && first.phase != TouchPhase.Canceled;
			}
			mouseUp = wasDown && !mouseDown;
			foreach (KeyValuePair<KeyCode, bool> key in queuedKeys)
			{
				if (key.Value)
				{
					keysDown.Add(key.Key);
				}
				else
				{
					keysDown.Remove(key.Key);
				}
			}
			queuedKeys.Clear();
		}

		internal static void EndFrame()
		{
			mouseUp = false;
			List<Touch> held = new List<Touch>();
			foreach (Touch t in touchList)
			{
				if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
				{
					held.Add(new Touch(t.fingerId, t.position, TouchPhase.Stationary));
				}
			}
			touchList = held.ToArray();
		}

		internal static void ResetState()
		{
			touchList = new Touch[0];
			mousePos = Vector3.zero;
			mouseDown = false;
			mouseUp = false;
			keysDown.Clear();
			queuedTouches = null;
			mouseQueued = false;
			queuedKeys.Clear();
		}
	}
}
