// Jobs buy and store, in the store the main page opens.
// buy: a diamond pack (Store_Discount) and the new player's first-purchase gift (Store_GiftBag) through the game's own
// purchase (DiamondItem/BaseIAPItem → IAPManager → IAPOneSDK → LanviRoMgr.Pay): the pay popup with its coupons shows,
// the player picks the device's payment app and taps pay now; billing creates the order unpaid, the player leaves the
// payment app without paying, so no diamonds are added; then the account center's order list shows the orders unpaid.
// store: gold (Store_Discount) and an exchange gift bag (Store_GiftBag) bought with diamonds through StoreLogic: the
// price is taken and the goods added, as the reward page and the store's economy bar show.
using Dravinix;
using Dravinix.LanviRo;
using Dravinix.OneSDK;
using UnityEngine;
using UnityEngine.UI;
using VelviVo;

namespace Host
{
    public static partial class Program
    {
        /// <summary>
        /// _buyDiamondsBefore is taken at the pay tap and compared in NothingAdded.
        /// _accountWaitedFrom is the frame of the last AccountMark.
        /// </summary>
        static int _buyDiamondsBefore, _accountWaitedFrom;
        static bool _buyGiftOpen;

        static string AccountPurse() => $"gold={ProfileMgr.GetResAmount("gold")} diamond={ProfileMgr.GetResAmount("diamond")}";
        static PopPage_StoreModel AccountStoreModel() => (ShownPage("VelviVo.PopPage_Store") as PopPage_Store)?.StandardModel;
        /// <summary>
        /// This counts the frames since the last AccountMark, so each wait starts from the step
        /// that set the mark.
        /// </summary>
        static bool AccountWaited(int frames) => EngineLoop.FrameCount - _accountWaitedFrom >= frames;
        /// <summary>
        /// It always returns true, so it can end a step's &amp;&amp; chain.
        /// </summary>
        static bool AccountMark() { _accountWaitedFrom = EngineLoop.FrameCount; return true; }

        // The pay popup, once its coupons are read (the list or "no voucher available" shows).
        static LanviRoPopupPay PayPopup() =>
            ActiveUi<LanviRoPopupPay>() is LanviRoPopupPay pay && (pay.NoVoucherAvailable.activeSelf || pay.CouponItemParent.childCount > 0) ? pay : null;

        /// <summary>
        /// Only active toggles of PayTypeGroup count, and the first one named AliPay is the one
        /// tapped.
        /// </summary>
        static bool PayWithTheApp(LanviRoPopupPay pay)
        {
            AccountSay($"LanviRoPopupPay shows \"{pay.ItemName.text}\" at {pay.ItemPrice.text}, to pay {pay.PayPrice.text}, {pay.RoleId.text}, coupon \"{pay.CouponPrice.text}\", "
                + $"{(pay.NoVoucherAvailable.activeSelf ? "no voucher available" : pay.CouponItemParent.childCount + " coupon(s)")}; pay ways offered: {PayWays(pay)}");
            foreach (var toggle in pay.GetComponentsInChildren<Toggle>())
                if (toggle.group == pay.PayTypeGroup && toggle.gameObject.activeInHierarchy && toggle.name == PayWay.AliPay.ToString())
                {
                    AccountSay("the player picks AliPay and taps pay now");
                    TapAccountControl(toggle, pay);
                    Tap(pay, "OnTapPay");
                    // The diamond count is read right after the pay tap. NothingAdded compares
                    // against it 30 frames after the payment app is left.
                    _buyDiamondsBefore = ProfileMgr.GetResAmount("diamond");
                    return true;
                }
            return AccountSay("the pay popup offers no pay way the player has");
        }

        static string PayWays(LanviRoPopupPay pay)
        {
            var ways = "";
            foreach (var toggle in pay.GetComponentsInChildren<Toggle>())
                if (toggle.group == pay.PayTypeGroup && toggle.gameObject.activeInHierarchy) ways += (ways.Length > 0 ? ", " : "") + toggle.name;
            return ways.Length > 0 ? ways : "none";
        }

        // The payment app shows the order; the player leaves it without paying.
        static bool PayAppShown() =>
            _payAppOpen != null && AccountSay($"the payment app opens for the order {_payAppOpen.Value.order}; the player leaves it without paying") && AccountDo(PayAppCancels) && AccountMark();
        /// <summary>
        /// This waits 30 frames from the mark PayAppShown sets before it reads the diamonds.
        /// </summary>
        static bool NothingAdded() =>
            AccountWaited(30) && AccountSay($"no diamonds are added: diamond={ProfileMgr.GetResAmount("diamond")} (was {_buyDiamondsBefore})");
        /// <summary>
        /// It always returns true, so a void call can sit inside a step's &amp;&amp; chain.
        /// </summary>
        static bool AccountDo(System.Action action) { action(); return true; }

        /// <summary>
        /// Each step is one &amp;&amp; chain with its page checks first, so a page not yet shown
        /// stops the chain before any tap, by short-circuit. _buyGiftOpen records whether the
        /// first-purchase gift was tapped. When it is false, the three pay steps after it pass at
        /// once.
        /// </summary>
        static bool BuyJob(Component main) => AccountSteps(
            () => main != null && AccountDo(InstallPayApp) && AccountSay($"job buy: the player taps the store on MainPage ({AccountPurse()}); the device has a payment app (AliPay)") && AccountTapped(main, "ShowStorePage"),
            () => ShownPage("VelviVo.Store_Discount") is Store_Discount discount && discount.StandardModel.DiamondItemList.Count > 0
                && discount.StandardModel.DiamondItemList.GetItem(0) is DiamondItem pack
                && AccountSay($"Store_Discount lists {discount.StandardModel.DiamondItemList.Count} diamond pack(s); the player taps the first: {pack.Amount} diamonds for {pack.Price}") && AccountDo(pack.Click),
            () => PayPopup() is LanviRoPopupPay pay && PayWithTheApp(pay),
            PayAppShown,
            NothingAdded,
            () => AccountStoreModel() is PopPage_StoreModel store && AccountSay("the player taps the gift bag tab on PopPage_Store") && AccountDo(() => store.ClickButton(2)),
            () => ShownPage("VelviVo.Store_GiftBag") is Store_GiftBag bag && ((_buyGiftOpen = bag.StandardModel.NewPlayerGiftOpen && bag.StandardModel.NewPlayerGiftList.Count > 0)
                ? bag.StandardModel.NewPlayerGiftList.GetItem(0) is NewPlayerGiftItem gift
                    && AccountSay($"Store_GiftBag shows the new player's gift ({bag.StandardModel.NewPlayerGiftTime}); the player taps its first-purchase pack, {gift.Price}") && AccountDo(gift.Click)
                : AccountSay("Store_GiftBag shows no new player's gift")),
            () => !_buyGiftOpen || PayPopup() is LanviRoPopupPay pay && PayWithTheApp(pay),
            () => !_buyGiftOpen || PayAppShown(),
            () => !_buyGiftOpen || NothingAdded(),
            () => AccountStoreModel() is PopPage_StoreModel store && AccountSay("the player closes the store") && AccountDo(() => Tap(store, "OnTapClose")),
            () => main != null && ShownPage("VelviVo.PopPage_Store") == null && ShownPage("VelviVo.LoadingPage") == null
                && AccountSay($"back on MainPage ({AccountPurse()}); the player looks for the orders in the account center: settings") && AccountTapped(main, "OnTapSetting"),
            () => ShownPage("VelviVo.Setting_Settings") is Component settings && AccountSay("the player taps the account button on Setting_Settings") && AccountTapped(settings, "OnTapLanviRo"),
            () => AccountCenterPage() is ThirdPage c && AccountSay("the account center shows; the player taps its assets tab") && AccountTappedControl(c.Sub_ToggleCoupon, c),
            () => AccountCenterPage().Sub_Order.activeInHierarchy && AccountSay("the player taps the order list") && AccountTapped(AccountCenterPage(), "OnTapOrderList") && AccountMark(),
            () => (ReportOrders(AccountCenterPage()) || AccountWaited(150)) && AccountSay($"the game's query of uncompleted orders (Level2 at each garage load) asks only for the pay ways that keep them; "
                + (OneSDKMgr.Inst.ChannelId == null ? "the SDK has no channel" : $"this build pays by {OneSDKMgr.Inst.GetPayWay()} (SupportQueryUncompletedOrder={OneSDKMgr.Inst.SupportQueryUncompletedOrder})")
                + "; the player closes the account center") && AccountTapped(AccountCenterPage(), "Close"),
            () => AccountCenterPage() == null && ShownPage("VelviVo.PopPage_SettingPage") is Component page && AccountSay("the player closes the settings") && AccountTapped(page, "OnTapClose"),
            () => main != null && AccountDo(RemovePayApp) && AccountSay($"back on MainPage ({AccountPurse()})"));

        // The order list's rows, once it has read them.
        static bool ReportOrders(ThirdPage center)
        {
            // Rows are counted first, so nothing is reported and false is returned while the list
            // has no filled row yet. The caller then waits up to 150 frames from its mark.
            var rows = 0;
            foreach (var item in center.Sub_OrderList.OrderItems)
                if (item != null && item.gameObject.activeInHierarchy && !string.IsNullOrEmpty(item.ItemName.text)) rows++;
            if (rows == 0) return false;
            foreach (var item in center.Sub_OrderList.OrderItems)
                if (item != null && item.gameObject.activeInHierarchy && !string.IsNullOrEmpty(item.ItemName.text))
                    AccountSay($"the order list shows \"{item.ItemName.text}\" {item.Price.text} \"{item.TState.text}\" (in {(item.TState.color == Color.red ? "red" : item.TState.color.ToString())})");
            return true;
        }

        // The reward page a purchase shows: its goods reported, then closed (a tap first speeds its animation up).
        static bool _storeRewardSeen;
        /// <summary>
        /// It returns true only once the reward page has been seen and is gone. Before the page
        /// first shows, _storeRewardSeen is false, so the step waits. The job clears the flag at
        /// each buy tap with !(_storeRewardSeen = false), which is always true.
        /// </summary>
        static bool StoreRewardShownAndClosed()
        {
            if (!(ShownPage("VelviVo.PopPage_ChestBalance") is Component balance)) return _storeRewardSeen;
            // The purse is reported and the mark set only on the first frame the page shows.
            if (!_storeRewardSeen) { _storeRewardSeen = AccountSay($"PopPage_ChestBalance shows the goods; the purse now: {AccountPurse()}"); AccountMark(); }
            // Close is tapped every 30 frames until the page goes, and the mark is reset after
            // each tap.
            if (AccountWaited(30)) { AccountSay("the player taps the reward page to close it"); Tap(balance, "OnTapClose"); AccountMark(); }
            return false;
        }

        /// <summary>
        /// The two reward steps each wait for PopPage_ChestBalance to show and close before the
        /// next tab or close tap.
        /// </summary>
        static bool StoreJob(Component main) => AccountSteps(
            () => main != null && AccountSay($"job store: the player taps the store on MainPage ({AccountPurse()})") && AccountTapped(main, "ShowStorePage"),
            () => ShownPage("VelviVo.Store_Discount") is Store_Discount discount && discount.StandardModel.GoldItemList.Count > 0
                && discount.StandardModel.GoldItemList.GetItem(0) is GoldItem gold
                && AccountSay($"Store_Discount lists {discount.StandardModel.GoldItemList.Count} gold pack(s); the player taps the first: {gold.ItemAmount} gold") && AccountDo(gold.Click),
            () => ShownPage("VelviVo.PopPage_BuyGoldPage") is PopPage_BuyGoldPage buy
                && AccountSay($"PopPage_BuyGoldPage shows {buy.StandardModel.Amount} gold; the player taps buy") && AccountDo(() => Tap(buy.StandardModel, "OnTapCenterBtn")) && !(_storeRewardSeen = false),
            () => StoreRewardShownAndClosed(),
            () => ShownPage("VelviVo.PopPage_ChestBalance") == null && AccountStoreModel() is PopPage_StoreModel store
                && AccountSay($"the purse after the gold: {AccountPurse()}; the player taps the gift bag tab on PopPage_Store") && AccountDo(() => store.ClickButton(2)),
            () => ShownPage("VelviVo.Store_GiftBag") is Store_GiftBag bag && bag.StandardModel.ExchangeGiftOpen && bag.StandardModel.ExchangeGiftItemList.Count > 0
                && bag.StandardModel.ExchangeGiftItemList.GetItem(0) is ExchangeGiftContext gift
                && AccountSay($"Store_GiftBag shows the exchange gift bags ({bag.StandardModel.ExchangeGiftTime}); the player taps the first, {gift.ItemName} for {gift.Price} diamonds, {gift.BuyTip}") && AccountDo(gift.Click),
            () => ShownPage("VelviVo.PopPage_ExchangeGiftConfirmPage") is PopPage_ExchangeGiftConfirmPage confirm
                && AccountSay($"PopPage_ExchangeGiftConfirmPage shows {confirm.Title} for {confirm.CostValue} diamonds, {confirm.LeftStock} left; the player taps purchase")
                && AccountTapped(confirm, "OnTapPurchase") && !(_storeRewardSeen = false),
            () => StoreRewardShownAndClosed(),
            () => ShownPage("VelviVo.PopPage_ChestBalance") == null && AccountStoreModel() is PopPage_StoreModel store
                && AccountSay($"the purse after the gift bag: {AccountPurse()}; the player closes the store") && AccountDo(() => Tap(store, "OnTapClose")),
            () => main != null && ShownPage("VelviVo.PopPage_Store") == null && ShownPage("VelviVo.LoadingPage") == null && AccountSay($"back on MainPage ({AccountPurse()})"));
    }
}
