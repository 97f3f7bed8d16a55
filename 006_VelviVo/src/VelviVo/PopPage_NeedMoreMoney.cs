/*
 * Shows a popup for missing resources. It either offers to cover them with diamonds or sends the
 * player to the diamond store. OnBringIn reads the missing costs, a callback, a close handler and
 * an extra diamond amount from Param. It then chooses the mode, sets the texts and fills LackList
 * with one CostResModel per missing cost. OnTapOK routes to the store or to the diamond use.
 * OnRefresh re-runs the whole setup, and OnFinishDismiss empties Param and LackList for the next
 * show.
 */
using System.Collections.Generic;
using UnityEngine;

// ReSharper disable once CheckNamespace

namespace VelviVo
{
    /// <summary>
    /// One row of the lack list: a cost icon, an amount text, a scale and an enough flag, filled
    /// from a reward or a cost.
    /// </summary>
    public class CostResModel : UIBinding.ItemContext
    {
        public string ResId { get; set; }
        [DatabindingProperty]
        public string Icon { get; set; }

        private int _val;
        public int Val
        {
            get => _val;
            set
            {
                _val = value;
                // The bound text is the plain number when ResId is null or empty. Otherwise
                // ResHelper.GetAmountDesc formats it for that resource, so set ResId before Val,
                // as both Init methods do.
                _privateValProperty.SetValue(string.IsNullOrEmpty(ResId) ? value.ToString() : Dravinix.ResHelper.GetAmountDesc(ResId, value), false);
            }
        }

        private readonly UIBinding.Property<string> _privateValProperty = new UIBinding.Property<string>();

        [DatabindingProperty]
        public Vector3 Scale { get; set; }

        [DatabindingProperty(true)]
        public bool MoneyEnough { get; set; }

        public void Init(Dravinix.RewardContentItem reward)
        {
            ResId = reward.resId;
            Icon = Dravinix.UIDataUtils.GetCostSprite(reward.resId);
            Val = reward.amount;
            // Rewards draw at 0.8 scale and costs at full scale; the page shrinks some cost
            // categories further.
            Scale = 0.8f * Vector3.one;
            MoneyEnough = true;
        }

        public void Init(Dravinix.ResCost cost)
        {
            ResId = cost.CostType;
            Icon = Dravinix.UIDataUtils.GetCostSprite(cost.CostType);
            Val = cost.CostValue;
            Scale = Vector3.one;
            MoneyEnough = true;
        }
    }

    public class PopPage_NeedMoreMoney : AbstractPage
    {
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            // Null passes through unchanged; any other title is converted with ToTitleUpper before
            // it is bound.
            set => _privateTitleProperty.SetValue(value != null ? Dravinix.LocalizeUtils.ToTitleUpper(value) : null, false);
        }

        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();

        [DatabindingProperty]
        public bool UseDiamond { get; set; }

        [DatabindingProperty]
        public int NeedDiamond { get; set; }

        [DatabindingProperty]
        public Color NeedDiamondColor { get; set; }

        [DatabindingProperty]
        public string Warn { get; set; }

        [DatabindingProperty]
        public string LeftBtnTxt { get; set; }

        [DatabindingProperty]
        public string RightBtnTxt { get; set; }

        [DatabindingProperty(true)]
        public bool CloseVisible { get; set; }

        [DatabindingProperty]
        public UIBinding.Collection<CostResModel> LackList { get; } = new UIBinding.Collection<CostResModel>();

        /// <summary>
        /// May hold the very list object passed in through Param.
        /// </summary>
        private List<Dravinix.ResCost> missingList = new List<Dravinix.ResCost>();

        private System.Action callBack;
        private System.Action _onTapClose;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            // A fresh list replaces the old one instead of Clear, because the old one may be the
            // caller's own list.
            if (missingList.Count > 0)
            {
                missingList = new List<Dravinix.ResCost>();
            }

            if (callBack != null)
            {
                callBack = null;
            }

            if (Param.ContainsKey("missingList"))
            {
                missingList = (List<Dravinix.ResCost>) Param["missingList"];
            }

            if (Param.ContainsKey("handle"))
            {
                callBack = (System.Action) Param["handle"];
            }

            _onTapClose = null;
            if (Param.ContainsKey("onTapClose"))
            {
                _onTapClose = (System.Action) Param["onTapClose"];
            }

            // Extra diamonds added on top of what the missing resources cost.
            int diamond = 0;
            if (Param.ContainsKey("diamond"))
            {
                diamond = (int) Param["diamond"];
            }

            int count = missingList.Count;
            if (count > 0)
            {
                bool hasDiamond = false;
                for (int i = 0; i < count; i++)
                {
                    // If diamond itself is among the missing costs, diamonds cannot pay for the
                    // rest, so the page falls back to the store prompt.
                    if (missingList[i].CostType == "diamond")
                    {
                        hasDiamond = true;
                        break;
                    }
                }

                UseDiamond = !hasDiamond;
                if (!UseDiamond)
                {
                    Title = LanguageManager.GetValue("NotEnoughDiamond");
                    Warn = LanguageManager.GetValue("MoreDiamond");
                    LeftBtnTxt = LanguageManager.GetValue("Cancel");
                    RightBtnTxt = LanguageManager.GetValue("Store");
                }
                else
                {
                    // Example: missing costs worth 30 diamonds plus a diamond parameter of 20 give
                    // NeedDiamond 50. If 50 diamonds are not enough, the page switches to the
                    // store prompt.
                    NeedDiamond = Dravinix.ResHelper.CalDiamondForMissing(missingList) + diamond;
                    if (Dravinix.ResHelper.IsResEnough("diamond", NeedDiamond))
                    {
                        Title = LanguageManager.GetValue("UseDiamond");
                        Warn = LanguageManager.GetValue("BuyMissingResources");
                        NeedDiamondColor = Dravinix.ResHelper.GetResAmount("diamond") < NeedDiamond
                            ? Dravinix.UIDataUtils.RED_TXT_COLOR
                            : Color.white;
                    }
                    else
                    {
                        UseDiamond = false;
                        Title = LanguageManager.GetValue("NotEnoughDiamond");
                        Warn = LanguageManager.GetValue("MoreDiamond");
                        LeftBtnTxt = LanguageManager.GetValue("Cancel");
                        RightBtnTxt = LanguageManager.GetValue("Store");
                    }
                }

                for (int i = 0; i < count; i++)
                {
                    Dravinix.ResCost resCost = missingList[i];
                    // Entries with zero or negative value get no row; rows are still taken by the
                    // list index.
                    if (resCost.CostValue <= 0)
                    {
                        continue;
                    }

                    var item = UIBinding.UIBindingHelper.GetItem<CostResModel>(i, LackList);
                    item.Init(resCost);

                    // Diamond costs shrink to 0.6 and key costs to 0.4, replacing the full scale
                    // that Init set.
                    Dravinix.CostCategory cc = Dravinix.ResHelper.GetCostCategory(resCost.CostType);
                    if (cc == Dravinix.CostCategory.diamond)
                    {
                        item.Scale = new Vector3(0.6f, 0.6f, 0.6f);
                    }
                    else if (cc == Dravinix.CostCategory.key)
                    {
                        item.Scale = new Vector3(0.4f, 0.4f, 0.4f);
                    }
                }
            }
        }

        public override void OnRefresh()
        {
            base.OnRefresh();
            // Refreshing rebuilds the page from the same Param, so the mode and the diamond need
            // are recalculated.
            OnBringIn();
        }

        public override void OnFinishDismiss(bool destroyed)
        {
            // Clearing Param and LackList keeps the next show from reusing old keys or rows.
            Param.Clear();
            LackList.Clear();

            base.OnFinishDismiss(destroyed);
        }

        private void OnTapShop()
        {
            PageMgr.HideAllPopPage(false);
            PageHepler.ToStore(PageHepler.StoreType.Diamond);
        }

        private void OnTapUseDiamond()
        {
            // The balance is checked again at tap time. If it has dropped, the page is rebuilt,
            // likely into the store prompt, instead of hiding.
            if (Dravinix.ResHelper.IsResEnough("diamond", NeedDiamond))
            {
                Hide(false);
            }
            else
            {
                OnRefresh();
            }

            // The handle runs in both branches, then is cleared so a second tap cannot run it
            // again.
            callBack?.Invoke();
            callBack = null;
        }

        /// <summary>
        /// Click Specific Function Button.
        /// </summary>
        public void OnTapOK()
        {
            // UseDiamond was fixed in OnBringIn, so this picks the same action the texts describe.
            if (!UseDiamond)
            {
                OnTapShop();
                return;
            }

            OnTapUseDiamond();
        }

        protected override void OnTapClose()
        {
            if (_onTapClose != null)
            {
                // The caller's close handler runs before the base close.
                _onTapClose();
            }
            base.OnTapClose();
        }
    }
}
