/*
 * ReturnOfferItem binds one in-app product: its name, price, scale text, purchase limit, remaining
 * buys and reward icons. Click starts a purchase while remaining buys are above zero, otherwise it
 * shows "SoldOut". ReturnActivity_Offer reads every ReturnGift product from config and sets up the
 * ItemList slot with the same index. It repeats this on each "UserProfileUpdate" message between
 * OnBringIn and OnDismiss.
 */
using System.Collections.Generic;
using UIBinding;
using Dravinix;
using Dravinix.ICFG;
using static Dravinix.ProfileMgr;

namespace VelviVo
{
    /// <summary>
    /// 回归活动：礼包特惠
    /// Auto-generated binding code by PageGenerator on 2023-11-11 09:41:46
    /// </summary>
    public class ReturnOfferItem : BaseIAPItem
    {
        [AutoBinding] public bool Purchased;

        [AutoBinding]
        public Collection<GiftResItem> ResList { get; } = new Collection<GiftResItem>();

        [AutoBinding] public string Scale;

        [AutoBinding] public string LimitCnt;

        [AutoBinding] public int BuyCnt;

        public void SetUp(IAPProduct iap)
        {
            // The lines below read the inherited iapProduct member, not the iap argument.
            base.SetUp(iap);
            // A limit of zero or less leaves the limit text empty.
            LimitCnt = iapProduct.LimitCnt > 0 ? iapProduct.LimitCnt.ToString() : string.Empty;
            Name = LocalizeUtils.GetIAPName(iapProduct.PrimaryKey);
            Price = iapProduct.Price;
            Scale = LanguageManager.GetValue(iapProduct.Scale.ToString());
            // Remaining buys are the limit minus recorded purchases. For example, a limit of 3
            // with 1 bought gives 2.
            BuyCnt = iapProduct.LimitCnt - ProfileMgr.IAPRecordProfile.GetBuyCount(iapProduct.PrimaryKey);

            List<RewardContentItem> resList = iapProduct.GetIAPResAsList();
            for (int i = 0, count = resList.Count; i < count; i++)
            {
                var item = UIBindingHelper.GetItem(i, ResList);
                item.Icon = UIDataUtils.GetRewardIcon(resList[i], true);
                // The amount text is built from the reward's k2 field together with its amount.
                item.Amt = UIDataUtils.GetIAPResAmount(resList[i].k2, resList[i].amount);
            }
            PageHepler.RemoveMoreoutItem(resList.Count, ResList);
        }

        public override void Click()
        {
            // A BuyCnt of zero or less is treated as sold out, which includes products whose
            // LimitCnt is 0.
            if (BuyCnt > 0)
            {
                IAPManager.PurchaseProduct(iapProduct.ProductId, null);
            }
            else
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("SoldOut", UnityEngine.Color.white);
            }
        }
    }

    /// <summary>
    /// 回归活动：礼包特惠
    /// Auto-generated binding code by PageGenerator on 2023-11-11 09:41:46
    /// </summary>
    public class ReturnActivity_Offer : AbstractPage
    {
        [AutoBinding] public Collection<ReturnOfferItem> ItemList { get; } = new Collection<ReturnOfferItem>();

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            DisplayItems();
            Messenger.AddListener("UserProfileUpdate", DisplayItems);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", DisplayItems);
        }
        private void DisplayItems()
        {
            // Products come back in config order, and product i goes to ItemList slot i.
            var iaps = CfgDataCollection.GetIAPProductCfgData().GetIAPProductList(IAPType.ReturnGift);
            for (int i = 0; i < iaps.Count; i++)
            {
                var item = UIBindingHelper.GetItem(i, ItemList);
                item.SetUp(iaps[i]);
            }
        }
    }
}
