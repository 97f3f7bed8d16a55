/*
 * Shared behaviour for login screens: it shows or hides the agreement block according to a manager
 * flag, keeps the agreement toggle in step with the stored consent flag, and writes the toggle
 * back to that flag when the user changes it. Links inside the agreement label carry an argument
 * of "agreement" or "privacy". A handler registered on LanviRoMgr takes precedence. Otherwise a
 * popup loads a localized text asset and shows it.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;

namespace Dravinix.LanviRo
{
    public class BaseLogin : MonoBehaviour
    {
        /// <summary>
        /// Holds the email or phone input used by this login screen.
        /// </summary>
        public InputTypeObject InputTypeObject;

        public LanviRoLinkImageText AgreementLabel;

        public Toggle AgreementToggle;
        public Action<LoginResult> OnLoginSuccess;
        public GameObject AgreementObject;

        public virtual void Awake()
        {
            // The agreement block's visibility is decided once, in Awake, from the manager flag;
            // later changes to that flag are not reflected until the object is recreated.
            AgreementObject.SetActive(LanviRoMgr.AgreementVisibleOnLogin);
            AgreementLabel.onHrefClick.AddListener(OnClickLink);
        }

        private void Update()
        {
            // Reapplied every frame without firing the toggle's change event, so consent set from
            // elsewhere, such as an agreement popup, shows up here without calling
            // OnToggleAgreement again.
            AgreementToggle.SetIsOnWithoutNotify(UserAgreementMgr.LoginAgreed);
        }

        /// <summary>
        /// Async void, so callers fire and forget it; the popup appears only after both the text
        /// asset and the popup page have loaded.
        /// </summary>
        static async void ClickPolicy()
        {
            SystemLanguage language = LanguageMgr.CurrentLanguage;
            // Only Simplified Chinese has its own text; every other language falls back to
            // English, so the asset key becomes "English_privacy" or "ChineseSimplified_privacy".
            if (language != SystemLanguage.ChineseSimplified)
            {
                language = SystemLanguage.English;
            }

            TextAsset text = await Loader.LoadAssetAsync<TextAsset>($"{language}_{"Privacy".ToLower()}");
            LanviRoPopupAgreement popupAgreement = await LanviRoBasePage.ShowPop<LanviRoPopupAgreement>();
            popupAgreement.ShowText(AgreementType.Privacy, LanguageMgr.GetValue(LanviRoLanguageKey.隐私政策), text.text);
            popupAgreement.ShowAgreeBtns(false);
        }

        public static async void ClickAgreement()
        {
            SystemLanguage language = LanguageMgr.CurrentLanguage;
            if (language != SystemLanguage.ChineseSimplified)
            {
                language = SystemLanguage.English;
            }

            // Same key scheme as the privacy text, for example "English_agreement".
            TextAsset text = await Loader.LoadAssetAsync<TextAsset>($"{language}_{"Agreement".ToLower()}");
            LanviRoPopupAgreement popupAgreement = await LanviRoBasePage.ShowPop<LanviRoPopupAgreement>();
            popupAgreement.ShowText(AgreementType.Agreement, LanguageMgr.GetValue(LanviRoLanguageKey.用户协议), text.text);
            popupAgreement.ShowAgreeBtns(false);
        }

        /// <summary>
        /// Null arguments and any argument other than the two recognised ones are ignored.
        /// </summary>
        private void OnClickLink(string clickArgs, string text)
        {
            if (clickArgs == null)
            {
                return;
            }

            if (clickArgs.Equals("agreement"))
            {
                if (LanviRoMgr.OnClickUserAgreement != null)
                {
                    LanviRoMgr.OnClickUserAgreement();
                }
                else
                {
                    ClickAgreement();
                }
            }
            else if (clickArgs.Equals("privacy"))
            {
                if (LanviRoMgr.OnClickPrivacyPolicy != null)
                {
                    LanviRoMgr.OnClickPrivacyPolicy();
                }
                else
                {
                    ClickPolicy();
                }
            }
        }

        public void OnToggleAgreement()
        {
            // This flag is the shared consent state that Update copies back into the toggle every
            // frame.
            UserAgreementMgr.LoginAgreed = AgreementToggle.isOn;
        }
    }
}
