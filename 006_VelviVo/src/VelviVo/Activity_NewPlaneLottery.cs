/*
 * Shows the newbie plane selection page: one card per plane listed in the NewbieOptionalPlane
 * config, a countdown and price for the newbie optional gift, and a buy button. Refresh builds the
 * cards from profile and config data and runs again on every UserProfileUpdate message, while
 * RefreshPerSec updates the countdown and buy flag once a second. Each card's RewardState decides
 * what its receive button does: state 1 opens a confirm dialog and sends the selection request,
 * and every other state only shows a tip. OnBringIn must load the tip list before the first card
 * is clicked, because selecting a card reads its tip by list position.
 */
using System;
using System.Collections.Generic;
using UIBinding;
using Dravinix;
using System.Linq;
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using DG.Tweening;

namespace VelviVo
{
    /// <summary>
    /// Bindable model for one plane card; the view binds to its properties and calls OnTapInfo and
    /// OnTapReceive, and OnTapReceive hands the card to the page through onTapReceive.
    /// </summary>
    public class NewbiePlaneSelectItem : ItemContext
    {
        private readonly Property<string> _privatePlaneIconProperty = new Property<string>();
        public string PlaneIcon
        {
            get { return _privatePlaneIconProperty.GetValue(); }
            set { _privatePlaneIconProperty.SetValue(value); }
        }

        private readonly Property<string> _privateNameProperty = new Property<string>();
        public string Name
        {
            get { return _privateNameProperty.GetValue(); }
            set { _privateNameProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateIsSelectedProperty = new BoolProperty();
        public bool IsSelected
        {
            get { return _privateIsSelectedProperty.GetValue(); }
            set { _privateIsSelectedProperty.SetValue(value); }
        }

        private readonly Property<int> _privateRewardStateProperty = new Property<int>();
        public int RewardState
        {
            get { return _privateRewardStateProperty.GetValue(); }
            set { _privateRewardStateProperty.SetValue(value); }
        }

        public string PlaneCode { get; set; }

        /// <summary>
        /// The page sets this to OnTapPlaneReceive on every Refresh; while it is null, OnTapReceive
        /// does nothing.
        /// </summary>
        public Action<NewbiePlaneSelectItem> onTapReceive { get; set; }

        /// <summary>
        /// canSelect says whether the profile may still receive a newbie plane; Refresh computes it
        /// once and passes the same value to every card.
        /// </summary>
        public void Init(string planeCode, bool canSelect)
        {
            PlaneIcon = "NewbiePlane_" + CfgDataCollection.GetPlaneCodeMgr().GetPlaneName(planeCode, "");
            Name = LocalizeUtils.GetPlaneShortName(planeCode);
            PlaneCode = planeCode;
            bool own = ProfileMgr.PlaneProfile.IsPlaneOwned(planeCode);
            string selectedPlaneCode = ProfileMgr.IAPRecordProfile.SelectPlaneCode;
            // RewardState codes: while no plane has been chosen, 0 if owned, else 1 when
            // selectable, else 2; once a plane is chosen, 3 for that plane, 0 for other owned
            // planes and 4 for the rest. Example: nothing chosen, plane not owned and canSelect
            // false gives 2, which OnTapPlaneReceive turns into the PurcahseToReceive tip.
            RewardState = string.IsNullOrEmpty(selectedPlaneCode) ? (own ? 0 : (canSelect ? 1 : 2)) : (planeCode == selectedPlaneCode ? 3 : (own ? 0 : 4));
        }

        public void OnTapInfo()
        {
            PageMgr.ShowPopPage("PopPage_PlaneInfo", PageParam.Hash("planeCode", PlaneCode, "IsViewMode", true));
        }

        public void OnTapReceive()
        {
            if (onTapReceive != null)
                onTapReceive.Invoke(this);
        }
    }

    public class NewbiePlaneSelectPage : AbstractPage
    {
        /// <summary>
        /// Localized tips in the same order as the plane cards, read by card position in
        /// OnPlaneItemSelect.
        /// </summary>
        private List<string> _tipList;

        private readonly Property<string> _privateTitleProperty = new Property<string>();
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        private readonly Property<string> _privateTimeProperty = new Property<string>();
        public string Time
        {
            get { return _privateTimeProperty.GetValue(); }
            set { _privateTimeProperty.SetValue(value); }
        }

        private readonly Property<string> _privatePriceProperty = new Property<string>();
        public string Price
        {
            get { return _privatePriceProperty.GetValue(); }
            set { _privatePriceProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateCanBuyProperty = new BoolProperty();
        public bool CanBuy
        {
            get { return _privateCanBuyProperty.GetValue(); }
            set { _privateCanBuyProperty.SetValue(value); }
        }

        private readonly Property<string> _privateTipProperty = new Property<string>();
        public string Tip
        {
            get { return _privateTipProperty.GetValue(); }
            set { _privateTipProperty.SetValue(value); }
        }

        private readonly Collection<EconomyModel> _privateEconomyList = new Collection<EconomyModel>();
        public Collection<EconomyModel> EconomyList
        {
            get { return _privateEconomyList; }
        }

        private readonly Property<int> _privateScaleProperty = new Property<int>();
        public int Scale
        {
            get { return _privateScaleProperty.GetValue(); }
            set { _privateScaleProperty.SetValue(value); }
        }


        private readonly Collection<NewbiePlaneSelectItem> _privatePlaneList = new Collection<NewbiePlaneSelectItem>();
        public Collection<NewbiePlaneSelectItem> PlaneList
        {
            get { return _privatePlaneList; }
        }

        public override void OnCreate()
        {
            // Sets up the currency bar with gold and diamond entries; Refresh later calls
            // RefreshVal on each of them.
            PageHepler.Init(EconomyList, new string[] { "gold", "diamond" });
            Scale = 4;
        }

        public override void OnBringIn()
        {
            // Refresh can run before the tip list is loaded because it never reads _tipList, but
            // the first click below does.
            Refresh();

            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("NewbiePlane"));
            // NewbiePlaneTip is a comma-separated list of language keys; it needs at least as many
            // entries as there are planes, or the lookup on selection runs past the end of the
            // list.
            _tipList = CfgDataCollection.GetMiscCfgData().NewbiePlaneTip.Split(',').Select(key => LanguageManager.GetValue(key)).ToList();

            Messenger.AddListener("UserProfileUpdate", Refresh);
            PlaneList.OnItemSelect += OnPlaneItemSelect;
            // Selecting the first card on open shows its tip and highlight; this needs at least
            // one plane and must come after the handler is attached and the tips are loaded.
            PlaneList.GetItem(0).ClickItem();
            // Runs RefreshPerSec at once and then every second until CancelInvoke in OnDismiss.
            InvokeRepeating("RefreshPerSec", 0f, 1f);
        }

        public override void OnDismiss(bool destroyed)
        {
            CancelInvoke();
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            PlaneList.OnItemSelect -= OnPlaneItemSelect;
        }

        /// <summary>
        /// Splits the card names into two comma-joined, highlighted lists: cards with RewardState 0
        /// go to ownPlane and every other state goes to canSelectPlane. Example: states 0, 1 and 1
        /// for planes A, B and C give ownPlane "A" and canSelectPlane "B, C". With no cards both
        /// stay empty.
        /// </summary>
        private void GetPlaneMsg(out string ownPlane, out string canSelectPlane)
        {
            ownPlane = canSelectPlane = string.Empty;
            for (int i = 0; i < PlaneList.Count; ++i)
            {
                NewbiePlaneSelectItem item = PlaneList.GetItem(i);
                if (item.RewardState != 0)
                {
                    if (!string.IsNullOrEmpty(canSelectPlane))
                        canSelectPlane += ", ";
                    canSelectPlane += LocalizeUtils.FormatStringHighlight(item.Name, "#324191FF");
                }
                else
                {
                    if (!string.IsNullOrEmpty(ownPlane))
                        ownPlane += ", ";
                    ownPlane += LocalizeUtils.FormatStringHighlight(item.Name, "#324191FF");
                }
            }
        }

        private void OnPlaneItemSelect(ItemContext item)
        {
            NewbiePlaneSelectItem currentSelected = item as NewbiePlaneSelectItem;
            if (currentSelected == null)
                return;

            // The old card's highlight is cleared before the new one is set; if no card was
            // selected before, only the new card changes.
            NewbiePlaneSelectItem model = PlaneList.LastSelectedItem as NewbiePlaneSelectItem;
            if (model != null)
            {
                model.IsSelected = false;
            }
            currentSelected.IsSelected = true;
            Tip = _tipList[item.PositionIndex];
        }

        private void OnTapPlaneReceive(NewbiePlaneSelectItem planeItem)
        {
            if (planeItem == null)
                return;

            // Only state 1 can be claimed. The dialog names the selectable planes and the chosen
            // one, and adds a line about owned planes only when there are some.
            if (planeItem.RewardState == 1)
            {
                string planeName = LocalizeUtils.FormatStringHighlight(planeItem.Name, "#324191FF");
                string ownPlane;
                string canSelectPlane;
                GetPlaneMsg(out ownPlane, out canSelectPlane);
                string tip = LanguageManager.GetValue("NewbiePlaneSelectConfirmMsg1", canSelectPlane, planeName);

                DialogPage.Show("Tip", tip, string.IsNullOrEmpty(ownPlane) ? string.Empty : LanguageManager.GetValue("NewbiePlaneBuyConfirmMsgTip", ownPlane), "Cancel", null, "Okay", () =>
                {
                    // The request sends the card's position, not its plane code, so the order of
                    // NewbieOptionalPlane decides which plane is chosen. On success it shows a
                    // tip, stores the plane code for the store page, logs the choice, shows the
                    // reward and then opens MainPage.
                    Client.BlockedRequest("OALogic:SelectNewbiePlane", planeItem.PositionIndex).OnRequestSuccess(t =>
                    {
                        TipsMgr.Inst.Create(LanguageManager.GetValue("NewbiePlaneSelectSuccessTip"));
                        PopPage_Store.SaveShowPlaneCode(planeItem.PlaneCode);
                        GA.GameAnalysis.GA_NewbiePlaneSelect(planeItem.PlaneCode);
                        PageHepler.Workflow_ShowRewardBalance(new List<RewardContentItem>() { new RewardContentItem("FJ", planeItem.PlaneCode, 1, "") }, () =>
                        {
                            PageMgr.ShowBasePage("MainPage", null);
                        }, null);
                    });
                }, true, true, null, "H_BTN_Red_S");
            }
            else
            {
                // States 0, 2, 3 and 4 each map to their own tip key, and any other value falls to
                // NotUnLock.
                string tip = "";
                switch (planeItem.RewardState)
                {
                    case 0:
                        tip = "AlreadyOwnedPlane";
                        break;
                    case 2:
                        tip = "PurcahseToReceive";
                        break;
                    case 3:
                        tip = "AlreadySelectedThePlane";
                        break;
                    case 4:
                        tip = "NotOwnThePlane";
                        break;
                    default:
                        tip = "NotUnLock";
                        break;
                }
                TipsMgr.Inst.Create(tip);
            }
        }

        /// <summary>
        /// Rebuilds the page from the profile: looks up the newbie optional gift product for the
        /// price, updates the timer, then sets up one card per configured plane code and refreshes
        /// the currency values. It is also the UserProfileUpdate handler, so card states follow
        /// profile changes such as a selection or a purchase.
        /// </summary>
        private void Refresh()
        {
            int productId = ProfileMgr.IAPRecordProfile.newbieOptionalGift;
            IAPProduct productItem = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(productId);
            string[] planes = CfgDataCollection.GetMiscCfgData().NewbieOptionalPlane.Split(',');

            bool canSelect = ProfileMgr.IAPRecordProfile.CanReceiveNewbiePlane();
            Price = productItem.Price;

            RefreshPerSec();
            for (int i = 0; i < planes.Length; ++i)
            {
                // Each card is fetched by index, and its callback and state are set again on every
                // call so that reused cards get fresh values.
                NewbiePlaneSelectItem item = UIBindingHelper.GetItem<NewbiePlaneSelectItem>(i, PlaneList);
                item.onTapReceive = OnTapPlaneReceive;
                item.Init(planes[i], canSelect);
            }
            for (int i = 0; i < EconomyList.Count; ++i)
            {
                EconomyModel model = EconomyList.GetItem(i);
                model.RefreshVal(null);
            }
        }

        private void RefreshPerSec()
        {
            // Time stays empty once the gift has no time left, and CanBuy is read again each
            // second so the buy button follows the profile.
            double leftTime = ProfileMgr.IAPRecordProfile.GetNewbieGiftLeftTime();
            CanBuy = ProfileMgr.IAPRecordProfile.CanBuyNewbiePlaneGift();
            Time = leftTime > 0 ? LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTime(leftTime, TimeFormatter.TimeUnitType.All) : string.Empty;
        }

        public void OnTapBuy()
        {
            // Uses the CanBuy value from the last per-second refresh instead of asking the profile
            // again.
            if (!CanBuy)
            {
                TipsMgr.Inst.Create("CantBuyOutFestival");
                return;
            }

            string ownPlane;
            string canSelectPlane;
            GetPlaneMsg(out ownPlane, out canSelectPlane);

            DialogPage.Show("Tip", LanguageManager.GetValue("NewbiePlaneBuyConfirmMsg", canSelectPlane), string.IsNullOrEmpty(ownPlane) ? string.Empty : LanguageManager.GetValue("NewbiePlaneBuyConfirmMsgTip", ownPlane), "Cancel", null, "Okay", () =>
            {
                // The store product id is looked up from the gift id turned into a string; the
                // dialog only starts the purchase and does not update the page itself.
                IAPManager.PurchaseProduct(CfgDataCollection.GetProductIdCfgData().FindProductID(ProfileMgr.IAPRecordProfile.newbieOptionalGift.ToString()), null);
            }, true, true, null, "H_BTN_Red_S");
        }

        /// <summary>
        /// Leaves through the page manager's return; the listener, the selection handler and the
        /// timer are removed in OnDismiss.
        /// </summary>
        protected override void OnTapClose()
        {
            PageMgr.ReturnPage();
        }
    }
}
