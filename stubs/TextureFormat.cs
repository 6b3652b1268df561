// Stand-in for UnityEngine.TextureFormat (engine): pixel formats of a texture.
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		ARGB32 = 5
	}
}
