/*
 * Runs a popup where the player picks how many bundles of one reward to buy. OnBringIn reads the
 * reward, unit price, limit and two callbacks from Param and starts at one bundle. The plus and
 * minus taps move _chunk, and RefreshChunk recomputes every bound total and flag from it. A
 * purchase charges the unit price times _chunk; on success the count goes to the caller's callback
 * and the page closes.
 */
using System;
using Dravinix;
using VelviVo;

namespace VelviVo
{
    public class PopPage_MultiExchange : AbstractPage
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
        public int CurrentAmount { get; set; } = 0;

        [DatabindingProperty]
        public bool IsMax { get; set; }

        [DatabindingProperty]
        public bool IsMin { get; set; }

        [DatabindingProperty]
        public string PlaneIcon { get; set; }

        private RewardContentItem Reward { get; set; }
        private ResCost Price { get; set; }
        /// <summary>
        /// Number of bundles chosen. Every displayed total is derived from it, so change it only in
        /// a tap handler that then calls RefreshChunk.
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
            
            // With isFJ set, the plane icon is shown and the reward icon is blanked; otherwise it
            // is the other way round.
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
            RefreshCurrentAmount();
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
            // IsMax and IsMin come from the last RefreshChunk, so taps keep _chunk between 1 and
            // Limit.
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
            // If no limit is passed, Limit is 0, so IsMax is already true at one bundle and plus
            // does nothing.
            IsMax = _chunk >= Limit;
            // Example: reward amount 5, unit price 20 and _chunk 3 give "+15" and CostVal 60, and
            // MoneyEnough checks whether 60 of that cost type is enough.
            PurchaseAmount = "+" + (Reward.amount * _chunk);
            CostVal = Price.CostValue * _chunk;
            MoneyEnough = ResHelper.IsResEnough(Price.CostType, CostVal);
            CostIcon = UIDataUtils.GetCostSprite(Price.CostType);
        }
        
        public void OnTapPurchase()
        {
            // A new ResCost holds the total, so Price keeps the per-bundle cost for later
            // refreshes.
            ResCost resCost = new ResCost(Price.CostType, Price.CostValue * _chunk);
            PurchaseWorkflow.Inst.StartPurchase(resCost, () => OnSuccess(), () => OnFail());
        }

        private void OnSuccess()
        {
            _onSuccess?.Invoke(_chunk);
            OnTapClose();
        }

        private void OnFail()
        {
            _onFail?.Invoke();
        }

        private void RefreshCurrentAmount()
        {
            // Shows how much of the reward is already held, then asks the main page to refresh its
            // owned weapons if PageMgr returns that page.
            CurrentAmount = ResHelper.GetResAmount(Reward.resId);
            MainPage mainPage = PageMgr.GetPage(nameof (MainPage)) as MainPage;
            if (mainPage != null)
            {
                mainPage.RefreshOwnWeapons();
            }
        }

        protected override void OnTapClose()
        {
            base.OnTapClose();
            Messenger.Broadcast("WeaponConfirmPageFinishDismiss");
        }
    }
}
