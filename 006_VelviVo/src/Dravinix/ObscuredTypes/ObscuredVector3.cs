// Holder of a Vector3 value used for game stats in the original's cheat-resistant form; here the value is kept plain.
using System;
using UnityEngine;

namespace Dravinix.ObscuredTypes
{
    [Serializable]
    public struct ObscuredVector3 : IEquatable<ObscuredVector3>
    {
        private Vector3 _value;

        public ObscuredVector3(Vector3 value) { _value = value; }

        public float x { get => _value.x; set => _value.x = value; }
        public float y { get => _value.y; set => _value.y = value; }
        public float z { get => _value.z; set => _value.z = value; }

        public static implicit operator ObscuredVector3(Vector3 value) => new ObscuredVector3(value);
        public static implicit operator Vector3(ObscuredVector3 value) => value._value;

        public bool Equals(ObscuredVector3 other) => _value.Equals(other._value);
        public override bool Equals(object obj) => obj is ObscuredVector3 o ? Equals(o) : obj is Vector3 p && _value.Equals(p);
        public override int GetHashCode() => _value.GetHashCode();
        public override string ToString() => _value.ToString();
    }
}
