/*
 * Shows the territory leaderboard of the last finished season for the selected board tab, together
 * with that season's champion team. On bring-in it reads the last ended season id and decides
 * whether the division view is shown. It then selects the tab stored in
 * TeamProfile.TerritoryBoard, loads that tab's data and checks the champion. Rank rows and season
 * dates come from one server request and are kept in dataList and timeInfo, so InitPage can redraw
 * from them without a request when its cache condition holds. The champion request runs only when
 * the ended season id has moved past the last checked one, and it may open a champion tip page.
 */
using System;
using System.Collections.Generic;
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class TerritoryRank_History : AbstractPage
    {
        [Property("Season")] public string Season { get; set; }
        [Property("TimeTip")] public string TimeTip { get; set; }
        [Property("NoList")] public bool NoList { get; set; }
        [Collection("ItemList")] public Collection<TeamLeaderBoardItem> ItemList => _privateItemList;
        [Property("TabIndex")] public int TabIndex { get; set; }
        [Property("ShowDivision")] public bool ShowDivision { get; set; }
        [Property("TeamAvatar")] public string TeamAvatar { get; set; }
        [Property("TeamName")] public string TeamName { get; set; }
        [BoolProperty("IsNull")] public bool IsNull { get; set; }

        /// <summary>
        /// Season id used for the title and the rank request, refreshed from SeasonProfile on every
        /// bring-in.
        /// </summary>
        private int _lastEndSeasonId = 0;
        
        /// <summary>
        /// Rank rows and season dates from the last successful request, reused by InitPage's cached
        /// path; each response replaces both, possibly with null.
        /// </summary>
        private List<object> dataList;
        private Dictionary<string, object> timeInfo;
        private bool isFirst;
        /// <summary>
        /// Starts at 0, so the first CheckLastChampion call sends a request as soon as any season
        /// has ended.
        /// </summary>
        private int _lastCheckedSeasonId;

        public override void OnCreate()
        {
            isFirst = true;
            dataList = new List<object>(30);
            timeInfo = new Dictionary<string, object>();
            IsNull = true;
        }

        public override void OnBringIn()
        {
            _lastEndSeasonId = ProfileMgr.SeasonProfile.LastEndTerritorySeasonId;
            // With FirstDivideBoardSeason at 10, a last ended season of 12 shows divisions and a
            // season of 9 does not.
            ShowDivision = (_lastEndSeasonId >= ProfileMgr.SeasonProfile.FirstDivideBoardSeason);
            int curTabIndex = ProfileMgr.TeamProfile.TerritoryBoard;
            OnTapTab(curTabIndex);

            CheckLastChampion();
        }

        /// <summary>
        /// Parses the text of the first argument, so a boxed int or a numeric string both work, and
        /// int.Parse throws on anything else.
        /// </summary>
        private void OnTapTab(params object[] args)
        {
            int tabIndex = int.Parse(args[0].ToString());
            TabIndex = tabIndex;
            InitPage();
        }

        private void InitPage()
        {
            Season = LanguageManager.GetValue("WorldWarSeasonNumber", _lastEndSeasonId);
            // Cached data is used only when the stored prefs season id equals the current one and
            // isFirst is false; otherwise a request is sent with the season id and the tab index.
            if (_lastEndSeasonId == ProfileMgr.LocalUserProfile.Prefs.GetInt("TerritoryRankSeasonId") && !isFirst)
            {
                SetTimeInfo(timeInfo);
                DisplayItems(dataList);
                return;
            }

            AsyncJsonRPC.Request("LeaderboardLogic:GetTerritoryHisRank", _lastEndSeasonId, TabIndex).OnRequestSuccess(t =>
            {
                // A missing key or a value of another type leaves null, which SetTimeInfo skips
                // and DisplayItems treats as an empty list.
                List<object> dataList = t.ContainsKey("TopTeams") ? t["TopTeams"] as List<object> : null;
                Dictionary<string, object> timeInfo =  t.ContainsKey("time") ? t["time"] as Dictionary<string, object> : null;
                this.dataList = dataList;
                this.timeInfo = timeInfo;
                SetTimeInfo(this.timeInfo);
                DisplayItems(this.dataList);
            });
        }

        void CheckLastChampion()
        {
            // With 11 last checked and 12 last ended, a request is sent; once the callback stores
            // 12, later bring-ins skip the request until another season ends.
            if (_lastCheckedSeasonId < ProfileMgr.SeasonProfile.LastEndTerritorySeasonId)
            {
                AsyncJsonRPC.Request("LeaderboardLogic:GetTerritoryLastChampion")
                    .OnRequestSuccess((result) =>
                    {
                        _lastCheckedSeasonId = ProfileMgr.SeasonProfile.LastEndTerritorySeasonId;
                        bool hasChampion = false;
                        // Champion data sits under "#LSBT", with "A" read as the avatar and "N" as
                        // the name; anything else counts as no champion and sets IsNull to true.
                        if (result.ContainsKey("#LSBT"))
                        {
                            if (result["#LSBT"] is Dictionary<string, object> champion)
                            {
                                TeamAvatar = champion.TryGetString("A", "");
                                TeamName = champion.TryGetString("N", "");
                                hasChampion = true;
                            }
                        }

                        IsNull = !hasChampion;
                        // When the record asks for the last dominator to be shown, a champion
                        // opens the tip page with its avatar and name; without a champion the
                        // record is synced instead and no tip page opens.
                        if (ProfileMgr.PageRecordProfile.NeedShowLastWorldDominator())
                        {
                            if (hasChampion)
                            {
                                PageMgr.ShowTipPage(nameof(PopPage_DefendingChampion),PageParam.Hash("teamAvatar",TeamAvatar,"teamName",TeamName));
                            }
                            else
                            {
                                ProfileMgr.PageRecordProfile.SyncWorldDominatorRecord();
                            }
                        }
                    });
            }
        }

        private void SetTimeInfo(Dictionary<string,object> seasonTimeDic)
        {
            if (seasonTimeDic != null)
            {
                // Both dates go through DateTime.Parse and are rewritten as year-month-day, joined
                // by "~" after the label; a missing "start" or "to" key throws here.
                string start = DateTime.Parse(seasonTimeDic["start"].ToString()).ToString("yyyy-MM-dd");
                string to = DateTime.Parse(seasonTimeDic["to"].ToString()).ToString("yyyy-MM-dd");
                TimeTip = LanguageManager.GetAddColonValue("SeasonTime", AppendPos.After)+ start + "~" + to;
            }
        }
        
        private void DisplayItems(List<object> topTeamsList)
        {
            int count = 0;
            if (topTeamsList != null)
            {
                count = topTeamsList.Count;
                for (int i = 0; i < count; i++)
                {
                    // A row that fails is logged with its content and stack trace and then
                    // skipped, so later rows still display, and the failed row still counts toward
                    // count.
                    try
                    {
                        InitRankItem(i,topTeamsList[i]);
                    }
                    catch (Exception e)
                    {
                        Debugger.LogError("领土排行数据解析出错, 请联系开发:"+topTeamsList[i]);
                        Debugger.LogError(e.StackTrace);
                    }
                }
            }
            // Removes items past count, so a shorter list left over from another tab or season
            // leaves no stale rows.
            PageHepler.RemoveMoreoutItem(count, ItemList);
            NoList = (count <= 0);
        }
        
        /// <summary>
        /// Rows are positional lists: 0 is territories held, 1 is the avatar, 3 and 2 are the
        /// member figures, 4 is the name, 5 is the score and 6 is the team id.
        /// </summary>
        private void InitRankItem(int index, object info)
        {
            TeamLeaderBoardItem item = UIBindingHelper.GetItem<TeamLeaderBoardItem>(index,ItemList);
            if (info is List<object> dataList)
            {
                int teamId = Convert.ToInt32(dataList[6]);
                // The player's own team gets its own background, and the rank is the 1-based list
                // position, not a value sent by the server.
                bool isMyTeam = (teamId == Singleton<UserProfile>.Inst.TeamId);
                item.BKGSprite =  UIDataUtils.GetRankItemBKGIcon(index,isMyTeam);
                item.Rank =  index + 1;
                item.RankSprite =  UIDataUtils.GetRankIcon(item.Rank);
                item.TeamAvatar = Convert.ToString(dataList[1]);
                item.TeamName = Convert.ToString(dataList[4]);
                // A row with 3 at index 0 and HoldMaxTerritoryCnt 5 shows "3/5"; members show
                // index 3 over index 2, so 12 and 20 give "12/20".
                item.TerritoryCount =  dataList[0]?.ToString() + "/" + CfgDataCollection.GetMiscCfgData().HoldMaxTerritoryCnt;
                item.TeamMemberCount = dataList[3]?.ToString() + "/" + dataList[2];
                item.TerritoryScore = Convert.ToInt32(dataList[5]);
                item.TeamId = teamId;
            }
        }
        
        readonly Property<string> _privateSeasonProperty = new Property<string>();
        readonly Property<string> _privateTimeTipProperty = new Property<string>();
        readonly Property<bool> _privateNoListProperty = new Property<bool>();
        readonly Collection<TeamLeaderBoardItem> _privateItemList = new Collection<TeamLeaderBoardItem>();
        readonly Property<int> _privateTabIndexProperty = new Property<int>();
        readonly Property<bool> _privateShowDivisionProperty = new Property<bool>();
        readonly Property<string> _privateTeamAvatarProperty = new Property<string>();
        readonly Property<string> _privateTeamNameProperty = new Property<string>();
        readonly BoolProperty _privateIsNullProperty = new BoolProperty();
    }

}
