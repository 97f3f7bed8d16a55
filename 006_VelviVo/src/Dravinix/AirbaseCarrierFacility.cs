/*
 * Shows display plane models on a carrier facility. BindFacility loads a mount-point prefab under
 * the facility once and then rebuilds the models; OnAttackPlaneChange rebuilds them again. The
 * plane names come from another player's data, an enemy's data or the local profile, depending on
 * the airbase view state, and the i-th model is placed on the mount child whose suffix is i + 1.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Dravinix
{
	public class AirbaseCarrierFacility : AirbaseFacility
	{
		Transform planeRoot = null;
		readonly List<GameObject> planeModels = new();

		public override void BindFacility(int facilityId, bool isEnemy, AirbaseFacilityData facilityData)
		{
			base.BindFacility(facilityId, isEnemy, facilityData);

            LoadPlanePositionTrans();

            RefreshPlanes();
        }

        /// <summary>
        /// 舰载机数量改变
        /// </summary>
        public void OnAttackPlaneChange()
        {
            RefreshPlanes();
        }

        /// <summary>
        /// 最高级的舰载机才默认显示
        /// </summary>
        List<string> GetDisplayPlanes()
        {
            // A null plane list from the other or enemy airbase becomes an empty list.
            if (AirbaseEnv.ViewState == AirbaseViewState.Other)
            {
                return ViewOtherAirbaseUtils.OtherAirbaseData.AttackPlanes ?? new List<string>();
            }
            else if (AirbaseEnv.ViewState == AirbaseViewState.Enemy)
            {
                return Level2_Airbase.EnemyBuilding.AirbaseData.AttackPlanes ?? new List<string>();
            }
            else
            {
                // For the local airbase, only planes of the profile's highest attack plane
                // category are shown.
                var designatePlaneCategory = ProfileMgr.AirbaseProfile.MaxAttackPlaneCategory;
                return ProfileMgr.AirbaseProfile.GetAttackPlanes(designatePlaneCategory);
            }
        }

        void RefreshPlanes()
        {
            if (planeModels.Count > 0)
            {
                for (int i = planeModels.Count - 1; i >= 0; i--)
                {
                    // Destroyed immediately so the old models are gone before new ones are
                    // parented in the same call.
                    DestroyImmediate(planeModels[i]);
                }
            }
            planeModels.Clear();

            List<string> models = GetDisplayPlanes();
            for (int i = 0; i < models.Count; i++)
            {
                GameObject go = GameObjectCreator.CreateDisplayPlane(models[i]);
                // A name that yields no object is skipped, but i still advances, so later planes
                // keep the mount that matches their list position.
                if (go)
                {
                    // Falls back to the facility itself when the mount root or the numbered child
                    // is missing.
                    Transform mount = GetPlaneMountTrans(i) ?? transform;
                    go.transform.SetParent(mount);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localRotation = Quaternion.identity;
                    go.transform.localScale = Vector3.one;

                    planeModels.Add(go);
                }
            }
        }

        void LoadPlanePositionTrans()
        {
            // Loaded once per instance; if the prefab does not load, planeRoot stays null and
            // loading is tried again on the next bind.
            if (planeRoot == null)
            {
                GameObject go = Loader.EtcUnitPrefabLoader("航母飞机定点");
                if (go)
                {
                    GameObject root = Object.Instantiate(go, transform, false);
                    planeRoot = root.transform;
                }
            }
        }

        Transform GetPlaneMountTrans(int index)
        {
            string name = string.Format("航母飞机定点{0}", index + 1);
            return planeRoot ? planeRoot.Find(name) : null;
        }
    }
}
