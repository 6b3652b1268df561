// Stand-in for UnityEngine.Debug (engine): log entries go to Engine.Log (and the console when Engine.Echo is on).
using System;

namespace UnityEngine
{
	public sealed class Debug
	{
		public static void Log(object message)
		{
			Write("Log: " + Text(message));
		}

		public static void LogWarning(object message)
		{
			Write("Warning: " + Text(message));
		}

		public static void LogError(object message)
		{
			Write("Error: " + Text(message));
		}

		// Pauses the editor; a player only notes it.
		public static void Break()
		{
			Write("Break");
		}

		internal static void LogException(Exception e)
		{
			if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}
			Write("Error: " + e);
		}

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		static void Write(string entry)
		{
			Engine.Log.Add(entry);
			if (Engine.Echo)
			{
				Console.WriteLine(entry);
			}
		}
	}
}
