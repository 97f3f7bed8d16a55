/*
 * Builds the display record for one in-game activity: for its ActivityType it finds the active
 * config period, profile flag or channel switch and fills id, tag, title and theme keys and a
 * date-range string. Init sends each type to its own loader. Most loaders copy a period's fields,
 * or call Reset or set id to 0 when nothing is active. RefreshStaleIfNeed recomputes only the id
 * for the current time. When that id differs, it reruns Init and broadcasts MSG_ActivityIdChanged.
 * Title and Theme resolve the stored keys through LocalizeUtils on every read.
 */
using System;

namespace Dravinix
{
    
    public class ActivityInfo
    {
        /// <summary>
        /// Set once by the constructor; it picks the branch taken in both Init and
        /// RefreshStaleIfNeed.
        /// </summary>
        public ActivityType type;
        /// <summary>
        /// Holds the active period's id, or 1/0 for activities driven by an on/off check.
        /// RefreshStaleIfNeed compares a freshly computed value against it to detect a change.
        /// </summary>
        public int id;
        /// <summary>
        /// Usually copied into titleKey and themeKey. For DailyPeriod, DailyShare, WeekendGratia
        /// and the sign types it is set before the loader runs, because the loader reads it.
        /// </summary>
        public string tag;
        /// <summary>
        /// A "start ~ end" string built by GetTime. Reset empties it, but loaders that only set id
        /// to 0 leave the previous text in place.
        /// </summary>
        public string duration;
        public string titleKey;
        public string themeKey;
        /// <summary>
        /// Only the WeeklyBounty branch sets this, from the period's RewardType. Reset does not
        /// clear it.
        /// </summary>
        public string themeEtcKey;
        
        /// <summary>
        /// Evaluated on each read, so a key changed by a later Init shows up without rebuilding the
        /// object.
        /// </summary>
        public string Title => LocalizeUtils.GetActivityTitle(titleKey);
        public string Theme => LocalizeUtils.GetActivityTheme(themeKey, themeEtcKey);


        /// <summary>
        /// Runs Init at once, so the record reflects ClientTrustyNowTime at the moment of
        /// construction.
        /// </summary>
        public ActivityInfo(ActivityType atType)
        {
            type = atType;
            Init();
        }
        

        /// <summary>
        /// Recomputes every field for the current moment. It is also called from RefreshStaleIfNeed
        /// whenever the id has moved, so each branch must fully overwrite what it owns.
        /// </summary>
        public void Init()
        {
            // One timestamp shared by the period lookups below. ChallengeMission reads
            // ServerNowTime instead, and several other branches query their config without a time
            // argument.
            var timestamp = TimeManager.Inst.ClientTrustyNowTime;

            switch (type)
            {
                case ActivityType.BigFight:
                    GetBaseData(CfgDataCollection.GetBigFightRwdCfgData().GetActivePeriod(timestamp));
                    break;
                case ActivityType.DailyCharge:
                    GetBaseData(CfgDataCollection.GetDailyRechargeRwdCfgData().GetActivePeriod(timestamp));
                    break;
                case ActivityType.DailyConsume:
                    GetBaseData(CfgDataCollection.GetDailyConsumeRwdCfgData().GetActivePeriod(timestamp));
                    break;
                case ActivityType.DailyFight:
                    GetBaseData(CfgDataCollection.GetDailyFestivalFightRwdCfgData().GetActivePeriod(timestamp));
                    break;
                case ActivityType.DailyPeriod:
                    // The field is set first because GetBaseData(string) compares its argument to
                    // "DailyPeriod"/"DailyShare" to choose the current-week range.
                    tag = "DailyPeriod";
                    GetBaseData(tag, false);
                    break;
                case ActivityType.DailyShare:
                    tag = "DailyShare";
                    GetBaseData(tag, false);
                    break;
                case ActivityType.FestivalExchange:
                    GetBaseData(CfgDataCollection.GetFestivalExchangeCfgData().GetActivePeriod(timestamp));
                    break;
                case ActivityType.FestivalLogin:
                    GetBaseData(CfgDataCollection.GetFestivalLoginRwdCfgData().GetActiveFestival(timestamp));
                    break;
                case ActivityType.FestivalShare:
                    GetBaseData(CfgDataCollection.GetFestivalShareRwdCfgData().GetActivePeriod(timestamp));
                    break;
                case ActivityType.GiftCode:
                    GetBaseData(CfgDataCollection.GetGiftCodeExchangeCfgData().GetActivePeriod(timestamp));
                    break;
                case ActivityType.Overview:
                    GetBaseData(CfgDataCollection.GetFestivalOverviewCfgData().GetActiveFestival(timestamp));
                    break;
                // Both types go through GetSignData, which uses the register-reward profile flag
                // to decide which of the two gets content and which is cleared.
                case ActivityType.RegisterReward:
                case ActivityType.SignReward:
                    GetSignData();
                    break;
                case ActivityType.SumCharge:
                    GetBaseData(CfgDataCollection.GetSumRechargeRwdCfgData().GetActivePeriod(timestamp));
                    break;
                case ActivityType.SumConsume:
                    GetBaseData(CfgDataCollection.GetSumConsumeRwdCfgData().GetActivePeriod(timestamp));
                    break;
                case ActivityType.SumFight:
                    GetBaseData(CfgDataCollection.GetSumFestivalFightRwdCfgData().GetActivePeriod(timestamp));
                    break;
                case ActivityType.WeekendGratia:
                    // The tag must be set here, since GetBaseData(bool) copies the existing tag
                    // into the title and theme keys and never sets it itself.
                    tag = "WeekendGratia";
                    GetBaseData(ProfileMgr.WeaponProfile.IsInOpenPeriod());
                    break;
                case ActivityType.Fundation:
                    GetFundationBaseData();
                    break;
                case ActivityType.SeasonManual:
                    GetSeasonManualData();
                    break;
                case ActivityType.NewbiePlane:
                    GetNewbiePlaneData();
                    break;
                case ActivityType.CNNewYearDouble:
                    GetCNNewYearDoubleData(CfgDataCollection.GetDoubleDiamondCfgData().GetActivePeriod(timestamp));
                    break;
                case ActivityType.PilotLeague:
                    GetPilotLeagueData();
                    break;
                case ActivityType.BattleDropReward:
                    // The cast selects the RewardTaskPeriod overload of GetBaseData, which fills
                    // the fields from the period or calls Reset on null.
                    GetBaseData((RewardTaskPeriod)CfgDataCollection.GetBattleDropCfgData().GetActivePeriod(timestamp));
                    break;
                case ActivityType.AnyCharge:
                    GetBaseData((RewardTaskPeriod)CfgDataCollection.GetAnyRechargeRwdCfgData().GetActivePeriod(timestamp));
                    break;
                case ActivityType.RechargeSign:
                    GetBaseData((RewardTaskPeriod)ProfileMgr.RechargeSignProfile.GetActivePeriod());
                    break;
                case ActivityType.TreasureSign:
                    GetBaseData((RewardTaskPeriod)CfgDataCollection.GetTreasureSignCfgData().GetActivePeriod(timestamp));
                    break;
                case ActivityType.VGRecommendTK2:
                    // For the recommend entries the id is only an open/closed flag (1 or 0), and
                    // no duration is set.
                    id = ProfileMgr.GameFunctionProfile.VGRecommendTK2ChannelBeOpen() ? 1 : 0;
                    tag = "VGRecommendTK2";
                    titleKey = "DravinixGameRecommend";
                    themeKey = "DravinixGameRecommend";
                    break;
                case ActivityType.VGRecommendRTS:
                    id = ProfileMgr.GameFunctionProfile.VGRecommendRTSChannelBeOpen() ? 1 : 0;
                    tag = "VGRecommendRTS";
                    // The title key depends on the build channel, while the theme key stays the
                    // same for every channel.
                    titleKey = GameConfigExtensions.IsGoogleOrRustoreChannel() ? "DravinixGameRecommendRTS_GrandWarfare" : "DravinixGameRecommendRTS";
                    themeKey = "DravinixGameRecommendRTS";
                    break;
                case ActivityType.EquipLottery:
                    // When no activity is active the id becomes 0 but the tag is still built (for
                    // example "EquipLottery_0"), and duration keeps its previous value.
                    var equipLottery = CfgDataCollection.GetEquipLotteryCfgData().GetActiveActivity(timestamp);
                    id = equipLottery?.id ?? 0;
                    tag = $"EquipLottery_{id}";
                    titleKey = tag;
                    themeKey = tag;
                    if (equipLottery != null)
                    {
                        duration = GetTime(equipLottery.StartT, equipLottery.EndT);
                    }
                    break;
                case ActivityType.ChallengeMission:
                    // This branch looks up the active mission with server time rather than the
                    // shared client timestamp.
                    var challengeMission = CfgDataCollection.GetChallengeMissionCfgData().GetActiveActivity(TimeManager.Inst.ServerNowTime);
                    id = challengeMission?._id ?? 0;
                    tag = $"ChallengeMission_{id}";
                    titleKey = tag;
                    themeKey = tag;
                    if (challengeMission != null)
                    {
                        duration = GetTime(challengeMission.DisplayStartTime, challengeMission.DisplayEndTime);
                    }
                    break;
                case ActivityType.RankCompetition:
                    var rankCompetition = CfgDataCollection.GetRankCompetitionActCfgData().GetActiveActivity();
                    id = rankCompetition?.Id ?? 0;
                    tag = $"LeaderboardSprint_{id}";
                    titleKey = tag;
                    themeKey = tag;
                    if (rankCompetition != null)
                    {
                        duration = GetTime(rankCompetition.TotalPeriod.startTime, rankCompetition.TotalPeriod.endTime);
                        // Outside the China region a "(UTC+0)" suffix is appended here directly,
                        // not through GetTime's isServerTime flag, so its spelling differs from
                        // GetTime's " (UTC +0)".
                        if (!GameConfigExtensions.IsChinaRegion())
                        {
                            duration += "(UTC+0)";
                        }
                    }

                    break;
                case ActivityType.Anniversary8:
                    var anniversaryManualCfg = CfgDataCollection.GetAnniversaryManualCfgData();
                    // The id is only an open flag, yet the duration is computed from the config's
                    // start and end whether or not it is open.
                    id = anniversaryManualCfg.IsOpen() ? 1 : 0;
                    tag = "9AnniversaryMission";
                    titleKey = tag;
                    themeKey = tag;
                    duration = GetTime(anniversaryManualCfg.StartTime, anniversaryManualCfg.EndTime);
                    break;
                case ActivityType.EggPlane:
                    var eggPlaneConfig = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                    id = eggPlaneConfig?.Id ?? 0;
                    tag = $"EggPlane_{id}";
                    titleKey = tag;
                    themeKey = tag;
                    if (eggPlaneConfig != null)
                    {
                        // Passing true makes GetTime add the UTC suffix outside the China region.
                        duration = GetTime(eggPlaneConfig.StartTime, eggPlaneConfig.EndTime, true);
                    }
                    break;
                
                case ActivityType.NewPlaneLottery:
                    var newPlaneLottery = CfgDataCollection.GetNewPlaneLotteryCfgData().GetActiveConfig();
                    if (newPlaneLottery != null)
                    {
                        // A config that exists but is not active at the timestamp still gets tag,
                        // keys and duration, with id 0, so the tag reads "NewPlaneLottery_0". The
                        // range ends at ExEndT, not EndT.
                        id = newPlaneLottery.IsActive(timestamp,true) ?
                            newPlaneLottery.id : 0;
                        tag = $"NewPlaneLottery_{id}";
                        titleKey = tag;
                        themeKey = tag;
                        duration = GetTime(newPlaneLottery.StartT,
                            newPlaneLottery.ExEndT);
                    }
                    else
                    {
                        // With no config only the id is cleared; tag, keys and duration keep
                        // whatever they held before.
                        id = 0;
                    }
                    break;
                case ActivityType.Voucher:
                    var voucherPeriod = CfgDataCollection.GetVoucherCfgData().GetActivePeriod();
                    // Both a period and the voucher feature switch are required; if either is
                    // missing, every field is cleared through Reset.
                    if (voucherPeriod != null && ProfileMgr.GameFunctionProfile.IsVoucherOpen())
                    {
                        id = voucherPeriod.id;
                        tag = voucherPeriod.tag;
                        titleKey = tag;
                        themeKey = tag;
                        duration = GetTime(voucherPeriod.startTime, voucherPeriod.endTime);
                    }
                    else
                    {
                        Reset();
                    }
                    break;
                case ActivityType.ThemedEvent:
                    var themedEventPeriod = CfgDataCollection.GetThemedEventCfgData().GetActivePeriod();
                    id = themedEventPeriod?.id ?? 0;
                    // The tag is fixed at "NewVersion" whichever period is active; only id and
                    // duration come from the period.
                    tag = "NewVersion";
                    titleKey = tag;
                    themeKey = tag;
                    if (themedEventPeriod != null)
                    {
                        duration = GetTime(themedEventPeriod.startTime, themedEventPeriod.endTime);
                    }
                    break;
                case ActivityType.ChristmasAct:
                    var christmasActPeriod = CfgDataCollection.GetChristmasActCfgData().GetActivePeriod();
                    id = christmasActPeriod?.id ?? 0;
                    tag = "ChristmasAct";
                    titleKey = tag;
                    themeKey = tag;
                    if (christmasActPeriod != null)
                    {
                        duration = GetTime(christmasActPeriod.startTime, christmasActPeriod.endTime);
                    }
                    break;
                case ActivityType.SpringFestAct:
                    var springFestActPeriod = CfgDataCollection.GetSpringFestActCfgData().GetActivePeriod();
                    id = springFestActPeriod?.id ?? 0;
                    tag = "SpringFestActAct";
                    titleKey = tag;
                    themeKey = tag;
                    if (springFestActPeriod != null)
                    {
                        duration = GetTime(springFestActPeriod.startTime, springFestActPeriod.endTime);
                    }
                    break;
                case ActivityType.WeeklyBounty:
                    var weeklyBountyPeriod = CfgDataCollection.GetWeeklyBountyCfgData().GetActivePeriod();
                    id = weeklyBountyPeriod?.id ?? 0;
                    tag = "WeeklyBounty";
                    titleKey = tag;
                    themeKey = tag;
                    // Stays null when no period is active, and is then passed to
                    // LocalizeUtils.GetActivityTheme as is.
                    themeEtcKey = weeklyBountyPeriod?.RewardType;
                    if (weeklyBountyPeriod != null)
                    {
                        duration = GetTime(weeklyBountyPeriod.startTime, weeklyBountyPeriod.endTime);
                    }

                    break;
                case ActivityType.SeasonGift:
                    var seasonGiftPeriod = CfgDataCollection.GetSeasonGiftCfgData().GetActivePeriod();
                    id = seasonGiftPeriod?.id ?? 0;
                    tag = "SeasonGift";
                    titleKey = tag;
                    themeKey = tag;
                    if (seasonGiftPeriod != null)
                    {
                        duration = GetTime(seasonGiftPeriod.startTime, seasonGiftPeriod.endTime);
                    }

                    break;
                case ActivityType.NewFundation:
                    // Note the inversion: an out-of-date profile gives id 0, and any other state
                    // gives 1.
                    id = ProfileMgr.NewFundationProfile.IsOutDate() ? 0 : 1;
                    tag = "Fundation";
                    titleKey = tag;
                    themeKey = tag;
                    break;
                case ActivityType.BattlePass1:
                case ActivityType.BattlePass2:
                case ActivityType.BattlePass3:
                    // The integer passed to IsOutDate is the enum value minus 309. The tag number
                    // is that value plus one, so a difference of 0 yields "BattlePass1" and a
                    // difference of 2 yields "BattlePass3".
                    id = ProfileMgr.BattlePassProfile.IsOutDate((int)type - 309) ? 0 : 1;
                    tag = "BattlePass" + (((int)type) - 309 + 1).ToString();
                    titleKey = tag;
                    themeKey = tag;
                    break;
                case ActivityType.SeasonLottery:
                    var seasonLotterySeasonCfgItem = CfgDataCollection.GetSeasonLotteryCfgData().GetActiveSeason();
                    // The id is taken straight from the active season item. A duration is only
                    // built when that id is positive.
                    id = seasonLotterySeasonCfgItem.Id;
                    tag = "SeasonLottery";
                    titleKey = tag;
                    themeKey = tag;
                    if (id > 0)
                    {
                        duration = GetTime(seasonLotterySeasonCfgItem.StartTime, seasonLotterySeasonCfgItem.EndTime, true);
                    }
                    break;
                case ActivityType.CustomGift:
                    var customGiftPeriod = CfgDataCollection.GetCustomGiftCfgData().GetActivePeriod();
                    id = customGiftPeriod?.Id ?? 0;
                    tag = "CustomGift";
                    titleKey = tag;
                    themeKey = tag;
                    if (customGiftPeriod != null)
                    {
                        duration = GetTime(customGiftPeriod.StartTime, customGiftPeriod.EndTime, true);
                    }
                    break;
            }
        }
        

        /// <summary>
        /// Cheap staleness check. It computes only the id the activity would have now and returns
        /// true when that differs from the stored id, after rebuilding the record with Init. Types
        /// with no case below, such as DailyPeriod, WeekendGratia or the sign types, never report a
        /// change here.
        /// </summary>
        public bool RefreshStaleIfNeed()
        {
            var changed = false;

            var now = TimeManager.Inst.ClientTrustyNowTime;
            // Starting from the current id means a type with no matching case falls through with
            // newId == id, so nothing is rebuilt.
            var newId = id;
            // Only the period's id is used here; its tag and dates are refreshed by Init if
            // needed.
            BasicActivityCfgPeriod period = null;
            switch (type)
            {
                case ActivityType.BigFight:
                    period = CfgDataCollection.GetBigFightRwdCfgData().GetActivePeriod(now);
                    newId = period == null ? 0 : period.id;

                    break;
                case ActivityType.DailyCharge:
                    period = CfgDataCollection.GetDailyRechargeRwdCfgData().GetActivePeriod(now);
                    newId = period == null ? 0 : period.id;

                    break;
                case ActivityType.DailyConsume:
                    period = CfgDataCollection.GetDailyConsumeRwdCfgData().GetActivePeriod(now);
                    newId = period == null ? 0 : period.id;

                    break;
                case ActivityType.DailyFight:
                    period = CfgDataCollection.GetDailyFestivalFightRwdCfgData().GetActivePeriod(now);
                    newId = period == null ? 0 : period.id;

                    break;
                case ActivityType.FestivalExchange:
                    period = CfgDataCollection.GetFestivalExchangeCfgData().GetActivePeriod(now);
                    newId = period == null ? 0 : period.id;

                    break;
                case ActivityType.FestivalLogin:
                    period = CfgDataCollection.GetFestivalLoginRwdCfgData().GetActiveFestival(now);
                    newId = period == null ? 0 : period.id;

                    break;
                case ActivityType.FestivalShare:
                    period = CfgDataCollection.GetFestivalShareRwdCfgData().GetActivePeriod(now);
                    newId = period == null ? 0 : period.id;

                    break;
                case ActivityType.GiftCode:
                    period = CfgDataCollection.GetGiftCodeExchangeCfgData().GetActivePeriod(now);
                    newId = period == null ? 0 : period.id;

                    break;
                case ActivityType.Overview:
                    period = CfgDataCollection.GetFestivalOverviewCfgData().GetActiveFestival(now);
                    newId = period == null ? 0 : period.id;

                    break;
                case ActivityType.SumCharge:
                    period = CfgDataCollection.GetSumRechargeRwdCfgData().GetActivePeriod(now);
                    newId = period == null ? 0 : period.id;

                    break;
                case ActivityType.SumConsume:
                    period = CfgDataCollection.GetSumConsumeRwdCfgData().GetActivePeriod(now);
                    newId = period == null ? 0 : period.id;

                    break;
                case ActivityType.SumFight:
                    period = CfgDataCollection.GetSumFestivalFightRwdCfgData().GetActivePeriod(now);
                    newId = period == null ? 0 : period.id;

                    break;
                case ActivityType.SeasonManual:
                    var manualCfg = CfgDataCollection.GetSeasonManualOverviewCfgData().GetActiveSeasonManualOverview();
                    newId = manualCfg?.id ?? 0;
                    break;
                case ActivityType.NewbiePlane:
                    // NewbiePlane updates its fields in place through GetNewbiePlaneData and
                    // returns that method's own change flag, skipping Init and the broadcast
                    // below.
                    return GetNewbiePlaneData();
                case ActivityType.CNNewYearDouble:
                    period = CfgDataCollection.GetDoubleDiamondCfgData().GetActivePeriod(now);
                    newId = period == null ? 0 : period.id;

                    break;
                case ActivityType.BattleDropReward:
                    period = CfgDataCollection.GetBattleDropCfgData().GetActivePeriod(now);
                    newId = period == null ? 0 : period.id;

                    break;
                case ActivityType.AnyCharge:
                    period = CfgDataCollection.GetAnyRechargeRwdCfgData().GetActivePeriod(now);
                    newId = period == null ? 0 : period.id;

                    break;
                case ActivityType.RechargeSign:
                    period = CfgDataCollection.GetRechargeSignCfgData().GetActivePeriod(now);
                    newId = period == null ? 0 : period.id;

                    break;
                case ActivityType.TreasureSign:
                    period = CfgDataCollection.GetTreasureSignCfgData().GetActivePeriod(now);
                    newId = period == null ? 0 : period.id;

                    break;
                case ActivityType.EquipLottery:
                    var equipLottery = CfgDataCollection.GetEquipLotteryCfgData().GetActiveActivity(now);
                    newId = equipLottery?.id ?? 0;
                    break;
                case ActivityType.ChallengeMission:
                    var challengeMission = CfgDataCollection.GetChallengeMissionCfgData().GetActiveActivity(TimeManager.Inst.ServerNowTime);
                    newId = challengeMission?._id ?? 0;
                    break;
                case ActivityType.RankCompetition:
                    var rankCompetition = CfgDataCollection.GetRankCompetitionActCfgData().GetActiveActivity();
                    newId = rankCompetition?.Id ?? 0;
                    break;
                case ActivityType.Anniversary8:
                    var anniversaryManualCfg = CfgDataCollection.GetAnniversaryManualCfgData();
                    newId = anniversaryManualCfg.IsOpen() ? 1 : 0;
                    break;
                case ActivityType.EggPlane:
                    var eggPlaneConfig = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                    newId = eggPlaneConfig?.Id ?? 0;
                    break;
                case ActivityType.NewPlaneLottery:
                    var newPlaneLottery2 = CfgDataCollection.GetNewPlaneLotteryCfgData().GetActiveConfig();
                    newId = newPlaneLottery2 != null && newPlaneLottery2.IsActive(now, true) ?
                        newPlaneLottery2.id :
                        0;
                    break;
                case ActivityType.Voucher:
                    var voucherPeriod = CfgDataCollection.GetVoucherCfgData().GetActivePeriod();
                    // As in Init, both a period and the voucher switch are needed for a non-zero id.
                    newId = voucherPeriod != null && ProfileMgr.GameFunctionProfile.IsVoucherOpen() ? voucherPeriod.id : 0;
                    break;
                case ActivityType.ThemedEvent:
                    var themedEventPeriod = CfgDataCollection.GetThemedEventCfgData().GetActivePeriod();
                    newId = themedEventPeriod?.id ?? 0;
                    break;
                case ActivityType.Fundation:
                    // This mirrors GetFundationBaseData, which stores 1 when the profile is open
                    // and 0 otherwise.
                    newId = ProfileMgr.FundationProfile.IsOpen() ? 1 : 0;
                    break;
                case ActivityType.ChristmasAct:
                    var christmasActPeriod = CfgDataCollection.GetChristmasActCfgData().GetActivePeriod();
                    newId = christmasActPeriod?.id ?? 0;
                    break;
                case ActivityType.SpringFestAct:
                    var springFestActPeriod = CfgDataCollection.GetSpringFestActCfgData().GetActivePeriod();
                    newId = springFestActPeriod?.id ?? 0;
                    break;
                case ActivityType.WeeklyBounty:
                    var weeklyBountyPeriod = CfgDataCollection.GetWeeklyBountyCfgData().GetActivePeriod();
                    newId = weeklyBountyPeriod?.id ?? 0;
                    break;
                case ActivityType.SeasonGift:
                    var seasonGiftPeriod = CfgDataCollection.GetSeasonGiftCfgData().GetActivePeriod();
                    newId = seasonGiftPeriod?.id ?? 0;
                    break;
                case ActivityType.CustomGift:
                    var customGiftPeriod = CfgDataCollection.GetCustomGiftCfgData().GetActivePeriod();
                    newId = customGiftPeriod?.Id ?? 0;
                    break;
                case ActivityType.SeasonLottery:
                    var seasonLotterySeasonCfgItem = CfgDataCollection.GetSeasonLotteryCfgData().GetActiveSeason();
                    newId = seasonLotterySeasonCfgItem.Id;
                    break;
                case ActivityType.BattlePass1:
                case ActivityType.BattlePass2:
                case ActivityType.BattlePass3:
                    newId = ProfileMgr.BattlePassProfile.IsOutDate((int)type - 309) ? 0 : 1;
                    break;
                case ActivityType.NewFundation:
                    newId = ProfileMgr.NewFundationProfile.IsOutDate() ? 0 : 1;
                    break;
                
            }

            // A differing id triggers a full Init, so tag, keys and duration are rebuilt together
            // with the id before listeners are notified.
            if (newId != id)
            {
                Init();
                Messenger<ActivityType, int, int>.Broadcast("MSG_ActivityIdChanged", type, id, newId);
                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// Only NewbiePlane can expire; it expires once the IAP profile reports the newbie plane
        /// purchase is no longer in its period. Every other type returns false.
        /// </summary>
        public bool IsExpired()
        {
            return type == ActivityType.NewbiePlane && !ProfileMgr.IAPRecordProfile.IsNewbiePlaneIAPInPeriod();
        }

        /// <summary>
        /// Clears the display fields to the "no activity" state, with id 0 and empty strings. It
        /// leaves type and themeEtcKey untouched.
        /// </summary>
        private void Reset()
        {
            id = 0;
            tag = string.Empty;
            duration = string.Empty;
            titleKey = string.Empty;
            themeKey = string.Empty;
        }

        /// <summary>
        /// Picks which sign-type activity is shown from IsOpenDailyLoginReward. RegisterReward is
        /// shown only while that flag is false, and SignReward only while it is true. The other
        /// combination falls through to Reset, giving id 0.
        /// </summary>
        private void GetSignData()
        {
            Reset();

            var regIsOpen = ProfileMgr.RegisterRewardProfile.IsOpenDailyLoginReward;
            if (!regIsOpen && ActivityType.RegisterReward == type)
            {
                tag = "RegisterReward";
                // Passing true makes GetBaseData take its range from ActivityManager's register
                // window instead of the daily sign-in week.
                GetBaseData(tag, true);
                return;
            }

            if (type == ActivityType.SignReward && regIsOpen)
            {
                tag = "SignIn";
                GetBaseData(tag);
                return;
            }

            // Reached, for example, by RegisterReward while the daily login reward is open; the
            // record ends cleared.
            Reset();
        }

        /// <summary>
        /// The parameter shadows the tag field and is only read, never stored, so callers set the
        /// field themselves. The id is always 1. The duration is the current week for "DailyPeriod"
        /// or "DailyShare"; otherwise it is the register window when isNewer is true, or the
        /// seven-day sign-in range.
        /// </summary>
        private void GetBaseData(string tag, bool isNewer = false)
        {
            id = 1;
            duration = tag == "DailyPeriod" || tag == "DailyShare" ? GetWeekTime() :
                isNewer ? GetRegisterTime() : GetDailySignTime();
            titleKey = tag;
            themeKey = tag;
        }

        /// <summary>
        /// The period overloads that follow share one pattern: a non-null period supplies id, tag
        /// and a GetTime range, and null clears everything through Reset.
        /// </summary>
        private void GetBaseData(RewardTaskPeriod period)
        {
            if (period != null)
            {
                id = period.id;
                tag = period.tag;
                duration = GetTime(period.startTime, period.endTime);
                titleKey = tag;
                themeKey = tag;
            }
            else
            {
                Reset();
            }
        }

        private void GetBaseData(FestivalExchangePeriod fe)
        {
            if (fe != null)
            {
                id = fe.id;
                tag = fe.tag;
                duration = GetTime(fe.startTime, fe.endTime);
                titleKey = tag;
                themeKey = tag;
            }
            else
            {
                Reset();
            }
        }

        private void GetBaseData(FestivalLoginCfgItem fl)
        {
            if (fl != null)
            {
                id = fl.id;
                tag = fl.tag;
                duration = GetTime(fl.startTime, fl.endTime);
                titleKey = tag;
                themeKey = tag;
            }
            else
            {
                Reset();
            }
        }

        private void GetBaseData(RewardSharePeriod period)
        {
            if (period != null)
            {
                id = period.id;
                tag = period.tag;
                duration = GetTime(period.startTime, period.endTime);
                titleKey = tag;
                themeKey = tag;
            }
            else
            {
                Reset();
            }
        }

        private void GetBaseData(GiftCodeExchangePeriod period)
        {
            if (period != null)
            {
                id = period.id;
                tag = period.tag;
                duration = GetTime(period.startTime, period.endTime);
                // Gift code activities use fixed localisation keys whatever the period's tag is;
                // the tag itself is still stored.
                titleKey = "GiftCode";
                themeKey = "GiftCode";
            }
            else
            {
                Reset();
            }
        }

        private void GetBaseData(FestivalOverviewCfgItem fo)
        {
            if (fo != null)
            {
                id = fo.id;
                tag = fo.tag;
                duration = GetTime(fo.startTime, fo.endTime);
                titleKey = tag;
                // The title follows the festival's tag, but every festival shares the
                // "FestivalOverview" theme key.
                themeKey = "FestivalOverview";
            }
            else
            {
                Reset();
            }
        }
        
        /// <summary>
        /// Only sets the id and keys from the tag already stored. On false it sets id to 0 and
        /// leaves tag, keys and duration as they were.
        /// </summary>
        private void GetBaseData(bool hasGratia)
        {
            if (hasGratia)
            {
                id = 1;
                titleKey = tag;
                themeKey = tag;
            }
            else
            {
                id = 0;
            }
        }

        /// <summary>
        /// Reads both the open state and the date range from FundationProfile, and takes the tag
        /// from the Fundation config.
        /// </summary>
        private void GetFundationBaseData()
        {
            if (ProfileMgr.FundationProfile.IsOpen())
            {
                id = 1;
                tag = CfgDataCollection.GetFundationCfgData().GetTag();
                titleKey = tag;
                themeKey = tag;
                duration = GetTime(ProfileMgr.FundationProfile.GetStartTime(), ProfileMgr.FundationProfile.GetEndTime());
            }
            else
            {
                Reset();
            }
        }

        private void GetSeasonManualData()
        {
            var cfg = CfgDataCollection.GetSeasonManualOverviewCfgData().GetActiveSeasonManualOverview();
            if (cfg != null)
            {
                id = cfg.id;
                tag = cfg.tag;
                titleKey = tag;
                themeKey = tag;
                // The season is looked up by the overview's id. Its start and close timestamps are
                // converted to the user's time zone before formatting.
                var seasonManualCfgSeason = CfgDataCollection.GetSeasonManualCfgData().GetSeasonById(id);
                duration = GetTime(TimeUtil.GetDateTimeAtUserZone(seasonManualCfgSeason.startTimestamp),
                    TimeUtil.GetDateTimeAtUserZone(seasonManualCfgSeason.closeTimestamp));
            }
            else
            {
                Reset();
            }
        }
        
        /// <summary>
        /// Shows the newbie plane offer and reports whether the id changed, which lets
        /// RefreshStaleIfNeed return the result directly.
        /// </summary>
        private bool GetNewbiePlaneData()
        {
            var old = id;
            var receiveTime = ProfileMgr.IAPRecordProfile.newbieGiftTime;
            var left = ProfileMgr.IAPRecordProfile.GetNewbieGiftLeftTime();
            // && binds tighter than ||, so the offer shows when time is left and the gift was
            // received the same day, or when the plane can be received at all.
            if (left > 0 && ProfileMgr.IAPRecordProfile.IsReceiveSameDay() || ProfileMgr.IAPRecordProfile.CanReceiveNewbiePlane())
            {
                id = 1;
                tag = "NewbiePlane";
                titleKey = tag;
                themeKey = tag;
                if (left > 0)
                {
                    // The range runs from the time the gift was received to now plus the remaining
                    // seconds. When no time is left, the duration is emptied instead.
                    duration = GetTime(TimeManager.Inst.TimestampToClientTrustyTime(receiveTime),
                        TimeManager.Inst.ClientTrustyNowTime.AddSeconds(left));
                }
                else
                {
                    duration = String.Empty;
                }
            }
            else
            {
                // When the offer is not shown only the id changes; the old tag and keys stay.
                id = 0;
            }
            // Compares against the id captured on entry, so repeated calls in an unchanged state
            // return false.
            return id != old;
        }

        /// <summary>
        /// Fills the same fields as the RewardTaskPeriod overload of GetBaseData, and also resets
        /// on null.
        /// </summary>
        private void GetCNNewYearDoubleData(RewardTaskPeriod period)
        {
            if (period != null)
            {
                id = period.id;
                tag = period.tag;
                titleKey = tag;
                themeKey = tag;
                duration = GetTime(period.startTime, period.endTime);
            }
            else
            {
                Reset();
            }
        }

        private void GetPilotLeagueData()
        {
            // The id is a 1/0 flag from the server channel switch. The tag is set only while it is
            // open.
            if (ProfileMgr.GameFunctionProfile.PilotAllianceByServerChannelBeOpen())
            {
                id = 1;
                tag = "AceAcademy";
                titleKey = tag;
                themeKey = tag;
            }
            else
            {
                id = 0;
            }
        }
        
        /// <summary>
        /// Formats two dates as "yyyy-MM-dd ~ yyyy-MM-dd", dropping the time of day. When
        /// isServerTime is set and the region is not China, " (UTC +0)" is appended. The method is
        /// public and static, so it needs no instance state.
        /// </summary>
        public static string GetTime(DateTime start, DateTime end, bool isServerTime = false)
        {
            string begin = $"{start:yyyy-MM-dd}";
            string exp = $"{end:yyyy-MM-dd}";
            string str = $"{begin} ~ {exp}";
            if (isServerTime && !GameConfigExtensions.IsChinaRegion())
            {
                str += " (UTC +0)";
            }

            return str;
        }

        /// <summary>
        /// The range runs from the first day of the current week to its Sunday, both taken from the
        /// client time.
        /// </summary>
        private string GetWeekTime()
        {
            var now = TimeManager.Inst.ClientTrustyNowTime;
            var start = TimeManager.GetWeekFirstDay(now);
            var end = TimeManager.GetSundayDate(now);

            return GetTime(start, end);
        }

        private string GetDailySignTime()
        {
            var start = ProfileMgr.SignInRewardProfile.StartDate;
            // Adding six days to the start gives a seven-day range, counting both ends.
            var end = start.AddDays(6);

            return GetTime(start, end);
        }

        private string GetRegisterTime()
        {
            // The start and end come from ActivityManager's register window through out
            // parameters.
            MonoSingletonAC<ActivityManager>.Inst.OutRegisterTime(out var start, out var end);

            return GetTime(start, end);
        }
    }

    
}
