// Stand-in for Unity's UnityEngine.Application, Debug, Gizmos and GUILayout: the log goes to the
// logMessageReceived handlers (and errors to the standard error); Quit ends the host's loop;
// Gizmos and Debug lines draw nothing; GUILayout keeps the labels of the last OnGUI.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>The folder of the save files; the host sets it.</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "SaveData");

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception)
                Console.Error.WriteLine(type + ": " + condition + (Environment.GetEnvironmentVariable("ENGINE_TRACE") != null ? "\n" + stackTrace : ""));
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        internal static void ResetLog()
        {
            logMessageReceived = null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Log(message?.ToString(), Environment.StackTrace, LogType.Log); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Application.Log(message?.ToString(), Environment.StackTrace, LogType.Warning); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Application.Log(message?.ToString(), Environment.StackTrace, LogType.Error); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class GUILayout
    {
        internal static readonly List<string> labels = new List<string>();

        /// <summary>The labels shown by the last OnGUI.</summary>
        public static IReadOnlyList<string> Labels { get { return labels; } }

        public static void Label(string text) { labels.Add(text); }
    }
}
