/*
 * Drives three pages: a ranked list of the player's team members, a ranked list of teams, and the
 * Champions League hub that picks a tab by season phase. The two leaderboards bind item contexts
 * into UIBinding collections, reusing existing rows and deactivating leftovers rather than
 * removing them. Each page adds its Messenger listeners in OnBringIn or OnCreate and removes them
 * in the matching OnDismiss or OnDestroy. The hub reads the active season config on each bring-in,
 * formats the phase dates, opens popups for its buttons, and checks every second whether the
 * season has ended so it can close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using DG.Tweening;

namespace VelviVo
{
    /// <summary>
    /// Lists every member of the player's team, with scored members first in descending score
    /// order, and opens a member bubble when a row raises ShowTeamBubble.
    /// </summary>
    public class ChallengeMissionLeaderboard_TopPlayers : AbstractPage
    {
        public ScrollRect scroll;
        /// <summary>
        /// Offset from the item's top-left corner, fed to CalcNewAnchorPos together with the item
        /// size.
        /// </summary>
        public Vector2 bubblePosToLeftTop = new Vector2(715, -24);
            
        private readonly UIBinding.Collection<TeamMemberItemContext> _privateLeaderboardItemList = new UIBinding.Collection<TeamMemberItemContext>();
        public UIBinding.Collection<TeamMemberItemContext> LeaderboardItemList { get { return _privateLeaderboardItemList; } }
        
        private readonly UIBinding.Property<bool> _privateNoTeamProperty = new UIBinding.Property<bool>();
        public bool NoTeam { get { return _privateNoTeamProperty.GetValue(); } set { _privateNoTeamProperty.SetValue(value); } }
        
        public override void OnCreate()
        {
        
        }

        public override void OnBringIn()
        {
            // NoTeam is true only when the player's team id equals the null-team sentinel.
            NoTeam = UserProfile.Inst.TeamId == ProfileMgr.TeamProfile.TEAMID_NULL;

            Messenger<Vector2, int, TeamMember>.AddListener("ShowTeamBubble", ShowTeamBubble);
            // RefreshMember is passed as the callback, and the list is filled there rather than
            // here.
            ProfileMgr.ChallengeMissionProfile.GetTeamMemberData(RefreshMember);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger<Vector2, int, TeamMember>.RemoveListener("ShowTeamBubble", ShowTeamBubble);
        }

        /// <summary>
        /// Builds the bubble's anchor offset from the clicked item's size and hands it, with the
        /// team, member and parent page name, to the bubble manager.
        /// </summary>
        void ShowTeamBubble(Vector2 itemSize, int teamId, TeamMember member)
        {
            var pos = PageHepler.CalcNewAnchorPos(itemSize, new Vector2(0.5f, 0.5f), Vector2.up, bubblePosToLeftTop);
            var data = PageParam.Hash("teamId", teamId,"ppName", ParentPage.PageName,"teamMember", member,"posOffset", pos);
            BubbleManager.Inst.Show("TeamBubble", BubbleDirection.LeftDown, data);
        }

        void RefreshMember()
        {
            var teamMemberCount = ProfileMgr.ChallengeMissionProfile.TeamMemberCount();
            var network = ProfileMgr.TeamProfile.TeamMembers;
            if (null != network)
            {
                var teamMemers = new List<TeamMember>();
                // Member ids ordered by score, highest first. For example, scores {7:120, 3:300}
                // with members 3, 5, 7 gives the order 3, 7, 5 and ranks 1 to 3.
                var takenMember = teamMemberCount.OrderByDescending(pair => pair.Value).Select(pair => pair.Key).ToList();
                foreach (int memberId in takenMember)
                {
                    teamMemers.Add(network[memberId]);
                }

                // Members with no score entry follow in the collection's enumeration order.
                foreach (var pair in network)
                {
                    if (!takenMember.Contains(pair.Key))
                    {
                        teamMemers.Add(pair.Value);
                    }
                }

                // One row per team member; row i shows the i-th member of the ordered list.
                var count = network.Count;
                for (int i = 0; i < count; i++)
                {
                    var item = UIBinding.UIBindingHelper.GetItem<TeamMemberItemContext>(i, LeaderboardItemList);
                    var member = teamMemers[i];
                    item.Rank = i + 1;
                    item.RankSprite = UIDataUtils.GetRankIcon(item.Rank);
                    item.teamId = ProfileMgr.TeamProfile.TeamId;
                    item.teamMember = member;
                    item.PlayerId = member.id;
                    item.UserAlias = member.UserAlias;
                    // Members without a score show 0, so the example above yields 300, 120, 0.
                    item.VSPoint = takenMember.Contains(member.id) ? teamMemberCount[member.id] : 0;
                    item.Level = member.Level;
                    item.TeamTitle = LocalizeUtils.GetTeamTitle((int)member.TeamTitle);
                    item.StatusVisible = true;
                    item.IsOnline = Dravinix.Realtime.OnlineStateMgr.GetOnlineIntState(member.id);
                    bool isSelf = member.id == UserProfile.Inst.id;
                    item.BKGSprite = UIDataUtils.GetRankItemBKGIcon(i, isSelf);
                    // The season icon comes from the member's own VSPoint field, not from the
                    // challenge score shown in the row.
                    item.SeasonIcon = UIDataUtils.GetRankSprite(CfgDataCollection.GetRankEtcCfgData().GetRank(member.VSPoint));
                    item.BKGColor = Color.white;
                    // VIP counts only while the member's Vip expiry is later than the server time.
                    item.IsVip = member.Vip > TimeManager.Inst.ServerTimestamp;
                    item.AliasType = PageHepler.GetAliasType(item.IsVip, member.HasSeasonManualPrivilege);
                    item.Active = true;
                    item.IsActIcon = "BorntoFly_Icon_Scores";
                }

                // Rows beyond the member count are deactivated, not removed, so a later refresh
                // can reuse them.
                for (; count < LeaderboardItemList.Count; ++count)
                {
                    LeaderboardItemList.GetItem(count).Active = false;
                }
            }
        }
    }
    
    /// <summary>
    /// Shows the top teams leaderboard, spreads row filling over frames, and scrolls toward the
    /// player's team rank.
    /// </summary>
    public class ChallengeMissionLeaderboard_TopTeams : AbstractPage
    {
        public ScrollRect scroll;
        /// <summary>
        /// Child index scrolled to after a redraw; it is 0 when the reported rank is out of range.
        /// </summary>
        private int myteamRank = 0;
        
        //排行榜列表
        private readonly UIBinding.Collection<TeamLeaderboardItemContext> _privateTeamLeaderboardItemList = new UIBinding.Collection<TeamLeaderboardItemContext>();
        public UIBinding.Collection<TeamLeaderboardItemContext> TeamLeaderboardItemList { get { return _privateTeamLeaderboardItemList; } }
        
        private readonly UIBinding.Property<bool> _privateNoTeamProperty = new UIBinding.Property<bool>();
        public bool NoTeam { get { return _privateNoTeamProperty.GetValue(); } set { _privateNoTeamProperty.SetValue(value); } }

        public Vector2 bubblePosToLeftTop = new Vector2(715, -24);
        
        public override void OnCreate()
        {
            // Starts as empty until the first leaderboard update reports a length. The
            // TeamProfileUpdate listener lives from creation until OnDestroy, so a team change
            // re-requests data even while the page is dismissed.
            NoTeam = true;
            Messenger.AddListener("TeamProfileUpdate", RefreshByJoinTeamAfter);
        }

        public override void OnBringIn()
        {
            Messenger<int, int, bool>.AddListener("MSG_UpdateChallengeMissionTeamLeaderboard", UpdateTeamLeaderboard);
            Messenger<Vector2, int, TeamMember>.AddListener("ShowTeamBubble", ShowTeamBubble);
            TeamLeaderboardItemList.OnItemSelect += TeamLeaderboardItemListOnItemSelect;
            // The list is redrawn only from UpdateTeamLeaderboard, so this request alone changes
            // nothing on screen.
            ProfileMgr.ChallengeMissionProfile.GetTopTeamsChallengeMission(false, true);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger<int, int, bool>.RemoveListener("MSG_UpdateChallengeMissionTeamLeaderboard", UpdateTeamLeaderboard);
            Messenger<Vector2, int, TeamMember>.RemoveListener("ShowTeamBubble", ShowTeamBubble);
            TeamLeaderboardItemList.OnItemSelect -= TeamLeaderboardItemListOnItemSelect;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Messenger.RemoveListener("TeamProfileUpdate", RefreshByJoinTeamAfter);
        }

        private void TeamLeaderboardItemListOnItemSelect(UIBinding.ItemContext itemcontext)
        {
            // Opens the team's info, then clears SelectedItem so no row stays marked as selected.
            var item = itemcontext as TeamLeaderboardItemContext;
            if (item != null)
            {
                var teamId = item.teamId;
                var name = this.ParentPage.PageName;
                
                TeamInfoMgr.Inst.ShowTeamInfo(teamId, name);
                TeamLeaderboardItemList.SelectedItem = null;
            }
        }

        void ShowTeamBubble(Vector2 itemSize, int teamId, TeamMember member)
        {
            var pos = PageHepler.CalcNewAnchorPos(itemSize, new Vector2(0.5f, 0.5f), Vector2.up, bubblePosToLeftTop);
            var data = PageParam.Hash("teamId", teamId,"ppName", PageName,"teamMember", member,"posOffset", pos);
            BubbleManager.Inst.Show("TeamBubble", BubbleDirection.LeftDown, data);
        }
        
        /// <summary>
        /// Scrolls only when the content holds more than 10 children, using posId as a child index
        /// and animating over 0.5.
        /// </summary>
        void MoveToLastItem(int posId)
        {
            if (scroll != null && scroll.content.childCount > 10)
            {
                scroll.Move2TargetPosition(scroll.content.GetChild(posId) as RectTransform, 0.5f);
            }
        }

        private void UpdateTeamLeaderboard(int length, int myTeamRank, bool needRefresh)
        {
            // Here NoTeam reflects an empty leaderboard (length 0 or less), whatever the player's
            // own team is.
            NoTeam = length <= 0;

            // A coroutine can only start on an active GameObject, and a redraw is skipped unless
            // the sender asks for one.
            if (needRefresh && gameObject.activeInHierarchy)
            {
                // Ranks outside 0..100 fall back to 0. For example, -1 or 101 gives 0, while 37
                // stays 37.
                myteamRank = (myTeamRank < 0 || myTeamRank > 100) ? 0 : myTeamRank;
                // Reads the list from the profile, which must hold at least length entries.
                UpdateTeamLeaderboard(ProfileMgr.ChallengeMissionProfile.TopTeams, length);
            }
        }

        void UpdateTeamLeaderboard(IList<TeamLeaderboard> topTeams, int length)
        {
            StartCoroutine(RefreshTeamList(topTeams, length));
        }

        /// <summary>
        /// Waits a frame, then fills rows, yielding one more frame before each further batch of
        /// ten. A hidden row is inserted before data entries 10 and 50.
        /// </summary>
        IEnumerator RefreshTeamList(IList<TeamLeaderboard> topTeams, int length)
        {
            yield return null;

            int invisibleCount = 0;
            for (int index = 0; index < length; index++)
            {
                if (index > 0 && index % 10 == 0)
                {
                    yield return null;
                }

                // Each hidden row shifts later entries by one slot. With length 60, slots 0-9 hold
                // entries 0-9, slot 10 is hidden, slots 11-50 hold entries 10-49, slot 51 is
                // hidden and slots 52-61 hold entries 50-59.
                if (index == 10 || index == 50)
                {
                    var invisableItem = GetTeamItem(index + invisibleCount);
                    invisibleCount++;
                    invisableItem.Active = false;
                }
                
                var item = GetTeamItem(index + invisibleCount);
                DisplayLeaderboardItem(item, topTeams[index], index);
            }
            // Leftover rows from a longer earlier list start after length plus the hidden rows,
            // and they are deactivated.
            for (int index = length + invisibleCount; index < TeamLeaderboardItemList.Count; index++)
            {
                GetTeamItem(index).Active = false;
            }
            // Scrolls 0.1 seconds after the rows are filled, to the child at index myteamRank.
            yield return new WaitForSeconds(0.1f);
            MoveToLastItem(myteamRank);
        }

        /// <summary>
        /// Rank and background follow the data index, so hidden rows do not change the numbering.
        /// IsMy compares against the team profile's id, while the background uses the user
        /// profile's team id.
        /// </summary>
        private void DisplayLeaderboardItem(TeamLeaderboardItemContext item, TeamLeaderboard dataItem, int index)
        {
            item.Rank = index + 1;
            item.RankSprite = UIDataUtils.GetRankIcon(item.Rank);
            item.TeamName = dataItem.TeamName;
            item.TeamAvatar = dataItem.TeamAvatar;
            item.TeamPoint = dataItem.TeamPoint;
            item.TeamMemberCount = dataItem.TeamMemberCount + "/" + dataItem.TeamCount;
            item.TeamType = LocalizeUtils.GetTeamType((int)dataItem.TeamType);
            item.teamId = dataItem.TeamId;
            item.IsMy = dataItem.TeamId == ProfileMgr.TeamProfile.TeamId;
            item.BKGColor = Color.white;
            var isSelfTeam = UserProfile.Inst.TeamId == dataItem.TeamId;
            item.BKGSprite = UIDataUtils.GetRankItemBKGIcon(index, isSelfTeam);
            item.Active = true;
            item.Page = this;
            item.IsActIcon = "BorntoFly_Icon_Scores";
        }

        /// <summary>
        /// Returns the row at index or appends a new one. Callers step index upward one at a time,
        /// so it never exceeds Count; a larger index would append at the end rather than at that
        /// position.
        /// </summary>
        private TeamLeaderboardItemContext GetTeamItem(int index)
        {
            TeamLeaderboardItemContext item;
            var itemlist = TeamLeaderboardItemList;
            if (itemlist.Count > index)
            {
                item = itemlist.GetItem(index);
            }
            else
            {
                item = new TeamLeaderboardItemContext();
                itemlist.Add(item);
            }
            return item;
        }
        
        /// <summary>
        /// Re-requests the top teams after a team profile update, with flags different from the
        /// bring-in request.
        /// </summary>
        private void RefreshByJoinTeamAfter()
        {
            ProfileMgr.ChallengeMissionProfile.GetTopTeamsChallengeMission(true, false);
        }
    }
    
    /// <summary>
    /// Hub for the active Champions League season: it chooses the tab for the current phase, shows
    /// phase dates and routes buttons to popups.
    /// </summary>
    public class ChampionsLeaguePage : AbstractPage
    {
        /// <summary>
        /// Tab pages indexed by Index. Slot 0 is empty, so the phase tabs are 1 finalization, 2
        /// group competition and 3 finals; an Index above 3 throws from the list indexer.
        /// </summary>
        public readonly List<string> TapPageName = new List<string>()
        {
            "",
            "PopPage_ChampionsFinalization",
            "PopPage_ChampionsGroupCompetition",
            "PopPage_ChampionsFinalsCompetition",
        };
        /// <summary>
        /// Active season config, reloaded on each bring-in; it is null when no season is active.
        /// </summary>
        private ChampionsLeagueCfgItem cfgItem;

        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value);} }
        
        public readonly UIBinding.IntProperty _privateIndexProperty = new UIBinding.IntProperty();
        public int Index { get { return _privateIndexProperty.GetValue(); } set { _privateIndexProperty.SetValue(value);} }
        
        private readonly UIBinding.Property<string> _privateFinalizationTimeProperty = new UIBinding.Property<string>();
        public string FinalizationTime { get { return _privateFinalizationTimeProperty.GetValue(); } set { _privateFinalizationTimeProperty.SetValue(value);} }
        
        private readonly UIBinding.Property<string> _privateGroupCompetitionTimeProperty = new UIBinding.Property<string>();
        public string GroupCompetitionTime { get { return _privateGroupCompetitionTimeProperty.GetValue(); } set { _privateGroupCompetitionTimeProperty.SetValue(value);} }
        
        private readonly UIBinding.Property<string> _privateFinalsCompetitionTimeProperty = new UIBinding.Property<string>();
        public string FinalsCompetitionTime { get { return _privateFinalsCompetitionTimeProperty.GetValue(); } set { _privateFinalsCompetitionTimeProperty.SetValue(value);} }
        
        private readonly UIBinding.Property<bool> _privateIsInFinalizationProperty = new UIBinding.Property<bool>();
        public bool IsInFinalization { get { return _privateIsInFinalizationProperty.GetValue(); } set { _privateIsInFinalizationProperty.SetValue(value);} }

        private readonly UIBinding.Property<bool> _privateInGroupCompetitionProperty = new UIBinding.Property<bool>();
        public bool InGroupCompetition { get { return _privateInGroupCompetitionProperty.GetValue(); } set { _privateInGroupCompetitionProperty.SetValue(value);} }

        private readonly UIBinding.Property<bool> _privateInFinalsCompetitionProperty = new UIBinding.Property<bool>();
        public bool InFinalsCompetition { get { return _privateInFinalsCompetitionProperty.GetValue(); } set { _privateInFinalsCompetitionProperty.SetValue(value);} }

        private readonly UIBinding.Collection<EconomyModel> _privateEconomyList = new UIBinding.Collection<EconomyModel>();
        public UIBinding.Collection<EconomyModel> EconomyList { get { return _privateEconomyList;} }
        
        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("ChampionsCup")); 
            // Gold and diamond balances, refreshed again whenever UserProfileUpdate fires.
            PageHepler.Init(EconomyList, "gold", "diamond");
        }

        public override void OnBringIn()
        {
            SGData.PopInt("newChestFlag");
            RefreshEconomy();
            cfgItem = CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
            // Without an active season the page hides before registering the UserProfileUpdate
            // listener and the per-second check.
            if (cfgItem == null)
            {
                Hide(true);
                return;
            }
            // China builds show config dates as stored, while other builds shift them back by the
            // server logic zone offset in seconds. For example, an offset of 28800 moves a start
            // of 00:00 on 06.02 to 16:00 on 06.01, which is shown as 06.01.
            if (GameConfigExtensions.IsChinaVersion())
            {
                FinalizationTime = string.Format("{0}~{1}", cfgItem.Finalization.StartTime.ToString("MM.dd"), cfgItem.Finalization.EndTime.ToString("MM.dd"));
                GroupCompetitionTime = string.Format("{0}~{1}", cfgItem.GroupCompetition.StartTime.ToString("MM.dd"), cfgItem.GroupCompetition.EndTime.ToString("MM.dd"));
                FinalsCompetitionTime = string.Format("{0}~{1}", cfgItem.FinalsCompetition.StartTime.ToString("MM.dd"), cfgItem.FinalsCompetition.EndTime.ToString("MM.dd"));
            }
            else            
            {
                var offsetSec = TimeUtil.GetServerLogicZoneOffset();
                FinalizationTime = string.Format("{0}~{1}", cfgItem.Finalization.StartTime.AddSeconds(-offsetSec).ToString("MM.dd"), cfgItem.Finalization.EndTime.AddSeconds(-offsetSec).ToString("MM.dd"));
                GroupCompetitionTime = string.Format("{0}~{1}", cfgItem.GroupCompetition.StartTime.AddSeconds(-offsetSec).ToString("MM.dd"), cfgItem.GroupCompetition.EndTime.AddSeconds(-offsetSec).ToString("MM.dd"));
                FinalsCompetitionTime = string.Format("{0}~{1}", cfgItem.FinalsCompetition.StartTime.AddSeconds(-offsetSec).ToString("MM.dd"), cfgItem.FinalsCompetition.EndTime.AddSeconds(-offsetSec).ToString("MM.dd"));
            }
            Messenger.AddListener("UserProfileUpdate", RefreshEconomy);
            // Defaults to tab 1 when no phase is running, and an "index" page parameter overrides
            // the phase choice.
            int index = 1;
            if (cfgItem.IsInFinalization())
            {
                index = 1; 
            }
            else if (cfgItem.IsInGroupCompetition())
            {
                index = 2; 
            }
            else if (cfgItem.IsInFinalsCompetition())
            {
                index = 3; 
            }
            // The battle id is taken out of the parameters (default 0) and passed through to the
            // tab page.
            var championsLeagueBattleId = Param.TryPopGet<int>("championsLeagueBattleId", 0);
            SetPageIndex(Param.GetInt("index", index), championsLeagueBattleId);
            // Season end check starts now and repeats every second until OnDismiss cancels it by
            // the same method-name string.
            InvokeRepeating("RefershPerSecond", 0, 1);
        }

        public override void OnFinishBringIn()
        {
            base.OnFinishBringIn();
            // After a 0.2 second delay, the reward popup opens only when the profile check returns
            // false, the season rank is positive and ReceiveState is 1.
            Invoker.Inst.InvokeDelay(delegate
            {
                if (!ProfileMgr.LocalUserProfile.GetChampionsRwdCanReceivePopPageShow(cfgItem.SeasonId))
                {
                    //排名
                    if (ProfileMgr.ChampionsLeagueProfile.SeasonRank > 0
                        && ProfileMgr.ChampionsLeagueProfile.ReceiveState == 1)
                    {
                        PageMgr.ShowPopPage("PopPage_ChampionsRewardShow",
                            PageParam.Hash("seasonRank", ProfileMgr.ChampionsLeagueProfile.SeasonRank,
                                "isReceive", true));
                    }
                }
            }, 0.2f);
        }

        public override void OnDismiss(bool destroyed)
        {
            CancelInvoke("RefershPerSecond");
            Messenger.RemoveListener("UserProfileUpdate", RefreshEconomy);
            base.OnDismiss(destroyed);
        }

        /// <summary>
        /// Closes the hub once the config is missing or the season's NowTime reaches its EndTime.
        /// </summary>
        private void RefershPerSecond()
        {
            if (cfgItem == null)
            {
                OnTapClose();
                return;
            }

            if (cfgItem.NowTime >= cfgItem.EndTime)
            {
                OnTapClose();
                return;
            }
        }
        
        private void RefreshEconomy()
        {
            var count = EconomyList.Count;
            for (int i = 0; i < count; i++)
            {
                EconomyList.GetItem(i).RefreshVal();
            }
        }

        /// <summary>
        /// Refreshes the three phase flags on each switch and passes the season config and battle
        /// id to the tab page; pageIndex must lie in 0..3.
        /// </summary>
        public void SetPageIndex(int pageIndex, int championsLeagueBattleId = 0)
        {
            Index = pageIndex;
            IsInFinalization = cfgItem.IsInFinalization();
            InGroupCompetition = cfgItem.IsInGroupCompetition();
            InFinalsCompetition = cfgItem.IsInFinalsCompetition();
            ShowTabPage(TapPageName[Index], PageParam.Hash("cfgItem", cfgItem, "championsLeagueBattleId", championsLeagueBattleId));
        }
        
        /// <summary>
        /// Only the first argument is used, converted to an int tab index, and the battle id falls
        /// back to 0.
        /// </summary>
        public void ClickButton(params object[] index)
        {
            SetPageIndex(Convert.ToInt32(index[0]));
        }

        public void OnTapHelp()
        {
            // The help array pairs each title key with its body. The first two bodies are
            // localized here with the season id, dates or plane limit, and the rest are passed as
            // keys.
            string ruleKey = GameConfigExtensions.IsChinaVersion() ? "ChampionsCupTimeIntro" : "ChampionsCupTimeIntro_Global";
            var beginTime = "";
            var endTime = "";
            var finalizationBeginTime = "";
            var finalizationEndTime = "";
            var groupCompetitionBeginTime = "";
            var groupCompetitionEndTime = "";
            var finalsCompetitionBeginTime = "";
            var finalsCompetitionEndTime = "";
            // Same China and global date handling as OnBringIn, formatted as month-day without
            // zero padding.
            if (GameConfigExtensions.IsChinaVersion())
            {
                beginTime = cfgItem.StartTime.ToString("M-d");
                endTime = cfgItem.EndTime.ToString("M-d");
                finalizationBeginTime = cfgItem.Finalization.StartTime.ToString("M-d");
                finalizationEndTime = cfgItem.Finalization.EndTime.ToString("M-d");
                groupCompetitionBeginTime = cfgItem.GroupCompetition.StartTime.ToString("M-d");
                groupCompetitionEndTime = cfgItem.GroupCompetition.EndTime.ToString("M-d");
                finalsCompetitionBeginTime = cfgItem.FinalsCompetition.StartTime.ToString("M-d");
                finalsCompetitionEndTime = cfgItem.FinalsCompetition.EndTime.ToString("M-d");
            }
            else
            {
                var offsetSec = TimeUtil.GetServerLogicZoneOffset();
                beginTime = cfgItem.StartTime.AddSeconds(-offsetSec).ToString("M-d");
                endTime = cfgItem.EndTime.AddSeconds(-offsetSec).ToString("M-d");
                finalizationBeginTime = cfgItem.Finalization.StartTime.AddSeconds(-offsetSec).ToString("M-d");
                finalizationEndTime = cfgItem.Finalization.EndTime.AddSeconds(-offsetSec).ToString("M-d");
                groupCompetitionBeginTime = cfgItem.GroupCompetition.StartTime.AddSeconds(-offsetSec).ToString("M-d");
                groupCompetitionEndTime = cfgItem.GroupCompetition.EndTime.AddSeconds(-offsetSec).ToString("M-d");
                finalsCompetitionBeginTime = cfgItem.FinalsCompetition.StartTime.AddSeconds(-offsetSec).ToString("M-d");
                finalsCompetitionEndTime = cfgItem.FinalsCompetition.EndTime.AddSeconds(-offsetSec).ToString("M-d");
            }
            var dataArr = new string []
            {
                "SeasonTime",
                LanguageManager.GetValue(ruleKey, cfgItem.SeasonId,beginTime,endTime,finalizationBeginTime,finalizationEndTime,
                    groupCompetitionBeginTime,groupCompetitionEndTime,finalsCompetitionBeginTime,finalsCompetitionEndTime),
                "ChampionsCupMatchRules",
                LanguageManager.GetValue("ChampionsCupMatchRulesIntro", cfgItem.MaxUsePlaneCategory),
                "KnockOutTitle",
                "KnockOutIntro",
                "GroupMatchTitle",
                "GroupMatchIntro",
                "FinalMatchTitle",
                "FinalMatchIntro",
                "ChampionsCupRewards",
                "ChampionsCupRewardsIntro",
                
            };
            PageMgr.ShowPopPage("PopPage_Info", PageParam.Hash("dataArr", dataArr, "title", LanguageManager.GetValue("ChampionsCup")));
        }

        /// <summary>
        /// Goes back when MainPage already exists and otherwise opens it as the base page; the
        /// group competition popup's cached index is then reset to 0.
        /// </summary>
        protected override void OnTapClose()
        {
            
            if (PageMgr.GetExistedPage("MainPage")!=null)
            {
                PageMgr.ReturnPage();
            } else
            {
                PageMgr.ShowBasePage("MainPage");
            }
            
            var existedPopPage = PageMgr.GetExistedPage("PopPage_ChampionsGroupCompetition");
            if (existedPopPage != null)
            {
                (existedPopPage as PopPage_ChampionsGroupCompetition)._cacheIndex = 0;
            }
        }
        
        public void OnTapSchedule()
        {
            PageMgr.ShowPopPage("PopPage_ChampionsSchedule", PageParam.Hash("cfgItem", cfgItem));
        }

        public void OnTapHallOfFame()
        {
            PageMgr.ShowPopPage("PopPage_ChampionsHistory", PageParam.Hash("cfgItem", cfgItem));
        }
        
        public void OnTapRank()
        {
            PageMgr.ShowPopPage("PopPage_ChampionsRank", PageParam.Hash("cfgItem", cfgItem));
        }
        
        public void OnTapRewardPreview()
        {
            PageMgr.ShowPopPage("PopPage_ChampionsTask");
        }

        public void OnTapHonor()
        {
            PageMgr.ShowPopPage("PopPage_ChampionsHonour");
        }
        
        /// <summary>
        /// Does nothing without a config, and during finalization it shows a tip instead of the
        /// stake popup.
        /// </summary>
        public void OnTapStake()
        {
            if (cfgItem == null)
            {
                return;
            }
            if (cfgItem.IsInFinalization())
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("GuessWinnerTip"));
                return;
            }
            PageMgr.ShowPopPage("PopPage_ChampionsStake", PageParam.Hash("cfgItem", cfgItem));

        }
   }
}
