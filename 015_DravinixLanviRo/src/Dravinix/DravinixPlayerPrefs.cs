// The game's player-preferences access: the same keys and values as UnityEngine.PlayerPrefs.
namespace Dravinix
{
    /// <summary>
    /// Every member forwards to UnityEngine.PlayerPrefs with the same key and default, so values
    /// set here and values set through PlayerPrefs directly are the same entries.
    /// </summary>
    public static class DravinixPlayerPrefs
    {
        public static string GetString(string key, string defaultValue = "") => UnityEngine.PlayerPrefs.GetString(key, defaultValue);
        public static void SetString(string key, string value) => UnityEngine.PlayerPrefs.SetString(key, value);
        public static int GetInt(string key, int defaultValue = 0) => UnityEngine.PlayerPrefs.GetInt(key, defaultValue);
        public static void SetInt(string key, int value) => UnityEngine.PlayerPrefs.SetInt(key, value);
        public static bool HasKey(string key) => UnityEngine.PlayerPrefs.HasKey(key);
        public static void DeleteKey(string key) => UnityEngine.PlayerPrefs.DeleteKey(key);
        public static void Save() => UnityEngine.PlayerPrefs.Save();
    }
}
