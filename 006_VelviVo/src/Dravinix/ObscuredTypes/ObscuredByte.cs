// Holder of a byte value used for game stats in the original's cheat-resistant form; here the value is kept plain.
using System;

namespace Dravinix.ObscuredTypes
{
    /// <summary>
    /// The byte is a plain field; the implicit conversions both ways let it stand in for byte in
    /// arithmetic.
    /// </summary>
    [Serializable]
    public struct ObscuredByte : IEquatable<ObscuredByte>, IComparable<ObscuredByte>, IComparable
    {
        private byte _value;

        public ObscuredByte(byte value) { _value = value; }

        public static implicit operator ObscuredByte(byte value) => new ObscuredByte(value);
        public static implicit operator byte(ObscuredByte value) => value._value;
        /// <summary>
        /// The byte cast wraps unless the build checks arithmetic: 255 incremented gives 0, and 0
        /// decremented gives 255.
        /// </summary>
        public static ObscuredByte operator ++(ObscuredByte v) => new ObscuredByte((byte)(v._value + 1));
        public static ObscuredByte operator --(ObscuredByte v) => new ObscuredByte((byte)(v._value - 1));

        public bool Equals(ObscuredByte other) => _value.Equals(other._value);
        /// <summary>
        /// A boxed byte of the same value also counts as equal; a boxed int 5 does not.
        /// </summary>
        public override bool Equals(object obj) => obj is ObscuredByte o ? Equals(o) : obj is byte p && _value.Equals(p);
        public override int GetHashCode() => _value.GetHashCode();
        public int CompareTo(ObscuredByte other) => _value.CompareTo(other._value);
        /// <summary>
        /// Anything other than an ObscuredByte or a byte throws ArgumentException; null compares as
        /// smaller.
        /// </summary>
        public int CompareTo(object obj) => obj is ObscuredByte o ? CompareTo(o) : _value.CompareTo(obj);
        public override string ToString() => _value.ToString();
        public string ToString(string format) => _value.ToString(format);
    }
}
