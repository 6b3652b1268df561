// Stand-in for UnityEngine.AsyncOperation (engine): a background operation a coroutine can wait for.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		// Done at once unless the engine says otherwise (a level load is done the frame after it is asked for).
		internal AsyncOperation()
		{
			isDone = true;
		}

		public bool isDone { get; internal set; }
	}
}
