/*
 * Leaderboard popup for the holiday contribution ranking. Each time it is shown it starts a
 * one-second timer for the countdown and activity check. It also asks the server for the top
 * players, at most once per 60 seconds of server time. Response entries are pushed into reusable
 * ChristmasActContributionRankItem rows, and the local user's rank is found by matching player
 * ids. The user's own level, alias and score come from local profiles instead. Dismissing the page
 * cancels the timer.
 */
using System;
using System.Collections.Generic;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class PopPage_ChristmasActContributionRank : AbstractPage
    {
        public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value); } }

        public string LeftTime { get { return _privateLeftTimeProperty.GetValue(); } set { _privateLeftTimeProperty.SetValue(value); } }

        public Collection<ChristmasActContributionRankItem> RankList => _privateRankList;

        public int MyRank { get { return _privateMyRankProperty.GetValue(); } set { _privateMyRankProperty.SetValue(value); } }

        public string MyRankStr { get { return _privateMyRankStrProperty.GetValue(); } set { _privateMyRankStrProperty.SetValue(value); } }

        public int MyLevel { get { return _privateMyLevelProperty.GetValue(); } set { _privateMyLevelProperty.SetValue(value); } }

        public string MyUserAlias { get { return _privateMyUserAliasProperty.GetValue(); } set { _privateMyUserAliasProperty.SetValue(value); } }

        public int MyScore { get { return _privateMyScoreProperty.GetValue(); } set { _privateMyScoreProperty.SetValue(value); } }

        public bool HasData { get { return _privateHasDataProperty.GetValue(); } set { _privateHasDataProperty.SetValue(value); } }

        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("Leaderboard"));
        }

        public override void OnBringIn()
        {
            // The timer starts with no delay so the countdown fills at once, then repeats every
            // second until OnDismiss calls CancelInvoke.
            InvokeRepeating("RefreshPerSec", 0f, 1f);
            // GetData may skip the request, and in that case the rows from the last response stay.
            GetData();
            MyLevel = UserProfile.Inst.Level;
            MyUserAlias = UserProfile.Inst.UserAlias;
            // The user's own score comes from the local profile, not from the ranking response.
            MyScore = ProfileMgr.ChristmasActProfile.ContributionScore;
        }

        public override void OnDismiss(bool destroyed)
        {
            CancelInvoke();
        }

        /// <summary>
        /// Holds the server timestamp of the last request. Starting at 0 lets the first call
        /// through for any server time of 60 or more.
        /// </summary>
        private double _lastRefreshTime = 0d;
        private void GetData()
        {
            // Throttle: after a request at time 1000, reopening the page sends nothing until the
            // timestamp reaches 1060. The time is recorded before the request, so a failed
            // response also blocks for the full 60 seconds.
            if (_lastRefreshTime + 60d > TimeManager.Inst.ServerTimestamp)
            {
                return;
            }
            _lastRefreshTime = TimeManager.Inst.ServerTimestamp;

            Client.BlockedRequest("ChristmasActLogic:GetContributionRankData").OnRequestCompleted((r) =>
            {
                // Stays 0 if the user is not among the returned players, which selects the
                // NotListed text below.
                int myRank = 0;
                List<object> ranks = DataUtil.TryGetList(r, "topPlayers");
                for (int i = 0; i < ranks.Count; ++i)
                {
                    var dict = (Dictionary<string, object>)ranks[i];
                    var item = RankList.GetOrAddItem(i);
                    // Ranks come from position, so the first entry is rank 1 and the server's list
                    // order decides the ranks.
                    int rank = i + 1;
                    item.SetUp(dict, rank);

                    int id = DataUtil.TryGetInt(dict, "PlayerId", 0);
                    if (UserProfile.Inst.id == id)
                    {
                        myRank = rank;
                    }
                }
                // Drops rows beyond the new count, so a shorter list leaves no stale entries.
                PageHepler.RemoveMoreoutItem(ranks.Count, RankList);

                MyRank = myRank;
                if (myRank == 0)
                    MyRankStr = LanguageManager.GetValue("NotListed");
                else
                    MyRankStr = myRank.ToString();
                // HasData is false when the server returns an empty list.
                HasData = ranks.Count > 0;
            });
        }

        private void RefreshPerSec()
        {
            // Once the activity is over, the popup closes itself and shows a tip. The return skips
            // the countdown update.
            if (!CfgDataCollection.GetChristmasActCfgData().IsActive())
            {
                Hide(true);
                MonoSingletonAC<TipsMgr>.Inst.Create("ActivityEnds");
                return;
            }
            var leftTimeStamp = CfgDataCollection.GetChristmasActCfgData().GetLeftTime();
            // A remaining time of zero or less shows the end text instead of a formatted
            // countdown.
            if (leftTimeStamp <= 0)
                LeftTime = LanguageManager.GetValue("ActivityEnds");
            else
                LeftTime = LanguageManager.GetAddColonValue("EventEndsIn", AppendPos.Front) + TimeFormatter.FormatTime(leftTimeStamp, TimeFormatter.TimeUnitType.Mill);
        }

        private void OnTapReward()
        {
            PageMgr.ShowPopPage<PopPage_ChristmasActContributionRankReward>();
        }

        readonly Property<string> _privateTitleProperty = new Property<string>();
        readonly Property<string> _privateLeftTimeProperty = new Property<string>();
        readonly Collection<ChristmasActContributionRankItem> _privateRankList = new Collection<ChristmasActContributionRankItem>();
        readonly Property<int> _privateMyRankProperty = new Property<int>();
        readonly Property<string> _privateMyRankStrProperty = new Property<string>();
        readonly Property<int> _privateMyLevelProperty = new Property<int>();
        readonly Property<string> _privateMyUserAliasProperty = new Property<string>();
        readonly Property<int> _privateMyScoreProperty = new Property<int>();
        readonly Property<bool> _privateHasDataProperty = new Property<bool>();
    }
}
