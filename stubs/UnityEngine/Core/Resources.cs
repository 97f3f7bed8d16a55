// Stand-in for UnityEngine.Resources (plain .NET): returns what the host's Provider gives, else null.
using System;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }

    public static class Resources
    {
        /// <summary>Set by the host: (path, requested type) → asset, or null when there is none.</summary>
        public static Func<string, Type, Object> Provider;

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Func<string, Type, Object> p = Provider;
            if (p == null) return null;
            Object o = p(path, systemTypeInstance);
            return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest r = new ResourceRequest { m_Asset = Load(path, type) };
            r.Complete();
            return r;
        }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        /// <summary>
        /// Always gives an empty array in this stub; Unity returns every matching asset under the
        /// path.
        /// </summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance) { return new Object[0]; }
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
        public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.Complete(); return op; }
    }
}
