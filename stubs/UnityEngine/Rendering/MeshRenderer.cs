// Stand-in for MeshRenderer (UnityEngine): renders the MeshFilter's mesh.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
