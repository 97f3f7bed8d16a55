using UnityEngine;

namespace Dravinix
{
    public enum RankingType
    {
        RANKING_TERRITORY,
        // Named by the game's files; not listed above.
        BattleComPower = 1,
        Endurance = 2,
        Territory = 3,
    }

    public enum TerritoryType
    {
        Core,
        Periphery,
        New,
        // Named by the game's files; not listed above.
        FrontierLine = 3,
        NewSeason = 4,
        NewTerritory = 5,
        Peripheral = 6,
    }

    public enum ChampionsLeagueCompetitionType
    {
        Null,
        Finalization,
        GroupCompetition,
        FinalsCompetition,
        EarlyTime2GroupCompetition,
        EarlyTime2FinalsCompetition,
        // Named by the game's files; not listed above.
        Promotion = 6,
        Quarterfinals = 7,
        RoundOf16 = 8,
        RoundOf32 = 9,
        Semifinal = 10,
    }
    /// <summary>
    /// Lowercase member names are kept as they stand; none is last, so t1 and t2 hold 0 and 1.
    /// </summary>
    public  enum WeaponDiscountType
    {
        t1,
        t2,
        none,
        // Named by the game's files; not listed above.
        FixAmount = 3,
        Rate = 4,
    }

    /// <summary>
    /// Values are explicit and have gaps, so numbers matter more than order; new members need an
    /// unused number.
    /// </summary>
    public enum MapBuildingType
    {
        Empty = 0,//没有任何内容
        Normal = 2,//普通关卡
        Boss = 3,//精英关卡

        DrGhost = 53,//虚空突袭
        ColSato = 54,//时间装置
        LtGenVictor = 55,
        CommonPayActivity = 56,
        LimitedTimeActivity = 57,
        Airbase = 58,//空军基地
        AirbaseEnemy = 59,// 空军巡逻
        InfiniteBattle = 80,//无限模式
        // Named by the game's files; not listed above.
        AirBase = Airbase,
        BossLevel = Boss,
        InfiniteMap = 82,
        LtGeneralVictor = 83,
        MBT_BOSS = 84,
        MBT_NFTZB = 85,
        Mission = Normal,
        NormalLevel = Normal,
        NormalMap1 = 88,
        NormalMap2 = 89,
        NormalMap3 = 90,
        NormalMap4 = 91,
        NormalMap5 = 92,
        PVPEnemyAirbase = 93,
    }
    /// <summary>
    /// Members count up from DailyTask = 1, so inserting or reordering shifts every later value.
    /// </summary>
    public enum FunctionUnlockType
    {
        DailyTask = 1,
        Chat_Team,
        Chat_Friend,
        Breakthrough,
        PVP4V4,
        Chat_Group,
        Chat,
        ClassChallengeC,
        SeasonManual,
        ClassChallengeB,
        Equipment,
        Infinite,
        ClassChallengeA,
        WorldWar,
        ClassChallengeS,
        Champions,
        WeaponPremium,
        MapAirBase,
        Weapon,
        MapSatto,
        MapViktor,
        MapChallenge,
        WeaponAir,
        // Named by the game's files; not listed above.
        AreaBall = 24,
        AreaPlaneModify = 25,
        AreaWarBerryAward = 26,
        AreaWarFriend = 27,
        AreaWarLeaveAward = 28,
        AreaWarLeaveRank = 29,
        AreaWarOpen = 30,
        AreaWarWeeklyBoss = 31,
        SuperTeamFight = 58,
        BluePrint = 33,
        BoxButton = 34,
        ColSato = 35,
        D_ColSato = 36,
        DravinixMilitaryChat = 37,
        Expedition = 38,
        TokenShop = 61,
        FightButton = 40,
        ForwardBase = 41,
        FriendButton = 42,
        GameEtcSetting = 43,
        GateOfStars = 44,
        ICC = 45,
        IsotopeFall = 46,
        League = 47,
        LoyaltyMedal = 48,
        NoTimeLimit = 49,
        PartyLeaveMsg = 50,
        PlayArea = 51,
        SR = 52,
        SendHeart = 53,
        SpoilTales = 54,
        StarEclipse = 55,
        SuperTeamAward = 56,
        SuperTeamBoss = 57,
        Backyard = 32,
        SuperTeamOpen = 59,
        TheCrucible = 60,
        FigaroChallengeBoss = 39,
        TrailOfGhosts = 62,
        VauchDock = 63,
        WORLD_WAR = WorldWar,
        WeaponBackTab = 64,
        WeaponFriend = 65,
    }

    /// <summary>
    /// Quality rises in declared order C, B, A, S, with C as 0.
    /// </summary>
    public enum PlaneCharQuality
    {
        C, B, A, S,
        // Named by the game's files; not listed above.
        Gold = 5,
        Rare = 7,
        SSS = 8,
    }

    /// <summary>
    /// None = 99 sits outside the running 1 to 5 range so new types can be added before it.
    /// </summary>
    public enum PlaneCharType
    {
        Maneuver = 1,
        Existence,
        Attack,
        ToGround,
        Command,
        None = 99,
        // Named by the game's files; not listed above.
        GetDown = 100,
        Suevival = 101,
    }

    public enum PlaneCharUseMode
    {
        /// <summary>
        /// Offine is spelled as it stands; values run 1 to 4.
        /// </summary>
        Full = 1, Offine, Online,AirBase,
        // Named by the game's files; not listed above.
        Active = 5,
        TwoActive = 6,
    }

    public enum PlaneCharDispType
    {
        /// <summary>
        /// Always and Trigger share value 1, so they cannot be told apart after a cast;
        /// TriggerEndByTime follows as 2 and 3 is unused.
        /// </summary>
        Always = 1, Trigger = 1, TriggerEndByTime, SelfAlways_TeamTrigger = 4,
        // Named by the game's files; not listed above.
        Circle = 5,
        Other = 6,
        Replaceble = 7,
        Stay = 8,
    }

    public enum InviteTaskType
    {
        Invite,
        Level,
        Plane,
        Rank,
        // Named by the game's files; not listed above.
        AccumulatedRankPointInc = 4,
        InviteFriend = 5,
        PlaneCnt = 6,
        UserLevelup = 7,
    }

    public enum PlaneScoreType
    {
        All, Missile, Cannon, Agility, Mobility, Defense, Electron,
        None = All, ToUser = All, PerformanceOnly = All // overall score, as callers name it
    }

    public enum PlaneAvailableLimit
    {
        unlock, push, gift, time, activity, convert,
        // Named by the game's files; not listed above.
        Campaign = 6,
        DateRange = 7,
        EggPlane = 8,
        Embedded = 9,
        Event = 10,
        LimitTimeAndCount = 11,
        None = 12,
        PeakLimit = 13,
        Permanent = 14,
        Relic = 15,
        Renew = 16,
        none = 17,
    }

    public enum PilotAcademyType
    {
        Checkpoint,
        Task,
        Consumption,
        Benefits,
        // Named by the game's files; not listed above.
        Exchange = Consumption,
        Max = 5,
        OtherBonus = Benefits,
        Ship = 7,
        Weapon = 8,
    }

    /// <summary>
    /// Member names are the rank names themselves; None = 0 is the unranked state and rank order
    /// follows the numbers 1 to 7.
    /// </summary>
    public enum AirBaseSeasonBigLevel
    {
        None = 0,
        黑铁 = 1,
        青铜 = 2,
        白银 = 3,
        黄金 = 4,
        铂金 = 5,
        钻石 = 6,
        王牌 = 7,
        // Named by the game's files; not listed above.
        Ace = 8,
        Captain = 9,
        Colonel = 10,
        Instructor = 11,
        Major = 12,
        NewBie = 13,
        Team = 14,
        Wing = 15,
    }

    /// <summary>
    /// Buff ids are explicit config numbers; 1025 to 1027 are unused and 1099, 1100 stand apart as
    /// special types.
    /// </summary>
    public enum AirBaseBuffType
    {
        None = 0,
        AntiAirMissileDmgAdd = 1001,//空空制导飞弹伤害增加百分比
        AntiAirMissileHpAdd = 1002,//空空制导飞弹耐久增加百分比
        AntiAirMissileTraceAdd = 1003,//空空制导飞弹追踪力增加百分比
        AntiAirGunDmgAdd = 1004,//防空枪伤害增加百分比
        AntiAirGunHpAdd = 1005,//防空枪耐久增加百分比
        AntiAirGunDistanceSqrAdd = 1006,//防空枪搜索范围增加百分比
        AttackPlaneMissileDmgAdd = 1007,//攻击眼机1飞导弹伤害（导弹伤害）增加值
        AttackPlaneCannonDmgAdd = 1008,//攻击眼机2双联装火炮伤害增加值
        AttackPlaneBombDmgAdd = 1009,//攻击眼机3轰炸类武器伤害增加值
        AttackPlaneHpAdd = 1010,//攻击眼机4生命值增加值
        AttackPlaneMDmgRdcAdd = 1011,//攻击眼机5导弹伤害减免增加值
        AttackPlaneCDmgRdcAdd = 1012,//攻击眼机6机炮伤害减免增加值
        AttackPlaneAgilityAdd = 1013,//攻击眼机7机动性增加值
        AttackPlaneSpeedAdd = 1014,//攻击眼机8移速增加值
        AttackPlaneMLockRngAdd = 1015,//攻击眼机9导弹攻击范围增加值
        AttackPlaneInterferMTraceAbilityAdd = 1016,//爬升阶段减少目标攻击眼机导弹追踪力
        //以下为小兵攻击眼机技能与上述技能不共存
        AttackPlaneMissileDmgSub = 1017,//攻击眼机1飞导弹伤害（导弹伤害）减少值
        AttackPlaneCannonDmgSub = 1018,//攻击眼机2双联装火炮伤害减少值
        AttackPlaneBombDmgSub = 1019,//攻击眼机3轰炸类武器伤害减少值
        AttackPlaneHpSub = 1020,//攻击眼机4生命值减少值
        AttackPlaneMDmgRdcSub = 1021,//攻击眼机5导弹伤害减免减少值
        AttackPlaneCDmgRdcSub = 1022,//攻击眼机6机炮伤害减免减少值
        AttackPlaneAgilitySub = 1023,//攻击眼机7机动性减少值
        AttackPlaneSpeedSub = 1024,//攻击眼机8移速减少值
        AttackPlaneBombReloadSpeedAdd = 1028,//轰炸机轰炸CD减少值
        //特殊类型
        SubTotalAgility = 1099,//机动减少
        SubTotalSpeed = 1100,//速度减少
        // Named by the game's files; not listed above.
        StructureAdd = 1101,
        StructureSpAdd = 1102,
    }

    /// <summary>
    /// 基地内技术类型
    /// </summary>
    public enum AirbaseTechNodeType
    {
        Facility = 1, //设施
        Buff = 2, //固定Buff
        OptionalBuff = 3, //可选择Buff
        // Named by the game's files; not listed above.
        BuildOption = 4,
        UnlockBuff = 5,
    }

    public enum FacilityAttrType
    {
        Hp = 0, //耐久
        Damage = 1, //伤害
        WeaponTraceAbility = 2, //追踪力
        WeaponLockRng = 3, //锁定范围
    }
}
