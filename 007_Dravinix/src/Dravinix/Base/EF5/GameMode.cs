/*
 * Lists game mode codes as an int-backed enum. The members before NULL are grouped by region and
 * value band: real-time PvP at 0 to 3, 101 to 103 and 201 to 203, AI and boss modes at 51 to 65,
 * 301 to 309 and 351 to 352, and test modes at 900 and 901. From Auto onward a long block of
 * further names takes values from 5000 upward, mostly one apart, and a few of them reuse an
 * earlier member's value as aliases. When two members share a value, Enum.ToString and
 * Enum.GetName return one of those names, and .NET does not say which.
 */
namespace Dravinix.Base.EF5
{
    /// <summary>
    /// EF5 游戏模式
    /// </summary>
    public enum GameMode
    {
        #region -------------------------------- RT：PVP
        /// <summary>
        /// 新手教程
        /// </summary>
        TUTORIAL = 0,

        /// <summary>
        /// Photon 1v1
        /// </summary>
        PHOTON_VER_1V1 = 1,

        /// <summary>
        /// Photon 2v2
        /// </summary>
        PHOTON_VER_2V2 = 2,

        /// <summary>
        /// Photon 4v4
        /// </summary>
        PHOTON_VER_4V4 = 3,

        /// <summary>
        /// Photon 冠蓝海  pvp模式
        /// </summary>
        PHOTON_VER_CHAMPIONSLEAGUE_1 = 101,

        /// <summary>
        /// Photon 冠蓝海  pvp模式
        /// </summary>
        PHOTON_VER_CHAMPIONSLEAGUE_2 = 102,
        
        /// <summary>
        /// Photon 冠蓝海 pvp模式
        /// </summary>
        PHOTON_VER_CHAMPIONSLEAGUE_3 = 103,

        /// <summary>
        /// Photon 不死战 - 阵营军旗
        /// </summary>
        PHOTON_INFINITE_BATTLE_CAMPFLAG = 201,

        /// <summary>
        /// Photon 不死战 - 个人混战
        /// </summary>
        PHOTON_INFINITE_BATTLE_SINGLESCUFFLE = 202,

        /// <summary>
        /// Photon 不死战 - 联合截击
        /// </summary>
        PHOTON_INFINITE_BATTLE_FLEETSTRIKE = 203,
        #endregion

        #region -> 51 ~ : AI + Boss
        /// <summary>
        /// 公会：地块战
        /// </summary>
        Territory = 51,

        /// <summary>
        /// Col.Sato - 复活蛇的歌
        /// </summary>
        ColSato = 61,

        /// <summary>
        /// LtGen.Victor - 国王空军
        /// </summary>
        LtGenVictor = 62,

        /// <summary>
        /// 血条模式 - 舰队战（CarrierOrLiner）
        /// </summary>
        CLG_SC = 63,

        /// <summary>
        /// 血条模式 - 巡洋舰歼灭战（Battle）
        /// </summary>
        CLG_BB = 64,

        /// <summary>
        /// 血条模式 - 潜艇歼灭战（Dock）
        /// </summary>
        CLG_SDW = 65,

        /// <summary>
        /// 标准防卫模式
        /// </summary>
        Map_Defence = 301,
    
        /// <summary>
        /// 标准单挑模式
        /// </summary>
        Map_Duel = 302,

        /// <summary>
        /// 标准生存模式
        /// </summary>
        Map_Survival = 303,

        /// <summary>
        /// 标准拉锯模式
        /// </summary>
        Map_Blitz = 304,
        
        /// <summary>
        /// 标准间谍模式
        /// </summary>
        Map_Spy = 305,
        
        /// <summary>
        /// 标准扫荡模式
        /// </summary>
        Map_Sweep = 306,
        
        /// <summary>
        /// 标准无人机战
        /// </summary>
        Map_Pilotless = 307,

        /// <summary>
        /// 标准空袭模式
        /// </summary>
        Map_AirRaid = 308,

        /// <summary>
        /// 歼灭Boss
        /// </summary>
        Map_Boss = 309,

        /// <summary>
        /// 单机版塞模式
        /// </summary>
        DrGhost = 351,

        //单机空军战斗
        Airbase = 352,

        #endregion

        #region -> 900~ : Test
        /// <summary>
        /// In the test band only 900 and 901 are used.
        /// </summary>
        Test = 900,

        /// <summary>
        /// 单机自由飞行
        /// </summary>
        OfflineFreeFly = 901,
        #endregion

        /// <summary>
        /// NULL is an ordinary member with the value 999, not a null reference. default(GameMode)
        /// is 0, which is TUTORIAL, so a GameMode field that was never set reads as TUTORIAL rather
        /// than NULL.
        /// </summary>
        NULL = 999,
        // Named by the game's files; not listed above.
        Auto = 5000,
        /// <summary>
        /// From here on the values mostly rise by one in declaration order. The exceptions are the
        /// aliases and the Map names without an underscore at 5351 to 5358.
        /// </summary>
        MISSION_BattlefieldDefend = 5001,
        EF5_TUTORIAL = 5002,
        GT_AIRBASE_BATTLE = 5003,
        /// <summary>
        /// NotSet is a plain member with its own value, as are None, Undefined, UNKNOWN, Unknown,
        /// Invalid, invalid and GM_None further down. None of them equals default(GameMode), which
        /// is 0.
        /// </summary>
        NotSet = 5004,
        City_PVE_HARD = 5005,
        GM_LTFIGHT_S2 = 5006,
        /// <summary>
        /// Sweep (5007) and SWEEP (5015) differ only in case but are separate members with separate
        /// values. Parsing by name must use the exact case to get a definite member.
        /// </summary>
        Sweep = 5007,
        Leader = 5008,
        B2CoOp = 5009,
        Campaign = 5010,
        Mission_SaveCaptain = 5011,
        InfiniteRevivalMode = 5012,
        Map_Pat = 5013,
        Normal = 5014,
        SWEEP = 5015,
        /// <summary>
        /// LTGenVictor is an alias that takes LtGenVictor's value, 62, so the two compare equal. A
        /// switch cannot have a case for each, because C# rejects duplicate case labels.
        /// </summary>
        LTGenVictor = LtGenVictor,
        NORMAL_LEVEL_MODE = 5016,
        CrossBattle = 5017,
        MotoShootMultiCrew = 5018,
        Arena = 5019,
        InfiniteSpace = 5020,
        AAMissileBattle = 5021,
        Animus = 5022,
        Mission_Repel = 5023,
        GT_LTGENVICTOR_BATTLE = 5024,
        Pvp1v1 = 5025,
        GM_CustomLayer_TeamVS = 5026,
        Empire_War = 5027,
        /// <summary>
        /// MapDuel breaks the run with 5351. It and the other Map names without an underscore
        /// (MapBlitz, MapDefence, MapSweep, MapBoss, MapAirRaid, MapPilotless and MapSurvival) take
        /// 5351 to 5358, above the last sequential value 5350. They are also distinct from Map_Duel
        /// and the other underscore forms at 301 to 309.
        /// </summary>
        MapDuel = 5351,
        AirSupAtk = 5028,
        CruiseMissile = 5029,
        DuraPlus = 5030,
        InfinitewarCampFlag = 5031,
        AirFleet = 5032,
        /// <summary>
        /// DUEL (5033), Duel (5273), Map_Duel (302) and MapDuel (5351) are four distinct values.
        /// </summary>
        DUEL = 5033,
        SeaFleet = 5034,
        GM_LtGenVictor = 5035,
        RedAndBlueGameMode = 5036,
        WEEKDAY_SpeedBonus_MODE = 5037,
        CampaignUltimate = 5038,
        Mode_VSBattle = 5039,
        InfiniteBattleFleetStrike = 5040,
        VS1V1 = 5041,
        TourBattle_R = 5042,
        AirbaseFacilityTestMode = 5043,
        TutorialMission = 5044,
        AirInfinite = 5045,
        HandlingTraining = 5046,
        InfiniteBattleNewPlayer = 5047,
        ALL = 5048,
        MotoShootMultiPvePractise = 5049,
        FourPlayer = 5050,
        /// <summary>
        /// Mode_Max is 5051 while the members run up to 5358, so it is not an upper bound of the
        /// enum. GM_Max (5322), NUM (5066) and ALL (5048) are ordinary values in the same way.
        /// </summary>
        Mode_Max = 5051,
        EW1v1Mode = 5052,
        SeasonManual_Friend = 5053,
        EF5_INFINITE_MODE = 5054,
        GM_None = 5055,
        OpenChampionsLeague = 5056,
        Pve_InfiniteBattle_SingleScuffle = 5057,
        GM_WOLF_INFINITE_2V2 = 5058,
        GT_FFA_1V1 = 5059,
        Invalid = 5060,
        ChampionLeague2 = 5061,
        EF5_WCS2018_3 = 5062,
        GT_INFINITEBATTLE_COMPETITION = 5063,
        TwoVTwo = 5064,
        PVP = 5065,
        NUM = 5066,
        CampScuffle = 5067,
        Pve_InfiniteBattle_CampFlag = 5068,
        None = 5069,
        GT_SINGLE_BLITZ = 5070,
        ChampionsLeagueGroupCompetition = 5071,
        ChampionsLeague_2V2 = 5072,
        MapBlitz = 5352,
        SIEGEWAR_BasePVE = 5073,
        Mission_KillAll_EnemyWave = 5074,
        GM_CustomLayer_VS = 5075,
        MapDefence = 5353,
        TANK = 5076,
        FelFire = 5077,
        PILOTLESS = 5078,
        MotoShootMultiPvpDefence = 5079,
        Airstrike = 5080,
        GT_SINGLE_FORTRESS = 5081,
        Activity = 5082,
        Pvp_3v3 = 5083,
        ChampionsLeague_3V3 = 5084,
        GT_COLLEGE_BATTLE = 5085,
        Fleet_Strike_RadarConvoy = 5086,
        GT_COLSATO_BATTLE = 5087,
        ScoutExerciseArea = 5088,
        Mission_KillAll_Time = 5089,
        Mission_KillAll = 5090,
        EF5_2V2 = 5091,
        Volvision = 5092,
        /// <summary>
        /// Pilotless (5093) and PILOTLESS (5078) differ only in case, and each is distinct from
        /// Map_Pilotless (307) and MapPilotless (5357).
        /// </summary>
        Pilotless = 5093,
        ChampionsLeague = 5094,
        EF5_PVP_REVIEW = 5095,
        Infinite_Melee = 5096,
        TwoVsTwoMode = 5097,
        Pvp_OfficerMissionHeavy = 5098,
        AirBattle = 5099,
        EF5_4V4 = 5100,
        TimeLimit = 5101,
        DEFENCE = 5102,
        Territory_ThreeP = 5103,
        GT_SINGLE_DEATHMATCH = 5104,
        GM_PETTY_BATTLE = 5105,
        FleetStrike2V2_3 = 5106,
        MotoShootMultiPvpRank = 5107,
        TerritoryCapture = 5108,
        FreeCoop = 5109,
        EF5_FleetRaid = 5110,
        Mission_KillBoss = 5111,
        JavelinCommandos = 5112,
        /// <summary>
        /// Instructuion is an alias of Normal with the value 5014, not a new value. The run skips
        /// 5113 here and continues with Pvp2v2 at 5114.
        /// </summary>
        Instructuion = Normal,
        Pvp2v2 = 5114,
        GT_FFA_2V2 = 5115,
        InfiniteBattle_FleetStrikeInfiniteBattle = 5116,
        H4VS4 = 5117,
        LEVEL_CHALLENGE_MODE = 5118,
        AIRBASE_RenYehun = 5119,
        ChampionsLeague_1v1_Normal = 5120,
        Classic = 5121,
        GT_MONSTER_BATTLE = 5122,
        BattleRoyale = 5123,
        FreeScuffle = 5124,
        CHLLENGE_TOTEM_MODE = 5125,
        ChampionLeague1 = 5126,
        SIEGEWAR_BaseEscort = 5127,
        Pve_DrGhost = 5128,
        DEFENSE_PLANE_CONFIRM = 5129,
        GM_PLANET_DRONE_BATTLE = 5130,
        Pve_ChampionsLeagueSolo = 5131,
        /// <summary>
        /// SURVIVAL (5132) and Survival (5155) are two members whose names differ only in case.
        /// </summary>
        SURVIVAL = 5132,
        Map_Europe = 5133,
        TIMELESS_BATTLE = 5134,
        ShuiJing = 5135,
        IslandTotalPower = 5136,
        GT_ALIENATTACK_BATTLE = 5137,
        WEEKDAY_HardBonus_MODE = 5138,
        SeekAndDestory = 5139,
        Cooperate = 5140,
        TotalDominationMode = 5141,
        PhotonFairMatch = 5142,
        GM_TEST_BOSS = 5143,
        Level = 5144,
        Pvp_10v10 = 5145,
        GT_SINGLE_UAV = 5146,
        EpicsKnockout = 5147,
        Map_Normal = 5148,
        /// <summary>
        /// BLITZ (5149) and Blitz (5250) are separate from each other and from Map_Blitz (304) and
        /// MapBlitz (5352).
        /// </summary>
        BLITZ = 5149,
        Map_School = 5150,
        Mission_PointMatch = 5151,
        LimitActivitySingleScuffle = 5152,
        Pvp3v3 = 5153,
        ChampionsLeague_SingleScuffle = 5154,
        Survival = 5155,
        GT_BOSS_BATTLE = 5156,
        DuelBattle_VS_AI = 5157,
        VS4V4 = 5158,
        GM_LTFIGHT_S1 = 5159,
        Pve_LimitedTimeActivity_Gard = 5160,
        ChampionLeague3 = 5161,
        Revive = 5162,
        AIBattle = 5163,
        Hackdown = 5164,
        Battle = 5165,
        ShipWar = 5166,
        ex7v7 = 5167,
        ChampionsLeague_1v1_Final = 5168,
        EF5_FIGHT_DEFEND = 5169,
        ChampionsLeagueFinalCompetition = 5170,
        InfiniteBattle_SingleScuffleInfiniteBattle = 5171,
        Mission_Calc_Cost = 5172,
        /// <summary>
        /// Tutorial is an alias of TUTORIAL, whose value 0 is the enum's default. Comparing against
        /// either name therefore matches a GameMode that was never assigned.
        /// </summary>
        Tutorial = TUTORIAL,
        HunterKiller = 5173,
        Pvp_Territory = 5174,
        FourVS_FourDouble = 5175,
        invalid = 5176,
        Smart = 5177,
        Training = 5178,
        TutoNormal = 5179,
        SinglePlayer = 5180,
        ChampionsLeague_Group = 5181,
        GT_FFA_4V4 = 5182,
        EF5_1V1 = 5183,
        Solo = 5184,
        B4 = 5185,
        Pve_LimitedTimeActivity_Passcode = 5186,
        OnlyPVEOutpost = 5187,
        Island2 = 5188,
        Defending = 5189,
        GT_CLGROUP_BATTLE = 5190,
        BattleMode = 5191,
        Champions_Match_03 = 5192,
        Col = 5193,
        Pve_ChampionsLeagueTeam = 5194,
        AirBaseShip = 5195,
        DeploymentAirbase = 5196,
        ObserverInfinite = 5197,
        MotoShootMultiPveChallenge = 5198,
        ChampionsLeague_FleetStrike = 5199,
        Pve_InfiniteBattle_Campaign = 5200,
        Pvp_OfficerMissionLight = 5201,
        GT_CHAMPIONS_LEAGUE = 5202,
        Champions_Match_02 = 5203,
        FleetStrike = 5204,
        AirSupremacy_FleetRaid = 5205,
        SPY = 5206,
        Infinite = 5207,
        AirSupremacy_CTFFirstStrike = 5208,
        Mode_SpecialForces = 5209,
        Raid = 5210,
        GT_WORLDBOSS_BATTLE = 5211,
        MapSweep = 5354,
        AirBaseWarRoom = 5212,
        Map_Pakistan = 5213,
        Infinite_CampFlag = 5214,
        VS2V2 = 5215,
        QuickStrike = 5216,
        ColSatoBattle = 5217,
        InfiniteBattle201 = 5218,
        TIMING_CHALLENGE_MODE = 5219,
        StealthStrike = 5220,
        SeaOfFog = 5221,
        Pve_LimitedTimeActivity_Gard_Extreme = 5222,
        InfiniteBattle_CampFlagInfiniteBattle = 5223,
        ChampionsLeague_1v1 = 5224,
        Boss = 5225,
        PVP_STIME = 5226,
        Mode_FlagCaptureMode = 5227,
        /// <summary>
        /// AirStrike (5228) and Airstrike (5080) differ only in the case of one letter and have
        /// different values.
        /// </summary>
        AirStrike = 5228,
        NavalBase = 5229,
        MotoShootMultiPvePVPAssist = 5230,
        ScoreChallenge = 5231,
        MapBoss = 5355,
        DeathMatch = 5232,
        /// <summary>
        /// CLGSC is an alias of CLG_SC with the value 63, so Enum.GetName(typeof(GameMode), 63) may
        /// return either name.
        /// </summary>
        CLGSC = CLG_SC,
        Tournament = 5233,
        BalloonBomb = 5234,
        Rookie = 5235,
        InfiniteBattleFinal = 5236,
        UNKNOWN = 5237,
        ANCHORAGE = 5238,
        EF5_WCS2018_2 = 5239,
        EF5_DuelOf400 = 5240,
        AirfightInfinity = 5241,
        /// <summary>
        /// LtGenVictorBattle (5242) is its own value, apart from LtGenVictor (62), GM_LtGenVictor
        /// (5035) and GT_LTGENVICTOR_BATTLE (5024).
        /// </summary>
        LtGenVictorBattle = 5242,
        FleetRaid = 5243,
        /// <summary>
        /// EMPIRE_WAR (5244) and Empire_War (5027) are two members whose names differ only in case.
        /// </summary>
        EMPIRE_WAR = 5244,
        InfiniteBattleCampFlag = 5245,
        TeamBattleChallenge = 5246,
        AntiAir_L = 5247,
        Cliffs = 5248,
        GM_TEST1V1 = 5249,
        Blitz = 5250,
        SingleMission = 5251,
        TerritoryBattle = 5252,
        GT_SINGLE_SWEEPING = 5253,
        Undefined = 5254,
        InfiniteBattle203 = 5255,
        GM_CP = 5256,
        AirSupCfm = 5257,
        Worldguard = 5258,
        Mission_SaveShip = 5259,
        Endless = 5260,
        InfiniteBattleSingleScuffle = 5261,
        ChampionsLeague_CampFlag = 5262,
        ChampionsLeague_Final = 5263,
        ArenaSingle = 5264,
        TerritoryProject = 5265,
        MissionTraining = 5266,
        Island5 = 5267,
        GiantBossBattle = 5268,
        TheEliteKnockout = 5269,
        AirbaseDefense = 5270,
        InfiniteBattleSingle = 5271,
        SCORE_CHANLLENGE_MODE = 5272,
        Duel = 5273,
        /// <summary>
        /// TMDG is a second alias of Normal, so Normal, Instructuion and TMDG all share 5014.
        /// Enum.GetNames lists all three, but a value of 5014 prints as only one of them. The run
        /// skips 5274 here and resumes at 5275.
        /// </summary>
        TMDG = Normal,
        Infinite_Fleet = 5275,
        EW008GameMode = 5276,
        H2VS2 = 5277,
        ChampionsLeagueGroupQualifying = 5278,
        PhotonNormal = 5279,
        MotoShootMultiPveNormal = 5280,
        PVP_RealTime = 5281,
        EF5_WCS2018_1 = 5282,
        AlphaInfiniteBattleCampFlag = 5283,
        InfiniteBattleField = 5284,
        MotoShootMultiPvpAggressive = 5285,
        B2 = 5286,
        BossMissionPvE = 5287,
        EF5_AIR_BASE = 5288,
        AIRRAID = 5289,
        FriendlyInvitation = 5290,
        MapAirRaid = 5356,
        EF5_ControlPoint = 5291,
        SeasonManual = 5292,
        GroupBattle = 5293,
        BayCaptain = 5294,
        SingleScuffle = 5295,
        Islands = 5296,
        LimitActivityFleetStrike = 5297,
        LimitActivityCampFlag = 5298,
        GM_TEST2V2 = 5299,
        GT_SINGLE_BOMING = 5300,
        TrainGround = 5301,
        MapPilotless = 5357,
        GT_SINGLE_SPACE = 5302,
        GM_EMPIRE_SCRAMBLE = 5303,
        InfiniteGraveyardPvpCamp = 5304,
        GT_TFH_BATTLE = 5305,
        H1VS1 = 5306,
        Dyke = 5307,
        FourVFour = 5308,
        PVE_1v1 = 5309,
        ChampionsLeagueClassic = 5310,
        Auction = 5311,
        PlayerFlagGraveyardPvp = 5312,
        Champions_Match_01 = 5313,
        TERRITORY_WAR_MODE = 5314,
        ATTACK_PLANE_CONFIRM = 5315,
        Team2V2 = 5316,
        OneVOne = 5317,
        ShootWingman = 5318,
        BOSSATTACK = 5319,
        ATTACK_PLANE_CONFIRM_WITH_TIMER = 5320,
        GM_TEST2V2_DARE = 5321,
        GM_Max = 5322,
        WWII = 5323,
        GT_DRGHOST_BATTLE = 5324,
        InfiniteBattle = 5325,
        GT_SINGLE_SURVIVAL = 5326,
        Espionage = 5327,
        MapSurvival = 5358,
        CampFight = 5328,
        MotoShootMultiPveQuick = 5329,
        FlagRoom = 5330,
        LegionSiege = 5331,
        Map_Sudan = 5332,
        EF5_PRACTICE = 5333,
        RaidedBattle = 5334,
        WEEKDAY_ChapterBonus_MODE = 5335,
        PhotonTerritory = 5336,
        Mode_Meteorite = 5337,
        Unknown = 5338,
        TerritoryWar = 5339,
        GM_LTFIGHT_S3 = 5340,
        ChampionsLeague_10V10 = 5341,
        GOLD_TROVE_MODE = 5342,
        AirSupremacy_GraveyardScuffle = 5343,
        Pve_Airbase = 5344,
        EW_200V200 = 5345,
        Map_China = 5346,
        Map_USA = 5347,
        Pve_ChampionsLeagueMoreTeam = 5348,
        Pvp_5v5 = 5349,
        /// <summary>
        /// LimitedTimeBattle ends the sequential run at 5350. C# accepts duplicate enum values
        /// without any warning, so check a new member's value against every existing one, including
        /// the aliases and the 5351 to 5358 block.
        /// </summary>
        LimitedTimeBattle = 5350,
    }
}
