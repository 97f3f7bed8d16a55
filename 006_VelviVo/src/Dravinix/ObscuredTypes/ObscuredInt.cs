// Holder of an int value used for game stats in the original's cheat-resistant form; here the value is kept plain.
using System;

namespace Dravinix.ObscuredTypes
{
    /// <summary>
    /// The int is a plain field; the implicit conversions both ways let it stand in for int.
    /// </summary>
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>, IComparable
    {
        private int _value;

        public ObscuredInt(int value) { _value = value; }

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt value) => value._value;
        /// <summary>
        /// Wraps unless the build checks arithmetic: int.MaxValue incremented gives int.MinValue.
        /// </summary>
        public static ObscuredInt operator ++(ObscuredInt v) => new ObscuredInt((int)(v._value + 1));
        public static ObscuredInt operator --(ObscuredInt v) => new ObscuredInt((int)(v._value - 1));

        public bool Equals(ObscuredInt other) => _value.Equals(other._value);
        /// <summary>
        /// A boxed long with the same value is not equal.
        /// </summary>
        public override bool Equals(object obj) => obj is ObscuredInt o ? Equals(o) : obj is int p && _value.Equals(p);
        public override int GetHashCode() => _value.GetHashCode();
        public int CompareTo(ObscuredInt other) => _value.CompareTo(other._value);
        /// <summary>
        /// Anything other than an ObscuredInt or an int throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj) => obj is ObscuredInt o ? CompareTo(o) : _value.CompareTo(obj);
        public override string ToString() => _value.ToString();
        public string ToString(string format) => _value.ToString(format);
    }
}
