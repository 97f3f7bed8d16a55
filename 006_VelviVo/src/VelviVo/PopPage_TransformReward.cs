/*
 * Shows a confirmation that turns an amount of one reward into another. OnBringIn reads the source
 * id, amount, callback and texts from the page parameters, then picks the target icon, tip and
 * amount by the source id's prefix. The fields below reach the view through UIBinding properties.
 * OnTapConfirm runs the stored callback at most once and hides the page. OnDismiss drops the
 * callback when the page is dismissed without being destroyed.
 */
using System;
using BindingCore;
using Dravinix;

using Cfg = Dravinix.CfgDataCollection;

namespace VelviVo
{
    public class PopPage_TransformReward : AbstractPage
    {
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        public string Title { get => _privateTitleProperty.GetValue(); set => _privateTitleProperty.SetValue(value, false); }

        private readonly UIBinding.Property<string> _privateFromIconProperty = new UIBinding.Property<string>();
        public string FromIcon { get => _privateFromIconProperty.GetValue(); set => _privateFromIconProperty.SetValue(value, false); }

        private readonly UIBinding.IntProperty _privateFromAmtProperty = new UIBinding.IntProperty();
        public int FromAmt { get => _privateFromAmtProperty.GetValue(); set => _privateFromAmtProperty.SetValue(value, false); }

        private readonly UIBinding.Property<string> _privateToIconProperty = new UIBinding.Property<string>();
        public string ToIcon { get => _privateToIconProperty.GetValue(); set => _privateToIconProperty.SetValue(value, false); }

        private readonly UIBinding.IntProperty _privateToAmtProperty = new UIBinding.IntProperty();
        public int ToAmt { get => _privateToAmtProperty.GetValue(); set => _privateToAmtProperty.SetValue(value, false); }

        private readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();
        public string Tip { get => _privateTipProperty.GetValue(); set => _privateTipProperty.SetValue(value, false); }

        private readonly UIBinding.Property<string> _privateBtnOkProperty = new UIBinding.Property<string>();
        public string BtnOk { get => _privateBtnOkProperty.GetValue(); set => _privateBtnOkProperty.SetValue(value, false); }

        private readonly UIBinding.Property<string> _privateMsgProperty = new UIBinding.Property<string>();
        public string Msg { get => _privateMsgProperty.GetValue(); set => _privateMsgProperty.SetValue(value, false); }

        /// <summary>
        /// Source reward id from the "fromRes" parameter; an empty id matches no prefix and takes
        /// the last branch of OnBringIn.
        /// </summary>
        private string fromResId;
        /// <summary>
        /// Callback passed in as "handle"; it may be null, in which case confirming only hides the
        /// page.
        /// </summary>
        private Action handle;

        public override void OnCreate()
        {
            Title = LanguageManager.GetValue("Tip").ToTitleUpper();
        }

        public override void OnBringIn()
        {
            fromResId = Param.TryPopGet("fromRes", string.Empty);
            this.FromAmt = Param.TryPopGet("amt", 0);
            handle = Param.TryPopGet<Action>("handle", null);
            this.Msg = Param.TryPopGet("msg", string.Empty);
            this.BtnOk = Param.TryPopGet("btnOk", string.Empty);
            bool exchangeBpToGoal = Param.TryPopGet("exchangeBp", false);

            FromIcon = fromResId.GetRewardIcon(false);

            // Prefix checks run in order, so an "LTZHK_" id without the exchangeBp flag matches
            // none of the later prefixes and falls to the final branch. In the flagged case the
            // amount is kept one to one.
            if (exchangeBpToGoal && fromResId.StartsWith("LTZHK_"))
            {
                var category = Dravinix.ResId.GetRelatedPlaneCategory(fromResId);
                ToIcon = category.GetFreeChestBlueprintIcon();

                Tip = LanguageManager.GetValue("RandomExchangeBlueprintConfirmMsg");
                ToAmt = FromAmt;
            }
            else if (fromResId.StartsWith("CKey"))
            {
                ToIcon = "Icon_Gold";
                Tip = LanguageManager.GetValue("ExcessConvertToGold");
                // CKeyExchange is split on ':' and its second field is the rate, e.g. "1:50" with
                // FromAmt 3 gives ToAmt 150.
                var misc = Cfg.GetMiscCfgData().CKeyExchange.Split(':');
                ToAmt = FromAmt * int.Parse(misc[1]);
            }
            else if (fromResId.StartsWith("LT-ID-"))
            {
                ToIcon = "Icon_Gold";
                Tip = LanguageManager.GetValue("ExcessConvertToGold");
                // For "LT-ID-abc" the split gives ["LT", "ID", "abc"], so parts[2] is the segment
                // after the second dash, and only that segment is used as the plane id.
                var parts = fromResId.Split('-');
                var planeCategory = Cfg.GetPlaneEtcInfoCfgData().GetPlaneCategory(parts[2]);
                var gold = Cfg.GetPlaneUpgradeCfgData().GetExchageGold(planeCategory);
                ToAmt = FromAmt * gold;
            }
            else if (fromResId.StartsWith("BP_"))
            {
                ToIcon = "Icon_Gold";
                Tip = LanguageManager.GetValue("ExcessConvertToGold");
                // Unlike the "LT-ID-" branch, the whole id is passed to the plane category lookup.
                var planeCategory = Cfg.GetPlaneEtcInfoCfgData().GetPlaneCategory(fromResId);
                var gold = Cfg.GetPlaneUpgradeCfgData().GetExchageGold(planeCategory);
                ToAmt = FromAmt * gold;
            }
            else
            {
                ToIcon = "Icon_Gold";
                Tip = LanguageManager.GetValue("ExcessConvertToGold");
                // Any other id gets a per-unit gold amount from the prop table, multiplied by
                // FromAmt.
                var exchangeStuffToGoldAmount = Cfg.GetBpPropMiscCfgData().GetExchangeGoldAmount(fromResId);
                ToAmt = FromAmt * exchangeStuffToGoldAmount;
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            // Only a non-destroying dismiss clears the callback, so a page kept for reuse does not
            // carry it into its next showing before OnBringIn sets it again.
            if (!destroyed)
            {
                handle = null;
            }
            base.OnDismiss(destroyed);
        }

        /// <summary>
        /// Clearing handle after the call means a second tap before the page closes does not run
        /// the callback again.
        /// </summary>
        private void OnTapConfirm()
        {
            if (handle != null)
            {
                handle();
                handle = null;
            }

            Hide(true);
        }
    }
}
