// The game's logging front: forwards to UnityEngine.Debug.
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// Every call goes straight to UnityEngine.Debug; the format methods follow string.Format
    /// rules.
    /// </summary>
    public static class Debugger
    {
        public static void Log(object message) => Debug.Log(message);
        public static void LogFormat(string format, params object[] args) => Debug.LogFormat(format, args);
        public static void LogWarning(object message) => Debug.LogWarning(message);
        public static void LogError(object message) => Debug.LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => Debug.LogErrorFormat(format, args);
    }
}
