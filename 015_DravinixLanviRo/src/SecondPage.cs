/*
 * Switches this page among its login, register and reset-password views, wiring up their callbacks
 * each time a view is shown. A login success closes this page and opens the main page. A register
 * or reset success returns to the login view. The login view's register and forgot-password taps
 * come back here instead of opening popups.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Dravinix.LanviRo
{
    public class SecondPage : LanviRoBasePage
    {
        public LanviRoSubLogin Sub_Login;
        public LanviRoSubRegister Sub_Register;
        public LanviRoSubResetPass Sub_ResetPass;

        public void OnTapLogin()
        {
            ShowSub(Sub_Login.gameObject);

            // Turns off the alternate login options inside the embedded password login on this
            // page.
            Sub_Login.PasswordLogin.OtherLoginObject.SetActive(false);

            Sub_Login.OnLoginSuccess = loginResult =>
            {
                Close();
                Show(PageType.MainPage).Forget();
            };

            Sub_Login.PasswordLogin.OnTapQuickRegisterAction = OnTapRegister;
            Sub_Login.PasswordLogin.OnTapForgetPasswordAction = OnTapResetPass;
        }

        public void OnTapRegister()
        {
            ShowSub(Sub_Register.gameObject);

            Sub_Register.OnRegisterSuccess = OnTapLogin;
        }

        public void OnTapResetPass()
        {
            ShowSub(Sub_ResetPass.gameObject);

            Sub_ResetPass.OnSuccess = OnTapLogin;
        }
    }
}
