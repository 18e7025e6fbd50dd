/*
 * Wraps Unity's Debug logging with a level filter and a bold tag prefix. Log, LogWarning and
 * LogError all go through DoLog. DoLog drops messages above logFilterLevel, cuts a caller file
 * path down to its bare name and sends "[<b>tag</b>] message" to the matching Debug method.
 * MakeTag builds a colored rich-text tag that callers can keep and pass as tag. The Conditional
 * variants forward to the plain ones only where their symbols are defined.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Quamelio
{
    public static class QuamelioLog
    {
        public static class LogLevel
        {
            /// <summary>
            /// Lower numbers are more severe; a message is printed only when its level is at most
            /// logFilterLevel.
            /// </summary>
            public const int Error = 1;
            public const int Warning = 2;
            public const int Log = 3;
            public const int Verbose = 4;
        }

        /// <summary>
        /// DoMakeTag and DoLog share this builder and clear it before each use, so no text carries
        /// over between calls.
        /// </summary>
        private static StringBuilder s_StringBuilder = new StringBuilder();
        /// <summary>
        /// With the default value of Log (3), Verbose (4) messages are dropped, while errors (1),
        /// warnings (2) and normal logs (3) are printed.
        /// </summary>
        public static int logFilterLevel = LogLevel.Log;
        public const string DashedLine =
            "---------------------------------------------------------------------------------";


        /// <summary>
        /// The Conditional attributes remove calls to these wrappers, argument evaluation included,
        /// unless DEVELOPMENT_BUILD or UNITY_EDITOR is defined where the call is made.
        /// </summary>
        [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
        public static void ConditionalLog(object message, UnityEngine.Object context = null, int logLevel = LogLevel.Log, [CallerFilePath] string tag = null)
        {
            Log(message, context, logLevel, tag);
        }

        [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
        public static void ConditionalLogWarning(object message, UnityEngine.Object context = null, [CallerFilePath] string tag = null)
        {
            LogWarning(message, context, tag);
        }

        [Conditional("DEVELOPMENT_BUILD"), Conditional("UNITY_EDITOR")]
        public static void ConditionalLogError(object message, UnityEngine.Object context = null, [CallerFilePath] string tag = null)
        {
            LogError(message, context, tag);
        }

        /// <summary>
        /// When tag is omitted, CallerFilePath fills it with the calling source file's path, which
        /// ProcessTag later shortens.
        /// </summary>
        public static void Log(object message, UnityEngine.Object context = null, int logLevel = LogLevel.Log, [CallerFilePath] string tag = null)
        {
            DoLog(LogType.Log, message, context, logLevel, tag);
        }

        public static void LogWarning(object message, UnityEngine.Object context = null, [CallerFilePath] string tag = null)
        {
            DoLog(LogType.Warning, message, context, LogLevel.Warning, tag);
        }

        public static void LogError(object message, UnityEngine.Object context = null, [CallerFilePath] string tag = null)
        {
            DoLog(LogType.Error, message, context, LogLevel.Error, tag);
        }

        public static string MakeTag(string color, [CallerFilePath] string tag = null)
        {
            return DoMakeTag(color, tag);
        }
        public static string MakeTag(Color color, [CallerFilePath] string tag = null)
        {
            // ToHtmlStringRGB yields six hex digits with no alpha, so red gives a tag such as
            // <color=#FF0000>FileName</color>.
            return DoMakeTag(ColorUtility.ToHtmlStringRGB(color), tag);
        }

        private static string DoMakeTag(string htmlColor, string tag)
        {
            tag = ProcessTag(tag);
            s_StringBuilder.Clear();
            s_StringBuilder.Append("<color=#").Append(htmlColor).Append(">");
            s_StringBuilder.Append(tag);
            s_StringBuilder.Append("</color>");
            return s_StringBuilder.ToString();
        }

        private static void DoLog(LogType logType, object message, UnityEngine.Object context, int logLevel, string tag)
        {
            // Filtering happens before any string building, so suppressed messages cost no
            // formatting.
            if(logLevel <= logFilterLevel)
            {
                tag = ProcessTag(tag);
                s_StringBuilder.Clear();
                s_StringBuilder.Append("[<b>").Append(tag).Append("</b>] ").Append(message);
                string finalMessage = s_StringBuilder.ToString();

                switch (logType)
                {
                    case LogType.Log:
                        UnityEngine.Debug.Log(finalMessage, context);
                        break;
                    case LogType.Warning:
                        UnityEngine.Debug.LogWarning(finalMessage, context);
                        break;
                    case LogType.Error:
                        UnityEngine.Debug.LogError(finalMessage, context);
                        break;
                    default:
                        throw new Exception("Unhandled log type " + logType);
                }
            }
        }

        private static string ProcessTag(string tag)
        {
            // Only a tag ending in .cs is trimmed: Assets/Scripts/Player.cs becomes Player. A
            // MakeTag result or any other string passes through unchanged.
            if(tag.EndsWith(".cs", StringComparison.InvariantCultureIgnoreCase))
            {
                tag = Path.GetFileNameWithoutExtension(tag);
            }

            return tag;
        }
    }
}
