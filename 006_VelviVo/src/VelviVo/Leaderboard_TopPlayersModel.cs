/*
 * Holds the UI-bound state for a top-players leaderboard page: item collections for the current
 * and last-season lists, texts for the season names and the time left, and flags for fill state, a
 * pending season reward and an empty last season. The owning page passed to the constructor is
 * expected to fill these values. The model itself only handles two taps: opening a helper pop-up,
 * and the reward box.
 */
using Dravinix;
using UnityEngine;

namespace VelviVo
{
    public class Leaderboard_TopPlayersModel : AbstractModel
    {
        /// <summary>
        /// Only hands the owning page to AbstractModel; no bound value gets a starting value here.
        /// </summary>
        public Leaderboard_TopPlayersModel(AbstractPage basePage) : base(basePage)
        {
        }

        private readonly UIBinding.Collection<LastSeasonItemContext> _privateLastSeasonList = new UIBinding.Collection<LastSeasonItemContext>();
        public UIBinding.Collection<LastSeasonItemContext> LastSeasonList { get { return _privateLastSeasonList; } }

        private readonly UIBinding.Collection<LeaderboardItemContext> _privateLeaderboardItemList = new UIBinding.Collection<LeaderboardItemContext>();
        public UIBinding.Collection<LeaderboardItemContext> LeaderboardItemList { get { return _privateLeaderboardItemList; } }

        public LeaderboardItemContext item;

        private readonly UIBinding.Property<string> _privateSeasonProperty = new UIBinding.Property<string>();
        public string Season { get { return _privateSeasonProperty.GetValue(); } set { _privateSeasonProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privateSeasonLeftTimeProperty = new UIBinding.Property<string>();
        public string SeasonLeftTime { get { return _privateSeasonLeftTimeProperty.GetValue(); } set { _privateSeasonLeftTimeProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privateLastSeasonProperty = new UIBinding.Property<string>();
        public string LastSeason { get { return _privateLastSeasonProperty.GetValue(); } set { _privateLastSeasonProperty.SetValue(value); } }

        private readonly UIBinding.BoolProperty _privateIsFullFilledProperty = new UIBinding.BoolProperty();
        public bool IsFullFilled { get { return _privateIsFullFilledProperty.GetValue(); } set { _privateIsFullFilledProperty.SetValue(value); } }

        private readonly UIBinding.BoolProperty _privateHasSeasonRewardProperty = new UIBinding.BoolProperty();
        public bool HasSeasonReward { get { return _privateHasSeasonRewardProperty.GetValue(); } set { _privateHasSeasonRewardProperty.SetValue(value); } }

        private readonly UIBinding.BoolProperty _privateIsLastSeasonEmptyProperty = new UIBinding.BoolProperty();
        public bool IsLastSeasonEmpty { get { return _privateIsLastSeasonEmptyProperty.GetValue(); } set { _privateIsLastSeasonEmptyProperty.SetValue(value); } }

        public void ClickInfo()
        {
            PageMgr.ShowPopPage("PopPage_TopPlayersHelper");
        }

        public void ClickBox()
        {
            // The box has two uses. With a reward pending, it claims the reward through the medal
            // profile and opens nothing. Otherwise it opens the reward info pop-up.
            // HasSeasonReward is only read here, so it keeps its value until the page sets it
            // again.
            if (HasSeasonReward)
            {
                ProfileMgr.MedalProfile.ReceiveLastSeasonRankReward();
            }
            else
                PageMgr.ShowPopPage("PopPage_TopPlayersRwd");

        }

    }
}
