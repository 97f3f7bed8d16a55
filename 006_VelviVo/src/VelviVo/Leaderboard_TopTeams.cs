/*
 * Shows a team leaderboard with two tabs, a top-three strip for last season, a live countdown to
 * the season end and a season reward box. Tab 0 is titled with the "EliteRank" key and tab 1 with
 * "NewcomerRank". Tapping a tab draws from that tab's cache, or requests
 * "LeaderboardLogic:GetTopTeamsLeaderboard" once the cache is 30 seconds old. The lists then go to
 * a coroutine that fills the bound rows ten per frame, and to the last-season strip. UpdatePage
 * repeats every second to refresh the countdown and the reward flag.
 */
using System.Collections;
using System.Collections.Generic;
using GA;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class Leaderboard_TopTeams : AbstractPage
    {
        public UnityEngine.UI.ScrollRect scroll;

        private readonly UIBinding.Collection<TeamLeaderboardItemContext> _privateTeamLeaderboardItemList = new UIBinding.Collection<TeamLeaderboardItemContext>();
        public UIBinding.Collection<TeamLeaderboardItemContext> TeamLeaderboardItemList { get { return _privateTeamLeaderboardItemList; } }

        private readonly UIBinding.BoolProperty _privateHasTeamSeasonRewardProperty = new UIBinding.BoolProperty();
        public bool HasTeamSeasonReward { get { return _privateHasTeamSeasonRewardProperty.GetValue(); } set { _privateHasTeamSeasonRewardProperty.SetValue(value); } }

        private readonly UIBinding.BoolProperty _privateHasLastSeasonListProperty = new UIBinding.BoolProperty();
        public bool HasLastSeasonList { get { return _privateHasLastSeasonListProperty.GetValue(); } set { _privateHasLastSeasonListProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privateSeasonLeftTimeProperty = new UIBinding.Property<string>();
        public string SeasonLeftTime { get { return _privateSeasonLeftTimeProperty.GetValue(); } set { _privateSeasonLeftTimeProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privateSeasonTitleProperty = new UIBinding.Property<string>();
        public string SeasonTitle { get { return _privateSeasonTitleProperty.GetValue(); } set { _privateSeasonTitleProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privateLastSeasonProperty = new UIBinding.Property<string>();
        public string LastSeason { get { return _privateLastSeasonProperty.GetValue(); } set { _privateLastSeasonProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();
        public string Tip { get { return _privateTipProperty.GetValue(); } set { _privateTipProperty.SetValue(value); } }

        private readonly UIBinding.BoolProperty _privateIsFullFilledProperty = new UIBinding.BoolProperty();
        public bool IsFullFilled { get { return _privateIsFullFilledProperty.GetValue(); } set { _privateIsFullFilledProperty.SetValue(value); } }

        private readonly UIBinding.BoolProperty _privateNoDataProperty = new UIBinding.BoolProperty();
        public bool NoData { get { return _privateNoDataProperty.GetValue(); } set { _privateNoDataProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privateNoItemTipProperty = new UIBinding.Property<string>();
        public string NoItemTip { get { return _privateNoItemTipProperty.GetValue(); } set { _privateNoItemTipProperty.SetValue(value); } }

        private readonly UIBinding.Collection<LastSeasonItemContext> _privateLastSeasonList = new UIBinding.Collection<LastSeasonItemContext>();
        public UIBinding.Collection<LastSeasonItemContext> LastSeasonList { get { return _privateLastSeasonList; } }

        private readonly UIBinding.Property<int> _privateBtnIndexProperty = new UIBinding.Property<int>();
        public int BtnIndex { get { return _privateBtnIndexProperty.GetValue(); } set { _privateBtnIndexProperty.SetValue(value); } }

        /// <summary>
        /// Per-tab caches of the last reply: the lists ending in 1 belong to tab 0 and those ending
        /// in 2 to tab 1. They are cleared and refilled in place, so the references that OnTapBtn
        /// captures stay valid.
        /// </summary>
        readonly List<TeamLeaderboard> _topTeams1 = new List<TeamLeaderboard>();
        readonly List<TeamLeaderboard> _topTeams2 = new List<TeamLeaderboard>();
        readonly List<TeamLeaderboard> _lastTopTeams1 = new List<TeamLeaderboard>();
        readonly List<TeamLeaderboard> _lastTopTeams2 = new List<TeamLeaderboard>();

        public const float GetTopTeamsLeaderboardInterval = 30f;
        /// <summary>
        /// Starting at -120 makes the first tap on each tab always fetch: -120 + 30 = -90, which is
        /// below realtimeSinceStartup. These times are set only in the success callback, so after a
        /// failed request the tab is still due for a fetch.
        /// </summary>
        private double _lastFetchTime1 = -120f;
        private double _lastFetchTime2 = -120f;

        public override void OnBringIn()
        {
            scroll.verticalNormalizedPosition = 1;
            IsFullFilled = false;

            TeamLeaderboardItemList.OnItemSelect += OnTeamLeaderboardItemListSelect;

            InvokeRepeating(nameof(UpdatePage), 0f, 1f);

            float startAt = ProfileMgr.SeasonProfile.StartAtUnixTime;
            // When "isReturning" is true, no tab is chosen and nothing is fetched or redrawn, so
            // the rows and BtnIndex from the last visit stay. Otherwise tab 1 opens if the team
            // counts as new for the season start, else tab 0.
            bool isReturning = Param.TryPopGet("isReturning", false);
            if (!isReturning)
                OnTapBtn(ProfileMgr.TeamProfile.IsNewTeam(startAt) ? 1 : 0);

        }

        private void OnTeamLeaderboardItemListSelect(UIBinding.ItemContext itemcontext)
        {
            // Opens the team's info with the parent page's name, then clears SelectedItem so no
            // row stays selected.
            if (itemcontext is TeamLeaderboardItemContext selectedItem)
            {
                Singleton<TeamInfoMgr>.Inst.ShowTeamInfo(selectedItem.teamId, ParentPage.PageName);
                TeamLeaderboardItemList.SelectedItem = null;
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            // This matches the subscribe in OnBringIn. Without it, the next bring-in would add the
            // handler a second time.
            TeamLeaderboardItemList.OnItemSelect -= OnTeamLeaderboardItemListSelect;
            StopAllCoroutines();
            CancelInvoke();
        }

        private void UpdatePage()
        {
            // The reward check follows the tab shown, passing BtnIndex == 1. The countdown is the
            // season end minus the server time, formatted as hours, minutes and seconds.
            HasTeamSeasonReward = ProfileMgr.TeamProfile.HasSeasonReward(Singleton<UserProfile>.Inst.id, BtnIndex == 1);
            SeasonLeftTime = TimeFormatter.FormatTime(ProfileMgr.SeasonProfile.EndAtUnixTime - MonoSingleton<TimeManager>.Inst.ServerTime, TimeFormatter.TimeUnitType.HourMinuteSeconds);
        }

        private void UpdateTeamLeaderboard(IList<TeamLeaderboard> topTeams)
        {
            StartCoroutine(UpdateTeamLeaderboard_Coroutine(topTeams));
        }

        private void DisplayLastSeasonLeaderboardItem(LastSeasonItemContext item, TeamLeaderboard dataItem, int index)
        {
            // For example, index 0 and "Foxes" give "1.Foxes".
            item.UserAlias = (index + 1) + "." + dataItem.TeamName;
            item.VSPoint = dataItem.TeamPoint;
            item.Active = true;
        }

        private void UpdateLastSeasonLeaderboard(IList<TeamLeaderboard> lastTopPlayers)
        {
            var model = LastSeasonList;

            // The strip always has three slots. With two entries, slots 0 and 1 show and slot 2 is
            // hidden. With none, all three are hidden and HasLastSeasonList becomes false.
            for (int i = 0; i < 3; i++)
            {
                LastSeasonItemContext item = model.GetOrAddItem(i);
                if (i < lastTopPlayers.Count)
                {
                    DisplayLastSeasonLeaderboardItem(item, lastTopPlayers[i], i);
                }
                else
                {
                    item.Active = false;
                }
            }

            HasLastSeasonList = lastTopPlayers.Count > 0;
        }

        private IEnumerator UpdateTeamLeaderboard_Coroutine(IList<TeamLeaderboard> topTeams)
        {

            // Counts the hidden spacer rows inserted so far; the row slot is the data index plus
            // this count.
            int index = 0;
            int invisibleCount = 0;

            var model = TeamLeaderboardItemList;
            for (index = 0; index < topTeams.Count; index++)
            {
                if (index > 0 && index % 10 == 0)
                {
                    yield return null;
                }

                // A hidden row goes in before ranks 11 and 51. With 60 teams: indices 0 to 9 use
                // slots 0 to 9, slot 10 is hidden and index 10 lands in slot 11. Then slot 51 is
                // hidden, index 50 lands in slot 52, and index 59 ends in slot 61.
                if (index == 10 || index == 50)
                {
                    var invisibleItem = GetTeamItem(index + invisibleCount);
                    invisibleCount++;
                    invisibleItem.Active = false;
                }

                var item = GetTeamItem(index + invisibleCount);
                DisplayLeaderboardItem(item, topTeams[index], index);
            }

            // Rows left from a longer earlier list are hidden, not removed; in the 60-team case
            // every slot from 62 up is switched off.
            for (int i = topTeams.Count + invisibleCount; i < model.Count; i++)
            {
                GetTeamItem(i).Active = false;
            }

            // These are set only after all rows are filled. UpdatePage then refreshes the reward
            // flag for the tab now shown.
            NoData = topTeams.Count == 0;
            NoItemTip = LanguageManager.GetValue("NoChallengeData");

            UpdatePage();
        }


        private void DisplayLeaderboardItem(TeamLeaderboardItemContext item, TeamLeaderboard dataItem, int index)
        {
            // Rank is 1-based. The background sprite gets the 0-based index and whether this is
            // the player's team. Members show as count over TeamCount, e.g. "12/30".
            item.Rank = index + 1;
            item.RankSprite = UIDataUtils.GetRankIcon(item.Rank);

            item.TeamName = dataItem.TeamName;
            item.TeamAvatar = dataItem.TeamAvatar;
            item.TeamPoint = dataItem.TeamPoint;
            item.TeamMemberCount = dataItem.TeamMemberCount + "/" + dataItem.TeamCount;
            item.TeamType = LocalizeUtils.GetTeamType((int)dataItem.TeamType);
            item.teamId = dataItem.TeamId;
            item.BKGColor = Color.white;
            bool isMy = Singleton<UserProfile>.Inst.TeamId == dataItem.TeamId;
            item.BKGSprite = UIDataUtils.GetRankItemBKGIcon(index, isMy);

            item.Active = true;
            item.Page = this;
        }

        /// <summary>
        /// Reuses the row at this slot or appends a new one. Callers ask for slots in rising order,
        /// so an appended row lands at the slot asked for.
        /// </summary>
        TeamLeaderboardItemContext GetTeamItem(int index)
        {            
            TeamLeaderboardItemContext item;
            var model = TeamLeaderboardItemList;
            if (model.Count > index)
                item = model.GetItem(index);
            else
            {
                item = new TeamLeaderboardItemContext();
                model.Add(item);
            }
            return item;
        }
       

        public override void OnCreate()
        {
            Tip = LanguageManager.GetValue("TeamLeaderboardSeasonTip");
        }

        public void OnTapBtn(params object[] args)
        {
            // args[0] must be a boxed int, 0 or 1. The titles change at once, before any fetch
            // returns.
            BtnIndex = (int)args[0];
            SeasonTitle = UIDataUtils.GetTeamSeasonTime(ProfileMgr.SeasonProfile.StartAt, LanguageManager.GetValue(BtnIndex == 0 ? "EliteRank" : "NewcomerRank"));
            LastSeason = UIDataUtils.GetSeasonTime(ProfileMgr.SeasonProfile.GetLastStartAt());

            var topTeams = BtnIndex == 0 ? _topTeams1 : _topTeams2;
            var lastTopTeams = BtnIndex == 0 ? _lastTopTeams1 : _lastTopTeams2;

            double lastFetchTime = BtnIndex == 0 ? _lastFetchTime1 : _lastFetchTime2;
            // The cache is fresh if this tab fetched successfully within the last 30 seconds; it
            // is then redrawn with no request.
            if (lastFetchTime + GetTopTeamsLeaderboardInterval > Time.realtimeSinceStartup)
            {
                UpdateTeamLeaderboard(topTeams);
                UpdateLastSeasonLeaderboard(lastTopTeams);
                return;
            }
            
            // The callback reads BtnIndex again when it runs, to choose which fetch time to store.
            // The lists it fills are the ones chosen at tap time.
            Client.BlockedRequest("LeaderboardLogic:GetTopTeamsLeaderboard", BtnIndex).OnRequestSuccess(t =>
            {
                // A missing "TopTeams" or "LastTopTeams" counts as empty. That leads to NoData
                // being true and the strip being hidden.
                var teamData = DataUtil.TryGetList(t, "TopTeams") ?? new List<object>();
                var teamLastSeasonData = DataUtil.TryGetList(t, "LastTopTeams") ?? new List<object>();

                if (BtnIndex == 0)
                    _lastFetchTime1 = Time.realtimeSinceStartup;
                else
                    _lastFetchTime2 = Time.realtimeSinceStartup;
                topTeams.Clear();
                for (int i = 0; i < teamData.Count; i++)
                {
                    // Each row of the reply is itself a list of fields, passed as is to the
                    // TeamLeaderboard constructor.
                    var item = teamData[i] as List<object>;
                    topTeams.Add(new TeamLeaderboard(item));
                }

                lastTopTeams.Clear();
                for (int i = 0; i < teamLastSeasonData.Count; i++)
                {
                    var item = teamLastSeasonData[i] as List<object>;
                    lastTopTeams.Add(new TeamLeaderboard(item));
                }

                UpdateTeamLeaderboard(topTeams);
                UpdateLastSeasonLeaderboard(lastTopTeams);
            });
        }

        public void ReceiveTeamSeasonreward()
        {
            // isRookie is read before the request and used only for the analytics event.
            ProfileMgr.TeamProfile.SeasonReward(Singleton<UserProfile>.Inst.id, out var isRookie);
            Client.BlockedRequest("TeamLogic:ReceiveTeamSeasonReward").OnRequestSuccess(task =>
            {
                // A missing "RewardCount" counts as 0. With 0, no reward is shown and no event is
                // logged; any other count is shown as that many diamonds.
                int rewardCount = task.ContainsKey("RewardCount") ? int.Parse(task["RewardCount"].ToString()) : 0;
                if (rewardCount != 0)
                {
                    var item = new RewardContentItem("R", "diamond", rewardCount);

                    PageHepler.Workflow_ShowRewardBalance(new List<RewardContentItem> { item });

                    GameAnalysis.GA_ReceiveTeamSeasonReward(rewardCount, isRookie);
                }
            });
        }

        public void ClickInfo()
        {
            PageMgr.ShowPopPage("PopPage_TopTeamNoteHelper");
        }

        public void ClickBox()
        {
            if (HasTeamSeasonReward)
            {
                ReceiveTeamSeasonreward();
            }
            else
            {
                // With no reward pending, the helper pop-up gets the current tab as "Index".
                PageMgr.ShowPopPage("PopPage_TopTeamHelper", PageParam.Hash("Index", BtnIndex));
            }

        }

    }
}
