/*
 * Confirmation popup that asks the player to type a key code before running an action. OnBringIn
 * reads the message, tip, title key, expected code, wrong-code text and the callback from the page
 * parameters. OnCreate enables the button whenever the input field holds text, and OnTapOk runs
 * the callback only when the typed code equals the expected one. When the expected code is the
 * player's own tag, a red account deletion warning is appended to the message.
 */
using UIBinding;
using UnityEngine;
using Dravinix;
using UnityEngine.UI;

namespace VelviVo
{
    public class PopPage_ReplaceAccountConfirmPage : AbstractPage
    {
        public UnityEngine.UI.InputField Filter;

        private Property<string> _privateTitleProperty = new Property<string>();

        private Property<string> _privateMsgProperty = new Property<string>();

        private Property<string> _privateTipProperty = new Property<string>();

        private Property<string> _privateInputCodeProperty = new Property<string>();

        private BoolProperty _privateCanClickProperty = new BoolProperty();

        private BoolProperty _privateSilenceProperty = new BoolProperty();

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

        public string Tip
        {
            get => _privateTipProperty.GetValue();
            set => _privateTipProperty.SetValue(value);
        }

        public string InputCode
        {
            get => _privateInputCodeProperty.GetValue();
            set => _privateInputCodeProperty.SetValue(value);
        }

        public bool CanClick
        {
            get => _privateCanClickProperty.GetValue();
            set => _privateCanClickProperty.SetValue(value);
        }

        public bool Silence
        {
            get => _privateSilenceProperty.GetValue();
            set => _privateSilenceProperty.SetValue(value);
        }

        /// <summary>
        /// Action to run on a correct code; cleared after it runs once and on dismiss, so it cannot
        /// fire again from a stale page.
        /// </summary>
        private System.Action handle;
        private string keyCode;

        private string wrongTips;

        public override void OnBringIn()
        {
            CanClick = false;
            Silence = true;
            Msg = Param.ContainsKey("msg") ? Param["msg"].ToString() : null;
            Tip = Param.ContainsKey("tip") ? Param["tip"].ToString() : null;
            handle = Param.ContainsKey("handle") ? (System.Action)Param["handle"] : null;
            // The title parameter is a language key, not display text.
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue(Param.TryPopGet<string>("title")));
            keyCode = Param.TryPopGet<string>("keyCode");
            wrongTips = Param.TryPopGet<string>("wrongTips");
            Msg += keyCode == Singleton<UserProfile>.Inst.PlayerTag ? $"\n<color=#CD2626FF>{LanguageManager.GetValue("DeleteAccountWarningMsg")}</color>" : "";
        }

        public override void OnDismiss(bool destroyed)
        {
            if (handle != null)
            {
                handle = null;
            }
            // Clearing Param and InputCode means the next opening starts with no leftover values
            // or typed text.
            Param.Clear();
            base.OnDismiss(destroyed);
            InputCode = string.Empty;
        }

        public override void OnCreate()
        {
            if (Filter != null)
            {
                // The button state follows the field text, so an empty field keeps CanClick false
                // just as OnBringIn set it.
                Filter.onValueChanged.AddListener((string text) =>
                {
                    CanClick = !string.IsNullOrEmpty(text);
                });
            }
        }

        public override void OnDestroy()
        {
            if (Filter != null)
            {
                Filter.onValueChanged.RemoveAllListeners();
            }
        }

        public void OnTapOk()
        {
            // A wrong code shows wrongTips and leaves the page open so the player can try again.
            if (InputCode != keyCode)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(wrongTips);
                return;
            }
            
            if (handle != null)
            {
                handle();
                handle = null;
            }

            Hide(false);
        }
    }
}
