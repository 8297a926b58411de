// Stand-in for MeshFilter (UnityEngine): holds the mesh; mesh gives a per-filter copy on first get.
using System;

namespace UnityEngine
{
    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        [NonSerialized] Mesh owned;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }

        public Mesh mesh
        {
            get
            {
                if (m_Mesh != null && !ReferenceEquals(m_Mesh, owned)) m_Mesh = owned = m_Mesh.Copy();
                return m_Mesh;
            }
            set => m_Mesh = owned = value;
        }
    }
}
