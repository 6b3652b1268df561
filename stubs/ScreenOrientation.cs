// Stand-in for UnityEngine.ScreenOrientation (engine): the device's screen orientation.
namespace UnityEngine
{
	public enum ScreenOrientation
	{
		LandscapeLeft = 3,
		LandscapeRight = 4
	}
}
