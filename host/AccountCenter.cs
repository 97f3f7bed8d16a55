// Job account: the account center, opened from the settings page's account button (Setting_Settings.OnTapLanviRo →
// LanviRoBasePage.Show(PageType.AccountSetting), ThirdPage). On its settings tab the player sets the user name where
// the page offers it (name=…; one the page refuses, as one not of 6 to 12 characters, and the player closes the popup),
// binds or changes the e-mail (email=…; first taps get code with the field empty, which the page refuses; an empty or
// malformed typed e-mail is refused too, and the player gives up on it), changes the phone
// (phone=…) and the password (newpassword=…) after the verify step, lists the login devices and passes the real-name
// check where the page offers it (realname=… idcard=…); then closes the account center and the settings.
using Dravinix.LanviRo;
using Dravinix.OneSDK;
using UnityEngine;

namespace Host
{
    public static partial class Program
    {
        static ThirdPage AccountCenterPage() => LanviRoBasePage.Page_Cur != null ? LanviRoBasePage.Page_Cur.GetComponent<ThirdPage>() : null;
        static bool AccountTapped(Component target, string handler) { Tap(target, handler); return true; }
        static bool AccountTappedControl(UnityEngine.UI.Selectable control, Component owner) { TapAccountControl(control, owner); return true; }

        // Where the verify popup's code goes: the account's phone, else its e-mail.
        static string VerifyAccount() => string.IsNullOrEmpty(OneSDKAccountMgr.MobilePhoneNumber) ? OneSDKAccountMgr.Email : OneSDKAccountMgr.MobilePhoneNumber;

        static bool ReportAccountInfo(ThirdPage c) =>
            AccountSay($"the account info shows \"{c.Sub_Setting_AccountInfo_UserName_Text.text}\", \"{c.Sub_Setting_AccountInfo_Phone_Text.text}\", "
                + $"\"{c.Sub_Setting_AccountInfo_Email_Text.text}\", \"{c.Sub_Setting_AccountInfo_RealName_Text.text}\"");

        // The verify step (LanviRoPopupVerifyPhone): get code, the code from the SMS or mail typed, next.
        static bool VerifyAsked() =>
            ActiveUi<LanviRoPopupVerifyPhone>() is LanviRoPopupVerifyPhone v && AccountSay($"LanviRoPopupVerifyPhone shows {v.Phone.text}; the player taps get code")
            && AccountAsked(VerifyAccount()) && AccountTapped(v, "GetVerifyCode");
        static bool VerifyDone() =>
            ActiveUi<LanviRoPopupVerifyPhone>() is LanviRoPopupVerifyPhone v && NewCode(VerifyAccount()) is string code
            && AccountSay($"the code {code} comes to {VerifyAccount()}; the player types it and taps next") && AccountTyped(v.VerifyCode, code) && AccountTapped(v, "OnTapNextStep");
        static bool AccountAsked(string account) { AskedForCode(account); return true; }
        static bool AccountTyped(UnityEngine.UI.InputField field, string text) { TypeText(field, text); return true; }

        static bool _nameOffered, _emailOk, _realNameOffered;
        static string _newPhone;
        static bool AccountCenterJob(Component main) => AccountSteps(
            () => main != null && AccountSay("job account: the player taps settings on MainPage") && AccountTapped(main, "OnTapSetting"),
            () => ShownPage("VelviVo.Setting_Settings") is Component settings && AccountSay("the player taps the account button on Setting_Settings") && AccountTapped(settings, "OnTapLanviRo"),
            () => AccountCenterPage() is ThirdPage c && AccountSay($"the account center (ThirdPage) shows, its ID \"{c.ID_Text.text}\"; the player taps its settings tab") && AccountTappedControl(c.Sub_ToggleSetting, c),
            () => AccountCenterPage().Sub_Setting.activeInHierarchy && AccountSay("the settings tab shows; the player taps account info") && AccountTapped(AccountCenterPage(), "OnTapSettingAccountInfo"),
            () => AccountCenterPage().Sub_Setting_AccountInfo.activeInHierarchy && ReportAccountInfo(AccountCenterPage()),
            // The user name, where the page offers it (no name yet).
            () => (_nameOffered = string.IsNullOrEmpty(OneSDKAccountMgr.NickName))
                ? AccountSay("the player taps the user name") && AccountTapped(AccountCenterPage(), "OnTapSettingChangeUserName")
                : AccountSay($"the account has the user name {OneSDKAccountMgr.NickName}; the page offers no change"),
            () => !_nameOffered || ActiveUi<LanviRoPopupChangeUserName>() is LanviRoPopupChangeUserName p
                && AccountSay($"LanviRoPopupChangeUserName shows; the player types {TypedOr("name", "topgun01")} twice and taps submit")
                && AccountTyped(p.UserName, TypedOr("name", "topgun01")) && AccountTyped(p.UserName2, TypedOr("name", "topgun01")) && AccountTapped(p, "Submit") && (_accountTipsBefore = _accountTips) >= 0,
            // A name the page refuses (its tip says why): the player closes the popup and goes on.
            () => _nameOffered && ActiveUi<LanviRoPopupChangeUserName>() is LanviRoPopupChangeUserName p
                ? _accountTips > _accountTipsBefore && AccountSay($"the page refuses the user name \"{p.UserName.text}\" (\"{_accountTip}\"); the player closes the popup")
                    && AccountTapped(p, "Close") && (_accountTipsBefore = int.MaxValue) < 0
                : ReportAccountInfo(AccountCenterPage()),
            // The e-mail: bound directly when the account has none, else changed after the verify step.
            () => AccountSay(string.IsNullOrEmpty(OneSDKAccountMgr.Email) ? "the player taps the e-mail to bind one" : "the player taps the e-mail to change it")
                && AccountTapped(AccountCenterPage(), "OnTapSettingChangeEmail"),
            () => ActiveUi<LanviRoPopupChangeEmail>() != null || VerifyAsked(),
            () => ActiveUi<LanviRoPopupChangeEmail>() != null || VerifyDone(),
            () => ActiveUi<LanviRoPopupChangeEmail>() is LanviRoPopupChangeEmail p && AccountSay("LanviRoPopupChangeEmail shows; the player taps get code with the field empty")
                && AccountTapped(p, "GetVerifyCode") && (_accountTipsBefore = _accountTips) >= 0,
            () => _accountTips > _accountTipsBefore && ActiveUi<LanviRoPopupChangeEmail>() is LanviRoPopupChangeEmail p
                && AccountSay($"the page refuses the empty e-mail; the player types {TypedOr("email", "pilot@example.org")} and taps get code")
                && AccountTyped(p.Email, TypedOr("email", "pilot@example.org")) && AccountAsked(TypedOr("email", "pilot@example.org")) && AccountTapped(p, "GetVerifyCode") && (_accountTipsBefore = _accountTips) >= 0,
            () => (_emailOk = NewCode(TypedOr("email", "pilot@example.org")) is string) || _accountTips > _accountTipsBefore,
            () => _emailOk
                ? ActiveUi<LanviRoPopupChangeEmail>() is LanviRoPopupChangeEmail p && NewCode(p.Email.text) is string code
                    && AccountSay($"the code {code} comes to {p.Email.text}; the player types it and taps submit") && AccountTyped(p.VerifyCode, code) && AccountTapped(p, "Submit")
                : AccountSay("the page refuses the e-mail typed; the player closes the popup") && AccountTapped(ActiveUi<LanviRoPopupChangeEmail>(), "Close"),
            () => ActiveUi<LanviRoPopupChangeEmail>() == null && ReportAccountInfo(AccountCenterPage()),
            // The phone: bound directly when the account has none, else changed after the verify step.
            () => AccountSay(string.IsNullOrEmpty(OneSDKAccountMgr.MobilePhoneNumber) ? "the player taps the phone to bind one" : "the player taps the phone to change it")
                && AccountTapped(AccountCenterPage(), "OnTapSettingChangePhone"),
            () => ActiveUi<LanviRoPopupChangePhone>() != null || VerifyAsked(),
            () => ActiveUi<LanviRoPopupChangePhone>() != null || VerifyDone(),
            () => ActiveUi<LanviRoPopupChangePhone>() is LanviRoPopupChangePhone p && AccountSay($"LanviRoPopupChangePhone shows; the player types {TypedOr("phone", "13900139000")} and taps get code")
                && AccountTyped(p.PhoneNumber, TypedOr("phone", "13900139000"))
                && AccountAsked(_newPhone = PhoneNumberUtils.GetFullPhoneNumber(LanviRoBasePage.GetCallingCountryCode(p.CtDropdown), p.PhoneNumber.text)) && AccountTapped(p, "GetVerifyCode"),
            () => ActiveUi<LanviRoPopupChangePhone>() is LanviRoPopupChangePhone p && NewCode(_newPhone) is string code
                && AccountSay($"the code {code} comes to {_newPhone}; the player types it and taps submit") && AccountTyped(p.VerifyCode, code) && AccountTapped(p, "Submit"),
            () => ActiveUi<LanviRoPopupChangePhone>() == null && ReportAccountInfo(AccountCenterPage()),
            // The password, after the verify step; then the login devices.
            () => AccountSay("the player taps back, then password and security") && AccountTapped(AccountCenterPage(), "OnTapBack") && AccountTapped(AccountCenterPage(), "OnTapSettingPasswordAndSecurity"),
            () => AccountCenterPage().Sub_Setting_PasswordAndSecurity.activeInHierarchy
                && AccountSay($"password and security shows \"{AccountCenterPage().Sub_Setting_PasswordAndSecurity_Password_Text.text}\", \"{AccountCenterPage().Sub_Setting_PasswordAndSecurity_Device_Text.text}\"; the player taps the password")
                && AccountTapped(AccountCenterPage(), "OnTapSettingChangePass"),
            VerifyAsked,
            VerifyDone,
            () => ActiveUi<LanviRoPopupChangePass>() is LanviRoPopupChangePass p && AccountSay($"LanviRoPopupChangePass shows; the player types {TypedOr("newpassword", "pass-5678")} twice and taps submit")
                && AccountTyped(p.PassWord, TypedOr("newpassword", "pass-5678")) && AccountTyped(p.PassWord2, TypedOr("newpassword", "pass-5678")) && AccountTapped(p, "Submit"),
            () => ActiveUi<LanviRoPopupChangePass>() == null
                && AccountSay($"password and security shows \"{AccountCenterPage().Sub_Setting_PasswordAndSecurity_Password_Text.text}\"; the player taps the login devices")
                && AccountTapped(AccountCenterPage(), "OnTapSettingLoginDevice"),
            () => ActiveUi<LanviRoPopupLoginDevice>() is LanviRoPopupLoginDevice p && ReportLoginDevices(p) && AccountSay("the player closes the login devices") && AccountTapped(p, "Close"),
            // The real-name check, where the page offers it (not yet verified).
            () => ActiveUi<LanviRoPopupLoginDevice>() == null && AccountSay("the player taps back, then the real name") && AccountTapped(AccountCenterPage(), "OnTapBack") && AccountTapped(AccountCenterPage(), "OnTaSettingSetRealName"),
            () => (_realNameOffered = AccountCenterPage().Sub_Setting_SetRealName.activeInHierarchy) || ActiveUi<LanviRoPopupVerifyPhone>() != null,
            () => !_realNameOffered ? AccountSay("the account's real name is verified already; the page shows it after the verify step") && VerifyAsked()
                : AccountCenterPage().Sub_Setting_SetRealName.GetComponent<SettingSetRealName>() is SettingSetRealName form
                    && AccountSay($"the real-name form shows; the player types {TypedOr("realname", "Li Lei")} and {TypedOr("idcard", "110101199003074477")} and taps OK")
                    && AccountTyped(form.Name, TypedOr("realname", "Li Lei")) && AccountTyped(form.IdNum, TypedOr("idcard", "110101199003074477")) && AccountTapped(form, "OnTapOK"),
            () => _realNameOffered || VerifyDone(),
            () => AccountCenterPage().Sub_Setting_ShowRealName.activeInHierarchy
                && AccountSay($"the real name shows \"{AccountCenterPage().Sub_Setting_ShowRealName_Name.text}\", \"{AccountCenterPage().Sub_Setting_ShowRealName_IdNumber.text}\"; the player closes the account center")
                && AccountTapped(AccountCenterPage(), "Close"),
            () => AccountCenterPage() == null && ShownPage("VelviVo.PopPage_SettingPage") is Component page && AccountSay("the player closes the settings") && AccountTapped(page, "OnTapClose"),
            () => main != null && AccountSay("back on MainPage"));

        static bool ReportLoginDevices(LanviRoPopupLoginDevice popup)
        {
            foreach (var item in popup.GetComponentsInChildren<LoginDeviceItem>())
                if (item.gameObject.activeInHierarchy && !string.IsNullOrEmpty(item.NameText.text))
                    AccountSay($"LanviRoPopupLoginDevice lists \"{item.NameText.text}\" {item.TimeText.text}{(item.SelfDeviceText.activeSelf ? " (this device)" : "")}");
            return true;
        }
    }
}
