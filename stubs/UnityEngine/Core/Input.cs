// Stand-in for Input (UnityEngine): key/axis state set by the host (Input.SetKey, SetAxis).
using System.Collections.Generic;

namespace UnityEngine;

public static class Input
{
    static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
    static readonly Dictionary<KeyCode, int> down = new Dictionary<KeyCode, int>(), up = new Dictionary<KeyCode, int>();
    static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

    public static Vector3 mousePosition { get; private set; }

    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => down.ContainsKey(key);
    public static bool GetKeyUp(KeyCode key) => up.ContainsKey(key);
    /// <summary>
    /// An axis that was never set gives 0 here, while Unity throws an ArgumentException for an axis
    /// not set up in the Input Manager.
    /// </summary>
    public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;

    // Host API. A press/release is reported by GetKeyDown/GetKeyUp until the end of the next frame.
    public static void SetKey(KeyCode key, bool pressed)
    {
        if (pressed ? held.Add(key) : held.Remove(key)) (pressed ? down : up)[key] = Time.frameCount + 1;
    }
    public static void SetAxis(string axisName, float value) => axes[axisName] = value;

    internal static void EndFrame()
    {
        foreach (var d in new[] { down, up })
            foreach (var k in new List<KeyCode>(d.Keys))
                if (d[k] <= Time.frameCount) d.Remove(k);
    }

    internal static void Reset()
    {
        held.Clear(); down.Clear(); up.Clear(); axes.Clear();
        mousePosition = Vector3.zero;
    }
}
