using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cysharp.Threading.Tasks;
using Dravinix;
using Dravinix.LanviRo;
using Dravinix.OneSDK;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Part 015: the account UI's pages, shown as the game shows them (LanviRoBasePage.ShowPop with the prefabs the
    // host builds), their buttons' handlers reaching OneSDK against the sign-in and billing stand-ins, and the tips.
    public class AccountUiJobTests
    {
        static void Frames(int n) { for (int i = 0; i < n; i++) { EngineLoop.Step(); System.Threading.Thread.Sleep(5); } }

        static OneSDKMgr Open(int port)
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            // The account UI's prefabs as the host builds them (its cache holds the objects of an earlier world).
            var host = typeof(Host.Program);
            ((System.Collections.IDictionary)host.GetField("AccountUiPrefabs", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            YooAsset.AssetProvider.Resolver = (Func<string, Type, UnityEngine.Object>)Delegate.CreateDelegate(typeof(Func<string, Type, UnityEngine.Object>),
                host.GetMethod("ResolveAccountUiPrefab", BindingFlags.NonPublic | BindingFlags.Static));
            new GameObject("LanviRoParent", typeof(RectTransform));
            OneSDKAccountMgr.Logout();
            var sdk = AccountJobTests.StartSdk(port);
            JobWait.Wait(Init());
            return sdk;
        }

        static async UniTask<bool> Init()
        {
            await LanviRoMgr.Init("game", "local", true, true, true, "ui-device", SystemLanguage.English, null);
            return true;
        }

        static T Pop<T>() where T : Component
        {
            var pop = JobWait.Wait(LanviRoBasePage.ShowPop<T>());
            Frames(2);
            return pop;
        }

        // The tip the page shows next (tips already shown are cleared first by Tap).
        static string Tip()
        {
            for (int i = 0; i < 400; i++)
            {
                var tips = UnityEngine.Object.FindObjectsOfType<LanviRoTips>();
                if (tips.Length > 0) return tips[tips.Length - 1].content.text;
                Frames(1);
            }
            return null;
        }

        // A tap on a button: the tips on screen are cleared, then the handler the button is wired to runs.
        static void Tap(Action handler)
        {
            foreach (var t in UnityEngine.Object.FindObjectsOfType<LanviRoTips>()) UnityEngine.Object.DestroyImmediate(t.gameObject);
            handler();
        }

        static readonly MethodInfo LanguageValue = typeof(LanviRoMgr).Assembly.GetType("Dravinix.LanviRo.LanguageMgr").GetMethod("GetValue", new[] { typeof(string) });
        static string Text(string key) => (string)LanguageValue.Invoke(null, new object[] { key });

        static void AgreementTicked(BaseLogin login, bool on)
        {
            login.AgreementToggle.isOn = on;
            login.OnToggleAgreement();
        }

        [Fact]
        public void LoginPopupChecksItsInputsAndLogsInByVerifyCode()
        {
            using var server = JobWait.StartServer(27190);
            Open(27190);
            LoginResult loggedIn = null;
            LanviRoPopupLogin.OnLoginSuccess = r => loggedIn = r;
            var popup = Pop<LanviRoPopupLogin>();
            var byPass = popup.LanviRoSubLogin.PasswordLogin;
            var byCode = popup.LanviRoSubLogin.VerifyCodeLogin;
            var phone = "139" + new System.Random().Next(10000000, 99999999);

            AgreementTicked(byPass, true);
            byPass.InputTypeObject.PhoneNum.text = "";
            Tap(byPass.OnTapPasswordLogin);
            Assert.Equal(Text("EmptyPhoneNumber"), Tip());
            byPass.InputTypeObject.PhoneNum.text = phone;
            byPass.Password.text = "";
            Tap(byPass.OnTapPasswordLogin);
            Assert.Equal(Text("IncorrectPassword"), Tip());
            byPass.Password.text = "pass-1234";
            AgreementTicked(byPass, false);
            Tap(byPass.OnTapPasswordLogin);
            Assert.Equal(Text("AgreementNotice"), Tip());
            AgreementTicked(byPass, true);
            Tap(byPass.OnTapPasswordLogin);   // no such account
            Assert.Equal(Text("OneSDKErrorCode_" + OneSDKErrorCode.UserNotExist.ToStringFast()), Tip());

            // By code: a wrong code is refused with the server's reason; the right one signs in and closes the popup.
            byCode.InputTypeObject.PhoneNum.text = phone;
            Tap(byCode.OnTapGetCode);
            JobWait.Settle();
            var full = byCode.InputTypeObject.GetInputValue(out _);
            var code = GameServer.LastVerifyCode(full);
            Assert.NotNull(code);
            byCode.VerifyCode.text = code == "123456" ? "654321" : "123456";
            Tap(byCode.OnTapVerifyCodeLogin);
            Assert.Equal(Text("OneSDKErrorCode_" + OneSDKErrorCode.VerifyCodeIncorrect.ToStringFast()), Tip());
            byCode.VerifyCode.text = code;
            Tap(byCode.OnTapVerifyCodeLogin);
            JobWait.Settle();
            Assert.NotNull(loggedIn);
            Assert.Equal(full, OneSDKAccountMgr.MobilePhoneNumber);
            Assert.True(popup == null);
        }
    
        static string NewPhone() => "137" + new System.Random().Next(10000000, 99999999);

        // Job pwdlogin: the password panel logs in an account that has a password; one that was only ever signed in by
        // code has none and is refused by the sign-in stand-in.
        [Fact]
        public void PasswordPanelLogsInAnAccountWithAPasswordAndRefusesOneWithout()
        {
            using var server = JobWait.StartServer(27240);
            var sdk = Open(27240);
            var phone = NewPhone();
            var full = PhoneNumberUtils.GetFullPhoneNumber("86", phone);
            Assert.True(JobWait.Wait(sdk.RequestPhoneVerifyCodeWithSpecialPhone("86", phone)).Successful);
            Assert.True(JobWait.Wait(sdk.LoginWithPhoneAndVerifyCode("86", phone, GameServer.LastVerifyCode(full))).Successful);
            OneSDKAccountMgr.Logout();
            LoginResult loggedIn = null;
            LanviRoPopupLogin.OnLoginSuccess = r => loggedIn = r;
            var popup = Pop<LanviRoPopupLogin>();
            var byPass = popup.LanviRoSubLogin.PasswordLogin;
            AgreementTicked(byPass, true);
            byPass.InputTypeObject.PhoneNum.text = phone;
            byPass.Password.text = "pass-1234";
            Tap(byPass.OnTapPasswordLogin);
            Assert.Equal(Text("OneSDKErrorCode_" + OneSDKErrorCode.AccountOrPasswordIncorrect.ToStringFast()), Tip());
            Assert.Null(loggedIn);

            // The password set by the reset code now logs in, and the popup closes.
            Assert.True(JobWait.Wait(sdk.ForgetPasswordWithPhone(full)).Successful);
            Assert.True(JobWait.Wait(sdk.ResetPasswordWithVerifyCode(full, GameServer.LastVerifyCode(full), "pass-1234")).Successful);
            Tap(byPass.OnTapPasswordLogin);
            JobWait.Settle();
            Assert.NotNull(loggedIn);
            Assert.Equal(full, OneSDKAccountMgr.MobilePhoneNumber);
            Assert.True(popup == null);
        }

        [Fact]
        public void RegisterPopupChecksCodeAndPasswordsThenRegistersAndCloses()
        {
            using var server = JobWait.StartServer(27191);
            Open(27191);
            var popup = Pop<LanviRoPopupRegister>();
            var registered = false;
            popup.OnRegisterSuccess = () => registered = true;
            var page = popup.LanviRoSubRegister;
            AgreementTicked(page, true);
            page.InputTypeObject.PhoneNum.text = NewPhone();
            Tap(page.OnTapGetCode);
            JobWait.Settle();
            var code = GameServer.LastVerifyCode(page.InputTypeObject.GetInputValue(out _));

            Tap(page.OnTapSubmit);
            Assert.Equal(Text("EmptyVerifyCode"), Tip());
            page.VerifyCode.text = code;
            page.Password.text = "abc";
            page.Password2.text = "abc";
            Tap(page.OnTapSubmit);
            Assert.Equal(Text("PasswordLengthIncorrect"), Tip());
            page.Password.text = "pass-1234";
            page.Password2.text = "pass-4321";
            Tap(page.OnTapSubmit);
            Assert.Equal(Text("InputSamePasswordTip"), Tip());
            Assert.False(registered);

            page.Password2.text = "pass-1234";
            Tap(page.OnTapSubmit);
            Assert.Equal(Text("RegisterSuccess"), Tip());
            JobWait.Settle();
            Assert.True(registered);
            Assert.True(popup == null);
        }

        [Fact]
        public void ResetPasswordPopupRefusesAnUnknownAccountAndResetsAKnownOne()
        {
            using var server = JobWait.StartServer(27192);
            var sdk = Open(27192);
            var email = AccountJobTests.NewEmail();
            AccountJobTests.SignUpAndLogIn(sdk, email);
            var popup = Pop<LanviRoPopupResetPass>();
            var page = popup.LanviRoSubResetPass;
            page.InputTypeObject.PhoneNum.text = NewPhone();   // no account has it
            Tap(page.OnTapGetCode);
            Assert.Equal(Text("OneSDKErrorCode_" + OneSDKErrorCode.UserNotExist.ToStringFast()), Tip());

            page.InputTypeObject.InputTypeDropDown.options = new List<Dropdown.OptionData> { new Dropdown.OptionData("Phone"), new Dropdown.OptionData("Email") };
            page.InputTypeObject.InputTypeDropDown.value = 1;
            page.InputTypeObject.OnTapChangeInputType();
            page.InputTypeObject.Email.text = email;
            Tap(page.OnTapGetCode);
            JobWait.Settle();
            page.VerifyCode.text = GameServer.LastVerifyCode(email);
            page.Password.text = "new-pass-1";
            page.Password2.text = "new-pass-2";
            Tap(page.OnTapSubmit);
            Assert.Equal(Text("InputSamePasswordTip"), Tip());
            page.Password2.text = "new-pass-1";
            Tap(page.OnTapSubmit);
            Assert.Equal(Text("ResetPasswordSuccess"), Tip());
            JobWait.Settle();
            Assert.True(popup == null);
        }
    
        // The popup of this type the page opened (shown by the game's own handlers).
        static T Shown<T>() where T : Component
        {
            for (int i = 0; i < 400; i++)
            {
                var found = UnityEngine.Object.FindObjectsOfType<T>();
                if (found.Length > 0) return found[0];
                Frames(1);
            }
            throw new Xunit.Sdk.XunitException(typeof(T).Name + " was not shown");
        }

        static ThirdPage AccountCenter()
        {
            JobWait.Wait(ShowAccountCenter());
            Frames(5);
            return LanviRoBasePage.Page_Cur.GetComponent<ThirdPage>();
        }

        static async UniTask<bool> ShowAccountCenter()
        {
            await LanviRoBasePage.Show(PageType.MainPage);
            return true;
        }

        [Fact]
        public void AccountCenterChangesPasswordAndEmailAfterTheVerifyStep()
        {
            using var server = JobWait.StartServer(27193);
            var sdk = Open(27193);
            var email = AccountJobTests.NewEmail();
            AccountJobTests.SignUpAndLogIn(sdk, email);
            var center = AccountCenter();

            center.OnTapSettingChangePass();
            var verify = Shown<LanviRoPopupVerifyPhone>();
            Tap(verify.GetVerifyCode);
            JobWait.Settle();
            Tap(verify.OnTapNextStep);
            Assert.Equal(Text("EmptyVerifyCode"), Tip());
            verify.VerifyCode.text = GameServer.LastVerifyCode(email);
            Tap(verify.OnTapNextStep);
            var changePass = Shown<LanviRoPopupChangePass>();
            var session = OneSDKAccountMgr.Session;
            changePass.PassWord.text = "new-pass-1";
            changePass.PassWord2.text = "new-pass-2";
            Tap(changePass.Submit);
            Assert.Equal(Text("InputSamePasswordTip"), Tip());
            changePass.PassWord2.text = "new-pass-1";
            Tap(changePass.Submit);
            Assert.Equal(Text("UpdatePasswordSuccessfulTip"), Tip());
            Assert.NotEqual(session, OneSDKAccountMgr.Session);   // a new password gives a new session

            // A new e-mail: the current one's code gives the verify token, then the new one's code binds it.
            Frames(5);
            center.OnTapSettingChangeEmail();
            verify = Shown<LanviRoPopupVerifyPhone>();
            Tap(verify.GetVerifyCode);
            JobWait.Settle();
            verify.VerifyCode.text = GameServer.LastVerifyCode(email);
            Tap(verify.OnTapNextStep);
            var changeEmail = Shown<LanviRoPopupChangeEmail>();
            changeEmail.Email.text = "not-an-email";
            Tap(changeEmail.GetVerifyCode);
            Assert.Equal(Text("IncorrectEmailFormat"), Tip());
            var newEmail = AccountJobTests.NewEmail();
            changeEmail.Email.text = newEmail;
            Tap(changeEmail.GetVerifyCode);
            JobWait.Settle();
            changeEmail.VerifyCode.text = GameServer.LastVerifyCode(newEmail);
            Tap(changeEmail.Submit);
            Assert.Equal(Text("ChangeEmailBindingSuccessfulTip"), Tip());
            Assert.Equal(newEmail, OneSDKAccountMgr.Email);

            // A new account is not real-name verified, so the center offers its form; the card number is checked first.
            Assert.False(OneSDKAccountMgr.RealNameVerified);
            center.OnTaSettingSetRealName();
            Frames(2);
            var form = center.Sub_Setting_SetRealName.GetComponent<SettingSetRealName>();
            Assert.True(form.isActiveAndEnabled);
            form.Name.text = "Li Lei";
            form.IdNum.text = "11010119900307447";   // 17 digits
            Tap(form.OnTapOK);
            Assert.Equal(Text("IDCardNumberIncorrect"), Tip());
            form.IdNum.text = "110101199003074477";
            Tap(form.OnTapOK);
            Assert.Equal(Text("AccountVerificationSuccessful"), Tip());
            Assert.True(OneSDKAccountMgr.RealNameVerified);
            Assert.True(center.Sub_Setting_ShowRealName.activeInHierarchy);
            Assert.Equal("Li Lei", center.Sub_Setting_ShowRealName_Name.text);
        }
    
        [Fact]
        public void AccountCenterBindsAPhoneAndThePopupsSetTheUserNameAndRealName()
        {
            using var server = JobWait.StartServer(27194);
            var sdk = Open(27194);
            AccountJobTests.SignUpAndLogIn(sdk, AccountJobTests.NewEmail());
            var center = AccountCenter();

            // No phone yet: the bind popup opens directly; the phone's own code binds it.
            center.OnTapSettingChangePhone();
            var bind = Shown<LanviRoPopupChangePhone>();
            Tap(bind.GetVerifyCode);
            Assert.Equal(Text("EmptyPhoneNumber"), Tip());
            var phone = NewPhone();
            bind.PhoneNumber.text = phone;
            Tap(bind.GetVerifyCode);
            JobWait.Settle();
            var full = PhoneNumberUtils.GetFullPhoneNumber("86", phone);
            bind.VerifyCode.text = GameServer.LastVerifyCode(full);
            Tap(bind.Submit);
            Assert.Equal(Text("BindPhoneNumberSuccessfulTip"), Tip());
            Assert.Equal(full, OneSDKAccountMgr.MobilePhoneNumber);

            var userName = Pop<LanviRoPopupChangeUserName>();
            userName.UserName.text = "ace";
            Tap(userName.Submit);
            Assert.Equal(Text("用户名格式不正确"), Tip());
            userName.UserName.text = "topgun01";
            userName.UserName2.text = "topgun02";
            Tap(userName.Submit);
            Assert.Equal(Text("UserNameNotIdenticalTip"), Tip());
            userName.UserName2.text = "topgun01";
            Tap(userName.Submit);
            Assert.Equal(Text("SetUserNameSuccessfulTip"), Tip());
            Assert.Equal("topgun01", OneSDKAccountMgr.NickName);

            var realName = Pop<LanviRoPopupRealName>();
            var verified = false;
            realName.RealNameVerifiedSuccess = () => verified = true;
            Tap(realName.RealName.OnTapOK);
            Assert.Equal(Text("IdentityInformationIsNull"), Tip());
            realName.RealName.Name.text = "Li Lei";
            realName.RealName.IdNum.text = "110101199013074477";   // month 13
            Tap(realName.RealName.OnTapOK);
            Assert.Equal(Text("IDCardNumberIncorrect"), Tip());
            realName.RealName.IdNum.text = "110101199003074477";
            Tap(realName.RealName.OnTapOK);
            Assert.Equal(Text("AccountVerificationSuccessful"), Tip());
            JobWait.Settle();
            Assert.True(verified);
            Assert.True(realName == null);

            // Verified, the center shows the real name only after the verify step's code.
            Frames(5);
            center.OnTaSettingSetRealName();
            var verify = Shown<LanviRoPopupVerifyPhone>();
            Tap(verify.GetVerifyCode);
            JobWait.Settle();
            verify.VerifyCode.text = GameServer.LastVerifyCode(full);
            Assert.True(verify.NextButton.interactable);
            Tap(verify.OnTapNextStep);
            JobWait.Settle();
            Assert.True(center.Sub_Setting_ShowRealName.activeInHierarchy);
            Assert.Equal("110101199003074477", center.Sub_Setting_ShowRealName_IdNumber.text);

            // The login devices list this device, which can't sign itself out.
            center.OnTapSettingLoginDevice();
            var device = Assert.Single(Shown<LanviRoPopupLoginDevice>().GetComponentsInChildren<LoginDeviceItem>().Where(i => !string.IsNullOrEmpty(i.NameText.text)));
            Assert.True(device.SelfDeviceText.activeSelf);
            Assert.False(device.ExitButton.gameObject.activeSelf);
        }

    
        static object HostCall(string method) =>
            typeof(Host.Program).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        static bool PayAppOpen() => typeof(Host.Program).GetField("_payAppOpen", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) != null;

        // Job buy's pay step: the pay popup offers only the pay ways the device has, so with none its pay button does
        // nothing; with the device's payment app the way chosen goes to the order, which billing keeps unpaid when the
        // player leaves the app without paying.
        [Fact]
        public void PayPopupOffersTheDevicesPayWayAndTheOrderStaysUnpaidWhenTheAppIsLeft()
        {
            using var server = JobWait.StartServer(27242);
            var sdk = Open(27242);
            AccountJobTests.SignUpAndLogIn(sdk, AccountJobTests.NewEmail());
            PayWay? chosen = null;
            LanviRoBasePage.ShowPay(OneSDKAccountMgr.RoleId, "60 Diamonds", "￥6", "CNY", 6m, (way, _, coupon) => chosen = way);
            var pay = Shown<LanviRoPopupPay>();
            JobWait.Settle();
            Assert.True(pay.NoVoucherAvailable.activeSelf);
            Assert.DoesNotContain(pay.GetComponentsInChildren<Toggle>(), t => t.group == pay.PayTypeGroup && t.gameObject.activeInHierarchy);
            pay.OnTapPay();
            Assert.Null(chosen);
            pay.Close();
            Frames(2);

            HostCall("InstallPayApp");
            try
            {
                LanviRoBasePage.ShowPay(OneSDKAccountMgr.RoleId, "60 Diamonds", "￥6", "CNY", 6m, (way, _, coupon) => chosen = way);
                pay = Shown<LanviRoPopupPay>();
                var app = Assert.Single(pay.GetComponentsInChildren<Toggle>(), t => t.group == pay.PayTypeGroup && t.gameObject.activeInHierarchy);
                Assert.Equal(PayWay.AliPay.ToString(), app.name);
                app.isOn = true;
                pay.OnTapPay();
                Assert.Equal(PayWay.AliPay, chosen);

                var paying = LanviRoMgr.Pay(new IapOrderSignResult
                {
                    ProductId = "iap.1", ProductName = "60 Diamonds", Price = "6.00", Currency = "CNY", RoleId = OneSDKAccountMgr.RoleId,
                    PayWay = PayWay.AliPay, ServerId = "local", NotifyUrl = "http://127.0.0.1:27242/notify",
                });
                for (int i = 0; i < 200 && !PayAppOpen(); i++) Frames(1);
                HostCall("PayAppCancels");
                var paid = JobWait.Wait(paying);
                Assert.Equal((int)OneSDKErrorCode.IapUserCancel, paid.Code);
                Assert.Equal(PayStatus.Unpaid, JobWait.Wait(sdk.QueryOrder(paid.Data.OrderNo)).Data.PayStatus);
            }
            finally { HostCall("RemovePayApp"); }
        }

        [Fact]
        public void AccountCenterListsTheUnpaidOrderAndNoCouponsAndDeletingNeedsASecondConfirm()
        {
            using var server = JobWait.StartServer(27195);
            var sdk = Open(27195);
            AccountJobTests.SignUpAndLogIn(sdk, AccountJobTests.NewEmail());
            Assert.True(JobWait.Wait(sdk.CreateOrder(new IapOrderSignResult
            {
                ProductId = "diamond_60", ProductName = "60 Diamonds", Price = "6.00", Currency = "CNY", RoleId = OneSDKAccountMgr.RoleId,
                PayWay = PayWay.AliPay, ServerId = "local", NotifyUrl = "http://127.0.0.1:27195/notify",
            }, "{}", "{}", "{}")).Successful);
            var center = AccountCenter();

            center.OnTapOrderList();
            JobWait.Settle();
            var item = Assert.Single(center.Sub_OrderList.OrderItems.Where(i => i.gameObject.activeSelf));
            Assert.Equal(Text("Unpaid"), item.TState.text);
            Assert.Equal(Color.red, item.TState.color);
            Assert.StartsWith("60 Diamonds", item.ItemName.text);
            item.OnTapInfo();
            Assert.True(center.OrderInfo.gameObject.activeSelf);

            center.OnTapCoupon();
            JobWait.Settle();
            Assert.True(center.Sub_CouponList.NoCouponObj.activeSelf);
            Assert.False(center.Sub_CouponList.LoadingObj.activeSelf);

            // Deleting: the first confirm only shows the second notice; the second one runs the deletion.
            var confirm = Pop<LanviRoPopupDeleteConfirm>();
            ApiResult deleted = null;
            confirm.OnDeleteConfirmed = async () => deleted = await OneSDKMgr.Inst.DeleteRoleData(OneSDKAccountMgr.RoleId);
            confirm.Show("first notice", "second notice");
            confirm.OnTapRightButton();
            Frames(5);
            Assert.Null(deleted);
            Assert.False(confirm == null);
            confirm.OnTapRightButton();
            JobWait.Settle();
            Assert.True(deleted.Successful);
            Assert.True(confirm == null);
        }

        // The order detail offers the reissue for a paid order whose delivery failed (delivery status 2), also after an
        // unpaid order was shown in the same view.
        [Fact]
        public void OrderInfoOffersTheReissueForAPaidOrderWhoseDeliveryFailed()
        {
            using var server = JobWait.StartServer(27561);
            var sdk = Open(27561);
            AccountJobTests.SignUpAndLogIn(sdk, AccountJobTests.NewEmail());
            var info = AccountCenter().OrderInfo;
            info.UpdateInfo(new DisplayOrderData { OrderNo = "1", ProductName = "60 Diamonds", Price = 6m, Currency = "CNY", PayStatus = PayStatus.Unpaid });
            Assert.False(info.SupplementButton.gameObject.activeSelf);
            info.UpdateInfo(new DisplayOrderData { OrderNo = "2", ProductName = "60 Diamonds", Price = 6m, Currency = "CNY", PayStatus = PayStatus.Paid, NotifyStatus = (NotifyStatus)2 });
            Assert.True(info.SupplementButton.gameObject.activeSelf);
        }

        // A third-party sign-in that the device's SDK answers with an ordinary failure (no connection) says so in a tip.
        [Fact]
        public void ThirdPartyLoginThatFailsShowsItsErrorTip()
        {
            using var server = JobWait.StartServer(27562);
            Open(27562);
            var byPass = Pop<LanviRoPopupLogin>().LanviRoSubLogin.PasswordLogin;
            AgreementTicked(byPass, true);
            AndroidJavaObject.Device = (target, method, args) =>
            {
                if (method == "login")
                    typeof(OneSDKBindingHelper).GetMethod("OnResult", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(OneSDKAndroidBinding.Helper,
                        new object[] { Newtonsoft.Json.JsonConvert.SerializeObject(new { i = (int)args[1], result = new { code = (int)OneSDKErrorCode.CanNotConnectToServer, data = "no connection" } }) });
                return null;
            };
            try
            {
                Tap(byPass.OnTapAmazonLogin);
                Assert.Equal(Text("OneSDKErrorCode_" + OneSDKErrorCode.CanNotConnectToServer.ToStringFast()), Tip());
            }
            finally { AndroidJavaObject.Device = null; }
        }
    }
}
