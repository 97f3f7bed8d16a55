/*
 * Builds the view model and click handling for one market slot, filled from a MarketRecItem. SetUp
 * derives the remaining stock, the next price and the sold-out and free states, then picks name,
 * background and extra icons by the item's k1 type. The page calls SetUp again on pooled entries
 * at each refresh, so the shared state flags are reset first. Click reads the stored MarketRecItem
 * to pick a confirm popup by type. For generic items it passes a success callback that sends the
 * purchase request, reports analytics and raises the price shown in a still-open confirm page.
 */
using System;
using UIBinding;
using Dravinix;
using GA;
using UnityEngine;

namespace VelviVo
{
    public class MarketItem : BaseStoreItem
    {
        /// <summary>
        /// Assigned only in SetUp and read by Click, so SetUp must run before any click.
        /// </summary>
        private MarketRecItem _marketRecItem;

        public override void Click()
        {
            // Stock is stock minus rec, so a slot with purchases left takes the buy path.
            if (Stock > 0)
            {
                // For equipment, a full storage opens a dialog whose button jumps to the storage
                // tab of the alteration page, and no confirm page appears.
                if (_marketRecItem.k1 == "E")
                {
                    //判断装备上限
                    if (ProfileMgr.EquipProfile.IsStorageFull(0))
                    {
                        DialogPage.Show(LanguageManager.GetValue("CantPurchase"),
                            LanguageManager.GetValue("EquipStorageLimitHint"), "",
                            LanguageManager.GetValue("EquipStorage"), () =>
                            {
                                PageMgr.ShowBasePage("PopPage_Alteration", null).ShowTabPage("PopPage_EquipmentPage",
                                    PageParam.Hash("Index", (int) TabPageType.STORAGE));
                            }, true, true);
                        return;
                    }

                    // Next price is cost times (rec + 1): with cost 50 and rec 2 the confirm page
                    // gets 150, the same value SetUp shows on the slot.
                    ResCost cost = new ResCost(_marketRecItem.costType, _marketRecItem.cost * (_marketRecItem.rec + 1));
                    PageMgr.ShowPopPage("PopPage_MarketEquipConfirmPage",
                        PageParam.Hash("Item", _marketRecItem, "Cost", cost));
                }
                else if (_marketRecItem.k1 == "LT")
                {
                    //判断蓝图购买前置
                    if (PageHepler.CheckBeforePurchaseBlueprint(_marketRecItem.objectID))
                    {
                        // Blueprints reach their confirm page only when
                        // PageHepler.CheckBeforePurchaseBlueprint returns true; otherwise the
                        // click does nothing further.
                        ResCost cost = new ResCost(_marketRecItem.costType,
                            _marketRecItem.cost * (_marketRecItem.rec + 1));
                        PageMgr.ShowPopPage("PopPage_MarketBluePrintConfirmPage",
                            PageParam.Hash("Item", _marketRecItem, "Cost", cost));
                    }
                }
                else
                {
                    ResCost cost = new ResCost(_marketRecItem.costType, _marketRecItem.cost * (_marketRecItem.rec + 1));
                    PageMgr.ShowPopPage("PopPage_MarketConfirmPage",
                        PageParam.Hash("Item", _marketRecItem, "Cost", cost,
                            "OnSuccess", new Action(() =>
                            {
                                // tmpItem is looked up before the purchase request is sent, and
                                // its objectID, amout and k1 feed the analytics calls below.
                                string type = _marketRecItem.k1;
                                string index = _marketRecItem.objectID;
                                var tmpItem = ProfileMgr.MarketProfile.GetMarketRecItem(type, index);
                                ProfileMgr.MarketProfile.MarketPurchase(type, index)
                                    .OnRequestSuccess(t =>
                                    {
                                        string rwdName = LocalizeUtils.GetRewardResName(_marketRecItem.resItem);
                                        MonoSingletonAC<TipsMgr>.Inst.Create(
                                            LanguageManager.GetValue("YouGotThe", rwdName),
                                            UIDataUtils.GREEN_TXT_COLOR);
                                        // Raw-material purchases of type MK report the spent
                                        // ResCost together with the item's objectID.
                                        if (type == "MK")
                                        {
                                            string nodeId = tmpItem.objectID;
                                            GameAnalysis.GA_PurchaseRawMat(_marketRecItem.ResCost, nodeId);
                                        }

                                        // A ResCost of value zero is reported as a free gift; the
                                        // null-conditional skips this when ResCost is null.
                                        if (_marketRecItem.ResCost?.CostValue == 0)
                                        {
                                            GameAnalysis.Reward_RecieveStoreFreeGift(tmpItem.amout,
                                                tmpItem.k1, tmpItem.objectID);
                                        }

                                        // cost belongs to this click, so each success raises it by
                                        // one cost step. With cost 50, 150 becomes 200, matching
                                        // cost times the new (rec + 1). An open confirm page then
                                        // gets the new cost and redraws from _marketRecItem.
                                        cost.CostValue += _marketRecItem.cost;
                                        PopPage_MarketConfirmPage existPage =
                                            PageMgr.GetExistedPage("PopPage_MarketConfirmPage") as
                                                PopPage_MarketConfirmPage;
                                        if (existPage != null)
                                        {
                                            existPage.Cost = cost;
                                            existPage.RefreshPage(_marketRecItem);
                                        }
                                    });
                            })));
                }
            }
            else
            {
                // 免费领取
                if (_marketRecItem.cost == 0)
                {
                    // An exhausted free slot only shows a received tip; an exhausted paid slot
                    // shows the cannot-purchase dialog.
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("YouReceived"), Color.white);
                }
                else
                {
                    DialogPage.Show("CantPurchase", "MarketCantPurchase", "", "Ok");
                }
            }
        }

        /// <summary>
        /// Order matters here. The base SetUp shows the price block and colors it by affordability,
        /// and the stock checks below then override that for free or exhausted slots. Example:
        /// stock 5, rec 2 and cost 50 give Stock 3, price 150, not sold out.
        /// </summary>
        public void SetUp(MarketRecItem item)
        {
            Active = true;
            _marketRecItem = item;
            // Reset because this entry may be reused from a previous item.
            IsReceived = false;
            NatureIconActive = false;
            Stock = item.stock - item.rec;
            SetUp(item.costType, item.cost * (item.rec + 1));
            IsSoldOut = Stock <= 0;
            // A free slot has a cost of zero or less and Stock above zero.
            CanReceiveFree = item.cost <= 0 && !IsSoldOut;
            SoldStr = string.Empty;
            if (Stock > 0)
            {
                Price.SetIconActive();
                // Free items hide the icon, use a fixed color and show the localized Free text
                // instead of 0.
                if (item.cost == 0)
                {
                    Price.CostIconActive = false;
                    Price.CostColor = new Color32(255, 236, 86, 255);
                    Price.CostValue = LanguageManager.GetValue("Free");
                }
            }
            else
            {
                Price.SetIconActive(false);
                // An exhausted slot reads as received when it was free, else as sold out.
                IsReceived = item.cost == 0;
                SoldStr = IsReceived ? LanguageManager.GetValue("Received") : LanguageManager.GetValue("SoldOut");
            }

            // ItemAmount and Icon come from the reward, while ItemIcon below holds the background
            // sprite name.
            ItemAmount = item.amout;
            Icon = UIDataUtils.GetRewardIcon(item.resItem);

            // Types not listed keep IsPlane, HasGlow, ItemName and ItemIcon as they were, which on
            // a reused entry means the previous item's values.
            switch (item.k1)
            {
                case "JP":
                case "DD":
                case "ZD":
                    //名字，背景
                    IsPlane = false;
                    HasGlow = true;
                    //武器则直接写名字
                    //item.objectID只有key，没有等级
                    ItemName = LocalizeUtils.GetWeaponName(item.objectID);
                    // Weapon property IDs 6 and 7 get the Tab_Bg_08 background; all other weapons
                    // get Tab_Bg_04.
                    int weaponID = CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponProperty(item.objectID)
                        .Id;
                    ItemIcon = weaponID == 6 || weaponID == 7 ? "Tab_Bg_08" : "Tab_Bg_04";
                    break;
                case "LT":
                    IsPlane = true;
                    HasGlow = false;
                    ItemIcon = "Tab_Bg_04";
                    string planeKey = item.objectID;
                    var planeEtc = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeKey);
                    Gradelcon = UIDataUtils.GetBlueprintCategoryIcon(planeEtc.Category);
                    ItemName = LocalizeUtils.GetPlaneShortName(planeKey);
                    int curLv = ProfileMgr.PlaneLevelProfile.GetPlaneLevel(planeKey);
                    int maxLv = CfgDataCollection.GetPlaneUpgradeCfgData().GetPlaneMaxLevel(planeKey);
                    // At or above max level the price is hidden with a max-level text. Below it,
                    // owning at least the blueprint cap for the current level hides the price with
                    // a different text. Either text replaces the SoldStr set from stock.
                    if (curLv >= maxLv)
                    {
                        Price.SetIconActive(false);
                        SoldStr = LanguageManager.GetValue("PlaneMaxLevel");
                    }
                    else
                    {
                        PlaneCategory category =
                            CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(planeKey);
                        int ownBlueprint = ProfileMgr.BlueprintProfile.GetOwnBlueprint(planeKey);
                        int maxBlueprint =
                            CfgDataCollection.GetPlaneUpgradeCfgData().GetMaxBlueprint(category, curLv);
                        if (ownBlueprint >= maxBlueprint)
                        {
                            Price.SetIconActive(false);
                            SoldStr = LanguageManager.GetValue("BpUnlimited");
                        }
                    }

                    break;
                case "MK":
                    IsPlane = false;
                    HasGlow = true;
                    ItemIcon = "Tab_Bg_04";
                    ItemName = LanguageManager.GetValue($"CostName_{item.objectID}");
                    break;
                case "R":
                    IsPlane = false;
                    HasGlow = true;
                    ItemIcon = "Tab_Bg_04";
                    ItemName = LocalizeUtils.GetRewardResName(item.resItem);
                    break;
                case "E":
                    IsPlane = false;
                    HasGlow = false;
                    //装备则拆字符
                    //item.objectID只有key，没有等级
                    string[] strArr = item.objectID.Split('_');
                    string suffix = "_1_1_0";
                    if (strArr[1] == "3")
                    {
                        suffix = "_1_1_1";
                    }

                    var equipDetail = EquipmentRecordIndexDetail.DissectToDetail(item.objectID + suffix);
                    // Only level 3 equipment also shows a nature icon.
                    if (equipDetail.level == 3)
                    {
                        NatureIconActive = true;
                        NatureIcon = UIDataUtils.GetEquipmentNatureIcon(equipDetail.nature);
                    }

                    // Background follows the parsed level, so level 2 gives Tab_Bg_02.
                    ItemIcon = $"Tab_Bg_0{equipDetail.level}";
                    ItemName = LocalizeUtils.GetEquipmentName(equipDetail);
                    break;
            }
        }

        /// <summary>
        /// The page calls this to hide pooled entries beyond the current list; SetUp turns them
        /// back on.
        /// </summary>
        public void DeActive()
        {
            Active = false;
        }

        /// <summary>
        /// Remaining purchases, stock minus rec; zero or less marks the slot sold out.
        /// </summary>
        private readonly IntProperty _privateStockProperty = new IntProperty();

        public int Stock
        {
            get { return _privateStockProperty.GetValue(); }
            set { _privateStockProperty.SetValue(value); }
        }

        private readonly Property<string> _privateNatureIconProperty = new Property<string>();

        public string NatureIcon
        {
            get { return _privateNatureIconProperty.GetValue(); }
            set { _privateNatureIconProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateNatureIconActiveProperty = new BoolProperty();

        public bool NatureIconActive
        {
            get { return _privateNatureIconActiveProperty.GetValue(); }
            set { _privateNatureIconActiveProperty.SetValue(value); }
        }

        private readonly Property<string> _privateGradelconProperty = new Property<string>();

        public string Gradelcon
        {
            get { return _privateGradelconProperty.GetValue(); }
            set { _privateGradelconProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateActiveProperty = new BoolProperty();

        public bool Active
        {
            get { return _privateActiveProperty.GetValue(); }
            set { _privateActiveProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateIsPlaneProperty = new BoolProperty();

        public bool IsPlane
        {
            get { return _privateIsPlaneProperty.GetValue(); }
            set { _privateIsPlaneProperty.SetValue(value); }
        }

        private readonly Property<string> _privateIconProperty = new Property<string>();

        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateHasGlowProperty = new BoolProperty();

        public bool HasGlow
        {
            get { return _privateHasGlowProperty.GetValue(); }
            set { _privateHasGlowProperty.SetValue(value); }
        }

        private readonly Property<string> _privateSoldStrProperty = new Property<string>();

        public string SoldStr
        {
            get { return _privateSoldStrProperty.GetValue(); }
            set { _privateSoldStrProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateIsSoldOutProperty = new BoolProperty();

        public bool IsSoldOut
        {
            get { return _privateIsSoldOutProperty.GetValue(); }
            set { _privateIsSoldOutProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateCanReceiveFreeProperty = new BoolProperty();

        public bool CanReceiveFree
        {
            get { return _privateCanReceiveFreeProperty.GetValue(); }
            set { _privateCanReceiveFreeProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateIsReceivedProperty = new BoolProperty();

        public bool IsReceived
        {
            get { return _privateIsReceivedProperty.GetValue(); }
            set { _privateIsReceivedProperty.SetValue(value); }
        }
    }
}
