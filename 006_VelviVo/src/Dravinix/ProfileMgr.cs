/*
 * Keeps at most one instance per profile type in a static dictionary, created by reflection the
 * first time it is asked for and dropped again by Unload or UnloadAll. Its static constructor
 * hands GetResAmount to ResHelper, so resource counts are read through this class. GetResAmount
 * splits a resource id on its dash prefix and routes the query to the profile that holds that
 * resource. ImportGameData passes one server result to many profiles in a fixed order and fires
 * the user profile update only after all of them have loaded. Every shorthand property goes
 * through Get, so reading one after an unload builds a new instance.
 */
using System;
using System.Collections.Generic;
using Dravinix.ObscuredTypes;

namespace Dravinix
{
    //Profile的生命周期完全交给当前类统一管理
    public static class ProfileMgr
    {
        /// <summary>
        /// Keyed by the exact generic type argument passed to Get, so a subclass and its base class
        /// get separate entries. Nothing here locks the dictionary.
        /// </summary>
        private static readonly Dictionary<Type, IProfile> Profiles ;
        
        /// <summary>
        /// Runs once, before the first use of any member of this class, so
        /// ResHelper.GetResAmountByProfile stays unassigned until ProfileMgr is touched somewhere.
        /// UnloadAll does not rerun it, so the delegate stays in place after a clear.
        /// </summary>
        static ProfileMgr()
        {
            // The capacity of 50 only presizes the table; more entries than that simply make it
            // grow.
            Profiles = new Dictionary<Type, IProfile>(50);
            ResHelper.GetResAmountByProfile = GetResAmount;
        }

        /// <summary>
        /// 获取Profile
        /// </summary>
        public static T Get<T>() where T : class, IProfile
        {
            var profileType = typeof(T);
            
            // A stored null is treated the same as a missing entry and replaced, so Get never
            // returns null for a type it can create.
            if (!Profiles.TryGetValue(profileType, out var profile) || profile == null)
            {
                // The new instance is stored before it is returned, so later calls with the same
                // type get this same object until it is unloaded.
                profile = InstanceProfile<T>();
                Profiles[profileType] = profile;
            }

            return (T)profile;
        }
        
         /// <summary>
        /// 判断Profile是不是存在
        /// </summary>
        public static bool Exist<T>() where T : class, IProfile
        {
            var profileType = typeof(T);
            // Only checks for the key, so it reports true even when the stored value is null.
            // Because every shorthand property below calls Get, reading any of them makes Exist
            // true for that type.
            return Profiles.TryGetValue(profileType, out _);
        }
        
        private static T InstanceProfile<T>()
        {
            // Needs a public parameterless constructor on T; without one, Activator.CreateInstance
            // throws MissingMethodException and nothing is stored.
            return (T) Activator.CreateInstance(typeof(T));
        }
        
        /// <summary>
        /// 释放
        /// </summary>
        public static void Unload<T>() where T : class, IProfile
        {
            var profileType = typeof(T);
            // A type that was never loaded is a no-op. The removed instance is only dropped from
            // the dictionary; no method is called on it, and the next Get builds a fresh one.
            if (Profiles.ContainsKey(profileType))
            {
                Profiles.Remove(profileType);
            }
        }
        
        public static void UnloadAll()
        {
            // Afterwards every profile is rebuilt empty on its next access, for example when
            // ImportGameData reads them to load new data.
            Profiles.Clear();
        }
        
        
        
        /// <summary>
        /// These properties cache nothing themselves; each read is a dictionary lookup through Get,
        /// creating the profile on first access.
        /// </summary>
        public static NewbieTaskProfile NewbieTaskProfile => Get<NewbieTaskProfile>();
        public static ScoreChestProfile ScoreChestProfile => Get<ScoreChestProfile>();
        public static CommonTaskProfile CommonTaskProfile => Get<CommonTaskProfile>();
        public static FreeChestProfile FreeChestProfile => Get<FreeChestProfile>();
        public static TeamProfile TeamProfile => Get<TeamProfile>();
        public static OAProfile OAProfile => Get<OAProfile>();
        /// <summary>
        /// The returned type is CommonRewardTaskProfile, but the entry is keyed by
        /// DailyFestivalFightRwdProfile, so each of these reward properties has its own separate
        /// instance even though they share a declared type.
        /// </summary>
        public static CommonRewardTaskProfile DailyFestivalFightRwdProfile => Get<DailyFestivalFightRwdProfile>();
        public static CommonRewardTaskProfile SumFestivalFightRwdProfile => Get<SumFestivalFightRwdProfile>();
        public static CommonRewardTaskProfile BigFightRwdProfile => Get<BigFightRwdProfile>();
        public static RegisterRewardProfile RegisterRewardProfile => Get<RegisterRewardProfile>();
        public static SignInRewardProfile SignInRewardProfile => Get<SignInRewardProfile>();
        public static FestivalLoginRwdProfile FestivalLoginRwdProfile => Get<FestivalLoginRwdProfile>();
        public static DailyPeriodRwdProfile DailyPeriodRwdProfile => Get<DailyPeriodRwdProfile>();
        public static FestivalExchangeProfile FestivalExchangeProfile => Get<FestivalExchangeProfile>();
        /// <summary>
        /// The property name and the profile type differ here; the cache key is always the type in
        /// Get, not the property name.
        /// </summary>
        public static DailyShareProfile DailyShareRwdProfile => Get<DailyShareProfile>();
        public static FestivalShareProfile FestivalShareRwdProfile => Get<FestivalShareProfile>();
        public static GiftCodeExchangeProfile GiftCodeExchangeProfile => Get<GiftCodeExchangeProfile>();
        public static CommonRewardTaskProfile DailyRechargeRwdProfile => Get<DailyRechargeRwdProfile>();
        public static CommonRewardTaskProfile SumRechargeRwdProfile => Get<SumRechargeRwdProfile>();
        public static CommonRewardTaskProfile DailyConsumeRwdProfile => Get<DailyConsumeRwdProfile>();
        public static CommonRewardTaskProfile SumConsumeRwdProfile => Get<SumConsumeRwdProfile>();
        public static FundationProfile FundationProfile => Get<FundationProfile>();
        public static BattleChestProfile BattleChestProfile => Get<BattleChestProfile>();
        public static MiscResProfile MiscResProfile => Get<MiscResProfile>();
        public static BulletinProfile BulletinProfile => Get<BulletinProfile>();
        public static LocalUserProfile LocalUserProfile => Get<LocalUserProfile>();
        /// <summary>
        /// LocalSettings lives in the same cache as the profiles, so UnloadAll also discards it.
        /// </summary>
        public static LocalSettings LocalSettings => Get<LocalSettings>();
        public static GameEtcProfile GameEtcProfile => Get<GameEtcProfile>();
        public static BattleRecordProfile BattleRecordProfile => Get<BattleRecordProfile>();
        public static VipProfile VipProfile => Get<VipProfile>();
        public static CommonPayActivityProfile CommonPayActivityProfile => Get<CommonPayActivityProfile>();
        public static ActivityModeProfile ActivityModeProfile => Get<ActivityModeProfile>();
        public static GM_DrGhostProfile GM_DrGhostProfile => Get<GM_DrGhostProfile>();
        public static GM_ColSatoProfile GM_ColSatoProfile => Get<GM_ColSatoProfile>();
        public static GM_LtGenVictorProfile GM_LtGenVictorProfile => Get<GM_LtGenVictorProfile>();
        public static LimitedTimeActivityProfile LimitedTimeActivityProfile => Get<LimitedTimeActivityProfile>();
        public static BlueprintGiftProfile BlueprintGiftProfile => Get<BlueprintGiftProfile>();
        public static AvatarProfile AvatarProfile => Get<AvatarProfile>();
        public static ReputationProfile ReputationProfile => Get<ReputationProfile>();
        public static AchievementProfile AchievementProfile => Get<AchievementProfile>();
        public static PilotAcademyProfile PilotAcademyProfile => Get<PilotAcademyProfile>();
        public static FriendSysProfile FriendSysProfile => Get<FriendSysProfile>();
        public static IAPRecordProfile IAPRecordProfile => Get<IAPRecordProfile>();
        public static TutorialProfile TutorialProfile => Get<TutorialProfile>();
        public static ProgressAccProfile ProgressAccProfile => Get<ProgressAccProfile>();
        public static MarketProfile MarketProfile => Get<MarketProfile>();
        public static TechProfile TechProfile => Get<TechProfile>();
        public static PlaneCharacterProfile PlaneCharacterProfile => Get<PlaneCharacterProfile>();
        public static PlaneLevelProfile PlaneLevelProfile => Get<PlaneLevelProfile>();
        public static BlueprintProfile BlueprintProfile => Get<BlueprintProfile>();
        public static RawMatProfile RawMatProfile => Get<RawMatProfile>();
        public static PlaneProfile PlaneProfile => Get<PlaneProfile>();
        public static EquipProfile EquipProfile => Get<EquipProfile>();
        public static MedalProfile MedalProfile => Get<MedalProfile>();
        public static UserAliasProfile UserAliasProfile => Get<UserAliasProfile>();
        public static TerritoryProfile TerritoryProfile => Get<TerritoryProfile>();
        public static WeaponProfile WeaponProfile => Get<WeaponProfile>();
        public static TimingProfile TimingProfile => Get<TimingProfile>();
        public static RndBonusPkgProfile RndBonusPkgProfile => Get<RndBonusPkgProfile>();
        public static PvpBonusPkgProfile PvpBonusPkgProfile => Get<PvpBonusPkgProfile>();
        public static PushPlaneProfile PushPlaneProfile => Get<PushPlaneProfile>();
        public static PartsProfile PartsProfile => Get<PartsProfile>();
        public static PremiumsProfile PremiumsProfile => Get<PremiumsProfile>();
        public static TeamPvpBonusProfile TeamPvpBonusProfile => Get<TeamPvpBonusProfile>();
        public static SeasonProfile SeasonProfile => Get<SeasonProfile>();
        public static MapBuildingProfile MapBuildingProfile => Get<MapBuildingProfile>();
        public static MapLogProfile MapLogProfile => Get<MapLogProfile>();
        public static PageRecordProfile PageRecordProfile => Get<PageRecordProfile>();
        public static AntiAddictionProfile AntiAddictionProfile => Get<AntiAddictionProfile>();
        public static ChatProfile ChatProfile => Get<ChatProfile>();
        public static SeasonManualProfile SeasonManualProfile => Get<SeasonManualProfile>();
        public static ExchangeGiftProfile ExchangeGiftProfile => Get<ExchangeGiftProfile>();
        public static ReturnProfile ReturnProfile => Get<ReturnProfile>();
        public static SelvabexSignInRewardProfile SelvabexSignInRewardProfile => Get<SelvabexSignInRewardProfile>();
        public static KeyBonusPkgProfile KeyBonusPkgProfile => Get<KeyBonusPkgProfile>();
        public static ChampionsLeagueProfile ChampionsLeagueProfile => Get<ChampionsLeagueProfile>();
        public static VGRecommendTK2Profile VGRecommendTK2Profile => Get<VGRecommendTK2Profile>();
        public static VGRecommendRTSProfile VGRecommendRTSProfile => Get<VGRecommendRTSProfile>();
        public static GameFunctionProfile GameFunctionProfile => Get<GameFunctionProfile>();
        public static EquipLotteryProfile EquipLotteryProfile => Get<EquipLotteryProfile>();
        public static ChampionsLeagueTaskProfile ChampionsLeagueTaskProfile => Get<ChampionsLeagueTaskProfile>();

        public static AnyRechargeProfile AnyRechargeProfile => Get<AnyRechargeProfile>();
        public static RechargeSignProfile RechargeSignProfile => Get<RechargeSignProfile>();
        public static TreasureSignProfile TreasureSignProfile => Get<TreasureSignProfile>();
        public static RecruitsActProfile RecruitsActProfile => Get<RecruitsActProfile>();
        public static InviteProfile InviteProfile => Get<InviteProfile>();
        public static AcePlaneProfile AcePlaneProfile => Get<AcePlaneProfile>();
        public static InfiniteBattleProfile InfiniteBattleProfile => Get<InfiniteBattleProfile>();
        public static ChallengeMissionProfile ChallengeMissionProfile => Get<ChallengeMissionProfile>();
        public static AnniversaryRankProfile AnniversaryRankProfile => Get<AnniversaryRankProfile>();
        public static AnniversaryEventProfile AnniversaryEventProfile => Get<AnniversaryEventProfile>();
        public static AnniversarySquadProfile AnniversarySquadProfile => Get<AnniversarySquadProfile>();
        public static EmojiProfile EmojiProfile => Get<EmojiProfile>();
        public static RankCompetitionProfile RankCompetitionProfile => Get<RankCompetitionProfile>();
        public static NewPlaneLotteryProfile NewPlaneLotteryProfile => Get<NewPlaneLotteryProfile>();
        public static EggPlaneProfile EggPlaneProfile => Get<EggPlaneProfile>();
        public static AirbaseProfile AirbaseProfile => Get<AirbaseProfile>();
        public static AirbaseSeasonProfile AirbaseSeasonProfile => Get<AirbaseSeasonProfile>();
        public static AirBaseGHostHouseProfile AirBaseGHostHouseProfile => Get<AirBaseGHostHouseProfile>();
        public static ThemedEventProfile ThemedEventProfile => Get<ThemedEventProfile>();
        public static ChristmasActProfile ChristmasActProfile => Get<ChristmasActProfile>();
        public static SpringFestActProfile SpringFestActProfile => Get<SpringFestActProfile>();
        public static WeeklyBountyProfile WeeklyBountyProfile => Get<WeeklyBountyProfile>();
        public static SeasonGiftProfile SeasonGiftProfile => Get<SeasonGiftProfile>();
        public static NewFundationProfile NewFundationProfile => Get<NewFundationProfile>();
        public static BattlePassProfile BattlePassProfile => Get<BattlePassProfile>();
        public static SeasonLotteryProfile SeasonLotteryProfile => Get<SeasonLotteryProfile>();
        public static CustomGiftProfile CustomGiftProfile => Get<CustomGiftProfile>();
        public static ChatEtcProfile ChatEtcProfile => Get<ChatEtcProfile>();



        /// <summary>
        /// Reads the amount of a resource by id. The text before the first dash picks a branch, and
        /// each branch asks one profile. Ids with no dash fall through to the default branch, which
        /// matches the whole string. Trace: "gold" splits to ["gold"], matches no prefix, and
        /// returns UserProfile.Gold. "DD-x_y" returns WeaponProfile.GetAmountLeft("y").
        /// </summary>
        public static int GetResAmount(string resId)
        {
            // A null resId throws here. An id with no dash gives a single element, so the branches
            // that read args[1] or args[2] are only reached for prefixed ids.
            var args = resId.Split('-');
            
            switch (args[0])
            {
                case "_R":
                    // int.Parse throws on a non-numeric part, and "_R" with nothing after it
                    // throws IndexOutOfRangeException; unlike the "BQ" branch, no error here turns
                    // into 0.
                    var r = int.Parse(args[1]);
                    // The active egg plane config is checked before the fixed ids below, so an id
                    // it lists is answered by EggPlaneProfile even if it also matches one of those
                    // ids.
                    var activeEggCfg = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                    if (activeEggCfg != null && activeEggCfg.ResIds.Contains(r))
                    {
                        return EggPlaneProfile.GetResAmount(r);
                    }
                    // These three ids are compared as numbers, so "_R-194" and "_R-0194" both
                    // parse to 194 and reach the same counter.
                    if (r == 194)
                    {
                        return NewPlaneLotteryProfile.Fragment;
                    }
                    if (r == 247)
                    {
                        return SeasonLotteryProfile.Score;
                    }
                    if (r == 995)
                    {
                        return SeasonLotteryProfile.Fragment;
                    }
                    // Themed event and Christmas items are counted only while their event is
                    // active; outside that window the same id falls through to 0.
                    var cfgData = CfgDataCollection.GetThemedEventCfgData();
                    var period = cfgData.GetActivePeriod();
                    if (period != null)
                    {
                        // PropList is matched by the parsed number, while MedalResId is compared
                        // to the full original string including its "_R-" prefix.
                        if (period.PropList.Contains(r) || period.MedalResId == resId)
                        {
                            // MiscResProfile is queried with the full resId, not the parsed
                            // number.
                            return MiscResProfile.GetResAmount(resId);
                        }
                    }
                    var chrCfg = CfgDataCollection.GetChristmasActCfgData();
                    // LootItemIds holds full id strings, so this comparison needs the exact text,
                    // prefix included.
                    if (chrCfg.IsActive() && chrCfg.LootItemIds.Contains(resId))
                    {
                        return MiscResProfile.GetResAmount(resId);
                    }
                    // Any other "_R" id reports 0, even if MiscResProfile holds a count for it.
                    return 0;
                case "DD":
                case "JP":
                    // Takes the part after the first underscore of the second dash part: "DD-a_b"
                    // gives "b". An id with no underscore there throws IndexOutOfRangeException.
                    return WeaponProfile.GetAmountLeft(args[1].Split('_')[1]);
                case "BP":
                case "LT":
                    // Uses the third dash part, so "BP-x-y" asks about "y"; an id with fewer than
                    // three parts throws.
                    return BlueprintProfile.GetOwnBlueprint(args[2]);
                case "BQ":
                    // TryParse means a malformed emoji id counts as 0 instead of throwing. Emoji
                    // and avatar results are ownership flags, 1 or 0, not quantities.
                    if (!int.TryParse(args[1], out int id))
                    {
                        return 0;
                    }
                    if (!EmojiProfile.IsValidityByID(id))
                    {
                        return 0;
                    }
                    return 1;
                case "AV":
                    if (!AvatarProfile.IsOwn(args[1]))
                    {
                        return 0;
                    }
                    return 1;
                // Reached both by ids without a dash and by ids whose prefix matches none of the
                // cases above; both are then matched as a whole string.
                default:
                    var profile = Singleton<UserProfile>.Inst;
                    switch (resId)
                    {
                        case "gold":
                            return profile.Gold;
                        case "diamond":
                            return profile.Diamond;
                        case "A1":
                        case "A2":
                        case "A3":
                        case "B1":
                        case "B2":
                        case "B3":
                        case "C1":
                        case "C2":
                        case "C3":
                        case "D1":
                        case "D2":
                        case "D3":
                        case "AX":
                        case "T1":
                            // Raw material codes pass the whole id, for example "B2", straight to
                            // RawMatProfile.
                            return RawMatProfile.GetRawMatNum(resId);
                        case "P1":
                        case "P2":
                        case "P3":
                        case "P4":
                        case "P5":
                        case "P6":
                            return PartsProfile.GetPartNum(resId);
                        case "moneyT":
                            return TeamProfile.Money;
                        case "CKey":
                            return BattleChestProfile.GetOwnKeyAmt();
                        case "F_Medal":
                            return PilotAcademyProfile.GetCompleteTaskNum();
                        case "ARMedal":
                            return AnniversaryRankProfile.Medal;
                        case "GC":
                            return AirbaseProfile.Steel;
                        case "SY":
                            return AirbaseProfile.Oil;
                        case "JS":
                            return AirbaseProfile.Crystal;
                        case "JZGR":
                            return AirbaseProfile.GetWorkerNum();
                        case "AirbaseTech":
                            return AirbaseProfile.Tech;
                        case "AirBaseTechPoint":
                            return AirbaseProfile.TechPoint;
                        case "ChallengeCoin":
                            return AirbaseProfile.ChallengeCoin;
                        case "HonorCoin":
                            return Singleton<UserProfile>.Inst.HonorCoin;
                        default:
                            // Any id not listed, including unknown prefixed ones such as "XX-5",
                            // is looked up in MiscResProfile by its full string.
                            return MiscResProfile.GetResAmount(resId);
                    }
            }
        }


        /// <summary>
        /// Passes one login or sync result to the profiles. Those loaded first get the whole result
        /// and find their own keys in it; for the later ones, DataUtil.TryGetDictionary picks out
        /// their section first. Each property access creates the profile if UnloadAll cleared it.
        /// </summary>
        public static void ImportGameData(JsonRPCResult result)
        {
            // User data is imported before any profile, and TriggerProfileUpdate runs after every
            // load below, so what it triggers sees all of them already loaded.
            Singleton<UserProfile>.Inst.ImportUserData(result);
            PilotAcademyProfile.LoadProfile(result);
            TerritoryProfile.LoadProfile(result);
            FriendSysProfile.LoadProfile(result);
            TeamProfile.LoadProfile(result);
            SeasonProfile.LoadProfile(result);
            ChatProfile.LoadProfile(result);
            AntiAddictionProfile.Load(result);
            ChampionsLeagueProfile.LoadProfile(result);
            InfiniteBattleProfile.LoadProfile(result);
            InviteProfile.LoadProfile(result);
            AnniversaryEventProfile.Load(result);
            AnniversarySquadProfile.LoadProfile(result);
            AirbaseSeasonProfile.LoadProfile(result);

            // These loaders receive only their named section; whatever TryGetDictionary returns
            // for a missing key is passed on unchanged.
            AnniversaryRankProfile.LoadProfile(DataUtil.TryGetDictionary(result, "AnniversaryRank"));
            EggPlaneProfile.LoadEggPlaneRank(DataUtil.TryGetDictionary(result, "EggPlaneRank"));
            AirbaseProfile.LoadProfile(DataUtil.TryGetDictionary(result, "Airbase"));
            ThemedEventProfile.LoadRank(DataUtil.TryGetDictionary(result,"ThemedEventRank"));
            ChristmasActProfile.LoadProfile(DataUtil.TryGetDictionary(result,"ChristmasAct"));

            // Each of these helpers first checks that its key exists, so a result without that
            // section leaves the old value as it was.
            LoadTempChestContent(result);
            LoadEtcRwd(result);
            LoadPageRecord(result);
            LoadNewOpenedBoss(result);
            LoadRecruitsActCreate(result);
            LoadRankCompetitionIapRecord(result);
            SeasonLotteryProfile.LoadProfile(DataUtil.TryGetDictionary(result,"SeasonLottery"));
            ChatEtcProfile.LoadProfile(DataUtil.TryGetDictionary(result, "ChatEtc"));
            
            Singleton<UserProfile>.Inst.TriggerProfileUpdate(result);
        }

        private static void LoadPageRecord(JsonRPCResult result)
        {
            if (result.ContainsKey("PageRecord"))
            {
                // The as cast gives null when the value is not a dictionary, so Load can receive
                // null here without an exception at this point.
                PageRecordProfile.Load(result["PageRecord"] as Dictionary<string, object>);
            }
        }

        private static void LoadTempChestContent(JsonRPCResult result)
        {
            if (result.ContainsKey("TempChestContent"))
            {
                // The direct cast throws InvalidCastException if the value is present but not a
                // string; a null value passes through as null.
                RewardResponseHandler.LoadTempChestContent((string)result["TempChestContent"]);
            }
        }

        private static void LoadEtcRwd(JsonRPCResult result)
        {
            if (result.ContainsKey("_EtcRwd"))
            {
                // Same rule as TempChestContent: a missing key is skipped, and a non-string value
                // throws at the cast.
                RewardResponseHandler.LoadEtcRwd((string)result["_EtcRwd"]);
            }
        }

        private static void LoadNewOpenedBoss(JsonRPCResult result)
        {
            if (result.ContainsKey("NewOpenedBoss"))
            {
                // Assigned directly to the property, so a key present with a null value sets
                // NewOpenedBoss to null.
                MapBuildingProfile.NewOpenedBoss = (string)result["NewOpenedBoss"];
            }
        }
        
        private static void LoadRecruitsActCreate(JsonRPCResult result)
        {
            if (result.ContainsKey("RecruitsActCreate"))
            {
                // Convert.ToInt32 accepts the boxed number whether JSON produced an int, long,
                // double or numeric string; values out of int range throw OverflowException, and a
                // double is rounded to the nearest even integer on ties, so 2.5 gives 2.
                RecruitsActProfile.CreateAt = Convert.ToInt32(result["RecruitsActCreate"]);
            }
        }

        private static void LoadRankCompetitionIapRecord(JsonRPCResult result)
        {
            // TryGetValue finds the key and its value in one lookup. The cast that follows is
            // direct, so a value that is not a dictionary throws, unlike the as cast in
            // LoadPageRecord.
            if (result.TryGetValue("RankCompetition", out var obj))
            {
                RankCompetitionProfile.Load((Dictionary<string, object>)obj);
            }
        }
        
    }
    


}
