/*
 * Vertical end page for a limited-time event that, once the battle is over, only replaces the
 * subtitle with the game mode name.
 */
using Photon;
using Photon.Pun;
using UnityEngine;
using Dravinix;
using Dravinix.Base;
using Dravinix.Base.EF5;

namespace VelviVo
{
    public class PopPage_GameOverLtGenVictor : PopPage_GameOverVertical
    {
        // 限时活动（战场勇者，p级）
        public override void OnRefresh()
        {
            base.OnRefresh();

            if (!BattleManager.IsGameOver)
            {
                return;
            }

            SubTitle = FightStatusDataMgr.GameMode.GetGameModeName();
        }
    }
}
