/*
 * Collects a new password twice and submits it with a verification code supplied earlier. The
 * caller must pass the code through SetVerifyCode before Submit runs. Submit validates the input
 * and blocks re-entry while a request is pending. On success it closes the popup and then fires
 * OnChangePassSuccess. The two show-password handlers switch each field between masked and plain
 * text independently.
 */
using System;
using Serilog;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;
using static Dravinix.LanviRo.LanviRoBasePage;

namespace Dravinix.LanviRo
{
	public class LanviRoPopupChangePass : LanviRoBasePopup
	{
		public InputField PassWord;
		public InputField PassWord2;
		/// <summary>
		/// Index 0 is the icon for the masked state and index 1 the icon for plain text.
		/// </summary>
		public Sprite[] ShowPassWordSprites = new Sprite[2];
		public Image ShowPassWord;
		public Image ShowPassWord2;

		private string _verifyCode;
		public Action OnChangePassSuccess;

		private bool _requesting = false;

		public void OnTapShowPassWord()
		{
			PassWord.contentType = PassWord.contentType == InputField.ContentType.Password
				? InputField.ContentType.Standard
				: InputField.ContentType.Password;
			// Redraws the text already typed so that the new content type takes effect at once.
			PassWord.ForceLabelUpdate();
			ShowPassWord.sprite =
				ShowPassWordSprites[PassWord.contentType == InputField.ContentType.Password ? 0 : 1];
		}

		public void OnTapShowPassWord2()
		{
			PassWord2.contentType = PassWord2.contentType == InputField.ContentType.Password
				? InputField.ContentType.Standard
				: InputField.ContentType.Password;
			PassWord2.ForceLabelUpdate();
			ShowPassWord2.sprite =
				ShowPassWordSprites[PassWord2.contentType == InputField.ContentType.Password ? 0 : 1];
		}


		public void SetVerifyCode(string token)
		{
			_verifyCode = token;
		}

		public async void Submit()
		{
			if (!CheckInputPass(PassWord.text)) return;
			if (PassWord.text != PassWord2.text)
			{
				ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.两次输入的密码不一致_请重新输入));
				return;
			}

			if (_requesting) return;

			try
			{
				_requesting = true;
				// Email is chosen when the account has no phone number (null or empty); otherwise
				// Phone is used.
				var result = await OneSDKMgr.Inst.ChangePassword(
					_verifyCode,
					string.IsNullOrEmpty(OneSDKAccountMgr.MobilePhoneNumber)
						? VerifyCodeType.Email
						: VerifyCodeType.Phone,
					PassWord.text);
				if (result.Successful)
				{
					ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.密码更新成功));
					Close();
					OnChangePassSuccess?.Invoke();
				}
				else
				{
					ErrTips(result);
				}
			}
			finally
			{
				_requesting = false;
			}
		}
	}
}
