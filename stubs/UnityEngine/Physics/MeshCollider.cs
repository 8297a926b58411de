// Stand-in for MeshCollider (UnityEngine): uses the mesh's local bounds box (or the MeshFilter's mesh).
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override bool LocalBox(out Vector3 c, out Vector3 s)
        {
            Mesh m = sharedMesh;
            if (m == null)
            {
                MeshFilter f = GetComponent<MeshFilter>();
                m = f != null ? f.sharedMesh : null;
            }
            c = s = Vector3.zero;
            if (m == null) return false;
            Bounds b = m.bounds;
            c = b.center;
            s = b.size;
            return true;
        }
    }
}
