/*
 * Shows the air base season level after a level change. It reads the previous and current level
 * from the page parameters and sets IsLevelUp when the level rose. It fills the title, icon and
 * score text from the season score. Finally it saves the current level for the server season in
 * the local profile. Forbidden is set true when the page appears and a delayed Recover call clears
 * it one second later.
 */
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class AirBaseLevelChangedPage : AbstractPage
    {
        [Property]
        public string CurLevelIcon { get; set; }

        [Property]
        public string CurLevel { get; set; }

        [Property]
        public string CurLevelProgress { get; set; }

        [Property]
        public bool IsLevelUp { get; set; }

        [Property]
        public bool Forbidden { get; set; }

        public override void OnCreate()
        {

        }

        public override void OnBringIn()
        {
            Forbidden = true;
            // Invoke finds Recover by its name as a string, so renaming that method would leave
            // Forbidden stuck at true.
            Invoke("Recover", 1f);
            int lastLevel = Param.GetInt("lastLevel", 0);
            int curLevel = Param.GetInt("curLevel", 0);
            IsLevelUp = curLevel > lastLevel;
            FillCurCfgData();

            ProfileMgr.LocalUserProfile.SetAirBaseSeasonLevel(ProfileMgr.AirbaseSeasonProfile.ServerSeasonId, curLevel);
        }

        private void FillCurCfgData()
        {
            CurLevelProgress = ProfileMgr.AirbaseSeasonProfile.SeasonScore.ToString();
            // The rank used for the title and icon comes from the season score, not from the
            // curLevel parameter.
            CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(ProfileMgr.AirbaseSeasonProfile.SeasonScore, out int rank);
            CurLevel = LocalizeUtils.GetAirBaseLevelTitle(rank);
            CurLevelIcon = UIDataUtils.GetAirBaseSeasonLevelIcon(rank);
        }

        private void Recover() 
        {
            Forbidden = false;
        }

        protected override void OnTapClose()
        {
            Hide();
        }
    }
}
