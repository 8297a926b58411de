// Stand-in for AsyncOperation (UnityEngine): a scene load, done after the frame that ran it.
namespace UnityEngine;

public class AsyncOperation : YieldInstruction
{
    public bool isDone { get; internal set; }
}
