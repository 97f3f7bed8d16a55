/*
 * Answers whether game features are unlocked for the current player. Most checks compare the
 * profile level with a threshold that is read again from the misc config on every call, so a
 * changed config value applies on the next check. A few checks compare the value from
 * GetMaxMedalInHistory instead of the level. World chat also requires the account to be old
 * enough. The properties expose the raw thresholds, and the Is methods perform the comparisons.
 */
using System;
using Dravinix.Base.EF5;

namespace Dravinix
{
    public static class GameFuncMgr
    {
        // 名称改变
        public static int ChangeNameLimit => CfgDataCollection.GetMiscCfgData().UnlockChangeNameLimit;

        /// 解锁的等级需求
        /// 地图系统（商店）
        public static int ShopLimit => CfgDataCollection.GetMiscCfgData().UnlockShopLimit;

        // 研究
        public static int LabLimit => CfgDataCollection.GetMiscCfgData().UnlockLabLimit;

        // 1v1
        public static int Pvp1Limit => CfgDataCollection.GetMiscCfgData().Unlock1v1;

        // 2v2
        public static int Pvp2Limit => CfgDataCollection.GetMiscCfgData().Unlock2v2;

        // 4v4
        public static int Pvp4Limit => CfgDataCollection.GetMiscCfgData().Unlock4v4;

        // 战队
        public static int TeamLimit => CfgDataCollection.GetMiscCfgData().UnlockSocialLimit;

        // 集团军
        public static int GroupLimit => CfgDataCollection.GetMiscCfgData().UnlockGroupLimit;

        // 领土
        public static int TerritoryLimit => CfgDataCollection.GetMiscCfgData().UnlockTerritoryLimit;
        
        // 每日任务
        public static int DailyTaskLimit => CfgDataCollection.GetMiscCfgData().UnlockDailyTaskLimit;

        // 社交关系- 好友申请
        public static int UnlockFriendLimit => CfgDataCollection.GetMiscCfgData().UnlockFriendLimit;

        // 赛季 排位赛
        public static int  SeasonManualLimit =>  CfgDataCollection.GetMiscCfgData().SeasonManualLimit;

        // 蓝图道具
        public static int BlueprintPropLimit => CfgDataCollection.GetMiscCfgData().UnlockBlueprintPropLv;

        // 无尽模式
        public static int UnlockInfiniteBattleLimit => CfgDataCollection.GetMiscCfgData().UnlockInfiniteBattleLimit;

        // 研究所原型
        public static int UnlockPrototypeLimit => CfgDataCollection.GetMiscCfgData().UnlockPrototypeLimit;

        // 机场
        public static int AirbaseLimit => CfgDataCollection.GetMiscCfgData().AirBaseLimit;

        public static bool IsPvp1Opened()
        {
            // The comparison is inclusive: with a threshold of 10, level 10 is unlocked and level
            // 9 is not. The other level checks follow the same pattern.
            return Singleton<UserProfile>.Inst.Level >= Pvp1Limit;
        }

        public static bool IsPvp2Opened()
        {
            return Singleton<UserProfile>.Inst.Level >= Pvp2Limit;
        }

        public static bool IsPvp4Opened()
        {
            return Singleton<UserProfile>.Inst.Level >= Pvp4Limit;
        }
        public static bool IsShopOpened()
        {
            return Singleton<UserProfile>.Inst.Level >= ShopLimit;
        }
        public static bool IsLabOpened()
        {
            return Singleton<UserProfile>.Inst.Level >= LabLimit;
        }
        
        public static bool IsTeamOpened()
        {
            return Singleton<UserProfile>.Inst.Level >= TeamLimit;
        }
        
        public static bool IsGroupOpened()
        {
            return Singleton<UserProfile>.Inst.Level >= GroupLimit;
        }
        
        public static bool IsPrototypeOpened()
        {
            // The prototype gate uses the player level, not medals.
            return Singleton<UserProfile>.Inst.Level >= UnlockPrototypeLimit;
        }

        public static bool IsChangeNameOpened()
        {
            return Singleton<UserProfile>.Inst.Level >= ChangeNameLimit;
        }

        public static bool IsDailyTaskOpend()
        {
            return Singleton<UserProfile>.Inst.Level >= DailyTaskLimit;
        }
        
        //好友申请
        public static bool IsFriendOpen()
        {
            return Singleton<UserProfile>.Inst.Level >= UnlockFriendLimit;
        }

        public static bool IsTerritoryModeOpen()
        {
            return Singleton<UserProfile>.Inst.Level >= TerritoryLimit;
        }
        /// <summary>
        /// IsUnlockDrGhost reads this same config threshold directly instead of going through this
        /// property.
        /// </summary>
        public static int UnlockDrGhostLev => CfgDataCollection.GetMiscCfgData().UnlockDrGhost;
        
        // 世界聊天
        public static int WorldChatLev => CfgDataCollection.GetMiscCfgData().WorldChatLev;

        public static bool IsWorldChatLevelUnlock
        {
            // Inclusive: a level equal to WorldChatLev already passes this half of the gate.
            get { return Singleton<UserProfile>.Inst.Level >= WorldChatLev; }
        }

        public static bool IsWorldChatRegisterTimeUnlock
        {
            get
            {
                // Account age in seconds is server time now minus the parsed creation time. For
                // example, an account created three hours ago gives 10800, which is compared
                // inclusively with the configured seconds. DateTime.Parse throws if CreateAt is
                // null or not a parseable date.
                return (MonoSingleton<TimeManager>.Inst.ServerNowTime -
                        DateTime.Parse(Singleton<UserProfile>.Inst.CreateAt)).TotalSeconds >= CfgDataCollection
                           .GetMiscCfgData().WorldChatRegisterTime;
            }
        }

        public static bool IsWorldChatUnlock
        {
            // Both conditions must hold. The level check runs first, so the date parse is skipped
            // whenever the level is too low.
            get { return IsWorldChatLevelUnlock && IsWorldChatRegisterTimeUnlock; }
        }

        public static bool IsInfiniteBattleOpen()
        {
            return Singleton<UserProfile>.Inst.Level >= UnlockInfiniteBattleLimit;
        }

        /// <summary>
        ///  根据难度判断等级解锁
        /// </summary>
        public static int ChallengeLev(ActMode mode)
        {
            // Maps each challenge difficulty to its own unlock level. Any mode other than the four
            // listed falls back to the C threshold.
            var cfg = CfgDataCollection.GetMiscCfgData();
            switch (mode)
            {
                case ActMode.C_2v2: return cfg.UnlockActC;
                case ActMode.B_2v2: return cfg.UnlockActB;
                case ActMode.A_2v2: return cfg.UnlockActA;
                case ActMode.S_2v2: return cfg.UnlockActS;
                default: return cfg.UnlockActC;
            }
        }
        
        /// <summary>
        /// 是否解锁了珂尔萨托荣耀值
        /// </summary>
        public static bool IsUnlockColSato()
        {
            int unlockMedal = CfgDataCollection.GetMiscCfgData().UnlockColSato;
            // Compares the value from GetMaxMedalInHistory, not the player level, against the
            // configured threshold; with a threshold of 5, a value of 5 unlocks.
            return ProfileMgr.MedalProfile.GetMaxMedalInHistory() >= unlockMedal;
        }
        
        
        /// <summary>
        /// 是否解锁了宗谷上将和华野上将
        /// </summary>
        public static bool IsUnlockLtGenVictor()
        {
            int unlockMedal = CfgDataCollection.GetMiscCfgData().UnlockLtGenVictor;
            // Same medal comparison as IsUnlockColSato, against its own threshold.
            return ProfileMgr.MedalProfile.GetMaxMedalInHistory() >= unlockMedal;
        }
        
        /// <summary>
        /// 是否解锁了比尔
        /// </summary>
        public static bool IsUnlockDrGhost()
        {
            // Gives the same result as comparing the level with UnlockDrGhostLev.
            int lvl = Singleton<UserProfile>.Inst.Level;
            int unlockLvl = CfgDataCollection.GetMiscCfgData().UnlockDrGhost;
            return lvl >= unlockLvl;
        }
        
        
        /// <summary>
        /// 是否解锁了限时活动
        /// </summary>
        public static bool IsUnlockLimitedTimeAct()
        {
            int unlockMedal = CfgDataCollection.GetMiscCfgData().UnlockLimitedTimeAct;
            // Same medal-based gate as the two methods above, with the limited-time threshold.
            return ProfileMgr.MedalProfile.GetMaxMedalInHistory() >= unlockMedal;
        }

        public static bool IsUnlockCommonPayActivity(ActMode mode)
        {
            int lvl = Singleton<UserProfile>.Inst.Level;
            // The required level depends on the difficulty through ChallengeLev; for example,
            // B_2v2 needs UnlockActB, and an unlisted mode needs UnlockActC.
            int unlockLvl = ChallengeLev(mode);
            return lvl >= unlockLvl;
        }

        public static bool IsSeasonManualUnlock()
        {
            return Singleton<UserProfile>.Inst.Level >= SeasonManualLimit;
        }
        public static bool IsBombWeaponUnlock()
        {
            // Unlike most checks here, this threshold has no matching property and is read inline.
            return Singleton<UserProfile>.Inst.Level >= CfgDataCollection.GetMiscCfgData().BombWeaponLimit;
        }
        

        public static bool IsBlueprintPropUnlock()
        {
            return Singleton<UserProfile>.Inst.Level >= BlueprintPropLimit;
        }
        
        // 机场是否解锁
        public static bool IsAirbaseUnlock()
        {
            // Delegates to the overload, passing the current profile level.
            return IsAirbaseUnlock(Singleton<UserProfile>.Inst.Level);
        }
        
        public static bool IsAirbaseUnlock(int level)
        {
            // With AirbaseLimit 15, level 14 returns false and level 15 returns true.
            return level >= AirbaseLimit;
        }
        
        public static bool IsChampionsLeagueUnlock(int level)
        {
            // Takes the level as an argument instead of reading the profile.
            return level >= CfgDataCollection.GetMiscCfgData().ChampionsLeagueLevelLimit;
        }
    }
}
