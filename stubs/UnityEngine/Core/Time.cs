// Stand-in for Time (UnityEngine): game time advanced by EngineHost.Frame.
namespace UnityEngine;

public static class Time
{
    public static float deltaTime { get; internal set; }
    public static double timeAsDouble { get; internal set; }
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static int frameCount { get; internal set; }

    internal static void Reset()
    {
        deltaTime = 0;
        timeAsDouble = 0;
        frameCount = 0;
        fixedDeltaTime = 0.02f;
    }
}
