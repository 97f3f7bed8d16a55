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
            var mapCanvas = new GameObject("MapCanvas", typeof(RectTransform), typeof(Canvas));
            // The map's controller: the map canvas it shows or hides, the map under it and the map camera.
            var mapController = new GameObject("UGUIMapController");
            mapController.SetActive(false);
            var map = AddGameComponent(mapController, "VelviVo.UGUIMapController");
            SetField(map, "MapCanvas", mapCanvas.GetComponent<Canvas>());
            SetField(map, "Map", Child(mapCanvas.transform, "Map").transform);
            FillSerializedFields(map, 0);
            mapController.SetActive(true);
            var han = new GameObject("Han");
            han.SetActive(false);
            var hangar = AddGameComponent(han, "Han");
            if (hangar != null) FillSerializedFields(hangar, 1);
            // The hangar's camera rig: the orbit control and close-up beside it, yaw → tilt → distance → the 3D camera.
            var rig = Child(han.transform, "CameraRig");
            var view = AddGameComponent(rig, "Dravinix.ViewControl");
            SetField(view, "cameraOribitParams", Activator.CreateInstance(GameAssembly.GetType("CameraOrbitParams")));
            Transform parent = rig.transform;
            foreach (var name in new[] { "rotateTrans", "tiltTrans", "distanceTrans" })
                SetField(view, name, parent = Child(parent, name).transform);
            Child(parent, "Camera3D").AddComponent<Camera>();
            SetField(AddGameComponent(rig, "Dravinix.CameraCloseUp"), "vc", view);
            han.SetActive(true);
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
        }

        // The game's page prefabs ("ui_prefab_<Page>"): the page's component with the children its serialized fields
        // point to (scroll views, canvas groups, panels…), as the prefab holds them; built once, kept inactive.
        static readonly System.Collections.Generic.Dictionary<string, GameObject> PagePrefabs = new System.Collections.Generic.Dictionary<string, GameObject>();
        static GameObject _pagePrefabHolder;
        static Object ResolvePagePrefab(string location, Type type)
        {
            const string prefix = "ui_prefab_";
            if (!type.IsAssignableFrom(typeof(GameObject)) || !location.StartsWith(prefix, StringComparison.Ordinal)) return null;
            if (PagePrefabs.TryGetValue(location, out var cached)) return cached;
            var page = GameAssembly.GetType("VelviVo." + location.Substring(prefix.Length));
            if (page == null || !GameAssembly.GetType("VelviVo.AbstractPage").IsAssignableFrom(page)) return null;
            if (_pagePrefabHolder == null)
            {
                _pagePrefabHolder = new GameObject("[page prefabs]");
                _pagePrefabHolder.SetActive(false);
                Object.DontDestroyOnLoad(_pagePrefabHolder);
            }
            var go = Child(_pagePrefabHolder.transform, page.Name);
            go.AddComponent<CanvasGroup>();
            var component = go.AddComponent(page);
            FillSerializedFields(component, 1);
            // Its buttons wired to its handlers and its texts bound, as the asset stand-in's page templates carry them.
            YooAsset.AssetProvider.WireHandlers(component, FindGameComponentType("CustomButton") ?? typeof(UnityEngine.UI.Button));
            YooAsset.AssetProvider.AddTextBindings(component);
            // Each scroll view holds its viewport and the content the list items go under.
            foreach (var scroll in go.GetComponentsInChildren<UnityEngine.UI.ScrollRect>(true))
            {
                scroll.viewport = Child(scroll, "Viewport").GetComponent<RectTransform>();
                scroll.content = Child(scroll.viewport, "Content").GetComponent<RectTransform>();
            }
            return PagePrefabs[location] = go;
        }

        // Prints the music the game's BGM controller puts on its audio source, each time it changes.
        static AudioClip _music;
        static void ReportMusic()
        {
            var bgm = GameAssembly.GetType("Dravinix.BGMController");
            var controller = bgm == null ? null : (Component)Object.FindObjectOfType(bgm);
            var source = controller != null ? controller.GetComponent<AudioSource>() : null;
            if (source == null || source.clip == _music || !source.isPlaying) return;
            _music = source.clip;
            Console.WriteLine($"host: the BGM controller plays {_music?.name} (volume {source.volume}, loop {source.loop}, mute {source.mute}; frame {EngineLoop.FrameCount})");
        }
    }
}
