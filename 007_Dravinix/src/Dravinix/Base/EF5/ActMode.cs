/*
 * Defines the match and activity modes as int values: None is 0 and marks an invalid mode. The
 * named modes use values up to 49, and several spellings of none or normal are aliases that share
 * 0 with None.
 */
namespace Dravinix.Base.EF5
{
    /// <summary>
    /// 战斗模式 采用的1v1 2v2 4v4标准
    /// 库中V代表2个玩家，2则是1队
    /// 换算过自己游戏的“机体数量”后，筛选匹配池中的玩家
    /// 也就是说，自己方用了4台机子，而局域网玩家则显示为 “2v8(卡）”之类的
    /// </summary>
    public enum ActMode
    {
        None = 0, //无效值
        C_2v2 = 1, //配置单机课程时用

        // 常规模式
        B_2v2 = 2,
        A_2v2 = 3,
        S_2v2 = 4,
        // Named by the game's files; not listed above.
        ACTMODE_2v2_1 = 5,
        ACTMODE_2v2_2 = 6,
        ACTMODE_2v2_3 = 7,
        ACTMODE_2v2_SY = 8,
        AIRBASE = 9,
        Act_FreeforAll_30v30_TwoVersusTwo = 10,
        Act_FreeforAll_30v30_TwoVersusTwo_1 = 11,
        Act_FreeforAll_30v30_TwoVersusTwo_2 = 12,
        Act_FreeforAll_30v30_TwoVersusTwo_3 = 13,
        BlitzMode2v2 = 14,
        BuyLifeCard = 15,
        BuyMonthCard = 16,
        CE = 17,
        ChampionshipMode2v2 = 18,
        FirstPay = 19,
        GM_Bomb = 20,
        GM_Buffer = 21,
        GM_Confuse = 22,
        GM_Mine = 23,
        /// <summary>
        /// As an alias of None this takes 0, so no member has 24; likewise 28 and 29 are skipped
        /// beside NONE, Normal and Null, and 45 is skipped beside none and normal.
        /// </summary>
        GM_None = None,
        GiftLevelFund = 25,
        GrandPrixMode2v2 = 26,
        HE = 27,
        NONE = None,
        Normal = None,
        Null = None,
        PVP = 30,
        Play = 31,
        Practise = 32,
        Regular = 33,
        SE = 34,
        SPE = 35,
        SeasonExtra = 36,
        SkyWar = 37,
        Team = 38,
        Territory = 39,
        TerritoryProject = 40,
        Tournament = 41,
        TournamentMode2v2 = 42,
        UNDEF = 43,
        Unknown = 44,
        none = None,
        normal = None,
        签到活动 = 46,
        累计登录活动 = 47,
        超值限时活动 = 48,
        首日登陆活动 = 49,
    }
}
