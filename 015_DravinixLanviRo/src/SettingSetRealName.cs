/*
 * Takes a name and an ID number, checks them locally and sends them to
 * OneSDKMgr.Inst.RealNameVerify. Both fields are cleared each time the object is enabled, and a
 * flag stops overlapping submissions. On success, the name and ID returned in the response go to
 * OnSuccess before the success tip is shown.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;

namespace Dravinix.LanviRo
{
    public class SettingSetRealName : MonoBehaviour
    {
        /// <summary>
        /// Anchored at both ends, so it matches exactly 18 characters: digits with set ranges at
        /// fixed positions, and a last character that may be a digit, X or x.
        /// </summary>
        private static readonly Regex IdentityCardRegex18 = new Regex(@"^([1-6][1-9]|50)\d{4}(18|19|20)\d{2}((0[1-9])|10|11|12)(([0-2][1-9])|10|20|30|31)\d{3}[0-9Xx]$");

        public InputField Name;
        public InputField IdNum;

        /// <summary>
        /// Gets the values from the server response, not the typed text.
        /// </summary>
        public Action<string, string> OnSuccess;

        private bool _requesting;

        private void OnEnable()
        {
            Name.text = string.Empty;
            IdNum.text = string.Empty;
        }

        public async void OnTapOK()
        {
            if (string.IsNullOrEmpty(Name.text) || string.IsNullOrEmpty(IdNum.text))
            {
                LanviRoBasePage.ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.身份信息不能为空));
                return;
            }
            // The length test rejects short input before the regex runs, and longer input fails
            // the anchored pattern.
            if (IdNum.text.Length < 18 || !IdentityCardRegex18.IsMatch(IdNum.text))
            {
                LanviRoBasePage.ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.身份证号码不合法));
                return;
            }

            // Checked after validation, so a tap during a pending request still shows validation
            // tips before it is ignored.
            if (_requesting)
            {
                return;
            }
            try
            {
                _requesting = true;
                var result = await OneSDKMgr.Inst.RealNameVerify(Name.text, IdNum.text);
                if (result.Successful)
                {
                    OnSuccess?.Invoke(result.Data.RealName, result.Data.IdentityCard);
                    LanviRoBasePage.ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.实名认证成功));
                }
                else
                {
                    LanviRoBasePage.ErrTips(result);
                }
            }
            finally
            {
                _requesting = false;
            }
        }
    }
}
