/*
 * Shows the end-of-season chest popup. On each bring-in it reads the last season's best medal
 * count from the medal profile, maps it to a rank through the rank config, and binds the league
 * title, rank name, rank sprite and the best and current medal counts. Tapping receive starts the
 * chest reward flow only when the profile reports a reward for the last season, and hides the page
 * either way.
 */
using UIBinding;
using UnityEngine;
using Dravinix;
using Photon;
using Dravinix.Audio;
using Dravinix.CfgData;

namespace VelviVo
{
    public class PopPage_SeasonChest : AbstractPage
    {
        /// <summary>
        /// Chest id passed to the reward workflow in OnTapReceive.
        /// </summary>
        private static int _chestId = 31;

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }
        private readonly Property<string> _privateTitleProperty = new Property<string>();

        public bool CloseVisible
        {
            get { return _privateCloseVisibleProperty.GetValue(); }
            set { _privateCloseVisibleProperty.SetValue(value); }
        }
        private readonly BoolProperty _privateCloseVisibleProperty = new BoolProperty();

        public string LeagueName
        {
            get { return _privateLeagueNameProperty.GetValue(); }
            set { _privateLeagueNameProperty.SetValue(value); }
        }
        private readonly Property<string> _privateLeagueNameProperty = new Property<string>();

        public string LeagueIcon
        {
            get { return _privateLeagueIconProperty.GetValue(); }
            set { _privateLeagueIconProperty.SetValue(value); }
        }
        private readonly Property<string> _privateLeagueIconProperty = new Property<string>();

        public string LeagueLevelName
        {
            get { return _privateLeagueLevelNameProperty.GetValue(); }
            set { _privateLeagueLevelNameProperty.SetValue(value); }
        }
        private readonly Property<string> _privateLeagueLevelNameProperty = new Property<string>();

        public int BestMedal
        {
            get { return _privateBestMedalProperty.GetValue(); }
            set { _privateBestMedalProperty.SetValue(value); }
        }
        private readonly IntProperty _privateBestMedalProperty = new IntProperty();

        public int ResetMedal
        {
            get { return _privateResetMedalProperty.GetValue(); }
            set { _privateResetMedalProperty.SetValue(value); }
        }
        private readonly IntProperty _privateResetMedalProperty = new IntProperty();

        /// <summary>
        /// The title is fixed at creation from the localized "SeasonEnd" text, and the close flag
        /// starts false.
        /// </summary>
        public override void OnCreate()
        {
            Title = LanguageManager.GetValue("SeasonEnd").ToTitleUpper();

            CloseVisible = false;
        }

        public override void OnBringIn()
        {
            Refresh();
        }

        /// <summary>
        /// The rank level derived from the last season's best medal count supplies all three league
        /// fields. BestMedal shows that same count and ResetMedal shows the current season's count.
        /// </summary>
        void Refresh()
        {
            int medal = ProfileMgr.MedalProfile.GetLastSeasonBestMedal();
            int lvl = CfgDataCollection.GetRankEtcCfgData().GetRank(medal);
            
            LeagueLevelName = lvl.GetLeagueTitle();
            LeagueName = lvl.GetMilitaryRank();
            LeagueIcon = lvl.GetRankSprite();

            BestMedal = ProfileMgr.MedalProfile.GetLastSeasonBestMedal();
            ResetMedal = ProfileMgr.MedalProfile.GetCurrentSeasonMedal();
        }

        /// <summary>
        /// When a reward exists, the workflow receives the chest id and a callback that sends the
        /// blocking request to receive the team season chest. The page hides whether or not there
        /// was a reward.
        /// </summary>
        public void OnTapReceive()
        {
            var profile = ProfileMgr.MedalProfile;
            if (profile.HasChestRewardInLastSeason())
            {
                PageHepler.Workflow_OpenChestReward(_chestId,
                                                    () =>
                                                    {
                                                        Client.BlockedRequest(
                                                                              "TeamLogic:ReceiveTeamSeasonChest");
                                                    }, null
                                                   );
            }

            Hide(true);
        }
    }
}
