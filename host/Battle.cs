// The battle's scenes as they hold them: the loading scene Level3, the battle scene Level4 with its managers,
// and the tutorial's terrain; and the battle prefabs the asset package hands out (planes, weapons, effects).
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Host
{
    public static partial class Program
    {
        // The managers the battle scene holds (the code finds them with FindObjectOfType / MonoSingleton.Inst).
        static readonly string[] Level4Managers =
        {
            "Photon.BattlefieldMgr", "Dravinix.BattleManager", "BattlefieldUnitsMgr", "Dravinix.CameraManager", "ControlInputMgr",
            "FadeControl", "Dravinix.KillInfoMgr", "InstanceObjMgr", "Dravinix.Radar", "Dravinix.MissileRadar", "Dravinix.EnterAnimMgr",
            "Dravinix.ExplosionManager", "Dravinix.CameraCloseUp", "Dravinix.OutsideCameraManager", "StatusManager", "Dravinix.TargetRectMgr",
            "Dravinix.WatchFightMgr", "Dravinix.WorldParticleUnitMgr", "CullingGroupMgr", "Dravinix.BombIndicatorMgr", "Dravinix.OutlineMgr",
            "Scheduler", "Dravinix.PoolManager", "Dravinix.TextInterceptionMgr", "Dravinix.TextManager",
        };

        // The battle prefabs by location prefix → the component their root carries; pages of the battle by name.
        static readonly (string Prefix, string Component)[] BattlePrefabs =
        {
            ("game_etc_prefab_Player", "PlayerPlaneHierarchyKeeper"), ("FighterPrefabs_", "PlayerPlanePrefabHierarchyKeeper"), ("AIFighterPrefabs_", "AIPlaneHierarchyKeeper"),
            ("game_etc_prefab_Trail", "TrailRender"), ("game_etc_prefab_MissileTrace", "MissileTrace"), ("game_etc_prefab_MissileChunk", "MissileChunk"), ("game_etc_prefab_InstantBullet", "BulletMove"),
            ("ui_prefab_BattlefieldGuideDialog", "VelviVo.BattlefieldGuideDialog_UGUI"), ("ui_prefab_TargetRect", "Dravinix.TargetRect"),
            // The explosion effects and wreckage the pool manager keeps.
            ("game_etc_prefab_PlaneDebris", "Dravinix.PlaneDebris"), ("game_etc_prefab_PlayerPlaneDebris", "Dravinix.PlaneDebris"),
            ("game_etc_prefab_BigExplosion", "ExplosionParticlesControl"), ("game_etc_prefab_BigExplosionPlayer", "ExplosionParticlesControl"),
            ("game_etc_prefab_MissileExplosionShort", "ExplosionParticlesControl"), ("game_etc_prefab_MissileExplosionLong", "ExplosionParticlesControl"),
            ("game_etc_prefab_MissileToTerrainExplosion", "ExplosionParticlesControl"), ("game_etc_prefab_MissileToWaterExplosion", "ExplosionParticlesControl"),
            ("game_etc_prefab_CannonExplosion", "ExplosionParticlesControl"), ("game_etc_prefab_CannonToTerrainExplosion", "ExplosionParticlesControl"),
            ("game_etc_prefab_CannonToWaterExplosion", "ExplosionParticlesControl"), ("game_etc_prefab_GroundUnitExplosion", "ExplosionParticlesControl"),
            ("game_etc_prefab_CarrierExplosion", "ExplosionParticlesControl"), ("game_etc_prefab_DestroyerExplosion", "ExplosionParticlesControl"),
            ("game_etc_prefab_BombExplosion", "ExplosionParticlesControl"), ("game_etc_prefab_BombExplosion_TerritoryOrBuild", "ExplosionParticlesControl"),
            ("game_etc_prefab_BombExplosion_Water", "ExplosionParticlesControl"), ("game_etc_prefab_LaserExplosion_Hit", "ExplosionParticlesControl"),
            // Weapon models carry their mesh on the root.
            ("missile_prefab_", "MeshRenderer"), ("bomb_prefab_", "MeshRenderer"), ("ui_prefab_ArrowRadar", "Dravinix.ArrowBehaviour"), ("ui_prefab_MissileArrowRadar", "Dravinix.ArrowBehaviour"),
            // The map missions' other units: the sweep's balloon bomb, the pilotless mission's drone (an AI plane's keeper).
            ("etc_unit_prefab_BalloonBomb", "Dravinix.BalloonBombHierarchyKeeper"), ("etc_unit_prefab_P1", "AIPlaneHierarchyKeeper"),
            // The air raid's ground target.
            ("etc_unit_prefab_RadarUnit", "RadarUnitHierarchyKeeper"),
            // An airbase's facility in battle (AirbaseFacility_<its common type>); its model is the asset package's blank one.
            ("etc_unit_prefab_AirbaseFacility_", "Dravinix.AirBaseFacilityHierarchyKeeper"),
        };
        // A plane prefab: the parts its root carries beside its keeper, and its child nodes ("path:Part,Part") as the
        // keeper's OnValidate finds them by name (the editor ran it when the prefab was saved).
        static readonly (string Keeper, string[] Parts, string[] Nodes)[] RootParts =
        {
            // Pages whose code finds their parts by path.
            ("HUDPage", new string[0], new[] { "Left/PosAdapter/Container/Joysticks/Joystick:TouchJoyStick", "TopRight/PosAdapter/Container/PauseBtn",
                                                  "Right/PosAdapter/Container/FireBtns/MissileBtn", CannonButton, "TopRight/PosAdapter/Container/Spectator:SpectatorContext" }),
            ("HUDTutorialPage_UGUI", new string[0], new[] { "Top/LeftTilt", "Top/RightTilt", "Top/SwipeLeft/Sprite_hand", "Top/SwipeRight/Sprite_hand", "Top/SwipeDown/Sprite_hand", "Top/TopTitle/Text:Text", "Finger", "Handle" }),
            ("PlayerPlaneHierarchyKeeper", new[] { "UnitManager", "MissileTarget", "TargetLockerManager", "PlayerControl5", "ExecuteOrder", "SpeedControl", "PlayerAerobaticControl", "PlayerAutoPilot" },
             new[] { "CameraOffset/CameraAero/MainCamera:Camera,ZoomCameraCombine", "CameraOffset/CameraAero/MainCamera/TrailCamera:Camera", "CameraOffsetTemp", "PlayerTemp",
                     "Fighter/FighterRotate/AeroRotate/LayerX/Master/EccentricWheel", "Fighter/TL", "Fighter/TR" }),
            ("PlayerPlanePrefabHierarchyKeeper", new string[0], new[] { "CannonGun", "Lz", "DC", "TL", "TR", "ML0", "ML1", "MR0", "MR1" }),
            // The missile trace holds one model for each weapon id (M1…M14); its trail chunk, the trail and one material for each.
            ("MissileTrace", new[] { "MissileModelManager", "BoxCollider", "MissileBoxCollider" }, Numbered("M", 14)),
            ("MissileChunk", new[] { "AraTrail" }, new string[0]), ("BulletMove", new[] { "BoxCollider" }, new string[0]),
            // The enemy's root carries its hit box (sized by AppearanceControl).
            ("AIPlaneHierarchyKeeper", new[] { "UnitManager", "MissileTarget", "AIControl", "BoxCollider" },
             new[] { "Fighter/TL", "Fighter/TR", "Fighter/ML0", "Fighter/ML1", "Fighter/MR0", "Fighter/MR1" }),
            // A prefab named by its location: the drone flies under PilotlessControl and carries no trails or missiles.
            ("etc_unit_prefab_P1", new[] { "UnitManager", "MissileTarget", "PilotlessControl", "BoxCollider" }, new[] { "Fighter" }),
            ("BalloonBombHierarchyKeeper", new[] { "UnitManager", "MissileTarget", "BalloonBombControl", "CapsuleCollider", "MeshRenderer" }, new string[0]),
            // A ground unit's root carries its model's renderer and its hit box.
            ("RadarUnitHierarchyKeeper", new[] { "UnitManager", "MissileTarget", "BoxCollider", "MeshRenderer" }, new string[0]),
            ("AirBaseFacilityHierarchyKeeper", new[] { "UnitManager", "MissileTarget", "Dravinix.AirbaseFacilityModelLoader", "BoxCollider" }, new string[0]),
        };
        const string CannonButton = "Right/PosAdapter/Container/FireBtns/CannonBtn";
        // The HUD's panels (017 TweenHUDPanelPart) and the off-screen pose each slides in from, as the prefab sets it.
        static readonly (string Node, Vector3 From)[] HudPanels =
            { ("Left/PosAdapter/Container", new Vector3(-600, 0, 0)), ("Right/PosAdapter/Container", new Vector3(600, 0, 0)), ("TopRight/PosAdapter/Container", new Vector3(0, 300, 0)) };
        static string[] Numbered(string prefix, int count) { var names = new string[count]; for (var i = 0; i < count; i++) names[i] = prefix + (i + 1); return names; }
        static readonly string[] BattlePages = { "HUDPage", "HUDTutorialPage_UGUI", "BattlefieldGuideDialog_UGUI", "PopPage_ControlPage", "PopPage_CalibratePage" };
        static readonly System.Collections.Generic.Dictionary<string, GameObject> BattlePrefabCache = new System.Collections.Generic.Dictionary<string, GameObject>();
        static GameObject _battlePrefabHolder;

        // The asset package's battle prefabs: the root's component with the parts its serialized fields point to.
        static Object ResolveBattlePrefab(string location, Type type)
        {
            if (!type.IsAssignableFrom(typeof(GameObject))) return ResolveAccountUiPrefab(location, type);
            if (BattlePrefabCache.TryGetValue(location, out var cached)) return cached;
            Type component = null;
            // An entry ending in "_" names a family of prefabs by prefix, any other entry one prefab.
            foreach (var (prefix, name) in BattlePrefabs)
                if (prefix.EndsWith("_") ? location.StartsWith(prefix, StringComparison.Ordinal) : location == prefix) component = name == "MeshRenderer" ? typeof(MeshRenderer) : GameAssembly.GetType(name) ?? FindGameComponentType(name);
            if (component == null && location.StartsWith("ui_prefab_", StringComparison.Ordinal) && Array.IndexOf(BattlePages, location.Substring(10)) >= 0)
                component = FindGameComponentType(location.Substring(10));
            if (component == null) return ResolveAccountUiPrefab(location, type);
            if (_battlePrefabHolder == null)
            {
                _battlePrefabHolder = new GameObject("[battle prefabs]");
                _battlePrefabHolder.SetActive(false);
                Object.DontDestroyOnLoad(_battlePrefabHolder);
            }
            var go = Child(_battlePrefabHolder.transform, location.StartsWith("ui_prefab_", StringComparison.Ordinal) ? location.Substring(10) : location);
            var root = go.AddComponent(component);
            if (component.Name == "AIPlaneHierarchyKeeper") go.layer = LayerMask.NameToLayer("FightUnit"); // a plane's hit box is on the fight-unit layer, as the flags' triggers ask
            if (component.Name == "AirBaseFacilityHierarchyKeeper") go.layer = LayerMgr.Layer_Building; // a facility's hit box is a building's, where bombs go off
            var key = Array.Exists(RootParts, r => r.Keeper == location) ? location : component.Name;
            foreach (var (keeper, parts, nodes) in RootParts)
                if (keeper == key) BuildPrefabNodes(root, parts, nodes);
            // A missile's fields of its own kind (the missile it chases) are set when it flies, not held by the prefab.
            FillBattleFields(root, root is MissileTrace ? 0 : 3);
            // The HUD's cannon button fires while held: its event trigger calls the page's press and release.
            if (root is HUDPage hud)
            {
                // Its panels, listed in PanelParts as the page's OnValidate saved them in the prefab.
                foreach (var (node, from) in HudPanels) hud.transform.Find(node).gameObject.AddComponent<TweenHUDPanelPart>().FromLocalPosition = from;
                hud.PanelParts = hud.GetComponentsInChildren<TweenHUDPanelPart>(true);
                var trigger = hud.transform.Find(CannonButton).gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
                foreach (var (id, call) in new (UnityEngine.EventSystems.EventTriggerType, UnityEngine.Events.UnityAction)[] { (UnityEngine.EventSystems.EventTriggerType.PointerDown, hud.CannonPress), (UnityEngine.EventSystems.EventTriggerType.PointerUp, hud.CannonRelease) })
                {
                    var entry = new UnityEngine.EventSystems.EventTrigger.Entry { eventID = id };
                    UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(entry.callback, call);
                    trigger.triggers.Add(entry);
                }
            }
            return BattlePrefabCache[location] = go;
        }

        // What a part's object carries beside the part (its code takes them with GetComponent).
        static readonly (string Part, Type Beside)[] PartsBeside =
        {
            ("KillInfo", typeof(UnityEngine.UI.Image)), ("TwinkleCanvasGroup", typeof(UnityEngine.UI.Image)), ("TwinkleCanvasGroup", typeof(CanvasGroup)), ("BoundingEllipse", typeof(LineRenderer)),
            ("ZoomCameraCombine", typeof(Camera)), ("InGameLabelItem", typeof(UIBinding.RootModelView)), ("SpectatorContext", typeof(UIBinding.RootModelView)),
        };

        // The serialized fields as a prefab holds them: parts (FillSerializedFields), and empty lists and arrays.
        static void FillBattleFields(Component component, int depth)
        {
            FillSerializedFields(component, depth);
            foreach (var part in component.GetComponentsInChildren<Component>(true))
                if (part != null && part.GetType().Assembly == GameAssembly) FillPlainFields(part);
            foreach (var part in component.GetComponentsInChildren<Component>(true))
                foreach (var (name, beside) in PartsBeside)
                    if (part != null && part.GetType().Name == name && part.GetComponent(beside) == null) part.gameObject.AddComponent(beside);
            // A line renderer draws with the material the prefab gives it.
            foreach (var line in component.GetComponentsInChildren<LineRenderer>(true))
                if (line.sharedMaterial == null) line.sharedMaterial = new Material((Shader)null) { name = "Line" };
        }

        // The HUD's panels slide in when the page is first shown: their pose read once the tween's 0.25 s have passed.
        static int _hudPanelsReadAt = -1;
        static void ReportHudPanels()
        {
            if (_hudPanelsReadAt < 0 && ShownPages.Contains("HUDPage")) _hudPanelsReadAt = EngineLoop.FrameCount + (int)Math.Ceiling(0.25f / FrameSeconds);
            if (_hudPanelsReadAt < 0 || EngineLoop.FrameCount < _hudPanelsReadAt || !(ShownPage("HUDPage") is HUDPage hud)) return;
            foreach (var part in hud.PanelParts)
                Console.WriteLine($"host: HUDPage's {part.transform.parent.parent.name}/{part.transform.parent.name}/{part.name} tweens in from {part.FromLocalPosition} to {part.transform.localPosition}, scale {part.transform.localScale} (frame {EngineLoop.FrameCount})");
            _hudPanelsReadAt = int.MaxValue;
        }

        static void BuildPrefabNodes(Component keeper, string[] parts, string[] nodes)
        {
            var go = keeper.gameObject;
            if (parts.Length > 0) go.AddComponent<AudioSource>();
            foreach (var part in parts) go.AddComponent(GameAssembly.GetType(part) ?? FindGameComponentType(part) ?? typeof(Component).Assembly.GetType("UnityEngine." + part) ?? typeof(Ara.AraTrail).Assembly.GetType("Ara." + part));
            // Weapons sit on the weapon layer; a shell's box is a trigger (a missile's code makes its own one).
            if (keeper is MissileTrace || keeper is BulletMove)
            {
                go.layer = LayerMgr.Layer_Weapon;
                go.GetComponent<BoxCollider>().isTrigger = true;
            }
            if (keeper is MissileChunk chunk)
            {
                chunk.Materials = new System.Collections.Generic.List<Material>();
                for (var i = 0; i < 14; i++) chunk.Materials.Add(new Material((Shader)null) { name = "M" + (i + 1) });
            }
            // A balloon takes one of its materials at random.
            if (keeper is Dravinix.BalloonBombHierarchyKeeper balloon) balloon.Materials = new[] { new Material((Shader)null) { name = "Balloon" } };
            var named = new System.Collections.Generic.Dictionary<string, Transform>();
            foreach (var node in nodes)
            {
                var path = node.Split(':');
                var at = go.transform;
                foreach (var name in path[0].Split('/'))
                {
                    var next = at.Find(name);
                    if (next == null) (next = (go.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name)).transform).SetParent(at, false);
                    named[name] = at = next;
                }
                if (path.Length > 1)
                    foreach (var part in path[1].Split(','))
                    {
                        var c = at.gameObject.AddComponent(part == "Camera" ? typeof(Camera) : part == "Text" ? typeof(UnityEngine.UI.Text) : FindGameComponentType(part));
                        foreach (var field in keeper.GetType().GetFields())
                            if (field.FieldType == c.GetType() && field.GetValue(keeper) == null) field.SetValue(keeper, c);
                    }
            }
            LinkRootParts(go);
            if (!(keeper is VelviVo.AbstractPage))
                foreach (var part in go.GetComponents<MonoBehaviour>())
                    if (part.GetType().Assembly == GameAssembly)
                        part.GetType().GetMethod("OnValidate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)?.Invoke(part, null);
            // The keeper's other node fields point to the nodes of their name.
            foreach (var field in keeper.GetType().GetFields())
                if (field.FieldType == typeof(Transform) && field.GetValue(keeper) == null && named.TryGetValue(field.Name, out var t)) field.SetValue(keeper, t);
        }

        // The root's parts point to each other as the prefab wires them (a serialized field of a part's type gets that part).
        static void LinkRootParts(GameObject go)
        {
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            var parts = go.GetComponents<Component>();
            foreach (var part in parts)
            {
                // Each part fills one field of its type (two fields of a type, as a missile's two colliders, are two parts).
                var linked = new System.Collections.Generic.HashSet<Component>();
                for (var t = part.GetType(); t != null && t.Assembly == GameAssembly; t = t.BaseType)
                    foreach (var field in t.GetFields(flags | System.Reflection.BindingFlags.DeclaredOnly))
                        if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && field.GetValue(part) == null)
                            foreach (var other in parts)
                                if (other != part && !(other is Transform) && field.FieldType.IsInstanceOfType(other) && linked.Add(other)) { field.SetValue(part, other); break; }
            }
        }

        // Lists, arrays and plain serializable classes a prefab's part holds (empty or default).
        static void FillPlainFields(Component part)
        {
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            for (var t = part.GetType(); t != null && t.Assembly == GameAssembly; t = t.BaseType)
                foreach (var field in t.GetFields(flags | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField), false)) || field.GetValue(part) != null) continue;
                    var ft = field.FieldType;
                    if (ft.Assembly == GameAssembly && ft.IsClass && !ft.IsAbstract && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                        field.SetValue(part, Activator.CreateInstance(ft));
                    else if (field.FieldType.IsArray) field.SetValue(part, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                    else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
                        field.SetValue(part, Activator.CreateInstance(field.FieldType));
                }
        }

        static void RegisterBattleScenes()
        {
            EngineLoop.RegisterScene(3, "Level3", BuildLevel3);
            EngineLoop.RegisterScene(4, "Level4", BuildLevel4);
            EngineLoop.RegisterScene("DefenceTrain", BuildTerrain);
            // The map missions' terrain (config_map: the mission at p1 flies over HL).
            EngineLoop.RegisterScene("HL", BuildTerrain);
            // The battle system's terrains (TerrainNameHelper), one of which the event battles fly over at random, and the
            // other missions' (config_map: blitz at p4 over XS, spy at p5 over HY, sweep at p6 over DXG, pilotless at p7 over PY).
            foreach (var terrain in new[] { "HY", "CZ", "FM", "DFHL", "TC", "FS", "KS", "XS", "DXG", "PY" }) EngineLoop.RegisterScene(terrain, BuildTerrain);
        }

        // The loading scene: its UI root and Level3 with the logo.
        static void BuildLevel3(Scene scene)
        {
            var uiParent = BuildCommon();
            var level3 = new GameObject("Level3");
            level3.SetActive(false);
            var component = AddGameComponent(level3, "Level3");
            SetField(component, "UIParent", uiParent);
            SetField(component, "Logo", Child(uiParent, "Logo").AddComponent<UnityEngine.UI.RawImage>());
            level3.SetActive(true);
        }

        // The battle scene: UI root with its camera, Level4 and the battle managers.
        static void BuildLevel4(Scene scene)
        {
            var uiParent = BuildCommon();
            // The UI camera looks at the canvas orthographically, one unit a pixel of the 1080-high reference.
            var uiCamera = new GameObject("UICamera", typeof(Camera)).GetComponent<Camera>();
            uiCamera.orthographic = true;
            uiCamera.orthographicSize = 540;
            uiCamera.transform.position = new Vector3(0, 0, -100);
            // The battle's UI root: "Canvas" (with the screen helper and its reference size) holds UIParent.
            var root = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(UnityEngine.UI.CanvasScaler));
            root.SetActive(false);
            SetField(AddGameComponent(root, "ScreenHelper"), "UISize", new Vector2(1920, 1080));
            uiParent.SetParent(root.transform, false);
            root.SetActive(true);
            var canvas = root.GetComponent<Canvas>();
            canvas.worldCamera = uiCamera;
            var managers = new GameObject("BattleManagers");
            managers.SetActive(false);
            foreach (var name in Level4Managers)
            {
                // The pool manager and the scheduler keep themselves across scenes (DontDestroyOnLoad), so the scene holds
                // each as a root of its own.
                var node = name.Substring(name.LastIndexOf('.') + 1);
                var c = AddGameComponent(name == "Dravinix.PoolManager" || name == "Scheduler" ? new GameObject(node) : Child(managers.transform, node), name);
                if (name == "Dravinix.CameraManager") SetField(c, "UICamera", uiCamera);
                // The input manager's joystick is the HUD's, found once the battle UI is up; the scene leaves it empty.
                // The missile radar's warning holds its twinkling background, a level further down.
                if (c != null && name != "ControlInputMgr") FillBattleFields(c, name == "Dravinix.MissileRadar" ? 2 : 1);
            }
            managers.SetActive(true);
            var level4 = new GameObject("Level4");
            level4.SetActive(false);
            var component = AddGameComponent(level4, "Level4");
            SetField(component, "UIParent", uiParent);
            SetField(component, "UICanvas", canvas);
            level4.SetActive(true);
        }

        // The terrain scene: ground and sky are art (blank here); the scene's environment objects.
        static void BuildTerrain(Scene scene)
        {
            var env = new GameObject("Environment");
            env.SetActive(false);
            foreach (var name in new[] { "Dravinix.GameEnv", "SkyBoxController" })
            {
                var c = AddGameComponent(Child(env.transform, name.Substring(name.LastIndexOf('.') + 1)), name);
                if (c != null) FillBattleFields(c, 1);
            }
            env.SetActive(true);
        }
    }
}
