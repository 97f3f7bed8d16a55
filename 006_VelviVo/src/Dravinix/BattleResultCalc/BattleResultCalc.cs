/*
 * Turns a raw end-of-battle dictionary into a result object for PvP and territory battles. For
 * PvP, CalcResult first scans Players for camp medal averages and a teammate flag. It then counts
 * the current player's kills from Events and decides win, lose or draw from the camp values in
 * Battle. Medals come from CalcMedal and gold from CalcResAddition, and everything is written into
 * a BattleResultDataPvpMode. The territory path takes its win camp from Battle and its rewards
 * from the territory reward table, and writes them into a BattleResultDataTerritory.
 * BattleResultData holds the shared fields and a reward list merged by type, and its subclasses
 * expose box, medal and kill-gold values through virtual getters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix.Base;
using EF5 = Dravinix.Base.EF5;

namespace Dravinix.BattleResultCalc
{
    public static class BattleResultCalc_Pvp
    {
        /// <summary>
        /// Works out the medal change for one battle. Both medal totals are divided by 8000 and
        /// capped at 1, and R1V2 is one minus their difference. A loss scales (R1V2 - 2) by 20 and
        /// the player's own ratio, with a ceiling of -2. A win scales R1V2 by 20 and one minus the
        /// ratio, with a floor of 4. A draw gives 0. Example: 4000 against 4800 gives ratios 0.5
        /// and 0.6 and R1V2 1.1, so a win is 11 and a loss is -9.
        /// </summary>
        private static int CalcMedal(GameResult gameResult, int myTeamMedal, int opponentMedal, float extraMedalPercent, out int extraMedal)
        {
            int refTeamMax = 8000;
            int parA = 20;
            int parK = 1;
            int minWin = 4;
            int maxLose = -2;

            var myValue = myTeamMedal;
            var otherValue = opponentMedal;
            // The cast to float comes first so the division keeps its fraction: 4000 / 8000 gives
            // 0.5 rather than 0.
            float normalMyValue = (float)myValue / refTeamMax;
            normalMyValue = normalMyValue > 1 ? 1 : normalMyValue;
            float normalOtherValue = (float)otherValue / refTeamMax;
            normalOtherValue = normalOtherValue > 1 ? 1 : normalOtherValue;

            // With both ratios in 0..1 this lies between 0 and 2. It is above 1 only when the
            // opponent value is higher, which makes a win bigger and a loss smaller.
            var R1V2 = 1 - (normalMyValue - normalOtherValue);
            float medalFloat = 0;
            int medalInt = 0;

            if (gameResult == GameResult.Lose)
            {
                // R1V2 - 2 is at most 0, so the product is zero or negative and grows in size with
                // the player's own ratio. At 0 medals it is 0, and the cap below turns that into
                // -2.
                medalFloat = (R1V2 - 2) * parA * normalMyValue * parK;
                medalFloat = medalFloat > maxLose ? maxLose : medalFloat; // 保证比最小负勋章还少
                medalInt = Mathf.RoundToInt(medalFloat);
            }
            else if (gameResult == GameResult.Win)
            {
                // This is scaled by one minus the player's ratio, so a player at or above 8000
                // medals gets 0 here and the floor below raises it to 4.
                medalFloat = R1V2 * parA * (1 - normalMyValue) * parK;
                medalFloat = medalFloat < minWin ? minWin : medalFloat;
                // Mathf.RoundToInt sends exact halves to the even neighbour, so 7.5 becomes 8 and
                // 6.5 becomes 6.
                medalInt = Mathf.RoundToInt(medalFloat);
            }
            else
            {
                medalInt = 0;
            }
            Debug.Log($"{gameResult} , {myTeamMedal} , {opponentMedal} , {medalFloat} , {medalInt} , {extraMedalPercent}");
            // The bonus percent is applied after rounding, and the result is floored. A medal
            // value of 11 with 0.2 gives 13.2, so 13 is returned and extraMedal is 2. With a
            // percent of 0 the result equals medalInt and extraMedal is 0.
            int result = Mathf.FloorToInt(medalInt * (1 + extraMedalPercent));
            extraMedal = result - medalInt;
            return result;
        }

        /// <summary>
        /// Raises kill gold and victory gold in place by one summed bonus percent and records the
        /// total raise in GoldAddition. It does nothing unless medals are settled or the mode is
        /// CrossBattle. The percent is the sum of 0.5 for VIP, the R-JB rate of the active drop
        /// period, and 0.5 for CrossBattle.
        /// </summary>
        private static void CalcResAddition(BattleResultData calcResult, bool purePvp, EF5.GameMode gameMode, ref int killGold, ref int vicGold)
        {
            if (!purePvp)
            {
                if (gameMode != EF5.GameMode.CrossBattle)
                {
                    return;
                }
            }

            float extraMaxPercent = ProfileMgr.VipProfile.IsVip() ? 0.5f : 0;


            DateTime clientTrustyNowTime = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
            var battleDropCfg = CfgDataCollection.GetBattleDropCfgData().GetActivePeriod(clientTrustyNowTime);
            if (battleDropCfg != null)
            {
                extraMaxPercent += battleDropCfg.TryGetRewardRate("R-JB", clientTrustyNowTime);
            }

            if (gameMode == EF5.GameMode.CrossBattle)
            {
                extraMaxPercent += 0.5f; // 跨服赛 50%
            }

            // With no bonus, GoldAddition keeps its default 0 and both gold values come back
            // unchanged.
            if (extraMaxPercent > 0)
            {
                int result = 0;
                // Only positive amounts get a bonus, so a vicGold of -1 (daily cap reached) stays
                // -1. CeilToInt rounds each raise up: 15 gold at 0.5 gives 7.5, which becomes 8,
                // for a total of 23.
                if (killGold > 0)
                {
                    int topUp = Mathf.CeilToInt(killGold * extraMaxPercent);
                    killGold = killGold + topUp;
                    result += topUp;
                }

                if (vicGold > 0)
                {
                    int topUp = Mathf.CeilToInt(vicGold * extraMaxPercent);
                    vicGold = vicGold + topUp;
                    result += topUp;
                }

                // This is the sum of both raises; for example, 8 on kills and 10 on victory gold
                // gives 18.
                calcResult.GoldAddition = result;

                UnityEngine.Debug.Log($" 金币加成 = {result} , {extraMaxPercent}");
            }
        }

        /// <summary>
        /// Players, Battle and GameMode are read with the indexer, so those keys must be present;
        /// Events and FB are optional. curPlayerHashCode is the key of the current player's entry
        /// in Players and the p1 id of its kill events.
        /// </summary>
        public static BattleResultData CalcResult(Dictionary<string, object> rawData, int curPlayerHashCode)
        {
            var calcResult = new BattleResultDataPvpMode();
            var playersData = rawData["Players"] as Dictionary<string, object>;
            var battleData = rawData["Battle"] as Dictionary<string, object>;
            var playerData = (playersData.TryGetDictionary($"{curPlayerHashCode}") ?? new Dictionary<string, object>());
            // Enum.Parse accepts the mode either as its name or as its number in string form.
            EF5.GameMode gameMode = (EF5.GameMode)Enum.Parse(typeof(EF5.GameMode), rawData["GameMode"].ToString());

            var actMode = (EF5.ActMode)Enum.Parse(typeof(EF5.ActMode), playerData["act"].ToString());
            var f_win = rawData.Get("FB", 0) == 1; // 显示总结Battle数据 0 : 正常观看  1 : 战绩页面观看
            // A missing Events key, or a value that isn't a list, leaves eventsData null, and kill
            // counting is then skipped.
            if (!rawData.TryGetValue("Events", out var eventsObj)) eventsObj = null;
            var eventsData = eventsObj as List<object>;

            var playerCamp = (Camp)playerData.Get("c", 0); // 玩家所属阵营
            var playerIsMain = playerData.Get("_pt", 0) == 0; // 是否意识主控在线玩家，代表当前玩家
            var vicGold = 0;
            var teammateScoreValue = 0;
            var teammateMedalAvg = 0;
            var opponentMedalAvg = 0;
            // This is cleared below for FB 1 and for any act mode other than 0. When it is false,
            // no medals, no kill gold and no win exp or gold are computed.
            var isSettleMedal = true;
            // Set to 1 when any other player in the same camp reports _tit above 120. It later
            // stops a loss from costing medals.
            var killedByTeammate = 0;
            var teammateCnt = 0;
            var opponentCnt = 0;

            // Blue camp entries go into the opponent sums and every other camp into the teammate
            // sums, whatever camp the current player is in.
            foreach (KeyValuePair<string, object> keyValuePair in playersData)
            {
                var playerId = int.Parse(keyValuePair.Key);
                var playerData1 = keyValuePair.Value as Dictionary<string, object>;
                if (playerData1.Get("_pt", 0) == 0) // 是否是玩家，如果是玩家，就继续计算战后数据，_pt 数值主要是 0 和 1 ，0 代表着玩家控制飞机，1 代表着我方 AI 控制飞机（在这个方法下1不会存在）
                {
                    if ((Camp)playerData1.Get("c", 0) == Camp.Blue) // 计算双方阵营平均勋章数
                    {
                        opponentMedalAvg += playerData1.Get("md", 0);
                        opponentCnt += 1;
                    }
                    else
                    {
                        teammateMedalAvg += playerData1.Get("md", 0);
                        teammateCnt += 1;
                    }

                    // The killedByTeammate == 0 test stops the check once the flag is set, and the
                    // current player's own entry is excluded by id.
                    if (killedByTeammate == 0 &&
                        playerData1.Get("_tit", 0) > 120 && // 承伤盲区。有人分锅
                        playerData1.Get("c", 0) == (int)playerCamp && // 友军
                        playerId != curPlayerHashCode)
                    {
                        killedByTeammate = 1; // 出现友军等级低 / 队友盲区
                    }
                }
            }

            // A side with no counted players keeps a sum of 0 and divides by 1, which avoids
            // division by zero. The division is integer: 3000 and 3500 average to 3250, while 3000
            // and 3001 average to 3000.
            teammateCnt = teammateCnt > 0 ? teammateCnt : 1;
            opponentCnt = opponentCnt > 0 ? opponentCnt : 1;
            teammateMedalAvg /= teammateCnt;
            opponentMedalAvg /= opponentCnt;

            if (f_win || actMode != 0)
            {
                isSettleMedal = false;
            }

            int killNum = 0;

            if (eventsData != null)
            {
                foreach (var raw in eventsData)
                {
                    var it = raw as Dictionary<string, object>;
                    // Event type 100 with p1 equal to the current player counts as one of its
                    // kills. Kills are counted even when medals are not settled.
                    if (it != null && it.Get("e", 0) == 100 && it.Get("p1", 0) == curPlayerHashCode)
                    {
                        killNum++;

                        if (isSettleMedal)
                        {
                            var targetId = it.Get("p2", 0);
                            // The victim is looked up by p2 with the indexer, so it must have an
                            // entry in Players. Its md value picks the rank, and the rank sets the
                            // kill gold.
                            var targetMedal = (playersData[targetId.ToString()] as Dictionary<string, object>).Get("md", 0);
                            var targetRank = CfgDataCollection.GetRankEtcCfgData().GetRank(targetMedal);

                            var killGold = 0;

                            // PHOTON_VER_1V1 and CrossBattle share the 1v1 table; a mode not
                            // listed here adds 0 kill gold.
                            if (gameMode == EF5.GameMode.PHOTON_VER_1V1 || gameMode == EF5.GameMode.CrossBattle)
                            {
                                killGold = CfgDataCollection.GetRankEtcCfgData().Get1v1KillGold(targetRank);
                            }
                            else if (gameMode == EF5.GameMode.PHOTON_VER_2V2)
                            {
                                killGold = CfgDataCollection.GetRankEtcCfgData().Get2v2KillGold(targetRank);
                            }
                            else if (gameMode == EF5.GameMode.PHOTON_VER_4V4)
                            {
                                killGold = CfgDataCollection.GetRankEtcCfgData().Get4v4KillGold(targetRank);
                            }

                            // Despite its name, teammateScoreValue sums kill gold, and it later
                            // becomes the kill part of the gold reward.
                            teammateScoreValue += killGold;
                        }
                    }
                }
            }

            // Get defaults to 0, so a missing camp value counts as 0 and two missing values make a
            // tie.
            var blueHp = battleData.Get("Blue", 0);
            var redHp = battleData.Get("Red", 0);
            var winner = battleData.Get("Win", 0);
            var isBaseBattleReward = true;
            var gameResult = GameResult.Draw;
            // Higher HP decides the winner: Blue wins for the blue camp, Red for the red camp. On equal HP
            // only the listed league modes use the Win id, and it is compared to the local
            // profile's PlayerId rather than curPlayerHashCode.
            if (blueHp > redHp)
            {
                gameResult = playerCamp == Camp.Blue ? GameResult.Win : GameResult.Lose;
            }
            else if (redHp > blueHp)
            {
                gameResult = playerCamp == Camp.Red ? GameResult.Win : GameResult.Lose;
            }
            else if (gameMode == EF5.GameMode.CrossBattle || gameMode == EF5.GameMode.ChampionsLeague || gameMode == EF5.GameMode.OpenChampionsLeague)
            {
                // A winner of 0 leaves the league result as Draw.
                if (winner > 0)
                {
                    gameResult = winner == Singleton<UserProfile>.Inst.PlayerId ? GameResult.Win : GameResult.Lose;
                }
            }

            // League modes skip the base medal reward below but can still receive win exp and win
            // gold.
            if (gameMode == EF5.GameMode.CrossBattle || gameMode == EF5.GameMode.ChampionsLeague || gameMode == EF5.GameMode.OpenChampionsLeague)
            {
                isBaseBattleReward = false;
            }

            if (isSettleMedal)
            {
                // The current player's md, which also picks the rank for the win gold further
                // down.
                var medal = playerData.Get("md", 0);
                if (isBaseBattleReward && playerIsMain)
                {
                    int medalValue = 0;
                    var extraMedalPercent = gameResult == GameResult.Win && gameMode == EF5.GameMode.PHOTON_VER_4V4 ? 0.2f : 0; // 四人单排，24年10月18日，由于调整匹配算法原因，策划临时添加的补偿功能。
                    // CalcMedal fills this with the part added by extraMedalPercent; a 4v4 win of
                    // 11 becomes 13, with 2 extra.
                    int extraMedal = 0;

                    // Blue players pass teammateMedalAvg, which is the blue camp average, since the
                    // loop puts the blue camp into the opponent sums; the other camps pass the blue
                    // average through opponentMedalAvg. Either way the player is measured against
                    // the blue side.
                    if (playerCamp == Camp.Blue)
                    {
                        medalValue = CalcMedal(gameResult, medal, teammateMedalAvg, extraMedalPercent, out extraMedal);
                    }
                    else
                    {
                        medalValue = CalcMedal(gameResult, medal, opponentMedalAvg, extraMedalPercent, out extraMedal);
                    }

                    // A loss while the teammate flag is set becomes 0 medals, so -9 becomes 0;
                    // wins and draws are not changed.
                    if (medalValue < 0 && killedByTeammate > 0)
                    {
                        medalValue = 0;
                    }

                    calcResult.Medal = medalValue;
                    calcResult.ExtraMedal = extraMedal;
                }

                // Win exp and win gold go only to the main player on a win, and only when medals
                // are settled.
                if (playerIsMain && gameResult == GameResult.Win)
                {
                    var exp = CfgDataCollection.GetMiscCfgData().PvpWinRwdExp;
                    calcResult.Exp = exp;
                    var todayPvpWinCnt = ProfileMgr.BattleRecordProfile.DailyWinPvpCnt;
                    var maxDailyPvpRwdCnt = CfgDataCollection.GetMiscCfgData().MaxRwdTimesEveryDay;

                    Debug.Log($"今日 pvp 胜利次数 = {todayPvpWinCnt} , 奖励限制次数 = {maxDailyPvpRwdCnt}");

                    // Once the daily count reaches the configured maximum, vicGold becomes -1
                    // instead. CalcResAddition then skips it, VicGold stores -1, and the gold
                    // total ignores it.
                    if (todayPvpWinCnt < maxDailyPvpRwdCnt)
                    {
                        var rank = CfgDataCollection.GetRankEtcCfgData().GetRank(medal);
                        var pvpWinRwdGold = CfgDataCollection.GetRankEtcCfgData().GetPvPWinRwdGold(rank);
                        vicGold += pvpWinRwdGold;
                        Debug.Log($"玩家勋章 = {medal} , 玩家军衔 = {rank} , pvp 胜场奖励 = {vicGold}");
                    }
                    else
                    {
                        vicGold = -1;
                    }
                }
            }

            if (playerIsMain)
            {
                // isSettleMedal is passed as purePvp. Both gold values are updated through ref, so
                // the totals below already include the bonus.
                CalcResAddition(calcResult, isSettleMedal, gameMode, ref teammateScoreValue, ref vicGold);
            }

            int gold = 0;
            calcResult.VicGold = vicGold;
            // Example: 40 kill gold with a vicGold of -1 gives 40; with a vicGold of 25 it gives
            // 65.
            gold = teammateScoreValue + (vicGold > 0 ? vicGold : 0);

            calcResult.KillPlaneCnt = killNum;
            // AddReward merges into an existing gold entry if Rewards already has one.
            calcResult.AddReward("gold", gold);
            calcResult.GameResult = gameResult;
            // Blue HP belongs to the blue camp and red HP to the red camp, the same mapping used for the result
            // above.
            calcResult.TeammateScore = playerCamp == Camp.Blue ? blueHp : redHp;
            calcResult.OpponentScore = playerCamp == Camp.Red ? blueHp : redHp;

            if (gameMode == EF5.GameMode.CrossBattle || gameMode == EF5.GameMode.ChampionsLeague || gameMode == EF5.GameMode.OpenChampionsLeague)
            {
                // Unlike the integer Blue and Red values, these keys are read with the indexer and
                // must exist. A value that doesn't parse leaves 0.
                float.TryParse(battleData["blueHp"].ToString(), out var fBluehp);
                float.TryParse(battleData["redHp"].ToString(), out var fRedhp);

                calcResult.MyHp = playerCamp == Camp.Blue ? fBluehp : fRedhp;
                calcResult.OtherHp = playerCamp == Camp.Red ? fBluehp : fRedhp;

                calcResult.Cause = battleData.Get("cause", 0);
            }
            
            if (gameMode == EF5.GameMode.ChampionsLeague || gameMode == EF5.GameMode.OpenChampionsLeague)
            {
                // int.Parse needs ChampionsLeagueBattleId to be present and numeric.
                calcResult.ChampionsLeagueBattleId = int.Parse(rawData["ChampionsLeagueBattleId"].ToString());
            }

            calcResult.GameMode = gameMode;
         
            return calcResult;
        }
    }
    
    public static class BattleResultCalc_Territory
    {
        /// <summary>
        /// Territory result. Win, loss and rewards are read from the territory level table, with
        /// Red (the attackers) as attacker keys (a*) and others as defender keys (d*). The player's entry in
        /// Players must exist.
        /// </summary>
        public static BattleResultData CalcResult(Dictionary<string, object> rawData, int curPlayerHashCode)
        {
            var calcResult = new BattleResultDataTerritory();
            var battleData = rawData["Battle"] as Dictionary<string, object>; 
            if (!rawData.TryGetValue("Events", out var eventsObj)) eventsObj = null;
            var eventsData = eventsObj as List<object>;
            var playersData = rawData["Players"] as Dictionary<string, object>;
            
            // The territory id defaults to 0 when absent. Its config entry gives the level that
            // keys every reward lookup below.
            var territory = battleData.Get("Territory", 0);
            var territoryLevel = CfgDataCollection.GetRealTerritoryCfgData().GetTerritoryCfgItem(territory).level;
            var playerData = playersData?[curPlayerHashCode.ToString()] as Dictionary<string, object>;
            
            var playerCamp = (Camp)playerData.Get("c", 0); 
            // Win holds a camp value here, not a player id as in the PvP league modes.
            var winCamp = (Camp) battleData.Get("Win", 0);
            
            var blueHp = battleData.Get("Blue", 0);
            var redHp = battleData.Get("Red", 0);
            
            var playerIsMain = playerData.Get("_pt", 0) == 0; 

            GameResult gameResult = GameResult.Draw;
            // Win 0 (Camp.Null: no side won) leaves the result as Draw.
            if (winCamp != Camp.Null) gameResult = playerCamp == winCamp ? GameResult.Win : GameResult.Lose;
            
            var killNum = 0;
            var killGold = 0;
            var extraGold = 0;
            var exp = 0;
            // Players that are not main keep these defaults: no kills, 0 gold, 0 exp, box level 1
            // and box id 0.
            var boxLevel = 1;
            int boxId = 0;
            if (playerIsMain)
            {
                TerritoryBattleRwdCfgData territoryBattleRwdCfgData = CfgDataCollection.GetTerritoryBattleRwdCfgData(); 
                // Gold per kill for this territory level, read once; for example, 3 kills at 50
                // give a killGold of 150.
                var killReward = territoryBattleRwdCfgData.GetCfgValue(territoryLevel,"kg"); 
                if (eventsData != null) 
                {
                    foreach (var raw in eventsData)
                    {
                        var it = raw as Dictionary<string, object>;
                        if (it != null && it.Get("e", 0) == 100 && it.Get("p1", 0) == curPlayerHashCode)
                        {
                            killNum++;
                            killGold += killReward;
                        }
                    }
                }

                // Red reads the attacker keys and every other camp reads the defender keys. Each
                // branch sets gold, exp and box level.
                if (gameResult == GameResult.Win)
                {
                    extraGold = playerCamp == Camp.Red ?
                        territoryBattleRwdCfgData.GetCfgValue(territoryLevel, "awg") : territoryBattleRwdCfgData.GetCfgValue(territoryLevel, "dwg");
                    
                    exp = playerCamp == Camp.Red ?  territoryBattleRwdCfgData.GetCfgValue(territoryLevel, "awe"): 
                        territoryBattleRwdCfgData.GetCfgValue(territoryLevel, "dwe");
                    
                    boxLevel = playerCamp == Camp.Red ?  territoryBattleRwdCfgData.GetCfgValue(territoryLevel, "awb"): 
                        territoryBattleRwdCfgData.GetCfgValue(territoryLevel, "dwb");
                }
                else if (gameResult == GameResult.Lose)
                {
                    extraGold = playerCamp == Camp.Red ?
                        territoryBattleRwdCfgData.GetCfgValue(territoryLevel, "alg") : 
                        territoryBattleRwdCfgData.GetCfgValue(territoryLevel, "dlg");
                    
                    exp = playerCamp == Camp.Red ?  territoryBattleRwdCfgData.GetCfgValue(territoryLevel, "ale"): 
                        territoryBattleRwdCfgData.GetCfgValue(territoryLevel, "dle");
                    
                    boxLevel = playerCamp == Camp.Red ?  territoryBattleRwdCfgData.GetCfgValue(territoryLevel, "alb"): 
                        territoryBattleRwdCfgData.GetCfgValue(territoryLevel, "dlb");
                }
                else
                {
                    // On a draw Red gets its loss values and the other side gets its win values.
                    extraGold = playerCamp == Camp.Red ? 
                        territoryBattleRwdCfgData.GetCfgValue(territoryLevel, "alg") :territoryBattleRwdCfgData.GetCfgValue(territoryLevel, "dwg");
                    
                    exp = playerCamp == Camp.Red ?  
                        territoryBattleRwdCfgData.GetCfgValue(territoryLevel, "ale"): territoryBattleRwdCfgData.GetCfgValue(territoryLevel, "dwe");
                    
                    boxLevel = playerCamp == Camp.Red ?  
                        territoryBattleRwdCfgData.GetCfgValue(territoryLevel, "alb"): territoryBattleRwdCfgData.GetCfgValue(territoryLevel, "dwb");
                }
                
               
                // The box id is a fixed base plus the territory level, so each level maps to its
                // own id.
                boxId = 3010 + territoryLevel;
            }

            // A draw counts as a win for Blue only after rewards are chosen, so Blue still
            // receive the draw rewards picked above.
            if (gameResult == GameResult.Draw)
            {
                if (playerCamp == Camp.Blue)
                {
                    gameResult = GameResult.Win;
                }
            }

            // Example: 150 kill gold plus 200 result gold gives a gold reward of 350.
            var vicGold = killGold + extraGold;
            calcResult.AddReward("gold", vicGold);
            calcResult.Exp = exp;
            calcResult.BoxLevel = boxLevel;
            calcResult.GameResult = gameResult;
            calcResult.KillPlaneCnt = killNum;
            calcResult.PlayerCamp = playerCamp;
            calcResult.TerritoryId = territory;
            // Bidder and Owner default to 0 when Battle lacks them.
            calcResult.Bidder = battleData.Get("bidder", 0);
            calcResult.Owner = battleData.Get("owner", 0);
            calcResult.BoxId = boxId;
            // Same camp-to-HP mapping as the PvP path: Blue gets the Blue value as its own score.
            calcResult.TeammateScore = playerCamp == Camp.Blue ? blueHp : redHp;
            calcResult.OpponentScore = playerCamp == Camp.Red ? blueHp : redHp;
            return calcResult;
        }
    }
    
    /// <summary>
    /// Holds the result fields shared by every battle mode. The virtual getters return 0 here and
    /// are overridden by subclasses, so code holding the base type can read box, medal and
    /// kill-gold values without knowing the mode.
    /// </summary>
    public class BattleResultData
    {
        public EF5.GameMode GameMode;
        public GameResult GameResult; // 游戏结果
        /// <summary>
        /// When filled only through AddReward, this holds at most one entry per cost type, because
        /// amounts are merged.
        /// </summary>
        public List<ResCost> Rewards = new List<ResCost>(); 
        public Dictionary<string, int> ExtRewards = new Dictionary<string, int>(); 
        public string ResType;
        public int Exp;
        public int KillPlaneCnt;
        public int GoldAddition;
        public int VicGold;
        public int TeammateScore;
        public int OpponentScore;
        public int Reputation;
        public int Entry;
        public int Cause;
        public int Seed;

        /// <summary>
        /// Adds to the first entry of the same type, or appends a new one. Adding gold 40 and then
        /// gold 25 leaves one gold entry of 65.
        /// </summary>
        public void AddReward(string costType, int costValue)
        {
            var costData = Rewards.Find(o => o.CostType == costType);
            if (costData != null)
            {
                costData.CostValue += costValue;
                return;
            }

            Rewards.Add(new ResCost(costType, costValue));
        }
        
        /// <summary>
        /// Uses the same merge rule on the dictionary: a missing type starts at costValue, and an
        /// existing one is summed.
        /// </summary>
        public void AddExtRewards(string costType, int costValue)
        {
            if(ExtRewards.TryGetValue(costType, out int existingValue))
            {
                ExtRewards[costType] = existingValue + costValue;
                return;
            }
             ExtRewards[costType] = costValue;
        }

        public void AddReward(ResCost cost)
        {
            AddReward(cost.CostType, cost.CostValue);
        }

        /// <summary>
        /// Returns the amount of the first matching entry, or 0 when the type has no entry.
        /// </summary>
        public int GetRewardCnt(string costType)
        {
            var costData = Rewards.Find(o => o.CostType == costType);
            if (costData != null)
            {
                return costData.CostValue;
            }

            return 0;
        }

        /// <summary>
        /// Walks backwards so that RemoveAt doesn't shift entries not yet checked, and every entry
        /// of the type is removed.
        /// </summary>
        public void RemoveReward(string costType)
        {
            for (var i = Rewards.Count - 1; i >= 0; i--)
            {
                if (Rewards[i].CostType == costType)
                {
                    Rewards.RemoveAt(i);
                }
            } 
        }

        /// <summary>
        /// Each subclass overrides only the getters it has fields for; the rest stay 0.
        /// </summary>
        public virtual int GetKillGold()
        {
            return 0;
        }

        public virtual int GetMedal()
        {
            return 0;
        }
        
        
        public virtual int GetBoxId()
        {
            return 0;
        }
        
        public virtual int GetBoxLevel()
        {
            return 0;
        }
        
    }

    /// <summary>
    /// Overrides kill gold, box id and box level; GetMedal stays 0.
    /// </summary>
    public class BattleResultDataInfinite : BattleResultData
    {
        public int InfiniteScore; // 无限塔分数
        public int KillGold; // 击杀金币
        public int CampRank; // 排名
        public int PlayerRank; // 个人排名
        public int BoxId; // 宝箱id
        public int BoxLevel; // 宝箱等级

        public override int GetKillGold() => KillGold;

        public override int GetBoxId() => BoxId;

        public override int GetBoxLevel() => BoxLevel;
    }

    public class BattleResultDataMapMode : BattleResultData
    {
        public int BoxId; // 宝箱id
        public int BoxLevel; // 宝箱等级

        public override int GetBoxId() => BoxId;
        public override int GetBoxLevel() => BoxLevel;
    }

    /// <summary>
    /// Adds only MaxWave, so every virtual getter keeps returning 0.
    /// </summary>
    public class BattleResultDataDrGhost : BattleResultData
    {
        public int MaxWave;
    }

    /// <summary>
    /// Overrides the medal and box getters. GetKillGold stays 0, since the PvP path adds kill gold
    /// into the gold reward instead.
    /// </summary>
    public class BattleResultDataPvpMode : BattleResultData
    {
        public int Medal;
        public int ExtraMedal;
        public float MyHp;
        public float OtherHp;
        public int ChampionsLeagueBattleId;
        public int ChampionsLeagueScore;
        public int BoxId;
        public int BoxLevel;
        public override int GetMedal()
        {
            return Medal;
        }

        public override int GetBoxId() => BoxId;
        public override int GetBoxLevel() => BoxLevel;
    }

    /// <summary>
    /// Overrides only the box getters, which the territory CalcResult fills with BoxId and
    /// BoxLevel.
    /// </summary>
    public class BattleResultDataTerritory : BattleResultData
    {
        public int BoxId;
        public int BoxLevel;
        public int Bidder;
        public int Owner;
        public Camp PlayerCamp;
        public int TerritoryId;
        public override int GetBoxId() => BoxId;
        public override int GetBoxLevel() => BoxLevel;
    }
}
