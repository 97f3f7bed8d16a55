// The game's UI binding framework: the base bindings that find a Property by path and follow it (own code written from the subclasses).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace UIBinding
{
    public abstract class BaseBinding : MonoBehaviour
    {
        /// <summary>
        /// A null property gives null, so the text path shows an empty string or the bare format.
        /// </summary>
        public static object GetTextValue(Property property) { return property?.GetObjectValue(); }

        public static double GetNumericValue(Property property) { return ToDouble(property?.GetObjectValue()); }

        protected static bool GetBoolValue(Property property) { return ToBool(property?.GetObjectValue()); }

        // Writes a text input back into the property, converted to its value type.
        protected void SetTextValue(Property property, string value)
        {
            if (property == null) return;
            try { property.SetObjectValue(value); }
            catch (Exception e) { Debug.LogWarning("UIBinding: cannot set '" + value + "' on " + property.GetValueType().Name + ": " + e.Message); }
        }

        /// <summary>
        /// Null, unparsable strings, non-convertible objects and failed conversions all give 0.
        /// Strings are parsed with the invariant culture, so "1.5" reads as 1.5 in every locale.
        /// </summary>
        internal static double ToDouble(object v)
        {
            switch (v)
            {
                case null: return 0;
                case bool b: return b ? 1 : 0;
                case string s: return double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out double d) ? d : 0;
                case IConvertible c: try { return c.ToDouble(CultureInfo.InvariantCulture); } catch (Exception) { return 0; }
                default: return 0;
            }
        }

        /// <summary>
        /// "true" and "false" are read as flags. Any other string counts as true when its number is
        /// nonzero, so "2" is true and "abc" is false. A non-null object that is not IConvertible
        /// always counts as true.
        /// </summary>
        internal static bool ToBool(object v)
        {
            switch (v)
            {
                case null: return false;
                case bool b: return b;
                case string s: return bool.TryParse(s, out bool r) ? r : ToDouble(s) != 0;
                case IConvertible _: return ToDouble(v) != 0;
                default: return true;
            }
        }
    }

    // Binds one path. The first bind happens in Start (after every Awake), or earlier when the view's context is set;
    // setting a view's context again rebinds. Private Property-typed fields of subclasses (e.g. "_property") receive the bound property.
    public abstract class SingleBinding : BaseBinding
    {
        public string Path;
        [NonSerialized] public string ProcessedPath;

        protected bool IsPropertyFound;
        protected bool IgnoreChanges;
        protected Property BoundProperty;

        internal bool IsAwake;
        private bool _bound;
        private static readonly Dictionary<Type, FieldInfo[]> s_slots = new Dictionary<Type, FieldInfo[]>();

        public virtual void Awake()
        {
            IsAwake = true;
            // ProcessedPath is not serialized, so it must be rebuilt at runtime as well as in the
            // editor.
            OnValidate();
        }

        public virtual void Start()
        {
            // Binds only if setting a context has not already bound it.
            if (!_bound) Rebind();
        }

        public virtual void OnDestroy()
        {
            Unbind();
        }

        protected virtual void OnValidate()
        {
            if (string.IsNullOrEmpty(Path)) return;
            Path = Path.Trim();
            // A plain name maps to the backing-field name the property code uses, e.g. "Score"
            // becomes "_privateScoreProperty". A dotted path is kept as written.
            ProcessedPath = Path.IndexOf('.') < 0 ? string.Format("_private{0}Property", Path) : Path;
        }

        internal ModelView FindModelView() { return ModelView.FindView(transform); }

        // The view this binding resolves against; a path may name a parent view with a leading "../" (left in the path).
        protected ModelView GetModelView(ref string path)
        {
            if (path != null) path = path.Trim();
            return FindModelView();
        }

        internal void Rebind()
        {
            ModelView mv = FindModelView();
            // With no view or context nothing binds and _bound stays false, so a later Start or
            // context set can still bind.
            if (mv == null || mv.DataContext == null) return;
            // Set before the attempt, so Start does not retry a bind that threw.
            _bound = true;
            try
            {
                // Unbinding first keeps OnChange from being subscribed twice on a rebind.
                Unbind();
                Bind();
                // Pushes the current value at once; forceChange gets past IgnoreChanges.
                if (IsPropertyFound) OnChange(true);
            }
            catch (Exception e) { Debug.LogException(e, this); }
        }

        protected virtual void Bind()
        {
            string path = Path;
            ModelView mv = GetModelView(ref path);
            if (mv == null || string.IsNullOrEmpty(path)) return;
            // Tries the backing-field name first and falls back to the path as written.
            Property p = (ProcessedPath != null && ProcessedPath != path ? mv.FindProperty(ProcessedPath) : null) ?? mv.FindProperty(path);
            IsPropertyFound = p != null;
            if (p == null) return;
            BoundProperty = p;
            p.OnChange += OnChange;
            FillSlots(p);
        }

        protected virtual void Unbind()
        {
            if (BoundProperty != null)
            {
                BoundProperty.OnChange -= OnChange;
                BoundProperty = null;
                FillSlots(null);
            }
            IsPropertyFound = false;
        }

        public virtual void OnChange(bool forceChange)
        {
        }

        /// <summary>
        /// Assigns the bound property to the subclass fields of a matching type, or clears them all
        /// when p is null. The scan stops below SingleBinding, so its own fields are never touched,
        /// and readonly fields are skipped.
        /// </summary>
        private void FillSlots(Property p)
        {
            FieldInfo[] slots;
            // The field cache is static and shared by every binding type, so access is locked.
            lock (s_slots)
            {
                if (!s_slots.TryGetValue(GetType(), out slots))
                {
                    List<FieldInfo> list = new List<FieldInfo>();
                    for (Type t = GetType(); t != typeof(SingleBinding); t = t.BaseType)
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (typeof(Property).IsAssignableFrom(f.FieldType) && !f.IsInitOnly) list.Add(f);
                    s_slots[GetType()] = slots = list.ToArray();
                }
            }
            foreach (FieldInfo f in slots)
                if (p == null || f.FieldType.IsInstanceOfType(p)) f.SetValue(this, p);
        }
    }
}
