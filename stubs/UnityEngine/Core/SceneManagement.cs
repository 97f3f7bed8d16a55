// Stand-in for UnityEngine.SceneManagement (plain .NET): a scene is whatever the host registered to build it.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }
    [Flags] public enum LocalPhysicsMode { None = 0, Physics2D = 1, Physics3D = 2 }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        internal SceneManager.SceneData Data { get { return SceneManager.Get(m_Handle); } }

        public int handle { get { return m_Handle; } }
        public string name { get { SceneManager.SceneData d = Data; return d != null ? d.Name : null; } }
        public int buildIndex { get { SceneManager.SceneData d = Data; return d != null ? d.BuildIndex : -1; } }
        public bool isLoaded { get { SceneManager.SceneData d = Data; return d != null && d.Loaded; } }
        public bool IsValid() { return Data != null; }
        public GameObject[] GetRootGameObjects() { List<GameObject> l = new List<GameObject>(); GetRootGameObjects(l); return l.ToArray(); }
        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            // An unloaded or invalid scene just yields no objects in this stub, where Unity throws
            // an ArgumentException.
            rootGameObjects.Clear();
            foreach (GameObject go in EngineLoop.AllGameObjects())
                if (go.m_SceneHandle == m_Handle && go.m_Transform.m_Parent == null) rootGameObjects.Add(go);
        }
        public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
        public override bool Equals(object obj) { return obj is Scene s && s.m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public override string ToString() { return name ?? "(invalid scene)"; }
    }

    public static class SceneManager
    {
        internal sealed class SceneData { public int Handle; public string Name; public int BuildIndex = -1; public bool Loaded; }
        sealed class Registration { public string Name; public int BuildIndex; public Action<Scene> Build; }
        sealed class Pending { public string Name; public int BuildIndex = -1; public LoadSceneMode Mode; public AsyncOperation Op; public Scene Unload; public int Frame; }

        const int DontDestroyHandle = 1;
        static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<Registration> s_Registered = new List<Registration>();
        static readonly List<Pending> s_Pending = new List<Pending>();
        static int s_NextHandle = 2, s_Active, s_Building;
        static bool s_Loading;
        internal static bool AnySceneLoaded;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static SceneData Get(int handle) { s_Scenes.TryGetValue(handle, out SceneData d); return d; }
        internal static int DontDestroyScene
        {
            get
            {
                if (!s_Scenes.ContainsKey(DontDestroyHandle)) s_Scenes[DontDestroyHandle] = new SceneData { Handle = DontDestroyHandle, Name = "DontDestroyOnLoad", Loaded = true };
                return DontDestroyHandle;
            }
        }
        internal static int ActiveHandleForNew
        {
            get
            {
                if (s_Building != 0) return s_Building;
                if (s_Active == 0) s_Active = NewScene("", -1).Handle;
                return s_Active;
            }
        }
        static SceneData NewScene(string name, int buildIndex)
        {
            SceneData d = new SceneData { Handle = s_NextHandle++, Name = name, BuildIndex = buildIndex, Loaded = true };
            s_Scenes[d.Handle] = d;
            s_Loaded.Add(d);
            return d;
        }

        internal static void Register(string name, int buildIndex, Action<Scene> build)
        {
            s_Registered.RemoveAll(r => r.Name == name);
            s_Registered.Add(new Registration { Name = name, BuildIndex = buildIndex, Build = build });
        }
        static Registration Find(string name, int buildIndex)
        {
            foreach (Registration r in s_Registered)
                if (name != null ? (r.Name == name || (name.EndsWith("/" + r.Name + ".unity"))) : r.BuildIndex == buildIndex) return r;
            return null;
        }

        public static int sceneCount { get { return s_Loaded.Count; } }
        public static Scene GetActiveScene() { return new Scene(ActiveHandleForNew); }
        public static bool SetActiveScene(Scene scene)
        {
            SceneData d = scene.Data;
            if (d == null || !d.Loaded || d.Handle == DontDestroyHandle) { Debug.LogError("SceneManager.SetActiveScene failed; scene is not loaded"); return false; }
            Scene prev = GetActiveScene();
            s_Active = d.Handle;
            if (prev.handle != d.Handle) Raise(activeSceneChanged, h => h(prev, scene));
            return true;
        }
        public static Scene GetSceneAt(int index) { return new Scene(s_Loaded[index].Handle); }
        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData d in s_Loaded) if (d.Name == name) return new Scene(d.Handle);
            return default(Scene);
        }
        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            foreach (SceneData d in s_Loaded) if (d.BuildIndex == buildIndex && buildIndex >= 0) return new Scene(d.Handle);
            return default(Scene);
        }

        // ---- load ----
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(new Pending { Name = sceneName, Mode = mode }, true); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Queue(new Pending { BuildIndex = sceneBuildIndex, Mode = mode }, true); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(new Pending { Name = sceneName, Mode = mode, Op = new AsyncOperation() }, false); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Queue(new Pending { BuildIndex = sceneBuildIndex, Mode = mode, Op = new AsyncOperation() }, false); }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneData d = scene.Data;
            // The only loaded scene can be unloaded in this stub, unlike Unity, which refuses to
            // unload the last scene.
            if (d == null || !d.Loaded || d.Handle == DontDestroyHandle) return null;
            return Queue(new Pending { Unload = scene, Op = new AsyncOperation() }, false);
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex)); }

        // A synchronous load outside a frame happens at once; inside a frame it happens at the start of the next one (as in Unity).
        // Asynchronous loads and unloads finish at the start of a later frame.
        static AsyncOperation Queue(Pending p, bool sync)
        {
            if (sync && !EngineLoop.InStep && !s_Loading && s_Pending.Count == 0) { Execute(p); return null; }
            p.Frame = EngineLoop.InStep ? Time.s_FrameCount + 1 : Time.s_FrameCount;
            if (sync) p.Frame = 0;
            s_Pending.Add(p);
            return p.Op;
        }

        internal static void ProcessPending()
        {
            while (s_Pending.Count > 0)
            {
                Pending p = s_Pending[0];
                if (p.Frame > Time.s_FrameCount) return;
                if (p.Op != null && !p.Op.allowSceneActivation && p.Unload.handle == 0) { p.Op.m_Progress = 0.9f; return; }
                s_Pending.RemoveAt(0);
                Execute(p);
            }
        }

        static void Execute(Pending p)
        {
            s_Loading = true;
            try
            {
                if (p.Unload.handle != 0) { UnloadNow(p.Unload.Data); p.Op.Complete(); return; }
                Registration reg = Find(p.Name, p.BuildIndex);
                string name = reg != null ? reg.Name : p.Name;
                // An unregistered scene loads empty here with a warning; Unity logs an error and
                // loads nothing.
                if (reg == null)
                {
                    Debug.LogWarning("Scene '" + (p.Name ?? p.BuildIndex.ToString()) + "' was not registered with EngineLoop.RegisterScene; loading it empty.");
                    if (name == null) name = "Scene" + p.BuildIndex;
                }
                if (p.Mode == LoadSceneMode.Single)
                    foreach (SceneData d in s_Loaded.ToArray()) UnloadNow(d);
                Scene prevActive = s_Active != 0 ? new Scene(s_Active) : default(Scene);
                SceneData nd = NewScene(name, reg != null ? reg.BuildIndex : p.BuildIndex);
                Scene scene = new Scene(nd.Handle);
                if (p.Mode == LoadSceneMode.Single || s_Active == 0) s_Active = nd.Handle;
                int prevBuilding = s_Building;
                s_Building = nd.Handle;
                try
                {
                    if (reg != null && reg.Build != null) reg.Build(scene);
                }
                catch (Exception e) { Debug.LogException(e); }
                finally { s_Building = prevBuilding; }
                if (p.Mode == LoadSceneMode.Single) Time.MarkLevelLoaded();
                AnySceneLoaded = true;
                Raise(sceneLoaded, h => h(scene, p.Mode));
                if (p.Op != null) p.Op.Complete();
                if (s_Active == nd.Handle && prevActive.handle != nd.Handle) Raise(activeSceneChanged, h => h(prevActive, scene));
                EngineLoop.RunAfterSceneLoadInits();
            }
            finally { s_Loading = false; }
        }

        static void UnloadNow(SceneData d)
        {
            if (d == null || !d.Loaded) return;
            Scene s = new Scene(d.Handle);
            foreach (GameObject go in s.GetRootGameObjects()) go.DestroyNow();
            d.Loaded = false;
            s_Loaded.Remove(d);
            if (s_Active == d.Handle) s_Active = s_Loaded.Count > 0 ? s_Loaded[0].Handle : 0;
            Raise(sceneUnloaded, h => h(s));
        }

        static void Raise<T>(T handlers, Action<T> call) where T : Delegate
        {
            if (handlers == null) return;
            foreach (Delegate d in handlers.GetInvocationList())
            {
                try { call((T)d); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void ResetAll()
        {
            s_Scenes.Clear(); s_Loaded.Clear(); s_Registered.Clear(); s_Pending.Clear();
            s_NextHandle = 2; s_Active = 0; s_Building = 0; s_Loading = false; AnySceneLoaded = false;
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }
    }
}
