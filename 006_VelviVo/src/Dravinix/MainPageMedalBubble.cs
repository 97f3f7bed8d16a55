/*
 * Controls a popup that announces the next plane unlocked by medals. Check finds that plane and
 * shows the popup only if its ID differs from the one stored in local prefs. Show fills the bound
 * text and icon, plays the tween forward and schedules an auto-close after 10 seconds. OnTapClose
 * plays the tween backwards, records the plane ID so the same plane is not announced again, and
 * hides the object 0.3 seconds later.
 */
using UIBinding;
using UnityEngine;
using VelviVo;

namespace Dravinix
{
    /// <summary>
    /// 主页面右上角解锁勋章上的解锁蓝弹窗。
    /// </summary>
    public class MainPageMedalBubble : UGUIMonoContext
    {
        public string IconPlane
        {
            get => _privateIconPlaneProperty.GetValue();
            set => _privateIconPlaneProperty.SetValue(value);
        }

        public string PlaneName
        {
            get => _privatePlaneNameProperty.GetValue();
            set => _privatePlaneNameProperty.SetValue(value);
        }

        public string PlaneShortName
        {
            get => _privatePlaneShortNameProperty.GetValue();
            set => _privatePlaneShortNameProperty.SetValue(value);
        }

        public string UnlockDesc
        {
            get => _privateUnlockDescProperty.GetValue();
            set => _privateUnlockDescProperty.SetValue(value);
        }

        public DG.Tweening.DOTweenAnimation anim;

        readonly UIBinding.Property<string> _privateIconPlaneProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privatePlaneNameProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privatePlaneShortNameProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateUnlockDescProperty = new UIBinding.Property<string>();

        /// <summary>
        /// The local prefs key that holds the ID of the plane last acknowledged through OnTapClose.
        /// </summary>
        const string Key = "MainPageLastMedalPlane";

        private int _curMedal = 0;
        /// <summary>
        /// Set by Check and written to prefs by OnTapClose, so Check must run before a close.
        /// </summary>
        private string _curMedalPlane = null;

        public void Check()
        {
            var medal = Singleton<UserProfile>.Inst.Medal;
            _curMedal = medal;
            var recordedMedal = ProfileMgr.LocalUserProfile.Prefs.GetString(Key);
            
            var mediPlane = ProfileMgr.PlaneProfile.GetNextMedalUnlockPlane(_curMedal);
            _curMedalPlane = mediPlane is not null ? mediPlane.ID : null;
            
            // The popup shows only when there is a next plane, it differs from the recorded one,
            // and TutorialUtils does not ask to hide the function. In every other case the object
            // is deactivated.
            if (_curMedalPlane != recordedMedal && !string.IsNullOrEmpty(_curMedalPlane) && !TutorialUtils.NeedHideFunc())
            {
                Show(mediPlane);
            }
            else
            {
                gameObject.SetActive(false);   
            }
        }

        public void Show(PlaneEtcInfo planeConfig)
        {
            IconPlane = UIDataUtils.GetPlaneTexturePath(planeConfig.ID);
            PlaneName = LocalizeUtils.GetPlaneName(planeConfig.ID);
            PlaneShortName = LocalizeUtils.GetPlaneShortName(planeConfig.ID);
            UnlockDesc = LanguageManager.GetValue("MedalUnlock", LocalizeUtils.FormatStringHighlight(planeConfig.UnlockArg,"#f1dd60"));
            anim.DOPlayForward();
            gameObject.SetActive(true);
            // Unity's Invoke finds the method by name, so renaming OnTapClose would silently stop
            // the 10-second auto-close.
            Invoke("OnTapClose", 10);
        }

        public void OnTapClose()
        {
            anim.DOPlayBackwards();
            ProfileMgr.LocalUserProfile.Prefs.SetString(Key, _curMedalPlane);
            // CancelInvoke removes the pending auto-close, so an early tap does not trigger a
            // second close when the 10 seconds run out.
            MonoSingletonAC<Invoker>.Inst.InvokeDelay(() =>
            {
                gameObject.SetActive(false);   
                this.CancelInvoke();
            }, 0.3f);
        }
    }
}
