/*
 * Turns the event list of a finished DrGhost battle into a result. A first pass over the events
 * finds the mission id, and the mission config turns that id into a cap on paid NPC kills. A
 * second pass pays gold for each kill up to that cap and reads the win flag. The mission id is
 * reported as MaxWave.
 */
using System.Collections.Generic;
using Dravinix.Base;

namespace Dravinix.BattleResultCalc
{
    public static class BattleResultCalc_DrGhost
    {
        public static BattleResultData CalcResult(Dictionary<string, object> rawData, int curPlayerHashCode)
        {
            BattleResultDataDrGhost battleResultData = new BattleResultDataDrGhost();
            int mID = 0;
            int killPlaneCnt = 0;
            bool gameResult = false;

            // If the Events entry is missing or is not a list, every total stays at zero and the
            // result is LOSE.
            List<object> events = rawData.TryGetValue("Events", out var varEvents) ? varEvents as List<object> : null;
            AIPlaneGoldCfgData aiPlaneGoldCfgData = CfgDataCollection.GetAIPlaneGoldCfgData();

            if (events != null)
            {
                foreach (var varEvent in events)
                {
                    var eventData = varEvent as Dictionary<string, object>;
                    if (eventData != null)
                    {
                        int e = eventData.Get("e", 0);
                        int m = eventData.Get("m", 0);

                        // If several mission-id events appear, the last one in the list sets the
                        // id.
                        if (e == (int)RuleEvent.RE_GET_MISSION_ID)
                        {
                            mID = m;
                        }
                    }
                }
                
                // The cap has to be known before any kill is counted, which is why the mission id
                // is found in a separate first pass.
                int maxNpcAmountCount = CfgDataCollection.GetDrGhostMissionCfgData().GetMaxNpcAmount(mID);
                
                foreach (var varEvent in events)
                {
                    var eventData = varEvent as Dictionary<string, object>;
                    if (eventData != null)
                    {
                        int e = eventData.Get("e", 0);
                        int m = eventData.Get("m", 0);

                        // Once the cap is used up, later kills add no gold and no KillPlaneCnt.
                        // With a cap of 3 and five kill events, three payouts are made and the
                        // count is 3. A cap of zero or less pays nothing.
                        if (maxNpcAmountCount > 0 && e == (int)RuleEvent.RE_KILL_PLANE)
                        {
                            int gold = aiPlaneGoldCfgData.GetAIPlaneGold(m);
                            battleResultData.AddReward("gold", gold);
                            maxNpcAmountCount--;
                            killPlaneCnt++;
                        }

                        if (e == (int)RuleEvent.RE_GAME_RESULT && m == 1)
                        {
                            gameResult = true;
                        }
                    }
                }
            }

            battleResultData.MaxWave = mID;
            battleResultData.KillPlaneCnt = killPlaneCnt;
            battleResultData.GameResult = gameResult ? GameResult.WIN : GameResult.LOSE;
            
            return battleResultData;
        }
    }
}
