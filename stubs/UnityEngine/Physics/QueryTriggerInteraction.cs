// Stand-in for QueryTriggerInteraction (UnityEngine): whether physics queries hit triggers.
namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
}
