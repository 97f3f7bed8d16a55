/*
 * Drives the territory-war page. It shows the player team's owned territory counts per level, its
 * money and territory score, a weekly battle schedule, and a scroll list of this week's battles
 * that involve the team. OnCreate sets the static text and the schedule once. OnBringIn refreshes
 * the team figures and battle list, then subscribes to group and messenger events. OnDismiss
 * removes those subscriptions and hides any countdown popup. Update runs every frame: it finds the
 * nearest pending battle time among listed groups and opens or updates a blocking countdown popup
 * once that time is 10 or less.
 */
using Dravinix;
using System.Collections.Generic;
using System;
using UnityEngine;
using UIBinding;
using Dravinix.Realtime;
using VelviVo;
using ObscuredTypes;
using Dravinix.GameFramework;
using Dravinix.MiniJSON;

namespace VelviVo
{
    public class TerritoryPage : AbstractPage
    {
        #region 数据
        
        /// <summary>
        /// The blocking countdown popup opened by ShowCountdown. It is kept so later frames update
        /// the same instance instead of opening a new one, and so OnDismiss can hide it.
        /// </summary>
        private PopPage_TerritoryCountTime _countTmPage;
        /// <summary>
        /// Read from the user profile on every access, so it always reflects the current team and
        /// is never cached.
        /// </summary>
        private int TeamId => UserProfile.Inst.TeamId;

        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        public bool ShowHelp
        {
            get => _privateShowHelpProperty.GetValue();
            set => _privateShowHelpProperty.SetValue(value);
        }
        
        public bool CanGoChat
        {
            get => _privateCanGoChatProperty.GetValue();
            set => _privateCanGoChatProperty.SetValue(value);
        }

        public Collection<EconomyModel> EconomyList => _privateEconomyList;

        public int Lev1Cnt
        {
            get => _privateLev1CntProperty.GetValue();
            set => _privateLev1CntProperty.SetValue(value);
        }
        
        public int Lev2Cnt
        {
            get => _privateLev2CntProperty.GetValue();
            set => _privateLev2CntProperty.SetValue(value);
        }
        
        public int Lev3Cnt
        {
            get => _privateLev3CntProperty.GetValue();
            set => _privateLev3CntProperty.SetValue(value);
        }
        
        public int Lev4Cnt
        {
            get => _privateLev4CntProperty.GetValue();
            set => _privateLev4CntProperty.SetValue(value);
        }
        
        public int Lev5Cnt
        {
            get => _privateLev5CntProperty.GetValue();
            set => _privateLev5CntProperty.SetValue(value);
        }
        
        public int TotalCnt
        {
            get => _privateTotalCntProperty.GetValue();
            set => _privateTotalCntProperty.SetValue(value);
        }
        
        public int TerritoryScore 
        {
            get => _privateTerritoryScoreProperty.GetValue();
            set => _privateTerritoryScoreProperty.SetValue(value);
        }
        
        public int LegionMoney
        {
            get => _privateLegionMoneyProperty.GetValue();
            set => _privateLegionMoneyProperty.SetValue(value);
        }

        public bool NoBattle
        {
            get => _privateNoBattleProperty.GetValue();
            set => _privateNoBattleProperty.SetValue(value);
        }

        /// <summary>
        /// One WarScrollItem per battle group shown. InitWarNoticePage rebuilds it and
        /// OnGroupPropertyUpdateEvent updates single entries in place.
        /// </summary>
        public Collection<WarScrollItem> ItemList => _privateItemListList;
        public bool IsGlobalRegion
        {
            get => _privateIsGlobalRegionProperty.GetValue();
            set => _privateIsGlobalRegionProperty.SetValue(value);
        }

        /// <summary>
        /// Set only in the CN schedule branch, where it holds two localized weekday names separated
        /// by a tab.
        /// </summary>
        public string DayTm
        {
            get => _privateDayTmProperty.GetValue();
            set => _privateDayTmProperty.SetValue(value);
        }

        public string WestTm
        {
            get => _privateWestTmProperty.GetValue();
            set => _privateWestTmProperty.SetValue(value);
        }

        public string MiddleTm
        {
            get => _privateMiddleTmProperty.GetValue();
            set => _privateMiddleTmProperty.SetValue(value);
        }
        
        public string EastTm
        {
            get => _privateEastTmProperty.GetValue();
            set => _privateEastTmProperty.SetValue(value);
        }
        
        public string NoItemTip
        {
            get => _privateNoItemTipProperty.GetValue();
            set => _privateNoItemTipProperty.SetValue(value);
        }
        
        /// <summary>
        /// The number of battle rows kept after the last rebuild. It matches NoBattle, which is
        /// true exactly when this is 0.
        /// </summary>
        public int ArrangeCnt
        {
            get => _privateArrangeCntProperty.GetValue();
            set => _privateArrangeCntProperty.SetValue(value);
        }
        #endregion

        #region 事件
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateShowHelpProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privateCanGoChatProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Collection<EconomyModel> _privateEconomyList = new UIBinding.Collection<EconomyModel>();
        private readonly UIBinding.IntProperty _privateLev1CntProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateLev2CntProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateLev3CntProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateLev4CntProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateLev5CntProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateTotalCntProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateTerritoryScoreProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateLegionMoneyProperty = new UIBinding.IntProperty();
        private readonly UIBinding.BoolProperty _privateNoBattleProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Collection<WarScrollItem> _privateItemListList = new UIBinding.Collection<WarScrollItem>();
        private readonly UIBinding.BoolProperty _privateIsGlobalRegionProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string> _privateDayTmProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateWestTmProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateMiddleTmProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateEastTmProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateNoItemTipProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateArrangeCntProperty = new UIBinding.IntProperty();
        #endregion

        public void OnTapGoToMap()
        {
            // The map is entered only as the callback passed to ExitTerritory, so the map loads
            // after the territory exit runs, not in parallel with it.
            TBUtils.ExitTerritory(MapMgr.EnterMap);
        }

        /// <summary>
        /// CanGoChat is set from UserProfile.InTeam in InitInfoPage, so the guard blocks opening
        /// team chat for a player without a team. It opens SocialPage with index 1 and onlyShowTeam
        /// set.
        /// </summary>
        private void GoChat()
        {
            if (!CanGoChat)
            {
                return;
            }
            
            PageMgr.ShowBasePage("SocialPage", PageParam.Hash("index", 1, "onlyShowTeam", true));
        }
        
        /// <summary>
        /// After leaving the territory, the player returns to SocialPage if that page is still
        /// cached. Otherwise the player goes to the map.
        /// </summary>
        protected override void OnTapClose()
        {
            TBUtils.ExitTerritory(() =>
            {
                if (MonoSingleton<PageCaches>.Inst.CachedBasePage("SocialPage"))
                {
                    PageMgr.ShowBasePage("SocialPage");
                    return;
                }

                MapMgr.EnterMap();
            });
        }
        
        public void OnTapHelp()
        {
            PageMgr.ShowPopPage("PopPage_TerritoryWarRule");
        }
        public void OnTapRegionScore()
        {
            MonoSingletonAC<BubbleManager>.Inst.Show(
                "TerritoryPointBubble", BubbleDirection.RIGHT, null
            );
        }

        public void OnTapCash()
        {
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.LEFT,
                PageParam.Hash(
                    "title",
                    LanguageManager.GetValue("LegionCash"),
                    "msg",
                    LanguageManager.GetValue("TapTipLegionCash")
                ));
        }

        #region 生命周期
        /// <summary>
        /// Runs once per page instance. The title, empty-list tip, the gold and diamond economy
        /// entries and the weekly schedule do not change between showings, so they are not
        /// refreshed in OnBringIn.
        /// </summary>
        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("EmpireWar"));
            NoItemTip = LanguageManager.GetValue("NoBattle");
            PageHepler.Init(EconomyList, "gold", "diamond");
            ShowHelp = true;
            
            InitWarTimeList();
        }

        private void RefreshResList()
        {
            // Asks each economy entry to reload its own value. UserProfileUpdate events call this
            // to keep the currency display current.
            for (int i = 0, count = EconomyList.Count; i < count; ++i) EconomyList.GetItem(i).RefreshVal();
        }
        
        /// <summary>
        /// Mutes the garage environment audio and switches off the 3D camera when the Han singleton
        /// exists, since this page is 2D UI.
        /// </summary>
        public override void OnBringIn()
        {
            UnitsAudioHelper.SetGarageEnvVolumeScale(0.0f);
            if (MonoSingleton<Han>.Exist())
            {
                MonoSingleton<Han>.Inst.Active3DCamera(false);   
            }
            
            // Fills the data before the listeners are added, so the first group update event
            // applies to an already built list.
            InitInfoPage();
            InitWarNoticePage();
            
            // Each call here must be matched by the RemoveEventListener call in OnDismiss. A
            // second showing without a dismiss in between would register every handler twice.
            AddEventListener();
            MonoSingleton<TBGroupMgr>.Inst.Subs();
        }

        public override void OnDismiss(bool destroyed)
        {
            RemoveEventListener();
            if (_countTmPage != null)
            {
                // Hides the countdown popup, so it does not stay on screen after this page is
                // gone.
                _countTmPage.Hide();
            }
        }
        #endregion
        
        #region 事件监听
        private void AddEventListener()
        {
            TBGroupMgr.OnGroupListUpdateEvent += OnGroupUpdateEvent;
            TBGroupMgr.OnGroupPropertyUpdateEvent += OnGroupPropertyUpdateEvent;
            Messenger.AddListener("UserProfileUpdate",OnUserProfileUpdate);
            Messenger.AddListener("MSG_HasNewTerritoryReplaceDeclare", OnHasNewTerritoryReplaceDeclare);
        }

        private void RemoveEventListener()
        {
            TBGroupMgr.OnGroupListUpdateEvent -= OnGroupUpdateEvent;
            TBGroupMgr.OnGroupPropertyUpdateEvent -= OnGroupPropertyUpdateEvent;
            Messenger.RemoveListener("UserProfileUpdate",OnUserProfileUpdate);
            Messenger.RemoveListener("MSG_HasNewTerritoryReplaceDeclare", OnHasNewTerritoryReplaceDeclare);
        }
        #region 处理事件

        private void OnHasNewTerritoryReplaceDeclare()
        {
            PageMgr.ShowPopPage("PopPage_ReplaceDeclare");
        }

        private void OnUserProfileUpdate()
        {
            RefreshResList();
        }
        
        private void OnGroupUpdateEvent()
        {
            InitWarNoticePage();
        }
        
        
        /// <summary>
        /// Updates only the first row whose GroupId matches, then stops. A group with no row is
        /// ignored here, because only OnGroupUpdateEvent rebuilds the list and adds rows.
        /// </summary>
        private void OnGroupPropertyUpdateEvent(TBGroup group)
        {
            for (int i = 0; i < ItemList.Count; ++i)
            {
                WarScrollItem item = ItemList.GetItem(i);
                if (item.GroupId == group.Id)
                {
                    item.OnGroupPropertyUpdate(group);
                    break;
                }
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Only rows with a positive left time that are still in a group count. For example, with
        /// left times 30, 8 and 0, the 0 is skipped and 8 is passed on. If no row qualifies, minTm
        /// stays int.MaxValue, and ShowCountdown then does nothing.
        /// </summary>
        private void Update()
        {
            int minTm = int.MaxValue;
            foreach (WarScrollItem item in ItemList.Items)
            {
                int m = item.GetLeftTime();
                if (m > 0 && item.InGroup() && m < minTm)
                {
                    minTm = m;        
                }
            }
            ShowCountdown(minTm);
        }

        /// <summary>
        /// Any value above 10 returns at once, so the popup appears only in the last 10 units of
        /// the nearest battle.
        /// </summary>
        private void ShowCountdown(int tm)
        {
            if (tm > 10)
            {
                return;
            }
            
            // The Unity object test is also false for a destroyed popup, so a popup that was
            // closed or destroyed is reopened instead of being reused.
            if (!_countTmPage || !_countTmPage.Shown)
            {
                _countTmPage = PageMgr.ShowBlockPage("PopPage_TerritoryCountTime") as PopPage_TerritoryCountTime;
            }

            if (_countTmPage != null)
            {
                // Clamped at 0, so the popup never receives a negative time.
                _countTmPage.SetTime(Mathf.Max(0, tm));
            }
        }

        #region 其他逻辑
        private void InitInfoPage()
        {
            RefreshResList();
            InitTeamTerritoryInfo();
            // CanGoChat is set here, on every showing, because the player can join or leave a team
            // while this page is cached.
            CanGoChat = UserProfile.Inst.InTeam;
        }
        
        /// <summary>
        /// Counts owned territories for levels 1 to 5 one call at a time. TotalCnt comes from a
        /// separate full owned-territory list, not from adding up the five level counts.
        /// </summary>
        private void InitTeamTerritoryInfo()
        {
            Lev1Cnt = ProfileMgr.TerritoryProfile.GetOwnTerritoryCountByLev(TeamId, 1);
            Lev2Cnt = ProfileMgr.TerritoryProfile.GetOwnTerritoryCountByLev(TeamId, 2);
            Lev3Cnt = ProfileMgr.TerritoryProfile.GetOwnTerritoryCountByLev(TeamId, 3);
            Lev4Cnt = ProfileMgr.TerritoryProfile.GetOwnTerritoryCountByLev(TeamId, 4);
            Lev5Cnt = ProfileMgr.TerritoryProfile.GetOwnTerritoryCountByLev(TeamId, 5);
            LegionMoney = ProfileMgr.TeamProfile.Money;
            TotalCnt = ProfileMgr.TerritoryProfile.GetOwnTerritory(TeamId).Count;
            TerritoryScore = ProfileMgr.TeamProfile.TerritoryScore;
        }

        private double ServerTimestamp => MonoSingleton<TimeManager>.Inst.ServerTimestamp;
        /// <summary>
        /// 初始化战争时间表
        /// </summary>
        private void InitWarTimeList()
        {
            // Any region other than CN uses the Global schedule dictionary. CN uses the fixed
            // China array, where all three time slots share one time range.
            IsGlobalRegion = GameConfig.Region != ServerRegion.CN;
            //以星期一零点为基准的当前时间戳
            double monday = TimeUtil.GetMondayTimestamp(MonoSingleton<TimeManager>.Inst.ServerTimestamp, TimeManager.PRCZoneOffsetSeconds); 
            
            // Both branches add an hour offset, turned into seconds, to the Monday base. The sum
            // is then converted to device local time, so the shown weekdays and hours follow the
            // player's clock. For example, an entry starting at 20 with length 1.5 gives a start
            // of Monday plus 72000 seconds and an end 5400 seconds later.
            if (!IsGlobalRegion)
            {
                // Row 0 gives the start hour and the length of the battle window in hours. Row 1
                // gives only a start hour, used here just for its weekday in DayTm.
                float[][] battleTime = TerritoryUtils.China_BattleTime;
                //当地时间
                DateTime west = TimeUtil.TimestampToLocalTime(monday + TimeUtil.Hour2Seconds(battleTime[0][0]));
                DateTime westEnd = west.AddSeconds(TimeUtil.Hour2Seconds(battleTime[0][1]));
               
                DateTime hqBefore = TimeUtil.TimestampToLocalTime( monday + TimeUtil.Hour2Seconds(battleTime[1][0]));
                
                DayTm = $"{LanguageManager.GetValue(west.DayOfWeek.ToString())}\t{LanguageManager.GetValue(hqBefore.DayOfWeek.ToString())}";
                WestTm = MiddleTm = EastTm = $"{west:HH:mm}-{westEnd:HH:mm}";
            }
            else
            {
                // Each key is a start hour counted from Monday, and each value is a length in
                // hours. Entries fill West, Middle and East in the dictionary's enumeration order.
                // A fourth or later entry also goes to East and overwrites the earlier East text.
                Dictionary<float, float> battleTime = TerritoryUtils.Global_BattleTime;
                int index = 0;
                foreach (KeyValuePair<float,float> battle in battleTime)
                {
                    double war = monday + TimeUtil.Hour2Seconds(battle.Key);
                    double warEnd = war + TimeUtil.Hour2Seconds(battle.Value);

                    DateTime warLocalTime = TimeUtil.TimestampToLocalTime(war);
                    DateTime warEndLocalTime = TimeUtil.TimestampToLocalTime(warEnd);

                    string tm = $"{warLocalTime:HH:mm}-{warEndLocalTime:HH:mm}";
                    string week = LanguageManager.GetValue(warLocalTime.DayOfWeek.ToString());
                    if (index == 0)
                    {
                        WestTm = $"{week} {tm}";
                    }
                    else if (index == 1)
                    {
                        MiddleTm = $"{week} {tm}";
                    }
                    else
                    {
                        EastTm = $"{week} {tm}";
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Keeps only groups from this week's bid sequence in which the player's team is the
        /// attacker or the defender. The list is then sorted and written into ItemList, reusing
        /// rows by index.
        /// </summary>
        private void InitWarNoticePage()
        {
            List<TBGroup> groupList = new List<TBGroup>();
            foreach (KeyValuePair<string,TBGroup> kv in MonoSingleton<TBGroupMgr>.Inst.TBGroups)
            {
                TBGroup group =  kv.Value;
                if(group.CurSeq != ProfileMgr.TerritoryProfile.GetThisWeekBidSeq())
                    continue;
                if(group.Attacker != TeamId && group.Defender != TeamId)
                    continue;
                groupList.Add(kv.Value);
            }

            if (groupList.Count > 1)
            {
                // Groups in state 2 or 3 get an order of 100 and all others 0, so the two kinds
                // are always separated first. For example, an l in state 2 against an r in state 1
                // compares 100 with 0 and returns true. Within the same kind, BattleTime is
                // compared the opposite way for state 2/3 groups and for the rest. Equal times
                // fall back to comparing TerritoryId.
                groupList.QuikSort((l, r) =>
                {
                    int lOrder = 0;
                    int rOrder = 0;
                    if (l.GroupState == 2 || l.GroupState == 3)
                    {
                        lOrder = 100;
                    }
                    if (r.GroupState == 2 || r.GroupState == 3)
                    {
                        rOrder = 100;
                    }

                    if (lOrder != rOrder)
                    {
                        return lOrder > rOrder;
                    }
                    
                    if (lOrder == rOrder && lOrder == 100)
                    {
                        if (r.BattleTime == l.BattleTime)
                        {
                            return r.TerritoryId > l.TerritoryId;
                        }
                        return r.BattleTime > l.BattleTime;
                    }
                    else
                    {
                        if (r.BattleTime == l.BattleTime)
                        {
                            return r.TerritoryId > l.TerritoryId;
                        }

                        return r.BattleTime < l.BattleTime;
                    }
                });   
            }

            int index = 0;
            foreach (TBGroup t in groupList)
            {
                // Rows are filled in sorted order starting at index 0. UIBindingHelper.GetItem
                // supplies the row for each index, and SetUp binds it to the group id.
                UIBindingHelper.GetItem<WarScrollItem>(index++, ItemList).SetUp(t.Id);
            }
            // Removes at the same index each time, so the list shrinks until its count equals the
            // number of groups. This drops rows left from a longer earlier list.
            while (index < ItemList.Count)
            {
                ItemList.Remove(index);
            }

            ArrangeCnt = index;
            NoBattle = index == 0;
        }
        #endregion
    }
}
