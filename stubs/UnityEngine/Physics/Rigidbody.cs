// Stand-in for Rigidbody (UnityEngine): plain body state; no dynamics are simulated.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool freezeRotation;
        public CollisionDetectionMode collisionDetectionMode;
    }
}
