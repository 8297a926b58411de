// Stand-in for Application (UnityEngine): version and the log event.
namespace UnityEngine;

public static class Application
{
    public delegate void LogCallback(string condition, string stackTrace, LogType type);
    public static event LogCallback logMessageReceived;

    public static string version => "1.0.0";

    internal static void Log(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
}
