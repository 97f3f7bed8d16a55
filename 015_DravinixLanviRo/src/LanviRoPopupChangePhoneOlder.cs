/*
 * Variant of the phone change popup that takes the country code as free text. The country code and
 * number are validated only when the SDK reports SupportSignInOrSignUp, and the same check chooses
 * the SDK overloads with or without the country code. Binding runs when no verify token was set
 * and changing the number runs when one was; each ends with a success tip and close, or an error
 * tip.
 */
using Cysharp.Threading.Tasks;
using Serilog;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;

namespace Dravinix.LanviRo
{
    public class LanviRoPopupChangePhone : LanviRoBasePopup
    {
        public InputField CountryCode;
        public InputField Phone;
        public InputField VerifyCode;
        public Text GetVerifyCodeText;
        private string _verifyToken;
        public Text TipText;

        public void SetVerifyToken(string token)
        {
            _verifyToken = token;
        }

        private void Awake()
        {
            TipText.text = LanguageMgr.GetValue(LanviRoLanguageKey.检查短信超时提示);
        }

        public async void GetVerifyCode()
        {
            string countryCode = CountryCode.text;
            string phone = Phone.text;
            if (OneSDKMgr.Inst.SupportSignInOrSignUp())
            {
                var isPhoneValid = CheckInputPhone(phone);
                if (!isPhoneValid)
                {
                    return;
                }
                var isSignIn = CheckInputCountryCode(countryCode);
                if (!isSignIn)
                {
                    return;
                }
            }

            // The button text doubles as a cooldown flag: while it shows anything other than the
            // localized get-code label, such as a running countdown, taps are ignored.
            if (GetVerifyCodeText.text != LanguageMgr.GetValue(LanviRoLanguageKey.获取验证码))
            {
                return;
            }

            // Only the number is sent with the code request; the country code is not passed here.
            var result = await OneSDK.OneSDKMgr.Inst.RequestPhoneVerifyCodeWithSpecialPhone(phone);
            // A destroyed popup compares equal to null in Unity, so the result is dropped instead
            // of touching destroyed UI.
            if (this == null)
            {
                Log.Warning("LanviRoPopupRegister 已被销毁，无法继续操作。");
                return;
            }
            
            if (result.Successful)
            {
                if (GetVerifyCodeText)
                {
                    StartCoroutine(RunCountdownTime(GetVerifyCodeText, 60));
                }
            }
            else
            {
                Log.Information("GetPhoneVerifyCode failed {Result}", result);
                ErrTips(result);
            }
        }

        public async void Submit()
        {
            string countryCode = CountryCode.text;
            string phone = Phone.text;

            if (OneSDKMgr.Inst.SupportSignInOrSignUp())
            {
                var isPhoneValid = CheckInputPhone(phone);
                if (!isPhoneValid)
                {
                    return;
                }
                var isSignInOrSignUp = CheckInputCountryCode(countryCode);
                if (!isSignInOrSignUp)
                {
                    return;
                }
            }
            
            string verifyCode = VerifyCode.text;
            // The SMS code is checked whether or not the SDK supports sign-in-or-sign-up, after
            // the phone checks.
            var isSmsCodeRight = CheckInputSmsCode(verifyCode, true);
            if (!isSmsCodeRight)
            {
                return;
            }
            
            // A null token means binding; any non-null token, including an empty one, takes the
            // change flow.
            if (_verifyToken != null)
            {
                var changeResult = OneSDKMgr.Inst.SupportSignInOrSignUp()
                    ? await OneSDKMgr.Inst.ChangePhoneNumber(_verifyToken, phone, verifyCode, countryCode)
                    : await OneSDKMgr.Inst.ChangePhoneNumber(_verifyToken, phone, verifyCode);

                if (changeResult.Successful)
                {
                    ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.手机号换绑成功));
                    Close();
                    // Returns here so that the error tip below runs only for a failed change.
                    return;
                }
                
                ErrTips(changeResult);
            }
            else
            {
                var bindResult = OneSDKMgr.Inst.SupportSignInOrSignUp()
                    ? await OneSDKMgr.Inst.BindingPhoneNumber(phone, verifyCode, countryCode)
                    : await OneSDKMgr.Inst.BindingPhoneNumber(phone, verifyCode);
                
                if (bindResult.Successful)
                {
                    ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.绑定成功));
                    Close();
                }
                else
                {
                    ErrTips(bindResult);
                }
            }
        }
    }
}
