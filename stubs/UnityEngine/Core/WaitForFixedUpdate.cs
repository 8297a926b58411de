// Stand-in for WaitForFixedUpdate (UnityEngine): resumes a coroutine after the next physics step.
namespace UnityEngine;

public sealed class WaitForFixedUpdate : YieldInstruction { }
