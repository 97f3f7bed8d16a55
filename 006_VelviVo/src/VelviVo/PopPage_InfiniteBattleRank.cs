/*
 * Pop-up page that shows the current season leaderboard, a live countdown to the season end, the
 * top three of the previous season, and a button to claim last season's reward. OnBringIn reads
 * the season config from the page parameters, sets the titles, starts a once-a-second countdown
 * and subscribes to row taps, then calls Refresh. OnDismiss undoes the countdown and the
 * subscription. Refresh either redraws from cached server data or requests the rank info again;
 * the reply fills three cached fields that DispList, DispLastSeasonRwd and DispLastSeasonRank turn
 * into bound properties. OnTapReceive claims the reward using lastSeasonId, which only
 * DispLastSeasonRwd sets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using Dravinix.MiniJSON;
using Layer = Dravinix.E5LayerMask.Type;
namespace VelviVo
{
    public class PopPage_InfiniteBattleRank : AbstractPage
    {
        public ScrollRect ScrollRect;

        /// <summary>
        /// Season config passed in as "curSeason"; RefershPerSecond may look up the active season
        /// when this is null, and OnTapHelp forwards it.
        /// </summary>
        private InfiniteBattleSeasonCfgItem cfgItem;
        /// <summary>
        /// Raw leaderboard entries from the last successful request, kept so Refresh can redraw
        /// without another request.
        /// </summary>
        private List<object> rankListInfos;
        private List<object> lastSeasonRankList;
        private Dictionary<string, object> lastSeasonRcvDict;
        /// <summary>
        /// Server timestamp of the last successful rank request, compared against SyncOffsetTime in
        /// Refresh.
        /// </summary>
        private double lastSyscTime;
        /// <summary>
        /// Previous season id read from the reward data; OnTapReceive does nothing while it is 0 or
        /// less.
        /// </summary>
        private int lastSeasonId;

        private readonly UIBinding.Property<string> _privateSeasonTitleProperty = new UIBinding.Property<string>();
        public string SeasonTitle
        {
            get { return _privateSeasonTitleProperty.GetValue(); }
            set { _privateSeasonTitleProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();
        public string LeftTime
        {
            get { return _privateLeftTimeProperty.GetValue(); }
            set { _privateLeftTimeProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<int> _privateCurSeasonIdProperty = new UIBinding.Property<int>();
        public int CurSeasonId
        {
            get { return _privateCurSeasonIdProperty.GetValue(); }
            set { _privateCurSeasonIdProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<bool> _privateNoItemProperty = new UIBinding.Property<bool>();
        public bool NoItem
        {
            get { return _privateNoItemProperty.GetValue(); }
            set { _privateNoItemProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<bool> _privateHasPrevSeasonRewardProperty = new UIBinding.Property<bool>();
        public bool HasPrevSeasonReward
        {
            get { return _privateHasPrevSeasonRewardProperty.GetValue(); }
            set { _privateHasPrevSeasonRewardProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateTopOneNameProperty = new UIBinding.Property<string>();
        public string TopOneName
        {
            get { return _privateTopOneNameProperty.GetValue(); }
            set { _privateTopOneNameProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateTopOneScoreProperty = new UIBinding.Property<string>();
        public string TopOneScore
        {
            get { return _privateTopOneScoreProperty.GetValue(); }
            set { _privateTopOneScoreProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateTopTwoNameProperty = new UIBinding.Property<string>();
        public string TopTwoName
        {
            get { return _privateTopTwoNameProperty.GetValue(); }
            set { _privateTopTwoNameProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateTopTwoScoreProperty = new UIBinding.Property<string>();
        public string TopTwoScore
        {
            get { return _privateTopTwoScoreProperty.GetValue(); }
            set { _privateTopTwoScoreProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateTopThreeNameProperty = new UIBinding.Property<string>();
        public string TopThreeName
        {
            get { return _privateTopThreeNameProperty.GetValue(); }
            set { _privateTopThreeNameProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateTopThreeScoreProperty = new UIBinding.Property<string>();
        public string TopThreeScore
        {
            get { return _privateTopThreeScoreProperty.GetValue(); }
            set { _privateTopThreeScoreProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privatePrevSeasonTitleProperty = new UIBinding.Property<string>();
        public string PrevSeasonTitle
        {
            get { return _privatePrevSeasonTitleProperty.GetValue(); }
            set { _privatePrevSeasonTitleProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Collection<InfiniteBattleRankItem> _privateRankList = new UIBinding.Collection<InfiniteBattleRankItem>();
        public UIBinding.Collection<InfiniteBattleRankItem> RankList
        {
            get { return _privateRankList; }
        }

        public override void OnCreate()
        {
            
        }

        public override void OnBringIn()
        {
            // The ":" in this code and the page's other Param keys are literal; "curSeason" is the
            // key the tab container uses when it opens this page.
            cfgItem = Param.Get<InfiniteBattleSeasonCfgItem>("curSeason", null);

            CurSeasonId = cfgItem.SeasonId;

            SeasonTitle = LanguageManager.GetValue("AirSupSeasonCount", CurSeasonId);
            // The previous season title uses the current id minus one, so season 5 gives the title
            // for season 4.
            PrevSeasonTitle = LanguageManager.GetValue("AirSupSeasonCount", CurSeasonId -1);

            // RefershPerSecond runs at once and then every second until OnDismiss cancels it, so
            // the countdown is filled before the first second passes.
            InvokeRepeating("RefershPerSecond", 0.0f, 1.0f);
            // Paired with the removal in OnDismiss, so repeated bring-ins do not stack handlers.
            RankList.OnItemSelect += OnTapItem;

            Refresh();

            // Scrolls the list to the top, since a vertical normalized position of 1 is the top of
            // a ScrollRect.
            if (ScrollRect != null)
            {
                ScrollRect.verticalNormalizedPosition = 1.0f;
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            // Both teardown steps mirror OnBringIn, so the countdown and the tap handler stop
            // while the page is away.
            CancelInvoke("RefershPerSecond");
            RankList.OnItemSelect -= OnTapItem;
        }

        /// <summary>
        /// Updates LeftTime from the season config's end time and current time.
        /// </summary>
        private void RefershPerSecond()
        {
            // If no season was passed in, the active season is looked up from config on each tick
            // until one is found.
            if (cfgItem == null)
                cfgItem = CfgDataCollection.GetInfiniteBattleCfgData().CheckActiveSeason();

            if (cfgItem == null)
            {
                // With no season at all, only the title is cleared and LeftTime keeps its last
                // text.
                SeasonTitle = "";
                return;
            }

            var leftSeconds = (cfgItem.BattleEndTime - cfgItem.NowTime).TotalSeconds;

            // With 3600 seconds left the text is the "EndsIn" string followed by the formatted
            // hour; at zero or below it switches to the season-end tip.
            if (leftSeconds > 0)
            {
                LeftTime = LanguageManager.GetValue("EndsIn") + TimeFormatter.FormatTime(leftSeconds);
            }
            else
            {
                LeftTime = LanguageManager.GetValue("SeasonEndTip");
            }

        }

        /// <summary>
        /// Sends at most one rank request per SyncOffsetTime span. If the last sync was less than
        /// that long ago (measured in ServerTimestamp units) and a list is cached, it redraws from
        /// the cache. For example, with a last sync at 1000 and now 1200, 200 is under 300, so no
        /// request is sent.
        /// </summary>
        private void Refresh()
        {
            if (MonoSingleton<TimeManager>.Inst.ServerTimestamp - lastSyscTime < SyncOffsetTime && rankListInfos != null)
            {
                DispList();
                return;
            }

            ProfileMgr.InfiniteBattleProfile.GetRankInfo(t => {
                // A failed reply, or one without the rank key, returns before lastSyscTime is
                // updated, so the next Refresh asks again.
                if (!t.Success)
                    return;

                if (!t.ContainsKey("InfiniteBattleRank"))
                    return;
                
                lastSyscTime = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
                rankListInfos = t["InfiniteBattleRank"] as List<object>;

                if(t.ContainsKey("InfiniteBattleLastSeasonRwd"))
                {
                    lastSeasonRcvDict = t["InfiniteBattleLastSeasonRwd"] as Dictionary<string, object>;
                }
                else
                {
                    lastSeasonRcvDict = null;
                }

                if(t.ContainsKey("InfiniteBattlePreRank"))
                {
                    // The previous-season ranking arrives as a JSON string and is decoded with
                    // MiniJSON, unlike the reward entry, which is already a dictionary.
                    lastSeasonRankList = Json.Deserialize(t["InfiniteBattlePreRank"].ToString()) as List<object>;
                }
                else
                {
                    lastSeasonRankList = null;
                }
                
                // All three displays are redrawn only after every cached field has been replaced
                // from this reply.
                DispList();

                DispLastSeasonRwd();

                DispLastSeasonRank();
            });
        }

        /// <summary>
        /// Builds one leaderboard row per dictionary entry in the cached list. A null cache shows
        /// the empty state.
        /// </summary>
        private void DispList()
        {
            if(rankListInfos == null)
            {
                NoItem = true;
                return;
            }
            
            // cnt counts only the rows actually filled, so entries that are not dictionaries leave
            // no gaps in row indexes.
            var cnt = 0;
            var exp = CfgDataCollection.GetExpCfgData();
            foreach (var info in rankListInfos)
            {
                var t = info as Dictionary<string, object>;
                if (t == null)
                    continue;

                InfiniteBattleRankItem item = UIBinding.UIBindingHelper.GetItem<InfiniteBattleRankItem>(cnt, RankList);
                item.Rank = t.GetInt("mRank");
                item.RankSprite = UIDataUtils.GetRankIcon(item.Rank);
                item.PlayerId = t.GetInt("PlayerId");
                // The server sends experience points, and the level is derived from them through
                // the experience config.
                item.Level = exp.GetLevel(t.GetInt("Exp"));
                item.UserAlias = t["UserAlias"].ToString();
                item.Score = t.GetInt("Score");
                item.TeamId = t.GetInt("TeamId");
                
                var isMe = item.PlayerId == Singleton<UserProfile>.Inst.id;
                // The background depends on the row position and on whether the row is the
                // signed-in user's.
                item.BKGSprite = UIDataUtils.GetRankItemBKGIcon(cnt, isMe);
                item.BKGColor = new Color(1, 1, 1);
                ++cnt;
            }

            // Entries that all fail the dictionary cast also count as an empty list.
            NoItem = cnt == 0;
        }

        /// <summary>
        /// Decides whether the claim-reward button is shown, and stores the previous season id for
        /// OnTapReceive.
        /// </summary>
        private void DispLastSeasonRwd()
        {
            if (lastSeasonRcvDict == null)
            {
                HasPrevSeasonReward = false;
                return;
            }

            // All three keys must be present; otherwise no reward is offered.
            if(!lastSeasonRcvDict.ContainsKey("mRank") ||
                !lastSeasonRcvDict.ContainsKey("RcvState") ||
                !lastSeasonRcvDict.ContainsKey("sId") )
            {
                HasPrevSeasonReward = false;
                return;
            }

            // The rank and state are parsed from their string form, so these values must be
            // numeric text.
            var mRank = int.Parse(lastSeasonRcvDict["mRank"].ToString());
            var rcvState = int.Parse(lastSeasonRcvDict["RcvState"].ToString());
            lastSeasonId = lastSeasonRcvDict.GetInt("sId");

            // A reward is offered only for a positive rank, a RcvState of 1 and a positive season
            // id, and only when the config has that season and a reward entry for that rank. With
            // mRank 3, RcvState 1 and sId 4, it looks up season 4 and then the reward for rank 3.
            if(mRank > 0 && rcvState == 1 && lastSeasonId > 0)
            { 
                var infiniteBattleCfg = CfgDataCollection.GetInfiniteBattleCfgData().CheckSeason(lastSeasonId);
                if(infiniteBattleCfg == null)
                    return;

                var rankItemCfg = infiniteBattleCfg.CheckSeasonReward(mRank);
                if(rankItemCfg == null)
                    return;

                HasPrevSeasonReward = true;
            }
            else
            {
                HasPrevSeasonReward = false;
            }
        }

        /// <summary>
        /// Fills up to three previous-season podium slots from the decoded list, in list order. A
        /// slot with no entry gets an empty name.
        /// </summary>
        private void DispLastSeasonRank()
        {
            if(lastSeasonRankList == null)
            {
                TopOneName = "";
                TopTwoName = "";
                TopThreeName = "";
                return;
            }

            if (lastSeasonRankList.Count > 0)
            {
                Dictionary<string, object> tmp = lastSeasonRankList[0] as Dictionary<string, object>;
                // An alias of "Ace" is shown as "1.Ace".
                TopOneName = "1." + tmp["UserAlias"].ToString();
                TopOneScore = tmp["Score"].ToString();
            }
            else
            {
                TopOneName = "";
            }

            if (lastSeasonRankList.Count > 1)
            {
                var tmpv2 = lastSeasonRankList[1] as Dictionary<string, object>;
                TopTwoName = "2." + tmpv2["UserAlias"].ToString();
                TopTwoScore = tmpv2["Score"].ToString();
            }
            else
            {
                TopTwoName = "";
            }

            if (lastSeasonRankList.Count > 2)
            {
                var tmpv3 = lastSeasonRankList[2] as Dictionary<string, object>;
                TopThreeName = "3." + tmpv3["UserAlias"].ToString();
                TopThreeScore = tmpv3["Score"].ToString();
            }
            else
            {
                TopThreeName = "";
            }
        }


        /// <summary>
        /// A tap on another player's row opens a bubble with that player's alias, player id and
        /// team id. A tap on the user's own row opens nothing. The selection is cleared in both
        /// cases, so no row stays selected.
        /// </summary>
        private void OnTapItem(UIBinding.ItemContext item)
        {
            var rankItem = item as InfiniteBattleRankItem;
            if (rankItem == null)
                return;
            
            if(rankItem.PlayerId == Singleton<UserProfile>.Inst.id)
            {
                RankList.SelectedItem = null;
                return;
            }

            MonoSingletonAC<BubbleManager>.Inst.Show("ChampionsRankBubble", BubbleDirection.BottomRight,
               PageParam.Hash("alias", rankItem.UserAlias, "playerId", rankItem.PlayerId, "teamId", rankItem.TeamId, "posOffset", Vector2.zero));

            this.RankList.SelectedItem = null;
        }

        /// <summary>
        /// Opens the season reward pop-up for the same season config this page holds.
        /// </summary>
        public void OnTapHelp()
        {
            PageMgr.ShowPopPage("PopPage_InfiniteBattleSeasonRankReward", PageParam.Hash("curSeason", cfgItem));
        }

        /// <summary>
        /// Claims the previous season's reward, then redraws the claim button from the reward state
        /// in the reply.
        /// </summary>
        public void OnTapReceive()
        {
            if (lastSeasonId <= 0)
                return;

            ProfileMgr.InfiniteBattleProfile.ReceiveSeasonReward(lastSeasonId, t =>
            {
                // On failure the cached reward state and the button stay as they were.
                if (!t.Success)
                    return;
                
                if (t.ContainsKey("InfiniteBattleLastSeasonRwd"))
                {
                    lastSeasonRcvDict = t["InfiniteBattleLastSeasonRwd"] as Dictionary<string, object>;
                }
                else
                {
                    lastSeasonRcvDict = null;
                }

                DispLastSeasonRwd();
            });
        }

        /// <summary>
        /// Maximum age of cached leaderboard data before Refresh sends a new request; it is public
        /// so it can be set from outside the class.
        /// </summary>
        public float SyncOffsetTime = 300f;

    }

}
