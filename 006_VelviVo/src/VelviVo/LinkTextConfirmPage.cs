/*
 * Confirm dialog with either one center button or a left and a right button. Its texts are given
 * as language keys and looked up on bring-in. Show fills a PageParam for the one-button case and
 * opens it as a tip page, and OnBringIn turns those keys into the button count, texts, flags and
 * one Action per button. A button tap keeps only that button's Action and closes the page.
 * OnFinishDismiss then runs the kept Action.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class LinkTextConfirmPage : AbstractPage
    {
        public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value); } }
        public string Message { get { return _privateMessageProperty.GetValue(); } set { _privateMessageProperty.SetValue(value); } }
        public string SubMessage { get { return _privateSubMessageProperty.GetValue(); } set { _privateSubMessageProperty.SetValue(value); } }
        public string CenterBtnTxt { get { return _privateCenterBtnTxtProperty.GetValue(); } set { _privateCenterBtnTxtProperty.SetValue(value); } }
        public string LeftBtnTxt { get { return _privateLeftBtnTxtProperty.GetValue(); } set { _privateLeftBtnTxtProperty.SetValue(value); } }
        public string RightBtnTxt { get { return _privateRightBtnTxtProperty.GetValue(); } set { _privateRightBtnTxtProperty.SetValue(value); } }
        public int BtnNum { get { return _privateBtnNumProperty.GetValue(); } set { _privateBtnNumProperty.SetValue(value); } }
        public bool Cancelable { get { return _privateCancelableProperty.GetValue(); } set { _privateCancelableProperty.SetValue(value); } }
        public bool CloseVisible { get { return _privateCloseVisibleProperty.GetValue(); } set { _privateCloseVisibleProperty.SetValue(value); } }

        protected readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.Property<string> _privateMessageProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.Property<string> _privateSubMessageProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.Property<string> _privateCenterBtnTxtProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.Property<string> _privateLeftBtnTxtProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.Property<string> _privateRightBtnTxtProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.IntProperty _privateBtnNumProperty = new UIBinding.IntProperty();
        protected readonly UIBinding.BoolProperty _privateCancelableProperty = new UIBinding.BoolProperty();
        protected readonly UIBinding.BoolProperty _privateCloseVisibleProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string> _privateLeftBtnImageProperty = new UIBinding.Property<string>();

        /// <summary>
        /// A tap clears the other two fields, so after a tap only that button's Action can run.
        /// </summary>
        private Action _centerBtnEvtHandle;
        private Action _leftBtnEvtHandle;
        private Action _rightBtnEvtHandle;

        public string LeftBtnImage
        {
            get { return _privateLeftBtnImageProperty.GetValue(); }
            set { _privateLeftBtnImageProperty.SetValue(value); }
        }

        /// <summary>
        /// Forwards to OnTapClose, so the same Cancelable rule applies.
        /// </summary>
        protected void ClickClose() { OnTapClose(); }

        protected override void OnTapClose()
        {
            // When Cancelable is false, the close control does nothing. The button taps call
            // base.OnTapClose directly, so they still close the page.
            if (!Cancelable) 
                return;
                
            // Clears all three, so closing runs no Action.
            _leftBtnEvtHandle = null;
            _rightBtnEvtHandle = null;
            _centerBtnEvtHandle = null;           
            base.OnTapClose();
        }

        public virtual void OnTapCenterBtn()
        {
            _leftBtnEvtHandle = null;
            _rightBtnEvtHandle = null;
            base.OnTapClose();
        }

        public virtual void OnTapLeftBtn()
        {
            _centerBtnEvtHandle = null;
            _rightBtnEvtHandle = null;
            base.OnTapClose();
        }

        public virtual void OnTapRightBtn()
        {
            _centerBtnEvtHandle = null;
            _leftBtnEvtHandle = null;
            base.OnTapClose();
        }

        public static void Show(string title, string message, string submessage, string centerBtnTxt, Action btnEvtHandle, bool closeVisible = true, bool cancelable = true, PageParam pageParam = null)
        {
            var pageName = "LinkTextConfirmPage";
            if (pageParam == null)
                pageParam = new PageParam();
            if (pageParam.ContainsKey("pageName"))
                pageName = (string) pageParam["pageName"];
            pageParam["title"] = title;
            pageParam["message"] = message;
            pageParam["submessage"] = submessage;
            pageParam["centerBtnTxt"] = centerBtnTxt;
            pageParam["centerbtnEvtHandle"] = btnEvtHandle;
            // Keys are set to null, not left out; PageParam.ContainsKey counts null values as absent,
            // so OnBringIn picks one button.
            pageParam["leftBtnTxt"] = null;
            pageParam["leftBtnEvtHandle"] = null;
            pageParam["rightBtnTxt"] = null;
            pageParam["rightBtnEvtHandle"] = null;
            pageParam["cancelable"] = cancelable;
            pageParam["closeVisible"] = closeVisible;
            PageMgr.ShowTipPage(pageName, pageParam);
        }
            
         
        //初始化
        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            //一个按钮 
            if (BtnNum == 0)
            {
                BtnNum = 1;
            }

            //自设按钮数量
            if (Param.ContainsKey("btnNum"))
            {
                BtnNum = (int) Param["btnNum"];
            }

            // Order matters: the two-button check below runs last and wins when any of its keys
            // holds a value.
            if (Param.ContainsKey("centerBtnTxt") || Param.ContainsKey("centerbtnEvtHandle"))
            {
                BtnNum = 1;
            }
                
            if (Param.ContainsKey("leftBtnTxt") || Param.ContainsKey("rightBtnTxt") || Param.ContainsKey("leftBtnEvtHandle") || Param.ContainsKey("rightBtnEvtHandle"))
            {
                BtnNum = 2;
            }

            //页面提示信息
            if (Param.ContainsKey("title"))
            {
                // The title key is looked up, then upper-cased as a title. A missing title or
                // message leaves the previous text. A missing "submessage" clears it.
                Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue((string) Param["title"]));
            }

            //页面信息
            if (Param.ContainsKey("message"))
            {
                Message = LanguageManager.GetValue((string) Param["message"]);
            }

            if (Param.ContainsKey("submessage"))
            {
                SubMessage = LanguageManager.GetValue((string)Param["submessage"]);
            }
            else
            {
                SubMessage = string.Empty;
            }

            // When keys are absent, closing is allowed, the close control is hidden and the
            // dismiss tween is allowed. Show always sets the first two.
            if (Param.ContainsKey("cancelable"))
            {
                Cancelable = (bool) Param["cancelable"];
            }
            else
            {
                Cancelable = true;
            }

            //关闭弹窗按钮是否显示   
            if (Param.ContainsKey("closeVisible"))
            {
                CloseVisible = (bool) Param["closeVisible"];
            }
            else
            {
                CloseVisible = false;
            }

            // 是否允许tween动画
            if (Param.ContainsKey("AllowTweenOnDismiss"))
            {
                allowTweenOnDismiss = (bool) Param["AllowTweenOnDismiss"];
            }
            else
            {
                allowTweenOnDismiss = true;
            }

            //设置按钮外观
            if (BtnNum == 1)
            {
                // In one-button mode, the text defaults to the "Ok" key and the button has no
                // Action unless one is given.
                CenterBtnTxt = Param.ContainsKey("centerBtnTxt")
                    ? LanguageManager.GetValue((string) Param["centerBtnTxt"])
                    : LanguageManager.GetValue("Ok");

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
                // In two-button mode, the left sprite name has a fixed default and the texts
                // default to the "Cancel" and "Ok" keys. A missing Action key leaves that button
                // with none.
                LeftBtnImage = Param.TryPopGet("leftBtnImage", "H_BTN_Red_S");
                
                LeftBtnTxt = Param.ContainsKey("leftBtnTxt")
                    ? LanguageManager.GetValue((string) Param["leftBtnTxt"])
                    : LanguageManager.GetValue("Cancel");

                RightBtnTxt = Param.ContainsKey("rightBtnTxt")
                    ? LanguageManager.GetValue((string) Param["rightBtnTxt"])
                    : LanguageManager.GetValue("Ok");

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
        /// objs[0] is the link type and objs[1] the text. The bubble below is told it may jump only
        /// when the type is "url".
        /// </summary>
        void OnTapLink(object[] objs)
        {
            var canJump = objs[0].ToString();
            var txt = objs[1].ToString();
            MonoSingletonAC<BubbleManager>.Inst.Show("MailBubble", BubbleDirection.DOWN, PageParam.Hash("text", txt, "canJump", canJump == "url"));
        }
                
        public override void OnFinishDismiss(bool destroyed)
        {
            // A destroyed page runs none of the stored Actions.
            if(destroyed)
                return;
            
            // At most one action runs, checked center, right, then left, and each is cleared before
            // it runs, so an action may show this page again with a new one.
            if (_centerBtnEvtHandle != null)
            {
                var handle = _centerBtnEvtHandle;
                _centerBtnEvtHandle = null;
                handle();
            }
            else  if (_rightBtnEvtHandle != null)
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
    }
}
