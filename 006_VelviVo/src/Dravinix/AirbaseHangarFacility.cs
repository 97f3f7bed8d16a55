/*
 * Shows a hangar's defense planes as display models on numbered mount points. Binding first loads
 * the mount-point prefab once, then rebuilds the models. Which plane list is used depends on
 * whether the player is viewing their own, another player's or an enemy airbase. Each rebuild
 * destroys the previous models before creating new ones, and OnPlaneChange triggers the same
 * rebuild when the list changes.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Dravinix
{
    // 机库
    public class AirbaseHangarFacility : AirbaseFacility
    {
        public override void BindFacility(int facilityId, bool isEnemy, AirbaseFacilityData facilityData)
        {
            // The mount root must exist before RefreshPlanes, because GetPlaneMountTrans returns
            // null without it and the planes would then sit on the hangar itself.
            base.BindFacility(facilityId, isEnemy, facilityData);
            LoadPlanePositionTrans();
            RefreshPlanes();
        }

        public void OnPlaneChange()
        {
            RefreshPlanes();
        }

        public List<string> GetDisplayPlanes()
        {
            // A missing list from another or enemy airbase is shown as an empty hangar.
            if (AirbaseEnv.ViewState == AirbaseViewState.Other)
            {
                return ViewOtherAirbaseUtils.OtherAirbaseData.DefensePlanes ?? new List<string>();
            }
            else if (AirbaseEnv.ViewState == AirbaseViewState.Enemy)
            {
                return Level2_Airbase.EnemyBuilding.AirbaseData.DefensePlanes ?? new List<string>();
            }
            else
            {
                return ProfileMgr.AirbaseProfile.DefensePlanes;
            }
        }

        private void RefreshPlanes()
        {
            // Models are destroyed in reverse order and the list is cleared, so the rebuild starts
            // from nothing.
            if (planeModels.Count > 0)
            {
                for (int i = planeModels.Count - 1; i >= 0; --i)
                {
                    DestroyImmediate(planeModels[i]);
                }
            }

            planeModels.Clear();

            List<string> defencePlanes = GetDisplayPlanes();
            for (int i = 0; i < defencePlanes.Count; ++i)
            {
                string planeType = defencePlanes[i];
                var planeObj = GameObjectCreator.CreateDisplayPlane(planeType);
                if (planeObj)
                {
                    // Plane i goes to the mount named with i + 1, so the first plane uses mount 1.
                    var mountPoint = GetPlaneMountTrans(i);
                    var hangarPlane = mountPoint ? mountPoint.GetComponent<AirbaseHangarPlane>() : null;
                    // The mount's AirbaseHangarPlane records which plane code sits there.
                    if (hangarPlane)
                    {
                        hangarPlane.PlaneCode = planeType;
                    }

                    // With no matching mount, e.g. more planes than mounts, the model is placed at
                    // the hangar's own origin.
                    if (!mountPoint)
                    {
                        mountPoint = transform;
                    }

                    planeObj.transform.SetParent(mountPoint);
                    planeObj.transform.localPosition = Vector3.zero;
                    planeObj.transform.localRotation = Quaternion.identity;
                    planeObj.transform.localScale = Vector3.one;

                    planeModels.Add(planeObj);
                }
            }
        }

        // 设计初始只有3个位置，已经提前摆放到了预设体中
        // 但在编辑状态下，前期没有加载该预设体，所以需要额外加载
        private void LoadPlanePositionTrans()
        {
            // Loaded once; the instance is placed under the hangar relative to it.
            if (planeRoot == null)
            {
                var prefab = Loader.EtcUnitPrefabLoader("机库飞机定点");
                if (prefab)
                {
                    var go = Instantiate(prefab, transform, false);
                    planeRoot = go.transform;
                }
            }
        }

        /// <summary>
        /// Returns null when the mount root was never loaded or no child has the numbered name.
        /// </summary>
        private Transform GetPlaneMountTrans(int index)
        {
            //机库飞机定点1
            string mountName = string.Format("机库飞机定点{0}", index + 1);
            if (planeRoot)
            {
                return planeRoot.Find(mountName);
            }

            return null;
        }

        private readonly List<GameObject> planeModels = new List<GameObject>();

        private Transform planeRoot;
    }

    /// <summary>
    /// Component on a hangar mount point; RefreshPlanes sets its PlaneCode to the plane shown
    /// there.
    /// </summary>
    public class AirbaseHangarPlane : AirbaseFacility
    {
        public string PlaneCode
        {
            get;
            set;
        }
    }
}
