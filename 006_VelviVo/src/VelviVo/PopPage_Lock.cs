/*
 * Generic lock or notice popup. On each bring-in its texts, icon and icon scale are read from the
 * page parameters, with defaults for missing keys. Its button runs an optional handler and then
 * closes the page. Dismissing clears the parameters so the next show starts from an empty set.
 */
using System;
using UnityEngine;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class PopPage_Lock : AbstractPage
    {
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }
        public string Msg
        {
            get => _privateMsgProperty.GetValue();
            set => _privateMsgProperty.SetValue(value);
        }

        public string Hint
        {
            get => _privateHintProperty.GetValue();
            set => _privateHintProperty.SetValue(value);
        }

        public string BtnTxt
        {
            get => _privateBtnTxtProperty.GetValue();
            set => _privateBtnTxtProperty.SetValue(value);
        }

        public string Icon
        {
            get => _privateIconProperty.GetValue();
            set => _privateIconProperty.SetValue(value);
        }

        public Vector3 IconScale
        {
            get => _privateIconScaleProperty.GetValue();
            set => _privateIconScaleProperty.SetValue(value);
        }

        public bool CloseVisible
        {
            get => _privateCloseVisibleProperty.GetValue();
            set => _privateCloseVisibleProperty.SetValue(value);
        }
        
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly Property<string> _privateMsgProperty = new Property<string>();
        private readonly Property<string> _privateHintProperty = new Property<string>();
        private readonly Property<string> _privateBtnTxtProperty = new Property<string>();
        private readonly Property<string> _privateIconProperty = new Property<string>();
        private readonly Vector3Property _privateIconScaleProperty = new Vector3Property();
        /// <summary>
        /// The close button binding starts out true.
        /// </summary>
        private readonly BoolProperty _privateCloseVisibleProperty = new BoolProperty(true);

        public override void OnCreate()
        {

        }

        public override void OnBringIn()
        {
            // Each missing text key falls back to an empty string, and the title is also passed
            // through ToTitleUpper.
            Title = Param.ContainsKey("title") ? LocalizeUtils.ToTitleUpper(Param["title"].ToString()) : string.Empty;
            Icon = Param.ContainsKey("icon") ? Param["icon"].ToString() : string.Empty;
            Msg = Param.ContainsKey("msg") ? Param["msg"].ToString() : string.Empty;
            Hint = Param.ContainsKey("hint") ? Param["hint"].ToString() : string.Empty;
            // Without "btnTxt" the button shows the localized "OK" text.
            BtnTxt = Param.ContainsKey("btnTxt") ? Param["btnTxt"].ToString() : LanguageManager.GetValue("OK");
            // The "scale" value is unboxed as a float and applied on every axis, so 1.5 gives
            // (1.5, 1.5, 1.5); without the key the scale is one.
            IconScale = Param.ContainsKey("scale") ? Vector3.one * (float)Param["scale"] : Vector3.one;
        }

        public override void OnDismiss(bool destroyed)
        {
            // Cleared before the base dismiss so keys from this show, such as a custom scale, do
            // not carry over to the next one.
            if (Param.Count > 0)
            {
                Param.Clear();
            }
            base.OnDismiss(destroyed);
        }

        private Action btnEvtHandle;

        public void OnTapBtn()
        {
            // The handler runs before closing, and the page closes whether or not a handler is
            // set.
            if(btnEvtHandle != null)
            {
                btnEvtHandle();
            }
            OnTapClose();
        }
    }
}
