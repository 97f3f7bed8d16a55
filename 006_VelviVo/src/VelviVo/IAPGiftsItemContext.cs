/*
 * Bound row for one IAP gift offer. SetUp stores the product and fills its name and reward icons,
 * then Refresh derives the price text and the CanBuy and SoldOut flags from profile state. Which
 * rule decides purchasability depends on IAPGiftsPage.FromPageName, a static set when the gift
 * page was opened, so these rows rely on IAPGiftsPage.Show having run first. Click re-checks the
 * same source page and then shows a tip, claims a free gift or starts a store purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class IAPGiftsItemContext : ItemContext
    {
        private readonly Property<string> _privateIapNameProperty = new Property<string>();
        public string IapName {
            get => _privateIapNameProperty.GetValue();
            set => _privateIapNameProperty.SetValue(value, false);
        }


        private readonly Property<string> _privatePriceProperty = new Property<string>();
        public string Price {
            get => _privatePriceProperty.GetValue();
            set => _privatePriceProperty.SetValue(value, false);
        }


        private readonly IntProperty _privateResCntProperty = new IntProperty();
        public int ResCnt {
            get => _privateResCntProperty.GetValue();
            set => _privateResCntProperty.SetValue(value, false);
        }


        private readonly BoolProperty _privateCanBuyProperty = new BoolProperty();
        public bool CanBuy {
            get => _privateCanBuyProperty.GetValue();
            set => _privateCanBuyProperty.SetValue(value, false);
        }


        private readonly BoolProperty _privateSoldOutProperty = new BoolProperty();
        public bool SoldOut {
            get => _privateSoldOutProperty.GetValue();
            set => _privateSoldOutProperty.SetValue(value, false);
        }


        private readonly Property<string> _privateSoldStrProperty = new Property<string>();
        public string SoldStr {
            get => _privateSoldStrProperty.GetValue();
            set => _privateSoldStrProperty.SetValue(value, false);
        }


        private readonly Collection<GiftResItem> _privateResList = new Collection<GiftResItem>();
        public Collection<GiftResItem> ResList {
            get => _privateResList;
        }
        
        /// <summary>
        /// Null until SetUp runs; Refresh does nothing while it is null.
        /// </summary>
        private IAPProduct _product;

        public void SetUp(IAPProduct product)
        {
            _product = product;
           
            IapName = LocalizeUtils.GetIAPName(product.PrimaryKey);
            Refresh();
            for (int i = 0; i < product.Res.Count; i++)
            {
                // One GiftResItem per reward, at the same index. Amounts are formatted from the
                // reward's k2 and amount.
                var resItem = UIBindingHelper.GetItem<GiftResItem>(i, ResList);
                var reward = product.Res[i];
                resItem.Icon = UIDataUtils.GetRewardIcon(reward, true);
                resItem.Amt = UIDataUtils.GetIAPResAmount(reward.k2, reward.amount);
            }
            ResCnt = product.Res.Count;
            PageHepler.RemoveMoreoutItem(ResCnt, ResList);
        }
        

        public void Refresh()
        {
            if (_product == null)
            {
                return;
            }
            // show marks the offer as available in the current context, and purchased comes from
            // the rank competition profile. If neither branch below matches, both stay false, so
            // the row is neither buyable nor sold out.
            bool show = false;
            bool purchased = false;
            if (IAPGiftsPage.FromPageName == "PopPage_RankCompetition")
            {
                if (ProfileMgr.RankCompetitionProfile.IsOpen)
                {
                    // Purchase state is looked up under the active config item's Cat. With no
                    // active activity or item, purchased stays false but the offer is still shown.
                    var rankCompetitionSubRankCfgItem = CfgDataCollection.GetRankCompetitionActCfgData().GetActiveActivity()?.GetActiveCfgItem();
                    if (rankCompetitionSubRankCfgItem != null)
                    {
                        purchased = ProfileMgr.RankCompetitionProfile.IsProductPurchased(rankCompetitionSubRankCfgItem.Cat, _product.PrimaryKey);
                    }
                    show = true;
                }
            }
            else if (ProfileMgr.GameFunctionProfile.ShowOfferSetInReview(_product.PrimaryKey))
            {
                var rankCompetitionSubRankCfgItem = CfgDataCollection.GetRankCompetitionActCfgData().GetActiveActivity()?.GetActiveCfgItem();
                if (rankCompetitionSubRankCfgItem != null)
                {
                    purchased = ProfileMgr.RankCompetitionProfile.IsProductPurchased(rankCompetitionSubRankCfgItem.Cat, _product.PrimaryKey);
                }
                show = true;
            }

            // For example, show true and purchased true give CanBuy false and SoldOut true, while
            // show false gives neither.
            CanBuy = show && !purchased;
            SoldOut = purchased;
            
            Price = _product.IsFree ? LanguageManager.GetValue("Free") : _product.Price;
            // SoldStr is written only when the row is sold out; otherwise it keeps its previous
            // value.
            if (SoldOut)
            {
                SoldStr = _product.IsFree ? LanguageManager.GetValue("Received") : LanguageManager.GetValue("Purchased");
            }
        }

        /// <summary>
        /// Opens the rewards popup titled with this row's localized name.
        /// </summary>
        private void OnTapInfo()
        {
            IAPGiftRewardsPage.Show(IapName, _product);
        }

        public override void Click()
        {
            base.Click();
            // A sold-out tap repeats the received or purchased text as a tip. A row that is
            // neither sold out nor buyable does nothing.
            if (SoldOut)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(SoldStr);
            }
            else if (CanBuy)
            {
                if (IAPGiftsPage.FromPageName == "PopPage_RankCompetition")
                {
                    //已经切换过期了
                    var rankCompetitionSubRankCfgItem = CfgDataCollection.GetRankCompetitionActCfgData().GetActiveActivity()?.GetSubRankCfgItem(IAPGiftsPage.ExtraParam);
                    // The sub-rank item is looked up by the ExtraParam passed to
                    // IAPGiftsPage.Show. If that item is missing, or the server time is past its
                    // period end, the not-available tip is shown instead of a purchase.
                    if (rankCompetitionSubRankCfgItem == null || MonoSingleton<TimeManager>.Inst.ServerTimestamp > rankCompetitionSubRankCfgItem.Period.endTimestamp)
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create("PackageNotAvailableTip2");
                        return;
                    }
                    
                    // Free gifts are claimed through the profile under ExtraParam; paid ones go
                    // through the store by ProductId.
                    if (_product.IsFree)
                    {
                        ProfileMgr.RankCompetitionProfile.PurchaseFreeGift(IAPGiftsPage.ExtraParam);
                    }
                    else
                    {
                        IAPManager.PurchaseProduct(_product.ProductId, null);
                    }
                }
                else if (ProfileMgr.GameFunctionProfile.ShowOfferSetInReview(_product.PrimaryKey))
                {
                    // Outside the rank competition page, the first config item's Cat is used, and
                    // nothing happens when there is no such item.
                    var cfg = CfgDataCollection.GetRankCompetitionActCfgData().GetFirstCfgItem();
                    if (cfg != null)
                    {
                        if (_product.IsFree)
                        {
                            ProfileMgr.RankCompetitionProfile.PurchaseFreeGift(cfg.Cat);
                        }
                        else
                        {
                            IAPManager.PurchaseProduct(_product.ProductId, null);
                        }
                    }
                }
            }
        }
    }
}
