// Holder of a float value used for game stats in the original's cheat-resistant form; here the value is kept plain.
using System;

namespace Dravinix.ObscuredTypes
{
    /// <summary>
    /// The float is a plain field; the implicit conversions both ways let it stand in for float.
    /// </summary>
    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>, IComparable<ObscuredFloat>, IComparable
    {
        private float _value;

        public ObscuredFloat(float value) { _value = value; }

        public static implicit operator ObscuredFloat(float value) => new ObscuredFloat(value);
        public static implicit operator float(ObscuredFloat value) => value._value;
        /// <summary>
        /// Adding 1 is lost at large magnitudes: 1e8 incremented stays 1e8, since floats there are
        /// 8 apart.
        /// </summary>
        public static ObscuredFloat operator ++(ObscuredFloat v) => new ObscuredFloat((float)(v._value + 1));
        public static ObscuredFloat operator --(ObscuredFloat v) => new ObscuredFloat((float)(v._value - 1));

        /// <summary>
        /// float.Equals treats NaN as equal to NaN, unlike ==.
        /// </summary>
        public bool Equals(ObscuredFloat other) => _value.Equals(other._value);
        public override bool Equals(object obj) => obj is ObscuredFloat o ? Equals(o) : obj is float p && _value.Equals(p);
        public override int GetHashCode() => _value.GetHashCode();
        public int CompareTo(ObscuredFloat other) => _value.CompareTo(other._value);
        public int CompareTo(object obj) => obj is ObscuredFloat o ? CompareTo(o) : _value.CompareTo(obj);
        /// <summary>
        /// Uses the current culture, so 1.5 may print as "1,5".
        /// </summary>
        public override string ToString() => _value.ToString();
        public string ToString(string format) => _value.ToString(format);
    }
}
