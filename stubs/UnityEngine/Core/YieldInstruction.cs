// Stand-in for YieldInstruction (UnityEngine): base of the values a coroutine can yield.
namespace UnityEngine;

public class YieldInstruction { }
