// Stand-in for UnityEngine.MonoBehaviour (plain .NET): life-cycle messages by reflection, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_OnEnableCalled;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
        internal readonly List<EngineLoop.InvokeEntry> m_Invokes = new List<EngineLoop.InvokeEntry>();
        internal int m_Order;
        internal long m_Seq;
        internal Messages.Set m_Msg;
        public bool useGUILayout { get; set; } = true;

        public MonoBehaviour()
        {
            m_Msg = Messages.For(GetType());
            m_Order = m_Msg.Order;
        }


        internal override void InternalActivate()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                Messages.Call(this, m_Msg.Awake);
                if (m_Destroyed || !m_GameObject.activeInHierarchy) return;
            }
            if (m_Enabled && !m_OnEnableCalled)
            {
                m_OnEnableCalled = true;
                Messages.Call(this, m_Msg.OnEnable);
            }
        }
        internal override void InternalDeactivate()
        {
            if (m_OnEnableCalled)
            {
                m_OnEnableCalled = false;
                Messages.Call(this, m_Msg.OnDisable);
            }
            StopAllCoroutines();
        }
        internal override void OnEnabledChanged()
        {
            if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy) return;
            if (m_Enabled) InternalActivate();
            else if (m_OnEnableCalled) { m_OnEnableCalled = false; Messages.Call(this, m_Msg.OnDisable); }
        }
        internal override void InternalDestroy()
        {
            if (m_OnEnableCalled) { m_OnEnableCalled = false; Messages.Call(this, m_Msg.OnDisable); }
            StopAllCoroutines();
            m_Invokes.Clear();
            if (m_Awoken) Messages.Call(this, m_Msg.OnDestroy);
        }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            m_Coroutines.Add(co);
            EngineLoop.Coroutines.Add(co);
            EngineLoop.Advance(co);
            return co;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, value != null);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            IEnumerator e = m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, value != null ? new[] { value } : null, null) as IEnumerator;
            if (e == null) return null;
            Coroutine co = StartCoroutine(e);
            if (co != null) co.m_MethodName = methodName;
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_Owner == this) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Coroutine c in m_Coroutines.ToArray()) if (c.m_Root == routine) c.Stop();
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in m_Coroutines.ToArray()) if (c.m_MethodName == methodName) c.Stop();
        }
        public void StopAllCoroutines() { foreach (Coroutine c in m_Coroutines.ToArray()) c.Stop(); }

        // ---- invoke ----
        public void Invoke(string methodName, float time) { AddInvoke(methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { AddInvoke(methodName, time, repeatRate); }
        void AddInvoke(string methodName, float time, float rate)
        {
            if (m_Destroyed) return;
            MethodInfo m = Messages.Find(GetType(), methodName, false);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called."); return; }
            EngineLoop.InvokeEntry e = new EngineLoop.InvokeEntry { Owner = this, Name = methodName, Method = m, Due = Time.time + Math.Max(0f, time), Rate = rate };
            m_Invokes.Add(e);
            EngineLoop.Invokes.Add(e);
        }
        public void CancelInvoke() { m_Invokes.Clear(); }
        public void CancelInvoke(string methodName) { m_Invokes.RemoveAll(e => e.Name == methodName); }
        public bool IsInvoking() { return m_Invokes.Count > 0; }
        public bool IsInvoking(string methodName) { return m_Invokes.Exists(e => e.Name == methodName); }
    }

    // Finds and calls the engine messages of a script type (any access level, any base class); cached per type.
    internal static class Messages
    {
        internal sealed class Set
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationPause, OnApplicationFocus;
            public int Order;
        }
        static readonly Dictionary<Type, Set> s_Cache = new Dictionary<Type, Set>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> s_Find = new Dictionary<(Type, string, bool), MethodInfo>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static Set For(Type t)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(t, out Set s)) return s;
                s = new Set
                {
                    Awake = Find(t, "Awake", false), OnEnable = Find(t, "OnEnable", false), Start = Find(t, "Start", false),
                    Update = Find(t, "Update", false), LateUpdate = Find(t, "LateUpdate", false), FixedUpdate = Find(t, "FixedUpdate", false),
                    OnDisable = Find(t, "OnDisable", false), OnDestroy = Find(t, "OnDestroy", false), OnApplicationQuit = Find(t, "OnApplicationQuit", false),
                    OnApplicationPause = Find(t, "OnApplicationPause", true), OnApplicationFocus = Find(t, "OnApplicationFocus", true),
                };
                for (Type b = t; b != null; b = b.BaseType)
                {
                    object[] a = b.GetCustomAttributes(typeof(DefaultExecutionOrder), false);
                    if (a.Length > 0) { s.Order = ((DefaultExecutionOrder)a[0]).order; break; }
                }
                s_Cache[t] = s;
                return s;
            }
        }

        // Method with that name taking no argument (or one, when oneArg), searched from the most derived type up.
        public static MethodInfo Find(Type t, string name, bool oneArg)
        {
            lock (s_Find)
            {
                if (s_Find.TryGetValue((t, name, oneArg), out MethodInfo found)) return found;
                MethodInfo res = null, any = null;
                for (Type b = t; b != null && b != typeof(MonoBehaviour) && b != typeof(ScriptableObject) && b != typeof(object); b = b.BaseType)
                {
                    foreach (MethodInfo m in b.GetMethods(All))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition) continue;
                        int n = m.GetParameters().Length;
                        if (n == (oneArg ? 1 : 0)) { res = m; break; }
                        if (any == null && n <= 1) any = m;
                    }
                    if (res != null) break;
                }
                if (res == null && oneArg) res = any;
                s_Find[(t, name, oneArg)] = res;
                return res;
            }
        }

        public static Set ForScriptable(Type t) { return For(t); }
        static readonly Dictionary<MethodInfo, int> s_ParamCount = new Dictionary<MethodInfo, int>();
        static int ParamCount(MethodInfo m)
        {
            lock (s_ParamCount)
            {
                if (!s_ParamCount.TryGetValue(m, out int n)) s_ParamCount[m] = n = m.GetParameters().Length;
                return n;
            }
        }
        public static object Call(MonoBehaviour mb, MethodInfo m, object arg = null) { return CallAny(mb, m, arg); }
        public static object CallAny(Object target, MethodInfo m, object arg = null)
        {
            if (m == null) return null;
            try
            {
                object[] args = ParamCount(m) == 1 ? new[] { arg } : null;
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e) { Debug.LogException(e, target); return null; }
        }

        // SendMessage: any method of that name taking no argument or one argument.
        public static bool Send(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = value != null ? (Find(mb.GetType(), name, true) ?? Find(mb.GetType(), name, false)) : (Find(mb.GetType(), name, false) ?? Find(mb.GetType(), name, true));
            if (m == null) return false;
            object r = Call(mb, m, value);
            if (r is IEnumerator e && mb.isActiveAndEnabled) mb.StartCoroutine(e);
            return true;
        }
    }
}
