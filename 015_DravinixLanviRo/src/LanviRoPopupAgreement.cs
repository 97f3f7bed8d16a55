/*
 * Popup that shows an agreement or policy text with either a single confirm button or
 * agree/disagree buttons, depending on the agreement type. Links in the long text arrive as Base64
 * arguments: decoded http or https targets open in the browser, and anything else goes to the
 * static OnClickLinkFallback with the raw argument. Rejecting an Agreement, Privacy or zero-valued
 * type records that the user did not agree, saves prefs and quits the application. Agree and
 * disagree both close the popup before calling their callbacks.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;


namespace Dravinix.LanviRo
{
    public class LanviRoPopupAgreement : LanviRoBasePopup
    {
        private string _originText;
        public static Action<string,string> OnClickLinkFallback;
        public Action<AgreementType> OnTapAgreeCallback;
        public Action<AgreementType> OnTapDisAgreeCallback;
        private AgreementType AgreementType { get; set; }
        public GameObject ConfirmBtn;
        public Text ConfirmBtnText;
        public GameObject AgreementBtns;
        public Text AgreeBtnText;
        public Text DisagreeBtnText;
        public Text Title;
        public LanviRoLongText Content;
        public ScrollRect ScrollView;
        public GameObject ImageIcon;

        public void ShowText(AgreementType agreementType, string title, string content)
        {
            AgreementType = agreementType;
            // The non-short-circuit | on bools gives the same result as ||. Agreement, Privacy and
            // Common get agree/disagree buttons; any other type gets the single confirm button.
            bool showAgreeBtns = AgreementType == AgreementType.Agreement |
                                 AgreementType == AgreementType.Privacy | AgreementType == AgreementType.Common;
            ShowAgreeBtns(showAgreeBtns);
            Title.text = title;
            SetContent(content);
        }

        public void SetupIcon(SystemLanguage systemLanguage)
        {
            if (ImageIcon != null)
            {
                ImageIcon.GetComponent<DravinixIDI18NImageBinding>().SetImage(systemLanguage);
            }
            
        }
        
        public void SetContent(string content)
        {
            if (ScrollView != null)
            {
                // Scrolls back to the top (normalized 1) so a reused popup does not open partway
                // through the previous text.
                ScrollView.verticalNormalizedPosition = 1.0f;
            }
            _originText = content;
            Content.SetText(_originText);
        }

        public void ShowAgreeBtns(bool showAgreeBtns)
        {
            ConfirmBtn.gameObject.SetActive(!showAgreeBtns);
            AgreementBtns.gameObject.SetActive(showAgreeBtns);
        }

        private void Start()
        {
            Content.OnHrefClick = OnClickLink;
        }

        private void OnClickLink(string clickArgs, string text)
        {
            if (clickArgs != null)
            {
                string url = FromBase64String(clickArgs);
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    DravinixApplication.OpenURL(url);
                } 
                else
                {
                    Debug.Log("clickArgs: " + clickArgs + " text: " + text);
                    OnClickLinkFallback?.Invoke(clickArgs, text);
                }
            }
        }
        
        /// <summary>
        /// Returns the input unchanged when it is not valid Base64, so a plain URL argument still
        /// reaches the http check.
        /// </summary>
        private static string FromBase64String(string txt)
        {
            try
            {
                byte[] bytes = Convert.FromBase64String(txt);
                string decodedString = Encoding.UTF8.GetString(bytes);
                return decodedString;
            }
            catch (Exception e)
            {
                return txt;
            }
        }
     

        public void OnTapConfirm()
        {
            Close();
        }

        public void OnTapReject()
        {
            Close();
            OnTapDisAgreeCallback?.Invoke(AgreementType);
            // Only these types quit the app; any other type just closes the popup and runs the
            // disagree callback.
            if (AgreementType == AgreementType.Agreement || AgreementType == (AgreementType)0 || AgreementType == AgreementType.Privacy)
            {
                UserAgreementMgr.UserAgreed = false;
                DravinixPlayerPrefs.Save();
                DravinixApplication.Quit();
            }
        }

        public void OnTapAgree()
        {
            Close();
            OnTapAgreeCallback?.Invoke(AgreementType);
        }
    }
}
