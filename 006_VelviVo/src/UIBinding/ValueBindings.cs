// The game's UI binding framework: typed bindings that turn the bound value into text, numbers, flags, vectors or actions (own code).
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace UIBinding
{
    public enum Modifier { None, ToUpper, ToLower }

    // Text = string.Format(localized Format, value), then Modifier. In Format, $Key$ is replaced by I18NModifier(Key) and $$ by '$'.
    public abstract class TextBinding : SingleBinding
    {
        /// <summary>
        /// Global hook for every text and localize binding. When null, keys are inserted unchanged.
        /// </summary>
        public static Func<string, string> I18NModifier;

        public string Format = "{0}";
        public Modifier Modifier = Modifier.None;

        public override void OnChange(bool forceChange)
        {
            if (IgnoreChanges && !forceChange) return;
            object value = GetTextValue(BoundProperty);
            string text;
            // With no Format the value is shown as-is in the current culture, and null shows as
            // empty.
            if (string.IsNullOrEmpty(Format)) text = value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
            else
            {
                string format = LocalizeFormat(Format, I18NModifier);
                // A bad format, such as unbalanced braces, shows the format text instead of
                // throwing.
                try { text = string.Format(format, value); }
                catch (FormatException) { text = format; }
            }
            ApplyNewValue(ModifierText(Modifier, text));
        }

        protected abstract void ApplyNewValue(string newValue);

        /// <summary>
        /// "$Gold$: {0}" gives modifier("Gold") + ": {0}", and "$$" gives "$". An unpaired trailing
        /// '$' is copied literally.
        /// </summary>
        public static string LocalizeFormat(string format, Func<string, string> modifier)
        {
            if (string.IsNullOrEmpty(format) || format.IndexOf('$') < 0) return format;
            StringBuilder sb = new StringBuilder();
            int pos = 0;
            while (pos < format.Length)
            {
                int start = format.IndexOf('$', pos);
                int end = start < 0 ? -1 : format.IndexOf('$', start + 1);
                if (end < 0) { sb.Append(format, pos, format.Length - pos); break; }
                sb.Append(format, pos, start - pos);
                // Two adjacent dollars stand for a literal '$'.
                if (end == start + 1) sb.Append('$');
                else
                {
                    string key = format.Substring(start + 1, end - start - 1);
                    sb.Append(modifier != null ? modifier(key) : key);
                }
                pos = end + 1;
            }
            return sb.ToString();
        }

        public static string ModifierText(Modifier modifier, string text)
        {
            if (text == null) return string.Empty;
            switch (modifier)
            {
                // Uses the current culture's casing rules.
                case Modifier.ToUpper: return text.ToUpper();
                case Modifier.ToLower: return text.ToLower();
                default: return text;
            }
        }
    }

    public abstract class NumericBinding : SingleBinding
    {
        public override void OnChange(bool forceChange)
        {
            if (IgnoreChanges && !forceChange) return;
            ApplyNewValue(GetNumericValue(BoundProperty));
        }

        protected abstract void ApplyNewValue(double val);
    }

    // Maps the value from [MinValue, MaxValue] to [0, 1] (clamped) before applying it.
    public abstract class CustomBoundsNumericBinding : NumericBinding
    {
        public double MinValue = 0;
        public double MaxValue = 1;

        protected override void ApplyNewValue(double val)
        {
            double range = MaxValue - MinValue;
            // With MinValue 10 and MaxValue 20, a value of 15 gives 0.5 and 25 clamps to 1. Equal
            // bounds act as a step: 1 at or above MaxValue, otherwise 0.
            double t = range == 0 ? (val >= MaxValue ? 1 : 0) : (val - MinValue) / range;
            ApplyNewCustomBoundsValue(Math.Max(0, Math.Min(1, t)));
        }

        protected abstract void ApplyNewCustomBoundsValue(double val);
    }

    public abstract class BooleanBinding : SingleBinding
    {
        public bool Invert;

        public override void OnChange(bool forceChange)
        {
            if (IgnoreChanges && !forceChange) return;
            // Comparing with Invert flips the flag when Invert is set.
            ApplyNewValue(GetBoolValue(BoundProperty) != Invert);
        }

        protected abstract void ApplyNewValue(bool newValue);

        // Writes a value coming from the view back into the bound property.
        protected void ApplyInputValue(bool value)
        {
            if (BoundProperty == null) return;
            // Suppresses the change notice caused by this binding's own write. The finally resets
            // it even if the setter throws.
            IgnoreChanges = true;
            try { BoundProperty.SetObjectValue(value != Invert); }
            finally { IgnoreChanges = false; }
        }
    }

    // Shows the target at the bound index and hides the others (subclasses apply the index their own way).
    public abstract class IndexActiveBinding : SingleBinding
    {
        public GameObject[] Targets = new GameObject[0];

        public override void OnChange(bool forceChange)
        {
            if (IgnoreChanges && !forceChange) return;
            // The cast truncates toward zero, so 1.9 selects index 1. A negative or out-of-range
            // index hides every target.
            ApplyNewValue((int)GetNumericValue(BoundProperty));
        }

        protected virtual void ApplyNewValue(int index)
        {
            for (int i = 0; i < Targets.Length; i++)
                if (Targets[i] != null) Targets[i].SetActive(i == index);
        }
    }

    public abstract class GenericBinding<T> : SingleBinding
    {
        public override void OnChange(bool forceChange)
        {
            if (IgnoreChanges && !forceChange) return;
            ApplyNewValue(GetValue(BoundProperty));
        }

        protected static T GetValue(Property property)
        {
            object v = property?.GetObjectValue();
            // A value of any other type, including another numeric type, gives default(T).
            return v is T t ? t : default(T);
        }

        protected abstract void ApplyNewValue(T newValue);
    }

    public abstract class Vector2Binding : GenericBinding<Vector2> { }
    public abstract class Vector3Binding : GenericBinding<Vector3> { }

    // Two-way: the bound value is applied to the view, and each frame a change of the view's value is written back.
    public abstract class PollingBinding<T> : GenericBinding<T>
    {
        private T _last;

        protected sealed override void ApplyNewValue(T newValue)
        {
            // Recording the applied value keeps Update from writing it straight back.
            _last = newValue;
            ApplyNewPollingValue(newValue);
        }

        protected virtual void Update()
        {
            if (BoundProperty == null) return;
            T now = GetValue();
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(now, _last)) return;
            _last = now;
            IgnoreChanges = true;
            // IgnoreChanges stops the write-back from re-applying the same value to the view.
            try { BoundProperty.SetObjectValue(now); }
            finally { IgnoreChanges = false; }
        }

        protected abstract T GetValue();
        protected abstract void ApplyNewPollingValue(T newValue);
    }

    public abstract class PollingVector2Binding : PollingBinding<Vector2> { }
    public abstract class PollingVector3Binding : PollingBinding<Vector3> { }

    // Path names a method of the context; Action calls it with Args (matched to its parameters).
    public abstract class ParamsActionBinding : SingleBinding
    {
        public Action<object[]> Action;
        [NonSerialized] public object[] Args;

        protected override void Bind()
        {
            string path = Path;
            ModelView mv = GetModelView(ref path);
            string name = null;
            object owner = mv?.FindOwner(path, out name);
            if (owner == null) return;
            MethodInfo method = null;
            // Searches from the most-derived type upward. The first method with the name wins, and
            // overloads are not told apart.
            for (Type t = owner.GetType(); t != null && method == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition) { method = m; break; }
            if (method == null) return;
            ParameterInfo[] ps = method.GetParameters();
            Action = args =>
            {
                object[] call = new object[ps.Length];
                // A single object[] parameter receives the whole Args array.
                if (ps.Length == 1 && ps[0].ParameterType == typeof(object[])) call[0] = args;
                else
                    for (int i = 0; i < ps.Length; i++)
                        call[i] = args != null && i < args.Length ? args[i] : (ps[i].HasDefaultValue ? ps[i].DefaultValue : null);
                // DoNotWrapExceptions lets the method's own exception reach the caller instead of
                // a TargetInvocationException.
                method.Invoke(owner, BindingFlags.DoNotWrapExceptions, null, call, null);
            };
            // Marks the bind as found so Rebind still calls OnChange(true) even though no Property
            // is bound.
            IsPropertyFound = true;
        }

        protected override void Unbind()
        {
            // Cleared first so the old context's method cannot be called after unbinding.
            Action = null;
            base.Unbind();
        }
    }

    // Applies the localized text of Key once, in Awake.
    public abstract class LocalizeBinding : MonoBehaviour
    {
        public string Key;

        /// <summary>
        /// Runs once only. I18NModifier must be set before this Awake, and later language changes
        /// are not applied.
        /// </summary>
        protected virtual void Awake()
        {
            if (string.IsNullOrEmpty(Key)) return;
            ApplyNewValue(TextBinding.I18NModifier != null ? TextBinding.I18NModifier(Key) : Key);
        }

        protected abstract void ApplyNewValue(string newValue);
    }
}
