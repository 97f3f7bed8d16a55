// Stand-in for UnityEngine.PlayerPrefs (plain .NET): kept in PlayerPrefs.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception { public PlayerPrefsException(string error) : base(error) { } }

    public class PlayerPrefs
    {
        static readonly object s_Lock = new object();
        static Dictionary<string, object> s_Values;
        static string s_File;
        static bool s_Dirty, s_HookedExit;

        static Dictionary<string, object> Values()
        {
            string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            if (s_Values != null && s_File == file) return s_Values;
            s_File = file;
            s_Values = new Dictionary<string, object>();
            if (!s_HookedExit) { s_HookedExit = true; AppDomain.CurrentDomain.ProcessExit += (a, b) => Save(); }
            if (!File.Exists(file)) return s_Values;
            try
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    JsonElement e = p.Value;
                    string t = e.GetProperty("t").GetString();
                    JsonElement v = e.GetProperty("v");
                    if (t == "i") s_Values[p.Name] = v.GetInt32();
                    else if (t == "f") s_Values[p.Name] = v.GetSingle();
                    else s_Values[p.Name] = v.GetString();
                }
            }
            catch (Exception ex) { Debug.LogWarning("PlayerPrefs: could not read " + file + ": " + ex.Message); }
            return s_Values;
        }

        static void Set(string key, object value) { lock (s_Lock) { Values()[key] = value; s_Dirty = true; } }
        static bool TryGet(string key, out object value) { lock (s_Lock) return Values().TryGetValue(key ?? "", out value); }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return TryGet(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return TryGet(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return TryGet(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return TryGet(key, out _); }
        public static void DeleteKey(string key) { lock (s_Lock) { if (Values().Remove(key ?? "")) s_Dirty = true; } }
        public static void DeleteAll() { lock (s_Lock) { Values().Clear(); s_Dirty = true; } }

        public static void Save()
        {
            lock (s_Lock)
            {
                if (!s_Dirty || s_Values == null) return;
                try
                {
                    using MemoryStream ms = new MemoryStream();
                    using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
                    {
                        w.WriteStartObject();
                        foreach (KeyValuePair<string, object> kv in s_Values)
                        {
                            w.WriteStartObject(kv.Key);
                            if (kv.Value is int i) { w.WriteString("t", "i"); w.WriteNumber("v", i); }
                            else if (kv.Value is float f) { w.WriteString("t", "f"); w.WriteNumber("v", f); }
                            else { w.WriteString("t", "s"); w.WriteString("v", (string)kv.Value); }
                            w.WriteEndObject();
                        }
                        w.WriteEndObject();
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(s_File));
                    File.WriteAllBytes(s_File, ms.ToArray());
                    s_Dirty = false;
                }
                catch (Exception ex) { Debug.LogWarning("PlayerPrefs: could not write " + s_File + ": " + ex.Message); }
            }
        }
    }
}
