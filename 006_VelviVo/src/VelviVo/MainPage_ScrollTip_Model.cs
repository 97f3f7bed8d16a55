/*
 * Fills the data for the main page's floating tip banner, which can show one of many promotions or
 * events. Refresh first runs the setup method for the chosen mode, which writes the title, tip,
 * icons and any scale or progress into the bound properties. It then records the mode and calls
 * RefreshPerSec, which switches on the stored mode to rebuild the countdown text and report
 * whether the state has become durable. RefreshPerSec can then be called again on its own, for
 * example once per second. OnTapDownload also branches on the stored mode.
 */
using System.Globalization;
using BindingCore.CodeGeneratorAttribute;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class MainPage_ScrollTip_Model : UGUIMonoContext
    {
        /// <summary>
        /// These are exposed to the view through the UIProperty attribute. Each mode writes only
        /// some of them, so a property a mode does not touch keeps whatever an earlier Refresh left
        /// in it.
        /// </summary>
        [UIProperty] public string LockTip { get; set; }
        [UIProperty] public bool   IsLock  { get; set; }
        [UIProperty] public string Title   { get; set; }

        [UIProperty] public string Scale      { get; set; }
        [UIProperty] public string Tip        { get; set; }
        [UIProperty] public string LeftTime   { get; set; }
        [UIProperty] public int    Level      { get; set; }
        [UIProperty] public int    Id         { get; set; }
        [UIProperty] public int    Score      { get; set; }
        [UIProperty] public int    NeedScore  { get; set; }
        [UIProperty] public float  Progress   { get; set; }

        [UIProperty] public bool IsSpecialSeason { get; set; }

        [UIProperty] public string PlaneIcon { get; set; }
        [UIProperty] public string BgIcon    { get; set; }
        [UIProperty] public string TankIcon  { get; set; }

        /// <summary>
        /// Written only by RefreshSeasonManual. RefreshPerSec reads its closeTimestamp for the
        /// season countdown, and a null value there shows the ended text.
        /// </summary>
        private SeasonManualCfgSeason          _season;
        /// <summary>
        /// Written through the out argument in the Challenge branch of RefreshPerSec. It picks
        /// between the start-in and ends-in text. RefreshChallenge declares a local with the same
        /// name and never touches this field.
        /// </summary>
        private ChampionsLeagueCompetitionType type;

        /// <summary>
        /// Stored by Refresh only after the mode-specific setup has run. RefreshPerSec and
        /// OnTapDownload both branch on it.
        /// </summary>
        private ScrollTipMode _mode;

        /// <summary>
        /// A mode with no case here changes no content but is still stored, and its countdown is
        /// still refreshed.
        /// </summary>
        public void Refresh(ScrollTipMode mode)
        {
            switch (mode)
            {
                case ScrollTipMode.SeasonManual:
                    RefreshSeasonManual();
                    break;
                case ScrollTipMode.Sign:
                    RefreshSign();
                    break;
                case ScrollTipMode.Anniversary:
                    RefreshAnniversary();
                    break;
                case ScrollTipMode.RankCompetition:
                    RefreshRankCompetition();
                    break;
                case ScrollTipMode.Newbie:
                    RefreshNewbie();
                    break;
                case ScrollTipMode.OptionalGift:
                    RefreshOptionalGift();
                    break;
                case ScrollTipMode.TriggerResearchGift:
                    RefreshTriggerResearchGift();
                    break;
                case ScrollTipMode.FestivalPlane:
                    RefreshFestivalPlane();
                    break;
                case ScrollTipMode.Challenge:
                    RefreshChallenge();
                    break;
                case ScrollTipMode.NewbieEquip:
                    RefreshNewbieEquip();
                    break;
                case ScrollTipMode.Equip:
                    RefreshEquip();
                    break;
                case ScrollTipMode.DravinixGameRecommend:
                    RefreshDravinixGameRecommend();
                    break;
                case ScrollTipMode.NewPlaneLottery:
                    RefreshNewPlaneLottery();
                    break;
                case ScrollTipMode.EggPlane:
                    RefreshEggPlane();
                    break;
                case ScrollTipMode.ThemedEvent:
                    RefreshThemedEvent();
                    break;
                case ScrollTipMode.ChristmasAct:
                    RefreshChristmasAct();
                    break;
                case ScrollTipMode.SpringFestAct:
                    RefreshSpringFestAct();
                    break;
                case ScrollTipMode.DravinixGameRecommendRTS:
                    RefreshDravinixGameRecommendRTS();
                    break;
            }

            // This must be assigned before RefreshPerSec, because RefreshPerSec switches on _mode
            // rather than on the argument, so LeftTime is filled at once for the new mode.
            _mode = mode;
            RefreshPerSec();
        }

        private void RefreshSeasonManual()
        {
            SeasonManualCfgData        cfgData          = CfgDataCollection.GetSeasonManualCfgData();
            SeasonManualRewardCfgData  rewardCfgData          = CfgDataCollection.GetSeasonManualRewardCfgData();
            double                     timeStamp        = TimeManager.Inst.ServerTimestamp;
            _season = cfgData.GetSeasonAtGivenTime(timeStamp);
            // Id comes from the season running at server time. If none is running, it falls back
            // to the season id kept in the profile, and _season is then looked up by that id. Id
            // is assigned only here, yet GetLeftTimeColor reads it in other modes too.
            Id = _season?.id ?? ProfileMgr.SeasonManualProfile.GetSeasonId();
            IsSpecialSeason = ProfileMgr.SeasonManualProfile.IsSpecialSeason(Id);
            if (_season == null) _season = cfgData.GetSeasonById(Id);
            // The image name is built from the season id: Id 7 gives "S7_FloatingWindow_01", or
            // "S7_FloatingWindow_Locked_01" while locked.
            string imageFlag = "S" + Id;
            IsLock   = !GameFuncMgr.IsSeasonManualUnlock();
            if (IsLock)
            {
                BgIcon    = imageFlag + "_FloatingWindow_Locked_01";
                // The localized unlock message is formatted with the configured SeasonManualLimit
                // as its argument.
                LockTip = LanguageManager.GetValue("FeatureUnlockRequirement", CfgDataCollection.GetMiscCfgData().SeasonManualLimit);
            }
            else
            {
                BgIcon    = imageFlag + "_FloatingWindow_01";
                int score = ProfileMgr.SeasonManualProfile.GetCurrentScore();
                Level = rewardCfgData.GetLevel(Id, score);

                int maxLevel     = rewardCfgData.GetMaxLevel(Id);
                // At the top level the bar shows the last step, from maxLevel-1 to maxLevel, so
                // nextLevel never goes past maxLevel. Example: Level 10 of 50 with min scores 1000
                // and 1500 and a score of 1200 gives NeedScore 500, Score 200 and Progress 0.4.
                // Example at the top: Level 50 with min scores 9000 and 9500 and a score of 9800
                // gives Score min(800, 500) = 500 and Progress 1.
                int curLevel     = Level >= maxLevel ? Level - 1 : Level;
                int nextLevel    = curLevel + 1;
                int curLevelScore= rewardCfgData.GetLevelMinScore(Id, curLevel);
                int nextLevelScore= rewardCfgData.GetLevelMinScore(Id, nextLevel);
                NeedScore = nextLevelScore - curLevelScore;
                // The Mathf.Min clamp keeps Progress at or below 1 once the score has passed the
                // next threshold.
                Score     = Mathf.Min(score-curLevelScore, NeedScore);
                Progress  = Score / (float)NeedScore;
            }
        }

        private void RefreshSign()
        {
            // A ReceivedDay of 0 or 1 shows the two-day reward assets, and any higher count shows
            // the seven-day ones.
            if (ProfileMgr.RegisterRewardProfile.ReceivedDay < 2)
            {
                BgIcon = "FloatingWindow_Sign-2";
                Title= LanguageManager.GetValue("Newbie2DayRwdScrollTitle");
                Tip= LanguageManager.GetValue("Newbie2DayRwdScrollTip");
            }
            else
            {
                BgIcon = "FloatingWindow_Sign-7";
                Title = LanguageManager.GetValue("Newbie7DayRwdScrollTitle");
                Tip = LanguageManager.GetValue("Newbie7DayRwdScrollTip");
            }
        }

        private void RefreshAnniversary()
        {
            BgIcon = "8th_FloatingWindow";
            Title =  LanguageManager.GetValue("9AnniversaryScrollTitle");
            Tip=  LanguageManager.GetValue("9AnniversaryScrollTip");
        }

        private void RefreshRankCompetition()
        {
            RankCompetitionActCfgItem item = CfgDataCollection.GetRankCompetitionActCfgData().GetActiveActivity();
            BgIcon = string.Format("FloatingWindow_ChallengeEvent_{0}", item != null ? item.Id : 1);     // 没有进行中的活动时使用默认icon，保证UI上不会出问题
            Title = LanguageManager.GetValue("LeaderboardSprintScrollTitle");
            Tip = LanguageManager.GetValue("LeaderboardSprintScrollTip");
        }

        private void RefreshNewbie()
        {
            BgIcon = "FloatingWindow_NeyPlayer";
            Title = LanguageManager.GetValue("NewbieGiftScrollTitle");
            // The product's Scale is formatted with the invariant culture, so a value such as 1.5
            // becomes the key "1.5" and not "1,5" on devices that use a comma. The result is then
            // passed to LanguageManager as a key.
            Scale = LanguageManager.GetValue(CfgDataCollection.GetIAPProductCfgData().GetIAPProduct(IAPType.Newbie, 0).Scale.ToString(CultureInfo.InvariantCulture));
        }

        private void RefreshNewPlaneLottery()
        {
            // The localization keys come from the active config's id, so id 3 gives
            // "NewPlaneScrollTitle_3". The background key comes from its PlaneId.
            var config = CfgDataCollection.GetNewPlaneLotteryCfgData().GetActiveConfig();
            Title = LanguageManager.GetValue($"NewPlaneScrollTitle_{config.id}");
            Tip = LanguageManager.GetValue($"NewPlaneScrollTip_{config.id}");
            BgIcon = "FloatingWindow_NewPlaneOffer_" + config.PlaneId;
        }

        private void RefreshOptionalGift()
        {
            BgIcon = "NewHand_FloatingWindow_02";
            Title = LanguageManager.GetValue("NewbiePlaneScrollTitle");
            Tip = LanguageManager.GetValue("NewbiePlaneScrollTip");
        }

        private void RefreshTriggerResearchGift()
        {
            BgIcon = "FloatingWindow_PlaneResearchOffer";
            Title = LanguageManager.GetValue("ResearchPackageScrollTitle");
            Tip = LanguageManager.GetValue("ResearchPackageScrollTip");
        }

        private void RefreshFestivalPlane()
        {
            var pack = CfgDataCollection.GetFestivalPlaneIapPackData().GetCurrentPushPack();
            // With no push pack, the background uses the fixed "S124" key, and PlaneIcon, Title
            // and Tip keep their earlier values.
            BgIcon = "FloatingWindow_" + (pack != null ? pack.plane : "S124");
            
            if (pack != null)
            {
                PlaneIcon = UIDataUtils.GetBlueprintPlaneTexturePath(pack.plane);
                Title = LocalizeUtils.GetFestivalPushPlaneTitle(pack.productId);
                Tip   = LocalizeUtils.GetPlaneName(pack.plane, "");
            }
        }

        private void RefreshChallenge()
        {
            // Tip is cleared first, because no Challenge branch sets it.
            Tip = string.Empty;

            ChampionsLeagueCompetitionType type = default;
            int                            day  = default;
            // Only the competition type and day count are used here. The left time this call
            // returns is read in RefreshPerSec.
            CfgDataCollection.GetChampionsLeagueCfgData().CheckCurCompetitionBattleLeftTime(
                ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex, out type, out day);
            // Types without a case return early and leave BgIcon and Title unchanged. The day
            // count is formatted into each title.
            switch (type)
            {
                default:
                    return;
                case ChampionsLeagueCompetitionType.Promotion:
                    BgIcon = "FloatingWindow_ChampionsCup";
                    Title = LanguageManager.GetValue("ChampionCupKnockOutScrollTitle", day);
                    return;
                case ChampionsLeagueCompetitionType.RoundOf32:
                case ChampionsLeagueCompetitionType.RoundOf16:
                    BgIcon = "FloatingWindow_ChampionsCup_2";
                    Title = LanguageManager.GetValue("ChampionCupGroupScrollTitle", day);
                    return;
                case ChampionsLeagueCompetitionType.Quarterfinals:
                case ChampionsLeagueCompetitionType.Semifinal:
                    BgIcon = "FloatingWindow_ChampionsCup_3";
                    Title = LanguageManager.GetValue("ChampionCupFinalScrollTitle", day);
                    return;
            }
        }

        private void RefreshNewbieEquip()
        {
            BgIcon = "FloatingWindow_RareEquipmentOffer";
            Title = LanguageManager.GetValue("NewbieRareEquipScrollTitle");
            Scale = LanguageManager.GetValue(CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(ProfileMgr.IAPRecordProfile.newbieEquipPrimaryKey).Scale.ToString(CultureInfo.InvariantCulture));
        }

        private void RefreshEquip()
        {
            BgIcon = "FloatingWindow_EpicEquipmentOffer";
            Title = LanguageManager.GetValue("NewbieEpicEquipScrollTitle");
            // The primary key of the equipment offer at position 0 chooses the product whose Scale
            // becomes the displayed scale text.
            var id = ProfileMgr.IAPRecordProfile.GetEquipIapByPosIdx(0, out _);
            Scale = LanguageManager.GetValue(CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(id).Scale.ToString(CultureInfo.InvariantCulture));
        }

        private void RefreshDravinixGameRecommend()
        {
            // Only Tip and TankIcon are set in this mode. Both depend on the China-version check,
            // and BgIcon and Title keep earlier values.
            Tip     = GameConfigExtensions.IsChinaVersion() ? LanguageManager.GetValue("RecommendGameScrollSubTitle") : LanguageManager.GetValue("RecommendGameScrollSubTitle_Global");
            TankIcon = GameConfigExtensions.IsChinaVersion() ? "FloatingWindow_TK2_C59-16" : "FloatingWindow_TK2_ARL44";
        }

        private void RefreshEggPlane()
        {
            var cfg = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            // The background key is the config's ImgPrefix plus "_FloatingWindow". The text keys
            // are suffixed with the config Id.
            BgIcon = cfg.ImgPrefix + "_FloatingWindow";
            Title = LanguageManager.GetValue("EggPlaneScrollTitle_" + cfg.Id);
            Tip   = LanguageManager.GetValue("EggPlaneScrollTip_" + cfg.Id);
        }

        private void RefreshThemedEvent()
        {
            BgIcon = "NewVersion_Activity_FloatingWindow";
            Title  = LanguageManager.GetValue("NewVersionScrollTitle");
            Tip    = LanguageManager.GetValue("NewVersionScrollTip");
        }

        private void RefreshChristmasAct()
        {
            BgIcon = "Christmas_FloatingWindow";
            // This mode reuses the EggPlane text keys with suffix 1, and the spring festival mode
            // uses suffix 2.
            Title  = LanguageManager.GetValue("EggPlaneScrollTitle_1");
            Tip    = LanguageManager.GetValue("EggPlaneScrollTip_1");
        }

        private void RefreshSpringFestAct()
        {
            BgIcon = "Spring_FloatingWindow";
            Title  = LanguageManager.GetValue("EggPlaneScrollTitle_2");
            Tip    = LanguageManager.GetValue("EggPlaneScrollTip_2");
        }
        
        private void RefreshDravinixGameRecommendRTS()
        {            
            BgIcon  = "FloatingWindow_RTS_Download";
            // Only the title depends on the channel check. The background and subtitle are the
            // same for every channel.
            if (GameConfigExtensions.IsGoogleOrRustoreChannel())
            {
               Title = LanguageManager.GetValue("RecommendRTSGameScrollTitle_GrandWarfare"); 
            }
            else
            {
                Title = LanguageManager.GetValue("RecommendRTSGameScrollTitle");
            }
            Tip    = LanguageManager.GetValue("RecommendRTSGameScrollSubTitle");
        }

        /// <summary>
        /// 返回是否是durable变化，非durable变化需要频繁调用RefreshPerSec时需要避免调用UISetValueTrigger.TriggerDirty
        /// </summary>
        /// <returns></returns>
        public bool RefreshPerSec()
        {
            // durable starts false. A branch that never sets it, such as SeasonManual, always
            // reports false.
            bool durable = false;
            double leftTime;
            int day = default;
            switch (_mode)
            {
                case ScrollTipMode.SeasonManual:
                    if (_season == null)
                    {
                        LeftTime = LanguageManager.GetValue("EventEnds");
                        break;
                    }
                    // The remaining seconds are closeTimestamp minus the server timestamp. A close
                    // 3600 seconds away shows one hour left, and 0 or less shows the ended text.
                    double left = _season.closeTimestamp - TimeManager.Inst.ServerTimestamp;
                    if (left <= 0)
                    {
                        LeftTime = LanguageManager.GetValue("EventEnds");
                        break;
                    }
                    LeftTime = LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTimeByColor(left, TimeFormatter.TimeUnitType.day, GetLeftTimeColor());
                    break;
                case ScrollTipMode.Sign:
                    leftTime = ProfileMgr.RegisterRewardProfile.GetLeftTime();
                    // In the Sign, Anniversary, RankCompetition and TriggerResearchGift branches,
                    // LeftTime is written only while time is positive. After expiry it keeps its
                    // last text.
                    durable  = leftTime <= 0;
                    if (!durable) LeftTime = LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTimeByColor(leftTime, TimeFormatter.TimeUnitType.day, "#FFFFFF");
                    break;
                case ScrollTipMode.Anniversary:
                    leftTime = CfgDataCollection.GetAnniversaryManualCfgData().GetLeftTime();
                    durable  = leftTime <= 0;
                    if (!durable) LeftTime = LanguageManager.GetValue("GiftLeft") + TimeFormatter.FormatTimeByColor(leftTime, TimeFormatter.TimeUnitType.day, "#FEEA5A");
                    break;
                case ScrollTipMode.RankCompetition:
                    RankCompetitionActCfgItem item = CfgDataCollection.GetRankCompetitionActCfgData().GetActiveActivity();
                    // With no active activity, durable stays false and LeftTime is left as it was.
                    if (item != null) {
                        // The end time is taken against ServerNowTime, and the difference is
                        // converted to seconds.
                        leftTime = (item.TotalPeriod.endTime - TimeManager.Inst.ServerNowTime).TotalSeconds;
                        durable  = leftTime <= 0;
                        if (!durable) LeftTime = LanguageManager.GetValue("GiftLeft") + TimeFormatter.FormatTimeByColor(leftTime, TimeFormatter.TimeUnitType.day, "#FFFFFF");
                    }
                    break;
                case ScrollTipMode.Newbie:
                    leftTime = ProfileMgr.IAPRecordProfile.GetNewPlayerGiftLeftTime();
                    durable  = leftTime <= 0;
                    // Unlike most branches, Newbie and OptionalGift write LeftTime even after the
                    // time has run out.
                    LeftTime = LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTimeByColor(leftTime, TimeFormatter.TimeUnitType.day, "#FFFFFF");
                    break;
                case ScrollTipMode.OptionalGift:
                    leftTime = ProfileMgr.IAPRecordProfile.GetNewbieGiftLeftTime();
                    ProfileMgr.IAPRecordProfile.CanBuyNewbieGift();
                    durable  = leftTime <= 0;
                    LeftTime = LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTimeByColor(leftTime, TimeFormatter.TimeUnitType.day, "#FFFFFF");
                    break;
                case ScrollTipMode.TriggerResearchGift:
                    var index      = ProfileMgr.IAPRecordProfile.GetActiveTriggerResearchGiftKey(true);
                    // A key of 0 is treated as no active gift, which forces leftTime to 0 and so
                    // makes the result durable.
                    leftTime = index == 0 ? 0 : ProfileMgr.IAPRecordProfile.GetTriggerResearchGiftLeftTime(index);
                    durable  = leftTime <= 0;
                    if (!durable) LeftTime = LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTimeByColor(leftTime, TimeFormatter.TimeUnitType.day, "#FFFFFF");
                    break;
                case ScrollTipMode.FestivalPlane:
                    var pack = CfgDataCollection.GetFestivalPlaneIapPackData().GetCurrentPushPack();
                    // If there is no push pack, or the player already owns its plane, the result
                    // is durable. Otherwise the remaining time is measured against
                    // ClientTrustyNowTime.
                    if (pack != null && !ProfileMgr.PlaneProfile.IsPlaneOwned(pack.plane))
                    {
                        leftTime = (pack.endTime - TimeManager.Inst.ClientTrustyNowTime).TotalSeconds;
                        durable  = leftTime <= 0;
                        if (!durable) LeftTime = LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTimeByColor(leftTime, TimeFormatter.TimeUnitType.day, "#FFFFFF");
                    }else durable = true;
                    break;
                case ScrollTipMode.Challenge:
                    leftTime = CfgDataCollection.GetChampionsLeagueCfgData()
                                                .CheckCurCompetitionBattleLeftTime(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex, out type, out day);
                    durable = leftTime <= 0;
                    if (!durable)
                    {
                        if (type == ChampionsLeagueCompetitionType.RoundOf16 || type == ChampionsLeagueCompetitionType.Semifinal)
                        {
                            LeftTime = LanguageManager.GetValue("ChallengeStartIn", TimeFormatter.FormatTimeByColor(leftTime, TimeFormatter.TimeUnitType.day, "#FFFFFF"));
                        }
                        else
                        {
                            LeftTime = LanguageManager.GetValue("ChallengeEndsIn", TimeFormatter.FormatTimeByColor(leftTime, TimeFormatter.TimeUnitType.day, "#FFFFFF"));
                        }
                    }

                    break;
                case ScrollTipMode.NewbieEquip:
                    leftTime = ProfileMgr.IAPRecordProfile.GetEquipGiftLeftTime(true);
                    // This is durable only when the time is up and a gift can still be bought. In
                    // every other case LeftTime is rewritten, including for non-positive times.
                    durable  = leftTime <= 0 && ProfileMgr.IAPRecordProfile.HasEquipGiftCanBuy(true);
                    if (!durable) LeftTime = LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTimeByColor(leftTime, TimeFormatter.TimeUnitType.day, "#FFFFFF");
                    break;
                case ScrollTipMode.Equip:
                    leftTime = ProfileMgr.IAPRecordProfile.GetEquipGiftLeftTime(false);
                    durable  = leftTime <= 0 && ProfileMgr.IAPRecordProfile.HasEquipGiftCanBuy(false);
                    if (!durable) LeftTime = LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTimeByColor(leftTime, TimeFormatter.TimeUnitType.day, "#FFFFFF");
                    break;
                case ScrollTipMode.DravinixGameRecommend:
                    // No countdown is shown in this mode. The result depends only on whether the
                    // first reward has been received.
                    durable = ProfileMgr.VGRecommendTK2Profile.HasReceiveFirstRwd();
                    break;
                case ScrollTipMode.NewPlaneLottery:
                    var config = CfgDataCollection.GetNewPlaneLotteryCfgData().GetActiveConfig();
                    // With no active config, leftTime defaults to 0, so durable ends up exactly
                    // matching config == null.
                    leftTime = config?.GetLeftTime() ?? 0;
                    durable = config == null && leftTime <= 0;
                    if (!durable) LeftTime = LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTimeByColor(leftTime, TimeFormatter.TimeUnitType.day, "#E7E57FFF");
                    break;
                case ScrollTipMode.EggPlane:
                    EggPlaneConfig eggCfg = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                    // EggPlane and ThemedEvent become durable when no active config or period
                    // exists. Otherwise the end time is measured against ServerNowTime.
                    durable = eggCfg == null;
                    if (!durable)
                    {
                        leftTime = (eggCfg.EndTime - TimeManager.Inst.ServerNowTime).TotalSeconds;
                        LeftTime = LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTimeByColor(leftTime, TimeFormatter.TimeUnitType.day, GetLeftTimeColor());
                    }

                    break;
                case ScrollTipMode.ThemedEvent:
                    ThemedEventPeriod themedCfg = CfgDataCollection.GetThemedEventCfgData().GetActivePeriod();
                    durable = themedCfg == null;
                    if (!durable)
                    {
                        leftTime = (themedCfg.endTime - TimeManager.Inst.ServerNowTime).TotalSeconds;
                        LeftTime = LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTimeByColor(leftTime, TimeFormatter.TimeUnitType.day, GetLeftTimeColor());
                    }

                    break;
                case ScrollTipMode.ChristmasAct:
                    var christmasCfg = CfgDataCollection.GetChristmasActCfgData();
                    // The Christmas and spring festival branches are durable while their config
                    // reports inactive, and they count down only while it is active.
                    durable = !christmasCfg.IsActive();
                    if (!durable)
                    {
                        leftTime = christmasCfg.GetLeftTime();
                        LeftTime = LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTimeByColor(leftTime, TimeFormatter.TimeUnitType.day, GetLeftTimeColor());
                    }

                    break;
                case ScrollTipMode.SpringFestAct:
                    var springCfg = CfgDataCollection.GetSpringFestActCfgData();
                    durable = !springCfg.IsActive();
                    if (!durable)
                    {
                        leftTime = springCfg.GetLeftTime();
                        LeftTime = LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTimeByColor(leftTime, TimeFormatter.TimeUnitType.day, GetLeftTimeColor());
                    }
                    break;
            }

            return durable;
        }

        /// <summary>
        /// The choice depends on the season Id set in RefreshSeasonManual. Ids 7 through 13 get
        /// redColor, while 5 and every other value, including an Id of 0 that was never set, get
        /// yellowColor. The EggPlane, ThemedEvent, Christmas and spring festival branches use this
        /// color as well.
        /// </summary>
        private string GetLeftTimeColor()
        {
            const string redColor = "#E8E680FF";
            const string yellowColor = "#E7E57FFF";
            switch (Id)
            {
                case 5:
                    return yellowColor;
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                    return redColor;
                default:
                    return yellowColor;
            }
        }

        [UIBindingInvoke]
        public void OnTapDownload()
        {
            // Only the two recommendation modes respond to the download tap. In any other mode the
            // tap does nothing.
            if (_mode == ScrollTipMode.DravinixGameRecommend)
                PopPage_VGRecommend.onTapGoTK2();
            else if (_mode == ScrollTipMode.DravinixGameRecommendRTS)
                PopPage_VGRecommend.onTapGoRTS();
        }
    }
}
