// Stand-in for CombineInstance (UnityEngine): one mesh/submesh and its matrix for Mesh.CombineMeshes.
namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }
}
