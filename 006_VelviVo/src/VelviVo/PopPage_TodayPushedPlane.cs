/*
 * A popup for pushed planes with two tabs picked by ActiveIndex. Tab 1 lists every push-eligible
 * plane from config, sorted by category and push order, with an owned, openable or locked state
 * and the push rules text. Any other index lists the planes that were pushed and not yet bought. A
 * countdown text is refreshed once per second until the push period runs out, and profile updates
 * redraw the not-bought list. The page always opens on tab 1.
 */
using System.Collections.Generic;
using System.Linq;
using Dravinix;

namespace VelviVo
{
    public class PopPage_TodayPushedPlane : AbstractPage
    {
        private readonly UIBinding.Property<string> _privatePushPlaneTimeProperty = new UIBinding.Property<string>();
        /// <summary>
        /// Rows for the pushed but not bought planes, filled by DisplayItems.
        /// </summary>
        private readonly UIBinding.Collection<PushPlaneItem> _privateItemList = new UIBinding.Collection<PushPlaneItem>();
        private readonly UIBinding.Property<int> _privateActiveIndexProperty = new UIBinding.Property<int>();
        /// <summary>
        /// Rows for every push-eligible plane, filled by DisplayPushOpenItems in sorted order.
        /// </summary>
        private readonly UIBinding.Collection<PushablePlaneItem> _privatePushList = new UIBinding.Collection<PushablePlaneItem>();
        private readonly UIBinding.Collection<PushPlaneRuleItem> _privateRuleList = new UIBinding.Collection<PushPlaneRuleItem>();

        public string PushPlaneTime
        {
            get => _privatePushPlaneTimeProperty.GetValue();
            set => _privatePushPlaneTimeProperty.SetValue(value, false);
        }


        public UIBinding.Collection<PushPlaneItem> ItemList => _privateItemList;
        public int ActiveIndex
        {
            get => _privateActiveIndexProperty.GetValue();
            set => _privateActiveIndexProperty.SetValue(value, false);
        }


        public UIBinding.Collection<PushablePlaneItem> PushList => _privatePushList;
        public UIBinding.Collection<PushPlaneRuleItem> RuleList => _privateRuleList;

        public override void OnCreate()
        {

        }

        /// <summary>
        /// The repeat starts with zero delay, so the countdown text is filled at once rather than
        /// after the first second.
        /// </summary>
        public override void OnBringIn()
        {
            Messenger.AddListener("UserProfileUpdate", DisplayItems);
            InvokeRepeating(nameof(RefreshTimePerSec), 0f, 1f);

            OnTapPageBtn(1);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", DisplayItems);
        }

        /// <summary>
        /// Once the left time is zero or negative, the repeat stops and the text keeps its last
        /// value.
        /// </summary>
        void RefreshTimePerSec()
        {
            double leftTime = ProfileMgr.PushPlaneProfile.GetPushPlaneLeftTime();
            if (leftTime > 0)
            {
                PushPlaneTime = LanguageManager.GetValue("ExpireIn") +
                                TimeFormatter.FormatTime(leftTime, TimeFormatter.TimeUnitType.DayHourMinSec);

            }
            else
            {
                CancelInvoke(nameof(RefreshTimePerSec));
            }
        }

        /// <summary>
        /// One row per plane in list order; reused rows past the new count are removed.
        /// </summary>
        private void DisplayItems()
        {
            List<string> planes = ProfileMgr.PushPlaneProfile.GetPushedDontBuyedPlanes();
            var todayPushPlane = ProfileMgr.PushPlaneProfile.PushPlaneCode;

            int count = 0;
            for (int index = 0; index < planes.Count; index++)
            {
                var planeEtc = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planes[index]);
                PushPlaneItem item = UIBinding.UIBindingHelper.GetItem<PushPlaneItem>(count++, ItemList);
                item.SetUp(planeEtc);
            }

            PageHepler.RemoveMoreoutItem(count, ItemList);
        }

        private void DisplayPushOpenItems()
        {
            // Each line of the localized rule text becomes one rule row.
            string[] ruleStr = LanguageManager.GetValue("PlanePushRule_Des").Split("\n");
            for (var index = 0; index < ruleStr.Length; index++)
            {
                UIBinding.UIBindingHelper.GetItem<PushPlaneRuleItem>(index, RuleList).Text = ruleStr[index];
            }

            var planes = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPushPlaneList();
            planes = planes.OrderBy(SortPushPlane).ToList();
            var pushPlaneOpenableList = ProfileMgr.PushPlaneProfile.GetCanPushPlanes();
            for (var index = 0; index < planes.Count; index++)
            {
                var plane = planes[index];
                var tempItem = UIBinding.UIBindingHelper.GetItem<PushablePlaneItem>(index, PushList);
                var todayOwned = ProfileMgr.PlaneProfile.IsPlaneOwned(plane);
                var openable = pushPlaneOpenableList.Contains(plane) || ProfileMgr.GameEtcProfile.IsSelledPlane(plane);
                // State 2 means owned, 1 means openable (in the can-push list or already sold),
                // and 0 means neither. Ownership wins over openable. Only the final row gets the
                // last flag.
                tempItem.SetUp(plane, index == planes.Count - 1, todayOwned ? 2 : (openable ? 1 : 0));
            }
        }

        /// <summary>
        /// Sort key is category × 10000 + push order. Example: category 2 with order 5 gives 20005,
        /// which sorts before category 3 with order 1 (30001). Categories stay grouped only while
        /// push order is below 10000.
        /// </summary>
        private int SortPushPlane(string id)
        {
            PlaneEtcInfo etcInfo = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(id);
            return (int)etcInfo.Category * 10000 + etcInfo.PushOrd;
        }

        /// <summary>
        /// param[0] must be a boxed int; only 1 selects the pushable tab, and any other value shows
        /// the not-bought list.
        /// </summary>
        private void OnTapPageBtn(params object[] param)
        {
            ActiveIndex = (int) param[0];
            if (ActiveIndex == 1)
            {
                DisplayPushOpenItems();
                GA.GameAnalysis.GA_OpenPushPlanePage();
            }
            else
            {
                DisplayItems();
            }
        }

    }


    /// <summary>
    /// One row of the pushable-plane tab, filled entirely by SetUp from the plane's config entry
    /// plus the state and last flag passed in.
    /// </summary>
    public class PushablePlaneItem : UIBinding.ItemContext
    {
        private readonly UIBinding.Property<string> _privateCatProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privatePlaneProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateConditionProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privatePriceIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<int> _privatePriceProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<string> _privateScaleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<int> _privateStateProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<bool> _privateLastProperty = new UIBinding.Property<bool>();

        public string Cat
        {
            get => _privateCatProperty.GetValue();
            set => _privateCatProperty.SetValue(value, false);
        }


        public string Plane
        {
            get => _privatePlaneProperty.GetValue();
            set => _privatePlaneProperty.SetValue(value, false);
        }


        public string Name
        {
            get => _privateNameProperty.GetValue();
            set => _privateNameProperty.SetValue(value, false);
        }


        public string Condition
        {
            get => _privateConditionProperty.GetValue();
            set => _privateConditionProperty.SetValue(value, false);
        }


        public string PriceIcon
        {
            get => _privatePriceIconProperty.GetValue();
            set => _privatePriceIconProperty.SetValue(value, false);
        }


        public int Price
        {
            get => _privatePriceProperty.GetValue();
            set => _privatePriceProperty.SetValue(value, false);
        }


        public string Scale
        {
            get => _privateScaleProperty.GetValue();
            set => _privateScaleProperty.SetValue(value, false);
        }


        public int State
        {
            get => _privateStateProperty.GetValue();
            set => _privateStateProperty.SetValue(value, false);
        }


        public bool Last
        {
            get => _privateLastProperty.GetValue();
            set => _privateLastProperty.SetValue(value, false);
        }
        /// <summary>
        /// The price icon and amount come from the plane's config price, not from the player's
        /// resources.
        /// </summary>
        public void SetUp(string planeCode, bool last, int state)
        {
            PlaneEtcInfo etcInfo = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);
            Cat = "Sp_" + etcInfo.Category;
            Plane = etcInfo.ID;
            Name = LocalizeUtils.GetPlaneFullName(planeCode);

            SetPlaneLockCondition(etcInfo);

            var price = etcInfo.Price;
            PriceIcon = UIDataUtils.GetCostSprite(price.CostType);
            Price = price.CostValue;

            Scale = LanguageManager.GetValue(etcInfo.Scale.ToString());
            State = state;
            Last = last;
        }

        /// <summary>
        /// Each unlock type picks its own localized text key. The boss type shows the boss's
        /// display level looked up from UnlockArg rather than the raw argument. An unlock type not
        /// listed leaves Condition as it was.
        /// </summary>
        private void SetPlaneLockCondition(PlaneEtcInfo etcInfo)
        {
            switch (etcInfo.UnlockType)
            {
                case PlaneUnlockType.Lev:
                    Condition = LanguageManager.GetValue("LevelLock", etcInfo.UnlockArg);
                    break;
                case PlaneUnlockType.Achievement:
                    Condition = LanguageManager.GetValue("AchievementLock", etcInfo.UnlockArg);
                    break;
                case PlaneUnlockType.Boss:
                    Map_BossData bossData = CfgDataCollection.GetMapBossDataMgr().GetBossData(etcInfo.UnlockArg);
                    Condition = LanguageManager.GetValue("DefeatBossLock", bossData.displayLev);
                    break;
                case PlaneUnlockType.Medal:
                    Condition = LanguageManager.GetValue("MedalLock", etcInfo.UnlockArg);
                    break;
                case PlaneUnlockType.TopMedalA:
                    Condition = LanguageManager.GetValue("MedalALock", etcInfo.UnlockArg);
                    break;
                case PlaneUnlockType.TopMedalB:
                    Condition = LanguageManager.GetValue("MedalBLock", etcInfo.UnlockArg);
                    break;
                case PlaneUnlockType.TopMedalC:
                    Condition = LanguageManager.GetValue("MedalCLock", etcInfo.UnlockArg);
                    break;
                case PlaneUnlockType.TopMedalS:
                    Condition = LanguageManager.GetValue("MedalSLock", etcInfo.UnlockArg);
                    break;

            }
        }
    }

    /// <summary>
    /// One line of the push rules text in the rules list.
    /// </summary>
    public class PushPlaneRuleItem : UIBinding.ItemContext
    {
        private readonly UIBinding.Property<string> _privateTextProperty = new UIBinding.Property<string>();

        public string Text
        {
            get => _privateTextProperty.GetValue();
            set => _privateTextProperty.SetValue(value, false);
        }
    }
}
