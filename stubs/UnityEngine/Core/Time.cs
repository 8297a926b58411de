// Stand-in for Time (UnityEngine): game time advanced by EngineHost.Frame.
using System.Diagnostics;

namespace UnityEngine;

public static class Time
{
    static readonly Stopwatch clock = Stopwatch.StartNew();

    public static float deltaTime { get; internal set; }
    public static double timeAsDouble { get; internal set; }
    public static float time => (float)timeAsDouble;
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static int frameCount { get; internal set; }
    public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

    internal static void Reset()
    {
        deltaTime = 0;
        timeAsDouble = 0;
        frameCount = 0;
        fixedDeltaTime = 0.02f;
    }
}
