// Stand-in for UnityEngine.YieldInstruction (engine): base of what a coroutine may yield to wait.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
