/*
 * MonoBehaviour that owns the manipulation state machine, ticks it each frame and turns taps made
 * in the idle state into facility selection. Init must run before the first Update, because Update
 * calls StateMachine.Execute and StateMachine is null until then. Taps arrive through
 * AirbaseInput.onTapInput, which is subscribed only while the component is enabled.
 */
using UnityEngine;

namespace Dravinix
{
    public class MnpltMgr : MonoBehaviour
    {
        public Mnplt.MnpltStateMachine StateMachine { get; private set; }
        private int _lastSelectUnitId;

        /// <summary>
        /// Static, so helpers can leave the current state without holding a MnpltMgr; it does
        /// nothing when no AirbaseEnv exists.
        /// </summary>
        public static void SetToIdleState()
        {
            if (MonoSingleton<AirbaseEnv>.Exist())
            {
                MonoSingleton<AirbaseEnv>.Inst?.MnpltMgr?.StateMachine?.ExitCurrentState();
            }
        }
        public void Init()
        {
            StateMachine = new Mnplt.MnpltStateMachine(this);
        }

        private void OnEnable()
        {
            AirbaseInput.onTapInput += OnTap;
        }

        private void OnDisable()
        {
            AirbaseInput.onTapInput -= OnTap;
        }

        private void Update()
        {
            StateMachine.Execute();
        }
        
        private void OnTap(Vector2 position)
        {
            // Taps select only while the camera is active and no state is running. While a
            // BuildFacility or SelectFacility state runs, taps are left to its own gesture
            // handlers.
            if (!MonoSingleton<AirbaseEnv>.Inst.IsCameraActive)
                return;
            if (!StateMachine.IsIdle)
                return;
            DetectTapPosition(position);
        }
        private int _lastDoubleTapSelectIndex = 0;
        
        public bool DetectTapPosition(Vector2 position)
        {
            // Returns true only when the tap entered SelectFacility. The click sound plays before
            // any other check, so ghost and cup facilities still play it.
            AirbaseFacility facility = MnpltHelper.SearchRaycastFacility(position);
            if (facility != null)
            {
                if (facility is AirbaseCarrierFacility)
                {
                    UnitsAudioHelper.PlayUIClip("ClickCarrier");
                }
                else
                {
                    UnitsAudioHelper.PlayUIClip("ClickBuilding");
                }
                // Facilities tagged GHost open their own page and are never selected.
                if (facility.gameObject.CompareTag("GHost"))
                {
                    VelviVo.PageMgr.ShowPopPage("PopPage_AirBaseGHostHouse");
                    return false;
                }
                if (facility is AirbaseCupFacility)
                {
                    var value = facility.BoundFacilityData;
                    bool isViewOtherAirbase = ViewOtherAirbaseUtils.IsViewOtherAirbase;
                    bool isShow = value?.IsCupShow ?? false;
                    // In the own base, a cup with no data or with level 0 shows a tip; otherwise
                    // the cup page is shown. When viewing another base, the page opens only if
                    // IsCupShow is set. Either way, cups are never selected.
                    if (!isViewOtherAirbase)
                    {
                        if (value == null || value.Level <= 0)
                        {
                            MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create(LanguageManager.GetValue("DontHaveCup_Tip"));
                            return false;
                        }
                        isShow = true;
                    }
                    if (isShow)
                    {
                        var resId = ResId.GetAirbaseCupResId(value.CfgId);
                        VelviVo.PageMgr.ShowTipPage("PopPage_AirbaseCup", PageParam.Hash("resId", resId, "isMySelf",
                            !facility.IsEnemy));
                    }
                    return false;
                }
                StateMachine.EnterState(new SelectFacility(facility));
                return true;
            }
            return false;
        }

        private bool CanDetectFacility()
        {
            return StateMachine.IsIdle;
        }
    }
}
