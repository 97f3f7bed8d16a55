/*
 * Two-button prompt whose title, tip text, button labels and OK callback come from page
 * parameters. A UI voice clip tied to the tip key plays while it is open and stops on dismiss.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace VelviVo
{
    public class PopPage_Appraise : AbstractPage
    {
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privateTipsProperty = new UIBinding.Property<string>();
        public string Tips { get { return _privateTipsProperty.GetValue(); } set { _privateTipsProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privateCancelTextProperty = new UIBinding.Property<string>();
        public string CancelText { get { return _privateCancelTextProperty.GetValue(); } set { _privateCancelTextProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privateOKTextProperty = new UIBinding.Property<string>();
        public string OKText { get { return _privateOKTextProperty.GetValue(); } set { _privateOKTextProperty.SetValue(value); } }

        private Action okCallBack;
        
        public override void OnCreate()
        {
            
        }
        
        public override void OnBringIn()
        {
            // The title is upper-cased but not looked up, while tips is a language key. The button
            // labels are used exactly as passed.
            Title = Dravinix.LocalizeUtils.ToTitleUpper(Param.TryPopGet<string>("title", null));

            string tips = Param.TryPopGet<string>("tips", null);
            Tips = LanguageManager.GetValue(tips);

            CancelText = Param.TryPopGet<string>("cancelText", null);
            OKText = Param.TryPopGet<string>("okText", null);
            okCallBack = Param.TryPopGet<Action>("okHandle", null);
            // Plays the clip for the tips key; OnDismiss stops the current UI clip so it does not
            // outlast the page.
            PageHepler.PlayUIClipOnLanguage(tips, true);
        }

        public override void OnDismiss(bool destroyed)
        {
            Dravinix.UnitsAudioHelper.StopCurrentUIClip();
            base.OnDismiss(destroyed);
        }

        public void OnTapCancel()
        {
            Hide(true);
        }

        /// <summary>
        /// Runs the callback, if one was given, but does not hide the page. Cancel hides the page
        /// and runs no callback.
        /// </summary>
        public void OnTapOk()
        {
            okCallBack?.Invoke();
        }
    }
}
