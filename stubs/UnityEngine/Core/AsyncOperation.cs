// Stand-in for AsyncOperation (UnityEngine): progress of a scene load, done after the frame that ran it.
namespace UnityEngine;

public class AsyncOperation : YieldInstruction
{
    public bool isDone { get; internal set; }
    public float progress => isDone ? 1f : 0f;
}
