/*
 * Resets a forgotten password by phone or email. OnTapGetCode asks OneSDKMgr to send a reset code
 * to the entered address and starts a 60-second countdown. OnTapSubmit checks the address, the
 * code and the two matching passwords, calls ResetPasswordWithVerifyCode and raises OnSuccess.
 * InputTypeObject supplies the selected type and the entered value. Its OnInputTypeChanged event
 * keeps TipText matched to the type from Awake until OnDestroy. Separate flags stop either request
 * from running twice at once, and finally blocks clear both.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;

namespace Dravinix.LanviRo
{
    /// <summary>
    /// Password reset form; it uses the static check and tip helpers of LanviRoBasePage because it
    /// is not a page subclass.
    /// </summary>
    public class LanviRoSubResetPass : MonoBehaviour
    {
        public InputTypeObject InputTypeObject;
        public InputField VerifyCode;
        public InputField Password;
        public InputField Password2;
        public Text GetSmsCodeText;
        public Text TipText;
        
        /// <summary>
        /// Invoked after the success tip, only when the reset succeeds.
        /// </summary>
        public Action OnSuccess;

        public Image ShowPassword;
        public Image ShowPassword2;
        /// <summary>
        /// Index 0 goes with a masked field and index 1 with visible text.
        /// </summary>
        public Sprite[] ShowPasswordSprites = new Sprite[2];
        
        /// <summary>
        /// Set for the length of each request so repeated taps do nothing; the code request and the
        /// reset use separate flags.
        /// </summary>
        private bool _requestingResetPassword;
        private bool _requestingVerifyCode;

        private void Awake()
        {
            // Sets the tip for the starting type, because the event below fires only when the type
            // changes.
            SetTipText(InputTypeObject.InputType);
            InputTypeObject.OnInputTypeChanged += SetTipText;
        }


        private void OnDestroy()
        {
            InputTypeObject.OnInputTypeChanged -= SetTipText;
        }

        private void SetTipText(InputType type)
        {
            if (type == InputType.PhoneNum)
            {
                TipText.text = LanguageMgr.GetValue(LanviRoLanguageKey.检查手机号提示);
            }
            else if (type == InputType.Email)
            {
                TipText.text = LanguageMgr.GetValue(LanviRoLanguageKey.检查邮箱提示);
            }
        }
        
        public void OnTapShowPassword()
        {
            // True when the field currently shows plain text; the toggle flips it. For example, a
            // masked field becomes Standard and gets sprite 1.
            var showPassword = Password.contentType != InputField.ContentType.Password;
            Password.contentType = showPassword ? InputField.ContentType.Password : InputField.ContentType.Standard;
            Password.ForceLabelUpdate();
            ShowPassword.sprite = ShowPasswordSprites[showPassword ? 0 : 1];
        }
        
        public void OnTapShowPassword2()
        {
            // Same toggle for the confirmation field and its icon.
            var showPassword = Password2.contentType != InputField.ContentType.Password;
            Password2.contentType = showPassword ? InputField.ContentType.Password : InputField.ContentType.Standard;
            Password2.ForceLabelUpdate();
            ShowPassword2.sprite = ShowPasswordSprites[showPassword ? 0 : 1];
        }

        public async void OnTapSubmit()
        {
            var inputValue = InputTypeObject.GetInputValue(out var inputType);
            // Unlike registration, this has no user-agreement check and reads no country code.
            if (inputType == InputType.PhoneNum)
            {
                if (!LanviRoBasePage.CheckInputPhone(inputValue))
                {
                    return;
                }
            }
            else if (inputType == InputType.Email)
            {
                if (!LanviRoBasePage.CheckInputEmail(inputValue))
                {
                    return;
                }
            }
            else
            {
                return;
            }
            
            if (!LanviRoBasePage.CheckInputSmsCode(VerifyCode.text, true))
            {
                return;
            }

            if (!LanviRoBasePage.CheckInputPass(Password.text))
            {
                return;
            }

            if (Password2.text != Password.text)
            {
                LanviRoBasePage.ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.两次输入密码不一致));
                return;
            }

            if (_requestingResetPassword)
            {
                return;
            }

            try
            {
                _requestingResetPassword = true;
                // A single reset call handles both address types; the address is passed without
                // its type.
                var r = await Dravinix.OneSDK.OneSDKMgr.Inst.ResetPasswordWithVerifyCode(inputValue, VerifyCode.text, Password.text);
                if (r.Successful)
                {
                    LanviRoBasePage.ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.重置密码成功_请使用新密码登录));
                    OnSuccess?.Invoke();
                }
                else
                {
                    // On failure the form stays as it is, so the user can fix the code or password
                    // and try again.
                    LanviRoBasePage.ErrTips(r);
                }
            }
            finally
            {
                _requestingResetPassword = false;
            }
        }

        public async void OnTapGetCode()
        {
            var inputValue = InputTypeObject.GetInputValue(out var inputType);
            if (inputType == InputType.PhoneNum)
            {
                // For email only emptiness is checked here, while OnTapSubmit uses
                // CheckInputEmail. An email that CheckInputEmail rejects can still request a code.
                if (!LanviRoBasePage.CheckInputPhone(inputValue))
                {
                    return;
                }
            }
            else if (inputType == InputType.Email)
            {
                if (string.IsNullOrEmpty(inputValue))
                {
                    LanviRoBasePage.ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.账号不能为空));
                    return;
                }
            }
            else
            {
                return;
            }
            if (_requestingVerifyCode)
            {
                return;
            }

            try
            {
                _requestingVerifyCode = true;
                
                ApiResult result;
                // Picks the forget-password API for the type. Other types returned earlier, so the
                // else branch is always email.
                if (inputType == InputType.PhoneNum)
                {
                    result = await OneSDKMgr.Inst.ForgetPasswordWithPhone(inputValue);
                }
                else
                {
                    result = await OneSDKMgr.Inst.ForgetPasswordWithEmail(inputValue);
                }

                // The countdown runs only if the text exists and the request succeeded; otherwise
                // ErrTips reports the result.
                if (GetSmsCodeText && result != null && result.Successful)
                {
                    StartCoroutine(LanviRoBasePage.RunCountdownTime(GetSmsCodeText, 60));
                }
                else
                {
                    LanviRoBasePage.ErrTips(result);
                }
            }
            finally
            {
                _requestingVerifyCode = false;
            }
        }
    }
}
