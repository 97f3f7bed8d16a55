/*
 * Hosts the password and verification-code login forms and forwards either form's success to its
 * own OnLoginSuccess. On Awake it invokes the password-login button's click listeners so that mode
 * starts selected.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;

namespace Dravinix.LanviRo
{
    public class LanviRoSubLogin : MonoBehaviour
    {
        public Action<LoginResult> OnLoginSuccess;
        public VerifyCodeLogin VerifyCodeLogin;
        public PasswordLogin PasswordLogin;

        public Button ButtonPassLogin;
        public Button ButtonCodeLogin;

        public void Awake()
        {
            PasswordLogin.OnLoginSuccess = DoLoginSuccess;
            VerifyCodeLogin.OnLoginSuccess = DoLoginSuccess;
            // Runs whatever listeners are attached to the button, as if the user had clicked it.
            ButtonPassLogin.onClick.Invoke();
        }

        private void DoLoginSuccess(LoginResult loginResult)
        {
            OnLoginSuccess?.Invoke(loginResult);
        }
    }
}
