// Stand-in for UnityEngine.Input (plain .NET): no keys or buttons are ever pressed; the touches are the ones the host
// feeds (SetTouches), as a touch screen reports them each frame.
using System;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        /// <summary>
        /// Keys, mouse buttons and axes always read idle here; Unity reports the real devices.
        /// </summary>
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKey(string name) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyDown(string name) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetKeyUp(string name) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
        public static bool anyKey { get { return false; } }
        public static bool anyKeyDown { get { return false; } }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        static Touch[] s_Touches = new Touch[0];
        /// <summary>The touches on the screen from now on (none to lift every finger).</summary>
        public static void SetTouches(params Touch[] touches) { s_Touches = touches ?? new Touch[0]; }
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static bool touchSupported { get { return true; } }
        public static Touch GetTouch(int index) { if (index < 0 || index >= s_Touches.Length) throw new ArgumentException("Index out of bounds."); return s_Touches[index]; }
        /// <summary>
        /// Fixed values here; Unity reads the device sensors.
        /// </summary>
        public static Vector3 acceleration { get { return new Vector3(0f, 0f, -1f); } }
        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.LandscapeLeft; } }
    }
}
