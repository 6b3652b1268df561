// Stand-in for UnityEngine.AndroidJavaClass (engine): a Java class on the device stand-in (Device).
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
