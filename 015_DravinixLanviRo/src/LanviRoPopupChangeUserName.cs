/*
 * Sets a new nickname that the user enters twice: Submit checks the first field, requires both
 * fields to match, then sends the name to the SDK and either closes on success or shows the error
 * tips.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;
using static Dravinix.LanviRo.LanviRoBasePage;

namespace Dravinix.LanviRo
{
	public class LanviRoPopupChangeUserName : LanviRoBasePopup
	{
		public InputField UserName;
		public InputField UserName2;
		private bool CheckInputUserName(InputField inputField)
        {
            string text = inputField.text;
            if (string.IsNullOrEmpty(text))
            {
                ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.用户名不能为空));
                return false;
            }
            // The length bounds are inclusive, so 6 to 12 characters pass: "abcde" (5) is rejected
            // and a 12-character name is accepted.
            if (text.Length < 6 || text.Length > 12 )
            {
                ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.用户名格式不正确));
                return false;
            }
            return true;
        }

		public async void Submit()
		{
            if (!CheckInputUserName(UserName))
            {
                return;
            }

            // Only the first field is length-checked; requiring equality makes the second field
            // meet the same rule.
            if (UserName2.text != UserName.text)
            {
                ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.两次输入的用户名不一致));
                return;
            }

            ApiResult result = await OneSDKMgr.Inst.ChangeNickName(UserName.text);
            if (result.Successful)
            {
                ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.用户名已设置成功));
                Close();
            }
            else
            {
                ErrTips(result);
            }
		}
	}
}
