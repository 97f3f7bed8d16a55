// The garage scene, Level2_3D, as the scene holds it.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Host
{
    public static partial class Program
    {
        // The garage scene (loaded additively after login): its UI root, map canvas, Level2 with the mail handler,
        // and the hangar (Han) with the parts its scene data points to.
        static void BuildLevel2(Scene scene)
        {
            var uiParent = BuildCommon();
            AddHangarSceneParts(uiParent);
            var mapCanvas = new GameObject("MapCanvas", typeof(RectTransform), typeof(Canvas));
            // The map's controller: the map canvas it shows or hides, the map under it and the map camera.
            var mapController = new GameObject("UGUIMapController");
            mapController.SetActive(false);
            var map = AddGameComponent(mapController, "VelviVo.UGUIMapController");
            SetField(map, "MapCanvas", mapCanvas.GetComponent<Canvas>());
            var mapRect = Child(mapCanvas.transform, "Map").transform;
            SetField(map, "Map", mapRect);
            FillSerializedFields(map, 0);
            mapController.SetActive(true);
            // The map's buildings: their places (MapBuildingPosMgr reads its children's names) and the manager that puts
            // a building from its prefab on each place the player's map holds.
            var places = Child(mapRect, "MapBuildingPosMgr");
            places.SetActive(false);
            for (int i = 1; i <= 9; i++) Child(places.transform, "p" + i).transform.localPosition = new Vector3(100 * i, 100, 0);
            // The buildings the game puts on the map itself (MapBuildingProfile's fixed buildings: DrGhost at v3 … the airbase at v9).
            for (int i = 3; i <= 9; i++) Child(places.transform, "v" + i).transform.localPosition = new Vector3(100 * i, 300, 0);
            AddAirbaseEnemyPlaces(places.transform);
            AddGameComponent(places, "Dravinix.MapBuildingPosMgr");
            places.SetActive(true);
            AddGameComponent(Child(mapRect, "UGUIMapBuildingMgr"), "VelviVo.UGUIMapBuildingMgr");
            var han = new GameObject("Han");
            han.SetActive(false);
            var hangar = AddGameComponent(han, "Han");
            if (hangar != null) FillSerializedFields(hangar, 1);
            // The hangar's camera rig: the orbit control and close-up beside it, yaw → tilt → distance → the 3D camera.
            var rig = Child(han.transform, "CameraRig");
            var view = AddGameComponent(rig, "Dravinix.ViewControl");
            SetField(view, "cameraOribitParams", CameraOrbitParams());
            Transform parent = rig.transform;
            foreach (var name in new[] { "rotateTrans", "tiltTrans", "distanceTrans" })
                SetField(view, name, parent = Child(parent, name).transform);
            Child(parent, "Camera3D").AddComponent<Camera>().tag = "MainCamera";
            SetField(AddGameComponent(rig, "Dravinix.CameraCloseUp"), "vc", view);
            han.SetActive(true);
            // The garage's scenery: the main light, the sea's scrolling texture, the bird flocks and the ambience.
            var light = new GameObject("Directional Light").AddComponent<Light>();
            SetField(AddGameComponent(light.gameObject, "MainLightControl"), "MainLight", light);
            var sea = new GameObject("Sea");
            sea.SetActive(false);
            sea.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "Sea" };
            AddGameComponent(sea, "UVAnimation");
            sea.SetActive(true);
            var birds = new GameObject("AnimalController");
            birds.SetActive(false);
            var birdHolder = new GameObject("Bird (prefab)");
            birdHolder.SetActive(false);
            var bird = Child(birdHolder.transform, "Bird");
            SetField(AddGameComponent(bird, "Dravinix.BattleEfx.BirdAnimal"), "MeshRenderers", new[] { Child(bird.transform, "Mesh").AddComponent<MeshRenderer>() });
            SetField(AddGameComponent(birds, "Dravinix.BattleEfx.AnimalController"), "BirdPrefab", bird);
            birds.SetActive(true);
            AddGameComponent(new GameObject("GarageEnvSound"), "Dravinix.GarageEnvSound");
            BuildActivityScene();
            var level2 = new GameObject("Level2");
            level2.SetActive(false);
            var component = AddGameComponent(level2, "Level2");
            SetField(component, "UIParent", uiParent);
            SetField(component, "MapCanvas", mapCanvas.transform);
            SetField(component, "UICanvas", uiParent.GetComponent<Canvas>());
            var mailHolder = new GameObject("MailHandler (prefab)");
            mailHolder.SetActive(false);
            var mail = AddGameComponent(Child(mailHolder.transform, "MailHandler"), "Dravinix.MailHandler");
            if (mail != null) FillSerializedFields(mail, 1);
            SetField(component, "MailHandler", mail);
            level2.SetActive(true);
            var accountUi = YooAsset.AssetProvider.Resolver;
            YooAsset.AssetProvider.Resolver = (location, type) => accountUi?.Invoke(location, type) ?? ResolvePagePrefab(location, type);
            // The map's mission and boss buildings and the dialog bubble: prefabs named apart from their classes.
            foreach (var building in new[] { "ui_prefab_UIMapBuilding_Common", "ui_prefab_UIMapBuilding_Boss" })
                YooAsset.AssetProvider.Register(building, YooAsset.YooAssets.LoadAssetSync<GameObject>("ui_prefab_UGUIMapBuilding_Common").AssetObject);
            YooAsset.AssetProvider.Register("ui_prefab_UIMapBuilding_DrGhost", YooAsset.YooAssets.LoadAssetSync<GameObject>("ui_prefab_UGUIMapBuilding_DrGhost").AssetObject);
            // A won boss building becomes the gold resource building.
            YooAsset.AssetProvider.Register("ui_prefab_UIMapBuilding_ResGold", YooAsset.YooAssets.LoadAssetSync<GameObject>("ui_prefab_UGUIMapBuilding_Resource").AssetObject);
            YooAsset.AssetProvider.Register("ui_prefab_MapDialog_Common", ResolvePagePrefab("ui_prefab_UGUIMapDialog_Common", typeof(GameObject)));
            BuildWorld(scene);
            RegisterPvpPrefabs();
        }

        // The game's page prefabs ("ui_prefab_<Page>"): the asset package's page template, with the children the page's
        // serialized fields point to (scroll views, canvas groups, panels…), as the prefab holds them; completed once.
        static readonly System.Collections.Generic.Dictionary<string, GameObject> PagePrefabs = new System.Collections.Generic.Dictionary<string, GameObject>();
        static bool _loadingPagePrefab;
        static Object ResolvePagePrefab(string location, Type type)
        {
            const string prefix = "ui_prefab_";
            if (_loadingPagePrefab || !type.IsAssignableFrom(typeof(GameObject)) || !location.StartsWith(prefix, StringComparison.Ordinal)) return null;
            if (PagePrefabs.TryGetValue(location, out var cached)) return cached;
            var page = GameAssembly.GetType("VelviVo." + location.Substring(prefix.Length));
            if (page == null || !GameAssembly.GetType("VelviVo.AbstractPage").IsAssignableFrom(page)) return null;
            _loadingPagePrefab = true;
            var go = (GameObject)YooAsset.YooAssets.LoadAssetSync<GameObject>(location).AssetObject;
            _loadingPagePrefab = false;
            if (go.GetComponent<CanvasGroup>() == null) go.AddComponent<CanvasGroup>();
            FillSerializedFields(go.GetComponent(page), 1);
            // The map page's chest icon, where PopPage_ChestAnim flies a chest won in a mission.
            if (location == "ui_prefab_MapUIPage") Child(Child(go.transform, "Right").transform, "Chest");
            BuildSocialPrefab(location, go);
            // Each scroll view holds its viewport and the content the list items go under.
            foreach (var scroll in go.GetComponentsInChildren<UnityEngine.UI.ScrollRect>(true))
            {
                scroll.viewport = Child(scroll, "Viewport").GetComponent<RectTransform>();
                scroll.content = Child(scroll.viewport, "Content").GetComponent<RectTransform>();
            }
            CompleteHangarPrefab(location, go);
            return PagePrefabs[location] = go;
        }

        // Prints the music the game's BGM controller and the garage ambience put on their audio sources, as each changes.
        static readonly System.Collections.Generic.Dictionary<string, AudioClip> Playing = new System.Collections.Generic.Dictionary<string, AudioClip>();
        static void ReportMusic()
        {
            foreach (var player in new[] { "Dravinix.BGMController", "Dravinix.GarageEnvSound" })
            {
                var type = GameAssembly.GetType(player);
                var component = type == null ? null : (Component)Object.FindObjectOfType(type);
                var source = component != null ? component.GetComponent<AudioSource>() : null;
                if (source == null || !source.isPlaying || (Playing.TryGetValue(player, out var clip) && clip == source.clip)) continue;
                Playing[player] = source.clip;
                Console.WriteLine($"host: {type.Name} plays {source.clip?.name} (loop {source.loop}, mute {source.mute}; frame {EngineLoop.FrameCount})");
            }
        }

        // What the garage's scenery does on its own: the bird flocks, the main light's layers, the sea's scrolled texture.
        static void ReportScenery()
        {
            var birds = Object.FindObjectOfType(GameAssembly.GetType("Dravinix.BattleEfx.AnimalController"));
            var light = Object.FindObjectOfType<Light>();
            var sea = GameObject.Find("Sea")?.GetComponent<MeshRenderer>();
            Console.WriteLine($"host: the garage's scenery: AnimalController shows birds {birds?.GetType().GetField("_needShowBird").GetValue(birds)}, "
                + $"main light culling mask {light?.cullingMask}, sea texture offset {sea?.sharedMaterial.GetTextureOffset("_MainTex")} (frame {EngineLoop.FrameCount})");
        }

        // A run starts afresh (a test process runs the host more than once): the taps not yet done, and no prefab, page
        // or music of an earlier run's world (EngineLoop.Reset destroys it).
        static void ResetRunState()
        {
            _mainPageStep = _languageSwitches = _mission = _nextName = 0;
            _job = null;
            JobGaveUp = null;
            _battleSeenFrame = -1;
            _languageTapped = _languageConfirmed = false;
            _changeTapped = _serverPicked = _enterTapped = false;
            _loginStep = 0;
            _loginSeenFrame = _hudPanelsReadAt = -1;
            ResetAccountRunState();
            _accountUiHolder = null;
            AccountUiPrefabs.Clear();
            PagePrefabs.Clear();
            ShownPages.Clear();
            Playing.Clear();
        }
    }
}
