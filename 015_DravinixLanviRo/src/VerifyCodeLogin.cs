/*
 * Logs in with a one-time code sent to a phone number or an email address, choosing between them
 * by the input type that InputTypeObject from BaseLogin reports. OnTapGetCode checks the address
 * and the agreement, requests a code and starts a 60-second resend countdown. OnTapVerifyCodeLogin
 * checks the code and the agreement, logs in by the same type and, on success, stores the address
 * and calls OnLoginSuccess. Each flow has its own busy flag that drops taps while its request is
 * pending and is cleared in finally.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;
using static Dravinix.LanviRo.LanviRoBasePage;

namespace Dravinix.LanviRo
{
    public class VerifyCodeLogin : BaseLogin
    {
        public Text GetSmsCodeText;
        public InputField VerifyCode;
        bool _requestingVerifyCode = false;

        public Text TipText;

        /// <summary>
        /// The tip is set once for the current type and then follows later changes; OnDestroy
        /// removes the handler so the event stops calling a destroyed object.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            this.SetTipText(this.InputTypeObject.InputType);
            this.InputTypeObject.OnInputTypeChanged += this.SetTipText;
        }

        private void OnDestroy()
        {
            this.InputTypeObject.OnInputTypeChanged -= this.SetTipText;
        }

        /// <summary>
        /// Any other type leaves the previous tip in place.
        /// </summary>
        private void SetTipText(InputType type)
        {
            if (type == InputType.Phone)
            {
                TipText.text = LanguageMgr.GetValue(LanviRoLanguageKey.检查手机号提示);
            }
            else if (type == InputType.Email)
            {
                TipText.text = LanguageMgr.GetValue(LanviRoLanguageKey.检查邮箱提示);
            }
        }

        public async void OnTapGetCode()
        {
            var inputValue = this.InputTypeObject.GetInputValue(out var type);
            if (type == InputType.Phone)
            {
                // This overload only rejects an empty number; no format check is made here.
                if (!CheckInputPhone(inputValue))
                {
                    return;
                }
            }
            else if (type == InputType.Email)
            {
                if (!CheckInputEmail(inputValue))
                {
                    return;
                }
            }
            else
            {
                return;
            }

            // Checked after the address, so a bad address gets its own tip first.
            if (!UserAgreementMgr.LoginAgreed)
            {
                ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.请先同意下方的用户协议和隐私政策));
                return;
            }

            // The flag is set before the first await, so a second tap during the request returns
            // here.
            if (_requestingVerifyCode)
            {
                return;
            }

            try
            {
                _requestingVerifyCode = true;
                ApiResult result;
                if (type == InputType.Phone)
                {
                    result = await OneSDKMgr.Inst.RequestPhoneVerifyCodeWithSpecialPhone(inputValue);
                }
                else
                {
                    result = await OneSDKMgr.Inst.RequestEmailVerifyCodeWithSpecialEmail(inputValue);
                }

                if (result.Successful)
                {
                    // The page may have been hidden during the await, and StartCoroutine fails on
                    // an inactive object, so the countdown starts only while the object is still
                    // active.
                    if (this.gameObject.activeInHierarchy)
                    {
                        if (GetSmsCodeText)
                        {
                            StartCoroutine(RunCountdownTime(GetSmsCodeText, 60));
                        }
                    }
                }
                else
                {
                    ErrTips(result);
                }
            }
            finally
            {
                _requestingVerifyCode = false;
            }
        }

        bool _requestingLogin = false;

        public async void OnTapVerifyCodeLogin()
        {
            // Six characters of any kind pass, and the code is checked before the agreement.
            if (!CheckInputSmsCode(VerifyCode.text))
            {
                return;
            }

            if (!UserAgreementMgr.LoginAgreed)
            {
                ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.请先同意下方的用户协议和隐私政策));
                return;
            }

            if (_requestingLogin)
            {
                return;
            }

            try
            {
                _requestingLogin = true;
                var inputValue = this.InputTypeObject.GetInputValue(out var inputType);
                if (inputType == InputType.Phone)
                {
                    var countryCode = this.InputTypeObject.GetCountryCode();
                }

                LoginResult _loginResult;

                if (inputType == InputType.Phone)
                {
                    _loginResult = await OneSDKMgr.Inst.LoginWithPhoneAndVerifyCode(inputValue, VerifyCode.text);
                }
                else if (inputType == InputType.Email)
                {
                    _loginResult = await OneSDKMgr.Inst.LoginWithEmailAndVerifyCode(inputValue, VerifyCode.text);
                }
                else
                {
                    // Returning inside try still runs finally, which clears the busy flag.
                    return;
                }

                if (_loginResult.Successful)
                {
                    // Only a successful login stores the typed address along with its type.
                    LanviRoMgr.SaveInputTypeValue(inputType, inputValue);

                    OnLoginSuccess(_loginResult);
                }
                else
                {
                    ErrTips(_loginResult);
                }
            }
            finally
            {
                _requestingLogin = false;
            }
        }
    }
}
