// Stand-in for LogType (UnityEngine): kinds of log messages.
namespace UnityEngine;

public enum LogType { Error, Assert, Warning, Log, Exception }
