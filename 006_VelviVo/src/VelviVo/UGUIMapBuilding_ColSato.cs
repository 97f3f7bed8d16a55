/*
 * Drives the map building for the ColSato event. While enabled, RefreshUI runs every second from
 * the start, recomputing the shown level, stage progress, countdown and visibility from the unlock
 * state, config and profile. SetBuildingData only stores the data, which is used to match
 * "BossBuildingFocused" messages to this position and set PlayNewBoss; disabling clears that flag.
 * A tap opens the ColSato pop page unless building taps are blocked.
 */
using Dravinix;
using UIBinding;

namespace VelviVo
{
	public class UGUIMapBuilding_ColSato : UGUIMapBuilding
    {
        /// <summary>
        /// Used only to compare PosId in OnFocusBossBuilding; the shown values come from config and
        /// profile.
        /// </summary>
        private MapBuilding _buildingData;
        readonly Property<string> _privateIconProperty = new Property<string>();
        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value, false); }
        }
        readonly Property<string> _privateNameProperty = new Property<string>();
        public string Name
        {
            get { return _privateNameProperty.GetValue(); }
            set { _privateNameProperty.SetValue(value, false); }
        }
        readonly Property<string> _privateLevelProperty = new Property<string>();
        public string Level
        {
            get { return _privateLevelProperty.GetValue(); }
            set { _privateLevelProperty.SetValue(value, false); }
        }
        readonly Property<string> _privateLevelStatusProperty = new Property<string>();
        public string LevelStatus
        {
            get { return _privateLevelStatusProperty.GetValue(); }
            set { _privateLevelStatusProperty.SetValue(value, false); }
        }
        readonly Property<string> _privateTimeLeftProperty = new Property<string>();
        public string TimeLeft
        {
            get { return _privateTimeLeftProperty.GetValue(); }
            set { _privateTimeLeftProperty.SetValue(value, false); }
        }
        readonly BoolProperty _privateIsVisibleProperty = new BoolProperty();
        public bool IsVisible
        {
            get { return _privateIsVisibleProperty.GetValue(); }
            set { _privateIsVisibleProperty.SetValue(value, false); }
        }
        readonly BoolProperty _privatePlayNewBossProperty = new BoolProperty();
        public bool PlayNewBoss
        {
            get { return _privatePlayNewBossProperty.GetValue(); }
            set { _privatePlayNewBossProperty.SetValue(value, false); }
        }
        /// <summary>
        /// The name is fixed and set once.
        /// </summary>
        void Start()
        {
            Name = LanguageManager.GetValue("LcSato");
        }

        void OnEnable()
        {
            InvokeRepeating("RefreshUI", 0f, 1f);
            Messenger<string>.AddListener("BossBuildingFocused", OnFocusBossBuilding);
        }

        void OnDisable()
        {
            // CancelInvoke with no argument stops every pending Invoke on this component,
            // including RefreshUI.
            CancelInvoke();
            PlayNewBoss=false;
            Messenger<string>.RemoveListener("BossBuildingFocused", OnFocusBossBuilding);
        }
        void OnFocusBossBuilding(string posId)
        {
            if (_buildingData==null)
            {
                return;
            }
            if (_buildingData.PosId == posId)
            {
                PlayNewBoss = true;
            }
        }
        public override void SetBuildingData(MapBuilding buildingData)
        {
            _buildingData = buildingData;
        }
        /// <summary>
        /// Visible when the event is open, or when it is closed but in its deferring period with an
        /// unclaimed stage reward; otherwise hidden.
        /// </summary>
        void RefreshUI()
        {
            if (!GameFuncMgr.IsUnlockColSato())
            {
                IsVisible = false;
                return;
            }
            var cfg = CfgDataCollection.GetColSatoCfgData();
            bool visible = false;
            var g = ProfileMgr.GM_ColSatoProfile;
            var nowStage = g.Stage;
            int maxStage = cfg.MaxStage;
            // Shows the next stage, capped at the max. For example, stage 2 of 5 shows level data
            // for 3, while stage 5 or higher shows 5.
            var tmpNowStage = nowStage + 1;
            if (nowStage >= maxStage)
            { tmpNowStage = maxStage; }
            var levelData = CfgDataCollection.GetColSatoMissionCfgData().GetLevelData(tmpNowStage);
            Level = levelData.displayLev.ToString();
            // Progress uses the raw stage, not the capped one, so 5 of 5 reads as completed
            // stages.
            LevelStatus = LanguageManager.GetValue("ColSato_InStage", g.Stage, maxStage);
            var nowTime = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
            int leftSec = 0;
            // A negative open status counts as closed; in that branch TimeLeft is not updated and
            // keeps its last value.
            if (cfg.CalcOpenStatus(nowTime, out leftSec) < 0)
            {
                if (g.GetDeferringPeriod() > 0)
                {
                    if (g.HasAnyStageReward())
                    {
                        visible = true;
                        // Replaces the stage progress text so the player is told to claim the
                        // reward first.
                        LevelStatus = LanguageManager.GetValue("ReceiveRewardFirst");
                    }
                }

            }
            else
            {
                // leftSec comes from CalcOpenStatus and is the time until the event ends.
                TimeLeft = LanguageManager.GetValue("EndsIn") + TimeFormatter.FormatTime(leftSec, TimeFormatter.TimeUnitType.ShortHour);
                visible = true;
            }
            IsVisible = visible;
            // The icon is the same fixed name on every tick.
            Icon = "Icon_Boss_Rare";
        }

        public void OnTapBuilding()
        {
            if (MonoSingleton<UGUIMapController>.Inst.IsBlockBuildingTap())
                return;
            UnitsAudioHelper.PlayUIClip("ClickBuilding");
            PageMgr.ShowPopPage("PopPage_ColSato");
        }
    }
}
