// Stand-in for UnityEngine.QueueMode (engine): how Animation.PlayQueued queues a clip.
namespace UnityEngine
{
	public enum QueueMode
	{
		CompleteOthers = 0
	}
}
