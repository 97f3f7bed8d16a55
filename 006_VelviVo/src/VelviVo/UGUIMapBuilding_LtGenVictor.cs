/*
 * Drives the map building for a staged timed event. A once-per-second refresh shows the level of
 * the next stage (capped at the last one), the stage progress, and either the time until the event
 * closes or a claim-reward notice. The building is hidden when the feature is locked, or when the
 * event is closed and no deferred stage reward is waiting. It also listens for a focus message and
 * raises the new-boss animation flag when the message names this building's position. The listener
 * and the refresh are tied to OnEnable and OnDisable, so both run only while the object is active.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class UGUIMapBuilding_LtGenVictor : UGUIMapBuilding
    {
        /// <summary>
        /// Set by SetBuildingData; focus messages are matched against its PosId.
        /// </summary>
        private MapBuilding _buildingData;

        public string Name
        {
            get
            {
                return _privateNameProperty.GetValue();
            }
            set
            {
                _privateNameProperty.SetValue(value);
            }
        }

        public string Level
        {
            get
            {
                return _privateLevelProperty.GetValue();
            }
            set
            {
                _privateLevelProperty.SetValue(value);
            }
        }

        public string LevelStatus
        {
            get
            {
                return _privateLevelStatusProperty.GetValue();
            }
            set
            {
                _privateLevelStatusProperty.SetValue(value);
            }
        }
        public string TimeLeft
        {
            get
            {
                return _privateTimeLeftProperty.GetValue();
            }
            set
            {
                _privateTimeLeftProperty.SetValue(value);
            }
        }

        public bool IsVisible
        {
            get
            {
                return _privateIsVisibleProperty.GetValue();
            }
            set
            {
                _privateIsVisibleProperty.SetValue(value);
            }
        }

        /// <summary>
        /// Bound flag that drives the new-boss animation. A matching focus message sets it true,
        /// and disabling the object clears it.
        /// </summary>
        public bool PlayNewBoss
        {
            get
            {
                return _privatePlayNewBossProperty.GetValue();
            }
            set
            {
                _privatePlayNewBossProperty.SetValue(value);
            }
        }

        private readonly UIBinding.Property<string> _privateNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateLevelProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateLevelStatusProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTimeLeftProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateIsVisibleProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privatePlayNewBossProperty = new UIBinding.BoolProperty();

        private void Start()
        {
            Name = LanguageManager.GetValue("LcSato");
        }

        private void OnEnable()
        {
            InvokeRepeating("RefreshUI", 0, 1);
            // Paired with the removal in OnDisable, so listeners do not pile up across enable
            // cycles.
            Messenger<string>.AddListener("BossBuildingFocused", OnFocusBossBuilding);
        }

        private void OnDisable()
        {
            CancelInvoke();
            //播放过普通BOSS之后我们没有备份这个动画状态,所以要在这里关掉,以免显示错误状态
            PlayNewBoss = false;
            Messenger<string>.RemoveListener("BossBuildingFocused", OnFocusBossBuilding);
        }

        private void OnFocusBossBuilding(string posId)
        {
            // Focus messages that arrive before SetBuildingData are ignored.
            if (_buildingData == null)
                return;
            
            if (_buildingData.PosId == posId)
            {
                PlayNewBoss = true;
            }
        }
        
        public override void SetBuildingData(MapBuilding buildingData)
        {
            _buildingData = buildingData;
        }

        private void RefreshUI()
        {
            if (!GameFuncMgr.IsUnlockLtGenVictor())
            {
                IsVisible = false;
                return;
            }
            var cfgData = CfgDataCollection.GetLtGenVictorCfgData();
            var isVisible = false;
            var profile = ProfileMgr.GM_LtGenVictorProfile;
            var curStage = profile.Stage;
            var maxStage = cfgData.MaxStage;
            // The level shown is for the stage after profile.Stage, capped at MaxStage. For
            // example, with MaxStage 10, Stage 3 shows stage 4's level, and Stage 10 or more shows
            // stage 10's level.
            var dispStage = curStage + 1;
            if (curStage >= maxStage)
            {
                dispStage = maxStage;
            }
            var levelData = CfgDataCollection.GetLtGenVictorMissionCfgData().GetLevelData(dispStage);
            // Level shows the configured displayLev of that stage rather than the stage index.
            Level = levelData.displayLev.ToString();
            // The status defaults to a progress text built from the current and maximum stage; the
            // claim-reward branch below may replace it.
            LevelStatus = LanguageManager.GetValue("LgVictor_InStage", curStage, maxStage);
            var nowTime = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
            var lastSec = 0;
            // A negative result means the event is not open; otherwise lastSec holds the seconds
            // until it ends.
            if (cfgData.CalcOpenStatus(nowTime, out lastSec) < 0)
            {
                // While the event is closed, the building shows only if a deferred period exists
                // and there is a stage reward to take.
                if (profile.GetDeferringPeriod() > 0 && profile.HasAnyStageReward())
                {
                    isVisible = true;
                    LevelStatus = LanguageManager.GetValue("ReceiveRewardFirst");
                }
            }
            else
            {
                TimeLeft = LanguageManager.GetValue("EndsIn") + TimeFormatter.FormatTime(lastSec);
                isVisible = true;
            }

            // Visibility is written once at the end, so every path, including a closed event with
            // no reward, sets it.
            IsVisible = isVisible;
        }

        public void OnTapBuilding()
        {
            // Taps are ignored while the map controller blocks building taps.
            if (MonoSingleton<UGUIMapController>.Inst.IsBlockBuildingTap())
            {
                return;
            }
            UnitsAudioHelper.PlayUIClip("ClickBuilding");
            PageMgr.ShowPopPage("PopPage_LtGenVictor");
        }
    }

}
