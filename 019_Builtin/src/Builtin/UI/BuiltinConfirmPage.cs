/*
 * Generic confirm dialog with either one center button or a left and right pair. The static Show
 * overloads write the texts, actions and flags into a PageParam and open the page through
 * BuiltinPageMgr.ShowTipPage, which keeps one cached instance per page name. OnBringIn reads those
 * keys back: it picks the button count, localizes texts with LanguageManager, and stores the
 * actions in the handler fields. A button tap clears the other handlers and hides the page, and
 * OnFinishDismiss then runs the surviving handler. A background or close tap goes through
 * OnTapClose, which does nothing unless Cancelable is true and clears every handler.
 */
using System;
using UIBinding;
using UnityEngine;

namespace Builtin.UI
{
    public class BuiltinConfirmPage : BuiltinAbstractPage
    {
        /// <summary>
        /// Backing values for the page's displayed state; each public property below only forwards
        /// GetValue and SetValue to one of them.
        /// </summary>
        protected readonly Property<string> _privateTitleProperty = new Property<string>();

        protected readonly Property<string> _privateMessageProperty = new Property<string>();

        protected readonly Property<string> _privateSubMessageProperty = new Property<string>();

        protected readonly Property<string> _privateCenterBtnTxtProperty = new Property<string>();

        protected readonly Property<string> _privateLeftBtnTxtProperty = new Property<string>();

        protected readonly Property<string> _privateRightBtnTxtProperty = new Property<string>();

        protected readonly IntProperty _privateBtnNumProperty = new IntProperty();

        protected readonly BoolProperty _privateCancelableProperty = new BoolProperty();

        readonly Property<string> _privateLeftBtnImageProperty = new Property<string>();
        protected readonly BoolProperty _privateCloseVisibleProperty = new BoolProperty();

        /// <summary>
        /// Filled by OnBringIn from Param, trimmed by the tap methods, and consumed by
        /// OnFinishDismiss after the page has hidden.
        /// </summary>
        Action _centerBtnEvtHandle;

        Action _leftBtnEvtHandle;

        Action _rightBtnEvtHandle;

        //提示标题
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        //提示描述信息
        public string Message
        {
            get { return _privateMessageProperty.GetValue(); }
            set { _privateMessageProperty.SetValue(value); }
        }

        public string SubMessage
        {
            get { return _privateSubMessageProperty.GetValue(); }
            set { _privateSubMessageProperty.SetValue(value); }
        }

        public string CenterBtnTxt
        {
            get { return _privateCenterBtnTxtProperty.GetValue(); }
            set { _privateCenterBtnTxtProperty.SetValue(value); }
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

        //按钮数量，决定是单个还是两个按钮
        public int BtnNum
        {
            get { return _privateBtnNumProperty.GetValue(); }
            set { _privateBtnNumProperty.SetValue(value);}
        }

        //是否可点背景关闭
        public bool Cancelable
        {
            get { return _privateCancelableProperty.GetValue();}
            set { _privateCancelableProperty.SetValue(value);}
        }

        //是否显示关闭按钮
        public bool CloseVisible
        {
            get { return _privateCloseVisibleProperty.GetValue();}
            set { _privateCloseVisibleProperty.SetValue(value);}
        }

        public string LeftBtnImage
        {
            get => _privateLeftBtnImageProperty.GetValue();
            set => _privateLeftBtnImageProperty.SetValue(value);
        }
 

        /// <summary>
        /// Routes through the overridden OnTapClose so the Cancelable check also applies to this
        /// close path.
        /// </summary>
        protected void ClickClose()
        {
            OnTapClose();
        }

        /// <summary>
        /// When Cancelable is false the tap is ignored and the dialog stays open. Otherwise all
        /// three handlers are cleared, so closing runs no action.
        /// </summary>
        protected override void OnTapClose()
        {
            if (Cancelable)
            {
                _leftBtnEvtHandle = null;
                _rightBtnEvtHandle = null;
                _centerBtnEvtHandle = null;
                base.OnTapClose();
            }
        }

        /// <summary>
        /// Keeps only the center handler. Calling base.OnTapClose skips the Cancelable check above,
        /// so buttons close the dialog even when it is not cancelable.
        /// </summary>
        public virtual void OnTapCenterBtn()
        {
            _leftBtnEvtHandle = null;
            _rightBtnEvtHandle = null;
            base.OnTapClose();
        }

        /// <summary>
        /// Keeps only the left handler, then closes through the base path.
        /// </summary>
        public virtual void OnTapLeftBtn()
        {
            _centerBtnEvtHandle = null;
            _rightBtnEvtHandle = null;
            base.OnTapClose();
        }

        /// <summary>
        /// Keeps only the right handler, then closes through the base path.
        /// </summary>
        public virtual void OnTapRightBtn()
        {
            _centerBtnEvtHandle = null;
            _leftBtnEvtHandle = null;
            base.OnTapClose();
        }

        /// <summary>
        /// The page name defaults to "BuiltinConfirmPage", but a "pageName" entry in pageParam
        /// selects another prefab; that entry must be a string or the cast throws. The caller's
        /// PageParam object is modified in place.
        /// </summary>
        public static void Show
        (   string title, string message, string submessage, string centerBtnTxt, Action btnEvtHandle, bool closeVisible = true, 
            bool cancelable = true, PageParam pageParam = null
        )
        {
            string pageName = "BuiltinConfirmPage";
            //填充界面参数
            if (pageParam == null)
            {
                pageParam = new PageParam();
            }

            if (pageParam.ContainsKey("pageName"))
            {
                pageName = (string) pageParam["pageName"];
            }

            pageParam["title"] = title;
            pageParam["message"] = message;
            pageParam["submessage"] = submessage;
            pageParam["centerBtnTxt"] = centerBtnTxt;
            // The key is spelled "centerbtnEvtHandle" and must match OnBringIn exactly, or the
            // action is never read.
            pageParam["centerbtnEvtHandle"] = btnEvtHandle;
            // The keys of the two-button layout are written as null. These entries pass through
            // Param.MergeStringKeys and StripKeysWithNullValues in BuiltinAbstractPage.Show before
            // OnBringIn tests which keys exist.
            pageParam["leftBtnTxt"] = null;
            pageParam["leftBtnEvtHandle"] = null;
            pageParam["rightBtnTxt"] = null;
            pageParam["rightBtnEvtHandle"] = null;
            pageParam["cancelable"] = cancelable;
            pageParam["closeVisible"] = closeVisible;

            // The page is looked up by name, so later calls reuse the same instance. If it is
            // already shown it only gets OnRefresh and the new values are merged into its Param.
            BuiltinPageMgr.ShowTipPage(pageName, pageParam);
        }


        /// <summary>
        /// Two-button variant. The center keys are nulled, and leftBtnImage is passed through so
        /// OnBringIn can read it, falling back to the same default key.
        /// </summary>
        public static void Show(string title, string message, string submessage, string leftBtnTxt, Action leftBtnEvtHandle, string rightBtnTxt, Action rightBtnEvtHandle, bool closeVisible = true, bool cancelable = true, PageParam pageParam = null,string leftBtnImage = "H_BTN_Red_S")
        {
            string pageName = "BuiltinConfirmPage";
            //填充界面参数
            if (pageParam == null)
            {
                pageParam = new PageParam();
            }
            if (pageParam.ContainsKey("pageName"))
            {
                pageName = (string) pageParam["pageName"];
            }

            pageParam["title"] = title;
            pageParam["message"] = message;
            pageParam["submessage"] = submessage;
            pageParam["centerBtnTxt"] = null;
            pageParam["centerbtnEvtHandle"] = null;
            pageParam["leftBtnTxt"] = leftBtnTxt;
            pageParam["leftBtnEvtHandle"] = leftBtnEvtHandle;
            pageParam["rightBtnTxt"] = rightBtnTxt;
            pageParam["rightBtnEvtHandle"] = rightBtnEvtHandle;
            pageParam["cancelable"] = cancelable;
            pageParam["closeVisible"] = closeVisible;
            pageParam["leftBtnImage"] = leftBtnImage;

            BuiltinPageMgr.ShowTipPage(pageName, pageParam);
        }

        #region AbstractPage
        public override void OnCreate()
        {
        }

        /// <summary>
        /// 赋值按钮显示参数
        /// </summary>
        public override void OnBringIn()
        {
            //没有设置按钮数量时，使用默认值1
            if (BtnNum == 0)
            {
                BtnNum = 1;
            }

            // Later checks override earlier ones: a default of 1, then an explicit "btnNum", then
            // any center key forces 1, then any left or right key forces 2. For example, btnNum=2
            // with only centerBtnTxt gives 1, and center plus left keys give 2. With no keys at
            // all, the count from the previous show stays.
            if (Param.ContainsKey("btnNum"))
            {
                // The stored value must be a boxed int or the cast throws.
                BtnNum = (int) Param["btnNum"];
            }

            if (Param.ContainsKey("centerBtnTxt") || Param.ContainsKey("centerbtnEvtHandle"))
            {
                BtnNum = 1;
            }

            if (Param.ContainsKey("leftBtnTxt") || Param.ContainsKey("rightBtnTxt") || Param.ContainsKey("leftBtnEvtHandle") || Param.ContainsKey("rightBtnEvtHandle"))
            {
                BtnNum = 2;
            }

            if (Param.ContainsKey("title"))
            {
                // The stored strings are treated as language keys and looked up with
                // LanguageManager.GetValue before display.
                Title = LanguageManager.GetValue((string) Param["title"]);
            }

            if (Param.ContainsKey("message"))
            {
                Message = LanguageManager.GetValue((string) Param["message"]);
            }

            // Unlike Title and Message, which keep their previous values when the key is absent,
            // SubMessage is reset to empty.
            if (Param.ContainsKey("submessage"))
            {
                SubMessage = LanguageManager.GetValue((string) Param["submessage"]);
            }
            else
            {
                SubMessage = string.Empty;
            }

            // A missing key means cancelable, while a missing closeVisible means the close button
            // is hidden. The static Show overloads always write both keys.
            if (Param.ContainsKey("cancelable"))
            {
                Cancelable = (bool) Param["cancelable"];
            }
            else
            {
                Cancelable = true;
            }
            
            if (Param.ContainsKey("closeVisible"))
            {
                CloseVisible = (bool) Param["closeVisible"];
            }
            else
            {
                CloseVisible = false;
            }
            
            // Written into the base class field on every bring-in, so a dialog opened without this
            // key always gets its dismiss tween back.
            if (Param.ContainsKey("AllowTweenOnDismiss"))
            {
                allowTweenOnDismiss = (bool) Param["AllowTweenOnDismiss"];
            }else
            {
                allowTweenOnDismiss = true;
            }

            // Only the handlers of the active layout are assigned. When BtnNum is neither 1 nor 2,
            // no texts or handlers change.
            if (BtnNum == 1)
            {
                // Falls back to the "Ok" language key when no center text is given. The two-button
                // branch falls back to "Cancel" and "Ok".
                CenterBtnTxt = Param.ContainsKey("centerBtnTxt") ? LanguageManager.GetValue((string)Param["centerBtnTxt"]) : LanguageManager.GetValue("Ok");
                if (Param.ContainsKey("centerbtnEvtHandle"))
                {
                    _centerBtnEvtHandle = (Action) Param["centerbtnEvtHandle"];
                }
                else
                {
                    _centerBtnEvtHandle = null;
                }
            }
            else if (BtnNum == 2)
            {
                // Read with TryPopGet, using the same default image key as the static Show.
                LeftBtnImage = Param.TryPopGet("leftBtnImage", "H_BTN_Red_S");
                
                LeftBtnTxt = Param.ContainsKey("leftBtnTxt") ? LanguageManager.GetValue((string) Param["leftBtnTxt"]) : LanguageManager.GetValue("Cancel");
                RightBtnTxt = Param.ContainsKey("rightBtnTxt") ? LanguageManager.GetValue((string) Param["rightBtnTxt"]) : LanguageManager.GetValue("Ok");
                if (Param.ContainsKey("leftBtnEvtHandle"))
                {
                    _leftBtnEvtHandle = (Action) Param["leftBtnEvtHandle"];
                }
                else
                {
                    _leftBtnEvtHandle = null;
                }

                if (Param.ContainsKey("rightBtnEvtHandle"))
                {
                    _rightBtnEvtHandle = (Action) Param["rightBtnEvtHandle"];
                }
                else
                {
                    _rightBtnEvtHandle = null;
                }
            }
        }
        
        /// <summary>
        /// Actions run after the page is inactive and Shown is false, so an action can open another
        /// dialog on this same cached page. Each handler is cleared before it runs, and only one of
        /// them fires.
        /// </summary>
        public override void OnFinishDismiss(bool destroyed)
        {
            // No button action runs when the dismiss comes from destruction.
            if (destroyed)
                return;
            //按钮点击绑定方法
            if (_centerBtnEvtHandle != null)
            {
                // Checked in the order center, right, left.
                var handle = _centerBtnEvtHandle;
                _centerBtnEvtHandle = null;
                handle();
            }
            else if (_rightBtnEvtHandle != null)
            {
                var handle = _rightBtnEvtHandle;
                _rightBtnEvtHandle = null;
                handle();
            }
            else if (_leftBtnEvtHandle != null)
            {
                var handle = _leftBtnEvtHandle;
                _leftBtnEvtHandle = null;
                handle();
            }
        } 
        #endregion
    }
}
