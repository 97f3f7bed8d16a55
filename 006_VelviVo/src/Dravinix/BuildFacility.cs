/*
 * Runs the placement step for a facility being built or moved. On entry it asks the site manager
 * for the site matching the facility's config id, spawns a preview model there, focuses the camera
 * on it and opens the build menu for that slot. For defense facilities it also handles tap and
 * drag gestures, paints the defense site grids and lets the player move the preview between sites.
 * While the preview moves, the plane under it is recoloured and each change of target slot is
 * reported to the build menu. targetSite, _targetSites and _facilityPlane are shared by these
 * handlers, and Exit undoes what Enter set up, including destroying the preview model.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Dravinix.Mnplt;
using VelviVo;

namespace Dravinix
{
    public class BuildFacility : MnpltState
    {
        AirbaseFacilityData FacilityData;
        AirbaseFacility FacilityModel;
        private AirbaseFacilitySite targetSite;
        private List<AirbaseFacilitySite> _targetSites;
        private bool isDefenseFacility;

        /// <summary>
        /// isDefenseFacility is read once from config here and then decides, for the life of the
        /// state, whether gestures, the selection effect and the site grids are used.
        /// </summary>
        public BuildFacility(AirbaseFacilityData facilityData)
        {
            FacilityData = facilityData;
            isDefenseFacility = CfgDataCollection.GetAirbaseFacilityCfgData().IsDefenseFacility(facilityData.CfgId);
        }

        public override void Enter(MnpltStateMachine machine)
        {
            base.Enter(machine);
            // Gestures are subscribed only for defense facilities; Exit checks the same flag so
            // the unsubscribe matches.
            if (isDefenseFacility)
            {
                AirbaseInput.onDragGesture += OnDrag;
                AirbaseInput.onTapGesture += OnTap;
            }
            // Order matters: CreateFacility sets targetSite and FacilityModel, which CreateUI
            // reads, and ShowAvailableTargetSites also needs targetSite. When no site is found,
            // both later calls see a null targetSite and do nothing.
            CreateFacility();
            CreateUI();
            ShowAvailableTargetSites();
        }

        public override void Execute()
        {
        }

        public override void Exit()
        {
            // Grids are hidden before _targetSites is cleared, since HideAllTargetSits walks that
            // list.
            HideAllTargetSits();
            _targetSites = null;
            targetSite = null;
            IsDraggingFacility = false;
            if (isDefenseFacility)
            {
                AirbaseInput.onDragGesture -= OnDrag;
                AirbaseInput.onTapGesture -= OnTap;
            }
            // The plane was requested against the model's transform, so it is handed back to the
            // site manager before the model is destroyed below.
            DeAttachSitePlane();
            World.HideFacilitySelectedEffect();
            if (MonoSingleton<AirbaseEnv>.Exist())
            {
                MonoSingleton<AirbaseEnv>.Inst.SetCameraBlock(false);
            }
            if (MonoSingleton<AirbaseFacilityHudMgr>.Exist())
            {
                MonoSingleton<AirbaseFacilityHudMgr>.Inst.ExitBuildMenu();
            }
            if (FacilityModel)
            {
                Object.Destroy(FacilityModel.gameObject);
                FacilityModel = null;
            }
        }

        private void OnTap(TapGesture gesture)
        {
            // Taps are ignored while a drag is in progress. A tap on nothing, or on a site of
            // another group, leaves everything as it is.
            if (IsDraggingFacility)
                return;
            AirbaseFacilitySite targetSite = RaycastSite(gesture.Position);
            if (targetSite != null)
            {
                // The preview jumps to any tapped site of the right group, but only an empty one
                // becomes the target. An occupied one clears the target, sends slot -1 to the
                // build menu and turns the plane to the invalid colour.
                AutoSnap(targetSite.transform.position);
                if (targetSite.IsEmpty)
                {
                    ChangeTargetSite(targetSite);
                    UpdateSitePlaneColor(true);
                }
                else
                {
                    ChangeTargetSite(null);
                    UpdateSitePlaneColor(false);
                }
            }
        }

        private void CreateFacility()
        {
            // The site is looked up by config id; with none, the state asks the machine to leave
            // it at once and no model is made.
            targetSite = MonoSingleton<AirbaseFacilitySiteMgr>.Inst.FindSite(FacilityData.CfgId);
            if (targetSite == null)
            {
                _machine.ExitCurrentState();
                return;
            }
            DisplayModel();
            FocusSite();
        }
        
        private void FocusSite()
        {
            if (MonoSingleton<AirbaseEnv>.Exist())
            {
                MonoSingleton<AirbaseEnv>.Inst.CameraController.Focus(targetSite.transform.position, null);
            }
        }


        /// <summary>
        /// Returns the first raycast site only if its group type equals the slot group configured
        /// for this facility's config id; otherwise null.
        /// </summary>
        private AirbaseFacilitySite RaycastSite(Vector2 screenPos)
        {
            AirbaseFacilitySite site = MnpltHelper.SearchRaycastFacilitySite(screenPos);
            if (site != null && CfgDataCollection.GetAirbaseFacilitySlotCfgData().GetGroupId(FacilityData.CfgId) !=
                (int)site.GroupType)
            {
                site = null;
            }
            return site;
        }

        private void DisplayModel()
        {
            // The model is spawned at the site with no rotation and bound as waiting to be built.
            // The plane is attached only after FacilityModel exists, because it is requested
            // against the model's transform.
            GameObject go = AirbaseFacilityUtils.CreateAirbaseFacility(FacilityData.FacilityType, targetSite.transform.position, Quaternion.identity);
            FacilityModel = go.GetOrAddComponent<AirbaseFacility>();  
            FacilityModel.BindFacilityWaitingBuild(FacilityData);
            AttachSitePlane();
            if (isDefenseFacility)
            {
                World.SetSelectedEffect(FacilityModel.transform);
            }
        }

        private void CreateUI()
        {
            if (targetSite == null)
                return;
            // The build menu gets the preview object and the starting slot index.
            MonoSingleton<AirbaseFacilityHudMgr>.Inst.RequireBuildMenu(FacilityData, FacilityModel.gameObject,targetSite.SlotIndex);
        }
        private FacilitySitePlane _facilityPlane;
        public bool IsDraggingFacility { get; private set; }

        private void OnDrag(DragGesture gesture)
        {
            switch (gesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    // A drag starts only when it begins on the preview model itself; the camera is
                    // blocked for as long as IsDraggingFacility holds.
                    if (RaycastAgain(gesture.Position))
                    {
                        IsDraggingFacility = isDefenseFacility;
                        MonoSingleton<AirbaseEnv>.Inst.SetCameraBlock(IsDraggingFacility);
                        // If the plane was already attached in DisplayModel, this call only
                        // resizes it.
                        AttachSitePlane();
                    }

                    break;
                case ContinuousGesturePhase.Updated:
                    // Each move places the model on the terrain point under the finger.
                    // IsInAnyValidSiteRange may then change targetSite, and its result picks the
                    // plane colour.
                    if (IsDraggingFacility)
                    {
                        UpdateFacilityPosition(gesture.Position);
                        UpdateSitePlaneColor(IsInAnyValidSiteRange());
                    }

                    break;
                case ContinuousGesturePhase.Ended:
                    // On release the model snaps to targetSite if there is one; otherwise it stays
                    // where it was dropped. The camera block and drag flag are cleared whatever
                    // happened.
                    if (IsDraggingFacility)
                    {
                        AutoSnap();
                    }

                    MonoSingleton<AirbaseEnv>.Inst.SetCameraBlock(false);
                    IsDraggingFacility = false;
                    break;
            }
        }
        /// <summary>
        /// 自动吸附到目标槽位<see cref="targetSite"/>
        /// </summary>
        private void AutoSnap()
        {
            if (targetSite == null)
                return;
            FacilityModel.transform.position = targetSite.transform.position;
        }

        /// <summary>
        /// 自动吸附到指定位置<paramref name="position"/>
        /// </summary>
        private void AutoSnap(Vector3 position)
        {
            FacilityModel.transform.position = position;
        }

        private bool RaycastAgain(Vector2 screenPos)
        {
            // True only when the facility hit under the point is this state's preview model; false
            // before the model exists.
            if (FacilityModel == null)
                return false;
            var site = MnpltHelper.SearchRaycastFacility(screenPos);
            return site == FacilityModel;
        }

        private void ShowAvailableTargetSites()
        {
            // Grids are shown only for defense facilities that found a starting site, and every
            // site in the list is painted in the valid colour.
            if (!isDefenseFacility || targetSite == null)
                return;
            // Only empty defense sites are offered as drag targets. An occupied one is reached by
            // tapping and shows the invalid colour.
            _targetSites = MonoSingleton<AirbaseFacilitySiteMgr>.Inst.GetDefenseSitesNotEmpty();
            if (_targetSites is {Count: > 0})
            {
                foreach (var site in _targetSites)
                {
                    Color color = GetSitePlaneColor(true);
                    site.PaintGrid(color);
                }
            }
        }

        private void HideAllTargetSits()
        {
            if (_targetSites is {Count: > 0})
            {
                foreach (var site in _targetSites)
                {
                    site.HideGrid();
                }
            }
        }

        #region 设施平面

        private void AttachSitePlane()
        {
            // A second call, such as one from a drag start, reuses the existing plane and only
            // resets its size for the facility type.
            if (_facilityPlane != null)
            {
                _facilityPlane.SetSize(AirbaseFacilityUtils.GetFacilityPlaneSize(FacilityData.FacilityType));
            }
            else
            {
                Color color = GetSitePlaneColor(true);
                _facilityPlane =
                    MonoSingleton<AirbaseFacilitySiteMgr>.Inst.RequireSitePlane(FacilityModel.transform, color);
                _facilityPlane.SetSize(AirbaseFacilityUtils.GetFacilityPlaneSize(FacilityData.FacilityType));
            }
        }

        private void DeAttachSitePlane()
        {
            if (_facilityPlane)
            {
                MonoSingleton<AirbaseFacilitySiteMgr>.Inst.RecycleSitePlane(_facilityPlane);
            }
        }
        #endregion

        #region 设施平面处理

        private void UpdateFacilityPosition(Vector2 screenPos)
        {
            // Only X and Z are taken from the terrain hit; if the ray misses the terrain the model
            // does not move.
            if (World.SearchPointOnTerrain(MonoSingleton<AirbaseEnv>.Inst.MainCamera, screenPos,
                    out Vector3 hitPoint))
            {
                //获取击中点的坐标
                FacilityModel.UpdatePositionOnXZ(hitPoint.x, hitPoint.z);
            }
        }

        private void UpdateSitePlaneColor(bool valid)
        {
            // Does nothing until a plane has been attached.
            if (!_facilityPlane)
                return;
            if (valid)
            {
                Color color = GetSitePlaneColor(true);
                _facilityPlane.SetColor(color);
            }
            else
            {
                Color color = GetSitePlaneColor(false);
                _facilityPlane.SetColor(color);
            }
        }

        private Color GetSitePlaneColor(bool valid)
        {
            // Falls back to white when the site manager is absent.
            if (MonoSingleton<AirbaseFacilitySiteMgr>.Exist())
            {
                return MonoSingleton<AirbaseFacilitySiteMgr>.Inst.GetSitePlaneColor(valid);
            }
            return Color.white;
        }

        private bool IsInAnyValidSiteRange()
        {
            if (_targetSites is {Count: > 0}) // 遍历其他槽位
            {
                foreach (AirbaseFacilitySite site in _targetSites)
                {
                    // The site whose SlotId equals the current target's SlotIndex (0 when there is
                    // no target) is skipped, so only another site in range can become the target.
                    // The first such site in list order wins and the method returns true.
                    var slot = targetSite != null ? targetSite.SlotIndex : 0;
                    if (site.SlotId != slot && site.IsInOccupyRange(_facilityPlane, out bool valid))
                    {
                        ChangeTargetSite(site);
                        valid = true;
                        return valid;
                    }
                }
            }
            // When no other site is in range, the target is cleared. The HUD is told only when
            // there was a target, so repeated misses don't resend slot -1.
            if (targetSite != null)
            {
                ChangeTargetSite(null);
            }
            return false;
        }

        private void ChangeTargetSite(AirbaseFacilitySite newSite)
        {
            // The build menu is told the new slot index, or -1 when the target is cleared.
            targetSite = newSite;
            if (MonoSingleton<AirbaseFacilityHudMgr>.Exist())
            {
                MonoSingleton<AirbaseFacilityHudMgr>.Inst.ChangeBuildSlot(newSite != null ? newSite.SlotIndex : -1);
            }
        }
        #endregion
    }
}
