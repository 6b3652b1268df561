// Stand-in for UnityEngine.KeyCode (engine): keyboard keys (Unity's values).
namespace UnityEngine
{
	public enum KeyCode
	{
		X = 120,
		Z = 122,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276
	}
}
