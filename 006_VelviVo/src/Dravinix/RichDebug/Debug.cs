// Logging with a colour or bold hint (rich text in the original console); here the message goes to UnityEngine.Debug as plain text.
using UnityEngine;

namespace Dravinix.RichDebug
{
    public static class Debug
    {
        public static void Log(object message) => UnityEngine.Debug.Log(message);
        public static void Log(object message, Color color, Object context = null, object tag = null) => UnityEngine.Debug.Log(message, context);
        public static void LogBold(object message) => UnityEngine.Debug.Log(message);
        public static void LogBold(object message, Color color) => UnityEngine.Debug.Log(message);
        public static void LogError(object message) => UnityEngine.Debug.LogError(message);
    }
}
