/*
 * Holds a string-to-string translation table and resolves keys against it, falling back to the key
 * itself when no entry exists. Entries come from three sources: JSON or a dictionary, which merge
 * into the current table; a binary blob, which replaces it; or AddKV, one pair at a time. Every
 * GetValue overload with arguments formats the resolved text and then turns each literal
 * backslash-n pair into a real newline. Generic overloads format through ZString, and object
 * overloads format through string.Format.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.IO;
using Cysharp.Text;

namespace Dravinix
{
    public class I18N
    {
        /// <summary>
        /// Shared by every lookup and loader. The binary LoadLanguage swaps in a new instance
        /// rather than clearing this one.
        /// </summary>
        private IDictionary<string, string> _languageDict = new Dictionary<string, string>();

        /// <summary>
        /// Evaluated on each access, so a collection obtained before a binary load still reflects
        /// the dictionary that was replaced.
        /// </summary>
        public ICollection<string> AllKeys => _languageDict.Keys;

        /// <summary>
        /// Unlike the overloads with arguments, this returns the found text unformatted, so braces
        /// and backslash-n pairs stay as stored.
        /// </summary>
        public string GetValue(string key)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;

            string value;
            if (_languageDict.TryGetValue(key, out value))
            {
                return value;
            }
            // the string is not using a file's translation
            return key;
        }

        /// <summary>
        /// A missing key is itself used as the format string, so GetValue("Score {0}", 7) yields
        /// "Score 7" when no entry is loaded.
        /// </summary>
        public string GetValue<T1>(string key, T1 arg1)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;

            string value;
            if (_languageDict.TryGetValue(key, out value))
            {
                return FormatValue(value, arg1);
            }
            // the string is not using a file's translation
            return FormatValue(key, arg1);
        }

        public string GetValue<T1, T2>(string key, T1 arg1, T2 arg2)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;

            string value;
            if (_languageDict.TryGetValue(key, out value))
            {
                return FormatValue(value, arg1, arg2);
            }
            // the string is not using a file's translation
            return FormatValue(key, arg1, arg2);
        }

        public string GetValue<T1, T2, T3>(string key, T1 arg1, T2 arg2, T3 arg3)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;

            string value;
            if (_languageDict.TryGetValue(key, out value))
            {
                return FormatValue(value, arg1, arg2, arg3);
            }
            // the string is not using a file's translation
            return FormatValue(key, arg1, arg2, arg3);
        }

        public string GetValue<T1, T2, T3, T4>(string key, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;

            string value;
            if (_languageDict.TryGetValue(key, out value))
            {
                return FormatValue(value, arg1, arg2, arg3, arg4);
            }
            // the string is not using a file's translation
            return FormatValue(key, arg1, arg2, arg3, arg4);
        }

        /// <summary>
        /// When the arguments are statically typed as object, C# prefers these non-generic
        /// overloads over the equally matching generic ones, so formatting goes through
        /// string.Format.
        /// </summary>
        public string GetValue(string key, object arg0)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;

            if (_languageDict.TryGetValue(key, out var value))
            {
                return FormatValue(value, arg0);
            }
            // the string is not using a file's translation
            return FormatValue(key, arg0);
        }

        public string GetValue(string key, object arg0, object arg1)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;

            if (_languageDict.TryGetValue(key, out var value))
            {
                return FormatValue(value, arg0, arg1);
            }
            // the string is not using a file's translation
            return FormatValue(key, arg0, arg1);
        }

        public string GetValue(string key, object arg0, object arg1, object arg2)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;

            if (_languageDict.TryGetValue(key, out var value))
            {
                return FormatValue(value, arg0, arg1, arg2);
            }
            // the string is not using a file's translation
            return FormatValue(key, arg0, arg1, arg2);
        }

        /// <summary>
        /// Reached for five or more arguments or an explicit array. An empty array skips formatting
        /// entirely.
        /// </summary>
        public string GetValue(string key, params object[] values)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;

            string value;
            if (_languageDict.TryGetValue(key, out value))
            {
                return FormatValue(value, values);
            }
            // the string is not using a file's translation
            return FormatValue(key, values);
        }

        private string FormatValue<T1>(string str, T1 arg1)
        {
            str = Cysharp.Text.ZString.Format<T1>(str, arg1);
            // Runs after formatting, so a backslash-n pair coming from an argument is also turned
            // into a newline.
            return str.Replace(@"\n", "\n");
        }

        private string FormatValue<T1, T2>(string str, T1 arg1, T2 arg2)
        {
            str = ZString.Format<T1, T2>(str, arg1, arg2);
            return str.Replace(@"\n", "\n");
        }

        private string FormatValue<T1, T2, T3>(string str, T1 arg1, T2 arg2, T3 arg3)
        {
            str = ZString.Format<T1, T2, T3>(str, arg1, arg2, arg3);
            return str.Replace(@"\n", "\n");
        }

        private string FormatValue<T1, T2, T3, T4>(string str, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            str = ZString.Format<T1, T2, T3, T4>(str, arg1, arg2, arg3, arg4);
            return str.Replace(@"\n", "\n");
        }

        private string FormatValue(string str, object arg0)
        {
            str = string.Format(str, arg0);
            return str.Replace(@"\n", "\n");
        }

        private string FormatValue(string str, object arg0, object arg1)
        {
            str = string.Format(str, arg0, arg1);
            return str.Replace(@"\n", "\n");
        }

        private string FormatValue(string str, object arg0, object arg1, object arg2)
        {
            str = string.Format(str, arg0, arg1, arg2);
            return str.Replace(@"\n", "\n");
        }

        private string FormatValue(string str, params object[] values)
        {
            // Skipping string.Format when there are no arguments keeps text like "{0}" literal,
            // instead of throwing FormatException for the missing argument.
            if (values.Length != 0)
                str = string.Format(str, values);

            return str.Replace(@"\n", "\n");
        }

        /// <summary>
        /// Merges into the current table: new keys are added, existing keys are overwritten, and
        /// keys absent from the JSON are kept.
        /// </summary>
        public void LoadLanguage(string json)
        {
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
            // A JSON literal null deserializes to null, and the table is then left untouched.
            if (dict == null)
                return;

            foreach (var pair in dict)
            {
                _languageDict[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// Expects an Int32 count followed by that many key/value pairs, each string
        /// length-prefixed as BinaryReader.ReadString reads it.
        /// </summary>
        public void LoadLanguage(byte[] bytes)
        {
            using (MemoryStream stream = new MemoryStream(bytes))
            using (BinaryReader br = new BinaryReader(stream))
            {
                int length = br.ReadInt32();
                // The table is replaced before reading, so a duplicate key makes Add throw and
                // leaves only the pairs read so far. A negative count throws here, before the old
                // table is replaced.
                _languageDict = new Dictionary<string, string>(length);
                for (int i = 0; i < length; i++)
                {
                    var key = br.ReadString();
                    var value = br.ReadString();
                    _languageDict.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Overwrites any existing entry for the same key.
        /// </summary>
        public void AddKV(string key, string value)
        {
            _languageDict[key] = value;
        }

        public void LoadLanguage(IDictionary<string, string> dict)
        {
            foreach (var pair in dict)
            {
                _languageDict[pair.Key] = pair.Value;
            }
        }

        public bool ContainsKey(string key)
        {
            return _languageDict.ContainsKey(key);
        }

        /// <summary>
        /// Stricter than ContainsKey and GetValue: a key mapped to an empty or whitespace-only
        /// value reports false, though value is still set to that text.
        /// </summary>
        public bool TryGetValue(string key, out string value)
        {
            return _languageDict.TryGetValue(key, out value) && !string.IsNullOrWhiteSpace(value);
        }
    }
}
