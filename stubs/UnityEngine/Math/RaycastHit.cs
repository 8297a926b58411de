// Stand-in for RaycastHit (UnityEngine): result of a Physics raycast.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;

        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;

        // As Unity: the rigidbody's transform when the collider has one, else the collider's.
        public Transform transform
        {
            get
            {
                Rigidbody rb = rigidbody;
                return rb != null ? rb.transform : collider != null ? collider.transform : null;
            }
        }
    }
}
