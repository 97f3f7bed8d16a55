/*
 * Decides win, loss or draw for a limited-time activity battle. It compares the Blue and Red
 * scores in the Battle section with the current player's camp, read from that player's "c" entry.
 * Equal scores are a draw; otherwise the higher-scoring camp wins, so Blue 4 and Red 2 is a win
 * for a Blue player and a loss for a Red one. Team and opponent scores are then picked by camp,
 * and no rewards are added.
 */
using System.Collections.Generic;
using Dravinix.Base;

namespace Dravinix.BattleResultCalc
{
    public static class BattleResultCalc_LimitedTimeActivity
    {
        public static BattleResultData CalcResult(Dictionary<string, object> rawData, int curPlayerHashCode)
        {
            BattleResultData battleResultData = new BattleResultData();
            var battle = rawData["Battle"] as Dictionary<string, object>;
            var player = (rawData["Players"] as Dictionary<string, object>)?[curPlayerHashCode.ToString()] as Dictionary<string, object>;
            Camp curCamp = (Camp)player.Get<int>("c");
            int blueTeamScore = battle.Get<int>("Blue");
            int redTeamScore = battle.Get<int>("Red");
            GameResult gameResult = GameResult.DRAW;
            if (blueTeamScore > redTeamScore)
            {
                gameResult = curCamp == Camp.Blue ? GameResult.WIN : GameResult.LOSE;
            }
            else if (redTeamScore > blueTeamScore)
            {
                gameResult = curCamp == Camp.Red ? GameResult.WIN : GameResult.LOSE;
            }

            battleResultData.GameResult = gameResult;
            battleResultData.TeammateScore = curCamp == Camp.Blue ? blueTeamScore : redTeamScore;
            battleResultData.OpponentScore = curCamp == Camp.Red ? blueTeamScore : redTeamScore;
            
            return battleResultData;
        }
    }
}
