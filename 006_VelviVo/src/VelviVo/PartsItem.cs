/*
 * One row in the equipment page's material list. SetUp stores the part type and count, picks its
 * cost sprite and marks the row active only when the count is above zero. Tapping the row opens a
 * bubble with the part's localized name and description. The bubble's button opens
 * PopPage_Exchange with the conversion detail, and confirming that popup sends an exchange request
 * and shows a success tip.
 */
using System;
using Dravinix;

namespace VelviVo
{
    public class PartsItem : UIBinding.ItemContext {
        public string PartType;

        public void OnTapOwnPart()
        {
            string name = LocalizeUtils.GetPartsName(PartType);
            string desc = LocalizeUtils.GetPartsDesc(PartType);
            // This only sets the bubble's buttonActive flag; the exchange action below is attached
            // whether or not the part can be converted.
            bool canConverted = ResHelper.CanGearConvertToOther(PartType);
            MonoSingletonAC<BubbleManager>.Inst.Show("PartsBubble", BubbleDirection.Top, PageParam.Hash("title", LanguageManager.GetValue(name), "msg", LanguageManager.GetValue(desc), "buttonActive", canConverted, "action", new Action(
                () => {
                    string fromCostType = LocalizeUtils.GetCostTypeName(PartType);
                    // The target type and both amounts come back as out values and are captured by
                    // the nested lambdas, so the success tip later reuses toPartType and
                    // convertValue.
                    ResHelper.CheckGearConvertDetail(PartType, out string toPartType, out int originValue, out int convertValue);
                    string toCostType = LocalizeUtils.GetCostTypeName(toPartType);
                    PageMgr.ShowPopPage<PopPage_Exchange>(PageParam.Hash("title", LanguageManager.GetValue("ExchangeTitle", fromCostType), "tips", LanguageManager.GetValue("ExchangeConfirmation", fromCostType, toCostType), "fromResId", PartType, "toResId", toPartType, "originValue", originValue, "convertValue", convertValue, "action", new Action(
                        () => {
                            // Convertibility is checked again when the exchange popup is
                            // confirmed, which can happen after counts have changed; if it fails,
                            // no request is sent and nothing is shown.
                            if (ResHelper.CanGearConvertToOther(PartType)) {
                                Client.BlockedRequest("StoreLogic:ExchangeParts", PartType)
                                    .OnRequestSuccess(_ => {
                                        // The tip text uses the amount captured when the exchange
                                        // popup was opened, not anything read from the server
                                        // response.
                                        MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("ExchangeSuccessfulTip", LocalizeUtils.GetCostTypeName(toPartType), convertValue));
                                    });
                            }
                        }
                    )));
                }
            )));
        }

        readonly UIBinding.IntProperty _privateCostValueProperty = new UIBinding.IntProperty();
        public int CostValue
        {
            get => _privateCostValueProperty.GetValue();
            set => _privateCostValueProperty.SetValue(value);
        }

        readonly UIBinding.Property<string> _privateCostIconProperty = new UIBinding.Property<string>();
        public string CostIcon
        {
            get => _privateCostIconProperty.GetValue();
            set => _privateCostIconProperty.SetValue(value);
        }

        readonly UIBinding.BoolProperty _privateActiveProperty = new UIBinding.BoolProperty();
        public bool Active
        {
            get => _privateActiveProperty.GetValue();
            set => _privateActiveProperty.SetValue(value);
        }

        readonly UIBinding.BoolProperty _privateColorVisibleProperty = new UIBinding.BoolProperty();
        public bool ColorVisible {
            get => _privateColorVisibleProperty.GetValue();
            set => _privateColorVisibleProperty.SetValue(value);
        }

        /// <summary>
        /// The page calls this for every row on each refresh; ColorVisible is not touched here and
        /// is set by the caller right after.
        /// </summary>
        public void SetUp(string type, int val) {
            this.PartType = type;
            this.CostValue = val;
            this.CostIcon = UIDataUtils.GetCostSprite(type, false);
            // Example: a count of 0 leaves the row inactive, and any count of 1 or more makes it
            // active.
            this.Active = val > 0;
        }
    }
}
