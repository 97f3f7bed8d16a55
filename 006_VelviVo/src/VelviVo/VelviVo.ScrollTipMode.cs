namespace VelviVo
{
    public enum ScrollTipMode
    {
        /// <summary>
        /// None is 0 and means no marquee resource, so the lower frame does not resize.
        /// </summary>
        None = 0, // 没有跑马灯资源，不导致 下框体急放大抖动以及玩家容易误触
        SeasonManual = 1,   // 赛季手册
        Sign = 2,   // 签到活动
        Anniversary = 3,    // 8周年活动
        RankCompetition = 4,    // 排名赛季活动
        Newbie = 5, // 新手礼包
        OptionalGift = 6, // 自选礼包
        TriggerResearchGift = 7, // 触发式研究院礼包（升级、解锁）
        /// <summary>
        /// Values are explicit from 0 to 18; new modes take the next free number and never reuse
        /// one.
        /// </summary>
        FestivalPlane = 8,  //圣诞NewPlaneLottery子活动
        Challenge = 9,      // 每日挑战
        NewbieEquip = 10, // 新手礼包
        Equip = 11, // 自选礼包
        DravinixGameRecommend = 12, // 推荐游戏
        NewPlaneLottery = 13,   // 新品抽奖
        EggPlane = 14,   //彩蛋机的子活动
        ThemedEvent = 15,  // 主题活动页
        ChristmasAct = 16,  //圣诞活动
        SpringFestAct = 17, //春节活动
        DravinixGameRecommendRTS = 18, // 推荐游戏RTS
    }
}
