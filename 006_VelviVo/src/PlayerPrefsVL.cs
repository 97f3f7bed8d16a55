/*
 * Static pass-through to Unity's PlayerPrefs. Each getter, setter and key operation forwards
 * directly. The only addition is bool support, which stores a bool as the integer 1 or 0 under the
 * same key.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public static class PlayerPrefsVL
{
    public static bool GetBool(string key)
    {
        // True only when the stored int is exactly 1. A missing key reads as 0 and therefore as
        // false.
        return PlayerPrefs.GetInt(key) == 1;
    }

    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public static float GetFloat(string key)
    {
        return PlayerPrefs.GetFloat(key);
    }

    public static string GetString(string key)
    {
        return PlayerPrefs.GetString(key);
    }

    public static bool GetBool(string key, bool defaultValue)
    {
        // The default is mapped to 1 or 0, so a missing key returns defaultValue. Any stored value
        // other than 1 still reads false.
        var rawValue = defaultValue ? 1 : 0;
        return PlayerPrefs.GetInt(key, rawValue) == 1;
    }

    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static float GetFloat(string key, float defaultValue)
    {
        return PlayerPrefs.GetFloat(key, defaultValue);
    }

    public static string GetString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetBool(string key, bool value)
    {
        // Writes 1 or 0, which matches what both GetBool overloads test for.
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static void Save()
    {
        // Flushes pending preference changes to storage.
        PlayerPrefs.Save();
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }
    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }
    public static void DeleteAll()
    {
        // Removes every PlayerPrefs key of the application, not only the keys written through this
        // class.
        PlayerPrefs.DeleteAll();
    }

}
