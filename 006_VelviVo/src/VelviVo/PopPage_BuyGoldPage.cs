/*
 * Shows a popup for buying an amount of gold at a given price. Callers build the page parameters
 * with HashParam, which fills one static PageParam shared by every call. OnBringIn copies each
 * present key into the model, turning the price into a cost icon, value text and a white or red
 * color for affordability. The model's center button runs the stored action once, clears it and
 * closes the page.
 */
using System;

using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class PopPage_BuyGoldPage : AbstractPage<PopPage_BuyGoldPageModel>
    {
        public override void OnBringIn()
        {
            if (Param.ContainsKey("Title"))
                StandardModel.Title = LocalizeUtils.ToTitleUpper(Convert.ToString(Param["Title"]));
            if (Param.ContainsKey("Icon"))
                StandardModel.Icon = Convert.ToString(Param["Icon"]);
            if (Param.ContainsKey("Amount"))
                StandardModel.Amount = Convert.ToInt32(Param["Amount"]);
            if (Param.ContainsKey("Price"))
            {
                // The "Price" value must be a ResCost, or this cast throws.
                var priceCost = (ResCost)Param["Price"];
                StandardModel.CostIcon = UIDataUtils.GetCostSprite(priceCost.CostType);
                StandardModel.CostValue = priceCost.CostValue.ToString();
                // Red text marks a price the player cannot currently afford.
                StandardModel.CostColor = ResHelper.IsResEnough(priceCost) ? UIDataUtils.WHITE_TXT_COLOR : UIDataUtils.RED_TXT_COLOR;
            }
            if (Param.ContainsKey("CBtnAction"))
                StandardModel.CenterBottonAction = (Action)Param["CBtnAction"];
        }

        public override void OnCreate()
        {
        }

        /// <summary>
        /// Returns the same shared instance on every call, so a second call overwrites the values
        /// of the first; all five keys are always written, a missing action as null.
        /// </summary>
        public static PageParam HashParam(string title, string icon, int amount,ResCost price, Action CenterBottonAction = null)
        {
            SetValue("Title", title);
            SetValue("Icon", icon);
            SetValue("Amount", amount);
            SetValue("Price", price);
            SetValue("CBtnAction", CenterBottonAction);
            return cacheParam;
        }

        /// <summary>
        /// Overwrites the key if present and adds it otherwise, so the shared instance can be
        /// refilled on each call.
        /// </summary>
        private static void SetValue<T>(string key, T value)
        {
            if (cacheParam.ContainsKey(key))
                cacheParam[key] = value;
            else
                cacheParam.Add(key, value);
        }

        /// <summary>
        /// One instance for the whole program, created once and reused by HashParam.
        /// </summary>
        private static readonly PageParam cacheParam = new PageParam();
    }

    public class PopPage_BuyGoldPageModel : AbstractModel
    {
        /// <summary>
        /// Set from the page parameters in OnBringIn and run at most once per setting by
        /// OnTapCenterBtn.
        /// </summary>
        public Action CenterBottonAction;
        public readonly UIBinding.Property<string> _privateCostIconProperty = new UIBinding.Property<string>();
        public readonly UIBinding.Property<string> _privateCostValueProperty = new UIBinding.Property<string>();
        public readonly UIBinding.ColorProperty _privateCostColorProperty = new UIBinding.ColorProperty();
        private readonly UIBinding.IntProperty _privateAmountProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
		public PopPage_BuyGoldPageModel(AbstractPage basePage) : base(basePage)
        {
        }

        public void OnTapCenterBtn()
        {
            CenterBottonAction?.Invoke();
            // Cleared after running so a second tap cannot repeat the action.
            CenterBottonAction = null;
            OnTapClose();
        }

        public string CostIcon
        {
            get => _privateCostIconProperty.GetValue();
            set => _privateCostIconProperty.SetValue(value, notifyIfForceSetValue: false);
        }
        public string CostValue
        {
            get => _privateCostValueProperty.GetValue();
            set => _privateCostValueProperty.SetValue(value, notifyIfForceSetValue: false);
        }
        public Color CostColor
        {
            get => _privateCostColorProperty.GetValue();
            set => _privateCostColorProperty.SetValue(value, notifyIfForceSetValue: false);
        }
        public int Amount
        {
            get => _privateAmountProperty.GetValue();
            set => _privateAmountProperty.SetValue(value, notifyIfForceSetValue: false);
        }
        public string Icon
        {
            get => _privateIconProperty.GetValue();
            set => _privateIconProperty.SetValue(value, notifyIfForceSetValue: false);
        }
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value, notifyIfForceSetValue: false);
        }
    }
}
