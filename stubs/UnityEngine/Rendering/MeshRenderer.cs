// Stand-in for MeshRenderer (UnityEngine): renders the MeshFilter's mesh.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
        internal override Vector3[] WorldPoints()
        {
            MeshFilter f = GetComponent<MeshFilter>();
            return MeshCorners(f != null ? f.sharedMesh : null);
        }
    }
}
