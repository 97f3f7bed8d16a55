/*
 * Static rules deciding whether a tutorial stage may start, plus mappings between stages and
 * steps. CanStart combines CheckUI (which pages are on screen), the profile's completion record
 * and CheckLogic (game progress), and TutorialMgr calls it for each stage in AllTutorialStages.
 * Step values are the stage value times 100 plus an offset, so GetFirstStep and GetStage convert
 * by multiplying or dividing by 100 and validate with Enum.IsDefined. CheckLogic can also record
 * airbase stages as complete when their facility is already built. GroupRoomState is shared static
 * state that the Upgrade_Chest rule reads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VelviVo;

namespace Dravinix
{
    public static class TutorialUtils
    {
        /// <summary>
        /// Upgrade_Chest requires this to equal 1, so its default of 0 keeps that stage from
        /// starting.
        /// </summary>
        public static int GroupRoomState = 0;
        
        public static bool StopCheckTutorial {
            get;
            set;
        }
        
        /// <summary>
        /// Lazily built cache behind AllTutorialStages.
        /// </summary>
        private static List<TutorialStage> _allStages = null;

        public static List<TutorialStage> AllTutorialStages
        {
            get
            {
                // Built once on first access from every TutorialStage value except Max, in the
                // order Enum.GetValues returns them, which is sorted by underlying value; that
                // order decides which stage TutorialMgr tries first.
                return _allStages ??= System.Enum.GetValues(typeof(TutorialStage)).Cast<TutorialStage>().Where(stage => stage != TutorialStage.Max).ToList();
            }
        }

        /// <summary>
        /// Stages whose completion is tied to one specific step, read by GetCompleteStepToFinish;
        /// every other stage maps to None.
        /// </summary>
        private static readonly Dictionary<TutorialStage, TutorialStep> SpecialCompleteStageDic = new Dictionary<TutorialStage, TutorialStep>
        {
            { TutorialStage.Battle_Basic, TutorialStep.Battle_Basic_02 },
            { TutorialStage.Levels_Basic, TutorialStep.Levels_Basic_04 },
            { TutorialStage.Pilot_Tab, TutorialStep.Pilot_Tab_05 },
            { TutorialStage.Levels_Train, TutorialStep.Levels_Train_00 },
            { TutorialStage.Upgrade, TutorialStep.Upgrade_00 },
            { TutorialStage.Store_FC_Filter, TutorialStep.Store_FC_Filter_00 },
            { TutorialStage.DailyTask_Open, TutorialStep.DailyTask_Open_01 },
        };

        public static bool CheckUI(TutorialStage stage)
        {
            // Each case tests which pages are active or covered; stages without a case fall
            // through to true, so their UI never blocks CanStart.
            switch (stage)
            {
                case TutorialStage.Market_Bombe:
                    return PageMgr.IsPageActive("MapUIPage") && !PageMgr.AnyPopPageOn();
                case TutorialStage.Upgrade_Chest:
                    // Uses OR, so MapUIPage being active is enough on its own, without the
                    // pop-page test other cases apply.
                    return PageMgr.IsPageActive("MapUIPage") || PageHepler.IsMainPageActiveAndNoBeCover();
                case TutorialStage.Discount:
                    return PageMgr.IsPageActive("PopPage_CPA");
                case TutorialStage.Pilot_Tab:
                    return PageHepler.IsMainPageActiveAndNoBeCover("PopPage_HotAreaMask");
                case TutorialStage.Social:
                    return PageMgr.IsPageActive("SocialPage");
                case TutorialStage.Roulette:
                    return PageMgr.IsPageActive("MainPage") && !PageMgr.AnyPopPageOn();
                case TutorialStage.Bomb_BombTab:
                    return PageMgr.IsPageActive("Main_Weapon");
                case TutorialStage.Airbase_Countdown:
                    return  (PageMgr.IsPageActive("MapUIPage") || PageMgr.IsPageActive("MainPage")) && !PageMgr.AnyPopPageOn();
                case TutorialStage.Airbase_FindSelect:
                case TutorialStage.Airbase_FindTransport:
                case TutorialStage.Airbase_FindInfantry:
                case TutorialStage.Airbase_ManualCountdown:
                    return (PageMgr.IsPageActive("AirbasePage")) && !PageMgr.AnyPopPageOn();
                case TutorialStage.Airbase_FindTransportTaskSigIn:
                    return (PageMgr.IsPageActive("PopPage_AirbaseBuild"));
                case TutorialStage.Airbase_ManualCountdown2:
                    return PageMgr.IsPageActive("AirBaseStarManualPage") && !PageMgr.AnyPopPageOn();
                case TutorialStage.Airbase_Research:
                    return PageMgr.IsPageActive("AirbaseTechPage") && !PageMgr.AnyPopPageOn();
                case TutorialStage.Airbase_ResearchCdTime:
                case TutorialStage.Airbase_FirstFind:
                    return PageMgr.IsPageActive("MapUIPage") && !PageMgr.AnyPopPageOn();
                case TutorialStage.Friend:
                    return PageMgr.IsPageActive("Social_Friend");
                case TutorialStage.Headquarters:
                    return PageMgr.IsPageActive("Social_Group");
                case TutorialStage.Levels_STOP:
                    return PageMgr.IsPageActive("TerritoryPage") ||
                           PageMgr.IsPageActive("TerritoryMapPage");
                case TutorialStage.Levels_Train:
                    // Besides the MainPage cover check, requires MainPage to be active and
                    // finished bringing in.
                    return PageMgr.IsPageActive("MainPage") && PageMgr.GetExistedPage("MainPage").IsFinishedBringIn && PageHepler.IsMainPageActiveAndNoBeCover("PopPage_HotAreaMask");
                case TutorialStage.Upgrade: 
                    return PageMgr.IsPageActive("MainPage") && PageMgr.GetExistedPage("MainPage").IsFinishedBringIn;
                case TutorialStage.TwentyOne_BEx_ChestOpen:
                case TutorialStage.TwentyOne_BEx_ChestSlot:
                case TutorialStage.Bomb_Market:
                case TutorialStage.Chest_ChestTrain_WholeTrain:
                    return PageHepler.IsMainPageActiveAndNoBeCover();
                case TutorialStage.Store_FC_Filter:
                    return (PageHepler.IsMainPageActiveAndNoBeCover() && !PageMgr.IsPageActive("Bubble_InviteTips"));
                case TutorialStage.ProtoLab:
                    // Tests pop pages through PageCaches rather than PageMgr and also requires
                    // Bubble_InviteTips to be hidden.
                    return PageMgr.IsPageActive("PopPage_TechPage") && !MonoSingleton<PageCaches>.Inst.AnyPopPageOn() && !PageMgr.IsPageActive("Bubble_InviteTips");
                case TutorialStage.EventBuff:
                    return PageMgr.IsPageActive("SeasonManualPage");
                case TutorialStage.Blueprint_AcePlaneProp:
                    // The as-cast yields null for a missing page or a page of another type, so the
                    // null check comes before Template is read.
                    var pageInst = PageMgr.GetExistedPage("Blueprint_BlueprintPage") as Blueprint_BlueprintPage;
                    return pageInst != null && PageMgr.IsPageActive("Blueprint_BlueprintPage") && pageInst.Template == BlueprintTemplate.AcePlane;
                case TutorialStage.Discount_Level:
                case TutorialStage.Battle_MgrOpen:
                case TutorialStage.MapBuilding_MgrOpen:
                    return PageMgr.IsPageActive("MapUIPage") && !PageMgr.AnyPopPageOn();
                case TutorialStage.DailyTask_Open:
                    return PageMgr.IsPageActive("DailyTask_TaskCollection");
                case TutorialStage.Battle_StarterPackageRedDot:
                    return (PageMgr.IsPageActive("MainPage") || PageMgr.IsPageActive("MapUIPage")) &&
                           !PageMgr.AnyPopPageOn();
                case TutorialStage.GetPlane_Quit:
                    return PageMgr.IsPageActive("PopPage_UnlockPlane");
            }
            // Stages not listed above have no UI requirement.
            return true;
        }

        /// <summary>
        /// Returns the game-progress condition for a stage; stages without a case fall through to
        /// true. Some airbase branches write completion to the tutorial profile before returning
        /// false.
        /// </summary>
        public static bool CheckLogic(TutorialStage stage)
        {
            // Out target shared by the CheckSeasonState calls below; the id itself is never read.
            int seasonId;
            switch (stage)
            {
                case TutorialStage.Market_Bombe:
                    return ProfileMgr.BattleRecordProfile.NormalLevWinCnt > 1;
                case TutorialStage.Upgrade_Chest:
                    // Needs a slot holding an obtained chest other than the first or level-1
                    // chest, and GroupRoomState equal to 1.
                    return OpenChestSlot() > 0 && GroupRoomState == 1;
                case TutorialStage.Pilot_Tab:
                    return GameFuncMgr.IsLabOpened() && !ProfileMgr.EquipProfile.IsStorageFull(0);
                case TutorialStage.Social:
                    return GameFuncMgr.IsTeamOpened();
                case TutorialStage.Roulette:
                    return GameFuncMgr.IsPrototypeOpened();
                case TutorialStage.Headquarters:
                    return GameFuncMgr.IsGroupOpened();
                case TutorialStage.Levels_STOP:
                    return GameFuncMgr.IsTerritoryModeOpen();
                case TutorialStage.Friend:
                    return GameFuncMgr.IsFriendOpen();
                case TutorialStage.Levels_Train:
                    return GameFuncMgr.IsBlueprintPropUnlock();
                case TutorialStage.TwentyOne_BEx_ChestOpen:
                    return ProfileMgr.PilotAcademyProfile.ShowPilotAcademy();
                case TutorialStage.TwentyOne_BEx_ChestSlot:
                    // Only for profiles registered at 3.2.0 or later, after Upgrade is complete,
                    // and while this stage itself is incomplete.
                    return ProfileMgr.GameEtcProfile.IsRegVerNotLess("3.2.0") && ProfileMgr.TutorialProfile.IsComplete(TutorialStage.Upgrade) && !ProfileMgr.TutorialProfile.IsComplete(TutorialStage.TwentyOne_BEx_ChestSlot);
                case TutorialStage.Bomb_Market:
                    return ProfileMgr.WeaponProfile.NeedShowTutorial();
                case TutorialStage.Chest_ChestTrain_WholeTrain:
                    return ProfileMgr.GameEtcProfile.IsRegVerNotLess("3.2.0") && ProfileMgr.TutorialProfile.IsComplete(TutorialStage.Bomb_Market);
                case TutorialStage.Store_FC_Filter:
                    return ProfileMgr.PilotAcademyProfile.ShowPilotAcademy() && MonoSingletonAC<AutoPopPageManager>.Inst.IsComplete;
                case TutorialStage.ProtoLab:
                    string plane = ProfileMgr.PlaneProfile.CurrentPlane;
                    if (!ProfileMgr.PlaneProfile.IsPlaneUsable(plane, true)) return false;
                    // The current plane must be usable, then its tech progress must reach 0.5:
                    // 0.49 fails, 0.5 passes.
                    return ProfileMgr.TechProfile.CaclTechProgress(plane) >= 0.5f;
                case TutorialStage.EventBuff:
                    return GameFuncMgr.IsSeasonManualUnlock();
                case TutorialStage.Battle_MgrOpen:
                    // Requires a captured airbase, the stage waiting to complete and the new
                    // resource base trigger flag being off.
                    return ProfileMgr.MapBuildingProfile.AnyCaptured(CostCategory.AirBase) && ProfileMgr.TutorialProfile.IsWaitComplete(stage) && !ProfileMgr.TutorialProfile.NewTriggerResourceBase;
                case TutorialStage.DailyTask_Open:
                    return Singleton<UserProfile>.Inst.Level >= GameFuncMgr.DailyTaskLimit;
                case TutorialStage.Bomb_BombTab:
                    return GameFuncMgr.IsBombWeaponUnlock();
                case TutorialStage.Airbase_Countdown:
                    // When a Han singleton exists the current plane must be owned; otherwise only
                    // airbase unlock and an ongoing season matter.
                    if (MonoSingleton<Han>.Exist() && ProfileMgr.PlaneProfile.GetCurrentPlaneState() != PlaneState.Owner)
                    {
                        return false;
                    }
                    return GameFuncMgr.IsAirbaseUnlock() && ProfileMgr.AirbaseSeasonProfile.CheckSeasonState(out seasonId) == AirBaseSeasonState.OngoIng;
                case TutorialStage.Airbase_Find:
                case TutorialStage.Airbase_FindSelect:
                case TutorialStage.Airbase_FindTransport:
                case TutorialStage.Airbase_FindTransportTaskSigIn:
                case TutorialStage.Airbase_FindInfantry:
                case TutorialStage.Airbase_ManualCountdown:
                    // The six find and build stages share these gates: Level2_Airbase present,
                    // Airbase_Countdown complete, airbase unlocked and season ongoing.
                    if (!MonoSingleton<Level2_Airbase>.Exist())
                    {
                        return false;
                    }
                    if (!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.Airbase_Countdown))
                    {
                        return false;
                    }
                    if (!GameFuncMgr.IsAirbaseUnlock())
                    {
                        return false;
                    }
                    if (ProfileMgr.AirbaseSeasonProfile.CheckSeasonState(out seasonId) != AirBaseSeasonState.OngoIng)
                    {
                        return false;
                    }
                    if (stage == TutorialStage.Airbase_FindInfantry)
                    {
                        // FindInfantry walks the defense facilities: the first one already built
                        // marks the stage complete and returns false, an upgrading one returns
                        // false, otherwise the loop moves on to the next.
                        foreach (var facilityConfigId in CfgDataCollection.GetAirbaseFacilityCfgData().DefenseFacilityIdList)
                        {
                            var facility = ProfileMgr.AirbaseProfile.GetFacilityByConfigId(facilityConfigId);
                            if (facility.IsBuild)
                            {
                                ProfileMgr.TutorialProfile.CompleteStage(stage, 1);
                                return false;
                            }
                            if (facility.IsUpgrading)
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // Other stages check the single facility their stage maps to; if it is
                        // already built the stage is recorded complete instead of started, so
                        // CanStart returns false for it.
                        var facilityData = ProfileMgr.AirbaseProfile.GetFacility(GetAirbaseFacilityType(stage));
                        if (facilityData.IsBuild)
                        {
                            ProfileMgr.TutorialProfile.CompleteStage(stage, 1);
                            return false;
                        }
                        if (facilityData.IsUpgrading)
                        {
                            return false;
                        }
                    }

                    // Extra per-stage prerequisites, reached only when the target facility is
                    // neither built nor upgrading.
                    switch (stage)
                    {
                        case TutorialStage.Airbase_FindTransport:
                            // FindTransport also needs artillery built and the repository full.
                            if (!ProfileMgr.AirbaseProfile.GetFacility(AirbaseFacilityType.artillery).IsBuild)
                            {
                                return false;
                            }
                            if (!ProfileMgr.AirbaseProfile.IsRepositoryFull())
                            {
                                return false;
                            }
                            break;
                        case TutorialStage.Airbase_FindTransportTaskSigIn:
                            // Gated on the stored bool flag under the key AirbasePowerStation.
                            if (!SGData.GetBool("AirbasePowerStation"))
                            {
                                return false;
                            }
                            break;
                        case TutorialStage.Airbase_ManualCountdown:
                            // ManualCountdown needs at least one defense facility built; the loop
                            // stops at the first built one.
                            var facilityConfigIds = CfgDataCollection.GetAirbaseFacilityCfgData().DefenseFacilityIdList;
                            var buldAny = false;
                            foreach (var facilityConfigId in facilityConfigIds)
                            {
                                if (ProfileMgr.AirbaseProfile.GetFacilityByConfigId(facilityConfigId).IsBuild)
                                {
                                    buldAny = true;
                                    break;
                                }
                            }

                            if (!buldAny)
                            {
                                return false;
                            }
                            break;
                        case TutorialStage.Airbase_FindSelect:
                        case TutorialStage.Airbase_FindInfantry:
                            // stage - 1 is the enum value just before this stage, so these two
                            // cases depend on TutorialStage ordering; a value with no mapping
                            // makes GetAirbaseFacilityType return 0.
                            if (!ProfileMgr.AirbaseProfile.GetFacility(GetAirbaseFacilityType(stage - 1)).IsBuild)
                            {
                                return false;
                            }
                            break;
                    };
                    return true;
                case TutorialStage.Airbase_ManualCountdown2:
                case TutorialStage.Airbase_ResearchCdTime:
                case TutorialStage.Airbase_Research:
                    // ResearchCdTime also needs a season score above zero; all three need
                    // Airbase_Countdown complete and an ongoing season.
                    if (stage == TutorialStage.Airbase_ResearchCdTime && ProfileMgr.AirbaseSeasonProfile.SeasonScore <= 0)
                    {
                        return false;
                    }
                    return ProfileMgr.TutorialProfile.IsComplete(TutorialStage.Airbase_Countdown) && ProfileMgr.AirbaseSeasonProfile.CheckSeasonState(out seasonId) == AirBaseSeasonState.OngoIng;
                case TutorialStage.Airbase_FirstFind:
                    return CheckAirBase_FirstFindEnemy();
                case TutorialStage.Discount_Level:
                    return ProfileMgr.TutorialProfile.IsComplete(TutorialStage.Chest_Train_ReplaceNow);
                case TutorialStage.Battle_StarterPackageRedDot:
                    return ProfileMgr.LocalUserProfile.Prefs.GetBool("BattleChestFull");
                case TutorialStage.MapBuilding_MgrOpen:
                    return ProfileMgr.MapBuildingProfile.LevelCount <= 0;
                case TutorialStage.Bomb_HcmResearchTab:
                case TutorialStage.GetPlane_Check:
                    // These stages never pass the logic check, so CanStart never starts them.
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Maps an airbase stage to the facility it builds; any other stage gives the enum's zero
        /// value.
        /// </summary>
        public static AirbaseFacilityType GetAirbaseFacilityType(TutorialStage stage)
        {
            switch (stage)
            {
                case TutorialStage.Airbase_Countdown:
                    return AirbaseFacilityType.aircraft;
                case TutorialStage.Airbase_Find:
                    return AirbaseFacilityType.artillery;
                case TutorialStage.Airbase_FindSelect:
                    return AirbaseFacilityType.control;
                case TutorialStage.Airbase_FindTransport:
                    return AirbaseFacilityType.engeerig;
                case TutorialStage.Airbase_FindTransportTaskSigIn:
                    return AirbaseFacilityType.power;
                case TutorialStage.Airbase_ManualCountdown:
                    return AirbaseFacilityType.warehouse;
            }
            return 0;
        }

        /// <summary>
        /// Passes only with the airbase unlocked, the season ongoing, Airbase_FirstFind not yet
        /// complete, and a UGUIMapBuildingMgr that holds a tutorial enemy target.
        /// </summary>
        private static bool CheckAirBase_FirstFindEnemy()
        {
            if (!GameFuncMgr.IsAirbaseUnlock())
            {
                return false;
            }
            if (ProfileMgr.AirbaseSeasonProfile.CheckSeasonState(out var seasonId) !=
                AirBaseSeasonState.OngoIng)
            {
                return false;
            }
            if (ProfileMgr.TutorialProfile.IsComplete(TutorialStage.Airbase_FirstFind))
            {
                return false;
            }

            if (!MonoSingleton<UGUIMapBuildingMgr>.Exist() || MonoSingleton<UGUIMapBuildingMgr>.Inst.AirBaseEnemyForTutorial == null)
            {
                return false;
            }
            return true;
        }

        public static bool CanStart(TutorialStage stage, bool checkUI = true)
        {
            // UI is checked first unless checkUI is false; a completed stage is then rejected
            // before CheckLogic runs, so CheckLogic's completion writes only happen for incomplete
            // stages.
            if (checkUI && !CheckUI(stage)) return false;
            return !ProfileMgr.TutorialProfile.IsComplete(stage) && CheckLogic(stage);
        }

        /// <summary>
        /// Returns the 1-based number of the first slot, keyed "s1", "s2" and so on, holding an
        /// obtained chest other than the configured first and level-1 chests, or 0 if there is
        /// none. With SlotCount 3 and only s2 qualifying, it returns 2.
        /// </summary>
        private static int OpenChestSlot()
        {
            int slotCount = ProfileMgr.BattleChestProfile.SlotCount;
            MiscCfgData miscCfg = CfgDataCollection.GetMiscCfgData();
            for (int i = 1; i <= slotCount; ++i)
            {
                BattleChest battleChest = ProfileMgr.BattleChestProfile.GetBattleChest("s" + i);
                if (battleChest != null)
                {
                    int chestId = battleChest.chestId;
                    if (battleChest.RealtimeState == BattleChestState.Got && chestId != miscCfg.FirstChestId && chestId != miscCfg.Level1ChestId)
                    {
                        return i;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 获取指定阶段的起始步骤（没有则为none）
        /// </summary>
        public static TutorialStep GetFirstStep(TutorialStage stage)
        {
            // The default first step is stage * 100; a stage with value 12 maps to step 1200 if
            // that value is defined.
            int val = (int)stage * 100;

            if (stage == TutorialStage.Airbase_Countdown)
            {
                // Without a Level2 instance these two stages begin at a later step instead of _00.
                if (!MonoSingleton<Level2>.Exist())
                {
                    return TutorialStep.Airbase_Countdown_07;
                }
                else
                {
                    return TutorialStep.Airbase_Countdown_00;
                }
            }

            if (stage == TutorialStage.Airbase_FirstFind)
            {
                if (!MonoSingleton<Level2>.Exist())
                {
                    return TutorialStep.Airbase_FirstFind_03;
                }
                else
                {
                    return TutorialStep.Airbase_FirstFind_00;
                }
            }
            
            // Undefined values give None, which StartWork treats as nothing to start.
            if (System.Enum.IsDefined(typeof(TutorialStep), val))
            {
                return (TutorialStep)val;
            }
            return TutorialStep.None;
        }

        /// <summary>
        /// 获取指定步骤所在阶段（无则为Max）
        /// </summary>
        public static TutorialStage GetStage(TutorialStep step)
        {
            // Integer division drops the step offset, so step 1203 gives stage 12; values with no
            // matching stage give Max.
            int val = (int)step / 100;
            if (System.Enum.IsDefined(typeof(TutorialStage), val))
            {
                return (TutorialStage)val;
            }
            return TutorialStage.Max;
        }

        public static TutorialStep GetEnterStepToFinish(TutorialStage stage)
        {
            // For these stages the step to finish on entry is stage * 100, cast without the
            // IsDefined check GetFirstStep uses.
            if (stage == TutorialStage.Airbase_ManualCountdown2 || stage == TutorialStage.Airbase_ResearchCdTime ||
                stage == TutorialStage.Airbase_Research ||
                stage == TutorialStage.Battle_StarterPackageRedDot || stage == TutorialStage.GetPlane_Quit ||
                stage == TutorialStage.MapBuilding_MgrOpen)
            {
                return (TutorialStep)((int)stage * 100);
            }
            return TutorialStep.None;
        }

        public static TutorialStep GetCompleteStepToFinish(TutorialStage stage)
        {
            // Stages missing from SpecialCompleteStageDic give None.
            return SpecialCompleteStageDic.GetValueOrDefault(stage, TutorialStep.None);
        }

        //3.2.0引导版本需要屏蔽部分功能
        public static bool NeedHideFunc()
        {
            // Profiles registered at 3.2.0 or later wait on Chest_ChestTrain_WholeTrain and
            // earlier ones on Bomb_Market; functions stay hidden until that stage is complete.
            var stage = ProfileMgr.GameEtcProfile.IsRegVerNotLess("3.2.0") ? TutorialStage.Chest_ChestTrain_WholeTrain : TutorialStage.Bomb_Market;
            return !ProfileMgr.TutorialProfile.IsComplete(stage);
        }
    }
}
