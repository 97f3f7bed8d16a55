/*
 * Static entry point for the LanviRo layer over OneSDK. Init stores the game, channel and device
 * settings, wires the UI callbacks once, waits for OneSDKMgr to report Initialized and then loads
 * the language text. Login goes either through the login popup or through LoginSilent, which tries
 * a saved session token, then an AuthNumber login, then channel-based third-party logins, and
 * falls back to the popup; each success runs LoginSuccess, which fills in a missing role id or
 * token, shows a welcome and calls the stored _callback. Recent accounts are kept per input type
 * as a JSON list in DravinixPlayerPrefs, newest first and capped at ten. Pay creates an order,
 * skips the SDK when it is already paid, otherwise pays through the SDK and, for item purchases,
 * verifies the result and starts order supply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using UnityEngine;
using Dravinix.OneSDK;
using Debug = UnityEngine.Debug;

namespace Dravinix.LanviRo
{
    public static class LanviRoMgr
    {
        /// <summary>
        /// Guards the one-time setup in Init. It is set only after OneSDKMgr.InitSDK returns, so a
        /// second Init call still re-stores the settings and reloads the language, but it leaves
        /// the callbacks and the SDK untouched.
        /// </summary>
        private static bool _initialized;
        internal static string DeviceId { get; private set; }
        internal static string GameSymbol { get; private set; }        
        internal static string ChannelId { get; private set; }
        internal static bool SupportGuestLogin { get; private set; }
        internal static bool SupportPhoneNumber { get; private set; }
        internal static bool AgreementVisibleOnLogin { get; private set; }
        /// <summary>
        /// Public and settable from outside; QueryUncompletedOrder passes it as the role when
        /// verifying orders.
        /// </summary>
        public static string RoleId { get; set; }

        public static async UniTask Init(string gameSymbol, string channelId, bool supportPhoneNumber, bool supportGuestLogin, bool agreementVisibleOnLogin, string deviceId, SystemLanguage currentLanguage, Font fallbackFont, Action onClickPrivacyPolicy = null, Action onClickUserAgreement = null, Action<OneSDKBindingHelper.CallbackData> oneSDKCallback = null)
        {
            // The settings are overwritten on every call, before the initialized check, so the
            // latest values win even after setup is done.
            DeviceId = deviceId;
            GameSymbol = gameSymbol;            
            ChannelId = channelId;
            SupportPhoneNumber = supportPhoneNumber;
            SupportGuestLogin = supportGuestLogin;
            AgreementVisibleOnLogin = agreementVisibleOnLogin;
            Log.Debug("LanviRoMgr Init GameSymbol:{GameSymbol} ChannelId:{ChannelId}  DeviceId:{DeviceId}",GameSymbol,ChannelId,DeviceId);
            if (!_initialized)
            {
                // A null font leaves the existing LanviRoAppearanceController fallback font in
                // place.
                if (fallbackFont != null)
                {
                    LanviRoAppearanceController.FallbackFont = fallbackFont;
                }

                // These callbacks are set only on the first call; later calls that pass different
                // actions do not replace them.
                OnClickPrivacyPolicy = onClickPrivacyPolicy;
                OnClickUserAgreement = onClickUserAgreement;
                OneSDKBindingHelper.CallbackAction = oneSDKCallback;
                // Polls until the OneSDKMgr instance exists and reports Initialized. If that never
                // happens, this await never completes and _initialized stays false.
                await UniTask.WaitUntil(() =>  OneSDKMgr.Exist() &&  OneSDKMgr.Inst.Initialized);
                OneSDKMgr.Inst.InitSDK(channelId);
                _initialized = true;

                Log.Information("LanviRoMgr Init Success");
            }

            // Runs on every Init call, including after the first; LoadLanguage itself skips the
            // load when the language is already current.
            await LoadLanguage(currentLanguage);
        }
        
        /// <summary>
        /// Wraps Init with UniTask.ToCoroutine so it can be yielded from a Unity coroutine; the
        /// arguments are passed through unchanged.
        /// </summary>
        public static IEnumerator Init_Coroutine(string gameSymbol, string channelId,bool supportPhoneNumber, bool supportGuestLogin,bool agreementVisibleOnLogin,string deviceId, SystemLanguage currentLanguage, Font fallbackFont, Action onClickPrivacyPolicy = null, Action onClickUserAgreement = null, Action<OneSDKBindingHelper.CallbackData> oneSDKCallback = null)
        {
            return Init(gameSymbol, channelId,supportPhoneNumber, supportGuestLogin,agreementVisibleOnLogin, deviceId, currentLanguage, fallbackFont, onClickPrivacyPolicy, onClickUserAgreement,oneSDKCallback).ToCoroutine();
        }

        public static async UniTask LoadLanguage(SystemLanguage currentLanguage)
        {
            // Reloads only when the requested language differs from LanguageMgr.CurrentLanguage.
            // The asset is looked up by the enum name, e.g. SystemLanguage.English loads the text
            // asset named "English".
            if (currentLanguage != LanguageMgr.CurrentLanguage)
            {
                var languageFile = await Loader.LoadLanviRoAssetAsync<TextAsset>(currentLanguage.ToString());
                LanguageMgr.LoadLanguage(currentLanguage, languageFile.text);
            }
        }

        /// <summary>
        /// Because this is async void, callers do not wait for it, and LoginSilent returns right
        /// after starting it. The role id and token fill-in finishes before the welcome and the
        /// callback run.
        /// </summary>
        private static async void LoginSuccess(LoginResult loginResult)
        {
            await ProcessLoginResult(loginResult);
            ShowWelcome(loginResult);
            _callback?.Invoke(loginResult);
        }

        private static void ShowWelcome(LoginResult loginResult)
        {

            // Picks the first non-null value of nickname, phone number and email. An empty
            // nickname still wins over a phone number because ?? skips only null, and in that case
            // no welcome is shown.
            var name = loginResult.Data.NickName ??  loginResult.Data.MobilePhoneNumber ??  loginResult.Data.Email;
            if (!string.IsNullOrEmpty(name))
            {
                LanviRoBasePage.ShowWelcome(name);
            }
        }

        /// <summary>
        /// Stores the callback in the shared _callback field, so a later LoginWithUI or LoginSilent
        /// call replaces it. The popup's static OnLoginSuccess hook is pointed at LoginSuccess
        /// before the popup opens.
        /// </summary>
        public static void LoginWithUI(Action<LoginResult> callback)
        {
            _callback = callback;
            LanviRoPopupLogin.OnLoginSuccess = LoginSuccess;
            LanviRoBasePage.ShowPop<LanviRoPopupLogin>().Forget();
        }

        public static async void LoginSilent(Action<LoginResult> callback)
        {
            _callback = callback;
            // Stays Unknown when no credential or no saved account type exists, which is the
            // condition that enables the AuthNumber and channel-based attempts below.
            AccountType loginAccountType = AccountType.Unknown;
            LoginCredential loginCredential = OneSDKAccountMgr.GetSavedLoginCredential();
            Log.Information("loginCredential : {@loginCredential}", loginCredential);
            if (loginCredential != null && loginCredential.AccountType != null)
            {
                // The account type is read before validation, so it still steers the fallbacks
                // after an invalid credential has been cleared.
                loginAccountType = (AccountType)loginCredential.AccountType;
            }

            // The credential, possibly null, is checked with the SDK. An invalid one is removed
            // from storage so it is not tried again.
            var isCredentialValid = await OneSDKMgr.Inst.IsCredentialValid(loginCredential);
            Log.Information("loginCredential isCredentialValid:{Valid}", isCredentialValid);
            if (!isCredentialValid)
            {
                OneSDKAccountMgr.ClearSavedLoginCredential();
                loginCredential = null;
            }
                
            // A session login failure, whether an unsuccessful result or an exception, falls
            // through to the other attempts instead of ending the method.
            if (loginCredential != null && !string.IsNullOrWhiteSpace(loginCredential.SessionToken))
            {
                try
                {
                    var loginResult = await OneSDKMgr.Inst.LoginWithSession(loginCredential.SessionToken,
                        loginCredential.AccountType, null);
                    if (loginResult.Successful)
                    {
                        LoginSuccess(loginResult);
                        return;
                    }
                }
                catch (Exception e)
                {
                    Log.Warning(e, "An error occured while LoginWithSession");
                }
            }
                
            Log.Information("LastLoginAccountType : {loginAccountType}", loginAccountType);

            // One-key phone login is tried only for players with no saved account type, and only
            // when the SDK supports AuthNumber.
            if (loginAccountType == AccountType.Unknown &&
                OneSDKMgr.IsAccountTypeSupport(AccountType.AuthNumber))
            {
                try
                {
                    var loginResult = await OneSDKMgr.Inst.ThirdPartSDKLogin(new Dictionary<string, string>(),
                        AccountType.AuthNumber);
                    if (loginResult.Successful)
                    {
                        LoginSuccess(loginResult);
                        return;
                    }
                }
                catch (Exception e)
                {
                    Log.Warning(e,"An error occured while OneKeyLogin");
                }
            }

            // Without a saved type, the channel id picks the third-party SDK. In the editor, or
            // for an unlisted channel, this yields 255, which ends the loop at once and leads to
            // the login UI.
            if (loginAccountType == AccountType.Unknown)
            {
                loginAccountType = GetAccountTypeByChannelId(ChannelId);
            }

            // Retries the third-party login with a new account type for as long as the SDK answers
            // with code -1028. Guest, Official and 255 are never tried here and lead to the login
            // UI.
            while (true)
            {
                Log.Debug("loginAccountType : {loginAccountType}", loginAccountType);
                if (loginAccountType == AccountType.Guest || loginAccountType == AccountType.Official || (int)loginAccountType == 255)
                {
                    break;
                }
                
                try
                {
                    var loginResult = await OneSDKMgr.Inst.ThirdPartSDKLogin(new Dictionary<string, string>(), loginAccountType);

                    if (loginResult.Successful)
                    {
                        LoginSuccess(loginResult);
                        return;
                    }
                    
                    if (loginResult.Code == -1028)
                    {
                        // The message text is parsed as an account type name; if it does not
                        // parse, Official is used, and the loop then stops at its next check.
                        loginAccountType = AccountTypeExtensions.TryParse(loginResult.Msg, out AccountType newAccountType) ? newAccountType : AccountType.Official;
                        continue;
                    }

                    Log.Warning("ThirdPartSDKLogin Failed: {@Result}", loginResult);
                    //部分平台会不支持自动登录,直接跳过
                    if (loginAccountType != AccountType.VKID && loginAccountType != AccountType.Official && !Debug.isDebugBuild)
                    {
                        // In release builds, a failure for any type other than VKID or Official
                        // ends with an error box instead of the UI. The text key uses the enum
                        // name when the code is a defined OneSDKErrorCode and the raw number
                        // otherwise, e.g. an undefined -5 gives OneSDKErrorCode_-5.
                        var errorCode = (OneSDKErrorCode)loginResult.Code;
                        OnSilentLoginFailed(errorCode.IsDefinedFast()? LanguageMgr.GetValue($"OneSDKErrorCode_{errorCode.ToStringFast()}") : LanguageMgr.GetValue($"OneSDKErrorCode_{loginResult.Code.ToString()}"));
                        return;
                    }
                    break;
                }
                catch (Exception e)
                {
                    Log.Warning(e,"An error occured while ThirdPartSDKLogin");
                    // In release builds an exception ends silent login with an error box; in debug
                    // builds it falls through to the login UI.
                    if (!Debug.isDebugBuild)
                    {
                        OnSilentLoginFailed(e.Message);
                        return;
                    }
                    break;
                }
            }

            // Reached when every silent attempt was skipped or failed without showing an error
            // box; the same callback is handed on to the popup flow.
            LoginWithUI(callback);
        }

        /// <summary>
        /// The message box's cancel action re-runs LoginSilent with the stored _callback, so the
        /// whole chain of attempts starts again.
        /// </summary>
        private static async void OnSilentLoginFailed(string msg)
        {
            var messageBox = await LanviRoBasePage.ShowPop<LanviRoMessageBox>();
            messageBox.Show(LanguageMgr.GetValue(LanviRoLanguageKey.提示), msg, true);
            messageBox.SetButtonText(null,LanguageMgr.GetValue("Retry"));
            messageBox.OnActionCancel = () => LoginSilent(_callback);
        }

        private static async UniTask ProcessLoginResult(LoginResult loginResult)
        {
            // When either the role id or the user token is missing, both are fetched together and
            // overwritten on success. On failure the result is passed on with the missing values
            // still null.
            if (loginResult.Data.RoleId == null || loginResult.Data.UserToken == null)
            {
                UserTokenResult userTokenResult = await OneSDKMgr.Inst.GetUserToken(null, null);
                if (userTokenResult.Successful)
                {
                    loginResult.Data.RoleId = userTokenResult.Data.RoleId;
                    loginResult.Data.UserToken = userTokenResult.Data.UserToken;
                }
            }
        }

        /// <summary>
        /// Without phone number support the saved choice is ignored and 1 is returned. Otherwise it
        /// returns whatever GetInt gives for the key, including its value when nothing was saved.
        /// </summary>
        public static int GetSavedInputType()
        {
            if (SupportPhoneNumber)
            {
                return DravinixPlayerPrefs.GetInt("LanviRo_InputType");
            }

            return 1;
        }

        public static List<string> GetSavedAccounts(InputType type)
        {
            // The key contains the enum name, so each InputType keeps its own list. A JSON null
            // deserializes to null and is replaced with an empty list.
            var json = DravinixPlayerPrefs.GetString($"LanviRo_{type}_Accounts");
            var accounts = JsonConvert.DeserializeObject<List<string>>(json) ?? new List<string>();
            
            return accounts;
        }

        public static void SaveInputType(InputType inputType)
        {
            DravinixPlayerPrefs.SetInt("LanviRo_InputType", (int)inputType);
        }

        public static void SaveInputTypeValue(InputType inputType, string value)
        {
            // Moves the value to the front. An existing entry is removed first so it is not
            // duplicated, e.g. [b, a] with a saved gives [a, b].
            var accounts = GetSavedAccounts(inputType);
            accounts.Remove(value);
            accounts.Insert(0, value);
            SaveAccounts(inputType, accounts);
        }

        public static void DeleteSavedAccount(InputType inputType, int index)
        {
            var accounts = GetSavedAccounts(inputType);
            // RemoveAt throws ArgumentOutOfRangeException for an index outside the stored list,
            // and in that case nothing is saved.
            accounts.RemoveAt(index);
            SaveAccounts(inputType,accounts);
        }

        private static void SaveAccounts(InputType inputType, List<string> accounts)
        {
            // Keeps the first ten entries, which are the most recent because new values are
            // inserted at index 0; e.g. 12 entries lose indexes 10 and 11. Listeners are notified
            // after every save, deletes included.
            if (accounts.Count > 10)
            {
                accounts.RemoveRange(10, accounts.Count - 10);
            }
            DravinixPlayerPrefs.SetString($"LanviRo_{inputType}_Accounts", JsonConvert.SerializeObject(accounts));            
            OnSavedAccountsChanged?.Invoke();
        }

        public static async UniTask<PayResult> Pay(IapOrderSignResult iapOrderSignResult)
        {
            PayWay payWay = iapOrderSignResult.PayWay;
            
            // The SDK pay info for the order's pay way is fetched first and sent along with the
            // order creation.
            var orderPayInfo = await OneSDKBinding.GetSDKPayInfo(payWay);
            
            var createOrderResult = await OneSDKMgr.Inst.CreateOrder(iapOrderSignResult, iapOrderSignResult.RoleInfo,null,orderPayInfo);
            // A failed order creation shows the error tip and returns its code and message with no
            // order data.
            if (!createOrderResult.Successful)
            {
                LanviRoBasePage.ErrTips(createOrderResult);
                return new PayResult(createOrderResult.Code, createOrderResult.Msg, null);
            }
            OrderData orderData = createOrderResult.Data;
            
            // An order that the server already marks as Paid is reported as success with code 0,
            // without opening the SDK payment.
            if (orderData.PayStatus == PayStatus.Paid)
            {
                LanviRoBasePage.ShowTips(LanguageMgr.GetValue("PurchaseSuccess"));
                return new PayResult(0, "PurchaseSuccess", orderData);
            }

            // Order fields are passed to the SDK as strings. The price uses format 0.##, so 6
            // becomes "6" and 6.5 becomes "6.5".
            var param = new Dictionary<string, string>
            {
                { "appId", OneSDKMgr.Inst.AppId },
                { "accountId", orderData.ThirdPartAccountId },
                { "orderNo", orderData.OrderNo },
                { "productId", orderData.ProductId },
                { "productType", orderData.ProductType.ToString() },
                { "productName", orderData.ProductName },
                { "currency", orderData.Currency },
                { "price", orderData.Price.ToString("0.##") },
                { "roleId", orderData.RoleId },
                { "roleName", orderData.RoleName },
                { "serverId", orderData.ServerId },
                { "channel", orderData.Channel },
                { "version", orderData.Version },
                { "payWay", orderData.PayWay.ToStringFast() },
                { "notifyUrl", orderData.NotifyUrl },
                { "ext", orderData.Ext },
                { "tempExt", orderData.TempExt },
            };
            
            var payResult = await OneSDKMgr.Inst.SDKPay(param, payWay);
            // A failed SDK payment shows no tip here. Some known codes are logged at debug level,
            // and the failure reaches the caller in the returned PayResult.
            if (!payResult.Successful)
            {
                if (payResult.Code == (int)OneSDKErrorCode.IapEnvNotReady || 
                    payResult.Code == (int)OneSDKErrorCode.IapNotSupport ||
                    payResult.Code == (int)OneSDKErrorCode.IapUserCancel || 
                    payResult.Code == (int)OneSDKErrorCode.IapOwned ||
                    payResult.Code == (int)OneSDKErrorCode.ProductNotExistOrNotRequest)
                {
                    Log.Debug("支付失败: {Error}", payResult.Code);  
                }
                else if (payResult.Code == (int)OneSDKErrorCode.IapOwned)
                {
                    Log.Debug("商品已拥有");
                }
                    
            }
            else
            {
                Log.Information("购买成功: {Result}", payResult.Data);
                // Only BuyItem orders get the success tip, the verification and the order supply;
                // other pay types just return the result.
                if (orderData.PayType == PayType.BuyItem)
                {
                    LanviRoBasePage.ShowTips(LanguageMgr.GetValue("PurchaseSuccess"));
                    if(OneSDKMgr.SupportedVerifySDKPayResultPayWays.Contains(payWay))
                    {
                        // Pay ways listed for verification have their SDK receipt checked, after
                        // an optional per-way delay in milliseconds. A missing map entry gives 0,
                        // which means no wait.
                        var delay = OneSDKMgr.SDKPayResultVerifyDelayMap.GetValueOrDefault(payWay);
                        if (delay > 0)
                        {
                            await UniTask.Delay(TimeSpan.FromMilliseconds(delay));
                        }
                        await OneSDKMgr.Inst.VerifySDKPayData(payWay,payResult.Data,orderData.OrderNo, orderData.RoleId);
                    }
                 
                    // Order supply is started without awaiting it, so Pay returns before supply
                    // finishes.
                    OneSDKMgr.Inst.SupplyOrders().Forget();
                }
            }

            return new PayResult(payResult, orderData);
        }

        public static async UniTask SupplyOrders()
        {
            // Awaitable pass-through to OneSDKMgr.Inst.SupplyOrders.
            await OneSDKMgr.Inst.SupplyOrders();
        }
      
        
        public static async UniTask QueryUncompletedOrder()
        {
            // Does nothing unless the SDK reports support. Uncompleted orders for the current pay
            // way are serialized back to JSON and verified with no order number and the public
            // RoleId.
            if(OneSDKMgr.Inst.SupportQueryUncompletedOrder)
            {
                PayWay payWay = OneSDKMgr.Inst.GetPayWay();
                var result =  await OneSDKBinding.QueryUncompletedOrders(payWay);
                if(result.Success && result.Data != null)
                {
                    await OneSDKMgr.Inst.VerifySDKPayData(payWay,  JsonConvert.SerializeObject(result.Data),null, RoleId);
                }
            }
        }
        
        private static AccountType GetAccountTypeByChannelId(string chanelId)
        {
            // In the editor 255 is always returned, whatever the channel. Channel ids are matched
            // case-sensitively, and both huawei and harmony map to Huawei.
            if (UnityEngine.Application.isEditor)
            {
                return (AccountType)255;
            }
            switch (chanelId)
            {
                case "amigo":
                    return AccountType.Amigo;
                case "downjoy":
                    return AccountType.Downjoy;
                case "baidu":
                    return AccountType.Baidu;
                case "honor":
                    return AccountType.Honor;
                case "huawei":
                case "harmony":
                    return AccountType.Huawei;
                case "selvabex":
                    return AccountType.Selvabex;
                case "lenovo":
                    return AccountType.Lenovo;
                case "meizu":
                    return AccountType.Meizu;
                case "qihoo":
                    return AccountType.Qihoo;
                case "uc":
                    return AccountType.Uc;
                case "yyb":
                    return AccountType.YYB;
                case "mi":
                    return AccountType.Mi;
                case "oppo":
                    return AccountType.Oppo;
                case "WXMiniGame":
                    return AccountType.WechatMini;
                case "DYMiniGame":
                    return AccountType.DouyinMini;
                default:
                    return (AccountType)255;
            }
        }

        /// <summary>
        /// OnSavedAccountsChanged fires after each SaveAccounts; the two click actions are assigned
        /// by the first Init only.
        /// </summary>
        public static Action OnSavedAccountsChanged;
        public static Action OnClickPrivacyPolicy;
        public static Action OnClickUserAgreement;
        /// <summary>
        /// Shared by LoginWithUI, LoginSilent and the retry box, so only the most recent caller's
        /// callback is invoked on success.
        /// </summary>
        private static Action<LoginResult> _callback;
    }
}
