// Stand-in for UnityEngine.AndroidJavaObject (engine): static calls go to the device stand-in (Device).
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		internal readonly string className;

		internal AndroidJavaObject(string className)
		{
			this.className = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Device.Record(className, methodName, args);
			Device.Perform(methodName);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			Device.Record(className, methodName, args);
			return Device.Answer<ReturnType>(methodName);
		}
	}
}
