/*
 * Drives the map building for the player's own airbase through bound properties that
 * SetBuildingData fills from profile and config data. While enabled, TimeDown runs every second to
 * update the season countdown text and re-check the rebuild state. When the season is neither
 * ongoing nor waiting and its time is down to at most 1, it unloads the airbase profile and, 60
 * seconds later, requests a user profile update, at most once per enable. A tap opens a bubble
 * whose button focuses the map on this building, waits for the focus move to end, asks the server
 * to refresh all facilities and loads the airbase level on success.
 */
using Dravinix;
using UIBinding;
using UnityEngine;

namespace VelviVo
{
public class UGUIMapBuilding_Airbase : UGUIMapBuilding
    {

        /// <summary>
        /// Set in SetBuildingData; FocusThenStartBattle reads its PosId, so the data must be set
        /// before the bubble button is used.
        /// </summary>
        private MapBuilding BuildingData { get; set; }
        /// <summary>
        /// Backing store for BattleMode; it is filled once in Start with the localized "Airbase"
        /// text.
        /// </summary>
        readonly Property<string> _privateBattleModeProperty = new Property<string>();
        public string BattleMode
        {
            get { return _privateBattleModeProperty.GetValue(); }
            set { _privateBattleModeProperty.SetValue(value, false); }
        }
        readonly BoolProperty _privateIsDestroyProperty = new BoolProperty();
        public bool IsDestroy
        {
            get { return _privateIsDestroyProperty.GetValue(); }
            set { _privateIsDestroyProperty.SetValue(value, false); }
        }
        /// <summary>
        /// ShowAircraft is true exactly while the airbase function is locked.
        /// </summary>
        readonly BoolProperty _privateShowAircraftProperty = new BoolProperty();
        public bool ShowAircraft
        {
            get { return _privateShowAircraftProperty.GetValue(); }
            set { _privateShowAircraftProperty.SetValue(value, false); }
        }
        /// <summary>
        /// ShowLevel needs a level above zero, the function unlocked and the AirBase_Building
        /// tutorial stage complete.
        /// </summary>
        readonly Property<bool> _privateShowLevelProperty = new Property<bool>();
        public bool ShowLevel
        {
            get { return _privateShowLevelProperty.GetValue(); }
            set { _privateShowLevelProperty.SetValue(value, false); }
        }
        readonly Property<string> _privateSeasonRankProperty = new Property<string>();
        public string SeasonRank
        {
            get { return _privateSeasonRankProperty.GetValue(); }
            set { _privateSeasonRankProperty.SetValue(value, false); }
        }
        readonly Property<string> _privateTimeProperty = new Property<string>();
        public string Time
        {
            get { return _privateTimeProperty.GetValue(); }
            set { _privateTimeProperty.SetValue(value, false); }
        }
        readonly IntProperty _privateAirbaseLevelProperty = new IntProperty();
        public int AirbaseLevel
        {
            get { return _privateAirbaseLevelProperty.GetValue(); }
            set { _privateAirbaseLevelProperty.SetValue(value, false); }
        }
        readonly Property<bool> _privateTutorialFinishedProperty = new Property<bool>();
        public bool TutorialFinished
        {
            get { return _privateTutorialFinishedProperty.GetValue(); }
            set { _privateTutorialFinishedProperty.SetValue(value, false); }
        }

        void Start()
        {
            BattleMode = LanguageManager.GetValue("Airbase");
        }

        public override void SetBuildingData(MapBuilding buildingData)
        {
            BuildingData = buildingData;
            // The season score picks a stage reward config, whose SeasonLevelId gives the rank
            // icon name.
            var r = ProfileMgr.AirbaseProfile.SeasonScore;
            var cfg = CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetForwardConfigByScore(r);
            SeasonRank = UIDataUtils.GetAirBaseSeasonLevelIcon(cfg.SeasonLevelId);
            TutorialFinished = ProfileMgr.TutorialProfile.IsComplete(TutorialStage.AirBase_Building);
            ShowAircraft = !GameFuncMgr.IsAirbaseUnlock();
            IsDestroy = !ProfileMgr.AirbaseProfile.IsRebuildAirBase();
            AirbaseLevel = ProfileMgr.AirbaseProfile.GetCenterLevel();
            // For example, level 0 hides the level; level 3 shows it only when the function is
            // unlocked and the tutorial is done.
            ShowLevel = AirbaseLevel > 0 && GameFuncMgr.IsAirbaseUnlock() && TutorialFinished;
        }

        /// <summary>
        /// Checks run in order: building tap blocked, click sound, locked-function tip,
        /// season-waiting check, then the bubble.
        /// </summary>
        public void OnTapBuilding()
        {
            if (MonoSingleton<UGUIMapController>.Inst.IsBlockBuildingTap())
                return;
            UnitsAudioHelper.PlayUIClip("ClickBuilding");
            if (!GameFuncMgr.IsAirbaseUnlock())
            {
                MonoSingletonAC<TipsMgr>.Inst.Create($"AirBaseUnlockRequirementTip");
                return;
            }

            if (!checkSeasonState())
            {
                return;
            }
            var title = LanguageManager.GetValue("MyAirbase");
            var btnTxt = LanguageManager.GetValue("EnterAirbase");
            var btnImageIndex = 1;
            System.Action btnHandler = () =>
            {
                // Clears the static enemy target on Level2_Airbase before focusing, so this entry
                // starts with no enemy building set.
                Level2_Airbase.EnemyBuilding = null;
                FocusThenStartBattle();
            };
            System.Action tapInfo = () =>
            {
                // The array alternates a raw title key with its localized intro text, four pairs
                // in all.
                object[] dataArr = { "SeasonTimeTitle", LanguageManager.GetValue("SeasonTimeIntro"),
                "AirbaseBuilding", LanguageManager.GetValue("AirbaseBuildingIntro"),
                "Gameplay", LanguageManager.GetValue("GameplayIntro"),
                "MedalReset", LanguageManager.GetValue("SeasonResetIntro")};
                PageMgr.ShowPopPage("PopPage_Info", PageParam.Hash(new object[]{
                        "dataArr",dataArr,
                        "title", LanguageManager.GetValue("AirbaseIntro"),
                    }));
            };
            MonoSingletonAC<BubbleManager>.Inst.Show("MapDialog_Common", BubbleDirection.Right, PageParam.Hash(new object[]{
            "title",title,
            "btnHandle",btnHandler,
            "tapInfo", tapInfo,
            "btnTxt",btnTxt,
            "btnImageIndex",btnImageIndex,
             }));
        }
        /// <summary>
        /// Shows a fixed tip bubble and does no unlock or season check.
        /// </summary>
        public void OnTapAircraft()
        {
            if (MonoSingleton<UGUIMapController>.Inst.IsBlockBuildingTap())
                return;
            UnitsAudioHelper.PlayUIClip("ClickCarrier");
            var title = LanguageManager.GetValue("Tip");
            var msg = LanguageManager.GetValue("tHint_UnableRebuildAirBase");
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.Right, PageParam.Hash(new object[]{
            "title",title,
            "msg",msg,
            }));
        }
        /// <summary>
        /// Guards the delayed profile reload so TimeDown starts it only once; OnDisable clears it,
        /// so a re-enabled building may start it again.
        /// </summary>
        bool async2Server;
        void OnEnable()
        {
            // The first tick runs at once (delay 0), then once per second.
            InvokeRepeating("TimeDown", 0, 1);

        }
        void OnDisable()
        {
            CancelInvoke("TimeDown");
            // Also stops a pending delayAysnc2Server, so the user profile request is dropped if
            // the building is disabled within the 60 seconds.
            StopAllCoroutines();
            async2Server = false;
        }
        private void OnDestroy()
        {
            CancelInvoke("TimeDown");
            StopAllCoroutines();
        }

        /// <summary>
        /// The season state is checked again because this runs from the bubble button, after the
        /// tap.
        /// </summary>
        public void FocusThenStartBattle()
        {
            if (!checkSeasonState())
            {
                return;
            }
            MonoSingletonAC<BubbleManager>.Inst.HideCurrentBubble();
            MonoSingleton<UGUIMapController>.Inst.FocusMissionBuilding(BuildingData.PosId);
            StartCoroutine(WaitAnim());
        }
        /// <summary>
        /// Returns false, with a tip, only in the WaitStart state; the leftTime output is not used
        /// here.
        /// </summary>
        bool checkSeasonState()
        {
            int leftTime;
            if (ProfileMgr.AirbaseSeasonProfile.CheckSeasonState(out leftTime) == AirBaseSeasonState.WaitStart)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create($"{LanguageManager.GetValue("BattlePassEnd_Tip")}");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Yields one frame first, so the focus move can begin and set IsMovingToFocus before
        /// polling starts.
        /// </summary>
        System.Collections.IEnumerator WaitAnim()
        {
            yield return null;
            //播放聚焦
            while (MonoSingleton<UGUIMapController>.Inst.IsMovingToFocus)
            { yield return null; }
            Enter();
        }
        /// <summary>
        /// Awaits the facility refresh and loads Level2_Airbase only on success, but sets
        /// NeedCheckLevelChanged whatever the result.
        /// </summary>
        async void Enter()
        {
            //进入空军基地
            var result=await ProfileMgr.AirbaseProfile.RequestRefreshAllFacilities(true);
            if (result.Success)
            {
                Utils.LoadLevel("Level2_Airbase");
            }
            ProfileMgr.AirbaseSeasonProfile.NeedCheckLevelChanged=true;

        }

        /// <summary>
        /// Updates the countdown text every second while unlocked: formatted time when ongoing, an
        /// end tip when waiting, and a wait text plus one delayed reload otherwise once leftTime is
        /// at most 1.
        /// </summary>
        void TimeDown()
        {
            if (GameFuncMgr.IsAirbaseUnlock())
            {
                var state = ProfileMgr.AirbaseSeasonProfile.CheckSeasonState(out int leftTime);
                if (state == AirBaseSeasonState.OngoIng)
                {
                    Time = TimeFormatter.FormatTime(leftTime, TimeFormatter.TimeUnitType.ShortHour);
                }
                else if (state == AirBaseSeasonState.WaitStart)
                {
                    Time = LanguageManager.GetValue("SeasonEndTip");
                }
                else
                {
                    if (leftTime <= 1)
                    {
                        Time = LanguageManager.GetValue("PleaseWait");
                        if (!async2Server)
                        {
                            async2Server = true;
                            StartCoroutine("delayAysnc2Server");
                        }
                    }
                }

                // Only moves from destroyed to rebuilt here; once false it is not read back from
                // the profile until SetBuildingData runs again.
                if (IsDestroy)
                {
                    IsDestroy = !ProfileMgr.AirbaseProfile.IsRebuildAirBase();
                }
            }
            else
            {
                // While the function is locked the countdown text is cleared.
                Time = string.Empty;
            }

        }

        /// <summary>
        /// Unloads the airbase profile at once and asks for a user profile update 60 seconds later.
        /// It is started by name, so StopAllCoroutines in OnDisable and OnDestroy stops it.
        /// </summary>
        System.Collections.IEnumerator delayAysnc2Server()
        {
            ProfileMgr.Unload<AirbaseProfile>();
            yield return new UnityEngine.WaitForSeconds(60);
            ProfileUtils.RequestUpdateUserProfile();
        }
    }
}
