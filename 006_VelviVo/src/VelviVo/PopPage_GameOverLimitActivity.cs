/*
 * Vertical end page for a limited-time activity; after the battle ends it shows the
 * teammate:opponent score and the game mode name as subtitle.
 */
using Dravinix;

namespace VelviVo
{
    // 限时活动（驱逐）
    public class PopPage_GameOverLimitActivity : PopPage_GameOverVertical
    {
        public override void OnRefresh()
        {
            base.OnRefresh();

            if (!BattleManager.IsGameOver)
            {
                return;
            }

            Score = FightStatusDataMgr.TeammateScore + ":" + FightStatusDataMgr.OpponentScore;
            SubTitle = FightStatusDataMgr.GameMode.GetGameModeName();
        }
    }
}
