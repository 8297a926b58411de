// Stand-in for CollisionDetectionMode (UnityEngine): Rigidbody collision detection setting.
namespace UnityEngine
{
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
}
