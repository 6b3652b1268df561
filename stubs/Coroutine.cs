// Stand-in for UnityEngine.Coroutine (engine): a running coroutine; another coroutine can yield it to wait for its end.
using System;
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		readonly IEnumerator routine;
		object waitingFor;
		double resumeAt;
		int lastStepFrame;
		internal bool finished;
		bool stopped;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}

		internal bool Over { get { return finished || stopped; } }

		// Not again in the frame it last ran; after a frame for null (or anything else), after the scaled
		// seconds for WaitForSeconds, when done for a Coroutine or an AsyncOperation.
		internal bool Ready
		{
			get
			{
				if (lastStepFrame == Time.frameCount)
				{
					return false;
				}
				if (waitingFor is WaitForSeconds)
				{
					return Time.gameTime + 1e-6 >= resumeAt;
				}
				Coroutine other = waitingFor as Coroutine;
				if (other != null)
				{
					return other.finished;
				}
				AsyncOperation op = waitingFor as AsyncOperation;
				return op == null || op.isDone;
			}
		}

		// Runs to the next yield; an exception is logged and ends the coroutine.
		internal void Step()
		{
			lastStepFrame = Time.frameCount;
			bool more;
			try
			{
				more = routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				finished = true;
				Engine.coroutines.Remove(this);
				// Those waiting for this one go on at once, as in the engine.
				foreach (Coroutine c in Engine.coroutines.ToArray())
				{
					if (!c.Over && ReferenceEquals(c.waitingFor, this))
					{
						c.Step();
					}
				}
				return;
			}
			waitingFor = routine.Current;
			WaitForSeconds wait = waitingFor as WaitForSeconds;
			if (wait != null)
			{
				resumeAt = Time.gameTime + wait.seconds;
			}
		}

		// A stopped coroutine never finishes: one that waits for it waits for ever, as in the engine.
		internal void Stop()
		{
			stopped = true;
			Engine.coroutines.Remove(this);
		}
	}
}
