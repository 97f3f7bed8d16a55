// The frame loop of the Unity stand-in (plain .NET): the host and tests drive frames, scenes and start-up methods through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal sealed class InvokeEntry
        {
            public MonoBehaviour Owner; public string Name; public MethodInfo Method; public double Due; public float Rate;
        }

        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
        static bool s_BehavioursDirty;
        static int s_DeadObjects;
        static long s_Seq;
        static int s_FixedTicks;
        static bool s_InStep;
        static bool s_InitBeforeSceneDone;
        static readonly List<MethodInfo> s_AfterSceneLoadInits = new List<MethodInfo>();
        static readonly MainThreadContext s_Context = new MainThreadContext();

        /// <summary>Frames completed by Step.</summary>
        public static int FrameCount { get { return Time.s_FrameCount; } }
        public static bool InStep { get { return s_InStep; } }

        /// <summary>Hooks for other stand-ins that run per frame (tween engines, task schedulers).</summary>
        public static event Action OnEarlyUpdate, OnFixedUpdate, OnUpdate, OnLateUpdate, OnEndOfFrame;

        // ---------- registration ----------
        internal static void RegisterGameObject(GameObject go) { s_GameObjects.Add(go); }
        internal static void RegisterComponent(Component c)
        {
            if (c is MonoBehaviour mb) { mb.m_Seq = ++s_Seq; s_Behaviours.Add(mb); s_BehavioursDirty = true; }
        }
        internal static void Unregister(Object o) { s_DeadObjects++; }
        internal static IEnumerable<GameObject> AllGameObjects()
        {
            for (int i = 0; i < s_GameObjects.Count; i++) if (!s_GameObjects[i].m_Destroyed) yield return s_GameObjects[i];
        }
        internal static IEnumerable<Object> EnumerateObjects(Type type, bool includeInactive)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
                foreach (ScriptableObject so in s_ScriptableObjects.ToArray()) if (!so.m_Destroyed && type.IsInstanceOfType(so)) yield return so;
            foreach (GameObject go in new List<GameObject>(AllGameObjects()))
            {
                if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (Component c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // The thread that drives the loop gets the main-thread SynchronizationContext (unless it already has one, e.g. a test runner's).
        static void EnsureContext()
        {
            if (System.Threading.SynchronizationContext.Current != null) return;
            s_Context.m_ThreadId = Environment.CurrentManagedThreadId;
            System.Threading.SynchronizationContext.SetSynchronizationContext(s_Context);
        }

        // ---------- scenes ----------
        public static void RegisterScene(string name, Action<Scene> build) { EnsureContext(); SceneManager.Register(name, -1, build); }
        public static void RegisterScene(int buildIndex, string name, Action<Scene> build) { EnsureContext(); SceneManager.Register(name, buildIndex, build); }

        // ---------- start-up methods ----------
        public static void RunRuntimeInitializeMethods(params Assembly[] assemblies)
        {
            // Unity finds and calls RuntimeInitializeOnLoadMethod methods by itself at start-up;
            // here none run until the host calls this with the assemblies to scan.
            EnsureContext();
            List<KeyValuePair<RuntimeInitializeLoadType, MethodInfo>> found = new List<KeyValuePair<RuntimeInitializeLoadType, MethodInfo>>();
            foreach (Assembly a in assemblies)
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                {
                    if (t == null || t.ContainsGenericParameters) continue;
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        RuntimeInitializeOnLoadMethodAttribute at = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (at != null && m.GetParameters().Length == 0) found.Add(new KeyValuePair<RuntimeInitializeLoadType, MethodInfo>(at.loadType, m));
                    }
                }
            }
            RuntimeInitializeLoadType[] early = { RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded, RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad };
            foreach (RuntimeInitializeLoadType lt in early)
                foreach (var kv in found) if (kv.Key == lt) CallStatic(kv.Value);
            s_InitBeforeSceneDone = true;
            foreach (var kv in found) if (kv.Key == RuntimeInitializeLoadType.AfterSceneLoad) s_AfterSceneLoadInits.Add(kv.Value);
            if (SceneManager.AnySceneLoaded) RunAfterSceneLoadInits();
        }
        internal static void RunAfterSceneLoadInits()
        {
            if (!s_InitBeforeSceneDone) return;
            MethodInfo[] ms = s_AfterSceneLoadInits.ToArray();
            s_AfterSceneLoadInits.Clear();
            foreach (MethodInfo m in ms) CallStatic(m);
        }
        static void CallStatic(MethodInfo m)
        {
            try { m.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---------- destroy ----------
        internal static void QueueDestroy(Object o, float t)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, double>(o, Time.s_Time + Math.Max(0f, t)));
        }
        static void ProcessDestroys(bool all)
        {
            if (s_PendingDestroy.Count == 0) return;
            List<Object> now = new List<Object>();
            List<KeyValuePair<Object, double>> later = new List<KeyValuePair<Object, double>>();
            foreach (KeyValuePair<Object, double> kv in s_PendingDestroy)
            {
                if (kv.Key.m_Destroyed) continue;
                if (all || kv.Value <= Time.s_Time + 1e-6) now.Add(kv.Key); else later.Add(kv);
            }
            s_PendingDestroy.Clear();
            s_PendingDestroy.AddRange(later);
            foreach (Object o in now) if (!o.m_Destroyed) o.DestroyNow();
        }

        internal static void DestroyGameObjectNow(GameObject go)
        {
            if (go.m_Destroyed) return;
            if (go.activeInHierarchy) GameObject.DeactivateTree(go);
            Transform t = go.m_Transform;
            if (t.m_Parent != null) { t.m_Parent.m_Children.Remove(t); t.m_Parent = null; }
            DestroyTree(go);
        }
        static void DestroyTree(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed) continue;
                c.InternalDestroy();
                c.m_Destroyed = true;
                s_DeadObjects++;
            }
            go.m_Destroyed = true;
            s_DeadObjects++;
            foreach (Transform ch in go.m_Transform.m_Children.ToArray()) DestroyTree(ch.m_GameObject);
        }
        internal static void DestroyComponentNow(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            c.InternalDestroy();
            c.m_Destroyed = true;
            if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
            s_DeadObjects++;
        }

        // ---------- coroutines ----------
        static int NextFrameTarget { get { return s_InStep ? Time.s_FrameCount + 1 : Time.s_FrameCount; } }

        // Runs the coroutine until its next yield, then records what it waits for.
        internal static void Advance(Coroutine co)
        {
            if (co.m_Done || co.m_Running) return;
            co.m_Running = true;
            try
            {
                while (true)
                {
                    if (co.m_Done) return;
                    if (co.m_Owner == null || co.m_Owner.m_Destroyed) { co.Stop(); return; }
                    IEnumerator top = co.m_Stack.Peek();
                    bool more;
                    try { more = top.MoveNext(); }
                    catch (Exception e) { Debug.LogException(e, co.m_Owner); co.Stop(); return; }
                    if (co.m_Done) return;
                    if (!more)
                    {
                        co.m_Stack.Pop();
                        if (co.m_Stack.Count == 0) { Finish(co); return; }
                        continue;
                    }
                    object y = top.Current;
                    if (y == null) { co.m_Wait = Coroutine.Wait.NextFrame; co.m_Frame = NextFrameTarget; return; }
                    if (y is WaitForSeconds ws) { co.m_Wait = Coroutine.Wait.Seconds; co.m_Frame = NextFrameTarget; co.m_Until = Time.s_Time + ws.m_Seconds; return; }
                    if (y is WaitForEndOfFrame) { co.m_Wait = Coroutine.Wait.EndOfFrame; co.m_Frame = Time.s_FrameCount; return; }
                    if (y is WaitForFixedUpdate) { co.m_Wait = Coroutine.Wait.Fixed; co.m_FixedTick = s_FixedTicks; return; }
                    if (y is CustomYieldInstruction cy)
                    {
                        bool wait;
                        try { wait = cy.keepWaiting; } catch (Exception e) { Debug.LogException(e, co.m_Owner); co.Stop(); return; }
                        if (!wait) continue;
                        co.m_Wait = Coroutine.Wait.Custom; co.m_WaitObj = cy; return;
                    }
                    if (y is AsyncOperation ao) { co.m_Wait = Coroutine.Wait.Async; co.m_WaitObj = ao; co.m_Frame = NextFrameTarget; return; }
                    if (y is Coroutine other)
                    {
                        if (other.m_Done) continue;
                        if (other.m_Waiters == null) other.m_Waiters = new List<Coroutine>();
                        other.m_Waiters.Add(co);
                        co.m_Wait = Coroutine.Wait.Other; co.m_WaitObj = other; return;
                    }
                    if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                    co.m_Wait = Coroutine.Wait.NextFrame; co.m_Frame = NextFrameTarget; return;
                }
            }
            finally { co.m_Running = false; }
        }
        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            if (co.m_Owner != null) co.m_Owner.m_Coroutines.Remove(co);
            CoroutineFinished(co);
        }
        internal static void CoroutineFinished(Coroutine co)
        {
            List<Coroutine> w = co.m_Waiters;
            co.m_Waiters = null;
            if (w == null) return;
            foreach (Coroutine c in w)
                if (!c.m_Done && c.m_Wait == Coroutine.Wait.Other && c.m_WaitObj == co) { c.m_Wait = Coroutine.Wait.None; c.m_WaitObj = null; Advance(c); }
        }
        static bool Ready(Coroutine co, Coroutine.Wait phase)
        {
            switch (co.m_Wait)
            {
                case Coroutine.Wait.NextFrame: return phase == Coroutine.Wait.NextFrame && Time.s_FrameCount >= co.m_Frame;
                case Coroutine.Wait.Seconds: return phase == Coroutine.Wait.NextFrame && Time.s_FrameCount >= co.m_Frame && Time.s_Time >= co.m_Until - 1e-5;
                case Coroutine.Wait.EndOfFrame: return phase == Coroutine.Wait.EndOfFrame && Time.s_FrameCount >= co.m_Frame;
                case Coroutine.Wait.Fixed: return phase == Coroutine.Wait.Fixed && s_FixedTicks > co.m_FixedTick;
                case Coroutine.Wait.Async: return phase == Coroutine.Wait.NextFrame && Time.s_FrameCount >= co.m_Frame && ((AsyncOperation)co.m_WaitObj).isDone;
                case Coroutine.Wait.Custom:
                    if (phase != Coroutine.Wait.NextFrame) return false;
                    try { return !((CustomYieldInstruction)co.m_WaitObj).keepWaiting; }
                    catch (Exception e) { Debug.LogException(e, co.m_Owner); co.Stop(); return false; }
                default: return false;
            }
        }
        static void RunCoroutines(Coroutine.Wait phase)
        {
            Coroutines.RemoveAll(c => c.m_Done);
            foreach (Coroutine co in Coroutines.ToArray())
            {
                if (co.m_Done || co.m_Running) continue;
                if (co.m_Owner == null || co.m_Owner.m_Destroyed) { co.Stop(); continue; }
                if (Ready(co, phase)) { co.m_Wait = Coroutine.Wait.None; co.m_WaitObj = null; Advance(co); }
            }
        }

        // ---------- behaviours ----------
        static MonoBehaviour[] SortedBehaviours()
        {
            if (s_DeadObjects > 256) Compact();
            if (s_BehavioursDirty)
            {
                s_Behaviours.Sort((a, b) => a.m_Order != b.m_Order ? a.m_Order.CompareTo(b.m_Order) : a.m_Seq.CompareTo(b.m_Seq));
                s_BehavioursDirty = false;
            }
            return s_Behaviours.ToArray();
        }
        static void Compact()
        {
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_GameObjects.RemoveAll(g => g.m_Destroyed);
            s_ScriptableObjects.RemoveAll(s => s.m_Destroyed);
            Invokes.RemoveAll(e => e.Owner.m_Destroyed || !e.Owner.m_Invokes.Contains(e));
            s_DeadObjects = 0;
        }
        static void RunStarts()
        {
            foreach (MonoBehaviour mb in SortedBehaviours())
            {
                if (mb.m_Started || !mb.m_Awoken || mb.m_Destroyed || !mb.m_OnEnableCalled || !mb.isActiveAndEnabled) continue;
                mb.m_Started = true;
                if (mb.m_Msg.Start == null) continue;
                object r = Messages.Call(mb, mb.m_Msg.Start);
                if (r is IEnumerator e && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
        }
        static void RunPhase(Func<Messages.Set, MethodInfo> pick)
        {
            RunStarts();
            foreach (MonoBehaviour mb in SortedBehaviours())
            {
                MethodInfo m = pick(mb.m_Msg);
                if (m == null || !mb.m_Started || mb.m_Destroyed || !mb.m_OnEnableCalled || !mb.isActiveAndEnabled) continue;
                Messages.Call(mb, m);
            }
        }
        static void Hook(Action a)
        {
            if (a == null) return;
            foreach (Action d in a.GetInvocationList())
            {
                try { d(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in Invokes.ToArray())
            {
                MonoBehaviour mb = e.Owner;
                if (mb.m_Destroyed || !mb.m_Invokes.Contains(e)) { Invokes.Remove(e); continue; }
                if (Time.s_Time < e.Due - 1e-5) continue;
                if (e.Rate > 0f) e.Due += e.Rate; else { mb.m_Invokes.Remove(e); Invokes.Remove(e); }
                object r = Messages.Call(mb, e.Method);
                if (r is IEnumerator en && mb.isActiveAndEnabled) mb.StartCoroutine(en);
            }
        }

        // ---------- the frame ----------
        /// <summary>Runs one frame: Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, destroys, end of frame.</summary>
        public static void Step(float deltaTime = 1f / 30f)
        {
            if (s_InStep) throw new InvalidOperationException("EngineLoop.Step called from inside a frame");
            s_InStep = true;
            EnsureContext();
            try
            {
                SceneManager.ProcessPending();
                Time.BeginFrame(deltaTime);
                Hook(OnEarlyUpdate);
                ProcessDestroys(false);

                // fixed steps
                RunStarts();
                while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-6)
                {
                    Time.s_FixedTime += Time.fixedDeltaTime;
                    Time.s_InFixed = true;
                    try
                    {
                        RunPhase(s => s.FixedUpdate);
                        Hook(OnFixedUpdate);
                        s_FixedTicks++;
                        RunCoroutines(Coroutine.Wait.Fixed);
                    }
                    finally { Time.s_InFixed = false; }
                }

                RunPhase(s => s.Update);
                RunCoroutines(Coroutine.Wait.NextFrame);
                s_Context.Run();
                RunInvokes();
                Hook(OnUpdate);
                RunPhase(s => s.LateUpdate);
                Hook(OnLateUpdate);
                ProcessDestroys(false);
                RunCoroutines(Coroutine.Wait.EndOfFrame);
                Hook(OnEndOfFrame);
                ProcessDestroys(false);
            }
            finally
            {
                Time.s_FrameCount++;
                s_InStep = false;
            }
        }

        /// <summary>Runs frames of deltaTime until the given seconds of unscaled time have passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            int n = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            for (int i = 0; i < n; i++) Step(deltaTime);
        }


        /// <summary>Quits: raises Application.wantsToQuit/quitting and sends OnApplicationQuit to the live scripts.</summary>
        public static bool QuitRequested { get; private set; }
        public static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (MonoBehaviour mb in SortedBehaviours())
                if (!mb.m_Destroyed && mb.isActiveAndEnabled) Messages.Call(mb, mb.m_Msg.OnApplicationQuit);
            Application.RaiseQuitting();
            PlayerPrefs.Save();
        }

        /// <summary>Destroys every object and clears the engine state (tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in new List<GameObject>(s_GameObjects))
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyGameObjectNow(go);
            foreach (ScriptableObject so in s_ScriptableObjects.ToArray()) if (!so.m_Destroyed) so.DestroyNow();
            s_GameObjects.Clear(); s_Behaviours.Clear(); s_ScriptableObjects.Clear();
            Coroutines.Clear(); Invokes.Clear(); s_PendingDestroy.Clear(); s_Context.Clear();
            s_BehavioursDirty = false; s_DeadObjects = 0; s_FixedTicks = 0; s_InStep = false;
            s_AfterSceneLoadInits.Clear(); s_InitBeforeSceneDone = false; QuitRequested = false;
            Time.ResetAll();
            SceneManager.ResetAll();
        }
    }
}
