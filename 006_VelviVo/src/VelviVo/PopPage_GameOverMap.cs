/*
 * End page for stage modes on the horizontal layout. After the base reward list is built and the
 * battle is over, it sets the subtitle, using a boss name in BossMissionPvE. It shows the score
 * only in Raid and decides whether the plane-trial entry is visible.
 */
using UIBinding;
using Photon;
using Dravinix;
using Dravinix.Base;
using Dravinix.Base.EF5;

namespace VelviVo
{
    // 闯关结算
    public class PopPage_GameOverMap : PopPage_GameOverHorizontal
    {
        private readonly BoolProperty _privatePlaneTrialVisibleProperty = new BoolProperty();

        public bool PlaneTrialVisible
        {
            get => _privatePlaneTrialVisibleProperty.GetValue();
            set => _privatePlaneTrialVisibleProperty.SetValue(value);
        }

        public override void OnRefresh()
        {
            base.OnRefresh();
            if (!BattleManager.IsGameOver)
            {
                return;
            }

            var gameMode = FightStatusDataMgr.GameMode;
            SubTitle = gameMode == GameMode.BossMissionPvE
                ? LocalizeUtils.GetBossName(GameRoomMgr.Inst.MissionID)
                : gameMode.GetGameModeName();
            if (gameMode == GameMode.Raid)
            {
                Score = FightStatusDataMgr.TeammateScore + ":" + FightStatusDataMgr.OpponentScore;
            }

            if (Bounds.Count <= 0)
            {
                BoundsTip = LanguageManager.GetValue("GetNoVictoryBonus");
            }
            PlaneTrialVisible = CheckPlaneTrial();
        }

        /// <summary>
        /// Returns true only in a plane-trial mode, for a player without a first-purchase plane,
        /// outside tutorials, after a failure, and while at least one FirstPurchasePlaneCode plane
        /// is not yet trialed. When every plane is trialed, or the list is empty, canTrial stays
        /// true and the method returns false.
        /// </summary>
        private bool CheckPlaneTrial()
        {
            if (!FightStatusDataMgr.GameMode.IsPlaneTrialMode())
                return false;
            if (ProfileMgr.PlaneProfile.HaveFirstPurchasePlane)
                return false;
            if (TutorialMgr.Exist() && TutorialMgr.Inst.IsInTutorial)
                return false;
            if (FightStatusDataMgr.GameResult != GameResult.Failure)
                return false;
            bool canTrial = true;
            foreach (var planeCode in PlaneProfile.FirstPurchasePlaneCode)
            {
                if (!ProfileMgr.BattleRecordProfile.IsPlaneTrialed(planeCode))
                {
                    canTrial = false;
                    break;
                }
            }
            return !canTrial;
        }

        private void OnTapPlaneTrial()
        {
            PageMgr.ShowTipPage("PopPage_PlaneTrial", null);
        }
    }
}
