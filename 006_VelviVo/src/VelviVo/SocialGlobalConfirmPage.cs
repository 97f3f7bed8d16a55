/*
 * Payment confirmation page with one center button and a don't-show-again toggle. Callers use
 * ShowPayPage, which packs title, message, action and cost into a PageParam and shows the page as
 * a tip page; OnBringIn unpacks those keys, localizes title and message, and computes the cost
 * icon, value and affordability. The center button runs the stored action and hides the page, and
 * OnDismiss clears the params.
 */
using System;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class SocialGlobalConfirmPage : AbstractPage
    {
        /// <summary>
        /// Set from the action param on each bring-in; when it is null the center button only hides
        /// the page.
        /// </summary>
        private Action _centerBtnEvtHandle;

        public bool Silence { get => _privateSilenceProperty.GetValue(); set => _privateSilenceProperty.SetValue(value, ignoreEvent: false); }

        public bool CloseVisible { get => _privateCloseVisibleProperty.GetValue(); set => _privateCloseVisibleProperty.SetValue(value, ignoreEvent: false); }

        public string Title { get => _privateTitleProperty.GetValue(); set => _privateTitleProperty.SetValue(value, ignoreEvent: false); }

        public bool DontTip { get => _privateDontTipProperty.GetValue(); set => _privateDontTipProperty.SetValue(value, ignoreEvent: false); }

        public string Message { get => _privateMessageProperty.GetValue(); set => _privateMessageProperty.SetValue(value, ignoreEvent: false); }

        public string CostIcon { get => _privateCostIconProperty.GetValue(); set => _privateCostIconProperty.SetValue(value, ignoreEvent: false); }

        public int CostValue { get => _privateCostValueProperty.GetValue(); set => _privateCostValueProperty.SetValue(value, ignoreEvent: false); }

        public bool IsEnoughMoney { get => _privateIsEnoughMoneyProperty.GetValue(); set => _privateIsEnoughMoneyProperty.SetValue(value, ignoreEvent: false); }

        public void OnTapCheck()
        {
            // Flips the flag and writes the same value to both the bound property and the local
            // user profile, so the choice outlives this page.
            DontTip = ProfileMgr.LocalUserProfile.DontTipSocialGlobalPrice = !DontTip;
        }

        public void OnTapCenterBtn()
        {
            _centerBtnEvtHandle?.Invoke();
            Hide(true);
        }

        public override void OnCreate()
        {

        }

        public override void OnDismiss(bool destroyed)
        {
            // Params are cleared before the base dismissal runs.
            Param.Clear();
            base.OnDismiss(destroyed);
        }

        public override void OnBringIn()
        {
            // title and message are optional and a missing one leaves the earlier text; action and
            // cost are read without a key check, so the params must carry them as ShowPayPage
            // does.
            if (Param.ContainsKey("title")) Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue((string)Param["title"]));
            if (Param.ContainsKey("message")) Message = LanguageManager.GetValue((string)Param["message"]);
            CloseVisible = true;
            _centerBtnEvtHandle = (Action)Param["action"];
            SetCost((ResCost)Param["cost"]);
            DontTip = ProfileMgr.LocalUserProfile.DontTipSocialGlobalPrice;
        }

        private void SetCost(ResCost cost)
        {
            CostIcon = UIDataUtils.GetCostSprite(cost.CostType);
            CostValue = cost.CostValue;
            // Computed once per bring-in; it does not update while the page stays open.
            IsEnoughMoney = ResHelper.IsResEnough(cost);
        }

        public static void ShowPayPage(string title, string message, Action action, ResCost cost, PageParam pageParam = null)
        {
            // A null cost logs an error and shows nothing.
            if (cost == null)
            {
                UnityEngine.Debug.LogError("货币不能为空!");
                return;
            }
            string pageName = "SocialGlobalConfirmPage";
            pageParam ??= new PageParam();
            // A caller-supplied pageName key swaps which page is shown with the same params; the
            // four standard keys overwrite any existing values.
            if (pageParam.ContainsKey("pageName")) pageName = (string)pageParam["pageName"];
            pageParam["title"] = title;
            pageParam["message"] = message;
            pageParam["cost"] = cost;
            pageParam["action"] = action;
            PageMgr.ShowTipPage(pageName, pageParam);
        }

        private readonly BoolProperty _privateSilenceProperty = new BoolProperty();
        private readonly BoolProperty _privateCloseVisibleProperty = new BoolProperty();
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly BoolProperty _privateDontTipProperty = new BoolProperty();
        private readonly Property<string> _privateMessageProperty = new Property<string>();
        private readonly Property<string> _privateCostIconProperty = new Property<string>();
        private readonly IntProperty _privateCostValueProperty = new IntProperty();
        private readonly BoolProperty _privateIsEnoughMoneyProperty = new BoolProperty();
    }
}
