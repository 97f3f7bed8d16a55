/*
 * Shows a tip dialog with a localised title, message and icon, plus one confirm button that runs
 * an optional callback. The static Show packs its arguments into a PageParam and opens the page
 * through PageMgr.ShowTipPage. OnBringIn then reads those keys back into the bound properties and
 * stores the callback. OnTapOK runs the callback at most once before hiding, and OnDismiss clears
 * it so a closed page holds no stale handler.
 */
namespace VelviVo
{
    using System;
    using UIBinding;

    public class NeedMoreMoneyPage : AbstractPage
    {
        /// <summary>
        /// Callback for the confirm button. It is set in OnBringIn and cleared after it fires or
        /// when the page is dismissed.
        /// </summary>
        private Action _rightBtnEvtHandle;

        public bool Silence
        {
            get
            {
                return _privateSilenceProperty.GetValue();
            }
            set
            {
                _privateSilenceProperty.SetValue(value);
            }
        }
        public bool CloseVisible
        {
            get
            {
                return _privateCloseVisibleProperty.GetValue();
            }
            set
            {
                _privateCloseVisibleProperty.SetValue(value);
            }
        }
        public string Title
        {
            get
            {
                return _privateTitleProperty.GetValue();
            }
            set
            {
                _privateTitleProperty.SetValue(value);
            }
        }

        public string Icon
        {
            get
            {
                return _privateIconProperty.GetValue();
            }
            set
            {
                _privateIconProperty.SetValue(value);
            }
        }
        
        public string Message
        {
            get
            {
                return _privateMessageProperty.GetValue();
            }
            set
            {
                _privateMessageProperty.SetValue(value);
            }
        }
        
        public string RightBtnTxt
        {
            get
            {
                return _privateRightBtnTxtProperty.GetValue();
            }
            set
            {
                _privateRightBtnTxtProperty.SetValue(value);
            }
        }

        public void OnTapOK()
        {
            // Cleared straight after invoking, so a second tap before the page hides cannot fire
            // the callback again.
            _rightBtnEvtHandle?.Invoke();
            _rightBtnEvtHandle = null;
            Hide(true);
        }

        public override void OnCreate()
        {
            CloseVisible = true;
        }

        public override void OnBringIn()
        {
            // Title and message are not reset when their keys are absent, so they keep the text
            // from the previous opening.
            if (Param.ContainsKey("title"))
            {
                // The title key is localised first and then converted to title case.
                Title = Dravinix.LocalizeUtils.ToTitleUpper(LanguageManager.GetValue((string)Param["title"]));
            }

            if (Param.ContainsKey("message"))
            {
                string stringID = (string)Param["message"];
                Message = LanguageManager.GetValue(stringID);
            }

            Icon = Param.TryPopGet<string>("icon", null);

            // The "Ok" default applies only when the key is missing entirely. Show always writes
            // this key, even when its argument is null.
            RightBtnTxt = Param.ContainsKey("rightBtnTxt") ? (LanguageManager.GetValue((string)Param["rightBtnTxt"])) : LanguageManager.GetValue("Ok");

            if (Param.ContainsKey("rightBtnEvtHandle"))
            {
                _rightBtnEvtHandle = (Action)Param["rightBtnEvtHandle"];
            }
            else
            {
                _rightBtnEvtHandle = null;
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            _rightBtnEvtHandle = null;
            base.OnDismiss(destroyed);
        }

        /// <summary>
        /// Writes all five keys into the given PageParam, creating one when it is null and
        /// overwriting any same-named keys the caller had set. Title, message and button text are
        /// localisation keys, not display text.
        /// </summary>
        public static void Show(string title, string message, string icon, string rightBtnTxt,  Action rightBtnEvtHandle, PageParam pageParam = null)
        {
            string pageName = nameof(NeedMoreMoneyPage);
            if (pageParam == null)
            {
                pageParam = new PageParam();
            }

            pageParam["title"] = title;
            pageParam["message"] = message;
            pageParam["icon"] = icon;
            pageParam["rightBtnTxt"] = rightBtnTxt;
            pageParam["rightBtnEvtHandle"] = rightBtnEvtHandle;
            PageMgr.ShowTipPage(pageName, pageParam);
        }

        /// <summary>
        /// Backing stores for the bound properties; each public property's getter and setter
        /// forwards to one of these.
        /// </summary>
        private readonly BoolProperty _privateSilenceProperty = new BoolProperty();
        private readonly BoolProperty _privateCloseVisibleProperty = new BoolProperty();
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly Property<string> _privateIconProperty = new Property<string>();
        private readonly Property<string> _privateMessageProperty = new Property<string>();
        private readonly Property<string> _privateRightBtnTxtProperty = new Property<string>();
    }
}
