/*
 * Shows a one- or two-button confirmation dialog and runs a callback for the button that closed
 * it. The static Show overloads fill a PageParam with every dialog key and pass it to
 * PageMgr.ShowTipPage. OnBringIn then reads those keys into bound properties and stores the
 * callbacks. A button tap clears the other callbacks before closing, and OnFinishDismiss runs
 * whichever callback is left. When an activity type id is supplied, the page listens for activity
 * id changes and hides itself when that activity's current id becomes 0.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UIBinding;
using DG.Tweening;
using Dravinix;

namespace VelviVo
{
    public class DialogPage : AbstractPage
    {
        /// <summary>
        /// Set from the page param in OnBringIn. Each tap handler nulls the other two, so the
        /// precedence check in OnFinishDismiss (center, then right, then left) reaches only the
        /// tapped button's callback.
        /// </summary>
        private Action _centerBtnEvtHandle;
        private Action _leftBtnEvtHandle;
        private Action _rightBtnEvtHandle;
        /// <summary>
        /// True only while the "SkipInstructionMsg" voice clip started by OnBringIn may still be
        /// playing; OnFinishDismiss stops the clip and resets this flag.
        /// </summary>
        private bool playSound = false;
        /// <summary>
        /// -1 means no activity listener is registered. OnBringIn registers only for values &gt;=
        /// 0, and OnDismiss removes the listener under the same test.
        /// </summary>
        private int _actTypeId = -1;

        protected readonly Property<string> _privateTitleProperty = new Property<string>();
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        protected readonly Property<string> _privateMessageProperty = new Property<string>();
        public string Message
        {
            get { return _privateMessageProperty.GetValue(); }
            set { _privateMessageProperty.SetValue(value); }
        }

        protected readonly Property<string> _privateSubMessageProperty = new Property<string>();
        public string SubMessage
        {
            get { return _privateSubMessageProperty.GetValue(); }
            set { _privateSubMessageProperty.SetValue(value); }
        }

        protected readonly Property<string> _privateCenterBtnTxtProperty = new Property<string>();
        public string CenterBtnTxt
        {
            get { return _privateCenterBtnTxtProperty.GetValue(); }
            set { _privateCenterBtnTxtProperty.SetValue(value); }
        }

        protected readonly Property<string> _privateLeftBtnTxtProperty = new Property<string>();
        public string LeftBtnTxt
        {
            get { return _privateLeftBtnTxtProperty.GetValue(); }
            set { _privateLeftBtnTxtProperty.SetValue(value); }
        }

        protected readonly Property<string> _privateRightBtnTxtProperty = new Property<string>();
        public string RightBtnTxt
        {
            get { return _privateRightBtnTxtProperty.GetValue(); }
            set { _privateRightBtnTxtProperty.SetValue(value); }
        }

        /// <summary>
        /// OnBringIn fills button text and callbacks only for 1 and 2; any other count leaves those
        /// values as an earlier bring-in set them.
        /// </summary>
        protected readonly IntProperty _privateBtnNumProperty = new IntProperty();
        public int BtnNum
        {
            get { return _privateBtnNumProperty.GetValue(); }
            set { _privateBtnNumProperty.SetValue(value); }
        }

        /// <summary>
        /// Gates the close tap: when false, OnTapClose does nothing, and only one of the buttons
        /// can close the dialog.
        /// </summary>
        protected readonly BoolProperty _privateCancelableProperty = new BoolProperty();
        public bool Cancelable
        {
            get { return _privateCancelableProperty.GetValue(); }
            set { _privateCancelableProperty.SetValue(value); }
        }
        protected readonly BoolProperty _privateCloseVisibleProperty = new BoolProperty();
        public bool CloseVisible
        {
            get { return _privateCloseVisibleProperty.GetValue(); }
            set { _privateCloseVisibleProperty.SetValue(value); }
        }

        private readonly Property<string> _privateLeftBtnImageProperty = new Property<string>();
        public string LeftBtnImage
        {
            get => _privateLeftBtnImageProperty.GetValue();
            set => _privateLeftBtnImageProperty.SetValue(value);
        }

        protected void ClickClose()
        {
            OnTapClose();
        }

        /// <summary>
        /// Closing by the close control clears all three callbacks, so OnFinishDismiss runs none of
        /// them.
        /// </summary>
        protected override void OnTapClose()
        {
            if (this.Cancelable)
            {
                _leftBtnEvtHandle = null;
                _rightBtnEvtHandle = null;
                _centerBtnEvtHandle = null;
                base.OnTapClose();
            }
        }

        /// <summary>
        /// Calls base.OnTapClose directly, so the buttons close the dialog even when Cancelable is
        /// false.
        /// </summary>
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

        /// <summary>
        /// Single-button form. The left and right keys are written as null so that a reused
        /// pageParam carrying earlier two-button values is overwritten.
        /// </summary>
        public static void Show(string title, string message, string submessage = null, string centerBtnTxt = "OK", Action btnEvtHandle = null, bool closeVisible = true, bool cancelable = true, PageParam pageParam = null)
        {
            var pageName = "ConfirmPage";

            if (pageParam == null)
            {
                pageParam = new PageParam();
            }

            // A caller can open a different page layout by putting "pageName" in pageParam;
            // otherwise "ConfirmPage" is used.
            if (pageParam.ContainsKey("pageName"))
            {
                pageName = (string)pageParam["pageName"];
            }

            pageParam["title"] = title;
            pageParam["message"] = message;
            pageParam["submessage"] = submessage;
            pageParam["centerBtnTxt"] = centerBtnTxt;
            pageParam["centerbtnEvtHandle"] = btnEvtHandle;
            pageParam["leftBtnTxt"] = null;
            pageParam["leftBtnEvtHandle"] = null;
            pageParam["rightBtnTxt"] = null;
            pageParam["rightBtnEvtHandle"] = null;
            pageParam["cancelable"] = cancelable;
            pageParam["closeVisible"] = closeVisible;

            PageMgr.ShowTipPage(pageName, pageParam);
        }


        /// <summary>
        /// Two-button form; the center keys are written as null so that OnBringIn settles on two
        /// buttons.
        /// </summary>
        public static void Show(string title, string message, string submessage, string leftBtnTxt, Action leftBtnEvtHandle, string rightBtnTxt, Action rightBtnEvtHandle
          , bool closeVisible = true, bool cancelable = true, PageParam pageParam = null, string leftBtnImage = "H_BTN_Red_S")
        {
            var pageName = "ConfirmPage";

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
            pageParam["centerBtnTxt"] = null;
            pageParam["centerbtnEvtHandle"] = null;
            pageParam["leftBtnTxt"] = leftBtnTxt;
            pageParam["leftBtnEvtHandle"] = leftBtnEvtHandle;
            pageParam["rightBtnTxt"] = rightBtnTxt;
            pageParam["rightBtnEvtHandle"] = rightBtnEvtHandle;
            pageParam["cancelable"] = cancelable;
            pageParam["closeVisible"] = closeVisible;
            // Only this overload writes the image key; OnBringIn reads it only in the two-button
            // branch and falls back to the same default.
            pageParam["leftBtnImage"] = leftBtnImage;

            PageMgr.ShowTipPage(pageName, pageParam);
        }

        public override void OnCreate()
        {
        }


        /// <summary>
        /// The button count is worked out in order. It starts as the stored value (0 becomes 1),
        /// then the "btnNum" parameter, then the presence of center keys forces 1, and left or
        /// right keys force 2. Both Show overloads write every key, even as null; PageParam.ContainsKey
        /// counts a null value as absent, so only keys holding a value decide the count.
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
                // The title value is treated as a localization key, and the looked-up text is then
                // passed through ToTitleUpper.
                Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue((string)Param["title"]));
            }
            if (Param.ContainsKey("message"))
            {
                string text = (string)Param["message"];
                Message = LanguageManager.GetValue(text);
                // Only this message key starts a voice clip, and playSound records it so the clip
                // can be stopped on dismiss.
                if (text == "SkipInstructionMsg")
                {
                    playSound = true;
                    PageHepler.PlayUIClipOnLanguage(text, true);
                }
            }

            if (Param.ContainsKey("submessage"))
            {
                SubMessage = LanguageManager.GetValue((string)Param["submessage"]);
            }
            else
            {
                SubMessage = string.Empty;
            }

            // Both Show overloads always write "cancelable" and "closeVisible", so these defaults
            // apply only to pages opened with a param built elsewhere.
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

            // Neither Show overload writes this key, so it comes only from the caller's pageParam;
            // the default is true.
            if (Param.ContainsKey("AllowTweenOnDismiss"))
            {
                allowTweenOnDismiss = (bool)Param["AllowTweenOnDismiss"];
            } else
            {
                allowTweenOnDismiss = true;
            }


            if (BtnNum == 1)
            {

                // A missing text key falls back to the localized "Ok".
                CenterBtnTxt = Param.ContainsKey("centerBtnTxt") ? LanguageManager.GetValue((string)Param["centerBtnTxt"]) : LanguageManager.GetValue("Ok");


                if (Param.ContainsKey("centerbtnEvtHandle"))
                {
                    _centerBtnEvtHandle = (Action)Param["centerbtnEvtHandle"];
                }
                else
                {
                    _centerBtnEvtHandle = null;
                }
            }
            else if (BtnNum == 2)
            {
                // Without the key, the left button uses "H_BTN_Red_S", the same default the
                // two-button Show uses.
                LeftBtnImage = Param.TryPopGet("leftBtnImage", "H_BTN_Red_S");
                // Missing texts fall back to the localized "Cancel" on the left and "Ok" on the
                // right.
                LeftBtnTxt = Param.ContainsKey("leftBtnTxt") ? LanguageManager.GetValue((string)Param["leftBtnTxt"]) : LanguageManager.GetValue("Cancel");
                RightBtnTxt = Param.ContainsKey("rightBtnTxt") ? LanguageManager.GetValue((string)Param["rightBtnTxt"]) : LanguageManager.GetValue("Ok");

                if (Param.ContainsKey("leftBtnEvtHandle"))
                {
                    _leftBtnEvtHandle = (Action)Param["leftBtnEvtHandle"];
                }
                else
                {
                    _leftBtnEvtHandle = null;
                }

                if (Param.ContainsKey("rightBtnEvtHandle"))
                {
                    _rightBtnEvtHandle = (Action)Param["rightBtnEvtHandle"];
                }
                else
                {
                    _rightBtnEvtHandle = null;
                }
            }

            // A negative id is stored but registers no listener, which keeps this in step with the
            // >= 0 test in OnDismiss.
            if (Param.ContainsKey("ActTypeId"))
            {
                _actTypeId = (int)Param["ActTypeId"];
                if (_actTypeId >= 0)
                {
                    Messenger<ActivityType, int, int>.AddListener("MSG_ActivityIdChanged", this.OnActivityIdChanged);
                }
            }
            else
            {
                _actTypeId = -1;
            }

        }

        /// <summary>
        /// Removes the listener before the base dismiss so a closed dialog no longer reacts to
        /// activity changes.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
            if (_actTypeId >= 0)
            {
                Messenger<ActivityType, int, int>.RemoveListener("MSG_ActivityIdChanged", this.OnActivityIdChanged);
                _actTypeId = -1;
            }
            base.OnDismiss(destroyed);
        }

        /// <summary>
        /// For example, with _actTypeId 5, a message (type 5, 12, 0) hides the page, while (type 5,
        /// 12, 13) or any message for another type is ignored.
        /// </summary>
        void OnActivityIdChanged(ActivityType type, int preId, int curId)
        {
            if ((int)type != _actTypeId) return;

            if (curId == 0)
            {
                Hide(true);
            }
        }

        /// <summary>
        /// Runs after the dismiss completes. The clip is stopped even when the page is destroyed.
        /// </summary>
        public override void OnFinishDismiss(bool destroyed)
        {
            if (playSound)
            {
                playSound = false;
                UnitsAudioHelper.StopCurrentUIClip();
            }

            // A destroyed page runs no callback.
            if (destroyed)
                return;

            // If the dismiss came without a tap clearing the others, for example through the
            // activity listener, the first non-null callback in this order runs.
            if (_centerBtnEvtHandle != null)
            {
                _centerBtnEvtHandle();
            }
            else if (_rightBtnEvtHandle != null)
            {
                _rightBtnEvtHandle();
            }
            else if (_leftBtnEvtHandle != null)
            {
                _leftBtnEvtHandle();
            }

        }
    }

}
