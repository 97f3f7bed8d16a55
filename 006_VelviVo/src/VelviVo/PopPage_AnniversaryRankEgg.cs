/*
 * Runs the pop-up for buying a reward box or egg in one of three timed activities: Anniversary8,
 * EggPlane or ThemedEvent. OnBringIn reads the tab index and activity type from the page
 * parameters and fills the title, icons, price, score and reward cells from that activity's
 * config. It then calls Refresh and starts a once-per-second end-time check. Refresh reruns on
 * each "UserProfileUpdate" message and recomputes the open count, affordability and sold-out
 * state. OnTapBuy charges diamonds through PurchaseWorkflow and records the purchase in the
 * matching profile, and OnDismiss removes the listener and cancels the timer.
 */
using System;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class PopPage_AnniversaryRankEgg : AbstractPage
    {
        public  string Title {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        private readonly Property<string> _privateTitleProperty = new();

        public Collection<AnniversaryRankEggItem> ItemList { get; } = new Collection<AnniversaryRankEggItem>();

        public bool IsEnough
        {
            get => _privateIsEnoughProperty.GetValue();
            set => _privateIsEnoughProperty.SetValue(value);
        }
         private readonly BoolProperty _privateIsEnoughProperty = new BoolProperty();
         
        public string OpenCount {
            get => _privateOpenCountProperty.GetValue();
            set => _privateOpenCountProperty.SetValue(value);
        }

        private readonly Property<string> _privateOpenCountProperty = new();

        public int Score {
            get => _privateScoreProperty.GetValue();
            set => _privateScoreProperty.SetValue(value);
        }

        private readonly IntProperty _privateScoreProperty = new();

        public int Price {
            get => _privatePriceProperty.GetValue();
            set => _privatePriceProperty.SetValue(value);
        }

        private readonly IntProperty _privatePriceProperty = new();

        /// <summary>
        /// Index into the Anniversary8 activity list, taken from the "TabIndex" parameter. Only the
        /// Anniversary8 paths use it: for the end time, the open count and the purchase.
        /// </summary>
        private int ActIndex { get; set; }

        /// <summary>
        /// Deadline checked every second by RefreshTime. It is set only on a fresh bring-in, from
        /// the chosen activity's config.
        /// </summary>
        private DateTime EndTime { get; set; }

        /// <summary>
        /// Chooses which config and profile each method reads. It falls back to Anniversary8 when
        /// the parameter is absent.
        /// </summary>
        private ActivityType ActivityType { get; set; }
        public  string IconScore {
            get => _privateIconScoreProperty.GetValue();
            set => _privateIconScoreProperty.SetValue(value);
        }

        private readonly Property<string> _privateIconScoreProperty = new ();
        
        public  string IconChest {
            get => _privateIconChestProperty.GetValue();
            set => _privateIconChestProperty.SetValue(value);
        }

        private readonly Property<string> _privateIconChestProperty = new ();

        public bool IsSoldOut
        {
            get => _privateIsSoldOutProperty.GetValue();
            set => _privateIsSoldOutProperty.SetValue(value);
        }
    
        private readonly BoolProperty _privateIsSoldOutProperty = new BoolProperty();
        
        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            // The listener is added on every bring-in, including returns, and OnDismiss removes it
            // each time, so the two stay paired.
            Messenger.AddListener("UserProfileUpdate", Refresh);
            // When returning to this page, the parameters are not read again. ActIndex,
            // ActivityType, EndTime and the cell list keep their previous values, and only Refresh
            // and the timer restart.
            if (!IsReturning)
            {
                ActIndex = Param.TryPopGet("TabIndex", 0);
                ActivityType = Param.TryPopGet("activityType", ActivityType.Anniversary8);
                
                switch (ActivityType)
                {
                    case ActivityType.Anniversary8:
                    {
                        IconChest = "8th_Challenge_Chest_02";
                        // EndTime comes from the ActList entry at ActIndex, so the tab index must
                        // fall within that list.
                        EndTime = CfgDataCollection.GetAnniversaryRankCfgData().ActList[ActIndex].EndTime;
                        IconScore = UIDataUtils.GetRewardIcon("ARMedal");
                        Title = LanguageManager.GetValue("PurchaseAnniversaryBonus").ToTitleUpper();
                        var config = CfgDataCollection.GetAnniversaryRankCfgData();
                        Price = config.BoxPrice.CostValue;
                        Score = config.BoxScore;

                        var rewards = CfgDataCollection.GetAnniversaryRankCfgData().BoxRewards;
                        // Each reward fills the cell at the same index. RemoveMoreoutItem(i) then
                        // trims the cells past the count filled; for example, 4 rewards after an
                        // earlier 6 leave 4 cells.
                        int i = 0;
                        foreach (var reveward in rewards)
                        {
                            var item = reveward.Item1;
                            var cell = ItemList.GetItem(i);
                            cell.Amount = item.amount;
                            cell.ResName = item.GetRewardResName();
                            cell.IconRes = UIDataUtils.GetRewardIcon(item);
                            i++;
                        }
                        ItemList.RemoveMoreoutItem(i);
                        break;
                    }
                    case ActivityType.EggPlane:
                    {
                        // GetActiveConfig is used here without a null check, so this branch
                        // expects an active EggPlane config when the page opens.
                        var config = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();

                        // Both the chest icon name and the title key are built from the config's
                        // ImgPrefix. For example, a prefix P gives "P_Battle_Chest_02" and the key
                        // "OpenPGift".
                        IconChest = $"{config.ImgPrefix}_Battle_Chest_02";
                        EndTime = config.EndTime;
                        IconScore = UIDataUtils.GetRewardIcon(config.CoinResId);
                        Title = LanguageManager.GetValue("Open" + config.ImgPrefix + "Gift").ToTitleUpper();
                        Price = config.BoxPrice;
                        Score = config.BoxScore;
                        var rewards = config.BoxRewards;
                        var i = 0;
                        foreach (var reveward in rewards)
                        {
                            var item = reveward.Item1;
                            var cell = ItemList.GetItem(i);
                            cell.Amount = item.amount;
                            cell.ResName = item.GetRewardResName();
                            cell.IconRes = UIDataUtils.GetRewardIcon(item);
                            i++;
                        }
                        ItemList.RemoveMoreoutItem(i);
                        break;
                    }
                    case ActivityType.ThemedEvent:
                    {
                        var config = CfgDataCollection.GetThemedEventCfgData().GetActivePeriod();

                        IconChest = "NewVersion_Activity_Battle_Chest_02";
                        EndTime = config.endTime;
                        IconScore = UIDataUtils.GetRewardIcon(config.MedalResId);
                        Title = LanguageManager.GetValue("OpenNewVersionGift").ToTitleUpper();
                        Price = config.EggPrice;
                        Score = config.EggScore;

                        // Cells are reused by position; the trim below drops cells past the egg
                        // count.
                        var rewards = config.Eggs;

                        int i = 0;
                        foreach (var eggData in rewards)
                        {
                            // i is incremented inside the GetItem call, so after the loop it
                            // equals the number of eggs.
                            var cell = ItemList.GetItem(i++);
                            
                            cell.Amount = eggData.Reward.amount;
                            cell.ResName = eggData.Reward.GetRewardResName();
                            cell.IconRes = UIDataUtils.GetRewardIcon(eggData.Reward);
                        }
                        ItemList.RemoveMoreoutItem(i);

                        break;
                    }
                }
            }
            // Refresh runs before the timer starts, so the counts are filled before the first time
            // check. RefreshTime is invoked by name at once and then every second until
            // CancelInvoke.
            Refresh();
            InvokeRepeating("RefreshTime", 0, 1);
        }
        
        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            // Stops the repeating RefreshTime so it no longer fires after the page is dismissed.
            CancelInvoke();
        }

        /// <summary>
        /// Recomputes the shown open count, affordability and sold-out flag from the current
        /// profile. OpenCount is capped by Mathf.Min, so a limit of 5 with 7 opened shows "5/5".
        /// IsSoldOut turns true once the count reaches the limit. For EggPlane and ThemedEvent, a
        /// missing active config returns early and leaves the previous values in place.
        /// </summary>
        private void Refresh()
        {
            switch (ActivityType)
            {
                case ActivityType.Anniversary8:
                    var boxLimit = CfgDataCollection.GetAnniversaryRankCfgData().BoxLimit;
                    var boxCount = ProfileMgr.AnniversaryRankProfile.GetBoxOpenCount(ActIndex);
                    OpenCount = $"{Mathf.Min(boxLimit, boxCount)}/{boxLimit}";
                    // Anniversary8 checks affordability against the configured BoxPrice cost,
                    // while the other two activities build a diamond cost from their price.
                    IsEnough = ResHelper.IsResEnough(CfgDataCollection.GetAnniversaryRankCfgData().BoxPrice);
                    IsSoldOut = boxCount >= boxLimit;
                    break;
                case ActivityType.EggPlane:
                    var p = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                    if (p == null)
                        return;
                    var rpBoxLimit = p.BoxLimit;
                    var rpBoxCount = ProfileMgr.EggPlaneProfile.GetBoxOpenCount();
                    OpenCount = $"{Mathf.Min(rpBoxLimit, rpBoxCount)}/{rpBoxLimit}";
                    IsEnough = ResHelper.IsResEnough(new ResCost("diamond", p.BoxPrice));
                    IsSoldOut = rpBoxCount >= rpBoxLimit;
                    break;
                case ActivityType.ThemedEvent:
                    var provider = CfgDataCollection.GetThemedEventCfgData().GetActivePeriod();
            
                    if (provider == null)
                        return;

                    var boxLim = provider.EggLimit;
                    var boxCoun = ProfileMgr.ThemedEventProfile.EggBuyCnt;
                    OpenCount = $"{Mathf.Min(boxLim, boxCoun)}/{boxLim}";
                    IsEnough = ResHelper.IsResEnough(new ResCost("diamond", provider.EggPrice));
                    IsSoldOut = boxCoun >= boxLim;
                    break;
            }
        }

        /// <summary>
        /// When sold out, it only shows a tip: "SoldOut" for EggPlane and "PurchaseLimitReachedTip"
        /// otherwise. Otherwise it asks PurchaseWorkflow to charge Price in diamonds, and the
        /// success callback records the purchase in the activity's profile. ActivityType and
        /// ActIndex are read when the callback runs, not at the time of the tap.
        /// </summary>
        public void OnTapBuy()
        {
            if (IsSoldOut)
            {
                if (ActivityType == ActivityType.EggPlane)
                {
                    TipsMgr.Inst.Create("SoldOut");
                }
                else
                {
                    TipsMgr.Inst.Create("PurchaseLimitReachedTip");
                }
                
                return;
            }
            
            PurchaseWorkflow.Inst.StartPurchase(
                new ResCost("diamond", Price),
                () =>
                {
                    switch (ActivityType)
                    {
                        case ActivityType.Anniversary8:
                            ProfileMgr.AnniversaryRankProfile.BuyScoreBox(ActIndex);
                            break;
                        case ActivityType.EggPlane:
                            ProfileMgr.EggPlaneProfile.BuyScoreBox();
                            break;
                        case ActivityType.ThemedEvent:
                            // ThemedEvent passes the price to its profile; the Anniversary8
                            // profile takes the tab index and the EggPlane profile takes nothing.
                            ProfileMgr.ThemedEventProfile.BuyEgg(Price);
                            break;
                    }
                });
        }
        
        /// <summary>
        /// Shows a bubble for one unit of the activity's score currency, built as "resId:1".
        /// Anniversary8 has no branch, so tapping the score does nothing there.
        /// </summary>
        public void OnTapScore()
        {
            if (ActivityType == ActivityType.EggPlane)
            {
                var rp = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                ActivityManager.Inst.ShowOARewardBubble(new RewardContentItem(rp.CoinResId + ":1"), BubbleDirection.Down);
            }
            else if (ActivityType == ActivityType.ThemedEvent)
            {
                var provider = CfgDataCollection.GetThemedEventCfgData().GetActivePeriod();
                
                if (provider != null)
                    ActivityManager.Inst.ShowOARewardBubble(new RewardContentItem(provider.MedalResId + ":1"), BubbleDirection.Down);
            }
        }
        
        /// <summary>
        /// Once server time passes EndTime, it shows the "CantBuyOutFestival" tip and hides all pop
        /// pages. It keeps firing each second until the page's dismissal cancels it.
        /// </summary>
        private void RefreshTime()
        {
            if (TimeManager.Inst.ServerNowTime > EndTime)
            {
                TipsMgr.Inst.Create("CantBuyOutFestival");
                PageMgr.HideAllPopPage(false);
            }
        }
    }

}
