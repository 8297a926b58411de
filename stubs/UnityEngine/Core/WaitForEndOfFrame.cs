// Stand-in for WaitForEndOfFrame (UnityEngine): resumes a coroutine at the end of the frame.
namespace UnityEngine;

public sealed class WaitForEndOfFrame : YieldInstruction { }
