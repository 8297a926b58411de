// Stand-in for SkinnedMeshRenderer (UnityEngine): renders its own shared mesh (no skinning).
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
    }
}
