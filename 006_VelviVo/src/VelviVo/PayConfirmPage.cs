/*
 * Confirmation dialog for a resource cost. The static ShowPayPage overloads pack the title, texts,
 * handlers and a required cost into a PageParam and open it as a tip page, and OnBringIn unpacks
 * that param into bound properties and stored callbacks. BtnNum chooses between a one-button
 * layout with a center handler and a two-button layout with left and right handlers. Each button
 * tap runs its handler and then hides the page, while closing hides it only when Cancelable. Param
 * is cleared on dismiss, so every showing reads a fresh param.
 */
using System;
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class PayConfirmPage : AbstractPage
    {
        /// <summary>
        /// Callbacks taken from Param in OnBringIn and run by the matching tap method.
        /// </summary>
        private System.Action _leftBtnEvtHandle;
        private System.Action _rightBtnEvtHandle;
        private System.Action _centerBtnEvtHandle;

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value, false); }
        }
        public string Message
        {
            get { return _privateMessageProperty.GetValue(); }
            set { _privateMessageProperty.SetValue(value, false); }
        }
        public string SubMessage
        {
            get { return _privateSubMessageProperty.GetValue(); }
            set { _privateSubMessageProperty.SetValue(value, false); }
        }
        public string LeftBtnTxt
        {
            get { return _privateLeftBtnTxtProperty.GetValue(); }
            set { _privateLeftBtnTxtProperty.SetValue(value, false); }
        }
        public bool Cancelable
        {
            get { return _privateCancelableProperty.GetValue(); }
            set { _privateCancelableProperty.SetValue(value, false); }
        }
        public bool CloseVisible
        {
            get { return _privateCloseVisibleProperty.GetValue(); }
            set { _privateCloseVisibleProperty.SetValue(value, false); }
        }
        public string Behaviour
        {
            get { return _privateBehaviourProperty.GetValue(); }
            set { _privateBehaviourProperty.SetValue(value, false); }
        }
        public string CostIcon
        {
            get { return _privateCostIconProperty.GetValue(); }
            set { _privateCostIconProperty.SetValue(value, false); }
        }
        public int CostValue
        {
            get { return _privateCostValueProperty.GetValue(); }
            set { _privateCostValueProperty.SetValue(value, false); }
        }
        /// <summary>
        /// Set from ResHelper.IsResEnough for the cost being shown.
        /// </summary>
        public bool IsEnoughMoney
        {
            get { return _privateIsEnoughMoneyProperty.GetValue(); }
            set { _privateIsEnoughMoneyProperty.SetValue(value, false); }
        }
        /// <summary>
        /// True only when Behaviour has text.
        /// </summary>
        public bool BehaviorActive
        {
            get { return _privateBehaviorActiveProperty.GetValue(); }
            set { _privateBehaviorActiveProperty.SetValue(value, false); }
        }
        /// <summary>
        /// 1 for the center-button layout and 2 for the left and right layout; the value is decided
        /// in OnBringIn.
        /// </summary>
        public int BtnNum
        {
            get { return _privateBtnNumProperty.GetValue(); }
            set { _privateBtnNumProperty.SetValue(value, false); }
        }
        protected void ClickClose()
        {
            OnTapClose();
        }
        /// <summary>
        /// Close is ignored when the page was opened with cancelable set to false; ClickClose also
        /// routes through here.
        /// </summary>
        protected override void OnTapClose()
        {
            if (Cancelable)
            {
                Dispose();
            }
        }
        /// <summary>
        /// Shared by close and every button tap, so the page hides after a tap even when no handler
        /// was set.
        /// </summary>
        private void Dispose()
        {
            _leftBtnEvtHandle = null;
            _rightBtnEvtHandle = null;
            Hide(true);
        }
        /// <summary>
        /// The handler runs before Dispose, that is, while the page is still shown.
        /// </summary>
        public virtual void OnTapLeftBtn()
        {
            if (_leftBtnEvtHandle != null)
            {                
                _leftBtnEvtHandle();
            }
            Dispose();
        }
        public virtual void OnTapRightBtn()
        {
            if (_rightBtnEvtHandle != null)
            {
                _rightBtnEvtHandle();
            }
            Dispose();
        }
        public virtual void OnTapCenterBtn()
        {
            if (_centerBtnEvtHandle != null)
            {
                _centerBtnEvtHandle();
            }
            Dispose();
        }        

        public override void OnCreate() { }

        /// <summary>
        /// Clearing Param here means the ContainsKey checks in OnBringIn see only the keys of the
        /// next showing.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
            Param.Clear();
            base.OnDismiss(destroyed);                        
        }

        /// <summary>
        /// Later checks override earlier ones: a zero count becomes 1, an explicit btnNum replaces
        /// it, a center handler forces 1, and left text or a left handler forces 2. For example,
        /// the two-button ShowPayPage always stores leftBtnTxt, even as null, so ContainsKey is
        /// true and BtnNum ends at 2. The one-button overload stores only centerbtnEvtHandle and
        /// gets 1.
        /// </summary>
        public override void OnBringIn()
        {

            if (BtnNum == 0)
            {
                BtnNum = 1;
            }

            if (Param.ContainsKey("btnNum"))
            {
                BtnNum = (int)Param["btnNum"];
            }

            if (Param.ContainsKey("centerbtnEvtHandle"))
            {
                BtnNum = 1;
            }

            if (Param.ContainsKey("leftBtnTxt")|| Param.ContainsKey("leftBtnEvtHandle"))
            {
                BtnNum = 2;
            }
            
            if (Param.ContainsKey("title"))
            {
                Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue((string)Param["title"]));
            }

            if (Param.ContainsKey("message"))
            {
                Message = LanguageManager.GetValue((string)Param["message"]);
            }

            if (Param.ContainsKey("submessage"))
            {
                SubMessage = LanguageManager.GetValue((string)Param["submessage"]);                                
            }

            // When the keys are absent, the page is cancelable and the close button is hidden;
            // both ShowPayPage overloads always set these keys.
            if (Param.ContainsKey("cancelable"))
            {
                Cancelable = (bool)Param["cancelable"];
            }
            else
            {
                Cancelable = true;
            }

            if (Param.ContainsKey("closeVisible"))
            {
                CloseVisible = (bool)Param["closeVisible"];
            }
            else
            {
                CloseVisible = false;
            }
            // For any BtnNum other than 1 or 2, no handler is reassigned.
            if (BtnNum == 1)
            {
                if (Param.ContainsKey("centerbtnEvtHandle"))
                {
                    _centerBtnEvtHandle = (System.Action)Param["centerbtnEvtHandle"];
                }
                else
                {
                    _centerBtnEvtHandle = null;
                }
            }
            else if (BtnNum == 2)
            {
                // The left button text falls back to the localized Cancel text.
                LeftBtnTxt = Param.ContainsKey("leftBtnTxt") ? LanguageManager.GetValue((string)Param["leftBtnTxt"]) : LanguageManager.GetValue("Cancel");

                if (Param.ContainsKey("leftBtnEvtHandle"))
                {
                    _leftBtnEvtHandle = (System.Action)Param["leftBtnEvtHandle"];
                }
                else
                {
                    _leftBtnEvtHandle = null;
                }
                if (Param.ContainsKey("rightBtnEvtHandle"))
                {
                    _rightBtnEvtHandle = (System.Action)Param["rightBtnEvtHandle"];
                }
                else
                {
                    _rightBtnEvtHandle = null;
                }
            }


            // An absent behavior key gives an empty Behaviour and sets BehaviorActive to false.
            Behaviour = Param.ContainsKey("behavior") ? LanguageManager.GetValue((string)Param["behavior"]) : String.Empty;
            BehaviorActive = !string.IsNullOrEmpty(Behaviour);

            // Expects a ResCost under "cost"; both ShowPayPage overloads supply one and refuse to
            // open when it is null.
            SetCost((ResCost)Param["cost"]);
        }

        /// <summary>
        /// Sets the icon from the cost type, the amount as given, and whether ResHelper reports
        /// enough of that resource.
        /// </summary>
        private void SetCost(ResCost cost)
        {
            CostIcon = UIDataUtils.GetCostSprite(cost.CostType);
            CostValue = cost.CostValue;
            IsEnoughMoney = ResHelper.IsResEnough(cost);
        }
        /// <summary>
        /// Two-button form with left and right handlers; a null cost logs an error and opens
        /// nothing. A caller-supplied pageParam keeps its other keys and may name a different page
        /// under pageName, while the keys listed below are overwritten.
        /// </summary>
        public static void ShowPayPage(string title, string message, string submessage, string leftBtnTxt,
            System.Action leftBtnEvtHandle, ResCost cost, System.Action rightBtnEvtHandle, string behavior, bool closeVisible = true,
            bool cancelable = true, PageParam pageParam = null)
        {
            if (cost == null)
            {
                UnityEngine.Debug.LogError("货币不能为空!");
                return;
            }
            string pageName = "PayConfirmPage";            
            if (pageParam == null)
            {
                pageParam = new PageParam();
            }
            if (pageParam.ContainsKey("pageName"))
            {
                pageName = (string)pageParam["pageName"];
            }
            pageParam["title"] = title;
            pageParam["message"] = message;
            pageParam["submessage"] = submessage;
            pageParam["leftBtnTxt"] = leftBtnTxt;
            pageParam["leftBtnEvtHandle"] = leftBtnEvtHandle;
            pageParam["cost"] = cost;
            pageParam["behavior"] = behavior;
            pageParam["rightBtnEvtHandle"] = rightBtnEvtHandle;
            pageParam["cancelable"] = cancelable;
            pageParam["closeVisible"] = closeVisible;

            PageMgr.ShowTipPage(pageName, pageParam);
        }

        /// <summary>
        /// One-button form with only a center handler, so OnBringIn sets BtnNum to 1 unless the
        /// caller's pageParam already carries left-button keys.
        /// </summary>
        public static void ShowPayPage(string title, string message, string submessage,
            System.Action centerbtnEvtHandle, ResCost cost, string behavior, bool closeVisible = true,
            bool cancelable = true, PageParam pageParam = null)
        {
            if (cost == null)
            {
                UnityEngine.Debug.LogError("货币不能为空!");
                return;
            }            
            string pageName = "PayConfirmPage";
            if (pageParam == null)
            {
                pageParam = new PageParam();
            }
            if (pageParam.ContainsKey("pageName"))
            {
                pageName = (string)pageParam["pageName"];
            }
            pageParam["title"] = title;
            pageParam["message"] = message;
            pageParam["submessage"] = submessage;
            pageParam["centerbtnEvtHandle"] = centerbtnEvtHandle;
            pageParam["cost"] = cost;
            pageParam["behavior"] = behavior;
            pageParam["cancelable"] = cancelable;
            pageParam["closeVisible"] = closeVisible;

            PageMgr.ShowTipPage(pageName, pageParam);
        }

        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly Property<string> _privateMessageProperty = new Property<string>();
        private readonly Property<string> _privateSubMessageProperty = new Property<string>();
        private readonly Property<string> _privateLeftBtnTxtProperty = new Property<string>();
        private readonly BoolProperty _privateCancelableProperty = new BoolProperty();
        private readonly BoolProperty _privateCloseVisibleProperty = new BoolProperty();
        private readonly Property<string> _privateBehaviourProperty = new Property<string>();
        private readonly Property<string> _privateCostIconProperty = new Property<string>();
        private readonly IntProperty _privateCostValueProperty = new IntProperty();
        private readonly BoolProperty _privateIsEnoughMoneyProperty = new BoolProperty();
        private readonly BoolProperty _privateBehaviorActiveProperty = new BoolProperty();
        private readonly IntProperty _privateBtnNumProperty = new IntProperty();
    }
}
