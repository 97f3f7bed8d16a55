/*
 * A registration form for a new account by phone number or email, with a verification code and a
 * password typed twice. It builds on BaseLogin, whose InputTypeObject supplies the selected input
 * type, the entered value and the country code. Every field change recomputes _checkInput, which
 * OnTapSubmit needs on top of its own field checks. OnTapGetCode sends a code to the entered
 * address and starts a 60-second countdown. OnTapSubmit validates all fields, calls the register
 * API for the chosen type, saves the address through LanviRoMgr and raises OnRegisterSuccess.
 * Listeners added in Awake are removed in OnDestroy.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Dravinix.OneSDK;
using static Dravinix.LanviRo.LanviRoBasePage;

namespace Dravinix.LanviRo
{
    public class LanviRoSubRegister : BaseLogin
    {
        public InputField VerifyCode;
        public InputField Password;
        public InputField Password2;
        public Text GetSmsCodeText;
        public Text TipText;
        public Image ShowPassword;
        public Image ShowPassword2;
        /// <summary>
        /// Index 0 goes with a masked field and index 1 with visible text, as the toggle methods
        /// use them.
        /// </summary>
        public Sprite[] ShowPasswordSprites = new Sprite[2];

        /// <summary>
        /// Raised only after a successful registration, after the success tip is shown and the
        /// address is saved.
        /// </summary>
        public Action OnRegisterSuccess;

        private bool _requestingRegister;
        /// <summary>
        /// True only when the address field for the current type and all three other fields are
        /// non-empty.
        /// </summary>
        private bool _checkInput;
        /// <summary>
        /// Kept apart from _requestingRegister, so requesting a code and submitting do not block
        /// each other.
        /// </summary>
        private bool _requestingVerifyCode;

        public override void Awake()
        {
            base.Awake();
            InputTypeObject.PhoneNum.onValueChanged.AddListener(OnValueChanged);
            InputTypeObject.Email.onValueChanged.AddListener(OnValueChanged);
            VerifyCode.onValueChanged.AddListener(OnValueChanged);
            Password.onValueChanged.AddListener(OnValueChanged);
            Password2.onValueChanged.AddListener(OnValueChanged);
            // Computes _checkInput once for fields already filled before any edit. The string
            // argument is ignored.
            OnValueChanged(string.Empty);
            SetTipText(InputTypeObject.InputType);
            // Keeps the tip in step with later type switches. The call above covers the initial
            // type, because the event fires only on changes.
            InputTypeObject.OnInputTypeChanged += SetTipText;
        }

        private void SetTipText(InputType type)
        {
            // Any type other than phone or email leaves the tip text as it is.
            if (type == InputType.PhoneNum)
            {
                TipText.text = LanguageMgr.GetValue(LanviRoLanguageKey.检查手机号提示);
            }
            else if (type == InputType.Email)
            {
                TipText.text = LanguageMgr.GetValue(LanviRoLanguageKey.检查邮箱提示);
            }
        }

        private void OnDestroy()
        {
            InputTypeObject.PhoneNum.onValueChanged.RemoveListener(OnValueChanged);
            InputTypeObject.Email.onValueChanged.RemoveListener(OnValueChanged);
            VerifyCode.onValueChanged.RemoveListener(OnValueChanged);
            Password.onValueChanged.RemoveListener(OnValueChanged);
            Password2.onValueChanged.RemoveListener(OnValueChanged);
            InputTypeObject.OnInputTypeChanged -= SetTipText;
        }

        private void OnValueChanged(string str)
        {
            var checkInput = true;
            // Only the field for the current type counts. In Email mode, a filled phone field with
            // an empty email field still gives false.
            if (InputTypeObject.InputType == InputType.PhoneNum)
            {
                if (string.IsNullOrEmpty(InputTypeObject.PhoneNum.text))
                {
                    checkInput = false;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(InputTypeObject.Email.text))
                {
                    checkInput = false;
                }
            }

            if (checkInput)
            {
                checkInput = !(string.IsNullOrEmpty(VerifyCode.text) || string.IsNullOrEmpty(Password.text) ||
                               string.IsNullOrEmpty(Password2.text));
            }

            _checkInput = checkInput;
        }

        public async void OnTapSubmit()
        {
            var inputValue = InputTypeObject.GetInputValue(out var inputType);
            var countryCode = string.Empty;
            if (inputType == InputType.PhoneNum)
            {
                countryCode = InputTypeObject.GetCountryCode();
            }
            
            // Checks run in this order, and the first one that fails ends the tap: address, code,
            // password, matching confirmation, then agreement.
            if (inputType == InputType.PhoneNum)
            {
                if (!CheckInputPhone(inputValue))
                {
                    return;
                }
            }
            else if (InputTypeObject.InputType == InputType.Email)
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

            if (!CheckInputSmsCode(VerifyCode.text, true))
            {
                return;
            }

            if (!CheckInputPass(Password.text))
            {
                return;
            }

            if (Password2.text != Password.text)
            {
                ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.两次输入密码不一致));
                return;
            }

            // Registration needs the user agreement to be accepted, just as requesting a code
            // does.
            if (!UserAgreementMgr.LoginAgreed)
            {
                ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.请先同意下方的用户协议和隐私政策));
                return;
            }

            // Returns without a tip when any field counted by OnValueChanged is empty.
            if (!_checkInput)
            {
                return;
            }

            // Ignores taps while a registration is in flight. The flag is set inside try, so
            // finally always clears it.
            if (_requestingRegister)
            {
                return;
            }
            

            try
            {
                _requestingRegister = true;
                LoginResult result = null;
                if (inputType == InputType.PhoneNum)
                {
                    result = await OneSDKMgr.Inst.RegisterWithPhone(inputValue, VerifyCode.text, Password.text);
                }
                else if (inputType == InputType.Email)
                {
                    result = await OneSDKMgr.Inst.RegisterWithEmail(inputValue, VerifyCode.text, Password.text);
                }
                else
                {
                    return;
                }

        
            
                if (result != null && result.Successful)
                {
                    ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.账号注册成功));
                    // The type and address are stored only after a successful registration.
                    LanviRoMgr.SaveInputTypeValue(inputType, inputValue);
                    OnRegisterSuccess?.Invoke();
                }
                else
                {
                    ErrTips(result);
                }
            }
            finally
            {
                _requestingRegister = false;
            }
        }

        public async void OnTapGetCode()
        {
            var inputValue = InputTypeObject.GetInputValue(out var inputType);

            // Validates the address with the same checks as submit; other input types return
            // without doing anything.
            if (inputType == InputType.PhoneNum)
            {
                if (!CheckInputPhone(inputValue))
                {
                    return;
                }
            }
            else if (inputType == InputType.Email)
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

            if (!UserAgreementMgr.LoginAgreed)
            {
                ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.请先同意下方的用户协议和隐私政策));
                return;
            }

            // Drops repeated taps while a code request is in flight.
            if (_requestingVerifyCode)
            {
                return;
            }
            

            try
            {
                _requestingVerifyCode = true;
                ApiResult result;
                if (inputType == InputType.PhoneNum)
                {
                    result = await OneSDKMgr.Inst.RequestPhoneVerifyCodeWithSpecialPhone(inputValue);
                }
                else if (inputType == InputType.Email)
                {
                    result = await OneSDKMgr.Inst.RequestEmailVerifyCodeWithSpecialEmail(inputValue);
                }
                else
                {
                    result = null;
                }

        
                // Starts the 60-second countdown only if the text exists and the request
                // succeeded; any other case goes to ErrTips.
                if (GetSmsCodeText && result != null && result.Successful)
                {
                    StartCoroutine(RunCountdownTime(GetSmsCodeText, 60));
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

        public void OnTapShowPassWord()
        {
            // True when the field currently shows plain text. In that case it is masked and gets
            // sprite 0; otherwise it becomes Standard and gets sprite 1.
            var showPassword = Password.contentType != InputField.ContentType.Password;
            Password.contentType = showPassword ? InputField.ContentType.Password : InputField.ContentType.Standard;
            // Redraws the label right away so the new content type shows without waiting for the
            // next edit.
            Password.ForceLabelUpdate();
            ShowPassword.sprite = ShowPasswordSprites[showPassword ? 0 : 1];
        }

        public void OnTapShowPassWord2()
        {
            // Same toggle as OnTapShowPassWord, applied to the confirmation field and its icon.
            var showPassword = Password2.contentType != InputField.ContentType.Password;
            Password2.contentType = showPassword ? InputField.ContentType.Password : InputField.ContentType.Standard;
            Password2.ForceLabelUpdate();
            ShowPassword2.sprite = ShowPasswordSprites[showPassword ? 0 : 1];
        }
    }
}
