// Stand-in for Debug (UnityEngine): logs to the console and raises Application.logMessageReceived.
using System;

namespace UnityEngine;

public static class Debug
{
    /// <summary>
    /// Log, warning and error entries pass an empty stack trace to logMessageReceived here, while
    /// Unity by default passes the script stack trace.
    /// </summary>
    public static void Log(object message, Object context = null) => Write(message?.ToString() ?? "Null", "", LogType.Log);
    public static void LogWarning(object message, Object context = null) => Write(message?.ToString() ?? "Null", "", LogType.Warning);
    public static void LogError(object message, Object context = null) => Write(message?.ToString() ?? "Null", "", LogType.Error);
    public static void LogException(Exception exception, Object context = null)
        => Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);

    static void Write(string condition, string stackTrace, LogType type)
    {
        string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "WARNING: " : type == LogType.Error ? "ERROR: " : "EXCEPTION: ";
        Console.WriteLine(prefix + condition + (stackTrace.Length > 0 ? "\n" + stackTrace : ""));
        Application.Log(condition, stackTrace, type);
    }
}
