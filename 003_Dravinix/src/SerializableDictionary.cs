// Dictionaries that config assets keep as fields (serializable in the original editor); here plain Dictionary subclasses.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The comparer constructor lets a subclass choose key equality, such as case-insensitive strings.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
    public SerializableDictionary() { }
    public SerializableDictionary(IEqualityComparer<TKey> comparer) : base(comparer) { }
}

/// <summary>
/// Each concrete subclass gives one key/value pair a named, non-generic type.
/// </summary>
[Serializable] public class StringFloatDictionary : SerializableDictionary<string, float> { }
[Serializable] public class StringVector2Dictionary : SerializableDictionary<string, Vector2> { }
[Serializable] public class StringVector3Dictionary : SerializableDictionary<string, Vector3> { }
[Serializable] public class StringColorDictionary : SerializableDictionary<string, Color> { }
[Serializable] public class StringColorArrayDictionary : SerializableDictionary<string, Color[]> { }
[Serializable] public class IntIntDictionary : SerializableDictionary<int, int> { }
