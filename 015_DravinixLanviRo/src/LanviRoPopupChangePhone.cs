/*
 * Popup for binding or changing a phone number, with a calling-code dropdown. A null or empty
 * token from SetVerifyToken means binding; any other token changes the existing number.
 * GetVerifyCode validates the code and number, requests a verification code and starts a 60-second
 * countdown on success, with _requestingVerifyCode making overlapping requests return early.
 */
using Serilog;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;
using static Dravinix.LanviRo.LanviRoBasePage;

namespace Dravinix.LanviRo
{
	public class LanviRoPopupChangePhone : LanviRoBasePopup
	{
		public InputField PhoneNumber;
		public InputField VerifyCode;
		public Text GetVerifyCodeText;
		public CustomDropDown CtDropdown;
		private string _verifyToken;
		public Text TipText;

		private bool _requestingVerifyCode;
		
		public void SetVerifyToken(string token)
		{
			_verifyToken = token;
		}

		public void Awake()
		{
			InitCustomDropDown(CtDropdown);
			TipText.text = LanguageMgr.GetValue(LanviRoLanguageKey.检查手机号提示);
		}

		public async void GetVerifyCode()
		{
			if (!CheckInputPhone(GetCallingCountryCode(CtDropdown), PhoneNumber.text)) return;

			if (_requestingVerifyCode) return;
			try
			{
				_requestingVerifyCode = true;
				var result =
					await OneSDKMgr.Inst.RequestPhoneVerifyCodeWithSpecialPhone(GetCallingCountryCode(CtDropdown),
						PhoneNumber.text);
				if (result.Successful)
				{
					if (GetVerifyCodeText)
					{
						StartCoroutine(RunCountdownTime(GetVerifyCodeText, 60));
					}
				}
				else
				{
					ErrTips(result);
				}
			}
			finally
			{
				// Reset in finally so that a request which throws does not leave further requests
				// blocked.
				_requestingVerifyCode = false;
			}
		}

		public async void Submit()
		{
			if (!CheckInputPhone(GetCallingCountryCode(CtDropdown), PhoneNumber.text)) return;
			if (!CheckInputSmsCode(VerifyCode.text, true)) return;
			// Uses IsNullOrEmpty, so an empty token also takes the binding path.
			if (string.IsNullOrEmpty(_verifyToken))
			{
				var result = await OneSDKMgr.Inst.BindingPhoneNumber(GetCallingCountryCode(CtDropdown),
					PhoneNumber.text,
					VerifyCode.text);
				if (result.Successful)
				{
					ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.手机号绑定成功));
					Close();
				}
				else
				{
					ErrTips(result);
				}
			}
			else
			{
				var result = await OneSDKMgr.Inst.ChangeMobilePhone(_verifyToken,
					GetCallingCountryCode(CtDropdown),
					PhoneNumber.text,
					VerifyCode.text);
				if (result.Successful)
				{
					ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.手机号换绑成功));
					Close();
				}
				else
				{
					ErrTips(result);
				}
			}
		}
	}
}
