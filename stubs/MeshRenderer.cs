// Stand-in for UnityEngine.MeshRenderer (engine): the renderer of a mesh.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
