/*
 * Pop-up that lists the gifts of a time-limited activity, with a free gift in the first row and
 * paid products after it, and closes once the activity ends. OnBringIn reads the tab and activity
 * type from the page parameters and fills the list. It also subscribes to profile updates so that
 * purchases refresh the counts, and it starts a once-per-second end-time check; OnDismiss undoes
 * both. RefreshItemList picks the config by ActivityType and sets EndTime, which RefreshTime
 * compares against server time.
 */
using System;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class PopPage_AnniversaryRankGift: AbstractPage
    {
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }
        public string Tip
        {
            get { return _privateTipProperty.GetValue(); }
            set { _privateTipProperty.SetValue(value); }
        }
        
        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("SprintGiftTitle"));
        }
        
        public override void OnBringIn()
        {
            Messenger.AddListener("UserProfileUpdate", RefreshItemList);
            // TryPopGet falls back to tab 0 and the Anniversary8 activity when the caller passes
            // nothing.
            TabIndex = Param.TryPopGet("TabIndex", 0);
            ActivityType = Param.TryPopGet("activityType", ActivityType.Anniversary8);
            RefreshItemList();
            // Starts at once and repeats every second, so an activity that has already ended
            // closes on the first tick.
            InvokeRepeating("RefreshTime", 0, 1);
        }
        
        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            // Stops the timer and unsubscribes, mirroring what OnBringIn started.
            CancelInvoke("RefreshTime");
            Messenger.RemoveListener("UserProfileUpdate", RefreshItemList);
        }
        
        private void RefreshItemList()
        {
            // Every branch treats index 0 as the free gift and later indices as paid products.
            // Each sets BuyCount and ActivityType before calling SetFreeGift or SetGift, and trims
            // surplus rows afterwards.
            switch (ActivityType)
            {
                case ActivityType.Anniversary8:
                {
                    var cfg = CfgDataCollection.GetAnniversaryRankCfgData();
                    // EndTime comes from the selected tab's entry, so TabIndex must be a valid
                    // index into ActList.
                    EndTime = cfg.ActList[TabIndex].EndTime;
                    var iapIds = cfg.IAP;
                    for (var i = 0; i < iapIds.Count; i++)
                    {
                        var item = ItemList.GetOrAddItem(i);
                        item.BuyCount = ProfileMgr.AnniversaryRankProfile.GetGiftBuyCount(TabIndex, i);
                        item.ActivityType = ActivityType;
                        // For Anniversary8, the free gift's rewards come from cfg.FreeGift, so
                        // iapIds[0] itself is never looked up.
                        if (i == 0)
                        {
                            item.SetFreeGift(TabIndex, cfg.FreeGift);                            
                        }
                        else
                        {
                            item.SetGift(TabIndex, CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(iapIds[i]));
                        }
                    }
                    // If the list shrank, for example from 5 rows to 3, rows 3 and 4 are removed.
                    PageHepler.RemoveMoreoutItem(iapIds.Count, ItemList);

                    break;
                }
                case ActivityType.EggPlane:
                {
                    var cfg = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                    EndTime = cfg.EndTime;
                    var iapIds = cfg.GiftList;
                    for (int i = 0; i < iapIds.Count; i++)
                    {
                        var item = ItemList.GetOrAddItem(i);
                        var iap = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(iapIds[i]);
                        item.BuyCount = ProfileMgr.EggPlaneProfile.GetGiftBuyCount(i);
                        item.ActivityType = ActivityType;
                        if (i == 0)
                        {
                            // Here the free gift reuses the reward list of the product at index 0
                            // instead of a separate config entry.
                            item.SetFreeGift(TabIndex, iap.Res);                            
                        }
                        else
                        {
                            item.SetGift(TabIndex, iap);
                        }
                    }
                    PageHepler.RemoveMoreoutItem(iapIds.Count, ItemList);
                    Tip = LanguageManager.GetValue("SprintGiftDes");
                    break;
                }
                case ActivityType.ThemedEvent:
                {
                    var period = CfgDataCollection.GetThemedEventCfgData().GetActivePeriod();
                    // With no active period, the method returns before touching EndTime, the rows
                    // or Tip.
                    if (period == null)
                        return;
                    EndTime = period.endTime;
                    var iapIds = period.Gifts;
                    for (int i = 0; i < iapIds.Count; i++)
                    {
                        var item = ItemList.GetOrAddItem(i);
                        var iap = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(iapIds[i]);
                        item.BuyCount = ProfileMgr.ThemedEventProfile.GetGiftBuyCount(i);
                        item.ActivityType = ActivityType;
                        if (i == 0)
                        {
                            item.SetFreeGift(TabIndex, iap.Res);
                        }
                        else
                        {
                            item.SetGift(TabIndex, iap);
                        }
                    }
                    PageHepler.RemoveMoreoutItem(iapIds.Count, ItemList);
                    Tip = LanguageManager.GetValue("NewVersionGiftDes");
                    break;
                }
                // No rows, Tip or EndTime are set for this type.
                case ActivityType.NewPlaneLottery:
                    break;
            }
        }

        private void RefreshTime()
        {
            // Once server time passes EndTime, a tip is shown and every pop page is hidden, not
            // just this one.
            if (MonoSingleton<TimeManager>.Inst.ServerNowTime > EndTime)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("CantBuyOutFestival");
                PageMgr.HideAllPopPage();
            }
        }

        #region binding
        public UIBinding.Collection<AnniversaryRankGiftItem> ItemList { get; } = 
            new UIBinding.Collection<AnniversaryRankGiftItem>();

        private readonly UIBinding.Property<string>        _privateTitleProperty = 
            new UIBinding.Property<string>();
        private readonly UIBinding.Property<string>        _privateTipProperty = 
            new UIBinding.Property<string>();
        /// <summary>
        /// Read from the page parameters, passed to every row, and used to pick the Anniversary8
        /// config entry and buy counts.
        /// </summary>
        private int TabIndex { get; set; }
        private DateTime EndTime { get; set; }
        private ActivityType ActivityType { get; set; }    
        #endregion
    }
}
