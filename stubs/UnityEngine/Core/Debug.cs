// Stand-in for UnityEngine.Debug (plain .NET): writes to the console with a level prefix and raises LogWritten.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_Lock = new object();

        /// <summary>Raised for every log line: (type: Log, Warning, Error, Exception, Assert; message).</summary>
        public static event Action<string, string> LogWritten;
        /// <summary>When false nothing is written to the console (LogWritten is still raised).</summary>
        public static bool ConsoleOutput { get; set; } = true;

        public static bool isDebugBuild { get; } = Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD") == "1";

        static void Write(string type, string message)
        {
            if (ConsoleOutput)
                lock (s_Lock) Console.Out.WriteLine("[" + type + "] " + message);
            Action<string, string> h = LogWritten;
            if (h != null)
            {
                try { h(type, message); } catch (Exception) { }
            }
        }
        static string Str(object m) { return m == null ? "Null" : m.ToString(); }

        public static void Log(object message) { Write("Log", Str(message)); }
        /// <summary>
        /// The context is ignored here; Unity links the console entry to that object.
        /// </summary>
        public static void Log(object message, Object context) { Write("Log", Str(message)); }
        public static void LogFormat(string format, params object[] args) { Write("Log", string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { Write("Log", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning", Str(message)); }
        public static void LogWarning(object message, Object context) { Write("Warning", Str(message)); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning", string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { Write("Warning", string.Format(format, args)); }
        public static void LogError(object message) { Write("Error", Str(message)); }
        public static void LogError(object message, Object context) { Write("Error", Str(message)); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error", string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { Write("Error", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception", exception == null ? "Null" : exception.ToString()); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void LogAssertion(object message) { Write("Assert", Str(message)); }
        /// <summary>
        /// These checks always run here; Unity compiles Assert calls only where UNITY_ASSERTIONS is
        /// defined.
        /// </summary>
        public static void Assert(bool condition) { if (!condition) Write("Assert", "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write("Assert", Str(message)); }
        public static void Assert(bool condition, string message) { if (!condition) Write("Assert", message); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) Write("Assert", Str(message)); }
        /// <summary>
        /// These draw nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
    }
}
