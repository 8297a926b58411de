// Stand-in for WaitForSeconds (UnityEngine): resumes a coroutine once game time has advanced that much.
namespace UnityEngine;

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}
