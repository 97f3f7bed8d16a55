/*
 * Keeps the outcome of the most recent battle in static properties so that other code can read it
 * after the match. AnalyseGameResult takes reward counts, scores and mode data from a
 * BattleResultData object and from a JSON string of raw fight data. It finds the local player's
 * entry by matching the realtime client id, works out activity-chest upgrades, adds experience and
 * medals to the profile, sends analytics and writes last-battle marks to SGData. StartBattle
 * zeroes most of those properties before the next match. The static constructor runs on first use
 * of the class and installs RecordUnlockPlane as the experience-change callback.
 */
using GA;
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix.BattleResultCalc;
using Dravinix.Base.EF5;
using Dravinix.MiniJSON;
using Dravinix;
using Dravinix.Base;
using Dravinix.Realtime;

namespace Dravinix
{
    /// <summary>
    /// Static holder of the last finished battle's results. AnalyseGameResult fills it once per
    /// match and StartBattle resets it.
    /// </summary>
    public class FightStatusDataMgr
    {
        /// <summary>
        /// Replaced with the result object's ExtRewards in AnalyseGameResult; StartBattle does not
        /// touch it, so it keeps the last battle's values between matches.
        /// </summary>
        public static Dictionary<string, int> ExtRewards = new Dictionary<string, int>();
        /// <summary>
        /// Filled by RecordUnlockPlane with plane codes that became unlocked and owned across a
        /// level rise. It is cleared only once such a rise is confirmed, so an experience change
        /// without a level gain leaves the previous list in place.
        /// </summary>
        static List<string> newUnlockedAndOwnedPlane = new List<string>();
        /// <summary>
        /// True from AnalyseGameResult until the next StartBattle.
        /// </summary>
        static bool _gameClosed = false;
        /// <summary>
        /// Per-player dictionaries from the fight JSON's "Players" entry, whose keys
        /// AnalyseGameResult compares with the keys of "idMap"; StartBattle does not clear it.
        /// </summary>
        public static Dictionary<string, object> Players { get; set; }
        /// <summary>
        /// These reward properties are set only inside this class, from AnalyseGameResult.
        /// </summary>
        public static int RewardGold { get; private set; }
        public static int VictoryGold { get; private set; }
        public static int KillGold { get; private set; }
        public static int GoldAddition { get; private set; }
        public static int MedalAddition { get; private set; }
        public static int RewardDiamond { get; private set; }
        public static int RewardChip { get; private set; }
        public static int RewardExp { get; private set; }
        public static int TeammateScore { get; private set; }
        public static int OpponentScore { get; private set; }
        public static int RewardMedal { get; private set; }
        public static int RewardMoneyT { get; private set; }
        public static int RewardChestId { get; private set; }

        //机场奖励
        public static int RewardAirBaseJS { get; private set; }
        public static int RewardAirBaseGC { get; private set; }
        public static int RewardAirBaseSY { get; private set; }
        
        
        public static int BoxLevel { get; private set; }
        /// <summary>
        /// IsChestUpgrade and the three ChestIncrease values are assigned only when the
        /// activity-chest lookup in AnalyseGameResult returns a positive goldNum; otherwise they
        /// keep what StartBattle set, false and 0.
        /// </summary>
        public static bool IsChestUpgrade { get; private set; }
        public static int ChestIncreaseGold { get; private set; }
        public static int ChestIncreaseChip { get; private set; }
        public static int ChestIncreaseBlueprint { get; private set; }
        /// <summary>
        /// Nonzero only after a BattleResultDataDrGhost result.
        /// </summary>
        public static int MaxWave { get; private set; }
        public static int Reputation { get; private set; }
        /// <summary>
        /// StartBattle sets this to WIN, so it reads as a win until AnalyseGameResult overwrites
        /// it.
        /// </summary>
        public static GameResult GameResult { get; private set; }

        /// <summary>
        /// Returns the field's list itself, not a copy, so callers see later RecordUnlockPlane
        /// changes.
        /// </summary>
        public static List<string> NewUnlockedAndOwnedPlane => newUnlockedAndOwnedPlane;

        static FightStatusDataMgr()
        {
            // Plain assignment rather than +=, so this replaces whatever delegate OnExpChanged
            // held before.
            UserProfile.OnExpChanged = RecordUnlockPlane;
        }

        /// <summary>
        /// Kills counted toward the team chest this battle, after the daily cap in
        /// CalcTeamChestContributeScore.
        /// </summary>
        public static int TeamChestContributeScore { get; private set; }

        public static int ChampionsLeagueScore { get; private set; }

        /// <summary>
        /// Both infinite-battle values are zeroed by AnalyseGameResult for every result and filled
        /// only for a BattleResultDataInfinite result.
        /// </summary>
        public static int InfiniteBattleScore { get; private set; }
        public static int InfiniteBattleRank { get; private set; }

        /// <summary>
        /// Read from the local player's "c" entry in the fight JSON; StartBattle does not reset it.
        /// </summary>
        public static Camp PlayerCamp { get; private set; }

        public static GameMode GameMode { get; private set; }

        public static ActMode ActMode { get; private set; }
        public static int MissionID { get; private set; }

        /// <summary>
        /// The fight JSON's "PosID" entry, empty when missing; StartBattle does not reset it.
        /// </summary>
        public static string MapPosId { get; private set; }

        public static int Cause { get; private set; }

        //冠军联赛 血条剩余 比例
        public static float MyHpScale { get; private set; }
        /// <summary>
        /// Both HP scales are copied from a PvP result and are 0 for any other result type.
        /// </summary>
        public static float OtherHpScale { get; private set; }

        /// <summary>
        /// True only when the result's Entry is 1 and the int read from the battlefield player's
        /// actor properties is greater than 1.
        /// </summary>
        public static bool IsGroupBattle { get; private set; }

        public static int Seed { get; private set; }

        /// <summary>
        /// Resets the per-battle rewards and clears the _gameClosed flag that is set when a result
        /// is analysed. KillGold, RewardChip, MedalAddition, Cause and the score and rank
        /// fields are not reset here.
        /// </summary>
        public static void StartBattle()
        {
            if (_gameClosed) {
                _gameClosed = false;
            }

            RewardGold = 0;
            VictoryGold = 0;
            GoldAddition = 0;

            RewardDiamond = 0;
            RewardExp = 0;
            TeammateScore = 0;
            OpponentScore = 0;
            
            RewardMedal = 0;
            RewardMoneyT = 0;
            RewardChestId = 0;
            BoxLevel = 0;
            IsChestUpgrade = false;
            ChestIncreaseGold = 0;
            ChestIncreaseChip = 0;
            ChestIncreaseBlueprint = 0;

            MaxWave = 0;
            Reputation = 0;

            GameResult = GameResult.WIN;

            TeamChestContributeScore = 0;
            GameMode = GameMode.NUM;
            ActMode = ActMode.NONE;
            MissionID = 0;
            Seed = 0;

            //机场
            RewardAirBaseJS = 0;
            RewardAirBaseGC = 0;
            RewardAirBaseSY = 0;
        }

        /// <summary>
        /// Reads rewards and scores from the typed result and mission, player and mode data from
        /// the JSON string. It then applies experience and medals to the profile, reports analytics
        /// and records last-battle marks. jsonRawParam must deserialize to a dictionary that
        /// contains "idMap" and "Players", because those two are read with the indexer, which has
        /// no default. Each call adds RewardExp to the profile's experience again.
        /// </summary>
        public static void AnalyseGameResult(BattleResultCalc.BattleResultData gameResultInfo, string jsonRawParam)
        {
            // MiniJSON returns a Dictionary<string, object> for a JSON object; any other top-level
            // value leaves dicFight null.
            Dictionary<string, object> dicFight = Json.Deserialize(jsonRawParam) as Dictionary<string, object>;
            // The mode as a JSON string, kept apart from the typed GameMode. It keys the activity
            // box lookup for LtGenVictor and the CLG modes, goes to analytics, and is parsed again
            // in StoreLastBattleInfo.
            string gameMode = DataUtil.TryGetString(dicFight, "GameMode", "");

            Seed = gameResultInfo.Seed;
            GameMode = gameResultInfo.GameMode;
            // Set before any reward is read. The next StartBattle call clears it.
            _gameClosed = true;
            // GetRewardCnt is keyed by reward name; the airbase and moneyT counts below use the
            // same call.
            RewardGold = gameResultInfo.GetRewardCnt("gold");
            RewardDiamond = gameResultInfo.GetRewardCnt("diamond");
            RewardChip = gameResultInfo.GetRewardCnt("T1");
            
            
            RewardAirBaseJS = gameResultInfo.GetRewardCnt("JS");
            RewardAirBaseGC = gameResultInfo.GetRewardCnt("GC");
            RewardAirBaseSY = gameResultInfo.GetRewardCnt("SY");

            FightStatusDataMgr.ExtRewards = gameResultInfo.ExtRewards;

            VictoryGold = gameResultInfo.VicGold;
            KillGold = gameResultInfo.GetKillGold();
            GoldAddition = gameResultInfo.GoldAddition;
            
            RewardExp = gameResultInfo.Exp;
            TeammateScore = gameResultInfo.TeammateScore;
            OpponentScore = gameResultInfo.OpponentScore;
            Cause = gameResultInfo.Cause;

            RewardMedal = gameResultInfo.GetMedal();
            RewardChestId = gameResultInfo.GetBoxId();
            BoxLevel = gameResultInfo.GetBoxLevel();
            Reputation = gameResultInfo.Reputation;
            
            // Mode-specific values are zeroed first, so a result type that does not carry them
            // reads 0 and not the previous battle's value.
            InfiniteBattleRank = 0;
            InfiniteBattleScore = 0;
            ChampionsLeagueScore = 0;
            MyHpScale = 0;
            OtherHpScale = 0;
            // Only PvP results carry champions-league data. A battle id of 0 or less is not
            // stored, leaving any earlier SGData value in place. MedalAddition is assigned only in
            // this branch, so a non-PvP result keeps the previous value.
            if (gameResultInfo is BattleResultCalc.BattleResultDataPvpMode pvpModeReult)
            {
                int championsLeagueBattleId = pvpModeReult.ChampionsLeagueBattleId;
                if (championsLeagueBattleId > 0)
                {
                    SGData.Put("ChampionsLeagueBattleId", championsLeagueBattleId);
                }
                ChampionsLeagueScore = pvpModeReult.ChampionsLeagueScore;
                MyHpScale = pvpModeReult.MyHp;
                OtherHpScale = pvpModeReult.OtherHp;
                MedalAddition = pvpModeReult.ExtraMedal;
            }

            if (gameResultInfo is BattleResultCalc.BattleResultDataDrGhost drGhost)
            {
                MaxWave = drGhost.MaxWave;
            }
            else
            {
                MaxWave = 0;
            }

            if (gameResultInfo is BattleResultDataInfinite infinite)
            {
                // In GM_WOLF_INFINITE_2V2 the rank is the camp's rank; in other infinite modes it
                // is the player's own rank.
                if (GameMode == GameMode.GM_WOLF_INFINITE_2V2)
                {
                    InfiniteBattleRank = infinite.CampRank;
                }
                else
                {
                    InfiniteBattleRank = infinite.PlayerRank;
                }
                InfiniteBattleScore = infinite.InfiniteScore;
            }

            // Besides returning the score, this call can add to the daily kill tally in
            // TeamPvpBonusProfile.
            TeamChestContributeScore = CalcTeamChestContributeScore(gameResultInfo.KillPlaneCnt);
            IsGroupBattle = gameResultInfo.Entry == 1;
            if (IsGroupBattle)
            {
                // The flag stays true only if the int read here is greater than 1.
                var attackers = MonoSingleton<global::Photon.BattlefieldMgr>.Inst.Player.ActorProperties.Get<int>(63, 1);
                IsGroupBattle = attackers > 1;
            }

            int moneyT = gameResultInfo.GetRewardCnt("moneyT");
            // moneyT counts only while the profile reports the user is in a team; otherwise
            // RewardMoneyT is 0 even if the result lists some.
            if (Singleton<UserProfile>.Inst.InTeam)
            {
                RewardMoneyT = moneyT;
            }
            else
            {
                RewardMoneyT = 0;
            }

            GameResult = gameResultInfo.GameResult;

            bool hasOtherPlayer = false;
            // The top-level value serves only as the default when the local player's entry has no
            // "ms".
            MissionID = DataUtil.TryGetInt(dicFight, "MissionID", 0);
            MapPosId = DataUtil.TryGetString(dicFight, "PosID", "");

            // Only a value of exactly 1 marks a friendly battle; a missing or other value counts
            // as not friendly.
            bool isFriendlyBattle = DataUtil.TryGetInt(dicFight, "FB", 0) == 1;

            string salf = MonoSingleton<RealtimeMgr>.Inst.ClientId;
            Dictionary<string, object> xidMap = dicFight["idMap"] as Dictionary<string, object>;
            // Finds the local player's key by scanning "idMap" for the first value whose string
            // form equals the realtime client id. If none matches, selfId stays "1".
            string selfId = "1";
            foreach (var item in xidMap)
            {
                var val = item.Value;
                if (val != null && val.ToString() == salf)
                {
                    selfId = item.Key;
                    break;
                }
            }

            Players = dicFight["Players"] as Dictionary<string, object>;

            Dictionary<string, object> curPlayerInfo = null;
            // A single pass picks out the local player's dictionary and detects any other human
            // player, meaning a key other than selfId whose "ai" is missing or 0. For example,
            // keys "1" (self) and "2" with ai=1 leave hasOtherPlayer false; adding "3" with no
            // "ai" makes it true.
            foreach (KeyValuePair<string, object> pair in Players)
            {
                Dictionary<string, object> player = pair.Value as Dictionary<string, object>;
                string id = pair.Key;
                if (id == selfId) {
                    curPlayerInfo = player;
                }

                if (!hasOtherPlayer && DataUtil.TryGetInt(player, "ai", 0) == 0 && id != selfId)
                {
                    hasOtherPlayer = true;
                }
            }

            //游戏mode, actMode, 飞机编码, 游戏时长，玩家胜负
            string actMode = DataUtil.TryGetString(curPlayerInfo, "act", "");
            MissionID = DataUtil.TryGetInt(curPlayerInfo, "ms", MissionID);
            string planeCode = DataUtil.TryGetString(curPlayerInfo, "pln", "");
            int gameTime = DataUtil.TryGetInt(curPlayerInfo, "_t", 0);

            // The int is narrowed to byte before the cast to Camp; in the default unchecked
            // context, values above 255 keep only their low 8 bits.
            PlayerCamp = (Camp)((byte)DataUtil.TryGetInt(curPlayerInfo, "c", 0));

            // Enum.IsDefined with a string compares names case-sensitively, so an unknown or empty
            // act string becomes ActMode.NONE instead of making Enum.Parse throw.
            if (Enum.IsDefined(typeof(ActMode), actMode))
            {
                ActMode = (ActMode)Enum.Parse(typeof(ActMode), actMode);
            }
            else
            {
                ActMode = ActMode.NONE;
            }

            // 老板战活动宝箱奖励  策划说这个单独计算
            ModeChestCfgContent chestCfgContent = new ModeChestCfgContent();
            if (GameResult == GameResult.WIN)
            {
                // The four 2v2 branches match the raw act string, and each passes that act mode's
                // success count from CommonPayActivityProfile to GetChestUpgradeRewardDiff. The
                // later branches match the typed GameMode but key the box id by the JSON mode
                // string.
                if (actMode == "C_2v2")
                {
                    int iActivityBoxId = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetActivityBoxId(actMode);
                    int tmpAdd = ProfileMgr.CommonPayActivityProfile.GetActModeRecord(ActMode.C_2v2).SuccessCnt;
                    chestCfgContent = CfgDataCollection.GetModeChestRewardCfgData().GetChestUpgradeRewardDiff(iActivityBoxId, tmpAdd);
                }
                else if (actMode == "B_2v2")
                {
                    int iActivityBoxId = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetActivityBoxId(actMode);
                    int tmpAdd = ProfileMgr.CommonPayActivityProfile.GetActModeRecord(ActMode.B_2v2).SuccessCnt;
                    chestCfgContent = CfgDataCollection.GetModeChestRewardCfgData().GetChestUpgradeRewardDiff(iActivityBoxId, tmpAdd);
                }
                else if (actMode == "A_2v2")
                {
                    int iActivityBoxId = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetActivityBoxId(actMode);
                    int tmpAdd = ProfileMgr.CommonPayActivityProfile.GetActModeRecord(ActMode.A_2v2).SuccessCnt;
                    chestCfgContent = CfgDataCollection.GetModeChestRewardCfgData().GetChestUpgradeRewardDiff(iActivityBoxId, tmpAdd);
                }
                else if (actMode == "S_2v2")
                {
                    int iActivityBoxId = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetActivityBoxId(actMode);
                    int tmpAdd = ProfileMgr.CommonPayActivityProfile.GetActModeRecord(ActMode.S_2v2).SuccessCnt;
                    chestCfgContent = CfgDataCollection.GetModeChestRewardCfgData().GetChestUpgradeRewardDiff(iActivityBoxId, tmpAdd);
                }
                else if (GameMode == GameMode.LtGenVictor)
                {
                    // The box id here is keyed by the JSON mode string, not by actMode.
                    int iActivityBoxId = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetActivityBoxId(gameMode);
                    // The arguments are passed as (Stage-1, 0, MaxStage-1), which Mathf.Clamp
                    // reads as value, min, max. For example, Stage 3 and MaxStage 5 give Clamp(2,
                    // 0, 4) = 2.
                    int tmpAdd = Mathf.Clamp(ProfileMgr.GM_LtGenVictorProfile.Stage - 1, 0, CfgDataCollection.GetLtGenVictorCfgData().MaxStage - 1);
                    chestCfgContent = CfgDataCollection.GetModeChestRewardCfgData().GetChestUpgradeRewardDiff(iActivityBoxId, tmpAdd);
                }
                else if (GameMode == GameMode.CLG_SC)
                {
                    int iActivityBoxId = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetActivityBoxId(gameMode);
                    // Each CLG mode uses its own success count from LimitedTimeActivityProfile.
                    int tmpAdd = ProfileMgr.LimitedTimeActivityProfile.GetRecord(GameMode.CLG_SC).SuccessCnt;
                    chestCfgContent = CfgDataCollection.GetModeChestRewardCfgData().GetChestUpgradeRewardDiff(iActivityBoxId, tmpAdd);
                }
                else if (GameMode == GameMode.CLG_BB)
                {
                    int iActivityBoxId = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetActivityBoxId(gameMode);
                    int tmpAdd = ProfileMgr.LimitedTimeActivityProfile.GetRecord(GameMode.CLG_BB).SuccessCnt;
                    chestCfgContent = CfgDataCollection.GetModeChestRewardCfgData().GetChestUpgradeRewardDiff(iActivityBoxId, tmpAdd);
                }
                else if (GameMode == GameMode.CLG_SDW)
                {
                    int iActivityBoxId = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetActivityBoxId(gameMode);
                    int tmpAdd = ProfileMgr.LimitedTimeActivityProfile.GetRecord(GameMode.CLG_SDW).SuccessCnt;
                    chestCfgContent = CfgDataCollection.GetModeChestRewardCfgData().GetChestUpgradeRewardDiff(iActivityBoxId, tmpAdd);
                }
            }

            // A positive goldNum alone marks the chest as upgraded; the chip and blueprint amounts
            // are copied with it even when they are 0.
            if (chestCfgContent.goldNum > 0)
            {

                IsChestUpgrade = true;
                ChestIncreaseGold = chestCfgContent.goldNum;
                ChestIncreaseChip = chestCfgContent.chipNum;
                ChestIncreaseBlueprint = chestCfgContent.blueprintNum;
            }

            // 增加经验值
            Singleton<UserProfile>.Inst.Exp += RewardExp;

            // The rank and the claimable reward items are sampled before and after UpdateMedal. A
            // rank change, or more claimable items, stores "old/new" under "LeagueUpdate"; for
            // example, rank 3 to 4 gives "3/4". Only an actual rank change goes to analytics.
            if (RewardMedal != 0)
            {
                int oldRank = ProfileMgr.MedalProfile.GetMilitaryRank();
                List<LeagueMedalStageRewardItem> all = ProfileMgr.MedalProfile.GetAllCanReceiveItem();
                ProfileMgr.MedalProfile.UpdateMedal(RewardMedal);
                int newRank = ProfileMgr.MedalProfile.GetMilitaryRank();
                List<LeagueMedalStageRewardItem> newAll = ProfileMgr.MedalProfile.GetAllCanReceiveItem();
                if (oldRank != newRank || newAll.Count > all.Count)
                {
                    string tmpRank =  oldRank.ToString()+"/"+ newRank.ToString(); 
                    SGData.Put("LeagueUpdate", tmpRank);
                    if (oldRank != newRank)
                    {
                        GA.GameAnalysis.GA_UpdateLeague(newRank);
                    }
                }
            }

            // Gold analytics are sent only for a positive gold reward.
            if (RewardGold > 0)
            {
                GA.GameAnalysis.Reward_BattleFinish(RewardGold, GameMode, MissionID);
            }

            var properties = new Dictionary<string, object>();
            properties.Add("gameMode", gameMode);
            properties.Add("actMode", actMode);
            properties.Add("missionID", MissionID);
            properties.Add("isFriendlyBattle", isFriendlyBattle);
            // The result is encoded as 1 for a win, 0 for a draw and -1 for anything else.
            properties.Add("iResult", GameResult == GameResult.WIN ? 1 : GameResult == GameResult.DRAW ? 0 : -1);
            properties.Add("planeCode", planeCode);
            properties.Add("gameResult", GameResult == GameResult.WIN ? 1 : GameResult == GameResult.DRAW ? 0 : -1);
            properties.Add("gameTime", gameTime);
            properties.Add("hasAnyOtherRealPlayer", hasOtherPlayer);
            properties.Add("gameResultInfo", gameResultInfo);
            properties.Add("rawMiscData", dicFight);
            properties.Add("curPlayerInfo", curPlayerInfo);

            GameAnalysis.GA_BattleFinish(properties);

            // Runs last, after the profile and analytics updates, and works from the JSON mode and
            // act strings rather than the typed properties.
            StoreLastBattleInfo(gameResultInfo, gameMode, actMode);
        }

        /// <summary>
        /// 解锁飞机
        /// </summary>
        /// <param name="preExp"></param>
        /// <param name="curExp"></param>
        public static void RecordUnlockPlane(int preExp, int curExp)
        {
            // Compares the planes that count as unlocked and owned at the old level with those at
            // the new level. Both sets use the current user level, season medals, plane ownership
            // and boss checks. For example, {A, B} at level 4 and {A, B, C} at level 5 store C.
            var preLevel = CfgDataCollection.GetExpCfgData().GetLevel(preExp);
            var curLevel = CfgDataCollection.GetExpCfgData().GetLevel(curExp);
            // Nothing happens unless the level rose; a change that starts from 0 experience is
            // ignored even if the level rose.
            if (preLevel >= curLevel || preExp == 0)
            {
                return;
            }

            // Cleared only after a rise is confirmed, so the list holds the latest rise's planes.
            newUnlockedAndOwnedPlane.Clear();
            var preLvUnlockedPlanes = CfgDataCollection.GetPlaneEtcInfoCfgData().GetCurrentUnlockedAndOwnedPlane(preLevel, Singleton<UserProfile>.Inst.Level, ProfileMgr.MedalProfile.GetCurrentSeasonMedal(), i => ProfileMgr.PlaneProfile.IsPlaneOwned(i), i => ProfileMgr.MapBuildingProfile.IsKilledBoss(i));
            var curLvUnlockedPlanes = CfgDataCollection.GetPlaneEtcInfoCfgData().GetCurrentUnlockedAndOwnedPlane(curLevel, Singleton<UserProfile>.Inst.Level, ProfileMgr.MedalProfile.GetCurrentSeasonMedal(), i => ProfileMgr.PlaneProfile.IsPlaneOwned(i), i => ProfileMgr.MapBuildingProfile.IsKilledBoss(i));
            foreach (var code in curLvUnlockedPlanes)
            {
                if (!preLvUnlockedPlanes.Contains(code))
                {
                    newUnlockedAndOwnedPlane.Add(code);
                }
            }

            // LocalUserProfile is called only when at least one new plane was found.
            if (newUnlockedAndOwnedPlane.Count > 0) {
                ProfileMgr.LocalUserProfile.AddNewUnlockPlane(newUnlockedAndOwnedPlane);
            }
        }

        /// <summary>
        /// Returns how many of this battle's kills count toward the team chest and adds them to the
        /// daily tally. It returns 0 without touching the tally outside versus and champions-league
        /// modes, in custom-layer VS modes, in friendly battles, with no kills, when the player
        /// cannot take part, or when the event is closed. It also returns 0 once today's limit is
        /// reached.
        /// </summary>
        static int CalcTeamChestContributeScore(int killOtherCount)
        {
            int contributeScore = 0;

            if (!BattleContext.IsVersusMode && !BattleContext.IsChmpionsLeagueMode)
            {
                // 仅在竞技场和冠军联盟增加队伍战宝箱积分
                return contributeScore;
            }

            if (BattleContext.GameMode == GameMode.GM_CustomLayer_VS
                    || BattleContext.GameMode == GameMode.GM_CustomLayer_TeamVS)
            {
                // 自定义图层不算
                return contributeScore;
            }

            if (MonoSingletonAC<global::Photon.GameRoomMgr>.Inst.IsFriendlyBattle)
            {
                // 友谊战不算
                return contributeScore;
            }

            if (killOtherCount <= 0)
            {
                // 没击杀不算
                return contributeScore;
            }

            if (!ProfileMgr.TeamPvpBonusProfile.IsPlayerCanParticipate())
            {
                return contributeScore;
            }

            if (!CfgDataCollection.GetTeamPvpBonusCfgData().IsOpening())
            {
                return contributeScore;
            }

            int todayKills = ProfileMgr.TeamPvpBonusProfile.GetKillsThisDay();
            int killsLimitPerDay = CfgDataCollection.GetTeamPvpBonusCfgData().KillsLimitPerDay;
            if (todayKills >= killsLimitPerDay)
            {
                // 超过每日击杀上线不算
                return contributeScore;
            }

            // Capped by what is left of today's limit. For example, a limit of 20 with 17 kills
            // already today and 5 kills now gives Min(3, 5) = 3, and the tally grows by 3.
            contributeScore = Mathf.Min(killsLimitPerDay - todayKills, killOtherCount);
            ProfileMgr.TeamPvpBonusProfile.AddKillsThisDay(contributeScore);

            return contributeScore;
        }

        /// <summary>
        /// Stores the last battle's mode and act in SGData and sets one-shot marks for wins and
        /// losses in activity modes; territory results also store their id, camp, bidder and owner.
        /// Strings that do not name an enum member fall back to GameMode.NUM and ActMode.NONE. Any
        /// exception is caught and logged, so a failure here does not reach AnalyseGameResult's
        /// caller.
        /// </summary>
        static void StoreLastBattleInfo(BattleResultCalc.BattleResultData resultInfo, string strGameMode, string strActMode)
        {
            try                                                                          
            {
                // 存储上一局游戏的信息
                GameMode gameMode = GameMode.NUM;
                ActMode actMode = ActMode.NONE;
                if (Enum.IsDefined(typeof(GameMode), strGameMode))
                {
                    gameMode = (GameMode)Enum.Parse(typeof(GameMode), strGameMode);
                }

                if (Enum.IsDefined(typeof(ActMode), strActMode))
                {
                    actMode = (ActMode)Enum.Parse(typeof(ActMode), strActMode);
                }

                LastBattleInfo lastBattleInfo = new LastBattleInfo();
                lastBattleInfo.GameMode = gameMode;
                lastBattleInfo.ActMode = actMode;

                SGData.Put("Mark_LastBattleInfo", lastBattleInfo);

                // Used only for the territory "#isWin" value below.
                bool winFlag = (resultInfo.GameResult == GameResult.WIN);
                // Only wins set these marks; a loss or draw leaves any earlier mark as it was.
                if (resultInfo.GameResult == GameResult.WIN)
                {
                    if (gameMode == GameMode.LtGenVictor)
                    {
                        // 调用飞机赢得一局游戏，该标记被清空
                        SGData.Put("Mark_OneShot_WinLtGenVictor", true);
                    }

                    // 战斗和拼分
                    if (gameMode == GameMode.GM_PETTY_BATTLE)
                    {
                        // 调用飞机赢得一局游戏，该标记被清空
                        SGData.Put("Mark_OneShot_WinColSato", true);
                    }
                }

                // pvp的活动赛胜利一局
                if (GameModeHelper.IsOnlyPVPMode(gameMode) &&
                    CommonPayActivityProfile.IsRelativeMode(actMode))
                {
                    // A draw sets neither the win mark nor the loss mark.
                    if (resultInfo.GameResult == GameResult.WIN)
                    {
                        SGData.Put("Mark_OneShot_WinCommonPayActivity", true);
                    }
                    if (resultInfo.GameResult == GameResult.LOSE)
                    {
                        SGData.Put("Mark_OneShot_LoseCommonPayActivity", true);
                    }
                }

                if (LimitedTimeActivityProfile.IsRelativeMode(gameMode))
                {
                    if (resultInfo.GameResult == GameResult.WIN)
                    {
                        SGData.Put("Mark_OneShot_WinLimitedTimeActivity", true);
                    }
                    if (resultInfo.GameResult == GameResult.LOSE)
                    {
                        SGData.Put("Mark_OneShot_LoseLimitedTimeActivity", true);
                    }
                }

                // 奇袭
                if (resultInfo is BattleResultCalc.BattleResultDataTerritory wrapperTer)
                {
                    int territoryId = wrapperTer.TerritoryId;
                    Camp playerCamp = wrapperTer.PlayerCamp;
                    int bidder = wrapperTer.Bidder;
                    int owner = wrapperTer.Owner;

                    SGData.Put("Mark_TerritoryMark", territoryId);
                    // Stored as 1 or 0 rather than as a bool, and the camp as its int value.
                    SGData.Put("#isWin", winFlag ? 1 : 0);
                    SGData.Put("#playerCamp", (int)playerCamp);
                    SGData.Put("#bidder", bidder);
                    SGData.Put("#owner", owner);

                    RichDebug.Debug.Log(string.Format("TerritoryId:{0},Owner:{1}", territoryId, owner), Color.red, null, null);
                }
            }
            catch (System.Exception err)
            {
                Debugger.LogError("获取上一局游戏信息报错!");
                // Only the stack trace is logged, not the exception message.
                Debugger.LogError(err.StackTrace);
            }
        }

    }
}
