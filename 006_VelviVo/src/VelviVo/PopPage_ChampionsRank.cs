/*
 * Shows the champions knockout leaderboard popup: the player's own finalization rank, a countdown
 * to the end of finalization, and a list of ranked players. OnBringIn reads the season config from
 * the page parameters and starts a one-second timer. It then calls Refresh, which either reuses
 * the cached rank data or fetches it through ChampionsLeagueProfile.GetRankInfo. DispList turns
 * each cached entry into a row of RankList, and tapping another player's row opens an info bubble.
 * OnDismiss stops the timer and removes the tap handler added in OnBringIn.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using Dravinix.Realtime;

namespace VelviVo
{
    public class PopPage_ChampionsRank : AbstractPage
    {
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateSeasonTitleProperty = new UIBinding.Property<string>();
        public string SeasonTitle
        {
            get { return _privateSeasonTitleProperty.GetValue(); }
            set { _privateSeasonTitleProperty.SetValue(value, false); }
        }

        public ScrollRect scrollRect;

        private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();
        public string LeftTime
        {
            get { return _privateLeftTimeProperty.GetValue(); }
            set { _privateLeftTimeProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateMyRankProperty = new UIBinding.Property<string>();
        public string MyRank
        {
            get { return _privateMyRankProperty.GetValue(); }
            set { _privateMyRankProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Rows are filled by DispList and reused by index; OnTapItem is attached to its
        /// OnItemSelect only while the page is shown.
        /// </summary>
        private readonly UIBinding.Collection<ChampionsRankItem> _privateRankList = new UIBinding.Collection<ChampionsRankItem>();
        public UIBinding.Collection<ChampionsRankItem> RankList
        {
            get { return _privateRankList; }
        }

        /// <summary>
        /// Set by DispList: true when the cached data is null or yields no dictionary entries, so
        /// the view can show an empty state.
        /// </summary>
        private readonly UIBinding.Property<bool> _privateNoItemProperty = new UIBinding.Property<bool>();
        public bool NoItem
        {
            get { return _privateNoItemProperty.GetValue(); }
            set { _privateNoItemProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Comes from the page parameters, and RefershPerSecond falls back to the active season
        /// when it is null.
        /// </summary>
        private ChampionsLeagueCfgItem cfgItem;
        /// <summary>
        /// Server timestamp of the last successful rank fetch; it starts at 0, so the first Refresh
        /// fetches unless ServerTimestamp is itself below 300.
        /// </summary>
        private double lastSyscTime;
        /// <summary>
        /// Raw "ChampionsRank" entries from the last successful fetch; null until one succeeds.
        /// </summary>
        private List<object> rankListInfos;

        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("KnockOutLeaderboard"));
        }

        public override void OnBringIn()
        {
            // The next line reads cfgItem.SeasonId, so the page must be opened with a non-null
            // "cfgItem" parameter.
            cfgItem = Param.Get<ChampionsLeagueCfgItem>("cfgItem", null);
            SeasonTitle = LanguageManager.GetValue("KnockOutScoreLeaderboard", cfgItem.SeasonId);

            // A delay of 0 runs the first tick right away, then once per second; the string must
            // match the method name exactly.
            InvokeRepeating("RefershPerSecond", 0, 1);
            RankList.OnItemSelect += OnTapItem;
            Refresh();
            // In a Unity ScrollRect a vertical normalized position of 1 is the top, so each
            // opening starts at the first rank.
            if (scrollRect != null)
            {
                scrollRect.verticalNormalizedPosition = 1;
            }
        }
        
        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            CancelInvoke("RefershPerSecond");
            RankList.OnItemSelect -= OnTapItem;
        }
        
        private void RefershPerSecond()
        {
            if (cfgItem == null)
            {
                cfgItem = CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
            }

            if (cfgItem == null)
            {
                SeasonTitle = "";
                return;
            }

            // A FinalizationRank of 0 is treated as not ranked.
            var myRank = ProfileMgr.ChampionsLeagueProfile.FinalizationRank;

            if (myRank != 0)
            {
                MyRank = LanguageManager.GetValue("RankNumber", myRank);
            }
            else
            {
                MyRank = LanguageManager.GetValue("NotListed");
            }

            // Example: EndTime two hours after NowTime gives 7200 seconds, shown as a
            // day/hour/min/sec countdown; at zero or below, every remaining path sets the
            // KnockOutIsOver text.
            var lineLeftTimeSecond = (cfgItem.Finalization.EndTime - cfgItem.NowTime).TotalSeconds;

            if (lineLeftTimeSecond > 0)
            {
                LeftTime = TimeFormatter.FormatTime(lineLeftTimeSecond, TimeFormatter.TimeUnitType.DayHourMinSec);
                return;
            }

            if (cfgItem.IsInGroupCompetition() || cfgItem.IsInGroupCompetition())
            {
                LeftTime = LanguageManager.GetValue("KnockOutIsOver");
                return;
            }

            LeftTime = LanguageManager.GetValue("KnockOutIsOver");
        }

        private void Refresh()
        {
            // Example: data fetched at 1000 and refreshed at 1200 gives delta 200, so the cache is
            // redrawn; at 1400 the delta is 400 and a new fetch is made.
            var delta = TimeManager.Inst.ServerTimestamp - lastSyscTime;
            if (delta < 300f && rankListInfos != null)
            {
                DispList();
                return;
            }

            // On failure or a missing key the callback returns without touching the cache or
            // lastSyscTime, so the old list stays and the next Refresh tries again.
            ProfileMgr.ChampionsLeagueProfile.GetRankInfo(t =>
            {
                if (!t.Success)
                {
                    return;
                }

                if (!t.ContainsKey("ChampionsRank"))
                {
                    return;
                }

                lastSyscTime = TimeManager.Inst.ServerTimestamp;
                // If the value is not a List<object>, the cast gives null and DispList shows the
                // empty state.
                rankListInfos = t["ChampionsRank"] as List<object>;
                DispList();
            });
        }

        private void DispList()
        {
            if (rankListInfos == null)
            {
                NoItem = true;
                return;
            }

            var index = 0;
            var expCfg = CfgDataCollection.GetExpCfgData();

            // Entries that are not dictionaries are skipped without using up a row index.
            foreach (var tmpDetail in rankListInfos)
            {
                var detail = tmpDetail as Dictionary<string, object>;
                if (detail == null) continue;
                // Rows are reused by index; items beyond the new count are removed after the loop.
                var rankItem = UIBindingHelper.GetItem<ChampionsRankItem>(index, RankList);
                rankItem.Rank = detail.GetInt("mRank");
                rankItem.RankSprite = UIDataUtils.GetRankIcon(rankItem.Rank);
                rankItem.PlayerId = detail.GetInt("PlayerId");
                rankItem.Level = expCfg.GetLevel(detail.GetInt("Exp"));
                // The dictionary indexer throws when the "UserAlias" key is absent, so every entry
                // needs that key.
                rankItem.UserAlias = detail["UserAlias"].ToString();
                rankItem.Score = detail.GetInt("Score");

                rankItem.TeamId = detail.GetInt("TeamId");
                
                // The current user's own row is given a distinct background through the isMyItem
                // flag.
                var isMyItem = rankItem.PlayerId == UserProfile.Inst.id;
                rankItem.BKGSprite = UIDataUtils.GetRankItemBKGIcon(index, isMyItem);
                rankItem.BKGColor = Color.white;
                index++;
            }

            // Removes rows left over from a longer earlier list; for example, 50 old rows and 30
            // new entries leaves rows 30 to 49 to be removed.
            UIBindingHelper.RemoveMoreoutItem(RankList, index);
            
            NoItem = index == 0;
        }
        
        private void OnTapItem(ItemContext item)
        {
            var chItem = item as ChampionsRankItem;

            if (chItem == null)
            {
                return;
            }

            // Tapping your own row opens nothing; SelectedItem is cleared on this path and after
            // the bubble too, so no row stays selected.
            if (chItem.PlayerId == UserProfile.Inst.id)
            {
                RankList.SelectedItem = null;
                return;
            }

            BubbleManager.Inst.Show("ChampionsRankBubble", BubbleDirection.TopLeft, PageParam.Hash("alias", chItem.UserAlias, "playerId", chItem.PlayerId, "teamId", chItem.TeamId, "posOffset", Vector2.zero));
            RankList.SelectedItem = null;
        }
    }
}
