// Stand-in for UnityEngine.Touch (engine): one finger on the screen, as Input reports it.
namespace UnityEngine
{
	public struct Touch
	{
		private int m_FingerId;
		private Vector2 m_Position;
		private TouchPhase m_Phase;

		/// <summary>A touch for Input.SetTouches (the host's or a test's input).</summary>
		public Touch(int fingerId, Vector2 position, TouchPhase phase)
		{
			m_FingerId = fingerId;
			m_Position = position;
			m_Phase = phase;
		}

		public int fingerId { get { return m_FingerId; } }
		public Vector2 position { get { return m_Position; } }
		public TouchPhase phase { get { return m_Phase; } }
	}
}
