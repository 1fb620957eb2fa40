// Stand-in for the Unity engine (UnityEngine): Debug. Logs go to stdout, errors to stderr.
using System;

namespace UnityEngine;

public static class Debug {
    public static void Log(object message) => Console.Out.WriteLine(message);
    public static void LogFormat(string format, params object[] args) => Console.Out.WriteLine(string.Format(format, args));
    public static void LogWarning(object message) => Console.Out.WriteLine(message);
    public static void LogError(object message) => Console.Error.WriteLine(message);
    public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
}
