// The game's UI binding framework: views that hold a data context and resolve binding paths against it (own code).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UIBinding
{
    // Path syntax: "Name" finds the field _privateNameProperty (or a member Name holding a Property);
    // "A.B" reads member A (a sub-context, or the value of _privateAProperty) and resolves B on it;
    // "X.Count" on a collection X gives its item count; each leading "../" moves to the parent view.
    public abstract class ModelView : MonoBehaviour
    {
        private object _context;
        private readonly Dictionary<string, object> _cache = new Dictionary<string, object>();

        public object DataContext { get { return _context; } }

        // Sets the data context and rebinds the awake bindings that belong to this view.
        public virtual void SetContext(object context, bool refreshIfSame = true)
        {
            if (ReferenceEquals(context, _context) && !refreshIfSame) return;
            _context = context;
            ClearCache();
            foreach (SingleBinding b in GetComponentsInChildren<SingleBinding>(true))
                if (b.IsAwake && b.FindModelView() == this) b.Rebind();
        }

        public void ClearCache() { _cache.Clear(); }

        public ModelView ParentView { get { return transform.parent == null ? null : FindView(transform.parent); } }

        internal static ModelView FindView(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                ModelView mv = t.GetComponent<ModelView>();
                if (mv != null) return mv;
            }
            return null;
        }

        public Property FindProperty(string path) { return Find(path, PathResolver.Kind.Property) as Property; }
        public Collection FindCollection(string path) { return Find(path, PathResolver.Kind.Collection) as Collection; }
        // The object that owns the last member of the path (used for method bindings).
        public object FindOwner(string path, out string member) { return PathResolver.Owner(this, path, out member); }

        private object Find(string path, PathResolver.Kind kind)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (path.StartsWith("../", StringComparison.Ordinal)) return ParentView?.Find(path.Substring(3), kind);
            if (_context == null) return null;
            string key = (int)kind + path;
            if (_cache.TryGetValue(key, out object hit)) return hit;
            object found = PathResolver.Resolve(_context, path, kind);
            if (found != null && path.IndexOf('.') < 0) _cache[key] = found; // dotted paths go through plain members that may change
            return found;
        }
    }

    public class RootModelView : ModelView
    {
    }

    public class ItemModelView : ModelView
    {
        public int Index { get; internal set; } = -1;

        public void SetContext(ItemContext context, int index)
        {
            Index = index;
            SetContext(context, true);
        }
    }

    internal static class PathResolver
    {
        internal enum Kind { Property, Collection }
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string), MemberInfo> s_members = new Dictionary<(Type, string), MemberInfo>();
        private static readonly object s_none = new object();

        public static object Resolve(object ctx, string path, Kind kind)
        {
            string[] parts = path.Split('.');
            object cur = ctx;
            for (int i = 0; i < parts.Length - 1 && cur != null; i++) cur = Step(cur, parts[i].Trim());
            if (cur == null) return null;
            string last = parts[parts.Length - 1].Trim();
            if (kind == Kind.Property && last == "Count" && cur is Collection col) return col.CountProperty;
            if (kind == Kind.Property)
                return First<Property>(cur, last.StartsWith("_private", StringComparison.Ordinal) ? last : "_private" + last + "Property", last);
            return First<Collection>(cur, last, "_private" + last, "_private" + last + "List");
        }

        public static object Owner(ModelView view, string path, out string member)
        {
            member = null;
            if (string.IsNullOrEmpty(path)) return null;
            while (path.StartsWith("../", StringComparison.Ordinal)) { view = view?.ParentView; path = path.Substring(3); }
            object cur = view?.DataContext;
            string[] parts = path.Split('.');
            for (int i = 0; i < parts.Length - 1 && cur != null; i++) cur = Step(cur, parts[i].Trim());
            member = parts[parts.Length - 1].Trim();
            return cur;
        }

        // An intermediate segment: a member's value, or the value held by _private<Name>Property.
        private static object Step(object cur, string name)
        {
            object v = Get(cur, name);
            if (v == s_none) v = Get(cur, "_private" + name + "Property");
            if (v == s_none) return null;
            return v is Property p ? p.GetObjectValue() : v;
        }

        private static T First<T>(object cur, params string[] names) where T : class
        {
            foreach (string n in names)
                if (Get(cur, n) is T t) return t;
            return null;
        }

        private static object Get(object obj, string name)
        {
            MemberInfo m = Member(obj.GetType(), name);
            if (m is FieldInfo f) return f.GetValue(f.IsStatic ? null : obj);
            if (m is PropertyInfo p)
            {
                try { return p.GetValue(p.GetMethod.IsStatic ? null : obj); }
                catch (TargetInvocationException) { return null; }
            }
            return s_none;
        }

        // Fields and properties of the type and its bases (private ones included), cached per type and name.
        private static MemberInfo Member(Type type, string name)
        {
            lock (s_members)
            {
                if (s_members.TryGetValue((type, name), out MemberInfo m)) return m;
                for (Type t = type; t != null && m == null && t != typeof(object) && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetField(name, Flags);
                    if (m == null)
                        foreach (PropertyInfo p in t.GetProperties(Flags))
                            if (p.Name == name && p.GetIndexParameters().Length == 0 && p.GetMethod != null) { m = p; break; }
                }
                s_members[(type, name)] = m;
                return m;
            }
        }
    }
}
