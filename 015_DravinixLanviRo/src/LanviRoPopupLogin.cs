/*
 * Wraps the login sub-view and forwards its success to the static OnLoginSuccess, which all
 * instances share. Authenticated accounts close at once. Guest logins hide this popup and show a
 * message box: choosing to associate later closes and reports success, and closing the box shows
 * this popup again.
 */
using System;
using Serilog;
using Dravinix.OneSDK;
using static Dravinix.LanviRo.LanviRoBasePage;

namespace Dravinix.LanviRo
{
	public class LanviRoPopupLogin : LanviRoBasePopup
	{
		public LanviRoSubLogin LanviRoSubLogin;

		public static Action<LoginResult> OnLoginSuccess;
		private void Awake()
		{
			LanviRoSubLogin.OnLoginSuccess = async (loginResult) =>
			{
				if (!loginResult.Data.IsAuthenticatedAccount)
				{
					gameObject.SetActive(false);
					var messageBox = await ShowPop<LanviRoMessageBox>();
					messageBox.Show(LanguageMgr.GetValue("GuestSign"), LanguageMgr.GetValue("GuestSignTip"), false);
					messageBox.SetButtonText(null,LanguageMgr.GetValue("AssociateLater"));
					messageBox.OnActionCancel = () =>
					{
						Close();
						OnLoginSuccess?.Invoke(loginResult);
					};
					messageBox.OnClose = () => { this.gameObject?.SetActive(true); };
				}
				else
				{
					Close();
					OnLoginSuccess?.Invoke(loginResult);
				}
			};
		}
	}
}
