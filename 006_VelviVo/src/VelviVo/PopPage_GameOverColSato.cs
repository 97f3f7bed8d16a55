/*
 * Refreshes the shared game-over page, then sets the subtitle to the localized mode name and a
 * bonus tip that depends on a win; fail help is never offered.
 */
using UnityEngine;
using Dravinix;
using Dravinix.Base;

namespace VelviVo
{
    public class PopPage_GameOverColSato : PopPage_GameOverPage
    {
        public override void OnRefresh()
        {
            base.OnRefresh();

            var isVict = FightStatusDataMgr.GameResult == GameResult.Win;

            SubTitle = LocalizeUtils.GetGameModeName(Dravinix.FightStatusDataMgr.GameMode);

            BoundsTip = LanguageManager.GetValue(isVict ? "BackMapToReceiveBounds" : "GetNoVictoryBonus");
        }

        #region Helper
        protected override bool CanShowFailHelp()
        {
            return false;
        }

        #endregion
    }
}
