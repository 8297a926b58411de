// Stand-in for AnimationClip (UnityEngine): an animation asset, no curves.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }
}
