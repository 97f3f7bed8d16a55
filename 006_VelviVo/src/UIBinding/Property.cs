// The game's UI binding framework: observable values that pages expose to their bindings (own code written from the callers).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UIBinding
{
    public abstract class Property
    {
        // The argument is forceChange: true when the value was pushed even though it did not change.
        public event Action<bool> OnChange;

        protected void RaiseChange(bool forceChange) { OnChange?.Invoke(forceChange); }

        public abstract object GetObjectValue();
        public abstract void SetObjectValue(object value, bool forceChange = false);
        public abstract Type GetValueType();
    }

    public class Property<T> : Property
    {
        private T _value;

        public Property() { }
        public Property(T value) { _value = value; }

        public T GetValue() { return _value; }

        // Watchers are told only when the value changes, or always when forceChange is set. The pages name
        // the force flag in several ways (shouldUpdate, ignoreEvent, force, notifyIfForceSetValue, forceInvoke).
        public void SetValue(T value, bool forceChange = false, bool shouldUpdate = false, bool ignoreEvent = false,
            bool force = false, bool notifyIfForceSetValue = false, bool forceInvoke = false)
        {
            forceChange |= shouldUpdate | ignoreEvent | force | notifyIfForceSetValue | forceInvoke;
            if (!forceChange && EqualityComparer<T>.Default.Equals(_value, value)) return;
            _value = value;
            RaiseChange(forceChange);
        }

        public override object GetObjectValue() { return _value; }
        public override Type GetValueType() { return typeof(T); }

        public override void SetObjectValue(object value, bool forceChange = false)
        {
            if (value == null) { SetValue(default(T), forceChange); return; }
            if (value is T t) { SetValue(t, forceChange); return; }
            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            SetValue((T)Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture), forceChange);
        }

    }

    public class BoolProperty : Property<bool> { public BoolProperty() { } public BoolProperty(bool value) : base(value) { } }
    public class IntProperty : Property<int> { public IntProperty() { } public IntProperty(int value) : base(value) { } }
    public class FloatProperty : Property<float> { public FloatProperty() { } public FloatProperty(float value) : base(value) { } }
    public class DoubleProperty : Property<double> { public DoubleProperty() { } public DoubleProperty(double value) : base(value) { } }
    public class Vector2Property : Property<Vector2> { public Vector2Property() { } public Vector2Property(Vector2 value) : base(value) { } }
    public class Vector3Property : Property<Vector3> { public Vector3Property() { } public Vector3Property(Vector3 value) : base(value) { } }
    public class ColorProperty : Property<Color> { public ColorProperty() { } public ColorProperty(Color value) : base(value) { } }
}
