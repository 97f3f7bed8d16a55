/*
 * Holds the airbase's shared settings and rule checks as static members. It covers challenge
 * limits, the two-way mapping between weapon store slots and weapon types, and rank and
 * season-level gates for challenges. It also counts the facilities that can currently be built or
 * rebuilt, and checks for newly unlocked facilities that are still unbuilt. The counting and
 * unlock checks read live state from ProfileMgr and configuration from CfgDataCollection at each
 * call, so they reflect whatever the profile holds at that moment.
 */
using System.Collections.Generic;

namespace Dravinix
{
    public static class AirbaseUtils
    {
        public static bool AttackFromLeft { get; set; }
        /// <summary>
        /// 是否禁用军演挑战
        /// </summary>
        public static bool DisableChallengeEntry = false;

        /// <summary>
        /// 战机需求数量（通常是3）
        /// </summary>
        public static readonly int AttackPlaneCount = 3;

        /// <summary>
        /// 武器需求数量（通常是3）
        /// </summary>
        public static readonly int AttackWeaponCount = 3;


        /// <summary>
        /// 挑战有效期（秒）
        /// </summary>
        public static readonly int ChallengerExpiredTime = 1 * 24 * 3600;

        /// <summary>
        /// 每天可以挑战的次数
        /// </summary>
        public static readonly int ChallengeTimesDaily = 3;

        /// <summary>
        /// 每天可被挑战的次数
        /// </summary>
        public static readonly int BeChallengedTimesDaily = 3;

        /// <summary>
        /// 从武器库位置到设施类型的转换
        /// </summary>
        /// <param name="slot"></param>
        /// <returns></returns>
        public static WeaponType GetRequiredWeaponType(int slot)
        {
            // This is the inverse of GetWeaponStoreSlot for slots 0–2; any other slot gives None.
            if (slot == 0) return WeaponType.LongRange;
            if (slot == 1) return WeaponType.Laser;
            if (slot == 2) return WeaponType.SuperCannon;

            return WeaponType.None;
        }

        /// <summary>
        /// 从设施类型到武器库位置的转换
        /// </summary>
        /// <param name="wType"></param>
        /// <returns></returns>
        public static int GetWeaponStoreSlot(WeaponType wType)
        {
            // Types other than the three weapons, including None, map to -1.
            switch (wType)
            {
                case WeaponType.LongRange:
                    return 0;
                case WeaponType.Laser:
                    return 1;
                case WeaponType.SuperCannon:
                    return 2;
                default:
                    return -1;
            }
        }
        public static int GetCanBuildFacilityCount(bool isDefense)
        {
            Dictionary<int, AirbaseFacilityData> profileBasicData = ProfileMgr.AirbaseProfile.Facility;
            AirbaseFacilityCfgData cfgData = CfgDataCollection.GetAirbaseFacilityCfgData();
            if (isDefense)
            {
                return GetCanBuildFacilityCount(profileBasicData, cfgData.DefenseFacilityIdList, cfgData, true);
            }

            return GetCanBuildFacilityCount(profileBasicData, cfgData.BasicFacilityIdList, cfgData, false);
        }

        public static bool HasUnlockedFacilityNewly(int index)
        {
            AirbaseFacilityCfgData cfgData = CfgDataCollection.GetAirbaseFacilityCfgData();
            // Index 1 selects the defense list; any other value selects the basic list.
            HashSet<int> cfgIds = index == 1 ? cfgData.DefenseFacilityIdList : cfgData.BasicFacilityIdList;

            // 检测是否有新解锁但未建造的设施
            int centerLevel = ProfileMgr.AirbaseProfile.CenterLevel;
            int seasonId = ProfileMgr.AirbaseSeasonProfile.ServerSeasonId;
            AirbaseSeasonTechConfig? seasonTechCfg = CfgDataCollection.GetAirbaseSeasonTechCfgData().GetConfig(seasonId);
            foreach (var cfgId in cfgIds)
            {
                AirbaseFacilityConfig cfg = cfgData.GetConfig(cfgId, 1);
                if (cfg.CenterLevelNeed > 0 && cfg.CenterLevelNeed > centerLevel) continue;
                if (ProfileMgr.AirbaseProfile.AnySameTypeFacilityBuilt(cfgId)) continue; // 已建造过
                if (cfgData.IsSeasonFacility(cfgId))
                {
                    // With no season configuration, hasFacility is null and neither branch runs,
                    // so the facility still reaches the newly-unlocked check. Only an explicit
                    // false skips it.
                    bool? hasFacility = seasonTechCfg?.HasFacility(cfgId); // 当前赛季不包含（null）或不解锁该设施（false）
                    if (hasFacility == false) continue;
                    if (hasFacility == true)
                    {
                        AirbaseTechNodeConfig buildRelevantTech = seasonTechCfg.GetBuildRelevantNode(cfgId); // 若需要研发节点最低等级大于0
                        // If there is no relevant tech node, node id 0 is queried. The facility
                        // counts only when the node's level is above 0.
                        if (ProfileMgr.AirbaseProfile.GetNodeLevel(buildRelevantTech?.Id ?? 0) <= 0) continue;
                    }
                }
                // The loop returns at the first facility that passes every filter and is flagged
                // as newly unlocked. An empty id set gives false.
                if (ProfileMgr.LocalUserProfile.IsAirbaseUnlockedNewly(cfgId)) return true;
            }

            return false;
        }

        /// <summary>
        /// 若为可设置属性，默认使用属性值覆盖数量
        /// 若limitCount为默认值[0,∞)则根据槽的数量进行判断
        /// 由于使用属性覆盖数量的设施不会分配到槽位，因此不会引起对应槽数量的异常，因此使用这两种形式处理是可行的
        /// </summary>
        /// <param name="cfgId"></param>
        /// <param name="limitCount"></param>
        /// <param name="maxSlotCnt"></param>
        /// <param name="profileData"></param>
        /// <returns></returns>
        private static bool IsAlreadyBuilt(int cfgId, int limitCount, int maxSlotCnt, Dictionary<int, AirbaseFacilityData> profileData)
        {
            // A limit of 0 or less switches to counting real facilities whose slot group matches
            // this config. The facility counts as full once that count reaches the group's maximum
            // slot count.
            if (limitCount <= 0)
            {
                var slotCfgData = CfgDataCollection.GetAirbaseFacilitySlotCfgData();
                int targetGid = slotCfgData.GetGroupId(cfgId);
                int curCnt = 0;
                foreach (var item in profileData)
                {
                    var data = item.Value;
                    if (!data.IsRealFacility) continue;
                    int gid = slotCfgData.GetGroupId(data.CfgId);
                    if (targetGid == gid)
                    {
                        curCnt++;
                    }
                }
                return curCnt >= maxSlotCnt;
            }

            int sameTypeCount = 0;
            // Each allowed copy is looked up by the data id MakeDataId(cfgId, n), with n running
            // from 1 to limitCount. For example, with limitCount 2, copy 1 alive and copy 2
            // missing, the result is 1 < 2, so false.
            for (int i = 0; i < limitCount; i++)
            {
                int calcDataId = AirbaseFacilityTypeUtils.MakeDataId(cfgId, i + 1);
                if (profileData.TryGetValue(calcDataId, out AirbaseFacilityData data) && data.IsAlive)
                {
                    sameTypeCount++;
                }
            }

            return sameTypeCount >= limitCount;
        }

        private static int GetCanBuildFacilityCount(Dictionary<int, AirbaseFacilityData> profileData, HashSet<int> cfgIds,
            AirbaseFacilityCfgData cfgData, bool isDefense)
        {
            int count = 0;
            var slotCfgData = CfgDataCollection.GetAirbaseFacilitySlotCfgData();
            // 可修复设施的数量计算
            if (isDefense)
            {
                int leftPower = ProfileMgr.AirbaseProfile.LeftPower;
                foreach (var item in profileData)
                {
                    var data = item.Value;
                    // Every rebuild is compared with the full remaining power, not with a running
                    // total.
                    if (data.NeedRebuild && data.Config.CostPower <= leftPower)
                    {
                        count++;
                    }
                }
            }

            AirbaseSeasonTechConfig? seasonTechCfg = CfgDataCollection.GetAirbaseSeasonTechCfgData().GetConfig(ProfileMgr.AirbaseProfile.SeasonId);
            // 可建造设施的数量计算
            int leftCount = ProfileMgr.AirbaseProfile.LeftPower; // 剩余建造力
            int centerLevel = ProfileMgr.AirbaseProfile.CenterLevel;
            foreach (var cfgId in cfgIds)
            {
                // 非赛季设施或当前赛季解锁该设施则有参与数量计算的机会
                if (!cfgData.IsSeasonFacility(cfgId) || (seasonTechCfg != null && seasonTechCfg.HasFacility(cfgId)))
                {
                    int limitCount = cfgData.GetLimitCount(cfgId);
                    int maxSlotCnt = slotCfgData.GetMaxSlotCnt(cfgId);
                    if (IsAlreadyBuilt(cfgId, limitCount, maxSlotCnt, profileData)) continue;


                    AirbaseFacilityConfig config = cfgData.GetConfig(cfgId, 1);
                    if (config.CenterLevelNeed > 0 && centerLevel < config.CenterLevelNeed) continue;
                    if (seasonTechCfg != null && seasonTechCfg.HasFacility(cfgId))
                    {
                        AirbaseTechNodeConfig buildRelevantTech = seasonTechCfg.GetBuildRelevantNode(cfgId); // 若需要研发节点最低等级大于0
                        if (ProfileMgr.AirbaseProfile.GetNodeLevel(buildRelevantTech?.Id ?? 0) <= 0) continue;
                    }
                    // leftCount is never reduced, so each candidate is checked against the whole
                    // remaining power. A cost of 0 or less, or a null UpgradeNeed list, skips that
                    // check.
                    if (config.CostPower > 0 && leftCount < config.CostPower) continue;
                    List<ResCost> uNeed = config.UpgradeNeed;
                    if (uNeed != null && !ResHelper.IsResEnough(uNeed)) continue;

                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// 是否到达赛季等级：初级
        /// </summary>
        /// <returns></returns>
        public static bool IsSeasonLevelCanChallenge()
        {
            int seasonScore = ProfileMgr.AirbaseProfile.SeasonScore;
            AirBaseSeasonRewardCfgItem cfg =
                CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetForwardConfigByScore(seasonScore);
            // A score with no matching config, or a big level below 4 once cast to int, cannot
            // challenge.
            if (cfg == null || (int)cfg.SeasonBigLevel < 4)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 协议确认排名规则
        /// </summary>
        /// <param name="challengerRank"></param>
        /// <param name="beChallengedRank"></param>
        /// <returns></returns>
        public static bool CanChallenge(int challengerRank, int beChallengedRank)
        {
            // Ranks 1–10 may challenge only ranks 1–10. Ranks 11–200 may challenge only strictly
            // better, that is smaller, ranks. Any other rank, including 0, negatives and ranks
            // above 200, may challenge anyone. For example, rank 50 can challenge 3 or 49 but not
            // 50, and rank 5 cannot challenge 11.
            if (challengerRank >= 1 && challengerRank <= 10)
            {
                return beChallengedRank >= 1 && beChallengedRank <= 10;
            }
            else if (challengerRank >= 11 && challengerRank <= 200)
            {
                return beChallengedRank < challengerRank;
            }

            return true;
        }
    }
}
