/*
 * Shows the weekly territory-reward page. DisplayReward lists each territory owned by the user's
 * team, in the same level-then-id order as the city page, as a TerritoryRewardItem row with its
 * parsed rewards, received seal and claim state, and it sets the owned/max label. It runs on
 * bring-in, on each "UserProfileUpdate" message, and when the once-a-second timer sees reward
 * production turn on. Tapping a row sends a claim for its bound region. OnBringIn starts the timer
 * and the listener, and OnDismiss stops both, so the two must stay paired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UIBinding;

namespace VelviVo
{
    public class TerritoryRewardItem : ItemContext
    {
        /// <summary>
        /// Written only by BindTerritory and read by OnTapBtn; it stays 0 until the row is bound.
        /// </summary>
        int _regionId;

        public UIBinding.Collection<OutputItem> ItemList => _privateItemList;
        public String ReceiveIcon
        {
            get { return _privateReceiveIconProperty.GetValue(); }
            set { _privateReceiveIconProperty.SetValue(value); }
        }
        public bool IsReceived
        {
            get { return _privateIsReceivedProperty.GetValue(); }
            set { _privateIsReceivedProperty.SetValue(value); }
        }
        public bool CanReceive
        {
            get { return _privateCanReceiveProperty.GetValue(); }
            set { _privateCanReceiveProperty.SetValue(value); }
        }
        public String TerritoryIcon
        {
            get { return _privateTerritoryIconProperty.GetValue(); }
            set { _privateTerritoryIconProperty.SetValue(value); }
        }
        public String TerritoryName
        {
            get { return _privateTerritoryNameProperty.GetValue(); }
            set { _privateTerritoryNameProperty.SetValue(value); }
        }
        public String TerritotyLevel
        {
            get { return _privateTerritotyLevelProperty.GetValue(); }
            set { _privateTerritotyLevelProperty.SetValue(value); }
        }
        public bool PlayAnim
        {
            get { return _privatePlayAnimProperty.GetValue(); }
            set { _privatePlayAnimProperty.SetValue(value); }
        }

        /// <summary>
        /// DisplayReward calls this on every pass, so a row reused at the same index claims for the
        /// region it now shows.
        /// </summary>
        public void BindTerritory(int regionId)

        {
            _regionId = regionId;
        }

        /// <summary>
        /// The claim request is sent only while CanReceive is true; otherwise the player gets the
        /// "NextRewardNotYet" tip.
        /// </summary>
        public void OnTapBtn()
        {
            if (CanReceive)
            {
                Dravinix.ProfileMgr.TerritoryProfile.ReceiveTerritoryReward(_regionId).OnRequestSuccess(t =>
                {
                    // Only the animation flag changes here; CanReceive and IsReceived keep their
                    // values until DisplayReward runs again.
                    PlayAnim = true;
                    // The team page's flag is updated only when that page is active, set from
                    // whether any claimable reward is left.
                    if (PageMgr.IsPageActive(nameof(Social_Team)))
                        (PageMgr.GetExistedPage(nameof(Social_Team)) as Social_Team).HasTerritoryReward = Dravinix.ProfileMgr.TerritoryProfile.GetCanReceiveReward() > 0;
                });
            }
            else
            {
                Dravinix.MonoSingletonAC<TipsMgr>.Inst.Create("NextRewardNotYet");
            }
        }

        readonly UIBinding.Collection<OutputItem> _privateItemList = new UIBinding.Collection<OutputItem>();
        readonly UIBinding.Property<String> _privateReceiveIconProperty = new UIBinding.Property<String>();
        readonly UIBinding.BoolProperty _privateIsReceivedProperty = new UIBinding.BoolProperty();
        readonly UIBinding.BoolProperty _privateCanReceiveProperty = new UIBinding.BoolProperty();
        readonly UIBinding.Property<String> _privateTerritoryIconProperty = new UIBinding.Property<String>();
        readonly UIBinding.Property<String> _privateTerritoryNameProperty = new UIBinding.Property<String>();
        readonly UIBinding.Property<String> _privateTerritotyLevelProperty = new UIBinding.Property<String>();
        readonly UIBinding.BoolProperty _privatePlayAnimProperty = new UIBinding.BoolProperty();
    }

    public class PopPage_TerritoryReward : AbstractPage
    {
     

        /// <summary>
        /// Holds three states: -1 means not yet checked, 0 means not produced and 1 means produced.
        /// Only a change from 0 to 1 makes RefreshTimePerSec redraw, so after the -1 reset the
        /// first tick never triggers a redraw.
        /// </summary>
        int _isRewardProducedThisWeek = -1;

        public UIBinding.Collection<TerritoryRewardItem> ItemList => _privateItemList;
        public String TimeTips
        {
            get { return _privateTimeTipsProperty.GetValue(); }
            set { _privateTimeTipsProperty.SetValue(value); }
        }
        public String Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }
        public bool HasRwd
        {
            get { return _privateHasRwdProperty.GetValue(); }
            set { _privateHasRwdProperty.SetValue(value); }
        }
        public String NoItemTip
        {
            get { return _privateNoItemTipProperty.GetValue(); }
            set { _privateNoItemTipProperty.SetValue(value); }
        }
        public String TerritoryAmount
        {
            get { return _privateTerritoryAmountProperty.GetValue(); }
            set { _privateTerritoryAmountProperty.SetValue(value); }
        }
        public bool HexagonBG
        {
            get { return _privateHexagonBGProperty.GetValue(); }
            set { _privateHexagonBGProperty.SetValue(value); }
        }

        readonly UIBinding.Collection<TerritoryRewardItem> _privateItemList = new UIBinding.Collection<TerritoryRewardItem>();
        readonly UIBinding.Property<String> _privateTimeTipsProperty = new UIBinding.Property<String>();
        readonly UIBinding.Property<String> _privateTitleProperty = new UIBinding.Property<String>();
        readonly UIBinding.BoolProperty _privateHasRwdProperty = new UIBinding.BoolProperty();
        readonly UIBinding.Property<String> _privateNoItemTipProperty = new UIBinding.Property<String>();
        readonly UIBinding.Property<String> _privateTerritoryAmountProperty = new UIBinding.Property<String>();
        readonly UIBinding.BoolProperty _privateHexagonBGProperty = new UIBinding.BoolProperty();
        public override void OnCreate()
        {
            HexagonBG = true;
            // The localized title is passed through ToTitleUpper once at creation; it does not
            // change with language later.
            Title = Dravinix.LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("EmpireWarReward"));
            NoItemTip = LanguageManager.GetValue("LegionHasNoTerritory");
        }

        public override void OnBringIn()
        {
            // The state is reset before drawing, so a production change seen while the page was
            // hidden is covered by this fresh DisplayReward rather than by the timer.
            _isRewardProducedThisWeek = -1;
            DisplayReward();
            // The method is started by name with no delay and a 1-second repeat, so the countdown
            // shows at once. The name string and CancelInvoke must match the method name.
            InvokeRepeating("RefreshTimePerSec", 0, 1);
            Messenger.AddListener("UserProfileUpdate", OnUserProfileUpdate);
        }

        public override void OnDismiss(bool destroyed)
        {
            // Stops the timer and the listener that OnBringIn started, so a dismissed page does no
            // more refreshes.
            CancelInvoke("RefreshTimePerSec");
            Messenger.RemoveListener("UserProfileUpdate", OnUserProfileUpdate);
        }

        void DisplayReward()
        {
            // Without a team, the page only clears HasRwd and returns, so existing rows and
            // TerritoryAmount are left as they were.
            if (Dravinix.UserProfile.Inst.InTeam == false)
            {
                HasRwd = false;
                return;
            }
            int teamId = Dravinix.UserProfile.Inst.TeamId;

            int itemCount = 0;
            var allId = Dravinix.CfgDataCollection.GetTerritoryCfgData().GetAllTerritoryId();
            Dravinix.ProfileMgr.TerritoryProfile.IsRewardProducedThisWeek(out var timecountDown);
            var boundTime = Dravinix.ProfileMgr.TerritoryProfile.GetThisWeekIssueRwdTimestamp();
            // The current week's sequence number, compared below against each region's last
            // received sequence.
            int thisWeekSeq = Dravinix.ProfileMgr.TerritoryProfile.GetThisWeekBidSeq();
            int lastWeekSeq = Dravinix.ProfileMgr.TerritoryProfile.GetLastWeekBidSeq();
            double joinTime = Dravinix.ProfileMgr.TeamProfile.Myself.RealyJoinTeamTime;

            int OwnTerritoryCount = Dravinix.ProfileMgr.TerritoryProfile.OwnTerritoryCount((int) teamId);
            int MaxTerritoryCount = Dravinix.CfgDataCollection.GetMiscCfgData().HoldMaxTerritoryCnt;
            // For example, 3 owned with a cap of 5 shows "3/5".
            TerritoryAmount = OwnTerritoryCount +"/"+ MaxTerritoryCount;
            // Only whether a region id is a key in this lookup matters; the value read out of it
            // is not used.
            var record = Dravinix.ProfileMgr.TerritoryProfile.CanReceivedRwdRegion();

            foreach (var regionId in allId.OrderByDescending(x => GetTerritoryLevel(x)).ThenBy(x => x))
            {
                var regionData = Dravinix.ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(regionId);
                if (regionData != null)
                {
                    var cfg = Dravinix.CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(regionId);
                    // Regions without config or owned by another team add no row, so itemCount
                    // counts only the rows shown.
                    if (cfg != null && regionData.owner == teamId)
                    {
                        var item = itemCount.GetItem<TerritoryRewardItem>(ItemList);
                        item.BindTerritory(regionId);
                        int rewardCount = 0;
                        // rewardCount only grows here; the item's extra old reward entries are
                        // trimmed after the loop, so a reused row drops any stale tail.
                        foreach (var output in Dravinix.CfgDataUtils.ParseRewardList(cfg.rwd))
                        {
                            var rewardItem = rewardCount.GetItem<OutputItem>(item.ItemList);
                            rewardItem.rewardItem = output;
                            rewardItem.Icon = Dravinix.UIDataUtils.GetRewardIcon(output);
                            rewardItem.Amount = output.amount;
                            rewardItem.direction = BubbleDirection.Left;
                            rewardCount++;
                        }
                        while (rewardCount < item.ItemList.Count)
                        {
                            // For example, 4 old entries and 2 new ones remove index 2 twice,
                            // leaving 2.
                            item.ItemList.Remove(rewardCount);
                        }

                        var receiveSequence = Dravinix.ProfileMgr.GameEtcProfile.GetReceivedTerritoryRewardSeq(regionId);
                        // The seal icon name ends in CN when the language is Chinese and EN
                        // otherwise.
                        item.ReceiveIcon = "Join_War_Seal_Received_" + (LanguageManager.IsChinese() ? "CN" : "EN");
                        // Received means the stored sequence has reached this week's; for example,
                        // stored 12 against week 12 is true, and 11 is false.
                        item.IsReceived = receiveSequence >= thisWeekSeq;

                        // Claimable only when the region appears in the claimable lookup,
                        // independent of IsReceived.
                        item.CanReceive = record.TryGetValue(regionId, out int v);
                        item.TerritoryName = Dravinix.LocalizeUtils.GetTerritoryRegionName(cfg.id);
                        item.TerritotyLevel = Dravinix.UIDataUtils.FormatRegionDeepClr(cfg.level, Dravinix.LocalizeUtils.GetTerritoryRegionLev(cfg.level));
                        item.TerritoryIcon = Dravinix.UIDataUtils.GetCityIcon(cfg.level);
                        itemCount++;
                    }
                }
            }

            // Set from the number of rows filled, before surplus rows are removed.
            HasRwd = itemCount > 0;
            // Same index trim as the reward rows: rows past itemCount are removed one index at a
            // time.
            while (itemCount < ItemList.Count)
            {
                ItemList.Remove(itemCount);
            }


        }

        /// <summary>
        /// A missing config gives level 0, so that id sorts after every configured territory.
        /// </summary>
        int GetTerritoryLevel(int regionId)
        {
            var cfg = Dravinix.CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(regionId);
            if (cfg != null)
                return cfg.level;
            return 0;
        }

        /// <summary>
        /// Refreshes the countdown text every second and redraws rewards once when production turns
        /// on. For example, 0 then true redraws, while -1 then true only records 1.
        /// </summary>
        void RefreshTimePerSec()
        {
            var currentWeek = Dravinix.ProfileMgr.TerritoryProfile.IsRewardProducedThisWeek(out var timecountDown);

            if (_isRewardProducedThisWeek == 0 && currentWeek)
            {
                DisplayReward();
            }

            _isRewardProducedThisWeek = currentWeek ? 1 : 0;
            // The countdown is reformatted on every tick as HHMMSS with a fixed colour string.
            TimeTips = Dravinix.TimeFormatter.FormatTimeByColor(timecountDown, Dravinix.TimeFormatter.TimeUnitType.HHMMSS, "#00328CAA");
        }

        /// <summary>
        /// Any user-profile message rebuilds the whole list, including the claim state after a
        /// successful request.
        /// </summary>
        private void OnUserProfileUpdate()
        {
            DisplayReward();
        }

        public void OnTapToMap()
        {
            // While the player is in a group, entering the map is refused and a white tip is shown
            // instead.
            if (Dravinix.MonoSingleton<Dravinix.Realtime.GroupMgr>.Inst.CurrentGroup != null)
            {
                Dravinix.MonoSingletonAC<TipsMgr>.Inst.Create("JoinEmpireWarFailedTip", UnityEngine.Color.white);
                return;
            }
            Dravinix.MapMgr.EnterMap();
           
        }



    }
}
