/*
 * Shows a two-button confirmation popup. ShowWarnPage opens it by page name and passes a title
 * key, a message key and optional callbacks in a parameter hash. OnCreate runs once to set two
 * buttons, a visible close control and localized Cancel/Ok labels. OnBringIn runs each time the
 * page is shown: it translates the title and message keys and stores the callbacks from that
 * call's parameters. Each button runs its callback, if one was given, and then closes the page.
 */
using System;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class ConfirmPage_ReplacePlaneChar : AbstractPage
    {
        /// <summary>
        /// Replaced on every OnBringIn, so each showing uses the callbacks from its own
        /// ShowWarnPage call.
        /// </summary>
        private Action leftBtnTapAction;
        private Action rightBtnTapAction;

        public bool CloseVisible
        {
            get { return _privateCloseVisibleProperty.GetValue(); }
            set { _privateCloseVisibleProperty.SetValue(value); }
        }

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        public string SubMessage
        {
            get { return _privateSubMessageProperty.GetValue(); }
            set { _privateSubMessageProperty.SetValue(value); }
        }

        public string Message
        {
            get { return _privateMessageProperty.GetValue(); }
            set { _privateMessageProperty.SetValue(value); }
        }

        public int BtnNum
        {
            get { return _privateBtnNumProperty.GetValue(); }
            set { _privateBtnNumProperty.SetValue(value); }
        }

        public string LeftBtnTxt
        {
            get { return _privateLeftBtnTxtProperty.GetValue(); }
            set { _privateLeftBtnTxtProperty.SetValue(value); }
        }

        public string RightBtnTxt
        {
            get { return _privateRightBtnTxtProperty.GetValue(); }
            set { _privateRightBtnTxtProperty.SetValue(value); }
        }
        

        #region Override Method 

        public override void OnCreate()
        {
            BtnNum = 2;
            CloseVisible = true;
            LeftBtnTxt =LanguageManager.GetValue("Cancel");
            RightBtnTxt =LanguageManager.GetValue("Ok");
        }


        public override void OnBringIn()
        {
            // The title parameter is a localization key; its translated text is converted with
            // ToTitleUpper.
            Title = LanguageManager.GetValue(Param.Get<string>("title")).ToTitleUpper();
            Message = LanguageManager.GetValue(Param.Get<string>("msg"));
            leftBtnTapAction = Param.Get<Action>("leftAction");
            rightBtnTapAction = Param.Get<Action>("rightAction");
        }

        #endregion

        #region Private Method

        /// <summary>
        /// The callback runs before OnTapClose, so it executes while the page is still open; with
        /// no callback, the button only closes the page.
        /// </summary>
        public void OnTapLeftBtn()
        {
            if (leftBtnTapAction != null)
            {
                leftBtnTapAction();
            }
            OnTapClose();
        }

        public void OnTapRightBtn()
        {
            if (rightBtnTapAction != null)
            {
                rightBtnTapAction();
            }
            OnTapClose();
        }

        #endregion

        #region Public Method

        /// <summary>
        /// Note the parameter order: the right (Ok) callback comes before the left (Cancel)
        /// callback, and both default to null.
        /// </summary>
        public static void ShowWarnPage(string title, string msg, Action rightAction = null,Action leftAction = null)
        {
            PageMgr.ShowPopPage("ConfirmPage_ReplacePlaneChar", PageParam.Hash("title", title, "msg", msg,"leftAction",leftAction,"rightAction",rightAction));
        }
       
        #endregion

        private readonly BoolProperty _privateCloseVisibleProperty = new BoolProperty();
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly Property<string> _privateSubMessageProperty = new Property<string>();
        private readonly Property<string> _privateMessageProperty = new Property<string>();
        private readonly IntProperty _privateBtnNumProperty = new IntProperty();
        private readonly Property<string> _privateLeftBtnTxtProperty = new Property<string>();
        private readonly Property<string> _privateRightBtnTxtProperty = new Property<string>();

    }
}
