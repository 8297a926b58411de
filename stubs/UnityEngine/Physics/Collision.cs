// Stand-in for Collision (UnityEngine): contact info passed to OnCollision* messages.
namespace UnityEngine
{
    public class Collision
    {
    }
}
