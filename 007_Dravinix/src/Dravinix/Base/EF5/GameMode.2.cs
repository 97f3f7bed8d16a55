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
        /// Test values start at 900, well above every gameplay block: 0–3, 51–65, 101–103, 201–203
        /// and 301–352. The 51–65 AI and Boss block is declared after the 1xx and 2xx PVP values.
        /// All values are explicit, so declaration order does not affect them.
        /// </summary>
        Test = 900,

        /// <summary>
        /// 单机自由飞行
        /// </summary>
        OfflineFreeFly = 901,
        #endregion

        /// <summary>
        /// 999 sits outside every other block. Unlike TUTORIAL, which is 0 and so is also the
        /// default of an unset GameMode, 999 gives an explicit "no mode" value.
        /// </summary>
        NULL = 999,
        // Named by the game's files; not listed above.
        AAMissileBattle = 1000,
        AIBattle = 1001,
        AIRBASE_RenYehun = 1002,
        AIRRAID = 1003,
        ALL = 1004,
        ANCHORAGE = 1005,
        ATTACK_PLANE_CONFIRM = 1006,
        ATTACK_PLANE_CONFIRM_WITH_TIMER = 1007,
        Activity = 1008,
        AirBaseShip = 1009,
        AirBaseWarRoom = 1010,
        AirBattle = 1011,
        AirFleet = 1012,
        AirInfinite = 1013,
        AirStrike = 1014,
        AirSupAtk = 1015,
        AirSupCfm = 1016,
        AirSupremacy_CTFFirstStrike = 1017,
        AirSupremacy_FleetRaid = 1018,
        AirSupremacy_GraveyardScuffle = 1019,
        AirbaseDefense = 1020,
        AirbaseFacilityTestMode = 1021,
        AirfightInfinity = 1022,
        Airstrike = 1023,
        AlphaInfiniteBattleCampFlag = 1024,
        Animus = 1025,
        AntiAir_L = 1026,
        Arena = 1027,
        ArenaSingle = 1028,
        Auction = 1029,
        Auto = 1030,
        B2 = 1031,
        B2CoOp = 1032,
        B4 = 1033,
        BLITZ = 1034,
        BOSSATTACK = 1035,
        BalloonBomb = 1036,
        Battle = 1037,
        BattleMode = 1038,
        BattleRoyale = 1039,
        BayCaptain = 1040,
        Blitz = 1041,
        Boss = 1042,
        BossMissionPvE = 1043,
        CHLLENGE_TOTEM_MODE = 1044,
        CLGSC = CLG_SC,
        CampFight = 1045,
        CampScuffle = 1046,
        Campaign = 1047,
        CampaignUltimate = 1048,
        ChampionLeague1 = 1049,
        ChampionLeague2 = 1050,
        ChampionLeague3 = 1051,
        ChampionsLeague = 1052,
        ChampionsLeagueClassic = 1053,
        ChampionsLeagueFinalCompetition = 1054,
        ChampionsLeagueGroupCompetition = 1055,
        ChampionsLeagueGroupQualifying = 1056,
        ChampionsLeague_10V10 = 1057,
        ChampionsLeague_1v1 = 1058,
        ChampionsLeague_1v1_Final = 1059,
        ChampionsLeague_1v1_Normal = 1060,
        ChampionsLeague_2V2 = 1061,
        ChampionsLeague_3V3 = 1062,
        ChampionsLeague_CampFlag = 1063,
        ChampionsLeague_Final = 1064,
        ChampionsLeague_FleetStrike = 1065,
        ChampionsLeague_Group = 1066,
        ChampionsLeague_SingleScuffle = 1067,
        Champions_Match_01 = 1068,
        Champions_Match_02 = 1069,
        Champions_Match_03 = 1070,
        City_PVE_HARD = 1071,
        Classic = 1072,
        Cliffs = 1073,
        Col = 1074,
        ColSatoBattle = 1075,
        Cooperate = 1076,
        CrossBattle = 1077,
        CruiseMissile = 1078,
        DEFENCE = 1079,
        DEFENSE_PLANE_CONFIRM = 1080,
        DUEL = 1081,
        DeathMatch = 1082,
        Defending = 1083,
        DeploymentAirbase = 1084,
        Duel = 1085,
        DuelBattle_VS_AI = 1086,
        DuraPlus = 1087,
        Dyke = 1088,
        EF5_1V1 = 1089,
        EF5_2V2 = 1090,
        EF5_4V4 = 1091,
        EF5_AIR_BASE = 1092,
        EF5_ControlPoint = 1093,
        EF5_DuelOf400 = 1094,
        EF5_FIGHT_DEFEND = 1095,
        EF5_FleetRaid = 1096,
        EF5_INFINITE_MODE = 1097,
        EF5_PRACTICE = 1098,
        EF5_PVP_REVIEW = 1099,
        EF5_TUTORIAL = 1100,
        EF5_WCS2018_1 = 1101,
        EF5_WCS2018_2 = 1102,
        EF5_WCS2018_3 = 1103,
        EMPIRE_WAR = 1104,
        EW008GameMode = 1105,
        EW1v1Mode = 1106,
        EW_200V200 = 1107,
        Empire_War = 1108,
        Endless = 1109,
        EpicsKnockout = 1110,
        Espionage = 1111,
        FelFire = 1112,
        FlagRoom = 1113,
        FleetRaid = 1114,
        FleetStrike = 1115,
        FleetStrike2V2_3 = 1116,
        Fleet_Strike_RadarConvoy = 1117,
        FourPlayer = 1118,
        FourVFour = 1119,
        FourVS_FourDouble = 1120,
        FreeCoop = 1121,
        FreeScuffle = 1122,
        FriendlyInvitation = 1123,
        GM_CP = 1124,
        GM_CustomLayer_TeamVS = 1125,
        GM_CustomLayer_VS = 1126,
        GM_EMPIRE_SCRAMBLE = 1127,
        GM_LTFIGHT_S1 = 1128,
        GM_LTFIGHT_S2 = 1129,
        GM_LTFIGHT_S3 = 1130,
        GM_LtGenVictor = 1131,
        GM_Max = 1132,
        GM_None = 1133,
        GM_PETTY_BATTLE = 1134,
        GM_PLANET_DRONE_BATTLE = 1135,
        GM_TEST1V1 = 1136,
        GM_TEST2V2 = 1137,
        GM_TEST2V2_DARE = 1138,
        GM_TEST_BOSS = 1139,
        GM_WOLF_INFINITE_2V2 = 1140,
        GOLD_TROVE_MODE = 1141,
        GT_AIRBASE_BATTLE = 1142,
        GT_ALIENATTACK_BATTLE = 1143,
        GT_BOSS_BATTLE = 1144,
        GT_CHAMPIONS_LEAGUE = 1145,
        GT_CLGROUP_BATTLE = 1146,
        GT_COLLEGE_BATTLE = 1147,
        GT_COLSATO_BATTLE = 1148,
        GT_DRGHOST_BATTLE = 1149,
        GT_FFA_1V1 = 1150,
        GT_FFA_2V2 = 1151,
        GT_FFA_4V4 = 1152,
        GT_INFINITEBATTLE_COMPETITION = 1153,
        GT_LTGENVICTOR_BATTLE = 1154,
        GT_MONSTER_BATTLE = 1155,
        GT_SINGLE_BLITZ = 1156,
        GT_SINGLE_BOMING = 1157,
        GT_SINGLE_DEATHMATCH = 1158,
        GT_SINGLE_FORTRESS = 1159,
        GT_SINGLE_SPACE = 1160,
        GT_SINGLE_SURVIVAL = 1161,
        GT_SINGLE_SWEEPING = 1162,
        GT_SINGLE_UAV = 1163,
        GT_TFH_BATTLE = 1164,
        GT_WORLDBOSS_BATTLE = 1165,
        GiantBossBattle = 1166,
        GroupBattle = 1167,
        H1VS1 = 1168,
        H2VS2 = 1169,
        H4VS4 = 1170,
        Hackdown = 1171,
        HandlingTraining = 1172,
        HunterKiller = 1173,
        Infinite = 1174,
        InfiniteBattle = 1175,
        InfiniteBattle201 = 1176,
        InfiniteBattle203 = 1177,
        InfiniteBattleCampFlag = 1178,
        InfiniteBattleField = 1179,
        InfiniteBattleFinal = 1180,
        InfiniteBattleFleetStrike = 1181,
        InfiniteBattleNewPlayer = 1182,
        InfiniteBattleSingle = 1183,
        InfiniteBattleSingleScuffle = 1184,
        InfiniteBattle_CampFlagInfiniteBattle = 1185,
        InfiniteBattle_FleetStrikeInfiniteBattle = 1186,
        InfiniteBattle_SingleScuffleInfiniteBattle = 1187,
        InfiniteGraveyardPvpCamp = 1188,
        InfiniteRevivalMode = 1189,
        InfiniteSpace = 1190,
        Infinite_CampFlag = 1191,
        Infinite_Fleet = 1192,
        Infinite_Melee = 1193,
        InfinitewarCampFlag = 1194,
        Instructuion = 1195,
        Invalid = 1196,
        Island2 = 1197,
        Island5 = 1198,
        IslandTotalPower = 1199,
        Islands = 1200,
        JavelinCommandos = 1201,
        LEVEL_CHALLENGE_MODE = 1202,
        LTGenVictor = LtGenVictor,
        Leader = 1203,
        LegionSiege = 1204,
        Level = 1205,
        LimitActivityCampFlag = 1206,
        LimitActivityFleetStrike = 1207,
        LimitActivitySingleScuffle = 1208,
        LimitedTimeBattle = 1209,
        LtGenVictorBattle = 1210,
        MISSION_BattlefieldDefend = 1211,
        MapAirRaid = Map_AirRaid,
        MapBlitz = Map_Blitz,
        MapBoss = Map_Boss,
        MapDefence = Map_Defence,
        MapDuel = Map_Duel,
        MapPilotless = Map_Pilotless,
        MapSurvival = Map_Survival,
        MapSweep = Map_Sweep,
        Map_China = 1212,
        Map_Europe = 1213,
        Map_Normal = 1214,
        Map_Pakistan = 1215,
        Map_Pat = 1216,
        Map_School = 1217,
        Map_Sudan = 1218,
        Map_USA = 1219,
        MissionTraining = 1220,
        Mission_Calc_Cost = 1221,
        Mission_KillAll = 1222,
        Mission_KillAll_EnemyWave = 1223,
        Mission_KillAll_Time = 1224,
        Mission_KillBoss = 1225,
        Mission_PointMatch = 1226,
        Mission_Repel = 1227,
        Mission_SaveCaptain = 1228,
        Mission_SaveShip = 1229,
        Mode_FlagCaptureMode = 1230,
        Mode_Max = 1231,
        Mode_Meteorite = 1232,
        Mode_SpecialForces = 1233,
        Mode_VSBattle = 1234,
        MotoShootMultiCrew = 1235,
        MotoShootMultiPveChallenge = 1236,
        MotoShootMultiPveNormal = 1237,
        MotoShootMultiPvePVPAssist = 1238,
        MotoShootMultiPvePractise = 1239,
        MotoShootMultiPveQuick = 1240,
        MotoShootMultiPvpAggressive = 1241,
        MotoShootMultiPvpDefence = 1242,
        MotoShootMultiPvpRank = 1243,
        NORMAL_LEVEL_MODE = 1244,
        NUM = 1245,
        NavalBase = 1246,
        None = 1247,
        Normal = 1248,
        NotSet = 1249,
        ObserverInfinite = 1250,
        OneVOne = 1251,
        OnlyPVEOutpost = 1252,
        OpenChampionsLeague = 1253,
        PILOTLESS = 1254,
        PVE_1v1 = 1255,
        PVP = 1256,
        PVP_RealTime = 1257,
        PVP_STIME = 1258,
        PhotonFairMatch = 1259,
        PhotonNormal = 1260,
        PhotonTerritory = 1261,
        Pilotless = 1262,
        PlayerFlagGraveyardPvp = 1263,
        Pve_Airbase = 1264,
        Pve_ChampionsLeagueMoreTeam = 1265,
        Pve_ChampionsLeagueSolo = 1266,
        Pve_ChampionsLeagueTeam = 1267,
        Pve_DrGhost = 1268,
        Pve_InfiniteBattle_CampFlag = 1269,
        Pve_InfiniteBattle_Campaign = 1270,
        Pve_InfiniteBattle_SingleScuffle = 1271,
        Pve_LimitedTimeActivity_Gard = 1272,
        Pve_LimitedTimeActivity_Gard_Extreme = 1273,
        Pve_LimitedTimeActivity_Passcode = 1274,
        Pvp1v1 = 1275,
        Pvp2v2 = 1276,
        Pvp3v3 = 1277,
        Pvp_10v10 = 1278,
        Pvp_3v3 = 1279,
        Pvp_5v5 = 1280,
        Pvp_OfficerMissionHeavy = 1281,
        Pvp_OfficerMissionLight = 1282,
        Pvp_Territory = 1283,
        QuickStrike = 1284,
        Raid = 1285,
        RaidedBattle = 1286,
        RedAndBlueGameMode = 1287,
        Revive = 1288,
        Rookie = 1289,
        SCORE_CHANLLENGE_MODE = 1290,
        SIEGEWAR_BaseEscort = 1291,
        SIEGEWAR_BasePVE = 1292,
        SPY = 1293,
        SURVIVAL = 1294,
        SWEEP = 1295,
        ScoreChallenge = 1296,
        ScoutExerciseArea = 1297,
        SeaFleet = 1298,
        SeaOfFog = 1299,
        SeasonManual = 1300,
        SeasonManual_Friend = 1301,
        SeekAndDestory = 1302,
        ShipWar = 1303,
        ShootWingman = 1304,
        ShuiJing = 1305,
        SingleMission = 1306,
        SinglePlayer = 1307,
        SingleScuffle = 1308,
        Smart = 1309,
        Solo = 1310,
        StealthStrike = 1311,
        Survival = 1312,
        Sweep = 1313,
        TANK = 1314,
        TERRITORY_WAR_MODE = 1315,
        TIMELESS_BATTLE = 1316,
        TIMING_CHALLENGE_MODE = 1317,
        TMDG = 1318,
        Team2V2 = 1319,
        TeamBattleChallenge = 1320,
        TerritoryBattle = 1321,
        TerritoryCapture = 1322,
        TerritoryProject = 1323,
        TerritoryWar = 1324,
        Territory_ThreeP = 1325,
        TheEliteKnockout = 1326,
        TimeLimit = 1327,
        TotalDominationMode = 1328,
        TourBattle_R = 1329,
        Tournament = 1330,
        TrainGround = 1331,
        Training = 1332,
        TutoNormal = 1333,
        Tutorial = TUTORIAL,
        TutorialMission = 1334,
        TwoVTwo = 1335,
        TwoVsTwoMode = 1336,
        UNKNOWN = 1337,
        Undefined = 1338,
        Unknown = 1339,
        VS1V1 = 1340,
        VS2V2 = 1341,
        VS4V4 = 1342,
        Volvision = 1343,
        WEEKDAY_ChapterBonus_MODE = 1344,
        WEEKDAY_HardBonus_MODE = 1345,
        WEEKDAY_SpeedBonus_MODE = 1346,
        WWII = 1347,
        Worldguard = 1348,
        ex7v7 = 1349,
        invalid = 1350,
    }
}
