namespace Dravinix
{
    /// <summary>
    /// 教学阶段
    /// </summary>
    public enum TutorialStep
    {
        /// <summary>
        /// Zero is the default of an uninitialised TutorialStep. Steps are grouped in blocks of a
        /// hundred, but the regions are not in numeric order: 2000, 2200 and 2300 come before 1600,
        /// and 2100 comes before 1800. Members without an explicit value take the previous value
        /// plus one. Inserting a member inside such a run shifts every later member of that run,
        /// and any stored or transmitted number for them would then point at a different step.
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
        /// Implicit value 2106, which moves Laboratory_07 through Laboratory_10 to 2107–2110. The
        /// block still stays below GroupUnlock_01 at 2200.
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
        /// Explicit 2402, so BpProp_03 is 2403 and BpProp_05 is 2404. No member has the name
        /// BpProp_04.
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
        /// Implicit value 2901.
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
        /// Each building block starts on its own hundred: _Tip is x00, _TapBtnBuild is x01 and the
        /// bare name is x02. For example, AirbaseRadar is 3302. The preceding runs fill 3100–3110
        /// and 3200–3206, which leaves room for extra steps before the next hundred.
        /// </summary>
        AirbaseRadar_TapBtnBuild,
        AirbaseRadar,

        //仓库
        AirbaseRepository_Tip = 3400,
        AirbaseRepository_TapBtnBuild,
        AirbaseRepository,

        //发电站
        AirbasePowerStation_Tip = 3500,
        AirbasePowerStation_TapBtnBuild,
        AirbasePowerStation,

        //防卫设施
        AirbaseDefend_Tip = 3600,
        /// <summary>
        /// This block has only two members, 3600 and 3601. It has no bare AirbaseDefend step,
        /// unlike the other buildings.
        /// </summary>
        AirbaseDefend_TapBtnBuild,

        //防卫机库
        AirbaseDefenseHangar_Tip = 3700,
        /// <summary>
        /// Implicit 3701, and AirbaseDefenseHangar is 3702.
        /// </summary>
        AirbaseDefenseHangar_TapBtnBuild,
        AirbaseDefenseHangar,
        #endregion

        #region -> 空军基地赛季面板_奖励按钮 - 赛季面板引导
        /// <summary>
        /// 3800 and 3801. The three season blocks are listed as 3800, 4000, 3900. Each block starts
        /// from an explicit value, so its numbers do not depend on where it sits in the file.
        /// </summary>
        AirbaseSeasonReward_Tip = 3800,
        AirbaseSeasonReward_Click,

        /// <summary>
        /// 4000 and 4001. These do not collide with FirstUnlockCloud at 4100.
        /// </summary>
        AirbaseSeasonTech_Tip = 4000,
        AirbaseSeasonTech_Click,

        /// <summary>
        /// 3900, 3901 and 3902.
        /// </summary>
        AirbaseSeasonScore_Tip = 3900,
        AirbaseSeasonScore_TapMapBtn,
        AirbaseSeasonScore_TapInfoBtn,
        #endregion
        #endregion

        #region -> 空军基地云朵任务引导
        /// <summary>
        /// A single step at 4100. This region sits outside the nested air base region but uses the
        /// same hundred-per-block spacing.
        /// </summary>
        FirstUnlockCloud = 4100,
        #endregion

        #region -> 首次发现空军基地引导
        /// <summary>
        /// Implicit values run from 4200 to 4207, and the four bubble steps are 4204–4207. Adding a
        /// member here before the bubbles renumbers them.
        /// </summary>
        FirstFindEnemyAirBase = 4200,
        FirstFindEnemyAirBase_Wait2TapBase,
        FirstFindEnemyAirBase_Wait2TapUIView,
        FirstFindEnemyAirBase_OnEnterOtherAirBase,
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
        ATTACK_ENEMY = 4503,
        AcceptStageReward_Dialog2_2 = 4504,
        AceKnightUnlocked = 4505,
        AirBombHintBeforeFirstAttack = 4506,
        Airbase_Countdown_00 = 4507,
        Airbase_Countdown_07 = 4508,
        Airbase_FirstFind_00 = 4509,
        Airbase_FirstFind_01 = 4510,
        Airbase_FirstFind_03 = 4511,
        AssembleEquipment = 4512,
        AutoLinkComfirmPageShowCheck = 4513,
        AutoLinkConfirmClick = 4514,
        BackHangarFromMap = 4515,
        BackHangarFromMap2 = 4516,
        BackToLv2_MS1_Dialog2 = 4517,
        BackToOccupyExploreButton = 4518,
        Battle_Basic_02 = 4519,
        BeforeAirBombAppear = 4520,
        BlueprintAsk2 = 4521,
        COMPLETE_PLANECHARA = 4522,
        ChangeName = 4523,
        Character_click = 4524,
        ClickAirbaseInfoBubble = 4525,
        ClickAirbaseRank = 4526,
        ClickAirbaseTech = 4527,
        ClickBuildDefence = 4528,
        ClickBuildPower = 4529,
        ClickChangeTo3Direction = 4530,
        ClickChest = 4531,
        ClickConfirm = 4532,
        ClickCrystalIcon = 4533,
        ClickDefenceBuild = 4534,
        ClickEnemyAirbaseBubble = 4535,
        ClickEnginePart = 4536,
        ClickFlightSchool = 4537,
        ClickFriend = 4538,
        ClickGetKofference = 4539,
        ClickIndicatePlaneOnTheAttackList = 4540,
        ClickLevelFlag = 4541,
        ClickMultiplayer = 4542,
        ClickOpenChest = 4543,
        ClickOpenChestHint = 4544,
        ClickPlane = 4545,
        ClickRadarRevealAirBase = 4546,
        ClickRebuildCenter = 4547,
        ClickRebuildingCrystal = 4548,
        ClickRebuildingPower = 4549,
        ClickRebuildingSpeedUp = 4550,
        ClickScoutReport = 4551,
        ClickSeasonGuide = 4552,
        ClickSkillLibrary = 4553,
        ClickTeam = 4554,
        ClickTech = 4555,
        ClickTheFirstPlane = 4556,
        ClickTheSecondPlane = 4557,
        ClickWorldWar = 4558,
        CloseCharTechPage = 4559,
        CloseEquip = 4560,
        CloseMaterialsPage = 4561,
        CloseReconBubble = 4562,
        CloseTechPage = 4563,
        ClosingStoryDialog = 4564,
        ConfirmCreateAirbase = 4565,
        ConfirmCreateCommandTower = 4566,
        ConfirmGotoBattle = 4567,
        ConfirmOpenChest = 4568,
        ConfirmOpenChest2 = 4569,
        CongratulationsRebuildCenter = 4570,
        DailyMission = 4571,
        DailyTask_Open_01 = 4572,
        DialogResearchProject = 4573,
        ED_ACTIVE_PLANE = 4574,
        EndAssultStep1 = 4575,
        EnterPilotAcademy = 4576,
        EquipClickEquip = 4577,
        EquipOneConfirm = 4578,
        EquipSelectEquip1 = 4579,
        FindEnemyAirbase = 4580,
        FindEnemyBase = 4581,
        FinishCreateAircraftFactory = 4582,
        FinishCreateBarrack = 4583,
        FinishCreateMoneyProducer = 4584,
        FinishCreateRadar = 4585,
        FlyBackMission_Dialog1 = 4586,
        FlyBackMission_Dialog2 = 4587,
        ForceClickSkillLibrary = 4588,
        ForceCloseAlterationPage = 4589,
        FriendlyHintAfterNameSetting = 4590,
        FriendlyHintBeforeNameSetting = 4591,
        FriendsUnlock = 4592,
        FryPilot = 4593,
        GetChest = 4594,
        GoToHangarByMap = 4595,
        GoToHangarByMap2 = 4596,
        GoingBattle = 4597,
        Hint4Alteration = 4598,
        Hint4TechUpgrade = 4599,
        HintBattleChestFull = 4600,
        HintBeforeFirstPIFight = 4601,
        HintBeforeLevel10Mission = 4602,
        HintBeforeRecon = 4603,
        HintBeforeStealResource = 4604,
        HintFightUnlockPI = 4605,
        HintHowToEquipWeapon = 4606,
        HintNewWeapon = 4607,
        HintReceiveOldMaterial = 4608,
        Hint_SkillLibrary = 4609,
        InitIntoGame = 4610,
        Jessicaask = 4611,
        JustReceivedBP = 4612,
        JustUsedBP = 4613,
        JustUsedIt = 4614,
        L5_C_UPGRADE = 4615,
        LAB_CREATE_EQUIP = 4616,
        Level1v1Ask1 = 4617,
        Levels_Basic_04 = 4618,
        Levels_Train_00 = 4619,
        MapLevelClear1 = 4620,
        MapRefresh0 = 4621,
        MaxAddition = 4622,
        Method2ChooseFirstEnginePart = 4623,
        Method2ChoosePartType = 4624,
        Method2ConfirmForging = 4625,
        Method2ConfirmReplaceEngine = 4626,
        Method2StartForging = 4627,
        Method2StartForgingEngine = 4628,
        Method2StartLearnTech = 4629,
        Method2StartReplaceEngine = 4630,
        Method2TipsAboutEquipMyEngine = 4631,
        Method4Alteration = 4632,
        Method4ClosePage = 4633,
        Method4LearnTech = 4634,
        Method4OpenTechUpgradePage = 4635,
        Method4Open_AlterationPage = 4636,
        Method4Open_UpgradePlanePage = 4637,
        Method4SaveAlteration = 4638,
        Method4Search = 4639,
        Method4Upgrade = 4640,
        Method_SkillLibrary = 4641,
        NameCardask = 4642,
        NameChangeask = 4643,
        NewPlayer_End = 4644,
        OccupyExploreButton = 4645,
        OccupyExplorePage = 4646,
        OccupyExplorePageHint = 4647,
        OccupyExplorePageHintAgain = 4648,
        OkBatchCreateEquip = 4649,
        OpenBuildPage = 4650,
        OpenCharTechPage = 4651,
        OpenChest = 4652,
        OpenDefencePage = 4653,
        OpenMaterialsPage = 4654,
        OpenOrUpgradePlane = 4655,
        OpenPartsPopPage = 4656,
        OpenReconBubble = 4657,
        OpenTechPage = 4658,
        PilotCollege = 4659,
        PilotCollegePop = 4660,
        PilotCollege_1 = 4661,
        PilotCollege_2 = 4662,
        PilotCollege_3 = 4663,
        Pilot_Tab_05 = 4664,
        PlaneStrengthen = 4665,
        PlaneStrengthenAsk = 4666,
        PlaneStrengthenAsk2 = 4667,
        PlaneStrengthenAsk3 = 4668,
        PlaneStrengthenAsk4 = 4669,
        PlatoonUnlock = 4670,
        PointConfirmButton = 4671,
        PointHanBttnAter4Upgrade = 4672,
        PointHanBttnForAlteration = 4673,
        PointPIButton = 4674,
        RazaCommandPower = 4675,
        RazaDialog3 = 4676,
        RazaDialogCrystalCollect = 4677,
        RazaShootsUnknownAttack = 4678,
        RazaStoryDialog = 4679,
        RazaStoryDialog2 = 4680,
        RazaStoryDialog3 = 4681,
        RazaStoryDialog4 = 4682,
        RebuildCenterFinish = 4683,
        RebuildCenterTip = 4684,
        ReceiveChestMsg = 4685,
        ReceivedMissionComplete = 4686,
        RemindStartRebuildingCrystal = 4687,
        RemindStartRebuildingPower = 4688,
        Resource_2_1_Absorb = 4689,
        SReportTip = 4690,
        ST_5_2_ChooseBlueprintUpgrade = 4691,
        SeasonManualUnlockAsk = 4692,
        SelectBomb = 4693,
        SelectCannon = 4694,
        SelectCreateCommandTower = 4695,
        SelectMissile = 4696,
        SelectPilotToIncrease = 4697,
        SelectPlaneToExchange = 4698,
        ShowAirbaseRankPage = 4699,
        SquadUnlock = 4700,
        StartAssultStep2 = 4701,
        StartChangingAttribute = 4702,
        StartChangingAttribute2 = 4703,
        StartRebuildCenter = 4704,
        State_10_5 = 4705,
        Step4204 = 4706,
        Step4205 = 4707,
        Step4206 = 4708,
        Step4207 = 4709,
        Store_FC_Filter_00 = 4710,
        StoryDialogDefenceBuild = 4711,
        StoryDialog_BeforeFirstPlane = 4712,
        StoryDialog_GetStartedBase = 4713,
        StoryDialog_battle_arena = 4714,
        SuggestDoTheSecondResetAttribute = 4715,
        SuggestDoTtheFirstResetAttribute = 4716,
        SuggestOpenAlterationPage = 4717,
        SuggestOpenBPPage = 4718,
        SuggestOpenPartsPopPage = 4719,
        SuggestOpenPlanePage = 4720,
        SuggestResetPartAttribute = 4721,
        SuggestResetPartAttribute2 = 4722,
        SwitchToBattleScene = 4723,
        SwitchToRebuildCenter = 4724,
        TS_1601 = 4725,
        TS_1604 = 4726,
        TS_2103 = 4727,
        TS_2104 = 4728,
        TS_403 = 4729,
        TS_802 = 4730,
        TS_803 = 4731,
        TapAbandonButton = 4732,
        TapAlteration = 4733,
        TapAlterationForCharTech = 4734,
        TapAlterationForTech = 4735,
        TapBattleChestIcon = 4736,
        TapBuildAircraftFactory = 4737,
        TapBuildBarrack = 4738,
        TapBuildCommandTower = 4739,
        TapBuildFacility = 4740,
        TapBuildMoneyProducer = 4741,
        TapBuildRadar = 4742,
        TapCannon = 4743,
        TapCannonWeapon = 4744,
        TapChest = 4745,
        TapChestIcon = 4746,
        TapCommonTechList = 4747,
        TapEquipment = 4748,
        TapInfoButton = 4749,
        TapMap = 4750,
        TapNameEdit = 4751,
        TapNextPlane = 4752,
        TapOpenAirbaseRank = 4753,
        TapPilotPage = 4754,
        TapPilotPage2 = 4755,
        TapPlaneBlueprint = 4756,
        TapPlaneHangarPage = 4757,
        TapPrePlane = 4758,
        TapReconReport1 = 4759,
        TapReconReport2 = 4760,
        TapStarManualPage = 4761,
        TapUnlockAirBasePlaneButton = 4762,
        TapUnlockAirbaseButton = 4763,
        TapUnlockAirbaseButtonForEnemy = 4764,
        TapUpgradeTech = 4765,
        TapViewEnemyAirBase = 4766,
        TapWeapon = 4767,
        TeamA1ask = 4768,
        TeamA2ask = 4769,
        TeamA3ask = 4770,
        TeamA5 = 4771,
        TeamA6 = 4772,
        TeamA6IAP = 4773,
        TeamAProfileask = 4774,
        TeamAask = 4775,
        TerritoryWarsUnlock = 4776,
        TipInfoBubble = 4777,
        Tips4FlightSchool = 4778,
        TipsClickRebuildingSpeedUp = 4779,
        TransferJessica1 = 4780,
        TransferJessica13 = 4781,
        TransferJessica17 = 4782,
        TransferJessica18 = 4783,
        TransferJessica19 = 4784,
        TransferJessica20 = 4785,
        TransferJessica4 = 4786,
        TransferJessica6 = 4787,
        TransferJessica7 = 4788,
        TransferJessica8 = 4789,
        TransferJessica9 = 4790,
        TransferJessicaask = 4791,
        TransferJessicaask1 = 4792,
        TransferJessicaask18 = 4793,
        TransferJessicaask3 = 4794,
        TransferJessicaask4 = 4795,
        TransferJessicaask5 = 4796,
        TransferJessicaask6 = 4797,
        TransferJessicaask7 = 4798,
        TroneDialog1 = 4799,
        Tutorial_Step_0102_Setting_Compelete = 4800,
        UnlockChest2 = 4801,
        UnlockedHintBeforeBossStage = 4802,
        UpgradeCommonTech = 4803,
        UpgradePlane = 4804,
        Upgrade_00 = 4805,
        ViewTheModifiedAttribute = 4806,
        Wait4RebuildCenterTipOver = 4807,
        WaitAddBossChestOpenTime = 4808,
        WaitAddChestOpenTime = 4809,
        WaitForCreateEquipConfirm = 4810,
        WaitSpeedUpComplete = 4811,
        WarnTapAirBase = 4812,
        WarnTapBuilding = 4813,
        WarnTapEnemyAirBase = 4814,
        Weapon_1 = 4815,
        Weapon_2 = 4816,
        Weapon_3 = 4817,
        Weapon_4 = 4818,
        Weapon_5 = 4819,
        Weapon_6 = 4820,
        WorkShopSkillLevelUp = 4821,
        X603 = 4822,
        tech = 4823,
        tech_2 = 4824,
    }
}
