/*
 * Reuses the PvP result calculation for champions league matches. For league modes 2 and 3 it
 * zeroes medal, experience and gold and removes the gold reward. For other modes it sets the
 * league score for a win or a loss, leaves draws unscored, and sends a game-over analytics event.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using Dravinix.Base;
using Dravinix.Base.EF5;

namespace Dravinix.BattleResultCalc
{
    public static class BattleResultCalc_ChampionsLeague
    {
        public static BattleResultData CalcResult(Dictionary<string, object> rawData, int curPlayerHashCode, string gameMode)
        {
            var r = BattleResultCalc_Pvp.CalcResult(rawData, curPlayerHashCode) as BattleResultDataPvpMode;

            var profile = ProfileMgr.ChampionsLeagueProfile;
            if (gameMode == ProtocolKeys.PHOTON_VER_CHAMPIONSLEAGUE_2  ||
                gameMode == ProtocolKeys.PHOTON_VER_CHAMPIONSLEAGUE_3)
            {   //冠军联赛2 3没有
                if (r != null)
                {
                    r.Medal = 0;
                    r.Exp = 0;
                    r.GoldAddition = 0; 
                    r.VicGold = 0;
                    r.RemoveReward(ResId.gold); 
                }
            }
            else
            {
                if (r != null && r.GameResult != GameResult.Draw)
                    r.ChampionsLeagueScore = profile.GetCurRoundAddScore(r.GameResult == GameResult.Win);
                // A null result is reported to analytics as a loss (-1).
                GA.GameAnalysis.GA_ChampionsLeague_GameOver(r != null && r.GameResult == GameResult.Win ? 1 : -1);
            }
            return r;
        }
    }
}
