using System;
using Dravinix;
using Dravinix.OneSDK;
using GameServerStandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Part 004: the account and payment SDK (OneSDKMgr over UserServer and IapServer, with OneSDKAccountMgr keeping
    // the signed-in account), built as the OneSDKMgr prefab holds it, against the sign-in and billing stand-ins.
    public class AccountJobTests
    {
        internal static OneSDKMgr StartSdk(int port)
        {
            var go = new GameObject("OneSDKMgr");
            go.SetActive(false);
            var sdk = go.AddComponent<OneSDKMgr>();
            sdk.IpHost = $"http://127.0.0.1:{port}/";
            sdk.AppId = "local-app";
            sdk.AppKey = "local-key";
            sdk.CallingCountryCodeAsset = YooAsset.YooAssets.LoadAssetSync<TextAsset>("CallingCountryCode").AssetObject as TextAsset;
            go.SetActive(true);
            for (int i = 0; i < 100 && !sdk.Initialized; i++) EngineLoop.Step();
            Assert.True(sdk.Initialized);
            sdk.InitSDK("local");   // as LanviRoMgr.Init does once the SDK is up
            return sdk;
        }

        internal static string NewEmail() => $"pilot{Guid.NewGuid():N}@example.org";

        // Registers by an e-mail code and logs in by a new code, as the login pages do.
        internal static void SignUpAndLogIn(OneSDKMgr sdk, string email)
        {
            Assert.True(JobWait.Wait(sdk.RequestEmailVerifyCodeWithSpecialEmail(email)).Successful);
            Assert.True(JobWait.Wait(sdk.RegisterWithEmail(email, GameServer.LastVerifyCode(email), "pass-1234", null)).Successful);
            Assert.True(JobWait.Wait(sdk.RequestEmailVerifyCodeWithSpecialEmail(email)).Successful);
            Assert.True(JobWait.Wait(sdk.LoginWithEmailAndVerifyCode(email, GameServer.LastVerifyCode(email))).Successful);
        }

        static void Start()
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            OneSDKAccountMgr.Logout();
        }

        [Fact]
        public void AccountSignsUpLogsInByCodeAndBindsAPhoneOnlyWithItsCode()
        {
            Start();
            using var server = JobWait.StartServer(27188);
            var sdk = StartSdk(27188);
            var email = NewEmail();
            SignUpAndLogIn(sdk, email);
            Assert.True(OneSDKAccountMgr.IsLogin);
            Assert.Equal(email, OneSDKAccountMgr.Email);
            var session = OneSDKAccountMgr.Session;
            Assert.False(string.IsNullOrEmpty(session));

            // A wrong code is refused and the account keeps no phone; the right one binds it.
            var phone = "138" + new System.Random().Next(10000000, 99999999);
            Assert.True(JobWait.Wait(sdk.RequestPhoneVerifyCodeWithSpecialPhone("86", phone)).Successful);
            var fullPhone = PhoneNumberUtils.GetFullPhoneNumber("86", phone);
            var code = GameServer.LastVerifyCode(fullPhone);
            var wrong = JobWait.Wait(sdk.BindingPhoneNumber("86", phone, code == "111111" ? "222222" : "111111"));
            Assert.Equal((int)OneSDKErrorCode.VerifyCodeIncorrect, wrong.Code);
            Assert.True(string.IsNullOrEmpty(OneSDKAccountMgr.MobilePhoneNumber));
            Assert.True(JobWait.Wait(sdk.BindingPhoneNumber("86", phone, code)).Successful);
            Assert.Equal(fullPhone, OneSDKAccountMgr.MobilePhoneNumber);

            // The bound phone now logs in to the same account.
            Assert.True(JobWait.Wait(sdk.RequestPhoneVerifyCodeWithSpecialPhone("86", phone)).Successful);
            Assert.True(JobWait.Wait(sdk.LoginWithPhoneAndVerifyCode("86", phone, GameServer.LastVerifyCode(fullPhone))).Successful);
            Assert.Equal(email, OneSDKAccountMgr.Email);
        }

        [Fact]
        public void AnOrderStaysUnpaidAndIsNeitherSuppliedNorVerified()
        {
            Start();
            using var server = JobWait.StartServer(27189);
            var sdk = StartSdk(27189);
            SignUpAndLogIn(sdk, NewEmail());

            var order = JobWait.Wait(sdk.CreateOrder(new IapOrderSignResult
            {
                ProductId = "diamond_60", ProductName = "60 Diamonds", Price = "6.00", Currency = "CNY", RoleId = OneSDKAccountMgr.RoleId,
                PayWay = PayWay.AliPay, ServerId = "local", NotifyUrl = "http://127.0.0.1:27189/notify",
            }, "{}", "{}", "{}"));
            Assert.True(order.Successful);
            var token = order.Data.OrderNo;

            Assert.Equal(PayStatus.Unpaid, JobWait.Wait(sdk.QueryOrder(token)).Data.PayStatus);
            var listed = Assert.Single(JobWait.Wait(sdk.QueryDisplayOrderList()).Data);
            Assert.Equal(PayStatus.Unpaid, listed.PayStatus);
            Assert.Equal(6.00m, listed.Price);

            // No payment, no goods: supply and the pay-result check are refused and nothing is marked delivered.
            Assert.Equal((int)OneSDKErrorCode.OrderNotPaid, JobWait.Wait(sdk.SupplyOrder(listed)).Code);
            Assert.Equal(NotifyStatus.Unnotified, listed.NotifyStatus);
            Assert.Equal((int)OneSDKErrorCode.OrderNotPaid, JobWait.Wait(sdk.VerifySDKPayData(PayWay.AliPay, "{}", token, OneSDKAccountMgr.RoleId)).Code);
            Assert.Equal((int)OneSDKErrorCode.OrderNotExist, JobWait.Wait(sdk.QueryOrder("GS-none")).Code);
            Assert.True(JobWait.Wait(sdk.QueryBalance(PayWay.AliPay)).Successful);
            Assert.Equal(0m, OneSDKAccountMgr.AccountBalance.Balance);   // nothing was paid in
        }
    }
}
