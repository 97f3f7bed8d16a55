/*
 * Static helpers shared by the manipulation states. They include screen-point raycasts that return
 * the facility or facility site under a point, a check for the current selection, and entry points
 * that put the state machine into SelectFacility or BuildFacility. Most reach the state machine
 * through the AirbaseEnv singleton with null-conditional calls, so they do nothing when it, its
 * manager or the machine is absent.
 */
using UnityEngine;

namespace Dravinix
{
    public static class MnpltHelper
    {
        #region 选中设施

        public static AirbaseFacility SearchRaycastFacility(Vector2 screenPoint)
        {
            // Hits are checked in the order RaycastUtil returns them. The first hit with an
            // AirbaseFacility on itself or a parent wins, and null means none matched.
            var hits = RaycastUtil.SearchRaycastHitFacility(MonoSingleton<AirbaseEnv>.Inst.MainCamera, screenPoint,
                out var count);
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    RaycastHit hit = hits[i];
                    var facility = hit.transform.GetComponentInParent<AirbaseFacility>();
                    if (facility != null)
                    {
                        return facility;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Same walk as SearchRaycastFacility, over the same facility raycast, but it looks for an
        /// AirbaseFacilitySite instead.
        /// </summary>
        public static AirbaseFacilitySite SearchRaycastFacilitySite(Vector2 screenPoint)
        {
            var hits = RaycastUtil.SearchRaycastHitFacility(MonoSingleton<AirbaseEnv>.Inst.MainCamera, screenPoint,
                out var count);
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    RaycastHit hit = hits[i];
                    var site = hit.transform.GetComponentInParent<AirbaseFacilitySite>();
                    if (site != null)
                    {
                        return site;
                    }
                }
            }
            return null;
        }

        public static bool IsFacilitySelected(out AirbaseFacility facility)
        {
            facility = null;
            // True only when the current state is a SelectFacility; the out value is that state's
            // facility.
            var selectState = MonoSingleton<AirbaseEnv>.Inst?.MnpltMgr?.StateMachine?.CurrentState as SelectFacility;
            if (selectState != null)
            {
                facility = selectState.SelectedFacility;
                return true;
            }
            return false;
        }

        public static void SelectFacility(AirbaseFacility facility)
        {
            if (!facility)
                return;
            // Cup facilities open the cup tip page instead of entering selection, with isMySelf
            // true for a non-enemy cup. The click sound plays in both branches.
            if (facility.BoundFacilityData?.CommonType == AirbaseFacilityCommonType.Cup)
            {
                var resId = ResId.GetAirbaseCupResId(facility.BoundFacilityData.CfgId);
                VelviVo.PageMgr.ShowTipPage("PopPage_AirbaseCup",PageParam.Hash("resId",resId,"isMySelf",!facility.IsEnemy));
            }
            else
            {
                MonoSingleton<AirbaseEnv>.Inst?.MnpltMgr?.StateMachine?.EnterState(new SelectFacility(facility));
            }
            UnitsAudioHelper.PlayUIClip("ClickBuilding");
        }
        #endregion

        #region 放置设施

        /// <summary>
        /// 重新选中已有设施（拖动设施新位置）
        /// </summary>
        public static void ReBuildFacility(int facilityDataId)
        {
            // 找出对应设施
            if (facilityDataId == 0)
                return;
            // Existing data is looked up in the profile, so an id of 0 or an unknown id leaves the
            // current state unchanged.
            AirbaseFacilityData facility = ProfileMgr.AirbaseProfile.GetFacility(facilityDataId);
            if (facility == null)
                return;
            MonoSingleton<AirbaseEnv>.Inst?.MnpltMgr?.StateMachine?.EnterState(new BuildFacility(facility));
        }
       
        /// <summary>
        /// 放置新的设施
        /// </summary>
        public static void BuildFacility(int facilityCfgId)
        {
            // A new facility gets fresh data built from its config id, with no profile lookup.
            AirbaseFacilityData facility = new AirbaseFacilityData(facilityCfgId);
            MonoSingleton<AirbaseEnv>.Inst?.MnpltMgr?.StateMachine?.EnterState(new BuildFacility(facility));
        }
       

        #endregion

        public static void ExitCurrentState()
        {
            MnpltMgr.SetToIdleState();
        }

        public static void BlockTapForWhile()
        {
            //occupy之后等待Time.deltaTime * 2吸收tap事件
            AirbaseInput.BlockGesture(AirbaseInput.GestureMask.Tap);
            // Taps stay blocked for two frames. SelectFacility calls this right after AutoOccupy
            // on a tap.
            MonoSingletonAC<Invoker>.Inst.InvokeNextFrames(() =>
            {
                AirbaseInput.CancelBlockGesture(AirbaseInput.GestureMask.Tap);
            }, 2);
        }
    }
}
