// Stand-in for BoxCollider (UnityEngine): oriented box (center, size) in local space.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override bool LocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            s = size;
            return true;
        }
    }
}
