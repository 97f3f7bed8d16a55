// Stand-in for UnityEngine.Application (plain .NET): a mobile player's values; folders live under the run folder.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9,
        English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Hugarian = 18, Icelandic = 19,
        Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28,
        Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37,
        Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42, Hungarian = 18,
    }

    public static class Application
    {
        public delegate void LowMemoryCallback();

        static string s_Persistent;
        static RuntimePlatform? s_Platform;

        /// <summary>Android unless UNITY_PLATFORM names another RuntimePlatform; the host may set it.</summary>
        public static RuntimePlatform platform
        {
            get
            {
                if (s_Platform == null)
                {
                    string e = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
                    s_Platform = !string.IsNullOrEmpty(e) && Enum.TryParse(e, true, out RuntimePlatform p) ? p : RuntimePlatform.Android;
                }
                return s_Platform.Value;
            }
            set { s_Platform = value; }
        }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isFocused { get; internal set; } = true;
        public static string identifier { get { return Env("UNITY_APP_IDENTIFIER", "com.company.game"); } }
        public static string version { get { return Env("UNITY_APP_VERSION", "1.0.0"); } }
        public static string productName { get { return Env("UNITY_PRODUCT_NAME", "Game"); } }
        public static string buildGUID { get { return "00000000000000000000000000000000"; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        public static string persistentDataPath
        {
            get
            {
                if (s_Persistent == null)
                {
                    string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
                    p = Path.GetFullPath(p);
                    Directory.CreateDirectory(p);
                    s_Persistent = p;
                }
                return s_Persistent;
            }
        }
        public static string dataPath { get { return Path.GetFullPath(Env("UNITY_DATA_PATH", Path.Combine(Directory.GetCurrentDirectory(), "Data"))); } }
        public static string temporaryCachePath
        {
            get { string p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; }
        }
        static string Env(string name, string def) { string v = Environment.GetEnvironmentVariable(name); return string.IsNullOrEmpty(v) ? def : v; }

        public static event LowMemoryCallback lowMemory;
        public static event Action quitting;

        public static void Quit() { Quit(0); }
        /// <summary>
        /// exitCode is ignored here; Unity passes it on as the process exit code on desktop
        /// players.
        /// </summary>
        public static void Quit(int exitCode) { EngineLoop.Quit(); }
        /// <summary>
        /// Does nothing here; Unity hands the URL to the system's default handler.
        /// </summary>
        public static void OpenURL(string url) { }

        internal static void RaiseQuitting()
        {
            Action q = quitting;
            if (q != null) { try { q(); } catch (Exception e) { Debug.LogException(e); } }
        }
    }
}
