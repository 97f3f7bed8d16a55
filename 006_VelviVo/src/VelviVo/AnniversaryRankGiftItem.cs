/*
 * Backs one row of a gift list. The row is filled either as a paid in-app product or as a free
 * gift. Its purchase limit and sold-out state are worked out from BuyCount, and its reward cells
 * are laid out. SetGift and SetFreeGift share Set and SetRewards, and they leave _iap, _isFree and
 * _rewardList for OnTapInfo and Click to read later. BuyCount and ActivityType have to be assigned
 * before SetGift or SetFreeGift, because Set reads BuyCount right away and Click branches on
 * ActivityType.
 */
using System.Collections.Generic;
using UnityEngine;
using UIBinding;
using Dravinix;
using ToolGood.Words;

namespace VelviVo
{
    public class AnniversaryRankGiftItem : UIBinding.ItemContext
    {
        public string Name
        {
            get { return _privateNameProperty.GetValue(); }
            set { _privateNameProperty.SetValue(value); }
        }

        public string Limit
        {
            get { return _privateLimitProperty.GetValue(); }
            set { _privateLimitProperty.SetValue(value); }
        }

        public string Price
        {
            get { return _privatePriceProperty.GetValue(); }
            set { _privatePriceProperty.SetValue(value); }
        }

        public bool Show1
        {
            get { return _privateShow1Property.GetValue(); }
            set { _privateShow1Property.SetValue(value); }
        }

        public string SoldOutStr
        {
            get { return _privateSoldOutStrProperty.GetValue(); }
            set { _privateSoldOutStrProperty.SetValue(value); }
        }

        public bool IsSoldOut
        {
            get { return _privateIsSoldOutProperty.GetValue(); }
            set { _privateIsSoldOutProperty.SetValue(value); }
        }

        /// <summary>
        /// Passed to the free-gift claim for the Anniversary8 activity; paid gifts do not read it.
        /// </summary>
        public int ActIndex { get; set; }
        public int BuyCount { get; set; }
        public ActivityType ActivityType { get; set; }

        /// <summary>
        /// Paid gifts fill RewardList1 and free gifts fill RewardList2.
        /// </summary>
        public UIBinding.Collection<AnniversaryRankGiftRewardItem> RewardList1 { get; } = 
            new UIBinding.Collection<AnniversaryRankGiftRewardItem>();
        public UIBinding.Collection<AnniversaryRankGiftRewardItem> RewardList2 { get; } = 
            new UIBinding.Collection<AnniversaryRankGiftRewardItem>();

        private readonly UIBinding.Property<string>        _privateNameProperty = 
            new UIBinding.Property<string>();
        private readonly UIBinding.Property<string>        _privateLimitProperty = 
            new UIBinding.Property<string>();
        private readonly UIBinding.Property<string>        _privatePriceProperty = 
            new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty        _privateShow1Property = 
            new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string>        _privateSoldOutStrProperty = 
            new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty        _privateIsSoldOutProperty = 
            new UIBinding.BoolProperty();
        /// <summary>
        /// Clears the free flag before Set, so the limit comes from the product's LimitCnt. Show1
        /// is turned on only for paid rows.
        /// </summary>
        public void SetGift(int actIndex, IAPProduct iap)
        {
            ActIndex = actIndex;
            _iap = iap;
            _isFree = false;
            Set();
            Show1 = true;
            Name = LocalizeUtils.GetIAPName(iap.PrimaryKey);
            Price = iap.Price;
            SetRewards(iap.Res, RewardList1);
            SoldOutStr = LanguageManager.GetValue("Purchased");
        }

        /// <summary>
        /// A free gift has no product, so _iap is nulled and Set uses a fixed limit of 1: a
        /// BuyCount of 1 already marks the row as received.
        /// </summary>
        public void SetFreeGift(int actIndex, List<RewardContentItem> freeGift)
        {
            ActIndex = actIndex;
            _iap = null;
            _isFree = true;
            Set();
            Show1 = false;
            Name = LanguageManager.GetValue("SprintFreeGift");
            Price = LanguageManager.GetValue("Free");
            SetRewards(freeGift, RewardList2);
            SoldOutStr = LanguageManager.GetValue("Received");
        }

        /// <summary>
        /// Example: LimitCnt 3 with BuyCount 1 gives IsSoldOut false, and Limit becomes the
        /// localized label followed by "2/3". BuyCount 3 gives sold out and an empty Limit. Free
        /// rows never show a limit text.
        /// </summary>
        private void Set()
        {
            var limitCnt = _isFree 
                ? 1 
                : _iap.LimitCnt;
            IsSoldOut = BuyCount >= limitCnt;
            if (IsSoldOut || _isFree)
            {
                Limit = string.Empty;
            }
            else
            {
                Limit = LanguageManager.GetAddColonValue("PurchaseLimit", AppendPos.Prev) +
                    string.Format("{0}/{1}", Mathf.Max(0, limitCnt - BuyCount), limitCnt);
            }
        }

        /// <summary>
        /// Fetches one cell per reward by position and remembers the list for OnTapInfo and the
        /// EggPlane claim.
        /// </summary>
        private void SetRewards(List<RewardContentItem> rewards, UIBinding.Collection<AnniversaryRankGiftRewardItem> list)
        {
            _rewardList = rewards;
            int index = 0;
            foreach (var reward in rewards)
            {
                var cell = list.GetItem(index++);
                cell.Icon = UIDataUtils.GetRewardIcon(reward, true);
                cell.Amount = reward.amount;
                // Only the reward key decides the color: "diamond" maps to 1, "gold" to 2, and
                // anything else to 0.
                cell.ColorIndex = reward.k2 switch
                {
                    "diamond" => 1,
                    "gold" => 2,
                    _ => 0,
                };
            }
        }

        /// <summary>
        /// Shows the rewards from whichever Set call ran last, titled with the current Name.
        /// </summary>
        public void OnTapInfo()
        {
            var param = PageParam.Hash(
                "title", Name,
                "rewards", _rewardList);  
            PageMgr.ShowPopPage("IAPGiftRewardsPage", param);
        }

        /// <summary>
        /// Checks run in order. A sold-out row only shows a tip, a free row claims by activity, and
        /// only a paid row that is not sold out reaches the store purchase.
        /// </summary>
        public override void Click()
        {
            // sold out click alert.
            if (IsSoldOut)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("Purchased");
                return;
            }
            // receive free gift
            if (_isFree)
            {
                // Any other activity type matches no case, so nothing is sent.
                switch (ActivityType)
                {
                    case ActivityType.Anniversary8:
                        ProfileMgr.AnniversaryRankProfile.ReceiveFreeGift(ActIndex);
                        break;
                    case ActivityType.EggPlane:
                        // After the server accepts the claim, the reward balance is shown from
                        // _rewardList and an analytics event is logged.
                        Client.BlockedRequest("EggPlaneLogic:ReceiveFreeGift")
                            .OnRequestSuccess(_ =>
                            {
                                PageHepler.Workflow_ShowRewardBalance(_rewardList);
                                
                                GA.GameAnalysis.GA_EggPlane_FreeGift();
                            });
                        break;
                    case ActivityType.ThemedEvent:
                        // Only the analytics event follows success here; no reward balance is
                        // shown.
                        Client.BlockedRequest("ThemedEventLogic:ReceiveFreeGift")
                            .OnRequestSuccess(_ =>
                            {
                                GA.GameAnalysis.GA_ThemedEvent_FreeGift();
                            });
                        break;
                }
                return;
            }
            // purchase product
            IAPManager.PurchaseProduct(_iap.ProductId);
        }

        private List<RewardContentItem> _rewardList;
        private IAPProduct _iap;
        private bool _isFree;
    }
}
