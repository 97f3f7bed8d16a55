namespace UIMark
{
    /// <summary>
    /// Red-dot badge ids; values are explicit and 167 is unused, so new marks should take a fresh
    /// number rather than reuse or shift one.
    /// </summary>
    public enum ConstMark
    {
        None = 0,

        Rank = 101, // 排行榜
        Store = 102, // 商店
        Social = 103, // 社交
        Fight = 104, // 战斗
        OA = 105, // 办公室
        TaskAndAchievement = 106, // 任务与成就
        Alteration = 107, // 改造
        Map = 108, // 地图
        PersonProfile = 109, // 个人档案
        PlaneCategory = 110, // 飞机分类
        BattleChest = 111,
        WorldMap = 112, // 世界地图
        Pilot = 113, // 飞机驾驶
        FirstCharge = 114, // 首充
        SignIn = 115, // 签到
        GameLevel = 116, // 关卡
        Blueprint = 117, // 蓝图
        Equip = 118, // 装备
        Tech = 119, // 科研
        CreateEquip = 120, // 装备锻造
        InstallEquip = 121, // 装备安装
        DailyTask = 122, // 每日任务
        Achievement = 123, // 成就
        PilotSumBox = 124, // 飞行员奖池Tab
        PilotLeftTab = 125, // 飞行员左侧页签
        PilotTopTab = 126, // 飞行员顶部页签
        TeamPage = 127, // 小队页面
        FriendPage = 128, // 好友页面
        FriendTab = 129,// 好友列表
        FriendApplyTab = 130,// 好友申请
        FriendApplyItem = 131,// 好友审批
        FriendChatTab = 132,// 好友聊天
        FriendChatItem = 133, // 好友聊天记录
        GiftTab = 134,// 礼包
        SeniorTab = 135, // 高级武器租赁
        TeamApply = 136, // 小队申请
        TerritoryRwd = 137, // 领土战残留保证金

        DailyOA = 138,// 每日战况(以前叫战争论坛,后改成每日OA)
        Notice = 139,// 公告
        MapNewActivity = 140, // 活动
        Mail = 141,         // 邮件
        Mail_System = 142,  // 系统邮件
        Mail_Team = 143,    // 团队邮件
        Mail_BattleReport = 144,    // 战报邮件
        Store_Discount = 145,

        TerritoryUnlock = 146,// 领土战解锁
        JoinTerritory = 147,// 加入领土战
        SeasonManual = 148, // 单季页面
        WorldPeriodDeclare = 149,// 玩家页面
        WorldPeriodBattle = 150, // 玩家页面战斗

        FriendSendGold = 151,// 赠送好友金币
        BpPropBtn = 152, // bp道具按钮红点

        EditAvatar = 153,// 头像页
        Setting = 154,// 设置 
        Setting_BindAccount = 155,    //  设置 绑定账号  
        ReturnTask = 156, // 重返天空相关任务        

        /// <summary>
        /// The name lacks the "r" of "Rank"; it refers to rank points, not the leaderboard.
        /// </summary>
        Rank_MedalReward = 157, // 排名积分的奖励领取 (不是排行榜，少加了字母r)
        Setting_Custom = 158, // 设置 游戏操控界面 自定义 
        CommonUserGuide = 159, // 战斗商店引导界面红点
        Privacy = 160, // 隐私管理界面
        Social_TeamGift = 161, // 战队 每日党日赠礼

        Champions_Reward = 162,  //冠英杯 领取冠英分奖励
        Champions_HavStakeReward = 163,  //冠英杯 投注奖励界面
        GameRecommend_HavTK2Reward = 164,  //游戏推荐 鹰眼Ⅱ红点
        GameRecommend_HavEF5Reward = 165,  //游戏推荐 飞狼5

        InfiniteBattle_Entry = 166,

        Alteration_Blueprint = 168,  //蓝图
        Blueprint_AcePlane = 169,  //王牌飞机

        ChampionsTask = 170, //冠英

        RecruitsAct = 171, // 拉新

        AnniversarySquad = 172,
        AnniversaryManual = 173, // 单季页面
        AnniversaryParty = 174, // 周积分
        AnniversaryRank = 175, // 赛季积分
        AnniversaryRankTask = 176, // 赛季积分任务
        AnniversaryManualTask = 177, // 单季任务

        EggPlaneTab = 178, // 一般为主界面 飞鹏和蛋的切换红点
        EggPlaneBattleTab = 179, // 一般为开局界面 飞鹏和蛋的切换红点
        EggPlane = 180,//飞蛋

        MapLog = 181,//地图大事记

        AirbaseTech = 182, // 空军基地科技
        AirbaseSeasonStageReward = 183,
        //各节日活动弹窗进入相关的提示：
        ThemedEvent = 184,

        ThemedEventLogin = 185, // 主题活动－登陆领取Tab
        ThemedEventTask = 186, // 主题活动－任务Tab
        ThemedEventExchange = 187, // 主题活动－兑换Tab

        SelvabexSignRwd = 188, // vivo奖励界面
        AirbaseBuild = 189, // 空军基地建造界面
        Anniversary = 190, // 战队入口主题活动红点

        AirbaseSeasonRankReward = 191,

        ChristmasAct = 192, // 圣诞活动上级类别
        ChristmasActLogin = 193, // 圣诞活动图标
        ChristmasActContribution = 194, // 圣诞活动－投入Tab
        ChristmasActContributionBattleTask = 195, // 圣诞活动战斗任务
        ChristmasActContributionSpecialTask = 196, // 圣诞活动时限任务
        ChristmasActContributionTeamReward = 197, // 圣诞活动战队奖励
        ChristmasActTree = 198, // 圣诞活动－树Tab
        ChristmasActTreeTask = 199, // 圣诞活动－树任务列表
        ChristmasActTreeDailyTask = 200, // 圣诞活动－树每日任务
        ChristmasActTreeAccumulateTask = 201, // 圣诞活动－树积分任务

        ChristmasActExchange = 202, // 圣诞活动－兑换Tab

        SpringFestAct = 203, // 春节活动上级类别
        SpringFestActLogin = 204,   //春节活动图标
        SpringFestActTurntable = 205,   //春节活动－轮盘
        SpringFestActTurntableStep = 206,   //春节活动－轮盘进度
        SpringFestActTurntableTask = 207,   //春节活动－轮盘任务
        SpringFestActFirework = 208,    //春节活动－烟花
        SpringFestActFireworkTask = 209,    //春节活动－烟花任务
        SpringFestActExchange = 210,    //春节活动－兑换

        WeeklyBounty = 211,    //每周悬赏
        SeasonGift = 212, // 赛季专属
        SeasonGiftExchange = 213, // 赛季专属的赛季活动
        ThemedEventTaskTab = 214, // 主题活动－任务Tab

        GameRecommendRTS_HavRTSReward = 215, //游戏推荐 烈炎3
        GameRecommendRTS_HavEF5Reward = 216, //游戏推荐 飞狼5
        NewbieAct =217, // 新人礼包活动

        BattlePassTab = 218, // bp主页特殊红点，在tab页展示
        MilitaryReward = 219, // 军团星级等级领奖
        Champions_HavRankReward = 220,

        SeasonLotteryExchange = 221, // 赛季抽奖的赛季兑换
        NewPlaneLotteryExchange = 222,
        AnniversaryRankExchange = 223, // 赛季积分的兑换

        /// <summary>
        /// Lower priority than similar badges, so its display depends on the configuration of those
        /// higher-priority ones.
        /// </summary>
        TeamChatUnRead = 224, // 战队聊天未读红点 优先级较低，有同类的优先级较高的，需要去那边改这个的配置
        LeaderboardTab = 225, // 排行榜tab红点 优先级较高
        // Named by the game's files; not listed above.
        CheckCommonUserGuideMark = 226,
        CheckFirstRewardPageRed = 227,
        CheckPrivacyMark = 228,
        CheckSettingBindAccountMark = 229,
        CheckSettingCustomMark = 230,
        CheckWorldMapMark = 231,
        CommonlyUsedStoreGiftFeedbackMark = 232,
        TerritoryPeriodMark = 233,
        WuShengZhanHighestRank = 234,
    }
}
