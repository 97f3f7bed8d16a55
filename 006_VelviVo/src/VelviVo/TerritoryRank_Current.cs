/*
 * Shows the territory leaderboard for one board tab. It lists the top teams, the player team's
 * rank and score, a season countdown and the season reward button. OnBringIn opens the tab of the
 * team's own board and starts a one-second repeating SetLimitTime timer. Each tab change calls
 * InitPage, which sends a GetTerritoryTopTeams RPC. RequestCallback then fills one
 * TeamLeaderBoardItem per returned entry and sets the player's own rank line when the team
 * appears. OnDismiss cancels the timer.
 */
using System.Collections.Generic;
using System;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using GA;
using Dravinix.MiniJSON;

namespace VelviVo
{
    public class TerritoryRank_Current : AbstractPage
    {
        #region 数据
        public string MyTerritoryPoint
        {
            get => _privateMyTerritoryPointProperty.GetValue();
            set => _privateMyTerritoryPointProperty.SetValue(value);
        }
        public string MyRank
        {
            get => _privateMyRankProperty.GetValue();
            set => _privateMyRankProperty.SetValue(value);
        }
        public string TimeTip
        {
            get => _privateTimeTipProperty.GetValue();
            set => _privateTimeTipProperty.SetValue(value);
        }

        public bool HasRwd
        {
            get => _privateHasRwdProperty.GetValue();
            set => _privateHasRwdProperty.SetValue(value);
        }
        public Collection<TeamLeaderBoardItem> ItemList => _privateItemList;
        /// <summary>
        /// Assigned outside this code. OnBringIn sets its vertical position directly, so it must be
        /// set before the page is shown.
        /// </summary>
        public ScrollRect rect;
        public bool NoList
        {
            get => _privateNoListProperty.GetValue();
            set => _privateNoListProperty.SetValue(value);
        }

        public int TabIndex
        {
            get => _privateTabIndexProperty.GetValue();
            set => _privateTabIndexProperty.SetValue(value);
        }

        public string RwdStr
        {
            get => _privateRwdStrProperty.GetValue();
            set => _privateRwdStrProperty.SetValue(value);
        }

        public bool ShowDivision
        {
            get => _privateShowDivisionProperty.GetValue();
            set => _privateShowDivisionProperty.SetValue(value);
        }
        #endregion

        #region 事件
        private readonly Property<string> _privateMyTerritoryPointProperty = new Property<string>();
        private readonly Property<string> _privateMyRankProperty = new Property<string>();
        private readonly Property<string> _privateTimeTipProperty = new Property<string>();
        private readonly BoolProperty _privateHasRwdProperty = new BoolProperty();
        private readonly Collection<TeamLeaderBoardItem> _privateItemList = new Collection<TeamLeaderBoardItem>();
        private readonly BoolProperty _privateNoListProperty = new BoolProperty();
        private readonly Property<int> _privateTabIndexProperty = new Property<int>();
        private readonly Property<string> _privateRwdStrProperty = new Property<string>();
        private readonly Property<bool> _privateShowDivisionProperty = new Property<bool>();
        #endregion

        #region 事件处理
        
        /// <summary>
        /// When a reward is pending, it claims the reward. When none is pending, it opens the
        /// reward popup for the current tab. The board id and rank are read before the request is
        /// sent, so the analytics call reports the values as they were when the player tapped.
        /// </summary>
        public void OnTapSeasonRwd()
        {
            if (HasRwd)
            {
                int boardId = ProfileMgr.TeamPvpBonusProfile.TerritoryBoardId;
                int rank = ProfileMgr.TeamPvpBonusProfile.TerritorySeasonRank;
                ProfileMgr.TeamPvpBonusProfile.ReceiveTerritorySeasonRwd().OnRequestSuccess(result =>
                {
                    // Clears the flag first, so RefreshRwdStr picks the non-claim label.
                    HasRwd = false;
                    RefreshRwdStr();
                    // _EtcRwd holds a JSON text, not an object, so it is deserialized before
                    // HonorCoin is read. If it is missing, the default "" is used.
                    string jsonStr = DataUtil.TryGetString(result, "_EtcRwd", "");
                    Dictionary<string,object> dict =  Json.Deserialize<Dictionary<string,object>>(jsonStr);
                    int coin = DataUtil.TryGetInt(dict, "HonorCoin");
                    GameAnalysis.GA_ReceiveTerritorySeasonRwd(boardId,rank, coin);
                });
            }   
            else
            {
                PageMgr.ShowPopPage("PopPage_LadderReward", PageParam.Hash("Tab",TabIndex));
            }
        }
        #endregion

        private float _lastFetchTime = float.MinValue;
        public override void OnCreate()
        {
            
        }

        /// <summary>
        /// The keepSubPage parameter is popped, so it applies to this showing only. Without it, the
        /// list scrolls back to the top, where a normalized position of 1 is the top.
        /// </summary>
        public override void OnBringIn()
        {
            if (!Param.TryPopGet("keepSubPage",false))
            {
                rect.verticalNormalizedPosition = 1;
            }

            ShowDivision = ProfileMgr.SeasonProfile.IsReachDivideBoardSeason;
            // Any reward rank above 0 means a season reward is waiting to be claimed.
            HasRwd = ProfileMgr.TeamPvpBonusProfile.GetTerritorySeasonRewardRank() > 0;
            
            int tabIndex = ProfileMgr.TeamProfile.TerritoryBoard;
            OnTapTab(tabIndex);

            // Calls SetLimitTime once at once and then every second, until OnDismiss or the end of
            // the season cancels it.
            InvokeRepeating("SetLimitTime", 0, 1);
        }

        /// <summary>
        /// The tab value is parsed from args[0].ToString(), so both an int and a numeric string
        /// work. An empty args array or a non-numeric value throws.
        /// </summary>
        private void OnTapTab(params object[] args)
        {
            int tab = int.Parse(args[0].ToString());
            TabIndex = tab;
            InitPage();
        }

        private void InitPage()
        {
            // Refreshed before the request, so a per-tab reward label matches the new tab while
            // the reply is still pending.
            RefreshRwdStr();
            
            AsyncJsonRPC.Request("LeaderboardLogic:GetTerritoryTopTeams", (int)TabIndex)
                .OnRequestSuccess(RequestCallback);
        }

        /// <summary>
        /// On the team's own board, the self line is first reset to unranked with the team's score.
        /// InitRankItem then overwrites it if the team appears in the list. On other boards, the
        /// self line keeps its earlier text unless the team appears. Each entry is parsed inside
        /// its own try/catch, so one bad entry is logged and the rest are still processed.
        /// </summary>
        private void RequestCallback(JsonRPCResult result)
        {
            if (ProfileMgr.TeamProfile.TerritoryBoard == TabIndex)
            {
                InitSelf(0, ProfileMgr.TeamProfile.TerritoryScore);
            }

            int count = 0;
            if (result["TopTeams"] is List<object> topTeams)
            {
                count = topTeams.Count;
                for (int i = 0; i < count; i++)
                {
                    try
                    {
                        InitRankItem(i, topTeams[i]);
                    }
                    catch (Exception e)
                    {
                        Debugger.LogError("领土排行数据解析出错, 请联系开发:" + topTeams[i]);
                        Debugger.LogError(e.StackTrace);
                    }
                }
            }
            
            // count is the number of entries received, and 0 when TopTeams is missing or not a
            // list. It is passed on so rows beyond it from an earlier, longer list can be dropped.
            PageHepler.RemoveMoreoutItem(count, ItemList);

            NoList = count <= 0;
        }

        /// <summary>
        /// A rank of 0 means the team is not on the list and shows the NotListed text. In seasons
        /// with divided boards, the line is prefixed with the team's own board name in 【】 brackets.
        /// </summary>
        private void InitSelf(int rank, int territoryScore)
        {
            MyRank = rank == 0 ?  LanguageManager.GetValue("NotListed") : LanguageManager.GetValue("RankingNumber", rank);
            if (ProfileMgr.SeasonProfile.IsReachDivideBoardSeason)
            {
                string territoryBoardName = LocalizeUtils.GetTerritoryBoardName(ProfileMgr.TeamProfile.TerritoryBoard);   
                MyTerritoryPoint = $"【{territoryBoardName}】" + LanguageManager.GetAddColonValue("MyTeam") + territoryScore;   
            }
            else
            {
                MyTerritoryPoint = LanguageManager.GetAddColonValue("MyTeam") + territoryScore;
            }
            RefreshRwdStr();
        }

        /// <summary>
        /// A pending reward takes priority. Otherwise, in seasons with divided boards, the key is
        /// built from the tab, so TabIndex 2 reads "CheckTerritoryBoard2Rwd". Otherwise the generic
        /// ViewReward text is used.
        /// </summary>
        private void RefreshRwdStr()
        {
            RwdStr = HasRwd ? LanguageManager.GetValue("ReceiveReward") : 
                ProfileMgr.SeasonProfile.IsReachDivideBoardSeason ? LanguageManager.GetValue($"CheckTerritoryBoard{TabIndex}Rwd") : 
                LanguageManager.GetValue("ViewReward");
        }
        
        /// <summary>
        /// Entries are positional lists: [0] held territories, [1] avatar, [2] and [3] member
        /// numbers shown as "[3]/[2]", [4] name, [5] score and [6] team id. For example, [0]=3 with
        /// a config cap of 10 gives "3/10". A non-list entry still takes the row at this index but
        /// leaves it unchanged. Rank is the list index plus one.
        /// </summary>
        private void InitRankItem(int index, object info)
        {
            TeamLeaderBoardItem item = UIBindingHelper.GetItem<TeamLeaderBoardItem>(index, ItemList);
            if (info is List<object> infoList)
            {
                int teamId = Convert.ToInt32(infoList[6]);
                bool isSelf = teamId == UserProfile.Inst.TeamId;
                
                item.BKGSprite = UIDataUtils.GetRankItemBKGIcon(index, isSelf);
                item.Rank = index + 1;
                item.RankSprite = UIDataUtils.GetRankIcon(item.Rank);
                item.TeamAvatar = Convert.ToString(infoList[1]);
                item.TeamName = Convert.ToString(infoList[4]);
                item.TerritoryCount = infoList[0] + "/" + CfgDataCollection.GetMiscCfgData().HoldMaxTerritoryCnt;
                item.TeamMemberCount = infoList[3] + "/" + infoList[2];
                item.TerritoryScore = Convert.ToInt32(infoList[5]);
                
                if (isSelf)
                {
                    InitSelf(item.Rank, item.TerritoryScore);
                }

                // TeamId is assigned after the displayed values, so TeamLeaderBoardItem.Click uses
                // it for this team.
                item.TeamId = teamId;
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            // Cancels every Invoke on this component, including the SetLimitTime repeat started in
            // OnBringIn.
            CancelInvoke();
        }

        private void SetLimitTime()
        {
            //剩余时间
            double rt = ProfileMgr.SeasonProfile.TerritorySeasonEndAt -
                        MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            // Remaining seconds are the season end minus the server time. For example, an end of
            // 1000 at a server time of 940 gives 60. Once this reaches 0 or below, the text
            // switches to ActivityEnds and the repeat stops, so no further updates run.
            if (rt <= 0)
            {
                TimeTip = LanguageManager.GetValue("ActivityEnds");
                CancelInvoke("SetLimitTime");
                return;
            }
            TimeTip = TimeFormatter.FormatTime(rt);
        }
    }
}
