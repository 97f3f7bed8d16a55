/*
 * Runs the popup where a team sets how much to bid for one territory region and then submits that
 * bid. On bring-in the region id comes from the page parameters, and InitPopPage derives the
 * allowed price range and the current bidder from config and the territory profile. Every change
 * of the amount (the step buttons, the end of typing, the initial fill) goes through SetCost,
 * which clamps it and works out any diamond shortfall. Declaring first runs the purchase workflow
 * for the cost, and the bid itself is sent from RequestDeclare. A one-second repeating RefreshTime
 * updates the remaining-time text, and the listeners and timer added in OnBringIn are removed in
 * OnDismiss.
 */
using DG.Tweening;
using System;
using UIBinding;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Dravinix;
using Dravinix.Realtime;

namespace VelviVo
{
    public class PopPage_DeclareWarFee : AbstractPage
    {
        private readonly IntProperty             _privatePreCostProperty           = new IntProperty();
        private readonly IntProperty             _privateCurCostProperty           = new IntProperty();
        private readonly IntProperty             _privateOwnMoneyProperty          = new IntProperty();
        private readonly Property<string>        _privateTitleProperty             = new Property<string>();
        private readonly Property<string>        _privateBidNumberProperty         = new Property<string>();
        private readonly Property<string>        _privateTeamProperty              = new Property<string>();
        private readonly Property<string>        _privateTeamAvatarProperty        = new Property<string>();
        private readonly Property<string>        _privateDeclareDesProperty        = new Property<string>();
        private readonly BoolProperty            _privateHideBottomProperty        = new BoolProperty();
        private readonly Property<string>        _privateExchangeDiamondProperty   = new Property<string>();
        private readonly Property<bool>          _privateIsProlongProperty  = new Property<bool>();
        private readonly Property<string>        _privateLeftTimeProperty  = new Property<string>();

        public int PreCost { get { return _privatePreCostProperty.GetValue(); } set { _privatePreCostProperty.SetValue(value, false); } }
        public int CurCost { get { return _privateCurCostProperty.GetValue(); } set { _privateCurCostProperty.SetValue(value, false); } }
        public int OwnMoney { get { return _privateOwnMoneyProperty.GetValue(); } set { _privateOwnMoneyProperty.SetValue(value, false); } }
        public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value, false); } }
        public string BidNumber { get { return _privateBidNumberProperty.GetValue(); } set { _privateBidNumberProperty.SetValue(value, false); } }
        public string Team { get { return _privateTeamProperty.GetValue(); } set { _privateTeamProperty.SetValue(value, false); } }
        public string TeamAvatar { get { return _privateTeamAvatarProperty.GetValue(); } set { _privateTeamAvatarProperty.SetValue(value, false); } }
        public string DeclareDes { get { return _privateDeclareDesProperty.GetValue(); } set { _privateDeclareDesProperty.SetValue(value, false); } }
        public bool HideBottom { get { return _privateHideBottomProperty.GetValue(); } set { _privateHideBottomProperty.SetValue(value, false); } }
        public string ExchangeDiamond { get { return _privateExchangeDiamondProperty.GetValue(); } set { _privateExchangeDiamondProperty.SetValue(value, false); } }
        public bool IsProlong { get { return _privateIsProlongProperty.GetValue(); } set { _privateIsProlongProperty.SetValue(value, false); } }
        public string LeftTime { get { return _privateLeftTimeProperty.GetValue(); } set { _privateLeftTimeProperty.SetValue(value, false); } }
        public LayoutElement layoutElement; //实时刷新输入框的大小
        public CustomUI.CustomInputField inputField; //需要对InputField单独处理，之前用的 InputField组件功能不完善

        /// <summary>
        /// OnSubCnt and OnAddCnt move CurCost by this amount before clamping, e.g. from 6000 to
        /// 5000 or to 7000.
        /// </summary>
        public const int PerUnitStep = 1000; //每次调节单位  

        /// <summary>
        /// Region being bid on, read from the SelectRegion page parameter; 0 when that parameter is
        /// absent.
        /// </summary>
        private int regionId = 0;
        /// <summary>
        /// Lowest allowed bid, recomputed by InitPopPage; SetCost raises anything below it to this
        /// value.
        /// </summary>
        private int minPrice = 0;
        /// <summary>
        /// Highest allowed bid, taken from the level's price config; SetCost lowers anything above
        /// it to this value.
        /// </summary>
        private int maxPrice = 0;

        public override void OnCreate()
        {
            Title = Dravinix.LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("DeclareWarButton"));
            // Digit characters are returned unchanged; any other character is mapped to '\0'.
            inputField.onValidateInput = delegate (string text, int index, char addedChar) //限制输入非数字
            {
                if (addedChar >= '0' && addedChar <= '9')
                {
                    return addedChar;
                }
                return '\0';
            };
        }

        public override void OnBringIn()
        {
            HideBottom = true;
            // The region must be set before InitPopPage, which reads its config and record; a
            // missing parameter falls back to region 0.
            regionId = Param.ContainsKey("SelectRegion") ? (int)Param["SelectRegion"] : 0;
            InitPopPage();
            inputField.onEndEdit.AddListener(EndEditorCallback);
            inputField.onValueChanged.AddListener(OnInputChange);
            // RefreshTime runs at once and then every second until CancelInvoke in OnDismiss;
            // removing the listeners there keeps them from stacking up when the page is brought in
            // again.
            InvokeRepeating("RefreshTime", 0.0f, 1.0f);
        }

        public override void OnDismiss(bool destroyed)
        {
            inputField.onEndEdit.RemoveListener(EndEditorCallback);
            inputField.onValueChanged.RemoveListener(OnInputChange);
            CancelInvoke();
        }

        /// <summary>
        /// Recomputes the bid-period state on each tick from the server timestamp rather than
        /// counting down locally. When the region has no record, the prolong flag is cleared and
        /// LeftTime keeps its old text. LeftTime is rewritten only in the prolonged state, and a
        /// negative remainder is shown as zero.
        /// </summary>
        private void RefreshTime()
        {
            TerritoryCfgItem territoryData = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(regionId);
            TerritoryRegionRecord territoryRecord = ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(regionId);
            double curTime = TimeManager.Inst.ServerTimestamp;
            if(territoryRecord == null)
            {
                IsProlong = false;
                return;
            }
            double bidLeftSeconds = 0.0;
            bool isProlong = false;
            CfgDataCollection.GetTerritoryCfgData().IsTerritoryInBidPeriod(territoryRecord.bTime, territoryData.tag, curTime, out bidLeftSeconds, out isProlong);
            IsProlong = isProlong;
            if(IsProlong)
            {
                if(bidLeftSeconds < 0.0)
                {
                    bidLeftSeconds = 0.0;
                }
                LeftTime = LanguageManager.GetAddColonValue("DeclareWarRemainTime") + TimeFormatter.FormatTime(bidLeftSeconds, TimeFormatter.TimeUnitType.TwoLevel);
            }
        }
        /// <summary>
        /// Reads the region's config and record and closes the page at once if either is missing.
        /// Otherwise the floor is the current bid plus the level's addPrice, or the level's
        /// basePrice when the current bid is 0; e.g. a current bid of 5000 with addPrice 1000 gives
        /// a floor of 6000. The ceiling is the level's maxPrice, and the amount starts at the
        /// floor.
        /// </summary>
        public void InitPopPage()
        {
            var territoryCfgItem = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(regionId);
            var territoryRecord = ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(regionId);
            if (territoryCfgItem == null || territoryRecord == null)
            {
                OnTapClose();
                return;
            }
            // The current price and the bid count are both read for the sequence returned here.
            int curWeekBidSeq = ProfileMgr.TerritoryProfile.GetThisWeekBidSeq();
            BidPriceCfgItem bidPriceItem = CfgDataCollection.GetTerritoryCfgData().GetBidPriceCfgItem(territoryCfgItem.level);
            int curPrice = territoryRecord.GetCurrentBidPrice(curWeekBidSeq);
            minPrice = (curPrice) > 0 ? (curPrice + bidPriceItem.addPrice) : (bidPriceItem.basePrice);
            maxPrice = bidPriceItem.maxPrice;
            Team = territoryRecord.BidderTeamName;
            TeamAvatar = territoryRecord.BidderTeamAvatar.ToString();
            // PreCost shows the standing bid, which is 0 when nobody has bid.
            PreCost = curPrice;
            int bidCnt = territoryRecord.GetCurrentBidCnt(curWeekBidSeq);
            // With no bids the bid-count line is blank; otherwise the count is inserted into the
            // localized text as white rich text.
            BidNumber = (bidCnt == 0) ? string.Empty : LanguageManager.GetValue("BidNumber", LanguageManager.GetRT(bidCnt, "color", "#FFFFFF"));
            DeclareDes = LanguageManager.GetValue("RequireMoreDeclarationCost", bidPriceItem.basePrice, bidPriceItem.addPrice);
            // The starting amount also passes through SetCost, so the input width and the diamond
            // text are set along with it.
            SetCost(minPrice);
            OwnMoney = ProfileMgr.TeamProfile.Money;
        }

        public void OnSubCnt()
        {
            int targetPrice = CurCost - PerUnitStep;
            SetCost(targetPrice);
        }

        public void OnAddCnt()
        {
            int targetPrice = CurCost + PerUnitStep;
            SetCost(targetPrice);
        }

        /// <summary>
        /// Runs when editing ends. Empty text is put back to the current amount. The text is not
        /// parsed here; SetCost then re-clamps CurCost and shows a tip if it lies outside the
        /// range.
        /// </summary>
        private void EndEditorCallback(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                inputField.text = CurCost.ToString();
            }
            SetCost(CurCost);
        }

        /// <summary>
        /// Fits the field to its text: the preferred width is measured with an 800 maximum width,
        /// and the layout element's minimum width follows it.
        /// </summary>
        private void OnInputChange(string text)
        {
            TextInterceptionMgr.Init(true);
            var vector = TextInterceptionMgr.Inst.GetTextPreferredRectSize2(text, 800.0f, 34, 0);
            layoutElement.minWidth = vector.x + 3.0f; //比文本宽度多3个像素
        }

        /// <summary>
        /// 将费用限制在最低价与最高价之间
        /// </summary>
        private void SetCost(int price)
        {
            // An amount below the floor is raised to it, with a tip; an amount above the ceiling
            // is lowered, with a tip that names maxPrice. Because the checks run in this order, a
            // floor above the ceiling would end on maxPrice with both tips shown.
            if (price < minPrice)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("DeclarationFeeNotEnough"), Color.white);
                price = minPrice;
            }
            if (price > maxPrice)
            {
                price = maxPrice;
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("DeclarationFeeUpperLimit", maxPrice), Color.white);
            }
            // The width is refreshed from the clamped value, because the clamped amount can differ
            // from what was typed.
            OnInputChange(price.ToString());
            CurCost = price;
            // Uses the team's money at this moment, not the OwnMoney value captured in
            // InitPopPage.
            int ownMTNum = ProfileMgr.TeamProfile.Money;
            if (CurCost <= ownMTNum)
            {
                ExchangeDiamond = string.Empty;
            }
            else
            {
                // The shortfall is turned into diamonds by float division and rounded up; e.g. a
                // cost of 12000 with 10000 owned and a rate of 300 gives 2000 / 300 ≈ 6.67, so 7
                // diamonds.
                float mTByDiamondNum = CfgDataCollection.GetMiscCfgData().DM_TeamMoney;
                int des = Mathf.CeilToInt((CurCost - ownMTNum) / mTByDiamondNum);
                ExchangeDiamond = LanguageManager.GetValue("LegionCashNotEnough", des, "Diamond_Big", "0.25");
            }
        }

        public void OnTapDeclare()
        {
            // The amount is checked against the floor again before any purchase starts; a low
            // amount is only re-clamped and no bid is sent.
            if (CurCost < minPrice)
            {
                SetCost(CurCost);
                return;
            }
            ResCost resCost = new ResCost("moneyT", CurCost);
            // RequestDeclare is handed to the purchase workflow for this moneyT cost; the two
            // trailing arguments are null.
            PurchaseWorkflow.Inst.StartPurchase(resCost, RequestDeclare, null, null);
        }

        private void RequestDeclare()
        {
            // The team's bid count is read before the request, so the callback counts the new bid
            // itself: with a limit of 3 and 1 earlier bid, 3 - 1 - 1 = 1 remains and the tip names
            // it; at 0 or below, the plain success tip is shown.
            int bidCnt = ProfileMgr.TerritoryProfile.BidTerritoryCount(UserProfile.Inst.TeamId);
            ProfileMgr.TerritoryProfile.BidTerritory(regionId, CurCost).OnRequestCompleted(delegate (JsonRPCResult result)
            {
                object o;
                // A reply with an "#Error" entry shows the matching declare tip and skips both the
                // success tip and the analytics call.
                if (result.TryGetValue("#Error", out o))
                {
                    DisplayBidErrorTip(Convert.ToInt32(o));
                    return;
                }
                var cfg = CfgDataCollection.GetTerritoryCfgData();
                int remainBidCnt = cfg.BidCntLimit - bidCnt - 1;
                if (remainBidCnt > 0)
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("DeclarationSuccessfulTip",remainBidCnt));
                else
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("DeclarationSuccessful"));

                GA.GameAnalysis.GA_Bid(regionId);
            });
            // The page closes right after the request is sent, without waiting for the reply; the
            // reply callback still shows its tips.
            OnTapClose();
        }

        /// <summary>
        /// 申请领地出错通知
        /// </summary>
        private static void DisplayBidErrorTip(int errNum)
        {
            // The error number is cast straight to the declare status enum of the territory info
            // page.
            TerritoryInfoPage.ShowDeclareTips((TerritoryInfoPage.DeclareStatus)errNum);
        }

        /// <summary>
        /// Reruns InitPopPage, which refreshes the range and bidder details and also resets the
        /// amount to the floor.
        /// </summary>
        private void OnTerritoryUpdate()
        {
            InitPopPage();
        }
    }
}
