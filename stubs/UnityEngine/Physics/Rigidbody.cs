// Stand-in for Rigidbody (UnityEngine): plain body state; no dynamics are simulated.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public bool freezeRotation;
        public CollisionDetectionMode collisionDetectionMode;
        public Vector3 velocity;
        public Vector3 angularVelocity;
    }
}
