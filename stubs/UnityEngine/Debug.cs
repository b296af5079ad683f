// Stand-in for UnityEngine.Debug and Application (Unity is not on this machine): logs go to the console and
// to Application.logMessageReceived; the platform is Android; persistentDataPath comes from a setting.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum StackTraceLogType { None, ScriptOnly, Full }
    public enum RuntimePlatform { Android = 11 }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            string trace = message is Exception ex ? ex.StackTrace ?? "" : "";
            if (Application.logToConsole) System.Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, trace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>Stand-in only: whether Debug output is echoed to the console (the host turns it on).</summary>
        public static bool logToConsole;

        /// <summary>Stand-in only: what Quit() calls (the host ends its loop).</summary>
        public static Action quitHandler;

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string identifier { get { return "com.policepatrol2"; } }
        public static string version { get { return "1.0"; } }

        /// <summary>The folder of saved data: the setting UNITY_PERSISTENT_DATA_PATH, else ./userdata.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "userdata");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void SetStackTraceLogType(LogType type, StackTraceLogType stackType) { }
        public static void OpenURL(string url) { System.Console.WriteLine("OpenURL: " + url); }

        public static void Quit()
        {
            PlayerPrefs.Save();
            System.Console.WriteLine("Application.Quit");
            quitHandler?.Invoke();
        }

        internal static void RaiseLog(string text, string trace, LogType type) { logMessageReceived?.Invoke(text, trace, type); }
    }
}
