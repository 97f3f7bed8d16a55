/*
 * Works out an officer mission result from the Battle section's "Win" value and the player's kill
 * events. A positive "_dc" value on the player's entry forces a loss whatever "Win" holds. Gold is
 * summed over kill events whose "p1" equals the player's hash code. Each kill is priced by the
 * plane id in "p2" through the AI plane gold table. The gold total is added to the rewards even
 * when it is 0.
 */
using System.Collections.Generic;
using Dravinix.Base;

namespace Dravinix.BattleResultCalc
{
    public static class BattleResultCalc_OfficerMission
    {
        private const int PlayerKillPlaneEvent = 100;

        public static BattleResultData CalcResult(Dictionary<string, object> rawData, int curPlayerHashCode)
        {
            BattleResultData battleResultData = new BattleResultData();
            
            var players = rawData["Players"] as Dictionary<string, object>;
            var battle = rawData["Battle"] as Dictionary<string, object>;
            List<object> events = rawData.TryGetValue("Events", out var varEvents) ? varEvents as List<object> : null;
            var player = players?[curPlayerHashCode.ToString()] as Dictionary<string, object>;
            int win = battle.Get("Win", 0);
            int gold = 0;

            // Setting win to -1 makes the check at the end resolve to LOSE.
            if (player.Get("_dc", 0) > 0)
            {
                win = -1;
            }

            AIPlaneGoldCfgData aiPlaneGoldCfgData = CfgDataCollection.GetAIPlaneGoldCfgData();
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
                            // Here "p2" is the key into the AI plane gold table, unlike the map
                            // modes, which use "m".
                            int p2 = eventData.Get("p2", 0);
                            gold += aiPlaneGoldCfgData.GetAIPlaneGold(p2);   
                        }
                    }
                }
            }
            
            battleResultData.AddReward("gold", gold);
            // Any Win value of 0 or less is a loss.
            battleResultData.GameResult = win > 0 ? GameResult.WIN : GameResult.LOSE;

            return battleResultData;
        }
    }
}
