// The airbase scene (Level2_Airbase) as the scene holds it, with its terrain, and the airbase's prefabs the asset
// package hands out; the map runner's player on the airbase building (v9) enters the airbase.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Host
{
    public static partial class Program
    {
        // The airbase's scenes, registered once by the start.
        static void RegisterAirbaseScenes()
        {
            EngineLoop.RegisterScene("Level2_Airbase", BuildLevel2Airbase);
            EngineLoop.RegisterScene("AB_Pict_zhonghaiB", BuildTerrain);
        }

        // The airbase scene: its UI root and cameras (Level2_Airbase), the airbase's environment with its camera rig
        // (AirbaseEnv, AirbaseCameraController: tilt → offset → the bound camera), the facilities' sites and their HUD.
        static void BuildLevel2Airbase(Scene scene)
        {
            var uiParent = BuildCommon();
            var level = new GameObject("Level2_Airbase");
            level.SetActive(false);
            var component = AddGameComponent(level, "Level2_Airbase");
            SetField(component, "UICamera", uiParent.gameObject.AddComponent<Camera>());
            var camera3D = new GameObject("Camera3D") { tag = "MainCamera" }.AddComponent<Camera>();
            SetField(component, "camera3D", camera3D);
            SetField(component, "UIRoot", uiParent);
            level.SetActive(true);
            var env = new GameObject("AirbaseEnv");
            env.SetActive(false);
            var rig = Child(env.transform, "CameraRig");
            var controller = rig.AddComponent<Dravinix.AirbaseCameraController>();
            controller.tiltTrans = Child(rig.transform, "Tilt").transform;
            controller.offsetTrans = Child(controller.tiltTrans, "Offset").transform;
            typeof(Dravinix.AirbaseCameraController).GetField("bindCamera", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(controller, camera3D);
            camera3D.transform.SetParent(controller.offsetTrans, false);
            controller.MapBoundsVert = new Rect(-5000, -5000, 10000, 10000);
            env.AddComponent<Dravinix.AirbaseEnv>().CameraController = controller;
            AddGameComponent(new GameObject("AirbaseFacilitySiteMgr"), "Dravinix.AirbaseFacilitySiteMgr");
            AddGameComponent(new GameObject("AirbaseFacilityHudMgr", typeof(RectTransform)), "Dravinix.AirbaseFacilityHudMgr");
            env.SetActive(true);
        }

        // The map's airbase clouds (config_map's k… places), where the airbase season puts the enemy airbases.
        static void AddAirbaseEnemyPlaces(Transform places) => Child(places, "k1").transform.localPosition = new Vector3(1000, 300, 0);

        // The airbase's site and range marks the site manager pools (etc_unit_prefab_<name>), each its component on the root,
        // and the cup's model.
        static void RegisterAirbasePrefabs()
        {
            var holder = new GameObject("[airbase prefabs]");
            holder.SetActive(false);
            Object.DontDestroyOnLoad(holder);
            foreach (var (name, type) in new[] { ("FacilitySitePlane", "Dravinix.FacilitySitePlane"), ("FacilityAttackCircle", "Dravinix.FacilityAttackCircle"),
                         ("FacilityUpgradeArrow", "Dravinix.FacilityUpgradeArrow") })
            {
                var part = AddGameComponent(Child(holder.transform, name), type);
                if (part != null) FillBattleFields(part, 1);
                YooAsset.AssetProvider.Register("etc_unit_prefab_" + name, part?.gameObject);
            }
            // The season cup's model at its site (AB_奖杯); the site manager adds its AirbaseCupFacility.
            YooAsset.AssetProvider.Register("etc_unit_prefab_AB_奖杯", Child(holder.transform, "AB_奖杯"));
        }
    }
}
