/*
 * Builds the end-of-battle result for three infinite-battle modes, chosen by the mode string in
 * CalcResult. Each mode reads the Players and Battle sections and the optional Events of the raw
 * data. It takes the current player's 1-based rank from the order of a score list. While a season
 * is active, it counts per-kill gold and looks up rank rewards and infinite score in the season
 * config. Outside a season, the rank part records zero gold, zero diamond and zero score. Camp
 * flag adds flag-capture gold and a camp ranking; fleet strike adds team scores and win or loss
 * bonuses.
 */
using System.Collections.Generic;
using Dravinix.Base;

namespace Dravinix.BattleResultCalc
{
    public static class BattleResultCalc_InfiniteBattle
    {
        /// <summary>
        /// Event code compared with each event's "e" field. Such an event counts for the current
        /// player when its "p1" field equals the player's hash code.
        /// </summary>
        private const int PlayerKillPlaneEvent = 100;

        /// <summary>
        /// Result for the camp flag mode. Players, Battle and the current player's entry must be
        /// present. The camp score list, player score list, capture counts and events may each be
        /// absent.
        /// </summary>
        private static BattleResultDataInfinite CalcCampFlag(Dictionary<string, object> rawData, int curPlayerHashCode)
        {
            var battleResultData = new BattleResultDataInfinite();
            
            var players = rawData["Players"] as Dictionary<string, object>;
            var battle = rawData["Battle"] as Dictionary<string, object>;
            var campScoreList = battle["CampScoreList"] as List<object>;
            var playerScoreList = battle["PlayerScoreList"] as List<object>;
            var captureFlagCntDict = battle["CaptureFlagCntDict"] as Dictionary<string, object>;
            List<object> events = rawData.TryGetValue("Events", out var varEvents) ? varEvents as List<object> : null;
            var player = players?[curPlayerHashCode.ToString()] as Dictionary<string, object>;
            int killGold = 0;
            int captureFlagGold = 0;
            
            Camp camp = (Camp)player.Get<int>("c");
            int campRank = 1;
            int playerRank = 1;
            // Starts as a draw and stays one when every camp score is 0, or when the camp score
            // list is empty or missing.
            bool draw = true;
            
            InfiniteBattleCfgData iCfgData = CfgDataCollection.GetInfiniteBattleCfgData();
            InfiniteBattleCampFlagCfgData iCampFlagCfgData = CfgDataCollection.GetInfiniteBattleCampFlagCfgData();
            InfiniteBattleSeasonCfgItem seasonCfgItem = iCfgData.CheckActiveSeason();

            // 是否和局:所有阵营分数都为0
            if (campScoreList != null)
            {
                foreach (var varCamp in campScoreList)
                {
                    var campData = varCamp as Dictionary<string, object>;
                    int score = campData.Get("Score", 0);
                    if (score != 0)
                    {
                        draw = false;
                        break;
                    }
                }
                // Camp rank is the 1-based position of the player's camp in CampScoreList, so the
                // list order decides the rank. With owners [2, 1] and the player in camp 1, the
                // rank is 2. If the camp is not in the list, the rank ends one past the list
                // length.
                foreach (var varCamp in campScoreList)
                {
                    var campData = varCamp as Dictionary<string, object>;
                    int c = campData.Get("Owner", 0);
                    if (c == (int)camp)
                    {
                        break;
                    }
                    campRank++;
                }
            }

            // 个人排名
            if (playerScoreList != null)
            {
                // Player rank follows the same rule over PlayerScoreList, matching the hash code
                // against each entry's Owner. A missing list leaves rank 1.
                foreach (var varPlayer in playerScoreList)
                {
                    var playerData = varPlayer as Dictionary<string, object>;
                    int p = playerData.Get("Owner", 0);
                    if (p == curPlayerHashCode)
                    {
                        break;
                    }
                    playerRank++;
                }
            }

            // 奖励计算
            if (captureFlagCntDict != null && captureFlagCntDict.ContainsKey(curPlayerHashCode.ToString()))
            {
                // Capture gold is the player's flag count times the per-flag gold; for example, 3
                // flags at 50 gold gives 150. It does not depend on the season and is added to the
                // rewards after the season branch.
                captureFlagGold =
                    captureFlagCntDict.Get(curPlayerHashCode.ToString(), 0) * iCampFlagCfgData.CaptureFlagGold;
            }
            if (seasonCfgItem != null)
            {
                if (events != null)
                {
                    foreach (var varEvent in events)
                    {
                        var eventData = varEvent as Dictionary<string, object>;
                        if (eventData != null)
                        {
                            int e = eventData.Get("e", 0);
                            int p1 = eventData.Get("p1", 0);
                            // Each kill by this player adds the fixed per-kill gold from the camp
                            // flag config. The total goes to KillGold, not into the reward list.
                            if (e == PlayerKillPlaneEvent && p1 == curPlayerHashCode)
                            {
                                killGold += iCampFlagCfgData.KillGold;
                            }
                        }
                    }
                }
                // The camp reward is looked up by camp rank, and its items and score are added. A
                // rank with no configured reward adds nothing.
                var campReward = iCfgData.CheckBattleCampReward(campRank, InfiniteBattleTypeEnum.CAMP_FLAG);
                if (campReward != null)
                {
                    foreach (var item in campReward.RewardContentItems)
                    {
                        battleResultData.AddReward(item.k2, item.amount);
                    }
                    battleResultData.InfiniteScore += campReward.RewardScore;
                }
                // The player reward is looked up by personal rank and stacks on top of the camp
                // reward, in both items and InfiniteScore.
                var playerReward = iCfgData.CheckBattlePlayerReward(playerRank, InfiniteBattleTypeEnum.CAMP_FLAG);
                if (playerReward != null)
                {
                    foreach (var item in playerReward.RewardContentItems)
                    {
                        battleResultData.AddReward(item.k2, item.amount);
                    }
                    battleResultData.InfiniteScore += playerReward.RewardScore;
                }
            }
            else
            {
                // Without an active season, kill gold stays 0 and the rank rewards are replaced by
                // zero-amount gold and diamond entries.
                battleResultData.AddReward("gold", 0);
                battleResultData.AddReward("diamond", 0);
                battleResultData.InfiniteScore = 0;
            }
            battleResultData.AddReward("gold", captureFlagGold);
            battleResultData.KillGold = killGold;
            battleResultData.CampRank = campRank;
            battleResultData.PlayerRank = playerRank;
            
            int cause = battle.Get("cause", 0);
            battleResultData.Cause = cause;
            
            // A game that is not a draw is won only by the camp ranked first. Any other camp rank
            // is a loss, including the rank given to a camp missing from the list.
            battleResultData.GameResult = draw ? GameResult.DRAW : campRank == 1 ? GameResult.WIN : GameResult.LOSE;
            return battleResultData;
        }

        /// <summary>
        /// Result for the single scuffle mode. It uses the same personal ranking, kill gold and
        /// player reward as camp flag, but has no camps, flag gold or camp rewards. Only the
        /// rewards, score, kill gold, rank and cause are filled in.
        /// </summary>
        private static BattleResultDataInfinite CalcSingleScuffle(Dictionary<string, object> rawData, int curPlayerHashCode)
        {
            var battleResultData = new BattleResultDataInfinite();
            var players = rawData["Players"] as Dictionary<string, object>;
            var battle = rawData["Battle"] as Dictionary<string, object>;
            var playerScoreList = battle["PlayerScoreList"] as List<object>;
            List<object> events = rawData.TryGetValue("Events", out var varEvents) ? varEvents as List<object> : null;
            var player = players?[curPlayerHashCode.ToString()] as Dictionary<string, object>;
            int killGold = 0;

            int playerRank = 1;
            
            InfiniteBattleCfgData iCfgData = CfgDataCollection.GetInfiniteBattleCfgData();
            InfiniteBattleSingleScuffleCfgData iSingleScuffleCfgData =
                CfgDataCollection.GetInfiniteBattleSingleScuffleCfgData();
            InfiniteBattleSeasonCfgItem seasonCfgItem = iCfgData.CheckActiveSeason();

            // 个人排名
            if (playerScoreList != null)
            {
                // Rank is the 1-based position of the player's Owner entry in PlayerScoreList. A
                // missing list leaves rank 1, and a player not in the list gets a rank one past
                // its length.
                foreach (var varPlayer in playerScoreList)
                {
                    var playerData = varPlayer as Dictionary<string, object>;
                    int p = playerData.Get("Owner", 0);
                    if (p == curPlayerHashCode)
                    {
                        break;
                    }
                    playerRank++;
                }
            }

            // 奖励计算
            if (seasonCfgItem != null)
            {
                if (events != null)
                {
                    foreach (var varEvent in events)
                    {
                        var eventData = varEvent as Dictionary<string, object>;
                        if (eventData != null)
                        {
                            int e = eventData.Get("e", 0);
                            int p1 = eventData.Get("p1", 0);
                            if (e == PlayerKillPlaneEvent && p1 == curPlayerHashCode)
                            {
                                // Per-kill gold here comes from the single scuffle config, not the
                                // camp flag one.
                                killGold += iSingleScuffleCfgData.KillGold;
                            }
                        }
                    }
                }
                // Only the personal rank reward applies in this mode.
                var playerReward = iCfgData.CheckBattlePlayerReward(playerRank, InfiniteBattleTypeEnum.SINGLE_SCUFFLE);
                if (playerReward != null)
                {
                    foreach (var item in playerReward.RewardContentItems)
                    {
                        battleResultData.AddReward(item.k2, item.amount);
                    }
                    battleResultData.InfiniteScore += playerReward.RewardScore;
                }
            }
            else
            {
                battleResultData.AddReward("gold", 0);
                battleResultData.AddReward("diamond", 0);
                battleResultData.InfiniteScore = 0;
            }
            battleResultData.KillGold = killGold;
            battleResultData.PlayerRank = playerRank;
            
            int cause = battle.Get("cause", 0);
            battleResultData.Cause = cause;

            return battleResultData;
        }

        /// <summary>
        /// Result for the fleet strike mode. Rank comes from the order of Battle's PlayerRecord,
        /// which must be present. Win, loss or draw comes from the Blue and Red scores together
        /// with the end cause.
        /// </summary>
        private static BattleResultDataInfinite CalcFleetStrike(Dictionary<string, object> rawData, int curPlayerHashCode)
        {
            var battleResultData = new BattleResultDataInfinite();

            var players = rawData["Players"] as Dictionary<string, object>;
            var battle = rawData["Battle"] as Dictionary<string, object>;
            int score1 = battle.Get("BlueScore", 0);
            int score2 = battle.Get("RedScore", 0);
            List<object> events = rawData.ContainsKey("Events") ? rawData["Events"] as List<object> : null;
            var playerRecord = battle["PlayerRecord"] as List<object>;
            var player = players?[curPlayerHashCode.ToString()] as Dictionary<string, object>;
            // A camp value of 1 makes Blue the player's team below; any other value makes Red the
            // player's team.
            int camp = player.Get("c", 0);
            
            InfiniteBattleCfgData iCfgData = CfgDataCollection.GetInfiniteBattleCfgData();
            InfiniteBattleFleetStrikeCfgData iFleetStrikeCfgData =
                CfgDataCollection.GetInfiniteBattleFleetStrikeCfgData();
            int killGold = 0;
            int playerRank = 1;
            // Entries are matched on playerCode. A player not in the record gets a rank one past
            // its length.
            foreach (var varPlayer in playerRecord)
            {
                var playerData = varPlayer as Dictionary<string, object>;
                int playerCode = playerData.Get("playerCode", 0);
                if (playerCode == curPlayerHashCode)
                {
                    break;
                }
                playerRank++;
            }
            
            InfiniteBattleSeasonCfgItem seasonCfgItem = iCfgData.CheckActiveSeason();
            if (seasonCfgItem != null)
            {
                if (events != null)
                {
                    foreach (var varEvent in events)
                    {
                        var eventData = varEvent as Dictionary<string, object>;
                        if (eventData != null)
                        {
                            int e = eventData.Get("e", 0);
                            int p1 = eventData.Get("p1", 0);
                            if (e == PlayerKillPlaneEvent && p1 == curPlayerHashCode)
                            {
                                killGold += iFleetStrikeCfgData.KillGold;
                            }
                        }
                    }
                }
                var reward = iCfgData.CheckBattlePlayerReward(playerRank, InfiniteBattleTypeEnum.FLEET_STRIKE);
                if (reward != null)
                {
                    foreach (var item in reward.RewardContentItems)
                    {
                        battleResultData.AddReward(item.k2, item.amount);
                    }
                    // Unlike the other modes, this assigns the score instead of adding it. The win
                    // or loss bonus below is then added on top.
                    battleResultData.InfiniteScore = reward.RewardScore;
                }
            }
            else
            {
                battleResultData.AddReward("gold", 0);
                battleResultData.AddReward("diamond", 0);
                battleResultData.InfiniteScore = 0;
            }
            
            // 游戏结果计算，胜负平
            int teammateScore = (camp == 1) ? score1 : score2;
            int opponentScore = (camp == 1) ? score2 : score1;
            int cause = battle.Get("cause", 0);
            int currResult = 0;
            // Causes 0 and 3 are settled by score. Blue 5 and Red 3 is a win for camp 1 and a loss
            // for any other camp, and equal scores are a draw. Any other cause is compared with
            // the player's camp, and a match is a loss: with cause 2, camp 2 loses and camp 1
            // wins.
            if (cause == 0 || cause == 3)
            {
                if (teammateScore > opponentScore)
                {
                    currResult = 1;
                }
                else if (teammateScore < opponentScore)
                {
                    currResult = -1;
                }
            }
            else
            {
                currResult = (camp == cause) ? -1 : 1;
            }
            
            // Only a positive result counts as a win here, so a draw takes the loser's extra gold
            // and score.
            if (currResult > 0)
            {
                battleResultData.AddReward("gold", iFleetStrikeCfgData.ExtraWinnerGold);
                battleResultData.InfiniteScore += iFleetStrikeCfgData.ExtraWinnerScore;
            }
            else
            {
                battleResultData.AddReward("gold", iFleetStrikeCfgData.ExtraLoserGold);
                battleResultData.InfiniteScore += iFleetStrikeCfgData.ExtraLoserScore;
            }
            
            battleResultData.TeammateScore = teammateScore;
            battleResultData.OpponentScore = opponentScore;
            battleResultData.KillGold = killGold;
            battleResultData.PlayerRank = playerRank;
            battleResultData.Cause = cause;
            // A draw returns early, so the win or loss mapping below only sees 1 or -1.
            if (currResult == 0)
            {
                battleResultData.GameResult = GameResult.DRAW;
                return battleResultData;
            }
            battleResultData.GameResult = currResult == 1 ? GameResult.WIN : GameResult.LOSE;

            return battleResultData;
        }

        /// <summary>
        /// Picks the mode calculator by exact match on the mode string. Any other string returns
        /// null.
        /// </summary>
        public static BattleResultDataInfinite CalcResult(string gameMode, Dictionary<string, object> rawData, int curPlayerHashCode)
        {
            if (gameMode == "PHOTON_INFINITE_BATTLE_CAMPFLAG")
            {
                return CalcCampFlag(rawData, curPlayerHashCode);
            }

            if (gameMode == "PHOTON_INFINITE_BATTLE_SINGLESCUFFLE")
            {
                return CalcSingleScuffle(rawData, curPlayerHashCode);
            }

            if (gameMode == "PHOTON_INFINITE_BATTLE_FLEETSTRIKE")
            {
                return CalcFleetStrike(rawData, curPlayerHashCode);
            }

            return null;
        }
    }
}
