/*
 * Numbers every step of the guided tutorial flows as int values, with None at 0 and the steps
 * grouped into blocks by hundreds. Inside a block the first member carries an explicit base, and
 * each later member without its own number takes the previous value plus one, so values there
 * depend on declaration order. The blocks are not declared in numeric order, and some members
 * carry explicit values that continue or break a block's run. A final block from 50000 to 50642
 * gives each member its own explicit value, well above 4502, the highest value of the hundreds
 * blocks.
 */
namespace Dravinix
{
    /// <summary>
    /// 教学阶段
    /// </summary>
    public enum TutorialStep
    {
        /// <summary>
        /// Zero is both the default of any TutorialStep variable and the value of this member, and
        /// no other member shares it, so an unset field reads as None rather than as a real step.
        /// </summary>
        None = 0,

        //<============ =============>
        //<============ Main =============>
        //<============ =============>

        #region -> 100~ 序列 - 初步引导
        /// <summary>
        /// EF5_Han_Init
        /// </summary>
        EF5_Han_Init = 100,

        /// <summary>
        /// EF5_Han_Welcome
        /// </summary>
        EF5_Han_Welcome = 101,

        /// <summary>
        /// EF5_Han_SetName
        /// </summary>
        EF5_Han_SetName = 102,

        //ANCHOR 50个钻石，40000金钱
        /// <summary>
        /// EF5_Han_GiveSomeGift
        /// </summary>
        EF5_Han_GiveSomeGift = 200,

        /// <summary>
        /// EF5_Han_GainGoldDiamond
        /// </summary>
        EF5_Han_GainGoldDiamond = 201,

        /// <summary>
        /// EF5_A01_Dialog
        /// </summary>
        EF5_A01_Dialog = 300,

        /// <summary>
        /// EF5_A01_WaitEnterMap
        /// </summary>
        EF5_A01_WaitEnterMap = 301,

        /// <summary>
        /// EF5_A03_TapAirBaseSucc
        /// </summary>
        EF5_A03_TapAirBaseSucc = 302,

        /// <summary>
        /// EF5_A05_WaitTapBuilding
        /// </summary>
        EF5_A05_WaitTapBuilding = 303,

        /// <summary>
        /// EF5_A06_WaitTapAttack
        /// </summary>
        EF5_A06_WaitTapAttack = 304,
        #endregion

        #region -> 400~ 序列 - 开宝箱
        /// <summary>
        /// OpenChest_01 - 宝箱开启模块引导
        /// </summary>
        OpenChest_01 = 400,

        /// <summary>
        /// OpenChest_02 - 任务目前状态
        /// </summary>
        OpenChest_02,

        /// <summary>
        /// OpenChest_03 - 核心开局时宝箱的作用
        /// </summary>
        OpenChest_03,

        /// <summary>
        /// OpenChest_04 - 倒计时结束引导开启宝箱
        /// </summary>
        OpenChest_04,

        /// <summary>
        /// OpenChest_05 - 开启宝箱引导
        /// </summary>
        OpenChest_05,
        #endregion

        #region -> 500~ 序列 - 换装（更换炮弹）
        /// <summary>
        /// 换装引导 - 概念引导
        /// </summary>
        RefitPlane_01 = 500,

        /// <summary>
        /// 换装引导 - 换装药丸告知
        /// </summary>
        RefitPlane_02,

        /// <summary>
        /// 换装引导 - 看看药丸里面有哪些东西
        /// </summary>
        RefitPlane_03,

        /// <summary>
        /// 换装引导 - 点击进入详情
        /// </summary>
        RefitPlane_04,

        /// <summary>
        /// 换装引导 - 详情的讲解
        /// </summary>
        RefitPlane_05,

        /// <summary>
        /// 换装引导 - 最后的奖励
        /// </summary>
        RefitPlane_06,
        #endregion

        #region -> 600~ 序列 - 科技树

        /// <summary>
        /// 科技树 - 概念引导
        /// </summary>
        UpgradeTech_01 = 600,

        /// <summary>
        /// 科技树 - 展示主炮
        /// </summary>
        UpgradeTech_02,

        /// <summary>
        /// 科技树 - 主炮属性展示
        /// </summary>
        UpgradeTech_03,

        /// <summary>
        /// 科技树 - 主炮升级资源展示
        /// </summary>
        UpgradeTech_04,

        /// <summary>
        /// 科技树 - 升级主炮
        /// </summary>
        UpgradeTech_05,

        /// <summary>
        /// 科技树 - 升级限制
        /// </summary>
        UpgradeTech_06,

        /// <summary>
        /// 科技树 - 改装资源
        /// </summary>
        UpgradeTech_07,

        /// <summary>
        /// 科技树 - 关闭界面
        /// </summary>
        CloseAlteration_01,
        #endregion

        #region -> 700~ 序列 - 换机（换身）

        /// <summary>
        /// 换机 - 进入更多战机
        /// </summary>
        SwitchPlane_01 = 700,

        /// <summary>
        /// 换机 - 设置一个换机
        /// </summary>
        SwitchPlane_02,

        /// <summary>
        /// 换机 - 换上该机
        /// </summary>
        SwitchPlane_03,

        /// <summary>
        /// 换机 - 切换回上一个飞机
        /// </summary>
        SwitchPlane_04,
        #endregion

        #region -> 800~ 序列 - 飞行学院

        /// <summary>
        /// 飞行学院 - 开启飞行学院
        /// </summary>
        PilotAcademy_01 = 800,

        /// <summary>
        /// 飞行学院 - 进入飞行学院
        /// </summary>
        PilotAcademy_02,

        /// <summary>
        /// 飞行学院 - 加载飞行员
        /// </summary>
        PilotAcademy_03,

        /// <summary>
        /// 飞行学院 - 提前预装备完成飞行员特性
        /// </summary>
        PilotAcademy_04,
        #endregion

        #region -> 900~ 序列 - 新手任务
        /// <summary>
        /// 概念指引 - 初次展示解锁的新手任务
        /// </summary>
        NewbieTask_01 = 900,
        /// <summary>
        /// 概念指引 - 指引任务完成(6连击)
        /// </summary>
        NewbieTask_02,
        #endregion

        #region -> 1000~ 序列 - 换弹
        /// <summary>
        /// 换弹讲解  - 战机面板（概述，更多武器弹药，教学）
        /// </summary>
        SwitchWeapon_01 = 1000,
        /// <summary>
        /// 换弹讲解  - 炮弹前台（概述，预装备问题，介绍）
        /// </summary>
        SwitchWeapon_02,
        /// <summary>
        /// 换弹讲解  - 战机面板（指引，点击到更多武器弹药）
        /// </summary>
        SwitchWeapon_03,
        /// <summary>
        /// 换弹讲解  - 界面1
        /// </summary>
        SwitchWeapon_04,
        /// <summary>
        /// 换弹讲解  - 指引预装备主炮类型前台
        /// </summary>
        SwitchWeapon_05,
        /// <summary>
        /// 换弹讲解  - 指引预装备复活弹药前台
        /// </summary>
        SwitchWeapon_06,
        /// <summary>
        /// 换弹讲解  - 指引回到战机面板
        /// </summary>
        SwitchWeapon_07,
        /// <summary>
        /// 换弹讲解  - 指引回到主界面
        /// </summary>
        SwitchWeapon_08,

        #endregion

        #region -> 1100~ 序列 - 任务额外提示
        /// <summary>
        /// 任务额外提示 - 随便做一个任务开启"5、7、9"
        /// </summary>
        NewbieTaskTip_01 = 1100,
        /// <summary>
        /// 任务额外提示 - 提示任务级别以及如何提升
        /// </summary>
        NewbieTaskTip_02,
        #endregion

        #region -> 1200~ 序列 - 再次进入空域的提示对话
        /// <summary>
        /// 提示玩家当前空域系数以及如何提高该空域系数
        /// </summary>
        EnterMapAgain_Dialog_01 = 1200,

        /// <summary>
        /// 推进玩家往别的空域前进或者处于别的空域时提示
        /// </summary>
        EnterMapAgain_Dialog_02,
        #endregion

        #region -> 1300~ 序列 - 飞行学院概念提示
        /// <summary>
        /// 概念1
        /// </summary>
        PilotAcademyTip_01 = 1300,

        /// <summary>
        /// 概念2
        /// </summary>
        PilotAcademyTip_02,
        #endregion

        #region -> 1400~ 序列 - 战机装备特性提示
        /// <summary>
        /// 介绍如何加载飞行员特性
        /// </summary>
        ShowPlaneChar_01 = 1400,

        /// <summary>
        /// 飞行员综合加成面板介绍
        /// </summary>
        ShowPlaneChar_02,
        #endregion

        #region -> 1500~ 序列 - 地图刷新引导

        /// <summary>
        /// 地图刷新引导
        /// </summary>
        MapRefresh_01 = 1500,
        #endregion

        #region -> 20xx~ 序列 - 个别按钮解锁引导
        /// <summary>
        /// 解锁好友
        /// </summary>
        FriendUnlock_01 = 2000,

        /// <summary>
        /// 解锁队伍
        /// </summary>
        GroupUnlock_01 = 2200,

        /// <summary>
        /// 解锁领地
        /// </summary>
        TerritoryUnlock_01 = 2300,

        #endregion

        #region -> 1600~ 序列 - 用钥匙开箱引导
        /// <summary>
        /// Start用钥匙开箱引导
        /// </summary>
        OpenChestByKey_01 = 1600,

        /// <summary>
        /// 钥匙快捷片面板
        /// </summary>
        OpenChestByKey_02,

        /// <summary>
        /// 快捷购买钥匙选项卡
        /// </summary>
        OpenChestByKey_03,

        /// <summary>
        /// 扫荡钥匙选项卡
        /// </summary>
        OpenChestByKey_04,

        /// <summary>
        /// 扫荡钥匙结果
        /// </summary>
        OpenChestByKey_05,

        /// <summary>
        /// 展示扫荡获得的宝箱
        /// </summary>
        OpenChestByKey_06,
        #endregion

        #region -> 1700~ 序列 - 突击专场引导
        /// <summary>
        /// 突击专场引导
        /// </summary>
        LevelChallenge_01 = 1700,
        #endregion

        #region -> 1900~ 序列 - 组队引导
        /// <summary>
        /// 组队引导
        /// </summary>
        TeamUnlock_01 = 1900,
        #endregion

        #region -> 2100~ 序列 - 新素材工坊引导
        /// <summary>
        /// Start素材工坊引导
        /// </summary>
        Laboratory_01 = 2100,

        /// <summary>
        /// 改装试验场
        /// </summary>
        Laboratory_02,

        /// <summary>
        /// 操作说明
        /// </summary>
        Laboratory_03,

        /// <summary>
        /// 材料面板
        /// </summary>
        Laboratory_04,

        /// <summary>
        /// 完成操作说明
        /// </summary>
        Laboratory_05,

        /// <summary>
        /// 进入更多战机界面
        /// </summary>
        Laboratory_06,

        /// <summary>
        /// Without its own number this becomes 2106, one past Laboratory_06 at 2105, which moves
        /// Laboratory_07 to 2107 and Laboratory_10 to 2110. Inserting or removing any unnumbered
        /// member in this run shifts every later Laboratory value, so any stored or compared
        /// numbers would then name different steps.
        /// </summary>
        Laboratory_06_2,

        /// <summary>
        /// 放置素材CD
        /// </summary>
        Laboratory_07,

        /// <summary>
        /// 立即加制
        /// </summary>
        Laboratory_08,

        /// <summary>
        /// 完美制作
        /// </summary>
        Laboratory_09,

        /// <summary>
        /// 发现强大武器
        /// </summary>
        Laboratory_10,
        #endregion

        #region -> 1800~ 序列 - 原型机装备引导
        /// <summary>
        /// 良秀的图纸tab间跳转讲解
        /// </summary>
        PrototypeEquip_01 = 1800,

        /// <summary>
        /// 良秀的图纸对话提示,良秀飞机EXPSkill讲解
        /// </summary>
        PrototypeEquip_02 = 1801,
        /// <summary>
        /// 提供升级道具
        /// </summary>
        PrototypeEquip_03 = 1802,
        #endregion

        #region -> 2400~ 序列 - BP与月卡引导
        /// <summary>
        /// BP面板引导
        /// </summary>
        BpProp_01 = 2400,
        /// <summary>
        /// BP引导升阶
        /// </summary>
        BpProp_02 = 2401,
        /// <summary>
        /// This explicit 2402 keeps the run contiguous: BpProp_03 is 2403 and BpProp_05 is 2404.
        /// The numeric suffixes in these names do not line up with the last digits of the values,
        /// so a step must be matched by its value, not by the number in its name.
        /// </summary>
        BpProp_02_A = 2402,
        /// <summary>
        /// BP引导领奖
        /// </summary>
        BpProp_03 = 2403,
        /// <summary>
        /// 月卡引导
        /// </summary>
        BpProp_05 = 2404,
        #endregion

        #region -> 红钻充值引导
        /// <summary>
        /// 红钻无责券充值引导
        /// </summary>
        SznManUnlock_01 = 2500,
        #endregion

        #region -> 神风改引导
        /// <summary>
        /// 神风改引导
        /// </summary>
        AcePlane_01 = 2600,
        #endregion

        #region -> 资源基地引导
        /// <summary>
        /// 资源基地引导
        /// </summary>
        ResourceBase_01 = 2700,
        #endregion

        #region -> 每日任务预引导
        /// <summary>
        /// 每日任务预引导
        /// </summary>
        DailyMission_01_pre = 2800,
        /// <summary>
        /// 每日任务引导
        /// </summary>
        DailyMission_01 = 2801,

        #endregion

        #region -> 炸弹引导
        /// <summary>
        /// 炸弹引导
        /// </summary>
        ShowBombWeapon_01 = 2900,
        /// <summary>
        /// Implicitly 2901, one past ShowBombWeapon_01 at 2900; no other member of the enum uses
        /// 2901.
        /// </summary>
        ShowBombWeapon_02,
        #endregion

        #region -> 空军基地序列(3100 ~ 3199) - 初次空军解锁引导
        /// <summary>
        /// 空军引导 - 资源塔引导
        /// </summary>
        AirBaseUnlock_01 = 3100,

        /// <summary>
        /// 空军引导 - 建造资源塔
        /// </summary>
        AirBaseUnlock_02,

        /// <summary>
        /// 空军引导 - 等待进入空域
        /// </summary>
        AirBaseUnlock_WaitEnterMap,

        /// <summary>
        /// 空军引导 - 第5个空军提示出现
        /// </summary>
        AirBaseUnlock_05,

        /// <summary>
        /// 空军引导 - 等待点击空军基地
        /// </summary>
        AirBaseUnlock_WaitTapAirBase,

        /// <summary>
        /// 空军引导 - 等待点击2级UIView的空军按钮
        /// </summary>
        AirBaseUnlock_WaitTapUI2EnterAirBase,

        /// <summary>
        /// 空军引导 - 等待进入空军基地
        /// </summary>
        AirBaseUnlock_WaitEnterAirbase,

        /// <summary>
        /// 空军引导 - 基地场景 重建中心
        /// </summary>
        AirBaseUnlock_AirBaseScene_RebuildCenter,

        /// <summary>
        /// 空军引导 - 基地场景 等待点击中心
        /// </summary>
        AirBaseUnlock_AirBaseScene_Wait2TapCenter,

        /// <summary>
        /// 空军引导 - 基地场景 等待点击重建
        /// </summary>
        AirBaseUnlock_AirBaseScene_Wait2TapRebuild,

        /// <summary>
        /// 空军引导 - 基地场景 领取奖励
        /// </summary>
        AirBaseUnlock_AirBaseScene_ReceiveReward,

        /// <summary>
        /// 空军引导 - 等待点击"水晶矿机"引导
        /// </summary>
        AirbaseCrystalFactory_StartBuild = 3200,

        /// <summary>
        /// 空军引导 - 点击水晶矿机(100%开启拖拽)
        /// </summary>
        AirbaseCrystalFactory_TapBtnBuild,

        /// <summary>
        /// 空军引导 - 拖拽水晶矿机到基地上方(3个%开启按下拖拽)
        /// </summary>
        AirbaseCrystalFactory_Build_Tip,

        /// <summary>
        /// 空军引导 - 拖拽水晶矿机到基地上方(开启100%的拖拽)
        /// </summary>
        AirbaseCrystalFactory_Build,

        /// <summary>
        /// 空军引导 - 使用"完美建造"的提示
        /// </summary>
        AirbaseCrystalFactory_ConfirmTip,

        /// <summary>
        /// 空军引导 - 点击"确认"
        /// </summary>
        AirbaseCrystalFactory_Confirm,

        /// <summary>
        /// 空军引导 - 点击退出按钮
        /// </summary>
        AirbaseCrystalFactory_Exit,

        #region -> 建筑解锁引导
        //雷达
        AirbaseRadar_Tip = 3300,
        /// <summary>
        /// The radar steps take 3300, 3301 and 3302: a Tip at the round hundred followed by two
        /// implicit values. The repository, power station and hangar blocks below repeat the
        /// pattern at 3400, 3500 and 3700.
        /// </summary>
        AirbaseRadar_TapBtnBuild,
        AirbaseRadar,

        //仓库
        AirbaseRepository_Tip = 3400,
        /// <summary>
        /// Implicitly 3401, so AirbaseRepository closes this block at 3402.
        /// </summary>
        AirbaseRepository_TapBtnBuild,
        AirbaseRepository,

        //发电站
        AirbasePowerStation_Tip = 3500,
        /// <summary>
        /// Implicitly 3501, with AirbasePowerStation following at 3502.
        /// </summary>
        AirbasePowerStation_TapBtnBuild,
        AirbasePowerStation,

        //防卫设施
        AirbaseDefend_Tip = 3600,
        /// <summary>
        /// Implicitly 3601. This block has only two members, so 3602 has no member, while the
        /// neighbouring building blocks each go up to their third value.
        /// </summary>
        AirbaseDefend_TapBtnBuild,

        //防卫机库
        AirbaseDefenseHangar_Tip = 3700,
        AirbaseDefenseHangar_TapBtnBuild,
        /// <summary>
        /// 3702, the highest value among the building blocks of this region.
        /// </summary>
        AirbaseDefenseHangar,
        #endregion

        #region -> 空军基地赛季面板_奖励按钮 - 赛季面板引导
        /// <summary>
        /// These three blocks are declared out of numeric order: rewards take 3800 and 3801,
        /// technology 4000 and 4001, and score 3900 to 3902. Only the explicit numbers decide the
        /// values, so moving these lines around leaves them unchanged, but Enum.GetValues returns
        /// members sorted by value, so score steps come out before technology steps.
        /// </summary>
        AirbaseSeasonReward_Tip = 3800,
        AirbaseSeasonReward_Click,

        AirbaseSeasonTech_Tip = 4000,
        AirbaseSeasonTech_Click,

        /// <summary>
        /// Declared after the 4000 block but numbered below it, so the two unnumbered members that
        /// follow count up from here to 3901 and 3902, not from the technology block to 4002 and
        /// 4003.
        /// </summary>
        AirbaseSeasonScore_Tip = 3900,
        AirbaseSeasonScore_TapMapBtn,
        AirbaseSeasonScore_TapInfoBtn,
        #endregion
        #endregion

        #region -> 空军基地云朵任务引导
        /// <summary>
        /// A single step at 4100; nothing in the enum takes 4101.
        /// </summary>
        FirstUnlockCloud = 4100,
        #endregion

        #region -> 首次发现空军基地引导
        /// <summary>
        /// The base of an eight-member run: each following member adds one, giving 4201 for
        /// FirstFindEnemyAirBase_Wait2TapBase through 4207 for FirstFindEnemyAirBase_Bubble_04.
        /// </summary>
        FirstFindEnemyAirBase = 4200,
        FirstFindEnemyAirBase_Wait2TapBase,
        FirstFindEnemyAirBase_Wait2TapUIView,
        FirstFindEnemyAirBase_OnEnterOtherAirBase,
        /// <summary>
        /// This is 4204, whereas the member named Step4204 in the last block has the value 50406,
        /// so the digits in a name are no guide to this value.
        /// </summary>
        FirstFindEnemyAirBase_Bubble_01,
        FirstFindEnemyAirBase_Bubble_02,
        FirstFindEnemyAirBase_Bubble_03,
        FirstFindEnemyAirBase_Bubble_04,
        #endregion

        #region -> 战利品宝箱满了 - 引导界面
        /// <summary>
        /// 提示 - 战利品宝箱满了
        /// </summary>
        BattleChestFull_01 = 4300,

        /// <summary>
        /// 引导 - 战利品宝箱满了
        /// </summary>
        BattleChestFull_02,
        #endregion

        #region -> 解锁机体按钮 - 飞机展示界面
        /// <summary>
        /// 提示
        /// </summary>
        UnlockPlane_01 = 4400,

        /// <summary>
        /// 查看机体制作场
        /// </summary>
        UnlockPlane_02,
        #endregion

        #region -> 空域晋升类引导
        /// <summary>
        /// 空域晋升类引导
        /// </summary>
        MapLevelClear_01 = 4500,

        /// <summary>
        /// 空域晋升类引导
        /// </summary>
        MapLevelClear_02,

        /// <summary>
        /// 空域晋升类引导
        /// </summary>
        MapLevelClear_03,
        #endregion
        // Named by the game's files; not listed above.
        ATTACK_ENEMY = 50000,
        /// <summary>
        /// From ATTACK_ENEMY at 50000 onward, every member has an explicit value 2 above the one
        /// before, ending with tech_2 at 50642. The members are listed in ordinal name order,
        /// uppercase before lowercase, so the values rise with the names. Odd values in this range
        /// have no member, and because nothing here is implicit, reordering lines changes no value.
        /// A new name placed alphabetically keeps that order only with an unused value between its
        /// neighbours; between ClickChest at 50056 and ClickConfirm at 50058, for instance, only
        /// 50057 is free.
        /// </summary>
        AcceptStageReward_Dialog2_2 = 50002,
        AceKnightUnlocked = 50004,
        AirBombHintBeforeFirstAttack = 50006,
        Airbase_Countdown_00 = 50008,
        Airbase_Countdown_07 = 50010,
        Airbase_FirstFind_00 = 50012,
        Airbase_FirstFind_01 = 50014,
        Airbase_FirstFind_03 = 50016,
        AssembleEquipment = 50018,
        AutoLinkComfirmPageShowCheck = 50020,
        AutoLinkConfirmClick = 50022,
        BackHangarFromMap = 50024,
        /// <summary>
        /// BackHangarFromMap2 follows BackHangarFromMap at 50026, because a name with an extra
        /// digit sorts right after its shorter base name in ordinal order.
        /// </summary>
        BackHangarFromMap2 = 50026,
        BackToLv2_MS1_Dialog2 = 50028,
        BackToOccupyExploreButton = 50030,
        Battle_Basic_02 = 50032,
        BeforeAirBombAppear = 50034,
        BlueprintAsk2 = 50036,
        COMPLETE_PLANECHARA = 50038,
        ChangeName = 50040,
        Character_click = 50042,
        ClickAirbaseInfoBubble = 50044,
        ClickAirbaseRank = 50046,
        ClickAirbaseTech = 50048,
        ClickBuildDefence = 50050,
        ClickBuildPower = 50052,
        ClickChangeTo3Direction = 50054,
        ClickChest = 50056,
        ClickConfirm = 50058,
        ClickCrystalIcon = 50060,
        ClickDefenceBuild = 50062,
        ClickEnemyAirbaseBubble = 50064,
        ClickEnginePart = 50066,
        ClickFlightSchool = 50068,
        ClickFriend = 50070,
        ClickGetKofference = 50072,
        ClickIndicatePlaneOnTheAttackList = 50074,
        ClickLevelFlag = 50076,
        ClickMultiplayer = 50078,
        ClickOpenChest = 50080,
        ClickOpenChestHint = 50082,
        ClickPlane = 50084,
        ClickRadarRevealAirBase = 50086,
        ClickRebuildCenter = 50088,
        ClickRebuildingCrystal = 50090,
        ClickRebuildingPower = 50092,
        ClickRebuildingSpeedUp = 50094,
        ClickScoutReport = 50096,
        ClickSeasonGuide = 50098,
        ClickSkillLibrary = 50100,
        ClickTeam = 50102,
        ClickTech = 50104,
        ClickTheFirstPlane = 50106,
        ClickTheSecondPlane = 50108,
        ClickWorldWar = 50110,
        CloseCharTechPage = 50112,
        CloseEquip = 50114,
        CloseMaterialsPage = 50116,
        CloseReconBubble = 50118,
        CloseTechPage = 50120,
        ClosingStoryDialog = 50122,
        ConfirmCreateAirbase = 50124,
        ConfirmCreateCommandTower = 50126,
        ConfirmGotoBattle = 50128,
        ConfirmOpenChest = 50130,
        ConfirmOpenChest2 = 50132,
        CongratulationsRebuildCenter = 50134,
        /// <summary>
        /// DailyMission is 50136, separate from DailyMission_01_pre at 2800 and DailyMission_01 at
        /// 2801 in the hundreds blocks.
        /// </summary>
        DailyMission = 50136,
        DailyTask_Open_01 = 50138,
        DialogResearchProject = 50140,
        ED_ACTIVE_PLANE = 50142,
        EndAssultStep1 = 50144,
        EnterPilotAcademy = 50146,
        EquipClickEquip = 50148,
        EquipOneConfirm = 50150,
        EquipSelectEquip1 = 50152,
        FindEnemyAirbase = 50154,
        FindEnemyBase = 50156,
        FinishCreateAircraftFactory = 50158,
        FinishCreateBarrack = 50160,
        FinishCreateMoneyProducer = 50162,
        FinishCreateRadar = 50164,
        FlyBackMission_Dialog1 = 50166,
        FlyBackMission_Dialog2 = 50168,
        ForceClickSkillLibrary = 50170,
        ForceCloseAlterationPage = 50172,
        FriendlyHintAfterNameSetting = 50174,
        FriendlyHintBeforeNameSetting = 50176,
        /// <summary>
        /// FriendsUnlock takes 50178, not the 2000 of FriendUnlock_01; the two names differ by one
        /// letter and carry unrelated values.
        /// </summary>
        FriendsUnlock = 50178,
        FryPilot = 50180,
        GetChest = 50182,
        GoToHangarByMap = 50184,
        GoToHangarByMap2 = 50186,
        GoingBattle = 50188,
        Hint4Alteration = 50190,
        Hint4TechUpgrade = 50192,
        HintBattleChestFull = 50194,
        HintBeforeFirstPIFight = 50196,
        HintBeforeLevel10Mission = 50198,
        HintBeforeRecon = 50200,
        HintBeforeStealResource = 50202,
        HintFightUnlockPI = 50204,
        HintHowToEquipWeapon = 50206,
        HintNewWeapon = 50208,
        HintReceiveOldMaterial = 50210,
        Hint_SkillLibrary = 50212,
        /// <summary>
        /// InitIntoGame is 50214, unrelated in value to EF5_Han_Init at 100, the first step of the
        /// opening block.
        /// </summary>
        InitIntoGame = 50214,
        Jessicaask = 50216,
        JustReceivedBP = 50218,
        JustUsedBP = 50220,
        JustUsedIt = 50222,
        L5_C_UPGRADE = 50224,
        LAB_CREATE_EQUIP = 50226,
        Level1v1Ask1 = 50228,
        Levels_Basic_04 = 50230,
        Levels_Train_00 = 50232,
        /// <summary>
        /// MapLevelClear1 is 50234 and MapRefresh0 below it is 50236, while MapLevelClear_01 is
        /// 4500 and MapRefresh_01 is 1500, so these similar names carry unrelated values.
        /// </summary>
        MapLevelClear1 = 50234,
        MapRefresh0 = 50236,
        MaxAddition = 50238,
        Method2ChooseFirstEnginePart = 50240,
        Method2ChoosePartType = 50242,
        Method2ConfirmForging = 50244,
        Method2ConfirmReplaceEngine = 50246,
        Method2StartForging = 50248,
        Method2StartForgingEngine = 50250,
        Method2StartLearnTech = 50252,
        Method2StartReplaceEngine = 50254,
        Method2TipsAboutEquipMyEngine = 50256,
        Method4Alteration = 50258,
        Method4ClosePage = 50260,
        Method4LearnTech = 50262,
        Method4OpenTechUpgradePage = 50264,
        Method4Open_AlterationPage = 50266,
        Method4Open_UpgradePlanePage = 50268,
        Method4SaveAlteration = 50270,
        Method4Search = 50272,
        Method4Upgrade = 50274,
        Method_SkillLibrary = 50276,
        NameCardask = 50278,
        NameChangeask = 50280,
        /// <summary>
        /// NewPlayer_End sits at 50282 with many members above it, so it is not the largest
        /// TutorialStep value. A test for values above it is true for the 180 members from
        /// OccupyExploreButton at 50284 to tech_2 at 50642.
        /// </summary>
        NewPlayer_End = 50282,
        OccupyExploreButton = 50284,
        OccupyExplorePage = 50286,
        OccupyExplorePageHint = 50288,
        OccupyExplorePageHintAgain = 50290,
        OkBatchCreateEquip = 50292,
        OpenBuildPage = 50294,
        OpenCharTechPage = 50296,
        /// <summary>
        /// OpenChest is 50298 and shares no value with the chest-opening run from OpenChest_01 at
        /// 400 to OpenChest_05 at 404, so a comparison with any of those steps never matches this
        /// member.
        /// </summary>
        OpenChest = 50298,
        OpenDefencePage = 50300,
        OpenMaterialsPage = 50302,
        OpenOrUpgradePlane = 50304,
        OpenPartsPopPage = 50306,
        OpenReconBubble = 50308,
        OpenTechPage = 50310,
        PilotCollege = 50312,
        PilotCollegePop = 50314,
        PilotCollege_1 = 50316,
        PilotCollege_2 = 50318,
        PilotCollege_3 = 50320,
        Pilot_Tab_05 = 50322,
        /// <summary>
        /// PlaneStrengthen and its four Ask variants take 50324 to 50332, two apart, inside the
        /// same alphabetical run as the rest of the block.
        /// </summary>
        PlaneStrengthen = 50324,
        PlaneStrengthenAsk = 50326,
        PlaneStrengthenAsk2 = 50328,
        PlaneStrengthenAsk3 = 50330,
        PlaneStrengthenAsk4 = 50332,
        PlatoonUnlock = 50334,
        PointConfirmButton = 50336,
        PointHanBttnAter4Upgrade = 50338,
        PointHanBttnForAlteration = 50340,
        PointPIButton = 50342,
        RazaCommandPower = 50344,
        RazaDialog3 = 50346,
        RazaDialogCrystalCollect = 50348,
        RazaShootsUnknownAttack = 50350,
        RazaStoryDialog = 50352,
        RazaStoryDialog2 = 50354,
        RazaStoryDialog3 = 50356,
        RazaStoryDialog4 = 50358,
        RebuildCenterFinish = 50360,
        RebuildCenterTip = 50362,
        ReceiveChestMsg = 50364,
        ReceivedMissionComplete = 50366,
        RemindStartRebuildingCrystal = 50368,
        RemindStartRebuildingPower = 50370,
        Resource_2_1_Absorb = 50372,
        SReportTip = 50374,
        ST_5_2_ChooseBlueprintUpgrade = 50376,
        SeasonManualUnlockAsk = 50378,
        SelectBomb = 50380,
        SelectCannon = 50382,
        SelectCreateCommandTower = 50384,
        SelectMissile = 50386,
        SelectPilotToIncrease = 50388,
        SelectPlaneToExchange = 50390,
        ShowAirbaseRankPage = 50392,
        SquadUnlock = 50394,
        StartAssultStep2 = 50396,
        StartChangingAttribute = 50398,
        StartChangingAttribute2 = 50400,
        StartRebuildCenter = 50402,
        State_10_5 = 50404,
        /// <summary>
        /// Step4204 is 50406 and Step4207 is 50412. Casting 4204 to TutorialStep gives
        /// FirstFindEnemyAirBase_Bubble_01 instead, so these members cannot be reached from the
        /// digits in their names.
        /// </summary>
        Step4204 = 50406,
        Step4205 = 50408,
        Step4206 = 50410,
        Step4207 = 50412,
        Store_FC_Filter_00 = 50414,
        StoryDialogDefenceBuild = 50416,
        StoryDialog_BeforeFirstPlane = 50418,
        StoryDialog_GetStartedBase = 50420,
        StoryDialog_battle_arena = 50422,
        SuggestDoTheSecondResetAttribute = 50424,
        SuggestDoTtheFirstResetAttribute = 50426,
        SuggestOpenAlterationPage = 50428,
        SuggestOpenBPPage = 50430,
        SuggestOpenPartsPopPage = 50432,
        SuggestOpenPlanePage = 50434,
        SuggestResetPartAttribute = 50436,
        SuggestResetPartAttribute2 = 50438,
        SwitchToBattleScene = 50440,
        SwitchToRebuildCenter = 50442,
        /// <summary>
        /// TS_1601 is 50444, while the number 1601 is the value of OpenChestByKey_02, one past
        /// OpenChestByKey_01 at 1600, so reading the digits of this name as a value would select a
        /// different member.
        /// </summary>
        TS_1601 = 50444,
        TS_1604 = 50446,
        /// <summary>
        /// TS_2103 is 50448 and TS_2104 is 50450, while 2103 and 2104 are the values of
        /// Laboratory_04 and Laboratory_05 in the 2100 run.
        /// </summary>
        TS_2103 = 50448,
        TS_2104 = 50450,
        /// <summary>
        /// TS_403 is 50452, while 403 is the value of OpenChest_04, the fourth step of the run
        /// starting at 400.
        /// </summary>
        TS_403 = 50452,
        /// <summary>
        /// TS_802 and TS_803 take 50454 and 50456, while 802 and 803 are the values of
        /// PilotAcademy_03 and PilotAcademy_04.
        /// </summary>
        TS_802 = 50454,
        TS_803 = 50456,
        TapAbandonButton = 50458,
        TapAlteration = 50460,
        TapAlterationForCharTech = 50462,
        TapAlterationForTech = 50464,
        TapBattleChestIcon = 50466,
        TapBuildAircraftFactory = 50468,
        TapBuildBarrack = 50470,
        TapBuildCommandTower = 50472,
        TapBuildFacility = 50474,
        TapBuildMoneyProducer = 50476,
        TapBuildRadar = 50478,
        TapCannon = 50480,
        TapCannonWeapon = 50482,
        TapChest = 50484,
        TapChestIcon = 50486,
        TapCommonTechList = 50488,
        TapEquipment = 50490,
        TapInfoButton = 50492,
        TapMap = 50494,
        TapNameEdit = 50496,
        TapNextPlane = 50498,
        TapOpenAirbaseRank = 50500,
        TapPilotPage = 50502,
        TapPilotPage2 = 50504,
        TapPlaneBlueprint = 50506,
        TapPlaneHangarPage = 50508,
        TapPrePlane = 50510,
        TapReconReport1 = 50512,
        TapReconReport2 = 50514,
        TapStarManualPage = 50516,
        TapUnlockAirBasePlaneButton = 50518,
        TapUnlockAirbaseButton = 50520,
        TapUnlockAirbaseButtonForEnemy = 50522,
        TapUpgradeTech = 50524,
        TapViewEnemyAirBase = 50526,
        TapWeapon = 50528,
        TeamA1ask = 50530,
        TeamA2ask = 50532,
        TeamA3ask = 50534,
        TeamA5 = 50536,
        TeamA6 = 50538,
        TeamA6IAP = 50540,
        TeamAProfileask = 50542,
        TeamAask = 50544,
        TerritoryWarsUnlock = 50546,
        TipInfoBubble = 50548,
        Tips4FlightSchool = 50550,
        TipsClickRebuildingSpeedUp = 50552,
        TransferJessica1 = 50554,
        TransferJessica13 = 50556,
        TransferJessica17 = 50558,
        TransferJessica18 = 50560,
        TransferJessica19 = 50562,
        TransferJessica20 = 50564,
        TransferJessica4 = 50566,
        TransferJessica6 = 50568,
        TransferJessica7 = 50570,
        TransferJessica8 = 50572,
        TransferJessica9 = 50574,
        TransferJessicaask = 50576,
        TransferJessicaask1 = 50578,
        TransferJessicaask18 = 50580,
        TransferJessicaask3 = 50582,
        TransferJessicaask4 = 50584,
        TransferJessicaask5 = 50586,
        TransferJessicaask6 = 50588,
        TransferJessicaask7 = 50590,
        TroneDialog1 = 50592,
        /// <summary>
        /// This member is 50594, while 102 is the value of EF5_Han_SetName, so the digits in this
        /// name do not give its value either.
        /// </summary>
        Tutorial_Step_0102_Setting_Compelete = 50594,
        UnlockChest2 = 50596,
        UnlockedHintBeforeBossStage = 50598,
        UpgradeCommonTech = 50600,
        UpgradePlane = 50602,
        Upgrade_00 = 50604,
        ViewTheModifiedAttribute = 50606,
        Wait4RebuildCenterTipOver = 50608,
        WaitAddBossChestOpenTime = 50610,
        WaitAddChestOpenTime = 50612,
        WaitForCreateEquipConfirm = 50614,
        WaitSpeedUpComplete = 50616,
        WarnTapAirBase = 50618,
        WarnTapBuilding = 50620,
        WarnTapEnemyAirBase = 50622,
        /// <summary>
        /// Weapon_1 to Weapon_6 run from 50624 to 50634, so Weapon_n equals 50622 plus 2 times n;
        /// for example, Weapon_4 is 50622 + 8 = 50630.
        /// </summary>
        Weapon_1 = 50624,
        Weapon_2 = 50626,
        Weapon_3 = 50628,
        Weapon_4 = 50630,
        Weapon_5 = 50632,
        Weapon_6 = 50634,
        WorkShopSkillLevelUp = 50636,
        /// <summary>
        /// X603 is 50638, while 603 is the value of UpgradeTech_04 in the 600 run.
        /// </summary>
        X603 = 50638,
        tech = 50640,
        /// <summary>
        /// At 50642 this is the highest value in the enum. Lowercase names sort after all uppercase
        /// ones in ordinal order, which is why tech and tech_2 close the list.
        /// </summary>
        tech_2 = 50642,
    }
}
