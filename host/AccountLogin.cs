// The login popup's other tabs at the start, when the command line names register, pwdlogin or resetpwd: the player
// registers an account (user=… password=…; a phone number, or an e-mail with @), resets its password (newpassword=…)
// and logs in with the password, in that order whatever the order named (the popup closes at the login). The sign-in
// stand-in starts empty, so an account is registered first for pwdlogin and resetpwd too. pwdlogin first taps login with
// the password left empty, which the page refuses (the sign-in stand-in can't tell a wrong password: the client sends it
// encrypted to its service's key). The popup's other taps (phone code) are then not played. What the page refuses
// (a password= or user= it won't take, a newpassword= too short) is said, and the player closes that popup: with no
// account registered it signs in by phone code; with the reset refused it logs in with the password it has.
using System;
using Dravinix.LanviRo;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Program
    {
        static int _popupStep, _accountTipsBefore;
        static string _popupPassword;

        static bool AccountNamed(string job) => Names != null && Array.IndexOf(Names, job) >= 0;

        // Plays the login popup for the named jobs; false when none is named (the phone-code login plays it then).
        static bool PlayAccountLoginJobs()
        {
            if (!AccountNamed("register") && !AccountNamed("pwdlogin") && !AccountNamed("resetpwd") || _popupStep == 21) return false;
            if (_loginStep == 3) return true;
            ReportAccountTips();
            var user = TypedOr("user", PlayerPhone);
            var popup = ActiveUi<LanviRoSubLogin>();
            switch (_popupStep)
            {
                case 0 when popup != null:
                    if (_loginSeenFrame < 0) _loginSeenFrame = EngineLoop.FrameCount;
                    if (EngineLoop.FrameCount == _loginSeenFrame) return true; // the player looks at the popup once it has been up a frame
                    _popupPassword = TypedOr("password", "pass-1234");
                    AccountSay(AccountNamed("register") ? "job register: the login popup shows its password panel; the player taps quick register"
                        : "the login popup shows its password panel; the player taps quick register, to have an account to log in to (the sign-in stand-in starts empty)");
                    Tap(popup.PasswordLogin, "OnTapQuickRegister");
                    break;
                case 1 when ActiveUi<LanviRoSubRegister>() is LanviRoSubRegister register:
                    TypeAccount(register.InputTypeObject, user, "LanviRoPopupRegister");
                    if (!register.AgreementToggle.isOn)
                    {
                        AccountSay("the player ticks the agreement box");
                        Tap(register, "OnToggleAgreement");
                    }
                    AccountSay("the player taps get code");
                    AskedForCode(register.InputTypeObject.GetInputValue(out _));
                    Tap(register, "OnTapGetCode");
                    _accountTipsBefore = _accountTips;
                    break;
                case 2 when ActiveUi<LanviRoSubRegister>() is LanviRoSubRegister register && NewCode(register.InputTypeObject.GetInputValue(out _)) is string code:
                    AccountSay($"the code {code} comes to {register.InputTypeObject.GetInputValue(out _)}; the player types it, the password {_popupPassword} twice, and taps submit");
                    TypeText(register.VerifyCode, code);
                    TypeText(register.Password, _popupPassword);
                    TypeText(register.Password2, _popupPassword);
                    Tap(register, "OnTapSubmit");
                    _accountTipsBefore = _accountTips;
                    break;
                case 3 when ActiveUi<LanviRoPopupRegister>() == null:
                    AccountSay($"the register popup closes; the login popup shows again");
                    if (!AccountNamed("resetpwd"))
                    {
                        _popupStep = 10;
                        return true;
                    }
                    AccountSay("job resetpwd: the player taps forget password on the login popup");
                    Tap(popup.PasswordLogin, "OnTapForgetPassword");
                    break;
                // What the player typed refused (the tip says why): no account is made, so the player closes the popup
                // and signs in by phone code, as the default run does; pwdlogin and resetpwd have no account to play on.
                case 2 or 3 when ActiveUi<LanviRoPopupRegister>() is LanviRoPopupRegister refused && _accountTips > _accountTipsBefore:
                    AccountSay($"job register: the page refuses what the player typed (\"{_accountTip}\"); no account is made; the player closes the register popup");
                    Tap(refused, "Close");
                    _popupStep = 20;
                    return true;
                case 20 when ActiveUi<LanviRoPopupRegister>() == null:
                    AccountSay("the login popup shows again; with no account, pwdlogin and resetpwd are not played; the player signs in by phone code");
                    break;
                case 4 when ActiveUi<LanviRoSubResetPass>() is LanviRoSubResetPass reset:
                    TypeAccount(reset.InputTypeObject, user, "LanviRoPopupResetPass");
                    AccountSay("the player taps get code");
                    AskedForCode(reset.InputTypeObject.GetInputValue(out _));
                    Tap(reset, "OnTapGetCode");
                    break;
                case 5 when ActiveUi<LanviRoSubResetPass>() is LanviRoSubResetPass reset && NewCode(reset.InputTypeObject.GetInputValue(out _)) is string code:
                    var newPassword = TypedOr("newpassword", "pass-5678");
                    AccountSay($"the code {code} comes to {reset.InputTypeObject.GetInputValue(out _)}; the player types it, the new password {newPassword} twice, and taps submit");
                    TypeText(reset.VerifyCode, code);
                    TypeText(reset.Password, newPassword);
                    TypeText(reset.Password2, newPassword);
                    Tap(reset, "OnTapSubmit");
                    _accountTipsBefore = _accountTips;
                    break;
                case 6 when ActiveUi<LanviRoPopupResetPass>() == null:
                    AccountSay("the reset popup closes; the login popup shows again");
                    _popupPassword = TypedOr("newpassword", "pass-5678");
                    _popupStep = 10;
                    return true;
                // A new password the page refuses: the player closes the popup and logs in with the password it has.
                case 6 when ActiveUi<LanviRoPopupResetPass>() is LanviRoPopupResetPass refused && _accountTips > _accountTipsBefore:
                    AccountSay($"job resetpwd: the page refuses the new password (\"{_accountTip}\"); the player closes the reset popup");
                    Tap(refused, "Close");
                    _popupStep = 10;
                    return true;
                case 10 when popup != null && popup.PasswordLogin.gameObject.activeInHierarchy:
                    var wrong = AccountNamed("pwdlogin");
                    AccountSay(wrong ? "job pwdlogin: the player logs in with the password on the login popup's password panel" : "the player logs in with the account's password");
                    TypeAccount(popup.PasswordLogin.InputTypeObject, user, "the password panel");
                    AccountSay(wrong ? "the player leaves the password empty and taps login" : $"the player types the password {_popupPassword} and taps login");
                    if (wrong) popup.PasswordLogin.Password.text = "";
                    else TypeText(popup.PasswordLogin.Password, _popupPassword);
                    if (!popup.PasswordLogin.AgreementToggle.isOn)
                    {
                        AccountSay("the player ticks the agreement box");
                        Tap(popup.PasswordLogin, "OnToggleAgreement");
                    }
                    Tap(popup.PasswordLogin, "OnTapPasswordLogin");
                    _accountTipsBefore = _accountTips;
                    if (!wrong) _popupStep = 11; // on to the popup closing
                    break;
                case 11 when popup != null && _accountTips > _accountTipsBefore:
                    AccountSay($"the page refuses the empty password; the player types {_popupPassword} and taps login again");
                    TypeText(popup.PasswordLogin.Password, _popupPassword);
                    Tap(popup.PasswordLogin, "OnTapPasswordLogin");
                    break;
                case 12 when popup == null:
                    AccountSay($"the login popup closes: signed in as {Dravinix.OneSDK.OneSDKAccountMgr.GetNickNameOrPhoneOrEmail()} (role {Dravinix.OneSDK.OneSDKAccountMgr.RoleId})");
                    _loginStep = 3;
                    return true;
                default: return true;
            }
            _popupStep++;
            return true;
        }

        // Types the account (a phone number, or an e-mail with @) into an account input, choosing its type first.
        static void TypeAccount(InputTypeObject input, string account, string where)
        {
            var type = account.Contains('@') ? InputType.Email : InputType.PhoneNum;
            if (input.InputType != type)
            {
                AccountSay($"the player switches the account type to {type} on {where}");
                input.InputTypeDropDown.value = (int)type;
                input.OnTapChangeInputType();
            }
            AccountSay($"the player types {account} on {where}");
            TypeText(type == InputType.Email ? input.Email : input.PhoneNum, account);
        }
    }
}
