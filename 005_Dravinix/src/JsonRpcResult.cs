/*
 * Wraps a call result as a string-keyed dictionary and also reads its code and errorMsg entries;
 * code 0, or no code at all, means success. A result can be built from raw JSON, from an existing
 * dictionary, or from a code and a message. Every IDictionary member forwards to the one inner
 * dictionary, and ToString serializes that dictionary back to JSON.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class JsonRPCResult : IDictionary<string, object> 
    {
        public const string CodeKey = "code";
        public const string ErrorMsgKey = "errorMsg";

        /// <summary>
        /// Int32.MaxValue marks the code as not yet read. After the first read of Code the value is
        /// cached, so later edits to the code entry are not seen.
        /// </summary>
        private int _code = Int32.MaxValue;

        public string RawData { get; private set; }
        private readonly Dictionary<string, object> _dict;

        public int Code
        {
            get
            {
                if (_code != Int32.MaxValue)
                    return _code;
                if (!ContainsKey(CodeKey))
                {
                    _code = 0;
                    return _code;
                }
                // Any value is read through its string form, so a boxed long 400 and the text 400
                // both give 400. Text that does not parse gives 0, which counts as success.
                if (!int.TryParse(_dict[CodeKey].ToString(), out _code))
                {
                    _code = 0;
                }
                return _code;
            }
        }

        public bool Success
        {
            get { return Code == 0; }
        }

        public string ErrorMsg
        {
            get
            {
                // Null when there is no errorMsg entry; otherwise the text of the stored value.
                if (!ContainsKey(ErrorMsgKey))
                    return null;
                return _dict[ErrorMsgKey].ToString();
            }
        }

        public JsonRPCResult()
        {
            // An empty result has no code entry, so Code is 0 and Success is true.
            _dict = new Dictionary<string, object>(2);
        }

        public JsonRPCResult(int code, string msg)
        {
            _dict = new Dictionary<string, object>(2)
            {
                {CodeKey, code},
                {ErrorMsgKey, msg}
            };
        }

        /// <summary>
        /// Keeps the given dictionary instance, so changes made to it later show through this
        /// result.
        /// </summary>
        public JsonRPCResult(Dictionary<string, object> dictionary, string rawData)
        {
            _dict = dictionary;
            RawData = rawData;
        }

        public JsonRPCResult(string json)
        {
            RawData = json;
            // The as-cast also gives null when the JSON is valid but is not an object, such as an
            // array, so that case gets the same 400 fallback.
            _dict = Json.Deserialize(json) as Dictionary<string, object>;

            if (_dict == null)
            {
                _dict = new Dictionary<string, object>(2)
                {
                    { CodeKey, 400 },
                    { ErrorMsgKey, "parse json error" }
                };
                UnityEngine.Debug.LogError("Json Parse Result is Null : " + json);
            }
        }

        /// <summary>
        /// RawData stays null with this constructor.
        /// </summary>
        public JsonRPCResult(Dictionary<string, object> dict)
        {
            _dict = dict;
        }

        #region Collection
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _dict.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(KeyValuePair<string, object> item)
        {
            _dict.Add(item.Key, item.Value);
        }

        public void Clear()
        {
            _dict.Clear();
        }

        public bool Contains(KeyValuePair<string, object> item)
        {
            return ((ICollection<KeyValuePair<string, object>>) _dict).Contains(item);
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, object>>) _dict).CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<string, object> item)
        {
            return ((ICollection<KeyValuePair<string, object>>) _dict).Remove(item);
        }

        public int Count { get { return _dict.Count; } }

        public bool IsReadOnly { get { return ((ICollection<KeyValuePair<string, object>>) _dict).IsReadOnly; } }

        public void Add(string key, object value)
        {
            _dict.Add(key, value);
        }

        public bool ContainsKey(string key)
        {
            return _dict.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            return _dict.Remove(key);
        }

        public bool TryGetValue(string key, out object value)
        {
            return _dict.TryGetValue(key, out value);
        }

        public object this[string key]
        {
            get { return _dict[key]; }
            set { _dict[key] = value; }
        }

        public ICollection<string> Keys { get { return _dict.Keys; } }

        public ICollection<object> Values { get { return _dict.Values; } }

        #endregion

        /// <summary>
        /// Serializes the current entries, which can differ from RawData after edits or for the
        /// fallback result.
        /// </summary>
        public override string ToString()
        {
            return Json.Serialize(_dict);
        }
    }
}
