/*
 * Creates, loads and caches one configuration object per requested type, so each config is read
 * and parsed only on first use. Text configs are read with ConfigDataHelper.ReadFileContent from
 * the file their instance names. They can be dropped one at a time, dropped together, or rebuilt
 * in place. Asset configs are fetched through the ScriptableObjectLoader delegate, and nothing in
 * this class removes them once loaded. Every public getter is a one-line typed wrapper over one of
 * the two private generic loaders. The static constructor also points two delegates on ResHelper
 * and ShadowManager at the resource conversion and plane shadow lookups at the end of the class.
 */
using Dravinix.MiniJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// 配置集合工具
    /// </summary>
    public class CfgDataCollection
    {
        /// <summary>
        /// Text config cache keyed by the exact type passed to GetTextCfg. A missing key and a null
        /// value both mean "not loaded yet". The 50 is only the starting capacity, and the
        /// dictionary grows past it as more types are requested.
        /// </summary>
        static readonly Dictionary<Type, TextCfgData> textCfgDatas = new Dictionary<Type, TextCfgData>(50);
        /// <summary>
        /// Asset config cache, keyed the same way as the text cache. Unload, UnloadAll and
        /// ReloadAll only touch the text cache, so entries here stay once created.
        /// </summary>
        static readonly Dictionary<Type, IScriptableCfgData> _scriptableCfgDatas = new Dictionary<Type, IScriptableCfgData>(2);
        /// <summary>
        /// Turns a ConfigFileName into a loaded ScriptableObject. It must be assigned before the
        /// first asset getter runs, because GetScriptableCfg invokes it directly and a null
        /// delegate would throw NullReferenceException there.
        /// </summary>
        public static Func<string, ScriptableObject> ScriptableObjectLoader;
        
        /// <summary>
        /// C# runs this once, before the first access to any static member of this class. Until
        /// something touches CfgDataCollection, the two delegate assignments below have not been
        /// made by this class.
        /// </summary>
        static CfgDataCollection()
        {
            // These hooks let ResHelper and ShadowManager reach config-backed lookups by calling a
            // delegate. Those calls go to GetDiamond2ExchangeRes and GetPlaneShadowTexture at the
            // bottom of this class.
            ResHelper.GetDiamond2ExchangeRes = GetDiamond2ExchangeRes;
            ShadowManager.GetPlaneShadowTexture = GetPlaneShadowTexture;
        }

        /// <summary>
        /// Shared path for all text getters. On a cache miss it builds the instance, reads the file
        /// the instance names, and loads it. Every later call for the same T returns that same
        /// object until Unload, UnloadAll or ReloadAll replaces it.
        /// </summary>
        static T GetTextCfg<T>() where T : TextCfgData
        {
            var type = typeof(T);
            // A key that exists but holds null is treated like a missing key, so a null entry
            // triggers a fresh load instead of being returned.
            if (!textCfgDatas.ContainsKey(type) || textCfgDatas[type] == null)
            {
                // The instance is created first because the file to read comes from its own
                // ConfigFileName. It is stored before LoadConfig runs. So if the read or load
                // throws, this non-null entry stays cached, and later calls return it without
                // trying the load again.
                textCfgDatas[type] = InstanceCfg<T>() as TextCfgData;
                // The config parses its own content; this class only supplies the raw text that
                // ConfigDataHelper reads for the file name.
                textCfgDatas[type].LoadConfig(ConfigDataHelper.ReadFileContent(textCfgDatas[type].ConfigFileName));
            }

            // The stored object was created as T, so this cast returns it unchanged rather than
            // null.
            return textCfgDatas[type] as T;
        }
        
        /// <summary>
        /// Same lazy pattern as GetTextCfg, but the data comes from ScriptableObjectLoader as a
        /// ScriptableObject instead of text. These entries are never cleared by the unload or
        /// reload methods.
        /// </summary>
        static T GetScriptableCfg<T>() where T : class, IScriptableCfgData
        {
            var type = typeof(T);
            if (!_scriptableCfgDatas.ContainsKey(type) || _scriptableCfgDatas[type] == null)
            {
                _scriptableCfgDatas[type] = InstanceCfg<T>() as IScriptableCfgData;
                // The asset name comes from the newly created instance, so the instance must exist
                // before the loader is called. Whatever the loader returns, including null, is
                // passed to LoadConfig unchecked.
                var asset = ScriptableObjectLoader.Invoke(_scriptableCfgDatas[type].ConfigFileName);
                _scriptableCfgDatas[type].LoadConfig(asset);
            }

            return _scriptableCfgDatas[type] as T;
        }

        /// <summary>
        /// Activator.CreateInstance&lt;T&gt; needs a public parameterless constructor on T at run
        /// time, and throws MissingMethodException if T has none. No constraint here enforces that
        /// at compile time.
        /// </summary>
        private static T InstanceCfg<T>()
        {
            return Activator.CreateInstance<T>();
        }

        /// <summary>
        /// 卸载单个配置
        /// </summary>
        public static void Unload<T>() where T : TextCfgData
        {
            // Drops only the text config cached for exactly type T, and does nothing if it was
            // never loaded. The next getter call for T builds and loads a new instance. Callers
            // still holding the old object keep its old data.
            var type = typeof(T);
            if (textCfgDatas.ContainsKey(type))
            {
                textCfgDatas.Remove(type);
            }
        }

        /// <summary>
        /// 卸载所有配置
        /// </summary>
        public static void UnloadAll()
        {
            // Empties the text cache only; asset configs in the second dictionary remain. Each
            // text type is loaded again lazily on its next getter call.
            textCfgDatas.Clear();
        }

        /// <summary>
        /// 重新载入所有配置
        /// </summary>
        public static void ReloadAll()
        {
            // The keys are copied to an array first, so the loop walks a fixed snapshot while it
            // replaces the entries it is iterating over. Only types already loaded are reloaded;
            // nothing new is added.
            var keys = textCfgDatas.Keys.ToArray();
            foreach (var type in keys)
            {
                // The non-generic CreateInstance is used because the type is known only at run
                // time here. Each entry gets a brand-new object, so references callers took
                // earlier still point at the old, unreloaded instances.
                textCfgDatas[type] = Activator.CreateInstance(type) as TextCfgData;
                textCfgDatas[type].LoadConfig(ConfigDataHelper.ReadFileContent(textCfgDatas[type].ConfigFileName));
            }
        }

        /// <summary>
        /// From here on, each getter picks one config type and one loader. Since the generic
        /// loaders are private, adding a new config type to this class also means adding a getter
        /// like this one.
        /// </summary>
        public static CommonTaskCfgData GetCommonTaskCfgData()
        {
            return GetTextCfg<CommonTaskCfgData>();
        }

        public static FreeChestCfgData GetFreeChestCfgData()
        {
            return GetTextCfg<FreeChestCfgData>();
        }

        /// <summary>
        /// The first asset-backed getter. This and the other four GetScriptableCfg wrappers depend
        /// on ScriptableObjectLoader being set first.
        /// </summary>
        public static AnimationCfgData GetAnimationCfgData()
        {
            return GetScriptableCfg<AnimationCfgData>();
        }

        public static PlaneRudderAngleDataMgr GetPlaneRudderAngleDataMgr()
        {
            return GetScriptableCfg<PlaneRudderAngleDataMgr>();
        }

        public static TerrainCloudDataMgr GetTerrainCloudDataMgr()
        {
            return GetScriptableCfg<TerrainCloudDataMgr>();
        }

        public static PlaneCameraPosMgr GetPlaneCameraPosMgr()
        {
            return GetScriptableCfg<PlaneCameraPosMgr>();
        }

        public static EmojiFrameData GetEmojiFrameData()
        {
            return GetScriptableCfg<EmojiFrameData>();
        }

        public static AvatarCfgData GetAvatarCfgData()
        {
            return GetTextCfg<AvatarCfgData>();
        }

        public static FestivalPlaneIapPackData GetFestivalPlaneIapPackData()
        {
            return GetTextCfg<FestivalPlaneIapPackData>();
        }

        /// <summary>
        /// The cache key is the concrete SumFestivalFightRwdCfgData, not the declared return type.
        /// So this getter and the next two each load their own file and instance, even though all
        /// three hand back CommonActivityFightRwdCfgData.
        /// </summary>
        public static CommonActivityFightRwdCfgData GetSumFestivalFightRwdCfgData()
        {
            return GetTextCfg<SumFestivalFightRwdCfgData>();
        }

        public static CommonActivityFightRwdCfgData GetDailyFestivalFightRwdCfgData()
        {
            return GetTextCfg<DailyFestivalFightRwdCfgData>();
        }

        public static CommonActivityFightRwdCfgData GetBigFightRwdCfgData()
        {
            return GetTextCfg<BigFightRwdCfgData>();
        }

        public static ChestCfgData GetChestCfgData()
        {
            return GetTextCfg<ChestCfgData>();
        }
        
        public static RegisterRewardCfgData GetRegisterRewardCfgData()
        {
            return GetTextCfg<RegisterRewardCfgData>();
        }
        
        public static SelvabexSignInRewardCfgData GetSelvabexSignInRewardCfgData()
        {
            return GetTextCfg<SelvabexSignInRewardCfgData>();
        }
        
        /// <summary>
        /// Loads SignInCfgData; the getter name and the type name differ, so search by the type
        /// when tracing where this config is read.
        /// </summary>
        public static SignInCfgData GetSignInRewardCfgData()
        {
            return GetTextCfg<SignInCfgData>();
        }

        public static FestivalLoginRwdCfgData GetFestivalLoginRwdCfgData()
        {
            return GetTextCfg<FestivalLoginRwdCfgData>();
        }

        public static DailyPeriodRwdCfgData GetDailyPeriodRwdCfgData()
        {
            return GetTextCfg<DailyPeriodRwdCfgData>();
        }

        public static FestivalExchangeCfgData GetFestivalExchangeCfgData()
        {
            return GetTextCfg<FestivalExchangeCfgData>();
        }

        public static FestivalShareCfgData GetFestivalShareRwdCfgData()
        {
            return GetTextCfg<FestivalShareCfgData>();
        }

        public static GiftCodeExchangeCfgData GetGiftCodeExchangeCfgData()
        {
            return GetTextCfg<GiftCodeExchangeCfgData>();
        }

        /// <summary>
        /// These four getters declare CommonActivityResRwdCfgData but cache and load four different
        /// concrete types. Each one has its own entry, its own file and its own reload.
        /// </summary>
        public static CommonActivityResRwdCfgData GetDailyConsumeRwdCfgData()
        {
            return GetTextCfg<DailyConsumeRwdCfgData>();
        }

        public static CommonActivityResRwdCfgData GetSumConsumeRwdCfgData()
        {
            return GetTextCfg<SumConsumeRwdCfgData>();
        }

        public static CommonActivityResRwdCfgData GetDailyRechargeRwdCfgData()
        {
            return GetTextCfg<DailyRechargeRwdCfgData>();
        }

        public static CommonActivityResRwdCfgData GetSumRechargeRwdCfgData()
        {
            return GetTextCfg<SumRechargeRwdCfgData>();
        }

        public static FestivalOverviewCfgData GetFestivalOverviewCfgData()
        {
            return GetTextCfg<FestivalOverviewCfgData>();
        }

        public static BulletinCfgData GetBulletinCfgData()
        {
            return GetTextCfg<BulletinCfgData>();
        }

        public static FundationCfgData GetFundationCfgData()
        {
            return GetTextCfg<FundationCfgData>();
        }

        public static VipCfgData GetVipCfgData()
        {
            return GetTextCfg<VipCfgData>();
        }

        /// <summary>
        /// Like every text config, this instance is shared by all callers. Changes a caller makes
        /// to it are seen by everyone until the type is unloaded or reloaded.
        /// </summary>
        public static ProductIdCfgData GetProductIdCfgData()
        {
            return GetTextCfg<ProductIdCfgData>();
        }

        public static ChestLeagueCfgData GetLeagueBattleChestCfgData()
        {
            return GetTextCfg<ChestLeagueCfgData>();
        }
        
        public static TeamChestRewardCfgData GetTeamChestRewardCfgData()
        {
            return GetTextCfg<TeamChestRewardCfgData>();
        }

        public static ColSatoCfgData GetColSatoCfgData()
        {
            return GetTextCfg<ColSatoCfgData>();
        }

        /// <summary>
        /// Loads ColSatoMissionCfgData and returns it as OfficerMissionCfgData. The LtGenVictor
        /// mission getter below follows the same shape with its own type and cache entry.
        /// </summary>
        public static OfficerMissionCfgData GetColSatoMissionCfgData()
        {
            return GetTextCfg<ColSatoMissionCfgData>();
        }

        public static LtGenVictorCfgData GetLtGenVictorCfgData()
        {
            return GetTextCfg<LtGenVictorCfgData>();
        }

        public static OfficerMissionCfgData GetLtGenVictorMissionCfgData()
        {
            return GetTextCfg<LtGenVictorMissionCfgData>();
        }
        
        public static IAPFestivalGiftCfgData GetIAPFestivalGiftCfgData()
        {
            return GetTextCfg<IAPFestivalGiftCfgData>();
        }

        public static CommonPayActivityCfgData GetCommonPayActivityCfgData()
        {
            return GetTextCfg<CommonPayActivityCfgData>();
        }

        public static LimitedTimeActivityCfgData GetLimitedTimeActivityCfgData()
        {
            return GetTextCfg<LimitedTimeActivityCfgData>();
        }

        public static BattleActivityEtcRwdCfgData GetBattleActivityEtcRwdCfgData()
        {
            return GetTextCfg<BattleActivityEtcRwdCfgData>();
        }

        public static DrGhostCfgData GetDrGhostCfgData()
        {
            return GetTextCfg<DrGhostCfgData>();
        }

        public static DrGhostMissionCfgData GetDrGhostMissionCfgData()
        {
            return GetTextCfg<DrGhostMissionCfgData>();
        }

        public static TechCfgData GetTechCfgData()
        {
            return GetTextCfg<TechCfgData>();
        }

        public static RankEtcCfgData GetRankEtcCfgData()
        {
            return GetTextCfg<RankEtcCfgData>();
        }

        public static MiscCfgData GetMiscCfgData()
        {
            // GetDiamond2ExchangeRes calls this once per conversion, so the first conversion may
            // trigger the MiscCfgData file read.
            return GetTextCfg<MiscCfgData>();
        }

        public static ModeChestRewardCfgData GetModeChestRewardCfgData()
        {
            return GetTextCfg<ModeChestRewardCfgData>();
        }

        public static PvpBonusPkgCfgData GetPvpBonusPkgCfgData()
        {
            return GetTextCfg<PvpBonusPkgCfgData>();
        }

        public static AchievementCfgData GetAchievementCfgData()
        {
            return GetTextCfg<AchievementCfgData>();
        }

        public static WeaponDiscountCfgData GetWeaponDiscountCfgData()
        {
            return GetTextCfg<WeaponDiscountCfgData>();
        }

        public static PilotAcademyCfgData GetPilotAcademyCfgData()
        {
            return GetTextCfg<PilotAcademyCfgData>();
        }

        public static NewbieTaskCfgData GetNewbieTaskCfgData()
        {
            return GetTextCfg<NewbieTaskCfgData>();
        }

        public static SpecialChestDataCfgData GetSpecialChestDataCfgData()
        {
            return GetTextCfg<SpecialChestDataCfgData>();
        }

        public static GameAnalysisCfgData GetGameAnalysisCfgData()
        {
            return GetTextCfg<GameAnalysisCfgData>();
        }

        public static OAFestivalNamesCfgData GetOAFestivalNamesCfgData()
        {
            return GetTextCfg<OAFestivalNamesCfgData>();
        }

        public static AppCfgData GetAppCfgData()
        {
            return GetTextCfg<AppCfgData>();
        }

        public static TerritoryCfgData GetTerritoryCfgData()
        {
            return GetTextCfg<TerritoryCfgData>();
        }

        public static RealTerritoryCfgData GetRealTerritoryCfgData()
        {
            return GetTextCfg<RealTerritoryCfgData>();
        }

        public static TerritoryBattleRwdCfgData GetTerritoryBattleRwdCfgData()
        {
            return GetTextCfg<TerritoryBattleRwdCfgData>();
        }

        public static EquipmentCfgData GetEquipmentCfgData()
        {
            return GetTextCfg<EquipmentCfgData>();
        }

        public static EquipmentAttrCfgData GetEquipmentAttrCfgData()
        {
            return GetTextCfg<EquipmentAttrCfgData>();
        }

        public static EquipmentSynthesizeCfgData GetEquipmentSynthesizeCfgData()
        {
            return GetTextCfg<EquipmentSynthesizeCfgData>();
        }

        public static PremiumCfgData GetPremiumCfgData()
        {
            return GetTextCfg<PremiumCfgData>();
        }

        public static TeamPvpBonusCfgData GetTeamPvpBonusCfgData()
        {
            return GetTextCfg<TeamPvpBonusCfgData>();
        }

        public static PlaneEtcInfoCfgData GetPlaneEtcInfoCfgData()
        {
            return GetTextCfg<PlaneEtcInfoCfgData>();
        }

        /// <summary>
        /// PlaneUpgradeCfgData and PlaneUpgradeAttrCfgData are separate dictionary keys, each with
        /// its own instance and file, as are the other plane attribute types nearby.
        /// </summary>
        public static PlaneUpgradeCfgData GetPlaneUpgradeCfgData()
        {
            return GetTextCfg<PlaneUpgradeCfgData>();
        }

        public static PlaneUpgradeAttrCfgData GetPlaneUpgradeAttrCfgData()
        {
            return GetTextCfg<PlaneUpgradeAttrCfgData>();
        }

        public static PlaneBasicAttrCfgData GetPlaneBasicAttrCfgData()
        {
            return GetTextCfg<PlaneBasicAttrCfgData>();
        }

        public static PlaneSpecAttrCfgData GetPlaneSpecAttrCfgData()
        {
            return GetTextCfg<PlaneSpecAttrCfgData>();
        }

        public static PlaneAttrRefCfgData GetPlaneAttrRefCfgData()
        {
            return GetTextCfg<PlaneAttrRefCfgData>();
        }

        public static AIPlaneAttrCfgData GetAIPlaneAttrCfgData()
        {
            return GetTextCfg<AIPlaneAttrCfgData>();
        }

        public static AIPlaneExtraAttrCfgData GetAIPlaneExtraAttrCfgData()
        {
            return GetTextCfg<AIPlaneExtraAttrCfgData>();
        }

        public static AIPlaneGoldCfgData GetAIPlaneGoldCfgData()
        {
            return GetTextCfg<AIPlaneGoldCfgData>();
        }

        public static AIActionParaCfgData GetAIActionParaCfgData()
        {
            return GetTextCfg<AIActionParaCfgData>();
        }

        public static AIFullAttrActionParaCfgData GetAIFullAttrActionParaCfgData()
        {
            return GetTextCfg<AIFullAttrActionParaCfgData>();
        }

        public static AAGunAttrCfgData GetAAGunAttrCfgData()
        {
            return GetTextCfg<AAGunAttrCfgData>();
        }

        public static AAMissileAttrCfgData GetAAMissileAttrCfgData()
        {
            return GetTextCfg<AAMissileAttrCfgData>();
        }

        public static RadarAttrCfgData GetRadarAttrCfgData()
        {
            return GetTextCfg<RadarAttrCfgData>();
        }

        public static BalloonBombAttrCfgData GetBalloonBombAttrCfgData()
        {
            return GetTextCfg<BalloonBombAttrCfgData>();
        }

        public static EtcUnitCoordCfgData GetEtcUnitCoordCfgData()
        {
            return GetTextCfg<EtcUnitCoordCfgData>();
        }

        public static BirthPointCfgData GetBirthPointCfgData()
        {
            return GetTextCfg<BirthPointCfgData>();
        }

        public static TechPropertyCfgData GetTechPropertyCfgData()
        {
            return GetTextCfg<TechPropertyCfgData>();
        }

        public static WeaponPropertyCfgData GetWeaponPropertyCfgData()
        {
            return GetTextCfg<WeaponPropertyCfgData>();
        }

        public static ExpCfgData GetExpCfgData()
        {
            return GetTextCfg<ExpCfgData>();
        }

        public static StoryDialogTweenCfgData GetStoryDialogTweenCfgData()
        {
            return GetTextCfg<StoryDialogTweenCfgData>();
        }

        public static WeaponPriceCfgData GetWeaponPriceCfgData()
        {
            return GetTextCfg<WeaponPriceCfgData>();
        }

        public static StoryDramaCfgData GetStoryDramaCfgData()
        {
            return GetTextCfg<StoryDramaCfgData>();
        }

        public static IAPProductCfgData GetIAPProductCfgData()
        {
            return GetTextCfg<IAPProductCfgData>();
        }

        public static PartsCfgData GetPartsCfgData()
        {
            return GetTextCfg<PartsCfgData>();
        }

        public static RndBonusPkgCfgData GetRndBonusPkgCfgData()
        {
            return GetTextCfg<RndBonusPkgCfgData>();
        }


        public static EtcParamCfgData GetEtcParamCfgData()
        {
            return GetTextCfg<EtcParamCfgData>();
        }

        public static AIMoveStateParamCfgData GetAIMoveStateParamCfgData()
        {
            return GetTextCfg<AIMoveStateParamCfgData>();
        }

        public static GoldExchangeCfgData GetGoldExchangeCfgData()
        {
            return GetTextCfg<GoldExchangeCfgData>();
        }

        /// <summary>
        /// FlyControllerParam and the Mgr types below use the text loader, despite their names. So
        /// the unload and reload methods do affect them, unlike the five asset configs near the
        /// top.
        /// </summary>
        public static FlyControllerParam GetFlyControllerParam()
        {
            return GetTextCfg<FlyControllerParam>();
        }

        public static PlaneSizeMgr GetPlaneSizeMgr()
        {
            return GetTextCfg<PlaneSizeMgr>();
        }

        public static PlaneCodeMgr GetPlaneCodeMgr()
        {
            // GetPlaneShadowTexture calls this twice per lookup. After the first load, both calls
            // return the same cached object.
            return GetTextCfg<PlaneCodeMgr>();
        }

        public static MapSweepDataMgr GetMapSweepDataMgr()
        {
            return GetTextCfg<MapSweepDataMgr>();
        }

        public static MapSurvivalDataMgr GetMapSurvivalDataMgr()
        {
            return GetTextCfg<MapSurvivalDataMgr>();
        }

        public static MapSpyDataMgr GetMapSpyDataMgr()
        {
            return GetTextCfg<MapSpyDataMgr>();
        }

        public static MapResourceProduceMgr GetMapResourceProduceMgr()
        {
            return GetTextCfg<MapResourceProduceMgr>();
        }

        public static MapPilotlessDataMgr GetMapPilotlessDataMgr()
        {
            return GetTextCfg<MapPilotlessDataMgr>();
        }

        public static MapDuelDataMgr GetMapDuelDataMgr()
        {
            return GetTextCfg<MapDuelDataMgr>();
        }

        public static MapDefenceDataMgr GetMapDefenceDataMgr()
        {
            return GetTextCfg<MapDefenceDataMgr>();
        }

        public static MapBlitzDataMgr GetMapBlitzDataMgr()
        {
            return GetTextCfg<MapBlitzDataMgr>();
        }

        public static MapAirRaidUnitCoordMgr GetMapAirRaidUnitCoordMgr()
        {
            return GetTextCfg<MapAirRaidUnitCoordMgr>();
        }

        public static MapAirRaidDataMgr GetMapAirRaidDataMgr()
        {
            return GetTextCfg<MapAirRaidDataMgr>();
        }

        public static MapBuildingCfgMgr GetMapBuildingCfgMgr()
        {
            return GetTextCfg<MapBuildingCfgMgr>();
        }

        public static MapBossDataMgr GetMapBossDataMgr()
        {
            return GetTextCfg<MapBossDataMgr>();
        }

        public static MarkMiscCfg GetMarkMiscCfg()
        {
            return GetTextCfg<MarkMiscCfg>();
        }

        public static SeasonRewardCfgData GetSeasonRewardCfgData()
        {
            return GetTextCfg<SeasonRewardCfgData>();
        }

        public static AntiAddictionInfoCfgData GetAntiAddictionInfoCfgData()
        {
            return GetTextCfg<AntiAddictionInfoCfgData>();
        }

        public static MapRefreshCfgData GetMapRefreshCfgData()
        {
            return GetTextCfg<MapRefreshCfgData>();
        }

        public static TerritoryBattleChestCfgData GetTerritoryBattleChestCfgData()
        {
            return GetTextCfg<TerritoryBattleChestCfgData>();
        }

        public static DBIconCfgData GetDBIconCfgData()
        {
            return GetTextCfg<DBIconCfgData>();
        }

        public static SeasonManualCfgData GetSeasonManualCfgData()
        {
            return GetTextCfg<SeasonManualCfgData>();
        }

        public static SeasonManualRewardCfgData GetSeasonManualRewardCfgData()
        {
            return GetTextCfg<SeasonManualRewardCfgData>();
        }

        public static DoubleDiamondCfgData GetDoubleDiamondCfgData()
        {
            return GetTextCfg<DoubleDiamondCfgData>();
        }

        public static LeagueMedalStageRewardCfgData GetLeagueMedalStageRewardCfgData()
        {
            return GetTextCfg<LeagueMedalStageRewardCfgData>();
        }

        public static BpPropMiscCfgData GetBpPropMiscCfgData()
        {
            return GetTextCfg<BpPropMiscCfgData>();
        }

        public static SeasonManualOverviewCfgData GetSeasonManualOverviewCfgData()
        {
            return GetTextCfg<SeasonManualOverviewCfgData>();
        }

        public static PlaneCharacterCfgData GetPlaneCharacterCfgData()
        {
            return GetTextCfg<PlaneCharacterCfgData>();
        }

        public static PlaneCharacterMiscCfgData GetPlaneCharacterMiscCfgData()
        {
            return GetTextCfg<PlaneCharacterMiscCfgData>();
        }

        public static ReturnCfgData GetReturnCfgData()
        {
            return GetTextCfg<ReturnCfgData>();
        }

        public static AIPlaneFullAttrCfgData GetAIPlaneFullAttrCfgData()
        {
            return GetTextCfg<AIPlaneFullAttrCfgData>();
        }

        public static EggPlaneAttrAddCfgData GetEggPlaneAttrAddCfgData()
        {
            return GetTextCfg<EggPlaneAttrAddCfgData>();
        }
        
        public static ChampionsLeagueCfgData GetChampionsLeagueCfgData()
        {
            return GetTextCfg<ChampionsLeagueCfgData>();
        }

        public static ChampionsLeagueRankRwdCfgData GetChampionsLeagueRankRwdCfgData()
        {
            return GetTextCfg<ChampionsLeagueRankRwdCfgData>();
        }

        public static PlaneScoreCfgData GetPlaneScoreCfgData()
        {
            return GetTextCfg<PlaneScoreCfgData>();
        }

        public static InviteCfgData GetInviteCfgData()
        {
            return GetTextCfg<InviteCfgData>();
        }

        public static VGRecommendTK2CfgData GetVGRecommendTK2CfgData()
        {
            return GetTextCfg<VGRecommendTK2CfgData>();
        }

        public static VGRecommendRTSCfgData GetVGRecommendRTSCfgData()
        {
            return GetTextCfg<VGRecommendRTSCfgData>();
        }

        public static BattleDropCfgData GetBattleDropCfgData()
        {
            return GetTextCfg<BattleDropCfgData>();
        }

        public static AnyRechargeRwdCfgData GetAnyRechargeRwdCfgData()
        {
            return GetTextCfg<AnyRechargeRwdCfgData>();
        }

        public static RechargeSignCfgData GetRechargeSignCfgData()
        {
            return GetTextCfg<RechargeSignCfgData>();
        }

        public static TreasureSignCfgData GetTreasureSignCfgData()
        {
            return GetTextCfg<TreasureSignCfgData>();
        }

        public static AcePlaneCfgData GetAcePlaneCfgData()
        {
            return GetTextCfg<AcePlaneCfgData>();
        }

        /// <summary>
        /// Each InfiniteBattle getter here is a separate cache key, so reloading refreshes them
        /// independently, but only if each has already been requested.
        /// </summary>
        public static InfiniteBattleCfgData GetInfiniteBattleCfgData()
        {
            return GetTextCfg<InfiniteBattleCfgData>();
        }

        public static InfiniteBattleAICfgData GetInfiniteBattleAICfgData()
        {
            return GetTextCfg<InfiniteBattleAICfgData>();
        }

        public static InfiniteBattleCampFlagCfgData GetInfiniteBattleCampFlagCfgData()
        {
            return GetTextCfg<InfiniteBattleCampFlagCfgData>();
        }
        
        public static InfiniteBattleSingleScuffleCfgData GetInfiniteBattleSingleScuffleCfgData()
        {
            return GetTextCfg<InfiniteBattleSingleScuffleCfgData>();
        }

        public static InfiniteBattleFleetStrikeCfgData GetInfiniteBattleFleetStrikeCfgData()
        {
            return GetTextCfg<InfiniteBattleFleetStrikeCfgData>();
        }

        public static InfiniteBattleFleetStrikeBirthPointCfgData GetInfiniteBattleFleetStrikeBirthPointCfgData()
        {
            return GetTextCfg<InfiniteBattleFleetStrikeBirthPointCfgData>();
        }

        public static ChampionsLeagueTaskCfgData GetChampionsLeagueTaskCfgData()
        {
            return GetTextCfg<ChampionsLeagueTaskCfgData>();
        }

        public static RecruitsActCfgData GetRecruitsActCfgData()
        {
            return GetTextCfg<RecruitsActCfgData>();
        }

        public static EquipLotteryCfgData GetEquipLotteryCfgData()
        {
            return GetTextCfg<EquipLotteryCfgData>();
        }

        public static EmojiCfgData GetEmojiCfgData()
        {
            return GetTextCfg<EmojiCfgData>();
        }

        public static NewPlaneLotteryCfgData GetNewPlaneLotteryCfgData()
        {
            return GetTextCfg<NewPlaneLotteryCfgData>();
        }

        public static ChallengeMissionCfgData GetChallengeMissionCfgData()
        {
            return GetTextCfg<ChallengeMissionCfgData>();
        }

        public static RankCompetitionActCfgData GetRankCompetitionActCfgData()
        {
            return GetTextCfg<RankCompetitionActCfgData>();
        }

        public static AnniversaryManualCfgData GetAnniversaryManualCfgData()
        {
            return GetTextCfg<AnniversaryManualCfgData>();
        }

        public static AnniversaryPartyCfgData GetAnniversaryPartyCfgData()
        {
            return GetTextCfg<AnniversaryPartyCfgData>();
        }
        public static AnniversaryRankCfgData GetAnniversaryRankCfgData()
        {
            return GetTextCfg<AnniversaryRankCfgData>();
        }
        public static AnniversaryEventCfgData GetAnniversaryEventCfgData()
        {
            return GetTextCfg<AnniversaryEventCfgData>();
        }

        public static EggPlaneCfgData GetEggPlaneCfgData()
        {
            return GetTextCfg<EggPlaneCfgData>();
        }

        public static VoucherCfgData GetVoucherCfgData()
        {
            return GetTextCfg<VoucherCfgData>();
        }

        public static AirbaseFacilityCfgData GetAirbaseFacilityCfgData()
        {
            return GetTextCfg<AirbaseFacilityCfgData>();
        }

        public static AirbaseBuffCfgData GetAirbaseBuffCfgData()
        {
            return GetTextCfg<AirbaseBuffCfgData>();
        }

        public static AirbaseSeasonTechCfgData GetAirbaseSeasonTechCfgData()
        {
            return GetTextCfg<AirbaseSeasonTechCfgData>();
        }

        /// <summary>
        /// Returns MapCfgData; the getter name differs from the type name, so look for MapCfgData
        /// when checking which file is read.
        /// </summary>
        public static MapCfgData GetMapCloudCfgData()
        {
            return GetTextCfg<MapCfgData>();
        }

        public static AirBaseSeasonStageRewardCfgData GetAirBaseSeasonStageRewardCfgData()
        {
            return GetTextCfg<AirBaseSeasonStageRewardCfgData>();
        }
        
        public static AirBaseSeasonRankRewardCfgData GetAirBaseSeasonRankRewardCfgData()
        {
            return GetTextCfg<AirBaseSeasonRankRewardCfgData>();
        }

        public static AirbaseAICfgData GetAirbaseAICfgData()
        {
            return GetTextCfg<AirbaseAICfgData>();
        }

        public static AirbaseFacilitySlotCfgData GetAirbaseFacilitySlotCfgData()
        {
            return GetTextCfg<AirbaseFacilitySlotCfgData>();
        }

        public static ThemedEventCfgData GetThemedEventCfgData()
        {
            return GetTextCfg<ThemedEventCfgData>();
        }

        public static TeamRankRewardCfgData GetTeamRankRewardCfgData()
        {
            return GetTextCfg<TeamRankRewardCfgData>();
        }

        public static ChristmasActCfgData GetChristmasActCfgData()
        {
            return GetTextCfg<ChristmasActCfgData>();
        }

        public static SpringFestActCfgData GetSpringFestActCfgData()
        {
            return GetTextCfg<SpringFestActCfgData>();
        }

        public static WeeklyBountyCfgData GetWeeklyBountyCfgData()
        {
            return GetTextCfg<WeeklyBountyCfgData>();
        }

        public static SeasonGiftCfgData GetSeasonGiftCfgData()
        {
            return GetTextCfg<SeasonGiftCfgData>();
        }

        public static TaskJumpCfgData GetTaskJumpCfgData()
        {
            return GetTextCfg<TaskJumpCfgData>();
        }

        public static AirbaseExchangeCfgData GetAirbaseExchangeCfgData()
        {
            return GetTextCfg<AirbaseExchangeCfgData>();
        }
        
        public static FunctionUnlockCfgData GetFunctionUnlockCfgData()
        {
            return GetTextCfg<FunctionUnlockCfgData>();
        }

        public static HonorStoreCfgData GetHonorStoreCfgData()
        {
            return GetTextCfg<HonorStoreCfgData>();
        }

        public static NewFundationCfgData GetNewFundationCfgData()
        {
            return GetTextCfg<NewFundationCfgData>();
        }

        public static BattlePassCfgData GetBattlePassCfgData()
        {
            return GetTextCfg<BattlePassCfgData>();
        }

        public static SeasonLotteryCfgData GetSeasonLotteryCfgData()
        {
            return GetTextCfg<SeasonLotteryCfgData>();
        }

        /// <summary>
        /// The last typed getter; the two methods below are the targets wired up by the static
        /// constructor.
        /// </summary>
        public static CustomGiftCfgData GetCustomGiftCfgData()
        {
            return GetTextCfg<CustomGiftCfgData>();
        }
        
        /// <summary>
        /// Divides exChangeCnt by a per-resource rate from MiscCfgData and rounds up with
        /// Mathf.CeilToInt. With a floating-point rate, exChangeCnt 25 and DM_Gold 10 give 2.5,
        /// which rounds up to 3.
        /// </summary>
        public static int GetDiamond2ExchangeRes(string resId, int exChangeCnt)
        {
            // C# string switch compares by exact value, so matching is case-sensitive. A null
            // resId matches no case and falls through to the return of 0.
            switch (resId)
            {
                case "diamond":
                    // "diamond" returns the count unchanged, without reading MiscCfgData.
                    return exChangeCnt;
                case "gold":
                    return Mathf.CeilToInt(exChangeCnt / GetMiscCfgData().DM_Gold);
                case "A1":
                    return Mathf.CeilToInt(exChangeCnt / GetMiscCfgData().DM_A1);
                case "A2":
                    return Mathf.CeilToInt(exChangeCnt / GetMiscCfgData().DM_A2);
                case "A3":
                    return Mathf.CeilToInt(exChangeCnt / GetMiscCfgData().DM_A3);
                case "B1":
                    return Mathf.CeilToInt(exChangeCnt / GetMiscCfgData().DM_B1);
                case "B2":
                    return Mathf.CeilToInt(exChangeCnt / GetMiscCfgData().DM_B2);
                case "B3":
                    return Mathf.CeilToInt(exChangeCnt / GetMiscCfgData().DM_B3);
                case "C1":
                    return Mathf.CeilToInt(exChangeCnt / GetMiscCfgData().DM_C1);
                case "C2":
                    return Mathf.CeilToInt(exChangeCnt / GetMiscCfgData().DM_C2);
                case "C3":
                    return Mathf.CeilToInt(exChangeCnt / GetMiscCfgData().DM_C3);
                case "D1":
                    return Mathf.CeilToInt(exChangeCnt / GetMiscCfgData().DM_D1);
                case "D2":
                    return Mathf.CeilToInt(exChangeCnt / GetMiscCfgData().DM_D2);
                case "D3":
                    return Mathf.CeilToInt(exChangeCnt / GetMiscCfgData().DM_D3);
                case "T1":
                    return Mathf.CeilToInt(exChangeCnt / GetMiscCfgData().DM_T1);
                case "moneyT":
                    // "moneyT" is the one case whose key differs from its field name; it reads
                    // DM_TeamMoney.
                    return Mathf.CeilToInt(exChangeCnt / GetMiscCfgData().DM_TeamMoney);
                case "JS":
                    return Mathf.CeilToInt(exChangeCnt / GetMiscCfgData().DM_JS);
                case "GC":
                    return Mathf.CeilToInt(exChangeCnt / GetMiscCfgData().DM_GC);
                case "SY":
                    return Mathf.CeilToInt(exChangeCnt / GetMiscCfgData().DM_SY);
            }

            // Any resource id not listed above, including null or an empty string, gives 0.
            return 0;
        }

        /// <summary>
        /// Two-step lookup through the same cached PlaneCodeMgr: first the plane code is turned
        /// into a plane name, then the name is used to get the shadow texture string.
        /// </summary>
        public static string GetPlaneShadowTexture(string planeCode)
        {
            var planeName = GetPlaneCodeMgr().GetPlaneName(planeCode);
            // The texture is looked up by the name from the previous step, not by planeCode. So
            // both lookups must succeed for a code to resolve.
            return GetPlaneCodeMgr().GetPlaneShadowTexture(planeName);
        }
    }
}
