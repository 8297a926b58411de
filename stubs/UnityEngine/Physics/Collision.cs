// Stand-in for Collision (UnityEngine): contact info passed to OnCollision* messages.
namespace UnityEngine
{
    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
    }
}
