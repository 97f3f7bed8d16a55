/*
 * Provides a string-keyed parameter bag that wraps a Dictionary and softens its lookups. Reading a
 * missing key yields null instead of throwing, and a key whose value is null counts as absent. The
 * static Hash factories and the Hashtable conversion build bags from loose pairs. The TryGet
 * helpers pass typed reads to a dictionary Get extension.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 参数包
/// </summary>
public class PageParam : IDictionary<string, object> {
    private readonly Dictionary<string, object> _hash;

    public PageParam(int num) {
        _hash = new Dictionary<string, object>(num);
    }

    public PageParam() {
        _hash = new Dictionary<string, object>();
    }

    /// <summary>
    /// The keys are copied into an array first because removing from the dictionary while
    /// enumerating its Keys would throw. The method returns this for chaining. For example, {a:1,
    /// b:null} becomes {a:1}.
    /// </summary>
    public PageParam StripKeysWithNullValues() {
        var antiIterator = new string[_hash.Count];
        var i = 0;
        foreach (var el in _hash.Keys) antiIterator[i++] = el;
        foreach (var el in antiIterator)
            if (_hash[el] == null)
                _hash.Remove(el);
        return this;
    }

    public ICollection<string> Keys => _hash.Keys;


    public ICollection<object> Values => _hash.Values;

    /// <summary>
    /// Incoming values overwrite existing keys, and merging a bag into itself is skipped.
    /// </summary>
    public void MergeStringKeys(PageParam addHash) {
        if (addHash == null || addHash == this) return;
        foreach (var key in addHash.Keys) this[key] = addHash[key];
    }


    /// <summary>
    /// Returns true only when the stored value is non-null, so a key explicitly set to null reports
    /// false even though Count includes it.
    /// </summary>
    public bool ContainsKey(string key) {
        return this[key] != null;
    }

    public int Count => _hash.Count;


    public bool IsReadOnly => ((ICollection<KeyValuePair<string, object>>)_hash).IsReadOnly;

    /// <summary>
    /// Unlike Dictionary.Add, a duplicate key overwrites instead of throwing. The KeyValuePair
    /// overload below still throws on duplicates because it goes straight to the dictionary's
    /// collection Add.
    /// </summary>
    public void Add(string key, object value) {
        this[key] = value;
    }

    public bool Remove(string key) {
        return _hash.ContainsKey(key) && _hash.Remove(key);
    }

    /// <summary>
    /// Follows ContainsKey, so a stored null returns false with value null.
    /// </summary>
    public bool TryGetValue(string key, out object value) {
        value = null;
        if (ContainsKey(key)) {
            value = _hash[key];
            return true;
        }

        return false;
    }

    public void Add(KeyValuePair<string, object> item) {
        ((ICollection<KeyValuePair<string, object>>)_hash).Add(item);
    }

    public bool Remove(KeyValuePair<string, object> item) {
        return ((ICollection<KeyValuePair<string, object>>)_hash).Remove(item);
    }


    public void Clear() {
        _hash.Clear();
    }

    public bool Contains(KeyValuePair<string, object> item) {
        return ((ICollection<KeyValuePair<string, object>>)_hash).Contains(item);
    }

    public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) {
        ((ICollection<KeyValuePair<string, object>>)_hash).CopyTo(array, arrayIndex);
    }

    /// <summary>
    /// 创建参数包 <br/>
    /// 用法： <br/>
    /// var param = PageParam.Hash ( <br/>
    ///     "params1", value1, <br/>
    ///     "params2", value2, <br/>
    /// );
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public static PageParam Hash(params object[] args) {
        // An odd count would leave a key without a value, so the method logs and returns null
        // rather than a bag; callers must handle null.
        if (args.Length % 2 != 0) {
            Debug.LogError("Hash requires an even number of arguments!");
            return null;
        }

        var hash = new PageParam(args.Length / 2);

        // Each even index must hold a string, or the cast throws InvalidCastException, and a
        // repeated key keeps its last value. For example, Hash("a",1,"b",2) gives {a:1,b:2}.
        for (var i = 0; i < args.Length - 1; i += 2) {
            var key = (string)args[i];
            var value = args[i + 1];
            hash[key] = value;
        }

        return hash;
    }

    /// <summary>Parameter bag from ("key", value) pairs, as PageParam.Hash(("title", t), ("msg", m)).</summary>
    public static PageParam Hash((string key, object value) first, params (string key, object value)[] rest) {
        // Capacity counts the first pair plus the rest, and later duplicate keys overwrite earlier
        // ones.
        var hash = new PageParam(rest.Length + 1);
        hash[first.key] = first.value;
        foreach (var (key, value) in rest) hash[key] = value;
        return hash;
    }

    public static implicit operator PageParam(Hashtable data) {
        var result = new PageParam(data.Count);
        // Keys become their ToString text, so distinct Hashtable keys with equal text overwrite
        // each other.
        foreach (var key in data.Keys) result.Add(key.ToString(), data[key]);
        return result;
    }

    public object this[string key] {
        get {
            // A missing key reads as null, but a null key still throws from ContainsKey.
            if (!_hash.ContainsKey(key)) return null;

            return _hash[key];
        }
        set => _hash[key] = value;
    }

    public override string ToString() {
        return _hash.ToStringExt();
    }

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator() {
        return _hash.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }

    public T TryGet<T>(string key, T defaultValue = default) {
        return _hash.Get(key, defaultValue);
    }

    /// <summary>
    /// Reads through the Get extension first, then removes the key, so the value is consumed once.
    /// </summary>
    public T TryPopGet<T>(string key, T defaultValue = default) {
        var result = _hash.Get(key, defaultValue);
        if (_hash.ContainsKey(key)) _hash.Remove(key);
        return result;
    }
}
