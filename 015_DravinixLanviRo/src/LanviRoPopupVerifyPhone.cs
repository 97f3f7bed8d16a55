/*
 * Verifies the current account with a code sent to its bound phone, or to its email when no phone
 * number is set. Start shows the account's phone or email and picks the notice and tip for that
 * channel. GetVerifyCode asks OneSDKMgr for a code for the usage given to SetVerifyCodeUsage and
 * starts a 60-second countdown on success. OnTapNextStep checks the code, can exchange it for a
 * session token passed to GetVerifyToken, passes the raw code to GetSmsVerifyCode if that is set,
 * and then closes. SetVerifyCodeUsage has to be called before a code is requested, or
 * _verifyCodeUsage keeps its default value.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;
using static Dravinix.LanviRo.LanviRoBasePage;

namespace Dravinix.LanviRo
{
    public class LanviRoPopupVerifyPhone : LanviRoBasePopup
    {
        public InputField VerifyCode;
        public Text GetVerifyCodeText;
        public Text Phone;
        public Button NextButton;
        /// <summary>
        /// Set only when the caller wants a session token. The token exchange in OnTapNextStep runs
        /// only when this is non-null.
        /// </summary>
        public Action<string> GetVerifyToken;
        public Action<string> GetSmsVerifyCode;
        public GameObject NoticePhone;
        public GameObject NoticeEmail;
        public Text TipText;

        private VerifyCodeUsage _verifyCodeUsage;


        private void Start()
        {
            Phone.text = OneSDKAccountMgr.GetAccountPhoneOrEmail();

            // Runs once at start so the Next button's state matches any text already in the field.
            OnChangeVerifyCode();
            // The phone-or-email choice is a non-empty MobilePhoneNumber. GetVerifyCode and
            // OnTapNextStep repeat this same test, so all three pick the same channel.
            var hasMobilePhone = !string.IsNullOrEmpty(OneSDKAccountMgr.MobilePhoneNumber);
            NoticePhone.gameObject.SetActive(hasMobilePhone);
            NoticeEmail.gameObject.SetActive(!hasMobilePhone);
            TipText.text = hasMobilePhone ? LanguageMgr.GetValue(LanviRoLanguageKey.检查手机号提示) : LanguageMgr.GetValue(LanviRoLanguageKey.检查邮箱提示);
        }

        public void SetVerifyCodeUsage(VerifyCodeUsage verifyCodeUsage)
        {
            _verifyCodeUsage = verifyCodeUsage;
        }

        public void OnChangeVerifyCode()
        {
            // Called on every edit. The button is enabled only while the code passes
            // CheckInputSmsCode; false is passed here, while OnTapNextStep passes true.
            NextButton.interactable = CheckInputSmsCode(VerifyCode.text, false);
        }

        /// <summary>
        /// Blocks overlapping requests from repeated taps. The finally block clears it even if the
        /// await throws.
        /// </summary>
        private bool _requestingVerifyCode;

        public async void GetVerifyCode()
        {
            if (_requestingVerifyCode)
            {
                return;
            }

            try
            {
                _requestingVerifyCode = true;
                ApiResult requestVerifyCodeResult;
                if (!string.IsNullOrEmpty(OneSDKAccountMgr.MobilePhoneNumber))
                {
                    requestVerifyCodeResult = await OneSDKMgr.Inst.RequestPhoneVerifyCode(_verifyCodeUsage);
                }
                else
                {
                    requestVerifyCodeResult =  await OneSDKMgr.Inst.RequestEmailVerifyCode(_verifyCodeUsage);
                }

                if (requestVerifyCodeResult.Successful)
                {
                    // Uses Unity's bool conversion, which is false for an unassigned or destroyed
                    // Text, so in that case no countdown starts.
                    if (GetVerifyCodeText)
                    {
                        StartCoroutine(RunCountdownTime(GetVerifyCodeText, 60));
                    }
                }
                else
                {
                    ErrTips(requestVerifyCodeResult);
                }
            }
            finally
            {
                _requestingVerifyCode = false;
            }
        }

        public async void OnTapNextStep()
        {
            if (!CheckInputSmsCode(VerifyCode.text, true))
            {
                return;
            }

            // The code is exchanged for a token only when GetVerifyToken is set. On failure the
            // early return skips GetSmsVerifyCode and Close, so the popup stays open for another
            // try.
            if (GetVerifyToken != null)
            {
                SessionResult sessionResult = await OneSDKMgr.Inst
                    .GetSessionTokenByVerifyCode(VerifyCode.text, string.IsNullOrEmpty(OneSDKAccountMgr.MobilePhoneNumber)? VerifyCodeType.Email : VerifyCodeType.Phone);
                if (sessionResult.Successful)
                {
                    GetVerifyToken?.Invoke(sessionResult.Session);
                }
                else
                {
                    ErrTips(sessionResult);
                    return;
                }
            }
            // Both callbacks can fire in one tap; the token callback always fires first.
            if (GetSmsVerifyCode != null)
            {
                GetSmsVerifyCode?.Invoke(VerifyCode.text);
            }

            Close();
        }
    }
}
