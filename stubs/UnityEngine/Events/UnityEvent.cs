// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): the serialized persistent calls (a target object and a
// method name, as a prefab's inspector wires them) run first, then the runtime listeners in the order added.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // One call a prefab holds: the method named on the target, given the event's arguments when it takes them, else none.
    [Serializable]
    public class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
        // A bool the prefab gives the method (the inspector's bool mode, e.g. GameObject.SetActive) instead of the event's arguments.
        public bool m_BoolMode, m_BoolArgument;

        internal void Invoke(object[] args)
        {
            if (m_Target == null || string.IsNullOrEmpty(m_MethodName)) return;
            if (m_BoolMode) args = new object[] { m_BoolArgument };
            MethodInfo method = Find(m_Target.GetType(), args);
            if (method != null) method.Invoke(m_Target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
        }

        MethodInfo Find(Type type, object[] args)
        {
            MethodInfo none = null;
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (m.Name != m_MethodName || m.IsGenericMethodDefinition) continue;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) none = none ?? m;
                else if (ps.Length == args.Length && Matches(ps, args)) return m;
            }
            return none;
        }

        static bool Matches(ParameterInfo[] ps, object[] args)
        {
            for (int i = 0; i < ps.Length; i++)
                if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
            return true;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> m_Calls = new List<Delegate>();
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        protected void AddCall(Delegate d) { if (d != null) m_Calls.Add(d); }
        protected void RemoveCall(Delegate d) { m_Calls.RemoveAll(c => c.Equals(d)); }
        // Snapshot, so listeners added or removed while invoking take effect on the next Invoke.
        protected Delegate[] Calls() { return m_Calls.ToArray(); }
        protected void InvokePersistent(params object[] args) { foreach (var c in m_PersistentCalls.ToArray()) c.Invoke(args); }
        public void RemoveAllListeners() { m_Calls.Clear(); }

        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
        public Object GetPersistentTarget(int index) { return m_PersistentCalls[index].m_Target; }
        public string GetPersistentMethodName(int index) { return m_PersistentCalls[index].m_MethodName; }
        internal void AddPersistentCall(Object target, string methodName, bool? argument = null) { m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_BoolMode = argument.HasValue, m_BoolArgument = argument == true }); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { InvokePersistent(); foreach (var d in Calls()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (var d in Calls()) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(arg0, arg1); foreach (var d in Calls()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine;
    using UnityEngine.Events;

    // The editor's way of wiring a prefab's event: the call's target object and method become a persistent call.
    public static class UnityEventTools
    {
        public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call) { unityEvent.AddPersistentCall(call.Target as Object, call.Method.Name); }
        public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument) { unityEvent.AddPersistentCall(call.Target as Object, call.Method.Name, argument); }
    }
}
