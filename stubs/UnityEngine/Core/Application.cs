// Stand-in for Application (UnityEngine): version, paths and the log event.
using System;
using System.IO;

namespace UnityEngine;

public static class Application
{
    public delegate void LogCallback(string condition, string stackTrace, LogType type);
    public static event LogCallback logMessageReceived;

    public static string version => "1.0.0";
    public static bool isPlaying => true;
    public static string persistentDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Relay");

    internal static void Log(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
}
