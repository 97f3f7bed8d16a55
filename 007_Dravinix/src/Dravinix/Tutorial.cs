/*
 * TutorialStage numbers guidance milestones and TutorialHint numbers the prompts shown during
 * guidance. Both are int-backed, so a value, once used, must keep its meaning. The hand-commented
 * stages 0 to 46 and hints 0 to 39 are numbered explicitly, while later members add names from 47
 * to 195 and from 40 to 57, mixed with aliases. Names in these enums can differ only by case yet
 * hold different values, so look up the number rather than trust a spelling.
 */
using Dravinix;

namespace Dravinix
{
	/// <summary>
	/// 教学的大阶段，用于划分引导时机
	/// </summary>
	public enum TutorialStage
	{
		/// <summary>
		/// LearnFight is 0, so a default or unset TutorialStage reads as the first stage.
		/// </summary>
		LearnFight = 0, //新手信息Mock【0】
		ChangeName = 1, //修改昵称【1】
		GetFirstReward = 2, //领取首次通关奖励【2】
		EnterBattlefield = 3, //首次进入战斗【3】
		OpenChest = 4, //开启第一个宝箱【4】
		RefitPlane = 5, //改造飞机提示【5】
		UpgradeTech = 6, //升级科技提示【6】
		SwitchPlane = 7, //切换到飞机页面展示【7】
		PilotAcademy = 8, //飞行员学院引导【8】

		NewbieTask = 9, //领取新手任务【9】
		SwitchWeapon = 10, //武器引导【10】
		NewbieTaskTip = 11, //领取每日任务指引【11】
		EnterMapAgain = 12, //再次进入主城【12】

		PilotAcademyTip = 13, //飞行员刷卡提示【13】
		ShowPlaneChar = 14, //展示飞机属性【14】
		MapRefresh = 15, //地图刷新飞机【15】
		OpenChestByKey = 16, //钥匙开启宝箱返回【16】
		LevelChallenge = 17, //关卡挑战【17】
		PrototypeEquip = 18, //原型机装备
		TeamUnlock = 19,
		FriendUnlock = 20,
		Laboratory = 21, //实验室

		GroupUnlock = 22, //集团解锁

		TerritoryUnlock = 23, //领土战解锁

		BpProp = 24,
		SznManUnlock = 25, //单季通行证开放
		AcePlane = 26, //王牌飞机

		ResourceBase = 27, //资源基地引导（只有点击左侧的星球按钮才能触发引导，其他地方都要跳过）
		DailyMission = 28, // 每日任务提示
		ShowBombWeapon = 29, // 炸弹使用引导
		AirbaseReward = 30, //基地战斗奖励展示
		AirBaseUnlock = 31, //空军基地解锁
		AirbaseCrystalFactory = 32, //晶矿工厂
		AirbaseRadar = 33, //雷达
		AirbaseRepository = 34, //仓库
		AirbasePowerStation = 35, //能源塔
		AirbaseDefend = 36, //防卫
		AirbaseDefenseHangar = 37, //防卫掩体
		AirbaseSeasonReward = 38, //基地单季奖励
		AirbaseSeasonScore = 39, // 基地单季战功
		AirbaseSeasonTech = 40, //基地单季科技
		FirstUnlockCloud = 41,//战区解锁云炸弹
		FirstFindEnemyAirBase = 42,//第一次探测到敌人基地
		BattleChestFull = 43, // 战斗宝箱满
		UnlockPlane = 44,
		MapLevelClear = 45,
		/// <summary>
		/// NULL 46 closes the hand-numbered run; Max and None further down are aliases of it.
		/// </summary>
		NULL = 46, //无意义
		// Named by the game's files; not listed above.
		A1M16 = 47,
		AceKnightUnlocked = 48,
		AceMenualGuide = 49,
		AirBase_Building = 50,
		AirbaseColProduce = 51,
		AirbaseEnemy_Gold = 52,
		Airbase_Countdown = 53,
		Airbase_Find = 54,
		Airbase_FindInfantry = 55,
		Airbase_FindSelect = 56,
		Airbase_FindTransport = 57,
		Airbase_FindTransportTaskSigIn = 58,
		Airbase_FirstFind = 59,
		Airbase_ManualCountdown = 60,
		Airbase_ManualCountdown2 = 61,
		Airbase_Recon = 62,
		Airbase_Research = 63,
		Airbase_ResearchCdTime = 64,
		BATTLE_7 = 65,
		BATTLE_PASS = 66,
		BattleModeUnlock = 67,
		Battle_Basic = 68,
		Battle_MgrOpen = 69,
		Battle_Operation = 70,
		Battle_StarterPackageRedDot = 71,
		BlueprintTransform = 72,
		Blueprint_AcePlaneProp = 73,
		BombHint = 74,
		Bomb_BombTab = 75,
		Bomb_HcmResearchTab = 76,
		Bomb_Market = 77,
		CHAT = 78,
		CHRISTMAS_COLUMN_COLLECT_MULTY = 79,
		CHRISTMAS_HELP_SANTA_GROW_SKIN = 80,
		COL_SATO = 81,
		COMMANDER_REPORT_1 = 82,
		CPARecruitSuccess = 83,
		ChangeAirPlane = 84,
		ChangeAlias = 85,
		Character = 86,
		Chest_ChestTrain_WholeTrain = 87,
		Chest_Train_ReplaceNow = 88,
		ClickAirbaseTech = 89,
		ClickFriendIcon = 90,
		ClickMakeSomethingNotice = 91,
		ClickMissileIcon = 92,
		ClickSkillLibrary = 93,
		ClickStandardDuel = 94,
		ClickTeamIcon = 95,
		ClickWorldIcon = 96,
		CloudUnlock = 97,
		CreateEquipment = 98,
		DailyTask_Open = 99,
		Diff = 100,
		Discount = 101,
		Discount_Level = 102,
		EnterMap = 103,
		EventBuff = 104,
		FIRST_PLANE_INTRO = 105,
		FRIENDSHIP = 106,
		FRIEND_ADD = 107,
		FRIEND_ROOM_OPEN = 108,
		FactoryRepairFuselege = 109,
		Fight = 110,
		FightButton = 111,
		FightNew = 112,
		Friend = 113,
		FriendsUnlock = 114,
		GetAttr = 115,
		GetEquipment = 116,
		GetPlane_Check = 117,
		GetPlane_Quit = 118,
		Headquarters = 119,
		INTO_PARTY = 120,
		Init = 121,
		Init_NewbeTipInHome = 122,
		Investigate_FindTreasure = 123,
		Investigate_MonsterAirbase = 124,
		JOIN_TEAM = 125,
		KeyOpenChest = 126,
		Lab = 127,
		Level10_GetBossChest = 128,
		Level10_Rebuild_AirBase = 129,
		Level12_Decrypt = 130,
		Level13_RevealByRadar = 131,
		Level1V1 = 132,
		LevelUp = 133,
		Level_FirstPlaneStage = 134,
		Levels_Basic = 135,
		Levels_STOP = 136,
		Levels_Train = 137,
		Loot = 138,
		Lv10_StartForgingEngine = 139,
		MapBuilding_MgrOpen = 140,
		Market_Bombe = 141,
		/// <summary>
		/// Max equals NULL, 46, not the highest stage, so a bound taken from Max covers only 0 to
		/// 46 and leaves out 47 to 195.
		/// </summary>
		Max = NULL,
		/// <summary>
		/// NONE 143 differs from None, which is 46 through NULL, so a case-insensitive parse cannot
		/// tell the two apart.
		/// </summary>
		NONE = 143,
		NewBie = 144,
		NewPlayer_End = 145,
		NewbieReward = 146,
		None = NULL,
		OpenPlanePage = 148,
		PLANE_SELECTION = 149,
		PVP_TRIAL_REWARD = 150,
		PilotAcademyClick = 151,
		PilotAcademyIntroduce = 152,
		PilotCollege = 153,
		PilotCollegeTips = 154,
		Pilot_Tab = 155,
		PlaneLock = 156,
		PlaneStrengthen = 157,
		PlatoonUnlock = 158,
		PowerStation = 159,
		ProtoLab = 160,
		RESEARCH_SLOT_UNLOCK_START = 161,
		RESEARCH_UNLOCK_END = 162,
		RESOURCE_BASE_UNLOCK_B = 163,
		REVOLVER = 164,
		Roulette = 165,
		SPBOSS = 166,
		SR = 167,
		SeasonManual = 168,
		SeasonManualUnlock = 169,
		SeizeResources = 170,
		Shop1 = 171,
		Social = 172,
		SquadUnlock = 173,
		StageWeapon = 174,
		Stage_10 = 175,
		Start = 176,
		Store_FC_Filter = 177,
		TRAIN = 178,
		TS_16 = 179,
		TS_21 = 180,
		TUTORIAL_1_FINISH = 181,
		TerritoryWarsUnlock = 182,
		Tutorial31 = 183,
		TwentyOne_BEx_ChestOpen = 184,
		TwentyOne_BEx_ChestSlot = 185,
		UNLOCK_CHEST = 186,
		Upgrade = 187,
		Upgrade_Chest = 188,
		Use_SearchMenu = 189,
		WEAPON_TUTORIAL_GET = 190,
		Weapon = 191,
		X5106 = 192,
		ZeroC = 193,
		初级雷达 = 194,
		/// <summary>
		/// 攻击命令 195 is the highest stage; a member appended without a value would take 196.
		/// </summary>
		攻击命令 = 195,
	}


	//引导对应的提示，属于教学的表现层
	public enum TutorialHint
	{
		/// <summary>
		/// welcomeFight 0 is the default TutorialHint.
		/// </summary>
		welcomeFight = 0, //欢迎您加入空军
		letsTrain = 1, //为了能安全降落，我们先来飞一飞
		introPlane = 2, //第一场    飞机熟悉     野外-重力分布球  飞行员开场白：这就是我们现在驾驶的飞机，它是。。。。。。等待玩家接受引导后连续弹下面两条
		selectAControl = 3, //请选择一个控制器
		joystickSelected = 4, //已选择虚拟摇杆
		joystickLeft = 5, //左操控引导
		joystickRight = 6, //右转操控引导
		joystickUpOrDown = 7, //上下操控引导
		acceSelected = 8, //已选择晃动控制器
		calibrateStart = 9, //开始校准    （双击的时候出现）
		calibrateCompleted = 10, //校准完成   （双击后，飞行5s后出现）
		leftTilt = 11, //左倾斜引导
		rightTilt = 12, //右倾斜引导
		tiltCompleted = 13, //转弯完成（倾斜引导左右都完成后出现）
		rollIntro = 14, //空翻介绍
		leftRoll = 15, //左空翻
		rightRoll = 16, //右空翻
		horiRollCompleted = 17, //水平翻滚完成
		backflip = 18, //后空翻
		introWeaponSys = 19, //武器系统介绍
		fireMissile = 20, //导弹发射引导
		fireCannon = 21, //机炮发射引导
		startRealCombat = 22, //开始实际演练
		followRadar = 23, //出现敌机时提示雷达
		enemyKilled = 24, //成功锁定敌人
		returnToHangar = 25, //消灭所有敌人返回
		rollCompleted = 26, //空翻引导完成
		findEnemy = 27, //出发到阵地外寻找敌人
		fightCompleted = 28, //第一场演练完成
		welcomeHangar = 29, //欢迎到机库
		thankPurchase = 30, //感谢购买
		useNewPlaneToFight = 31, //使用新战机参加战斗
		changeName = 32, //修改ID引导
		rentSeniorWeapon = 33, //租赁高级武器介绍
		rentCompleted = 34, //租赁高级武器完成
		rentNoAmountLimit = 35, //云炸弹没有数量限制
		crystalIntro = 36, //魔晶熔炉介绍
		unlockEquipCreate = 37, //解锁打造界面
		crystalPresent = 38, //赠送魔晶熔炉
		/// <summary>
		/// engineCreated 39 ends the commented hints; the names below start at Calibrate 40 and
		/// reach IntroPlane 57.
		/// </summary>
		engineCreated = 39, //已经获打造MK1引擎，可以进行安装
		// Named by the game's files; not listed above.
		FlyComplete = 47,
		FlyToRight = 49,
		FlipFlopComplete = 46,
		FireWeaponComplete = 44,
		/// <summary>
		/// FireCannon, FireMissile, LeftRoll, RightRoll, LeftTilt and RightTilt are aliases of
		/// their lowercase forms, sharing the values 21, 20, 15, 16, 11 and 12.
		/// </summary>
		FireCannon = fireCannon,
		DestroyEnemyComplete = 43,
		CalibrateComplete = 41,
		LeftRoll = leftRoll,
		SelectControlPadMode = 54,
		LeftTilt = leftTilt,
		RightRoll = rightRoll,
		Welcome = 56,
		FlipFlop = 45,
		FlyUpOrDown = 50,
		FollowMe = 51,
		/// <summary>
		/// IntroPlane 57 is not introPlane 2, and Welcome 56 is not welcomeFight 0; these pairs
		/// differ in value despite their close names.
		/// </summary>
		IntroPlane = 57,
		SelectGravityMode = 55,
		RightTilt = rightTilt,
		IntroRoll = 52,
		Calibrate = 40,
		ComeBackToHangar = 42,
		RollComplete = 53,
		FlyToLeft = 48,
		/// <summary>
		/// An unnumbered member after FireMissile 20 would become 21, the value of fireCannon.
		/// </summary>
		FireMissile = fireMissile,
	}
}
