// Stand-in for Cursor (UnityEngine): lock state and visibility, plain state.
namespace UnityEngine;

public enum CursorLockMode { None, Locked, Confined }

public static class Cursor
{
    public static CursorLockMode lockState { get; set; }
    public static bool visible { get; set; } = true;
}
