// Stand-in for UnityEngine.TextMesh (engine): a 3-D text's string and character size (nothing is drawn).
namespace UnityEngine
{
	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public float characterSize { get; set; } = 1f;
	}
}
