namespace Dravinix
{
    /// <summary>
    /// Values are grouped in blocks of 0, 100, 200 and 300; keep explicit numbers so existing ids
    /// never move.
    /// </summary>
    public enum ActivityType
    {
        ChristmasAct = 0, // 圣诞
        SpringFestAct = 1, // 春节
        WeeklyBounty = 2, // 悬赏礼包
        SeasonGift = 3, // 赛季礼包
        ThemedEvent = 4, //主题活动页
        Anniversary8 = 5,   //8周年活动
        NewPlaneLottery = 6, // 新机型上线活动
        EggPlane = 7,   //彩蛋活动
        CNNewYearDouble = 8,   //国服新春豪礼
        SeasonManual = 9,   // 赛季手册
        SeasonLottery = 10, // 赛季抽奖
        RankCompetition = 11,   // 排位赛季
        ChallengeMission = 12,  // 挑战任务
        RegisterReward = 100,   // 注册有礼
        Fundation = 101,   //铁桶基金
        NewbiePlane = 102,   //新人机编
        Overview = 200,   // 活动总览
        FestivalLogin = 201,   //节日登陆
        RechargeSign = 202,   //充值签到
        DailyFight = 203,   //每日战斗
        SumFight = 204,   //累计战斗
        BattleDropReward = 205,    //战斗掉落奖励
        BigFight = 206,   //决战狂飙
        DailyCharge = 207,   //每日充值
        SumCharge = 208,   //累计充值
        AnyCharge = 209,   //任意充值
        TreasureSign = 210,   //宝箱签到
        EquipLottery = 211,   //装备抽奖
        DailyConsume = 212,   //每日消费
        SumConsume = 213,   //累计消费
        FestivalShare = 214,   //节日分享
        FestivalExchange = 215,   //节日兑换
        Voucher = 216,   //代金券
        CustomGift = 217,   //自选礼包
        SignReward = 300, //每日签到
        PilotLeague = 301,   //飞行员联盟
        VGRecommendTK2 = 302,   //游戏推荐 001 坦克2
        VGRecommendRTS = 303,   //游戏推荐 002 RTS
        DailyPeriod = 304,  // 每日限时活动
        DailyShare = 305, // 每日分享有礼
        WeekendGratia = 306, // 周末福利
        GiftCode = 307, // 兑换码
        NewFundation = 308,   //基金活动
        BattlePass1 = 309,   //通行证
        BattlePass2 = 310,   //通行证
        BattlePass3 = 311,   //通行证
    }
}
