/*
 * Runs a popup for buying one reward in bundles, from one up to a passed limit, without showing
 * how much is already held. OnBringIn reads the reward, unit price, limit and callbacks from Param
 * and starts at one bundle. The plus and minus taps change _chunk, and RefreshChunk derives the
 * totals, the flags and BuyTimes from it. A purchase charges the unit price times _chunk; on
 * success the count goes to the caller and the page closes.
 */
using System;
using Dravinix;
using VelviVo;

namespace VelviVo
{
    public class PopPage_MultiExchangeWithoutOwnAmt : AbstractPage
    {
        [DatabindingProperty]
        public string Title { get; set; }

        [DatabindingProperty]
        public string Icon { get; set; }

        [DatabindingProperty]
        public int Limit { get; set; } = 0;

        [DatabindingProperty]
        public int CostVal { get; set; } = 0;

        [DatabindingProperty]
        public bool MoneyEnough { get; set; } = false;

        [DatabindingProperty]
        public string CostIcon { get; set; }

        [DatabindingProperty]
        public string PurchaseAmount { get; set; }

        [DatabindingProperty]
        public int BuyTimes { get; set; } = 0;

        [DatabindingProperty]
        public bool IsMax { get; set; }

        [DatabindingProperty]
        public bool IsMin { get; set; }

        [DatabindingProperty]
        public string PlaneIcon { get; set; }

        private RewardContentItem Reward { get; set; }
        private ResCost Price { get; set; }
        /// <summary>
        /// Bundle count that drives every bound total. Change it only together with a call to
        /// RefreshChunk.
        /// </summary>
        private int _chunk;
        private Action<int> _onSuccess;
        private Action _onFail;

        public override void OnCreate()
        {
        }
        
        public override void OnBringIn()
        {
            Reward = Param.TryPopGet("reward", (RewardContentItem) null);
            Price = Param.TryPopGet("price", (ResCost) null);
            Limit = Param.TryPopGet("limit", 0);
            _onSuccess = Param.TryPopGet("onSuccess", (Action<int>) null);
            _onFail = Param.TryPopGet("onFail", (Action) null);
            _chunk = 1;
            
            // The isFJ flag picks the plane icon over the reward icon and blanks the other.
            if (Param.TryPopGet("isFJ", false))
            {
                PlaneIcon = Param.TryPopGet("planeIcon", (string) null);
                Icon = "";
            }
            else
            {
                Icon = Param.TryPopGet("rewardIcon", UIDataUtils.GetRewardIcon(Reward.resId));            
                PlaneIcon = "";
            }
            
            Title = LocalizeUtils.ToTitleUpper(LocalizeUtils.GetPurchaseTitle(Reward));
            RefreshChunk();
        }

        public override void OnDismiss(bool destroyed)
        {
            if (MonoSingleton<StatusManager>.Exist())
            {
                MonoSingleton<StatusManager>.Inst.CanPlaySwitchWeaponTween = true;
            }
            
            base.OnDismiss(destroyed);
        }

        public void OnTapPlus()
        {
            // The flags from the last refresh bound the counter to 1..Limit, and a missing limit
            // of 0 locks it at 1.
            if (IsMax)
            {
                return;
            }
            
            _chunk++;
            RefreshChunk();
        }

        public void OnTapReduce()
        {
            if (IsMin)
            {
                return;
            }
            
            _chunk--;
            RefreshChunk();
        }

        private void RefreshChunk()
        {
            IsMin = _chunk <= 1;
            IsMax = _chunk >= Limit;
            // Example: amount 10, unit price 50, _chunk 2 give "+20", CostVal 100 and BuyTimes 2.
            PurchaseAmount = "+" + (Reward.amount * _chunk);
            CostVal = Price.CostValue * _chunk;
            MoneyEnough = ResHelper.IsResEnough(Price.CostType, CostVal);
            CostIcon = UIDataUtils.GetCostSprite(Price.CostType);
            // BuyTimes mirrors _chunk so the view can show the count itself.
            BuyTimes = _chunk;
        }
        
        public void OnTapPurchase()
        {
            // The total cost goes into a new ResCost, so Price stays per bundle.
            ResCost resCost = new ResCost(Price.CostType, Price.CostValue * _chunk);
            PurchaseWorkflow.Inst.StartPurchase(resCost, () => OnSuccess(), () => OnFail());
        }

        private void OnSuccess()
        {
            // The callback receives the bundle count, not the reward total.
            _onSuccess?.Invoke(_chunk);
            OnTapClose();
        }

        private void OnFail()
        {
            _onFail?.Invoke();
        }

        protected override void OnTapClose()
        {
            base.OnTapClose();
            Messenger.Broadcast("WeaponConfirmPageFinishDismiss");
        }
    }
}
