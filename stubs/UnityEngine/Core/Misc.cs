// Stand-ins for UnityEngine.Pool collection pools (real pooling), UnityEngine.Assertions and UnityEngine.Profiling (no-op).
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public class CollectionPool<TCollection, TItem> where TCollection : class, ICollection<TItem>, new()
    {
        static readonly Stack<TCollection> s_Pool = new Stack<TCollection>();
        public static TCollection Get() { lock (s_Pool) return s_Pool.Count > 0 ? s_Pool.Pop() : new TCollection(); }
        public static void Release(TCollection toRelease)
        {
            if (toRelease == null) return;
            toRelease.Clear();
            lock (s_Pool) if (!s_Pool.Contains(toRelease)) s_Pool.Push(toRelease);
        }
    }
    public class ListPool<T> : CollectionPool<List<T>, T> { }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        static void Fail(string m, string user) { Debug.LogAssertion(user == null ? m : m + " " + user); }
        public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Assertion failure. Value was False", message); }
        public static void IsNull(object value, string message = null) { if (!(value == null || value is Object o && o == null)) Fail("Assertion failure. Value was not Null", message); }
        public static void AreEqual<T>(T expected, T actual, string message = null) { if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Assertion failure. Values are not equal. Expected: " + expected + " == " + actual, message); }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        /// <summary>
        /// Empty in this stub; Unity records a profiler sample in development builds.
        /// </summary>
        public static void BeginSample(string name) { }
        public static void BeginSample(string name, Object targetObject) { }
        public static void EndSample() { }
    }
}
