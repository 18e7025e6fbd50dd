// Stand-in for Unity's Application, Debug and Resources. Not the real Unity: a Windows desktop player whose folders are under
// UNITY_STANDIN_DATA (default: a folder in the system temp folder); logs go to standard output; OpenURL prints the URL.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20,
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        // Raised by every Debug call.
        public static event LogCallback logMessageReceived;

        // The data folder: persistentDataPath and dataPath; StreamingAssets and the PlayerPrefs file are inside it.
        internal static string dataFolder
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA");
                return Path.GetFullPath(string.IsNullOrWhiteSpace(env) ? Path.Combine(Path.GetTempPath(), "unity-standin-data") : env);
            }
        }

        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static string dataPath => dataFolder;
        public static string persistentDataPath => dataFolder;
        public static string streamingAssetsPath => Path.Combine(dataFolder, "StreamingAssets");
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string productName => "Velvavan";
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = -1;

        // No browser runs here: the URL (after UNITY_STANDIN_HOSTS mapping) is printed.
        public static void OpenURL(string url) => Debug.Print("OpenURL: " + HostMap.Map(url));

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var handlers = logMessageReceived;
            if (handlers == null) return;
            foreach (LogCallback h in handlers.GetInvocationList())
            {
                try { h(condition, stackTrace, type); }
                catch (Exception e) { Debug.Print("[Exception] in logMessageReceived handler: " + e); }
            }
        }
    }

    // UNITY_STANDIN_HOSTS, e.g. "portal.example=http://127.0.0.1:5080,cdn.example=http://127.0.0.1:5081": a URL whose host
    // (or host:port) is listed gets that origin, its path, query and fragment kept. Also used by UnityWebRequest.
    internal static class HostMap
    {
        internal static string Map(string url)
        {
            var env = Environment.GetEnvironmentVariable("UNITY_STANDIN_HOSTS");
            if (string.IsNullOrWhiteSpace(env) || url == null || !Uri.TryCreate(url, UriKind.Absolute, out var uri) || uri.IsFile) return url;
            foreach (var entry in env.Split(','))
            {
                int eq = entry.IndexOf('=');
                if (eq <= 0) continue;
                var host = entry.Substring(0, eq).Trim();
                if (string.Equals(host, uri.Host, StringComparison.OrdinalIgnoreCase) || string.Equals(host, uri.Authority, StringComparison.OrdinalIgnoreCase))
                    return entry.Substring(eq + 1).Trim().TrimEnd('/') + uri.PathAndQuery + uri.Fragment;
            }
            return url;
        }
    }

    public class Debug
    {
        static readonly object s_Lock = new object();

        public static bool isDebugBuild => false;
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception)
        {
            var condition = exception == null ? "Null" : exception.GetType().Name + ": " + exception.Message;
            Print("[Exception] " + exception);
            Application.RaiseLog(condition, exception?.StackTrace ?? "", LogType.Exception);
        }

        static void Write(LogType type, object message)
        {
            var text = message?.ToString() ?? "Null";
            Print("[" + type + "] " + text);
            var stack = type == LogType.Error ? new System.Diagnostics.StackTrace(2, false).ToString() : "";
            Application.RaiseLog(text, stack, type);
        }

        internal static void Print(string line) { lock (s_Lock) Console.Out.WriteLine(line); }
    }

    public sealed class Resources
    {
        // No Resources folder is built into the stand-in, so nothing is found.
        public static T Load<T>(string path) where T : Object => null;
    }
}
