/*
 * Popup for binding an email or changing the bound one, depending on whether SetVerifyToken
 * supplied a token. GetVerifyCode validates the address, requests a code for it and, on success,
 * starts a 60-second countdown on the button text. Submit validates the code and the address, then
 * calls ChangeEmail with the token or BindingEmail without it, and either shows a success tip and
 * closes or shows an error tip.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using static Dravinix.LanviRo.LanviRoBasePage;

namespace Dravinix.LanviRo
{
    public class LanviRoPopupChangeEmail : LanviRoBasePopup
    {
        public InputField Email;
        public InputField VerifyCode;
        public Text GetVerifyCodeText;
        private string _verifyToken;
        public Text TipText;
        private bool _requesting;

        public void SetVerifyToken(string token)
        {
            _verifyToken = token;
        }

        private void Awake()
        {
            TipText.text = LanguageMgr.GetValue(LanviRoLanguageKey.检查邮箱提示);
        }

        public async void GetVerifyCode()
        {
            var email = Email.text;
            var isValid = CheckInputEmail(email);
            if (!isValid)
            {
                return;
            }

            var result = await OneSDK.OneSDKMgr.Inst.RequestEmailVerifyCodeWithSpecialEmail(email);

           // The popup can be destroyed while the request is pending. Unity's overloaded == makes
           // a destroyed component compare equal to null, so this stops before the UI is touched.
           if(this == null)
            {
                Debug.Log("LanviRoPopupChangeEmail 已被销毁，无法继续操作。");
                return;
            }

            if (result.Successful)
            {
                if (GetVerifyCodeText)
                {
                    StartCoroutine(RunCountdownTime(GetVerifyCodeText ,60));
                }
            }
            else
            {
                ErrTips(result);
            }
        }

        public async void Submit()
        {
            var verifyCode = VerifyCode.text;
            var isValid = CheckInputSmsCode(verifyCode, true);
            if (!isValid)
            {
                return;
            }
            var email = Email.text;
            isValid = CheckInputEmail(email);
            if (!isValid)
            {
                return;
            }
            // Blocks repeated submits while one is in flight. It is checked only after validation
            // and is reset in finally, even if the call throws.
            if (_requesting)
            {
                return;
            }

            try
            {
                _requesting = true;
                // A null token selects binding; any other token, even an empty one, selects the
                // change flow.
                if (_verifyToken != null)
                {
                    var changeResult =
                        await OneSDK.OneSDKMgr.Inst.ChangeEmail(_verifyToken, email, verifyCode, null);
                    if (changeResult.Successful)
                    {
                        ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.邮箱换绑成功));
                        Close();
                    }
                    else
                    {
                        ErrTips(changeResult);
                    }
                }
                else
                {
                    var changeResult =
                        await OneSDK.OneSDKMgr.Inst.BindingEmail(email, verifyCode, null);
                    if (changeResult.Successful)
                    {
                        ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.绑定成功));
                        Close();
                    }
                    else
                    {
                        ErrTips(changeResult);
                    }
                }
            }
            finally
            {
                _requesting = false;
            }
        }
    }
}
