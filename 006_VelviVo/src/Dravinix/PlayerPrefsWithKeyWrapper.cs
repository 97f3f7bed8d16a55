// Player preferences under scoped keys: every key goes through the given key maker (e.g. prefixed with the user id); bools are stored as 1/0.
using System;

namespace Dravinix
{
    public class PlayerPrefsWithKeyWrapper
    {
        private readonly Func<string, string> _makeKey;

        public PlayerPrefsWithKeyWrapper(Func<string, string> makeKey)
        {
            // Without a key maker, keys are used unchanged.
            _makeKey = makeKey ?? (k => k);
        }

        public string GetString(string key, string defaultValue = "") => DravinixPlayerPrefs.GetString(_makeKey(key), defaultValue);
        public void SetString(string key, string value) => DravinixPlayerPrefs.SetString(_makeKey(key), value);
        public int GetInt(string key, int defaultValue = 0) => DravinixPlayerPrefs.GetInt(_makeKey(key), defaultValue);
        public void SetInt(string key, int value) => DravinixPlayerPrefs.SetInt(_makeKey(key), value);
        /// <summary>
        /// Floats go straight to UnityEngine.PlayerPrefs; the other types go through
        /// DravinixPlayerPrefs.
        /// </summary>
        public float GetFloat(string key, float defaultValue = 0f) => UnityEngine.PlayerPrefs.GetFloat(_makeKey(key), defaultValue);
        public void SetFloat(string key, float value) => UnityEngine.PlayerPrefs.SetFloat(_makeKey(key), value);
        /// <summary>
        /// Any nonzero stored int reads true. The default goes in as 1/0, so a missing key gives
        /// defaultValue.
        /// </summary>
        public bool GetBool(string key, bool defaultValue = false) => DravinixPlayerPrefs.GetInt(_makeKey(key), defaultValue ? 1 : 0) != 0;
        public void SetBool(string key, bool value) => DravinixPlayerPrefs.SetInt(_makeKey(key), value ? 1 : 0);
        public bool HasKey(string key) => DravinixPlayerPrefs.HasKey(_makeKey(key));
        public void DeleteKey(string key) => DravinixPlayerPrefs.DeleteKey(_makeKey(key));
    }
}
