// Plays Unity's part: builds what each scene holds, runs the start-up methods, loads the first scene,
// runs the player loop frame by frame and prints the game's log.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Host
{
    public static partial class Program
    {
        public const int MainPageShown = 0, StoppedAfterFrames = 2;
        public const int GameServerPort = 27180;
        public const float FrameSeconds = 1f / 30f;
        // The sign-in and billing host the OneSDKMgr prefab holds (data/ServerState.json names the server-state address).
        public static readonly string SdkHost = $"http://127.0.0.1:{GameServerPort}/";
        static readonly Assembly GameAssembly = Assembly.Load("Game");

        public static int Main(string[] args)
        {
            int frames = args.Length > 0 ? int.Parse(args[0]) : 5500;
            return Run(frames, args.Length > 1 ? args[1..] : new string[0]);
        }

        /// <summary>Runs the game from its first scene, then the jobs named (none: the default run's taps); returns
        /// MainPageShown or StoppedAfterFrames.</summary>
        public static int Run(int frames, params string[] names)
        {
            ResetRunState();
            ReadNames(names);
            // The game's servers: server state, JSON-RPC game server, sign-in and billing, on 127.0.0.1 only.
            using var server = GameServerStandIn.GameServer.Start(GameServerPort);
            using var realtime = RealtimeServerStandIn.RealtimeServer.Start(27180);
            Console.WriteLine("host: registering scenes Level0 and Level1");
            EngineLoop.RegisterScene(0, "Level0", BuildLevel0);
            EngineLoop.RegisterScene(1, "Level1", BuildLevel1);
            EngineLoop.RegisterScene(2, "Level2_3D", BuildLevel2);
            RegisterBattleScenes();
            RegisterAirbaseScenes();
            EngineLoop.RunRuntimeInitializeMethods(GameAssembly);
            YooAsset.AssetProvider.Resolver = ResolveBattlePrefab;
            // The confirm dialog's prefab (DialogPage.Show opens "ConfirmPage") carries the DialogPage component.
            YooAsset.AssetProvider.Register("ui_prefab_ConfirmPage", YooAsset.YooAssets.LoadAssetSync<GameObject>("ui_prefab_DialogPage").AssetObject);
            RegisterTipsPrefab();
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                Console.WriteLine($"host: scene {scene.name} loaded (frame {EngineLoop.FrameCount})");
                if (scene.name == "Level1") ReportConfigLookup();
            };
            Console.WriteLine("host: loading Level0");
            SceneManager.LoadScene("Level0");
            // Frames run at the engine's pace (30 per second), so the game's web requests have time to be answered.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; i < frames; i++)
            {
                EngineLoop.Step(FrameSeconds);
                var wait = TimeSpan.FromSeconds((i + 1) * FrameSeconds) - clock.Elapsed;
                if (wait > TimeSpan.Zero) System.Threading.Thread.Sleep(wait);
                ReportPages();
                ReportMusic();
                ReportTips();
                ReportHudPanels();
                PlayerTaps();
                if (JobGaveUp != null)
                {
                    Console.WriteLine($"host: the run ends after {EngineLoop.FrameCount} frames: {JobGaveUp}");
                    return StoppedAfterFrames;
                }
                if (StayedOnBattlefield)
                {
                    Console.WriteLine($"host: the run ends on the airbase battlefield after {EngineLoop.FrameCount} frames");
                    return MainPageShown;
                }
                if (IsMainPageShown() && MainPageTapsDone)
                {
                    Console.WriteLine($"host: the main page is shown after {EngineLoop.FrameCount} frames");
                    return MainPageShown;
                }
            }
            Console.WriteLine($"host: stopped after {frames} frames; the main page was not shown");
            return StoppedAfterFrames;
        }

        // The config lookup Level1's Init makes, read back from the loaded tables.
        static void ReportConfigLookup()
        {
            var app = GameAssembly.GetType("Dravinix.CfgDataCollection").GetMethod("GetAppCfgData").Invoke(null, null);
            Console.WriteLine($"host: config AppCfgData.ServerTimezoneOffsetSeconds = {app.GetType().GetProperty("ServerTimezoneOffsetSeconds").GetValue(app)}");
        }

        // Prints each page (the launcher's built-in pages and the game's pages) when it is shown or closed.
        static readonly string[] PageTypes = { "Builtin.UI.BuiltinAbstractPage", "VelviVo.AbstractPage" };
        static readonly System.Collections.Generic.HashSet<string> ShownPages = new System.Collections.Generic.HashSet<string>();
        static void ReportPages()
        {
            var now = new System.Collections.Generic.HashSet<string>();
            foreach (var typeName in PageTypes)
            {
                var type = GameAssembly.GetType(typeName);
                var shown = type?.GetField("Shown");
                if (shown == null) continue;
                foreach (var page in Object.FindObjectsOfType(type))
                    if ((bool)shown.GetValue(page)) now.Add(page.name);
            }
            foreach (var name in now) if (ShownPages.Add(name)) Console.WriteLine($"host: page {name} shown (frame {EngineLoop.FrameCount})");
            ShownPages.RemoveWhere(name => !now.Contains(name) && Report($"host: page {name} closed (frame {EngineLoop.FrameCount})"));
            ReportedTexts.RemoveWhere(text => !ShownPages.Contains(text.Substring(0, text.IndexOf('.'))));
            ReportBoundTexts();
        }

        // What a shown page's Texts hold through their bindings (read from the Text, once per path each time the page is shown).
        static readonly System.Collections.Generic.HashSet<string> ReportedTexts = new System.Collections.Generic.HashSet<string>();
        static void ReportBoundTexts()
        {
            foreach (var page in Object.FindObjectsOfType<VelviVo.AbstractPage>())
                if (page.Shown)
                    foreach (var binding in page.GetComponentsInChildren<UGUITextBinding>())
                        if (binding.Label != null && !string.IsNullOrEmpty(binding.Label.text) && ReportedTexts.Add(page.name + "." + binding.Path))
                            Console.WriteLine($"host: page {page.name} shows {binding.Path} \"{binding.Label.text}\" in its Text (frame {EngineLoop.FrameCount})");
        }
        static bool Report(string line) { Console.WriteLine(line); return true; }

        // The account UI's prefabs ("lanviro_res_<Class>"): the class's component with the children its serialized
        // fields point to (buttons, inputs, toggles, sub-panels…) and its buttons wired to its handlers, as the prefab
        // holds them; built once, kept inactive.
        static readonly System.Collections.Generic.Dictionary<string, GameObject> AccountUiPrefabs = new System.Collections.Generic.Dictionary<string, GameObject>();
        static GameObject _accountUiHolder;
        static Object ResolveAccountUiPrefab(string location, Type type)
        {
            const string prefix = "lanviro_res_", planePrefix = "FighterPrefabs_";
            if (!type.IsAssignableFrom(typeof(GameObject))) return null;
            if (AccountUiPrefabs.TryGetValue(location, out var cached)) return cached;
            // A player plane's prefab carries its hierarchy keeper (the plane's parts and material loader).
            var component = location.StartsWith(prefix, StringComparison.Ordinal) ? FindGameComponentType(location.Substring(prefix.Length))
                : location.StartsWith(planePrefix, StringComparison.Ordinal) ? FindGameComponentType("PlayerPlanePrefabHierarchyKeeper") : null;
            if (component == null) return null;
            if (_accountUiHolder == null)
            {
                _accountUiHolder = new GameObject("[account UI prefabs]");
                _accountUiHolder.SetActive(false);
                Object.DontDestroyOnLoad(_accountUiHolder);
            }
            var go = Child(_accountUiHolder.transform, location.StartsWith(prefix, StringComparison.Ordinal) ? location.Substring(prefix.Length) : location);
            FillSerializedFields(go.AddComponent(component), 4);
            foreach (var sub in go.GetComponentsInChildren<Dravinix.LanviRo.LanviRoSubLogin>(true))
            {
                // The login tabs: each shows its own panel and hides the other.
                LoginTab(sub.ButtonPassLogin, sub.PasswordLogin, sub.VerifyCodeLogin);
                LoginTab(sub.ButtonCodeLogin, sub.VerifyCodeLogin, sub.PasswordLogin);
            }
            CompleteAccountUiPrefab(go);
            return AccountUiPrefabs[location] = go;
        }

        static void LoginTab(UnityEngine.UI.Button tab, Component shows, Component hides)
        {
            UnityEditor.Events.UnityEventTools.AddBoolPersistentListener(tab.onClick, shows.gameObject.SetActive, true);
            UnityEditor.Events.UnityEventTools.AddBoolPersistentListener(tab.onClick, hides.gameObject.SetActive, false);
        }

        static Type FindGameComponentType(string name)
        {
            foreach (var t in GameAssembly.GetTypes())
                if (t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType) return t;
            return null;
        }

        static void FillSerializedFields(Component component, int depth)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var t = component.GetType(); t != null && t.Assembly == GameAssembly; t = t.BaseType)
                foreach (var field in t.GetFields(flags | BindingFlags.DeclaredOnly))
                {
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField), false)) || field.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (field.GetValue(component) != null) continue;
                    var ft = field.FieldType;
                    if (ft == typeof(GameObject))
                        field.SetValue(component, Child(component, field.Name));
                    else if (ft == typeof(Transform) || ft == typeof(RectTransform))
                        field.SetValue(component, Child(component, field.Name).transform);
                    // A page's view is the one its own object carries, as the prefab points to it.
                    else if (field.Name == "_view" && component.GetComponent(ft) is Component own)
                        field.SetValue(component, own);
                    else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.IsGenericType && (ft.Assembly != GameAssembly || depth > 0))
                    {
                        // Each part sits in its own container, as in the prefab, so hiding a part's parent hides only that part.
                        var child = Child(Child(component, field.Name + " (holder)").transform, field.Name).AddComponent(ft);
                        field.SetValue(component, child);
                        if (ft.Assembly == GameAssembly) FillSerializedFields(child, depth - 1);
                    }
                }
            // The prefab's buttons and toggles call the component's handlers.
            YooAsset.AssetProvider.WireHandlers(component, FindGameComponentType("LanviRoCustomButton") ?? typeof(UnityEngine.UI.Button));
        }

        static GameObject Child(Transform parent, string name) => Child((Component)parent, name);
        static GameObject Child(Component parent, string name)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        static bool IsMainPageShown()
        {
            var isPageActive = GameAssembly.GetType("VelviVo.PageMgr")?.GetMethod("IsPageActive", new[] { typeof(string) });
            return isPageActive != null && (bool)isPageActive.Invoke(null, new object[] { "MainPage" });
        }

        // The objects a scene would hold: the UI root with its page parents, DontDestroy/Back and the event system.
        static Transform BuildCommon()
        {
            var uiParent = new GameObject("UIParent", typeof(RectTransform), typeof(Canvas), typeof(UnityEngine.UI.CanvasScaler));
            // TipsParent holds the text tips TipsMgr shows (found by name).
            foreach (var parent in new[] { "BaseParent", "PopParent", "SurfaceParent", "BlockParent", "TipsParent" })
                new GameObject(parent, typeof(RectTransform)).transform.SetParent(uiParent.transform, false);
            if (GameObject.Find("DontDestroy") == null)
            {
                var dontDestroy = new GameObject("DontDestroy");
                new GameObject("Back").transform.SetParent(dontDestroy.transform, false);
                Object.DontDestroyOnLoad(dontDestroy);
            }
            new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
            return uiParent.transform;
        }

        static void BuildLevel0(Scene scene)
        {
            var uiParent = BuildCommon();
            var app = new GameObject("App");
            Object.DontDestroyOnLoad(app);
            AddGameComponent(app, "AppSettings");
            AddGameComponent(app, "LanguageManager");
            var level0 = new GameObject("Level0");
            level0.SetActive(false);
            SetField(AddGameComponent(level0, "Level0"), "UIParent", uiParent);
            level0.SetActive(true);
        }

        static void BuildLevel1(Scene scene)
        {
            var uiParent = BuildCommon();
            var level1 = new GameObject("Level1");
            level1.SetActive(false);
            var component = AddGameComponent(level1, "Level1");
            SetField(component, "UIParent", uiParent);
            // The audio prefab: the sound manager, and the music player with its audio source.
            var audio = Prefab("AudioManager", "Dravinix.AudioManager");
            if (audio != null)
            {
                audio.gameObject.AddComponent<AudioSource>();
                AddGameComponent(audio.gameObject, "Dravinix.BGMController");
            }
            SetField(component, "AudioManager", audio);
            // The Photon prefab: the plugin with the offline room's server beside it.
            var photon = Prefab("PhotonPlugin", "Photon.PhotonPlugin");
            AddGameComponent(photon.gameObject, "Photon.PhotonPluginServer");
            SetField(component, "PhotonPrefab", photon);
            // The realtime prefab: the manager and its realtime client (the login answer names the server address).
            var realtimeMgr = Prefab("RealtimeMgr", "Dravinix.Realtime.RealtimeMgr");
            if (realtimeMgr != null)
            {
                SetField(realtimeMgr, "Realtime", AddGameComponent(realtimeMgr.gameObject, "Dravinix.Realtime.Realtime"));
                // The realtime services the prefab carries beside the manager (groups, chat, online states, sync).
                foreach (var name in new[] { "TBGroupMgr", "CLGroupMgr", "GroupMgr", "InfiniteBattleGroupMgr", "TerritoryDataMgr", "OnlineStateMgr", "RealtimeMsgMgr", "IMMgr", "DataSyncMgr" })
                    AddGameComponent(realtimeMgr.gameObject, "Dravinix.Realtime." + name);
            }
            SetField(component, "RealtimeMgrPrefab", realtimeMgr);
            // The scene's SDK start-up object: it initialises analytics and then reports SDKInit.Inited, which Level1 waits for.
            AddGameComponent(new GameObject("SDKInit"), "Dravinix.SDKInit");
            RegisterOneSdkPrefab();
            level1.SetActive(true);
        }

        // The OneSDKMgr prefab that Level1 instantiates through the asset package, with the fields its scene data holds.
        static void RegisterOneSdkPrefab()
        {
            var oneSdk = Prefab("OneSDKMgr", "Dravinix.OneSDK.OneSDKMgr");
            if (oneSdk == null) return;
            SetField(oneSdk, "IpHost", SdkHost);
            // The app's id and key with the sign-in and billing host (the stand-in accepts any).
            SetField(oneSdk, "AppId", "local-app");
            SetField(oneSdk, "AppKey", "local-key");
            SetField(oneSdk, "CallingCountryCodeAsset", YooAsset.YooAssets.LoadAssetSync<TextAsset>("CallingCountryCode")?.AssetObject);
            YooAsset.AssetProvider.Register("OneSDKMgr", oneSdk.gameObject);
        }

        // The text tip's prefab ("TipsPrefab", loaded by TipsMgr): the tip's canvas group and rect, its TextTipData and its Text.
        static void RegisterTipsPrefab()
        {
            var tip = Prefab("TipsPrefab", "VelviVo.TextTipData");
            var text = Child(tip, "Text").AddComponent<UnityEngine.UI.Text>();
            SetField(tip, "canvasGroup", tip.gameObject.AddComponent<CanvasGroup>());
            SetField(tip, "rectTransform", tip.gameObject.AddComponent<RectTransform>());
            SetField(tip, "text", text);
            YooAsset.AssetProvider.Register("ui_prefab_TipsPrefab", tip.gameObject);
        }

        // Prints each text tip (TipsMgr's TextTipData) when it starts to show.
        static readonly System.Collections.Generic.Dictionary<VelviVo.TextTipData, string> ShownTips = new System.Collections.Generic.Dictionary<VelviVo.TextTipData, string>();
        static void ReportTips()
        {
            foreach (var tip in Object.FindObjectsOfType<VelviVo.TextTipData>())
            {
                var now = tip.IsPlaying ? tip.text.text : null;
                if (ShownTips.TryGetValue(tip, out var was) && was == now) continue;
                ShownTips[tip] = now;
                if (now != null) Console.WriteLine($"host: tip \"{now}\" shows under {tip.transform.parent?.name} (frame {EngineLoop.FrameCount})");
            }
        }

        // A prefab the scene references: an inactive template carrying the game's component.
        static Component Prefab(string name, string typeName)
        {
            var holder = new GameObject(name + " (prefab)");
            holder.SetActive(false);
            Object.DontDestroyOnLoad(holder);
            var template = new GameObject(name);
            template.transform.SetParent(holder.transform, false);
            return AddGameComponent(template, typeName);
        }

        static Component AddGameComponent(GameObject go, string typeName)
        {
            var type = GameAssembly.GetType(typeName);
            if (type == null)
            {
                Console.WriteLine($"host: {typeName} is not in the build yet");
                return null;
            }
            return go.AddComponent(type);
        }

        static void SetField(Component component, string field, object value)
        {
            if (component == null || value == null) return;
            component.GetType().GetField(field)?.SetValue(component, value);
        }
    }
}
