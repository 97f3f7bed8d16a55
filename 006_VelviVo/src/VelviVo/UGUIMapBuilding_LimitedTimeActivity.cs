/*
 * Drives a map building for timed game-mode events. Once per second while enabled, it checks
 * whether the feature is unlocked and walks three modes in a fixed order. It binds the first mode
 * that is about to start, is running, or is waiting for a reward claim to the status and countdown
 * properties. The chosen mode is kept in curGameMode so that a tap opens the popup for that mode.
 * Start sets the name once, and OnEnable and OnDisable start and stop the repeating refresh, so
 * nothing updates while the object is inactive.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using UIBinding;
using System.Collections.Generic;
using Dravinix.Base.EF5;

namespace VelviVo
{
    public class UGUIMapBuilding_LimitedTimeActivity : UGUIMapBuilding
    {
        private MapBuilding _buildingData;
        /// <summary>
        /// Mode last picked by RefreshUI and passed to the popup on tap. It holds the enum's
        /// default value until a refresh selects a mode.
        /// </summary>
        private GameMode curGameMode;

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
        /// Bindable values behind the public properties; the setters go through SetValue so the
        /// bound UI sees each change.
        /// </summary>
        private readonly UIBinding.Property<string> _privateNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateLevelStatusProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTimeLeftProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateIsVisibleProperty = new UIBinding.BoolProperty();

        private void Start()
        {
            Name = LanguageManager.GetValue("LcSato");
        }

        private void OnEnable()
        {
            // A start delay of 0 runs RefreshUI at once on enabling, then every second. The method
            // is looked up by its name string, so renaming RefreshUI stops the refresh.
            InvokeRepeating("RefreshUI", 0, 1);
        }

        private void OnDisable()
        {
            // Stops every pending Invoke on this behaviour, which ends the refresh loop until the
            // object is enabled again.
            CancelInvoke();
        }
        
        public override void SetBuildingData(MapBuilding buildingData)
        {
            _buildingData = buildingData;
        }

        private void RefreshUI()
        {
            // When the feature is locked the building is hidden and no mode is checked.
            if (!GameFuncMgr.IsUnlockLimitedTimeAct())
            {
                IsVisible = false;
                return;
            }

            // Insertion order sets priority: the first mode found starting, running or holding an
            // unclaimed reward wins and the loop stops there.
            var dic = new Dictionary<GameMode, string>();
            dic.Add(GameMode.CLG_SC, LanguageManager.GetValue("CLG_SC"));
            dic.Add(GameMode.BalloonBomb, LanguageManager.GetValue("BalloonBomb"));
            dic.Add(GameMode.ShootWingman, LanguageManager.GetValue("ShootWingman"));


            // One timestamp is used for all modes, so they are judged against the same moment.
            var nowTime = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
            var cfgData = CfgDataCollection.GetLimitedTimeActivityCfgData();
            var isVisible = false;
            foreach (var kv in dic)
            {
                var gameMode = kv.Key;
                var rec = ProfileMgr.LimitedTimeActivityProfile.GetRecord(gameMode);
                var periodId = 0;
                double lastSec = 0;
                // CalcPeriodStatus returns the phase of this mode's period and fills lastSec with
                // the seconds left in that phase; periodId is filled but not read here.
                var status = cfgData.CalcPeriodStatus(nowTime, gameMode, out periodId, out lastSec);
                if (status == PeriodStatus.BeginToStart)
                {
                    isVisible = true;
                    // For an upcoming period the countdown shows the time until it starts.
                    TimeLeft = LanguageManager.GetValue("Time2Begin") + TimeFormatter.FormatTime(lastSec);
                    LevelStatus = kv.Value;
                }
                else if (status == PeriodStatus.Running)
                {
                    isVisible = true;
                    LevelStatus = kv.Value;
                    // For a running period the countdown shows the time until it ends.
                    TimeLeft = LanguageManager.GetValue("EndsIn") + TimeFormatter.FormatTime(lastSec);
                }
                else if (rec.GetDeferringPeriod() > 0)
                {
                    // Outside any period, a deferred reward keeps the building visible and the
                    // status asks the player to claim that reward first.
                    isVisible = true;
                    LevelStatus = LanguageManager.GetValue("ReceiveRewardFirst");
                }
                
                // isVisible only turns true inside the current iteration, so reaching here with
                // true means this mode is the winner.
                if (isVisible)
                {
                    curGameMode = gameMode;
                    break;
                }
            }

            // If no mode is starting, running or holding an unclaimed reward, curGameMode keeps its
            // last value and the building is hidden.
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
            // Opens the shared popup with the mode chosen by the latest refresh.
            PageMgr.ShowPopPage("PopPage_CLGSC", PageParam.Hash("gameMode", curGameMode));
        }
    }
}
