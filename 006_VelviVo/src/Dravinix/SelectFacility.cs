/*
 * Selection state for an existing facility: it highlights the facility and draws its attack circle
 * with the buff table for the current view. For own facilities on migratable sites, it also lets
 * the player drag the facility onto another available site. Dropping inside a site's range that
 * allows auto-occupy, or tapping an available site after a drag, snaps the facility there, asks
 * the profile to move or swap slots and leaves the state. Other taps leave the state too, after
 * putting a moved facility back on its bound site. _facilityMoved and _isAutoOccupied carry the
 * outcome of a drag into OnTap and Exit.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Dravinix.Mnplt;

namespace Dravinix
{
    public class SelectFacility : MnpltState, Mnplt.IDraggingFacility
    {
        private AirbaseFacility _facility;
        public AirbaseFacility SelectedFacility => _facility;
        private List<AirbaseFacilitySite> _targetSites;
        /// <summary>
        /// Set when the facility was snapped to a new site and a slot change was requested; it
        /// tells Exit not to move the facility back.
        /// </summary>
        private bool _isAutoOccupied;
        private Dictionary<int, float> _buffDict;
        /// <summary>
        /// Set once a drag has moved the model on the terrain; cleared by a resolving tap or by
        /// Exit.
        /// </summary>
        private bool _facilityMoved;

        public SelectFacility(AirbaseFacility facility)
        {
            _facility = facility;
        }

        public override void Enter(MnpltStateMachine machine)
        {
            base.Enter(machine);
            AirbaseInput.onTapGesture += OnTap;
            // Taps are always handled, so tapping elsewhere can deselect an enemy facility, but
            // only own facilities can be dragged.
            if (!_facility.IsEnemy)
            {
                AirbaseInput.onDragGesture += OnDrag;
            }
            // The buff table that feeds the attack circle depends on whose base is viewed: the
            // enemy's, another player's, or the own profile.
            switch (AirbaseEnv.ViewState)
            {
                case AirbaseViewState.Enemy:
                    _buffDict = global::Level2_Airbase.EnemyBuilding.AirbaseData.Buff;
                    break;
                case AirbaseViewState.Other:
                    _buffDict = ViewOtherAirbaseUtils.OtherAirbaseData.Buff;
                    break;
                default:
                    _buffDict = ProfileMgr.AirbaseProfile.Buff;
                    break;
            }
            ShowSelectedEffect();
        }

        public override void Execute()
        {
            // If the facility object is gone while it is selected, the state exits on its own.
            if (_facility == null)
            {
                _machine.ExitCurrentState();
                return;
            }
            var lvl = _facility.BoundFacilityData?.Level ?? 0;
            // Redraws the attack circle whenever the bound level differs from lastLevel. For
            // example, an upgrade from 2 to 3 while selected redraws once and stores 3.
            if (_facility.BoundFacilityData != null && lvl != lastLevel)
            {
                MonoSingleton<AirbaseFacilitySiteMgr>.Inst.ShowAttackCircle(_facility, _buffDict);
                lastLevel = lvl;
            }
        }

        public override void Exit()
        {
            // A drag that was never resolved puts the model back at its bound site's position.
            // This has to run before _facility is cleared below.
            if (_facilityMoved && !_isAutoOccupied && _facility != null)
            {
                AutoSnap(_facility.BoundSite);
            }
            if (_facility != null)
                _facility.SetSelect(false);
            HideAllTargetSits();
            IsDraggingFacility = false;
            _facilityMoved = false;
            _isAutoOccupied = false;
            AirbaseInput.onTapGesture -= OnTap;
            AirbaseInput.onDragGesture -= OnDrag;
            _facility = null;
            _targetSites = null;
            DeAttachSitePlane();
            World.HideFacilitySelectedEffect();
            if (MonoSingleton<AirbaseFacilitySiteMgr>.Exist())
            {
                MonoSingleton<AirbaseFacilitySiteMgr>.Inst.HideAttackCircle();
            }
            if (MonoSingleton<AirbaseEnv>.Exist())
            {
                MonoSingleton<AirbaseEnv>.Inst.SetCameraBlock(false);
            }
        }

        private void OnTap(TapGesture gesture)
        {
            // Taps during a drag and taps on the selected facility itself are ignored, so the
            // selection stays.
            if (IsDraggingFacility)
                return;
            if (RaycastAgain(gesture.Position))
                return;
            // After a drag, a tap on an available site of the right group completes the move there
            // and briefly blocks further taps. AutoOccupy has already left the state, hence the
            // return. Any other tap puts the facility back on BoundSite, and _facilityMoved is
            // cleared first so Exit does not snap it again.
            if (_facilityMoved)
            {
                _facilityMoved = false;
                if (!_isAutoOccupied)
                {
                    AirbaseFacilitySite targetSite = RaycastSite(gesture.Position);
                    if (targetSite != null && _targetSites != null && _targetSites.Contains(targetSite))
                    {
                        AutoOccupy(targetSite);
                        MnpltHelper.BlockTapForWhile();
                        return;
                    }
                    _facility.OccupySite(_facility.BoundSite);
                }
            }
            
            // Every path that reaches this point deselects.
            _machine.ExitCurrentState();
        }

        #region 设施平面

        private FacilitySitePlane _facilityPlane;

        public bool IsDraggingFacility { get; private set; }

        private void OnDrag(DragGesture gesture)
        {
            switch (gesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    // A drag starts only on the selected facility when it has a bound site.
                    // IsDraggingFacility follows CanMigration, but the available sites are painted
                    // either way, and AttachSitePlane skips non-migratable sites.
                    if (RaycastAgain(gesture.Position) && _facility.BoundSite != null)
                    {
                        IsDraggingFacility = _facility.BoundSite.CanMigration;
                        MonoSingleton<AirbaseEnv>.Inst.SetCameraBlock(IsDraggingFacility);
                        ShowAvailableTargetSits();
                        AttachSitePlane();
                    }

                    break;
                case ContinuousGesturePhase.Updated:
                    if (IsDraggingFacility)
                    {
                        // While dragging, the model follows the terrain point and the plane shows
                        // whether it is over any available site.
                        UpdateFacilityPosition(gesture.Position);
                        UpdateSitePlaneColor();
                    }
                    break;
                case ContinuousGesturePhase.Ended:
                    // On release, CheckAutoOccupy may finish the move and leave the state.
                    // Otherwise the model stays where dropped with _facilityMoved set, to be
                    // resolved by the next tap or by Exit.
                    if (IsDraggingFacility)
                    {
                        CheckAutoOccupy();
                    }
                    MonoSingleton<AirbaseEnv>.Inst.SetCameraBlock(false);
                    IsDraggingFacility = false;
                    break;
            }
        }
        private void AutoSnap(AirbaseFacilitySite targetSite)
        {
            if (targetSite == null)
                return;
            _facility.transform.position = targetSite.transform.position;
        }
        /// <summary>
        /// True only when the first facility hit under the point is the selected one.
        /// </summary>
        private bool RaycastAgain(Vector2 screenPos)
        {
            if (_facility == null)
                return false;
            var facility = MnpltHelper.SearchRaycastFacility(screenPos);
            return facility == _facility;
        }

        private AirbaseFacilitySite RaycastSite(Vector2 screenPos)
        {
            AirbaseFacilitySite site = MnpltHelper.SearchRaycastFacilitySite(screenPos);
            // A site whose group type differs from the facility's is treated as no hit.
            if (site != null && AirbaseFacilityUtils.GetFacilitySiteGroupType(_facility.FacilityId) !=
                site.GroupType)
            {
                site = null;
            }

            return site;
        }

        private void UpdateFacilityPosition(Vector2 screenPos)
        {
            if (World.SearchPointOnTerrain(MonoSingleton<AirbaseEnv>.Inst.MainCamera, screenPos,
                    out Vector3 hitPoint))
            {
                //获取击中点的坐标
                _facility.UpdatePositionOnXZ(hitPoint.x, hitPoint.z);
                // Set only when the terrain was hit, so a drag that never reached the terrain
                // leaves nothing to undo.
                _facilityMoved = true;
            }
        }

        /// <summary>
        /// 找出可选的基地位置
        /// </summary>
        private void ShowAvailableTargetSits()
        {
            // The site manager picks the sites available from the bound site. Each is painted in
            // the valid colour and hidden again by HideAllTargetSits on Exit.
            _targetSites = MonoSingleton<AirbaseFacilitySiteMgr>.Inst.GetAvailableSites(_facility.BoundSite);
            if (_targetSites is {Count: > 0})
            {
                foreach (var site in _targetSites)
                {
                    Color color = GetSitePlaneColor(true);
                    site.PaintGrid(color);
                }
            }
        }
        
        private Color GetSitePlaneColor(bool valid)
        {
            if (MonoSingleton<AirbaseFacilitySiteMgr>.Exist())
            {
                return MonoSingleton<AirbaseFacilitySiteMgr>.Inst.GetSitePlaneColor(valid);
            }
            return Color.white;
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

        /// <summary>
        /// 判断当前是否处于任何槽位的范围内
        /// </summary>
        /// <param name="canAutoOccupy">是否允许自动吸附</param>
        private bool IsInAnyValidSiteRange(out AirbaseFacilitySite targetSite,out bool canAutoOccupy)
        {
            // The first site in list order whose range contains the plane wins, and that site's
            // canAutoOccupy is returned with it. The result is false with a null site when the
            // list is empty or nothing is in range.
            canAutoOccupy = false;
            targetSite = null;
            if (_targetSites is {Count: > 0}) // 遍历其他槽位
            {
                foreach (var site in _targetSites)
                {
                    if (site.IsInOccupyRange(_facilityPlane, out canAutoOccupy))
                    {
                        targetSite = site;
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

        #region 槽位平面

        private void AttachSitePlane()
        {
            // Non-migratable sites get no plane, so UpdateSitePlaneColor then does nothing.
            if (!_facility.BoundSite.CanMigration)
                return;
            // The plane is reused across drags, so a later drag start only resizes it.
            if (_facilityPlane != null)
            {
                _facilityPlane.SetSize(AirbaseFacilityUtils.GetFacilityPlaneSize(_facility.BoundFacilityData.FacilityType));
            }
            else
            {
                Color color = GetSitePlaneColor(true);
                _facilityPlane =
                    MonoSingleton<AirbaseFacilitySiteMgr>.Inst.RequireSitePlane(_facility.transform, color);
                _facilityPlane.SetSize(AirbaseFacilityUtils.GetFacilityPlaneSize(_facility.BoundFacilityData.FacilityType));
            }
        }

        private void DeAttachSitePlane()
        {
            if (_facilityPlane)
            {
                MonoSingleton<AirbaseFacilitySiteMgr>.Inst.RecycleSitePlane(_facilityPlane);
            }
        }

        /// <summary>
        /// 检查是否可以自动吸附到位置
        /// </summary>
        private void CheckAutoOccupy()
        {
            if (IsInAnyValidSiteRange(out AirbaseFacilitySite targetSite, out bool canAutoOccupy))
            {
                // In range but without auto-occupy, nothing happens here and the state stays open.
                if (canAutoOccupy) // 自动吸附
                {
                    AutoSnap(targetSite);
                    RequireChangeSlot(targetSite);
                    IsDraggingFacility = false;
                    _isAutoOccupied = true;
                    // Exiting runs Exit with _isAutoOccupied set, so the model stays on the target
                    // site and is not put back on BoundSite.
                    _machine.ExitCurrentState();
                }
            }
        }

        private void AutoOccupy(AirbaseFacilitySite targetSite)
        {
            if (targetSite == null)
                return;
            AutoSnap(targetSite);
            RequireChangeSlot(targetSite);
            // The tap path hands the plane back here before leaving the state.
            DeAttachSitePlane();
            IsDraggingFacility = false;
            _isAutoOccupied = true;
            _machine.ExitCurrentState();
        }

        private void RequireChangeSlot(AirbaseFacilitySite targetSite)
        {
            // Dropping onto a site that already holds this facility sends no request.
            if (targetSite.FacilityId == _facility.FacilityId)
                return;
            // An empty site moves the facility to that slot index, and an occupied one swaps it
            // with the facility there. Both requests are started with Forget and not awaited, so
            // the state exits before they finish.
            if (targetSite.IsEmpty) // 空槽位
            {
                ProfileMgr.AirbaseProfile.ChangeSlot(_facility.FacilityId, targetSite.SlotIndex).Forget();
            }
            else // 占有槽位
            {
                ProfileMgr.AirbaseProfile.ExchangeSlot(_facility.FacilityId, targetSite.FacilityId).Forget();
            }
        }

        private void UpdateSitePlaneColor()
        {
            if (!_facilityPlane)
                return;
            // The colour only reflects being in range of some available site; whether auto-occupy
            // would apply is ignored.
            if (IsInAnyValidSiteRange(out AirbaseFacilitySite targetSite, out _))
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
        #endregion
        private int lastLevel;
        /// <summary>
        /// 显示选中的光圈
        /// </summary>
        private void ShowSelectedEffect()
        {
            _facility.SetSelect(true);
            // SetSelect(true) applies to every facility, enemy ones included, but the selected
            // effect is shown only for own facilities on a migratable site.
            if (!_facility.IsEnemy && _facility.BoundSite != null && _facility.BoundSite.CanMigration)
            {
                World.SetSelectedEffect(_facility.transform);
            }

            // lastLevel is seeded here so Execute does not redraw the circle on its first frame.
            if (_facility.BoundFacilityData != null)
            {
                lastLevel = _facility.BoundFacilityData.Level;
                MonoSingleton<AirbaseFacilitySiteMgr>.Inst.ShowAttackCircle(_facility, _buffDict);
            }
            
        }
    }
}
