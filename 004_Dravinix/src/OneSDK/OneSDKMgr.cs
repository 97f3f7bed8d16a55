/*
 * Runs the client side of an account and in-app purchase service inside a Unity scene. On start it
 * chooses a server host and builds signed HTTP RPC clients for it. It then offers login,
 * registration, account editing, coupon, order and payment calls. Each call goes to a UserServer
 * or IapServer picked by IpHost, mostly through SafeExecute, so network failures come back as
 * error results instead of exceptions. Successful replies are copied into OneSDKAccountMgr under
 * the login index read when the call began. Awake must run before Start, and Start must finish
 * (Initialized) before any server call, because server lookups index dictionaries that Start
 * fills.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;

namespace Dravinix.OneSDK
{
    using ChannelIdType = ChannelId;

    /// <summary>
    /// Scene singleton reached through Inst. PackageName, AppId, AppKey and the host values are
    /// captured when Start builds the clients, so later changes to them do not reach request
    /// headers or routing. Setting IpHost to a host that was never registered makes every
    /// UserServer and IAPServer lookup throw.
    /// </summary>
    public class OneSDKMgr : MonoBehaviour
    {
        /// <summary>
        /// 额外验证的支付方式
        /// </summary>
        public static readonly List<PayWay> SupportedVerifySDKPayResultPayWays = new()
        {
            PayWay.AliPay,
            PayWay.Huawei,
            PayWay.Mi,
            PayWay.WechatPayV2,
            PayWay.Google,
            PayWay.Honor,
            PayWay.RuStore,
            PayWay.Samsung,
            PayWay.ApplePay,
            PayWay.WechatMiniPay,
            PayWay.DouyinMiniPay,
            PayWay.Meizu,
            PayWay.Baidu,
            PayWay.Duoku,
            PayWay.Selvabex,
            PayWay.HuaweiHarmony
        };
        
        /// <summary>
        /// 不同支付方式Pay成功后，需要在客户端等待多久才能去调用服务端验证
        /// 默认为0
        /// </summary>
        public static readonly Dictionary<PayWay, int> SDKPayResultVerifyDelayMap = new()
        {
            {PayWay.DouyinMiniPay, 1000},
        };
        
        /// <summary>
        /// JSON list of CallingCountryCodeInfo entries, parsed in Awake. It must be assigned in the
        /// scene, because Awake reads its text without a null check.
        /// </summary>
        public UnityEngine.TextAsset CallingCountryCodeAsset;

        /// <summary>
        /// User-service clients keyed by host string. Start adds both candidate hosts when IpHost
        /// was blank, otherwise only IpHost. GetUserServer uses the count to tell whether a second
        /// host exists.
        /// </summary>
        private readonly Dictionary<string, UserServer> _userServers = new();

        /// <summary>
        /// Purchase-service clients keyed the same way as _userServers and added in the same loop
        /// from the same web client. The two dictionaries therefore hold the same keys, which lets
        /// GetIapServer test _userServers.Count.
        /// </summary>
        private readonly Dictionary<string, IapServer> _iapServers = new();

        /// <summary>
        /// First choice in Start: it becomes IpHost whenever its ping answers, whatever the
        /// fallback's latency. Start throws if it is blank and IpHost was not preset.
        /// </summary>
        public string MasterHost = "https://sdk-cn.example";

        /// <summary>
        /// Optional second host. When set, it is pinged alongside MasterHost. Once both hosts are
        /// registered, Facebook and Google logins and Google pay verification are sent to it.
        /// </summary>
        public string FallbackHost = "https://sdk-global.example";
        
        /// <summary>
        /// RSA public key in XML form, used by EncryptData to encrypt passwords before they are
        /// sent.
        /// </summary>
        private const string PublicKeyXml = "<RSAKeyValue><Modulus>jSQAmlnf0+CuLtmCsmHObg3X+iDJrLFs+9eXebxPZx+wI9n+pjLJqwzh6hQKbT82SX9iHOoC5B5m3j9oxlRPlmtL3cen8/xrl6N+CDMRAQ4XArK18rMH0OLnf3gvwno+8jY8gY2rq6bKvNgVhuzmUBg8XlOrKaO7Le+r9q/3Adk=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// Used only when serializing RoleInfo in SubmitRoleInfo. Null members and members at their
        /// type's default value are left out of the JSON.
        /// </summary>
        private static readonly JsonSerializerSettings SerializerSettings = new()
        {
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore
        };

        /// <summary>
        /// Invoke option shared by every server call in this class except GetGameUrl, which passes
        /// default instead.
        /// </summary>
        private readonly IInvokeOption _invokeOption = new InvokeOption(30000);
        
        public const string InvokeKeyPrefix = "onesdkv2_server";

        /// <summary>
        /// Filled once in Awake from CallingCountryCodeAsset. IsValidPhoneNumber iterates it, so it
        /// must be set before that method runs.
        /// </summary>
        public List<CallingCountryCodeInfo> SupportCallingCountryCodes { get; private set; }

        /// <summary>
        /// Device description read from OneSDKBinding in Awake. It is sent as the deviceInfo entry
        /// of guest logins.
        /// </summary>
        private string _allSystemInfo;

        public string AppId;

        public string AppKey;

        /// <summary>
        /// Set only by InitSDK. Until then it is null, which makes GetPayWay return TestPay and
        /// NeedRequestProduct return false.
        /// </summary>
        public string ChannelId { get; private set; }

        /// <summary>
        /// Set from Application.identifier on mobile platforms only. Elsewhere it stays null and
        /// GetWebApiClient leaves out the packageName header.
        /// </summary>
        public string PackageName { get; private set; }

        /// <summary>
        /// Sent with SupplyOrders and QueryDisplayOrderList. Nothing in this class assigns it, so
        /// callers must set it first.
        /// </summary>
        public string ServerId { get; set; }
        
        /// <summary>
        /// Host used for default routing. If it is preset, Start skips pinging and registers only
        /// this host. Otherwise Start chooses it from the ping results.
        /// </summary>
        public string IpHost;

        /// <summary>
        /// Assigned at the end of Awake, so it stays null until country codes and device info have
        /// loaded.
        /// </summary>
        public static OneSDKMgr Inst { get; private set; }

        public static bool Exist()
        {
            return Inst != null;
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException until Start has registered a client for IpHost.
        /// SafeExecute does not catch that type, so calls made before Initialized is true throw to
        /// the caller.
        /// </summary>
        private UserServer UserServer => _userServers[IpHost];

        /// <summary>
        /// Same lookup rule as UserServer. Used by purchase calls that are not routed by pay way,
        /// including the server-side consume after delivery.
        /// </summary>
        private IapServer IAPServer => _iapServers[IpHost];

        /// <summary>
        /// Runs before Start. PackageName must be set here, before Start calls GetWebApiClient,
        /// because that method captures the package name when it builds the request hook.
        /// </summary>
        private void Awake()
        {
            // 初始化必要系统信息
            FillSystemInfo();
            // Throws if the asset text is not valid JSON for the list. Inst is then never
            // assigned, and Exist() keeps returning false.
            SupportCallingCountryCodes =
                JsonConvert.DeserializeObject<List<CallingCountryCodeInfo>>(CallingCountryCodeAsset.text);
            Log.Debug("SupportCallingCountryCodes : {@SupportCallingCountryCodes}", SupportCallingCountryCodes);

            if (Application.isMobilePlatform)
            {
                PackageName = Application.identifier;
            }

            // Assigned last, so Exist() reports true only after the setup above finished without
            // throwing.
            Inst = this;
        }

        /// <summary>
        /// Becomes true at the end of Start, after clients are registered. Nothing here sets it
        /// back to false.
        /// </summary>
        public bool Initialized { get; private set; }

        // Start is called before the first frame update
        private async void Start()
        {
            // A preset IpHost skips host selection. Otherwise both hosts are pinged in parallel,
            // and the choice is: MasterHost if its ping gave a positive time, else FallbackHost if
            // its ping did, else MasterHost anyway. Example: results (master, -1) and (fallback,
            // 140) give FallbackHost; results (master, 300) and (fallback, 20) still give
            // MasterHost.
            if (string.IsNullOrWhiteSpace(IpHost))
            {
                var tasks = new List<UniTask<(string, int)>>(2);

                if (string.IsNullOrWhiteSpace(MasterHost))
                {
                    // Start is async void, so this exception reaches no caller. Initialized stays
                    // false and no client is registered.
                    throw new Exception("MasterHost is not set.");
                }

                var hosts = new List<string>(2) { MasterHost };
                if (!string.IsNullOrWhiteSpace(FallbackHost))
                {
                    hosts.Add(FallbackHost);
                }

                foreach (var host in hosts)
                {
                    // 创建任务来ping各个服务器
                    tasks.Add(PingAsync(host));
                }

                (string, int)[] results = await UniTask.WhenAll(tasks);
                Log.Debug("Host ping result : {@result}", results);

                // Records whether the fallback answered. It is consulted only if MasterHost did
                // not answer, because an IpHost already set from MasterHost wins at the blank
                // check below.
                var fallbackWin = false;
                // 找到延时最短的服务器
                foreach (var (host, ask) in results)
                {
                    // Only positive times count as an answer. PingAsync returns -1 for failures,
                    // and a reply measured at 0 ms is also treated as no answer.
                    if (ask > 0)
                    {
                        if (host == MasterHost)
                        {
                            IpHost = MasterHost;
                        }
                        if (host == FallbackHost)
                        {
                            fallbackWin = true;
                        }
                    }
                }

                if (string.IsNullOrWhiteSpace(IpHost))
                {
                    // When neither host answered, fallbackWin is false, so MasterHost is chosen
                    // even though it was unreachable.
                    IpHost = fallbackWin ? FallbackHost : MasterHost;
                }

                // Clients are registered for every candidate host, not only the chosen one, so
                // GetUserServer and GetIapServer can still reach FallbackHost when MasterHost won.
                // If both host strings are equal, the second Add throws ArgumentException.
                foreach (var host in hosts)
                {
                    var webApiClient = GetWebApiClient(host, PackageName, AppId, AppKey);
                    _userServers.Add(host, new UserServer(webApiClient));
                    _iapServers.Add(host, new IapServer(webApiClient));
                }
            }
            else
            {
                // Only IpHost is registered here, so the dictionary count is 1 and Facebook,
                // Google and Google pay routing all stay on IpHost.
                var webApiClient = GetWebApiClient(IpHost, PackageName, AppId, AppKey);
                _userServers.Add(IpHost, new UserServer(webApiClient));
                _iapServers.Add(IpHost, new IapServer(webApiClient));
            }

            Initialized = true;
            Log.Information("IpHost={Host}", IpHost);
            Log.Information("OneSDKMgr Initialized");
        }

        private static async UniTask<(string, int)> PingAsync(string host)
        {
            // Times a GET to the host. It returns (host, elapsed milliseconds) when a server
            // answered, or (host, -1) on timeout after 3 seconds or a connection-level failure.
            var request = UnityWebRequest.Get(host);
            try
            {
                // 设置超时时间为3秒
                var cts = new CancellationTokenSource();
                cts.CancelAfterSlim(TimeSpan.FromSeconds(3));
                // 开始计时
                var stopwatch = new Stopwatch();
                stopwatch.Start();
                try
                {
                    // 发送请求并等待响应
                    await request.SendWebRequest().WithCancellation(cts.Token);
                    stopwatch.Stop();

                    Debug.Log(string.Format("Ping to {0} successful! Time: {1} ms", host, stopwatch.ElapsedMilliseconds));
                    return (host, (int) stopwatch.ElapsedMilliseconds);
                }
                catch (OperationCanceledException e)
                {
                    stopwatch.Stop();
                    // The token comparison only decides whether to log a timeout. Any cancellation
                    // gives -1.
                    if (e.CancellationToken == cts.Token)
                    {
                        Debug.Log("Timeout");
                    }
                    // 超时处理逻辑
                    return (host, -1);
                }
                catch (UnityWebRequestException e)
                {
                    stopwatch.Stop();
                    // A protocol or data-processing error means the server did reply, so the host
                    // counts as reachable and the elapsed time is returned. Connection errors and
                    // other results give -1.
                    if (e.Result == UnityWebRequest.Result.ProtocolError
                        || e.Result == UnityWebRequest.Result.DataProcessingError
                        || e.Result == UnityWebRequest.Result.Success)
                    {
                        Debug.Log(string.Format("Ping to {0} successful! Time: {1} ms", host, stopwatch.ElapsedMilliseconds));
                        return (host, (int) stopwatch.ElapsedMilliseconds);
                    }
                    return (host, -1);
                }
            }
            finally
            {
                // The request is disposed on every path, including the returns inside the inner
                // try.
                request?.Dispose();
            }
        }

        /// <summary>
        /// 判断手机号是否合法
        /// </summary>
        /// <param name="countryCode"></param>
        /// <param name="phone"></param>
        public bool IsValidPhoneNumber(string countryCode, string phone)
        {
            // Validity depends only on an exact ordinal match between countryCode and some
            // CallingCountryCode in the loaded list. Formatting differences, such as a leading
            // plus sign on one side only, make the check fail.
            bool validCode = false;

            foreach (var item in SupportCallingCountryCodes)
            {
                if (item.CallingCountryCode == countryCode)
                {
                    validCode = true;
                    break;
                }
            }

            if (!validCode)
            {
                return false;
            }

            return true;
        }

        private void FillExtraData(ref Dictionary<string, string> extraData)
        {
            // Replaces a null dictionary with an empty one. Because the parameter is ref, the
            // caller's own variable gets the new instance, so its later Add or indexer writes do
            // not hit null.
            extraData ??= new Dictionary<string, string>();
        }

        private string EncryptData(string clearText)
        {
            // Every password sent by login, registration, reset or change calls passes through
            // here first.
            return EncryptWithPublicKey(clearText, PublicKeyXml);
        }

        private static string EncryptWithPublicKey(string content, string publicKeyXml)
        {
            // Encrypts the UTF-8 bytes with PKCS#1 v1.5 padding and returns Base64. The text must
            // fit in one block, which is the key size in bytes minus 11; longer input makes
            // Encrypt throw. The padding is randomized, so the same password encrypts differently
            // on each call.
            using var rsa = System.Security.Cryptography.RSA.Create();
            rsa.FromXmlString(publicKeyXml);
            var encryptBase = Encoding.UTF8.GetBytes(content);
            return Convert.ToBase64String(rsa.Encrypt(encryptBase, System.Security.Cryptography.RSAEncryptionPadding.Pkcs1));
        }

        private void FillSystemInfo()
        {
            // Read once in Awake. Guest logins reuse the stored string instead of querying the
            // device again.
            _allSystemInfo = OneSDKBinding.GetDeviceInfo();
        }

        /// <summary>
        /// 根据用户id异步获取登录绑定信息
        /// </summary>
        /// <returns></returns>
        public async UniTask<LoginResult> GuestLogin(string deviceId)
        {
            // The device id is sent as accountId and the stored device description as deviceInfo.
            // No third-party SDK call is made. ChannelId is whatever InitSDK set, possibly null.
            var extraData = new Dictionary<string, string>
            {
                {"accountId", deviceId},
            };
            
            //Guest类型登录不需要调用SDK获取SDKData，直接获取系统信息
            AccountType accountType = AccountType.Guest;

            FillExtraData(ref extraData);
            
            extraData["deviceInfo"] = _allSystemInfo;

            var loginResult = await ThirdPartLoginAsync(AppId, ChannelId, accountType, extraData);
            Log.Debug("GuestLogin result: {@Result}", loginResult);
            return loginResult;
        }

        public async UniTask<bool> IsCredentialValid(LoginCredential loginCredential)
        {
            // A null credential, a blank session token or a missing account type fails locally
            // without a network call.
            if (loginCredential == null
                || string.IsNullOrWhiteSpace(loginCredential.SessionToken)
                || loginCredential.AccountType == null)
            {
                return false;
            }

            // Guest and Official credentials with a token are accepted as they are. Only other
            // account types are checked by OneSDKBinding.
            if (loginCredential.AccountType == AccountType.Guest || loginCredential.AccountType == AccountType.Official)
            {
                return true;
            }

            return await OneSDKBinding.IsCredentialValid(loginCredential);
        }

        /// <summary>
        /// 使用session登录
        /// </summary>
        /// <returns></returns>
        public async UniTask<LoginResult> LoginWithSession(string session, AccountType? accountType = null,
            Dictionary<string, string> extraData = null)
        {
            Log.Debug("LoginWithSession : {Session}", session);
            
            FillExtraData(ref extraData);
            // accountType is passed on to SetLoginResult on success and may be null. Network
            // failures come back as error results from LoginWithSessionAsync.
            var loginResult = await LoginWithSessionAsync(AppId, session, accountType, extraData);
            Log.Debug("LoginWithSession result: {@Result}", loginResult);
            return loginResult;
        }

        /// <summary>
        /// 使用OneKeyToken登录
        /// </summary>
        /// <returns></returns>
        private async UniTask<LoginResult> LoginWithOneKeyToken(string token, Dictionary<string,string> extraData = null)
        {
            Log.Debug("LoginWithOneKeyToken : {Token}", token);
            FillExtraData(ref extraData);
            
            // Reached from ThirdPartSDKLogin for AuthNumber logins. A successful result is stored
            // as an Official account.
            var loginResult = await LoginWithOneKeyTokenAsync(AppId, token, extraData);
            Log.Debug("LoginWithSession result: {@Result}", loginResult);
            return loginResult;
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <param name="initUserId"></param>
        /// <returns></returns>
        public async UniTask<UserTokenResult> GetUserToken(string initUserId = null, Dictionary<string,string> extraData = null)
        {
            // Session and login index are read before the await, so the role id is stored on the
            // account that made the request even if the current login changes meanwhile. This call
            // is not wrapped in SafeExecute, so network exceptions propagate to the caller.
            var session = OneSDKAccountMgr.Session;
            var loginIndex = OneSDKAccountMgr.LoginIndex;

            FillExtraData(ref extraData);
            
            var userTokenGetResult = await UserServer.GetUserTokenAsync(AppId, session, initUserId,
                JsonConvert.SerializeObject(extraData), _invokeOption);
            if (userTokenGetResult.Successful)
            {
                OneSDKAccountMgr.SetRoleId(loginIndex, userTokenGetResult.Data.RoleId);
            }

            Log.Debug("GetUserToken result: {@Result}", userTokenGetResult);
            return userTokenGetResult;
        }
        
        /// <summary>
        /// 使用手机号 + 密码登录
        /// </summary>
        public async UniTask<LoginResult> LoginWithPhoneAndPass(string callingCountryCode, string phone, string password, Dictionary<string,string> extraData = null)
        {
            // Joins calling code and local number through PhoneNumberUtils, then logs in with the
            // result as a user name, so phone and name logins share one server path.
            return await LoginWithUserNameAndPass(PhoneNumberUtils.GetFullPhoneNumber(callingCountryCode, phone),
                password, extraData);
        }

        public async UniTask<LoginResult> LoginWithUserNameAndPass(string userName, string password,
            Dictionary<string, string> extraData = null)
        {
            FillExtraData(ref extraData);
        
            // Pass the password in plain text. LoginWithUserNameAndPassAsync encrypts it inside
            // its SafeExecute lambda.
            var loginResult = await LoginWithUserNameAndPassAsync(AppId, userName, password, extraData);
            Log.Debug("LoginWithUserNameAndPass result: {@Result}", loginResult);
            return loginResult;
        }
        
        /// <summary>
        /// 使用手机号 + 短信验证码登录
        /// </summary>
        public async UniTask<LoginResult> LoginWithPhoneAndVerifyCode(string callingCountryCode, string phone, string smsCode, Dictionary<string,string> extraData = null)
        {
            // Joins calling code and number, then calls the single-string overload below.
            return await LoginWithPhoneAndVerifyCode(PhoneNumberUtils.GetFullPhoneNumber(callingCountryCode, phone), smsCode, extraData);
        }

        public async UniTask<LoginResult> LoginWithPhoneAndVerifyCode(string phone, string smsCode, Dictionary<string,string> extraData = null)
        {
            FillExtraData(ref extraData);
        
            // The SMS code is sent as given, without encryption. A successful result is stored as
            // an Official account.
            var loginResult = await LoginWithPhoneAndVerifyCodeAsync(AppId, phone, smsCode, extraData);
            Log.Debug("LoginWithPhoneAndVerifyCode result: {@Result}", loginResult);
            return loginResult;
        }
        
        public async UniTask<LoginResult> LoginWithEmailAndVerifyCode(string email, string smsCode, Dictionary<string,string> extraData = null)
        {
            FillExtraData(ref extraData);

            // A successful result is stored as an Official account, the same as phone and password
            // logins.
            var loginResult = await LoginWithEmailAndVerifyCodeAsync(AppId, email, smsCode, extraData);
            Log.Debug("LoginWithEmailAndVerifyCode result: {@Result}", loginResult);
            return loginResult;
        }

        /// <summary>
        /// 使用手机号 + 验证码注册
        /// </summary>
        public async UniTask<LoginResult> RegisterWithPhone(string callingCountryCode, string phone, string verifyCode,
            string newPass, Dictionary<string, string> extraData = null)
        {
            // Joins calling code and number, then calls the single-string overload below.
            return await RegisterWithPhone(PhoneNumberUtils.GetFullPhoneNumber(callingCountryCode, phone), verifyCode, newPass, extraData);
        }

        /// <summary>
        /// 使用手机号 + 验证码注册
        /// </summary>
        public async UniTask<LoginResult> RegisterWithPhone(string phone, string verifyCode,
            string newPass, Dictionary<string, string> extraData = null)
        {
            FillExtraData(ref extraData);
            
            // Unlike the login paths, the registration result is not passed to OneSDKAccountMgr
            // here. Only the returned value carries it.
            var loginResult = await RegisterWithPhoneAsync(AppId, phone, verifyCode, newPass, extraData);
            Log.Debug("RegisterWithPhone result: {@Result}", loginResult);
            return loginResult;
        }
        
        /// <summary>
        /// 使用邮箱+密码注册
        /// </summary>
        public async UniTask<LoginResult> RegisterWithEmail(string email, string verifyCode,
            string newPass, Dictionary<string, string> extraData = null)
        {
            FillExtraData(ref extraData);
            // Like RegisterWithPhone, the result is returned but not stored in OneSDKAccountMgr.
            var loginResult = await RegisterWithEmailAsync(AppId, email, verifyCode, newPass,  extraData);
            Log.Debug("RegisterWithPhone result: {@Result}", loginResult);
            return loginResult;
        }

        /// <summary>
        /// 发送手机短信验证码
        /// </summary>
        public async UniTask<ApiResult> RequestPhoneVerifyCode(VerifyCodeUsage usage)
        {
            return await SafeExecute(async () =>
            {
                // Uses the current session, so the server sends the code for the signed-in
                // account. usage is sent as its string form.
                var session = OneSDKAccountMgr.Session;
                var verifyResult = await UserServer.RequestPhoneVerifyCodeAsync(AppId, session, usage.ToStringFast(), _invokeOption);
                Log.Debug("RequestPhoneVerifyCode result: {@Result}", verifyResult);
                return verifyResult;
            });
        }

        /// <summary>
        /// 发送特定手机短信验证码给特定的手机
        /// </summary>
        public async UniTask<ApiResult> RequestPhoneVerifyCodeWithSpecialPhone(string callingCountryCode, string phone)
        {
            // Joins calling code and number, then calls the single-string overload below.
            return await RequestPhoneVerifyCodeWithSpecialPhone(
                PhoneNumberUtils.GetFullPhoneNumber(callingCountryCode, phone));
        }

        /// <summary>
        /// 发送特定手机短信验证码给特定的手机
        /// </summary>
        public async UniTask<ApiResult> RequestPhoneVerifyCodeWithSpecialPhone(string phone)
        {
            return await SafeExecute(async () =>
            {
                // No session token is passed. The code is requested for the phone given, with the
                // calling code already joined in by the caller or the overload above.
                var verifyResult =
                    await UserServer.RequestPhoneVerifyCodeWithSpecialPhoneAsync(AppId, phone, _invokeOption);
                Log.Debug("RequestPhoneVerifyCodeWithSpecialPhone result: {@Result}", verifyResult);
                return verifyResult;
            });
        }

        public async UniTask<ApiResult> ForgetPasswordWithPhone(string phone)
        {
            return await SafeExecute(async () =>
            {
                // No session is passed. Any exception of the types SafeExecute maps becomes an
                // error result instead of propagating.
                var result = await UserServer.ForgetPasswordWithPhoneAsync(AppId, phone, _invokeOption);
                Log.Debug("ForgetPasswordWithPhone result: {@Result}", result);
                return result;
            });
        }
        
        

        /// <summary>
        /// 忘记密码，使用手机号向国内手机发送短信验证码
        /// </summary>
        public async UniTask<ApiResult> ForgetPasswordWithPhone(string callingCountryCode, string phone)
        {
            // Joins calling code and number, then calls the single-string overload above.
            return await ForgetPasswordWithPhone(PhoneNumberUtils.GetFullPhoneNumber(callingCountryCode, phone));
        }

        /// <summary>
        /// 忘记密码，使用邮箱向特定邮箱发送短信验证码
        /// </summary>
        public async UniTask<ApiResult> ForgetPasswordWithEmail(string email)
        {
            return await SafeExecute(async () =>
            {
                // No session is passed. The email is sent as given.
                var result = await UserServer.ForgetPasswordWithEmailAsync(AppId, email, _invokeOption);
                Log.Debug("ForgetPasswordWithEmail result: {@Result}", result);
                return result;
            });
        }

        /// <summary>
        /// 找回密码（通过手机验证码），使用国际区号+手机
        /// </summary>
        public async UniTask<ApiResult> ResetPasswordWithPhoneVerifyCode(string callingCountryCode, string phone,
            string verifyCode,
            string newPass)
        {
            // Joins calling code and number, then calls the general reset below.
            return await ResetPasswordWithVerifyCode(PhoneNumberUtils.GetFullPhoneNumber(callingCountryCode, phone), verifyCode, newPass);
        }

        /// <summary>
        /// 找回密码（通过验证码），可以是国内/国外手机，可以传入国际区号
        /// </summary>
        public async UniTask<ApiResult> ResetPasswordWithVerifyCode(string emailOrPhone, string verifyCode, string newPass)
        {
            return await SafeExecute(async () =>
            {
                // newPass is replaced by its encrypted form inside the lambda, so the server
                // receives only ciphertext. emailOrPhone is sent unchanged, so a phone passed
                // directly must already include its calling code.
                newPass = EncryptData(newPass);
                var result =
                    await UserServer.ResetPasswordWithVerifyCodeAsync(AppId, emailOrPhone, verifyCode, newPass,
                        _invokeOption);
                Log.Debug("ResetPasswordWithVerifyCode result: {@Result}", result);
                return result;
            });
        }
        
        /// <summary>
        /// 实名认证
        /// </summary>
        /// <returns></returns>
        public async UniTask<RealNameInfoResult> RealNameVerify(string realName, string identityCard)
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                // The login index is read before the await, so the verified flag is set on the
                // account that made the request.
                var loginIndex = OneSDKAccountMgr.LoginIndex;
                var verifyResult =
                    await UserServer.RealNameVerifyAsync(AppId, session, realName, identityCard, _invokeOption);
                if (verifyResult.Successful)
                {
                    OneSDKAccountMgr.SetRealNameVerified(loginIndex);
                }

                Log.Debug("RealNameVerify result: {@Result}", verifyResult);
                return verifyResult;
            });
        }

        /// <summary>
        /// 切换邮箱
        /// </summary>
        /// <param name="verifyToken"></param>
        /// <param name="newEmail"></param>
        /// <param name="verifyCode"></param>
        /// <returns></returns>
        public async UniTask<ChangeEmailOrPhoneNumberResult> ChangeEmail(string verifyToken, string newEmail,
            string verifyCode, Dictionary<string, string> extraData = null)
        {
            return await SafeExecute(async () =>
            {
                // The stored session is replaced with the token in the reply, so later calls that
                // read OneSDKAccountMgr.Session use it. Phone and email are both overwritten from
                // the reply.
                var session = OneSDKAccountMgr.Session;
                var loginIndex = OneSDKAccountMgr.LoginIndex;
                FillExtraData(ref extraData);

                var result = await UserServer.ChangeEmailAsync(AppId, session, verifyToken,
                    newEmail, verifyCode, JsonConvert.SerializeObject(extraData), _invokeOption);
                if (result.Successful)
                {
                    OneSDKAccountMgr.UpdateSession(loginIndex, result.Data.SessionToken);
                    OneSDKAccountMgr.SetMobilePhoneNumber(loginIndex, result.Data.NewPhoneNumber);
                    OneSDKAccountMgr.SetEmail(loginIndex, result.Data.NewEmail);
                }

                Log.Debug("ChangeEmail result: {@Result}", result);
                return result;
            });
        }

        /// <summary>
        /// 切换手机号
        /// </summary>
        /// <param name="verifyToken"></param>
        /// <param name="callingCountryCode"></param>
        /// <param name="newPhone"></param>
        /// <param name="verifyCode"></param>
        /// <returns></returns>
        public async UniTask<ChangeEmailOrPhoneNumberResult> ChangeMobilePhone(string verifyToken,
            string callingCountryCode,
            string newPhone, string verifyCode, Dictionary<string, string> extraData = null)
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                var loginIndex = OneSDKAccountMgr.LoginIndex;
                FillExtraData(ref extraData);

                // The new phone is joined with its calling code before sending. On success
                // session, phone and email are taken from the reply, as in ChangeEmail.
                var result = await UserServer.ChangeMobilePhoneAsync(AppId, session, verifyToken,
                    PhoneNumberUtils.GetFullPhoneNumber(callingCountryCode, newPhone), verifyCode,
                    JsonConvert.SerializeObject(extraData), _invokeOption);
                if (result.Successful)
                {
                    OneSDKAccountMgr.UpdateSession(loginIndex, result.Data.SessionToken);
                    OneSDKAccountMgr.SetMobilePhoneNumber(loginIndex, result.Data.NewPhoneNumber);
                    OneSDKAccountMgr.SetEmail(loginIndex, result.Data.NewEmail);
                }

                Log.Debug("ChangeMobilePhone result: {@Result}", result);
                return result;
            });
        }

        /// <summary>
        /// 修改昵称
        /// </summary>
        /// <param name="newUserName"></param>
        /// <returns></returns>
        public async UniTask<ApiResult> ChangeNickName(string newUserName)
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                var loginIndex = OneSDKAccountMgr.LoginIndex;
                // On success the local nickname is set from the argument, not from the reply.
                var result = await UserServer.ChangeNickNameAsync(AppId, session, newUserName, _invokeOption);
                if (result.Successful)
                {
                    OneSDKAccountMgr.SetNickName(loginIndex, newUserName);
                }

                Log.Debug("ChangeUserName result: {@Result}", result);
                return result;
            });
        }

        /// <summary>
        /// 验证码换取SessionToken
        /// </summary>
        public async UniTask<SessionResult> GetSessionTokenByVerifyCode(string verifyCode, VerifyCodeType verifyCodeType)
        {
            // The session is read outside the lambda. The reply is returned and nothing is stored
            // locally.
            var session = OneSDKAccountMgr.Session;
            return await SafeExecute(async () =>
            {
                var result = await UserServer.GetSessionTokenByVerifyCodeAsync(
                    AppId, session, verifyCode, verifyCodeType.ToStringFast(), _invokeOption);
                Log.Debug("GetSessionTokenByVerifyCode result: {@Result}", result);
                return result;
            });
        }

        /// <summary>
        /// 绑定手机号
        /// </summary>
        public async UniTask<ChangeEmailOrPhoneNumberResult> BindingPhoneNumber(string callingCountryCode, string phone,
            string verifyCode, Dictionary<string, string> extraData = null)
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                var loginIndex = OneSDKAccountMgr.LoginIndex;
                FillExtraData(ref extraData);
                // The phone is joined with its calling code before sending. On success session,
                // phone and email come from the reply, as with ChangeEmail.
                var result = await UserServer.BindingPhoneNumberAsync(AppId, session,
                    PhoneNumberUtils.GetFullPhoneNumber(callingCountryCode, phone),
                    verifyCode, JsonConvert.SerializeObject(extraData), _invokeOption);
                if (result.Successful)
                {
                    OneSDKAccountMgr.UpdateSession(loginIndex, result.Data.SessionToken);
                    OneSDKAccountMgr.SetMobilePhoneNumber(loginIndex, result.Data.NewPhoneNumber);
                    OneSDKAccountMgr.SetEmail(loginIndex, result.Data.NewEmail);
                }

                Log.Debug("BindingPhoneNumber result: {@Result}", result);
                return result;
            });
        }

        /// <summary>
        /// 绑定邮箱
        /// </summary>
        public async UniTask<ChangeEmailOrPhoneNumberResult> BindingEmail(string email, string verifyCode, Dictionary<string,string> extraData = null)
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                var loginIndex = OneSDKAccountMgr.LoginIndex;
                FillExtraData(ref extraData);
                // On success session, phone and email are overwritten from the reply, as with the
                // other bind and change calls.
                var result = await UserServer.BindingEmailAsync(AppId, session, email,
                    verifyCode, JsonConvert.SerializeObject(extraData), _invokeOption);
                if (result.Successful)
                {
                    OneSDKAccountMgr.UpdateSession(loginIndex, result.Data.SessionToken);
                    OneSDKAccountMgr.SetMobilePhoneNumber(loginIndex, result.Data.NewPhoneNumber);
                    OneSDKAccountMgr.SetEmail(loginIndex, result.Data.NewEmail);
                }

                Log.Debug("BindingEmail result: {@Result}", result);
                return result;
            });
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        public async UniTask<ChangePasswordResult> ChangePassword(
            string verifyCode, VerifyCodeType verifyCodeType, string newPass, Dictionary<string,string> extraData = null)
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                var loginIndex = OneSDKAccountMgr.LoginIndex;
                FillExtraData(ref extraData);
                // The password is encrypted before sending. On success the password update time is
                // stored before the session is replaced.
                newPass = EncryptData(newPass);
                var result = await UserServer.ChangePasswordAsync(AppId, session, verifyCode,
                    verifyCodeType.ToStringFast(), newPass,
                    JsonConvert.SerializeObject(extraData), _invokeOption);
                Log.Debug("ChangePassword result: {@Result}", result);
                if (result.Successful)
                {
                    OneSDKAccountMgr.UpdatePasswordUpdateTime(loginIndex, result.Data.PasswordUpdateTime);
                    OneSDKAccountMgr.UpdateSession(loginIndex, result.Data.SessionToken);
                }

                return result;
            });
        }

        /// <summary>
        /// 请求实名认证信息
        /// </summary>
        public async UniTask<RealNameInfoResult> GetRealNameInfo(string verifyCode, VerifyCodeType verifyCodeType)
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                // Nothing is stored locally. The caller reads the real-name data from the returned
                // result.
                var result = await UserServer.GetRealNameInfoAsync(AppId, session, verifyCode,
                    verifyCodeType.ToStringFast(), _invokeOption);
                Log.Debug("GetRealNameInfo result: {@Result}", result);
                return result;
            });
        }
        
        /// <summary>
        /// 发送邮件验证码
        /// </summary>
        public async UniTask<ApiResult> RequestEmailVerifyCode(VerifyCodeUsage usage)
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                var verifyResult =
                    await UserServer.RequestEmailVerifyCodeAsync(AppId, session, usage.ToStringFast(), _invokeOption);
                Log.Debug("RequestEmailVerifyCode result: {@Result}", verifyResult);
                return verifyResult;
            });
        }

        /// <summary>
        /// 发送特定邮件验证码给特定的邮箱
        /// </summary>
        public async UniTask<ApiResult> RequestEmailVerifyCodeWithSpecialEmail(string email)
        {
            return await SafeExecute(async () =>
            {
                // No session token is passed. The code is requested for the email given.
                var verifyResult =
                    await UserServer.RequestEmailVerifyCodeWithSpecialEmailAsync(AppId, email, _invokeOption);
                Log.Debug("RequestEmailVerifyCodeWithSpecialEmail result: {@Result}", verifyResult);
                return verifyResult;
            });
        }

        /// <summary>
        /// 获取 Dravinix 支持的国家区号列表
        /// </summary>
        public async UniTask<string> GetCountryCallingCode()
        {
            // Uses the string overload of SafeExecute, which catches every exception and then
            // returns "86". A successful call returns the server's string unchanged.
            return await SafeExecute(async () =>
            {
                // 使用异步等待   
                var countryCallingCodeResult = await UserServer.GetCountryCallingCodeAsync(AppId, _invokeOption);
                Log.Debug("GetCountryCallingCode result: {Code}", countryCallingCodeResult);
                return countryCallingCodeResult;
            }, "86");
        }

        /// <summary>
        /// 获取直接跳转到游戏的Url
        /// </summary>
        public async UniTask<string> GetGameUrl(string game, string channelId)
        {
            // Any failure gives null, because no default is supplied. This call passes default
            // instead of _invokeOption.
            return await SafeExecute(async () =>
            {
                var urlResult = await UserServer.GetGameUrlAsync(AppId, game, channelId, default);
                Log.Debug("GetGameUrl result: {url}", urlResult);
                return urlResult;
            });
        }


        /// <summary>
        /// 去除登录设备
        /// </summary>
        public async UniTask<ApiResult> RemoveLoginDevice(string deviceId)
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                var result = await UserServer.RemoveLoginDeviceAsync(AppId, session, deviceId, _invokeOption);
                // Every local entry with that device id is removed only after the server confirms.
                // A failed call leaves the list as it was.
                if (result.Successful)
                {
                    OneSDKAccountMgr.LoginDeviceInfos.RemoveAll(item => item.DeviceId == deviceId);
                }

                return result;
            });
        }
        
        /// <summary>
        /// 更新优惠券列表
        /// </summary>
        public async UniTask<CouponInfoResult> UpdateCouponInfo()
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                var loginIndex = OneSDKAccountMgr.LoginIndex;
                // The login index is captured before the await, so coupons are stored on the
                // account that made the request.
                var result = await UserServer.GetCouponInfosAsync(AppId, session, _invokeOption);
                Log.Debug("GetCouponInfos result: {@Result}", result);
                if (result.Successful)
                {
                    // ExpireAt从服务端获取可能因为时区差异导致时间有误。需要在客户端根据时间戳判断过期时间。
                    var currentTimestamp = DateTimeOffset.Now.ToUnixTimeSeconds();
                    // Compares Unix seconds, and an ExpireAt of 0 or less is never treated as
                    // past. Example: ExpireAt 1000 with now 1500 sets State to 3. ExpireAt 1500
                    // with now 1500 leaves State alone, because the test is strictly greater.
                    foreach(var coupon in result.Data)
                    {
                        if (coupon.ExpireAt > 0 && currentTimestamp > coupon.ExpireAt)
                        {
                            coupon.State = 3;
                        }
                    }
                    // The adjusted list is stored, so local coupon state reflects the client-side
                    // expiry check.
                    OneSDKAccountMgr.UpdateCouponInfo(loginIndex, result.Data);
                }

                return result;
            });
        }

        /// <summary>
        /// 需要在调用sdk的pay接口前调用，用以获取NotifyUrl等参数
        /// </summary>
        public async UniTask<CreateOrderResult> CreateOrder(IapOrderSignResult iapOrderSignResult, string roleInfo, string deviceInfo, string sdkPayInfo)
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                var loginIndex = OneSDKAccountMgr.LoginIndex;
                // Every order field, including its Sign, comes from iapOrderSignResult. The caller
                // adds only roleInfo, deviceInfo and sdkPayInfo.
                var result = await IAPServer.CreateOrderAsync(AppId, session, iapOrderSignResult.ProductId,
                    iapOrderSignResult.ProductType, iapOrderSignResult.ProductName, iapOrderSignResult.Price,
                    iapOrderSignResult.Currency, iapOrderSignResult.CouponId, iapOrderSignResult.RoleId, iapOrderSignResult.RoleName, roleInfo,
                    iapOrderSignResult.Channel, iapOrderSignResult.Version, iapOrderSignResult.PayWay.ToStringFast(),
                    iapOrderSignResult.ServerId, deviceInfo, sdkPayInfo, iapOrderSignResult.NotifyUrl,
                    iapOrderSignResult.Ext, iapOrderSignResult.Sign, _invokeOption);
                Log.Debug("CreateOrder result: {@Result}", result);

                if (result.Successful)
                {
                    // CouponId 0 means no coupon. Any other id is locked locally, and only after
                    // the server accepted the order.
                    if(iapOrderSignResult.CouponId != 0)
                    {
                        OneSDKAccountMgr.LockCoupon(loginIndex, iapOrderSignResult.CouponId);
                    }
                }

                return result;
            });
        }
        
        /// <summary>
        /// 补发某个订单
        /// </summary>
        public async UniTask<SupplyOrderResult> SupplyOrder(DisplayOrderData displayOrderData)
        {
            return await SafeExecute(async () =>
            {
                // Three steps, each run only if the one before succeeded: server supply, delivery
                // to the notify URL, then server consume. The display order is marked Notified
                // only when all three succeed. The supply result is returned whatever the later
                // steps did.
                var result = await IAPServer.SupplyOrderAsync(AppId, displayOrderData.PurchaseToken, _invokeOption);
                Log.Debug("SupplyOrder result: {@Result}", result);
                if (result.Successful && result.Data != null)
                {
                    if ((await Delivery(result.Data.NotifyUrl, result.Data.JsonContent)).Successful)
                    {
                        if ((await IAPServer.ConsumeOrderAsync(AppId, result.Data.PurchaseToken, _invokeOption))
                            .Successful)
                        {
                            displayOrderData.NotifyStatus = NotifyStatus.Notified;
                        }
                    }
                }

                return result;
            });
        }

        /// <summary>
        /// 补发当前用户未完成的订单
        /// </summary>
        public async UniTask<SupplyOrdersResult> SupplyOrders()
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                // Uses ChannelId and ServerId, so both should be set first.
                var result = await IAPServer.SupplyOrdersAsync(AppId, session, ChannelId, ServerId, _invokeOption);
                Log.Debug("SupplyOrders result: {@Result}", result);
                if (result.Successful)
                {
                    if (result.Data != null)
                    {
                        // Orders are handled one at a time. A failed delivery skips consume for
                        // that order only, and consume results are not checked. The returned
                        // result reflects only the supply query.
                        foreach (var supplyOrderData in result.Data)
                        {
                            if ((await Delivery(supplyOrderData.NotifyUrl, supplyOrderData.JsonContent)).Successful)
                            {
                                await IAPServer.ConsumeOrderAsync(AppId, supplyOrderData.PurchaseToken, _invokeOption);
                            }
                        }
                    }
                }

                return result;
            });
        }

        /// <summary>
        /// Posts the order JSON to the notify URL and parses the reply body as ApiResult. Awaiting
        /// a failed request throws UnityWebRequestException under UniTask, so HTTP errors and any
        /// other thrown exception become a DeliveryFailed result.
        /// </summary>
        private static async UniTask<ApiResult> Delivery(string notifyUrl, string content)
        {
            try
            {
                Log.Information("Start to send supply order notification to {NotifyUrl}", notifyUrl);
                // using disposes the request when the method returns, after the body has been
                // read.
                using var uwr = PostJson(notifyUrl, content);
                await uwr.SendWebRequest();
                return JsonConvert.DeserializeObject<ApiResult>(uwr.downloadHandler.text);
            }
            catch (Exception e)
            {
                Log.Warning(e, "Failed to send supply order notification to {NotifyUrl}", notifyUrl);
                return new ApiResult(OneSDKErrorCode.DeliveryFailed, "发货失败");
            }
        }

        private static UnityWebRequest PostJson(string uri, string json, Dictionary<string, string> header=null)
        {
            // Builds a POST but does not send it. The body is the raw UTF-8 JSON with a JSON
            // content type and a buffered download handler. An empty or null json gives a null
            // upload payload. The caller owns and disposes the returned request.
            var uwr = new UnityWebRequest(uri, "POST");
            var data = string.IsNullOrEmpty(json) ? null : Encoding.UTF8.GetBytes(json);
            uwr.uploadHandler = new UploadHandlerRaw(data) {contentType = "application/json"};
            uwr.downloadHandler = new DownloadHandlerBuffer();
            if (header != null)
            {
                foreach (var h in header)
                {
                    uwr.SetRequestHeader(h.Key, h.Value);
                }
            }

            return uwr;
        }

        /// <summary>
        /// 查询订单状态
        /// </summary>
        public async UniTask<QueryOrderResult> QueryOrder(string purchaseToken)
        {
            return await SafeExecute(async () =>
            {
                // Only the purchase token identifies the order; no session is sent.
                var result = await IAPServer.QueryOrderAsync(AppId, purchaseToken, _invokeOption);
                return result;
            });
        }

        /// <summary>
        /// 提交角色信息
        /// </summary>
        public async UniTask<ApiResult> SubmitRoleInfo(RoleInfo roleInfo)
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                // Serialized with SerializerSettings, so null and default-valued RoleInfo members
                // are omitted.
                var roleInfoJson = JsonConvert.SerializeObject(roleInfo, SerializerSettings);
                var result = await UserServer.SubmitRoleInfoAsync(AppId, session, roleInfoJson, _invokeOption);
                return result;
            });
        }

        /// <summary>
        /// 更新绑定外部账号的信息
        /// </summary>
        public async UniTask<ApiResult> UpdateThirdPartAccountInfo(AccountType accountType, string accountInfo)
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                var result = await UserServer.UpdateThirdPartAccountInfoAsync(AppId, session,
                    accountType.ToStringFast(),
                    accountInfo, _invokeOption);
                // On success the local user data is refreshed through GetUserData. Its own result
                // is ignored and the update result is returned. GetUserData has its own
                // SafeExecute, so a refresh failure of a mapped type does not change the outcome.
                if (result.Successful)
                {
                    await GetUserData();
                }

                return result;
            });
        }

        /// <summary>
        /// 更新当前玩家本地信息
        /// </summary>
        public async UniTask<UserResult> GetUserData()
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                var loginIndex = OneSDKAccountMgr.LoginIndex;
                var result = await UserServer.GetUserDataAsync(AppId, session, _invokeOption);
                if (result.Successful)
                {
                    // The login index read before the await decides which stored account receives
                    // the data.
                    OneSDKAccountMgr.SetUserData(loginIndex, result.Data);
                }

                return result;
            });
        }

        /// <summary>
        /// 根据角色Id，重新登录获取最新数据，以达到刷新token的目的。仅测试使用。
        /// </summary>
        public async UniTask<LoginResult> TestLogin(string roleId)
        {
            return await SafeExecute(async () =>
            {
                // A successful result is stored without an account type.
                var result = await UserServer.TestLoginAsync(AppId, roleId, _invokeOption);
                Log.Debug("TestLogin result: {@Result}", result);
                if (result.Successful)
                {
                    OneSDKAccountMgr.SetLoginResult(result.Data);
                }

                return result;
            });
        }

        /// <summary>
        /// 查询攒单列表
        /// </summary>
        public async UniTask<QueryDisplayOrderResult> QueryDisplayOrderList(int page = 0)
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                // Sends ChannelId and ServerId along with the page number, which defaults to 0.
                var result = await IAPServer.QueryDisplayOrderListAsync(AppId, session,
                    ChannelId, ServerId, page, _invokeOption);
                Log.Debug("QueryDisplayOrderList result: {@Result}", result);
                return result;
            });
        }
        
        /// <summary>
        /// 查询余额
        /// </summary>
        public async UniTask<QueryBalanceResult> QueryBalance(PayWay payWay, string extraData = null)
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                var loginIndex = OneSDKAccountMgr.LoginIndex;
                // Pay info comes from the platform SDK before the server call. Binding exceptions
                // inside the lambda are mapped only if they are one of the types SafeExecute
                // catches.
                var sdkPayInfo = await OneSDKBinding.GetSDKPayInfo(payWay);
                var result = await UserServer.QueryBalanceAsync(AppId, session, ChannelId, payWay.ToStringFast(), sdkPayInfo, extraData, _invokeOption);
                Log.Debug("QueryBalance result: {@Result}", result);
                if (result.Successful)
                {
                    // The balance is stored on the account whose login index was read at the start
                    // of the call.
                    OneSDKAccountMgr.UpdateBalance(loginIndex, result.Data);
                }

                return result;
            });
        }
        
        /// <summary>
        /// 解密WX小游戏数据
        /// </summary>
        public async UniTask<ApiStringResult> DecryptWXMiniData(string encryptedData, string iv)
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                // encryptedData and iv are sent unchanged with the current session. The decrypted
                // text comes back in the result.
                var result = await UserServer.DecryptWXMiniDataAsync(AppId, session, encryptedData, iv, _invokeOption);
                Log.Debug("DecryptWXMiniData result: {@Result}", result);
                return result;
            });
        }
        
        /// <summary>
        /// 获取微信小游戏OpenId
        /// </summary>
        public async UniTask<ApiStringResult> GetWechatMiniOpenId()
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                // Reads the OpenId for the current session from the server. Nothing is cached
                // locally.
                var result = await UserServer.GetWechatMiniOpenIdAsync(AppId, session, _invokeOption);
                Log.Debug("GetWechatMiniOpenId result: {@Result}", result);
                return result;
            });
        }

        /// <summary>
        /// 微信小游戏文本审核
        /// </summary>
        public async UniTask<ApiStringResult> WechatContentReview(
            string roleId, 
            string content,
            int scene, 
            string title,
            string nickName,
            string signature)
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                // All review arguments are passed unchanged in the order the server method takes
                // them.
                var result = await UserServer.WechatContentReviewAsync(
                    AppId, 
                    roleId,
                    content, 
                    scene, 
                    title,
                    nickName,
                    signature,
                    _invokeOption);
                Log.Debug("WechatContentReview result: {@Result}", result);
                return result;
            });
        }
        
        /// <summary>
        /// 设置realNameId
        /// </summary>
        public async UniTask<ApiResult> SetRealNameId(int realNameId)
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                // Sends realNameId with the current session and returns the server's reply without
                // local changes.
                var result = await UserServer.SetRealNameIdAsync(AppId, session, realNameId, _invokeOption);
                Log.Debug("SetRealNameId result: {@Result}", result);
                return result;
            });
        }
        
        /// <summary>
        /// 删除角色
        /// </summary>
        public async UniTask<ApiResult> DeleteRoleData(string roleId)
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                // Sends the role id with the current session. No local role data is changed here.
                var result = await UserServer.DeleteRoleDataAsync(AppId, session, roleId, _invokeOption);
                Log.Debug("DeleteRoleData result: {@Result}", result);
                return result;
            });
        }
        
        /// <summary>
        /// 取消删除角色
        /// </summary>
        public async UniTask<ApiResult> CancelDeleteRoleData(string roleId)
        {
            return await SafeExecute(async () =>
            {
                var session = OneSDKAccountMgr.Session;
                // Mirror of DeleteRoleData that sends the cancel request for the same role id.
                var result = await UserServer.CancelDeleteRoleDataAsync(AppId, session, roleId, _invokeOption);
                Log.Debug("CancelDeleteRoleData result: {@Result}", result);
                return result;
            });
        }

        private static UnityWebRequestRpcClient GetWebApiClient(string serverAddress, string packageName, string appId, string appKey)
        {
            Log.Information("OneSDK server address: {ServerAddress}", serverAddress);
            // OnRequest runs for each outgoing request and signs it. The body is read back from
            // the upload handler, and the sign header covers appId, that body, timestamp and
            // nonce, so a body changed after this hook would no longer match its sign.
            return new UnityWebRequestRpcClient(serverAddress)
            {
                OnRequest = (request) =>
                {
                    var body = string.Empty;
                    if (request.uploadHandler != null)
                    {
                        body = Encoding.UTF8.GetString(request.uploadHandler.data);
                    }

                    // Unity returns these placeholder strings when the value is unavailable. The
                    // matching headers are left out in that case.
                    if (SystemInfo.deviceUniqueIdentifier != "n/a")
                    {
                        request.SetRequestHeader("deviceId", SystemInfo.deviceUniqueIdentifier);
                    }
                    if (SystemInfo.deviceName != "<unknown>" && SystemInfo.deviceName != "n/a")
                    {
                        // Base64 of the UTF-8 name keeps non-ASCII device names valid as an HTTP
                        // header value.
                        request.SetRequestHeader("deviceName",
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(SystemInfo.deviceName)));
                    }

                    if (!string.IsNullOrWhiteSpace(packageName))
                    {
                        request.SetRequestHeader("packageName", packageName);
                    }

                    Log.Verbose("Request body: {Body}", body);
                    request.SetRequestHeader("appId", appId);
                    // Milliseconds since the Unix epoch. Together with the nonce, each request
                    // gets a distinct sign even when the body repeats.
                    var timestamp = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                    request.SetRequestHeader("timestamp", timestamp.ToString());
                    // Format "N" gives 32 hex digits without hyphens.
                    var nonce =  Guid.NewGuid().ToString("N");
                    request.SetRequestHeader("nonce", nonce);
                    var sign = GetSign(body, appId, timestamp, nonce, appKey);
                    request.SetRequestHeader("sign", sign);
                }
            };
        }

        private static string GetSign(string body, string appId, long timestamp, string nonce,string appKey)
        {
            // Two hash rounds. First the concatenation appId + body + timestamp + nonce is hashed,
            // then that hash string followed by appKey is hashed again. Example: appId "a", body
            // "{}", timestamp 1000 and nonce "n" give the inner text "a{}1000n".
            var sb = new StringBuilder();
            sb.Append(appId);
            sb.Append(body);
            sb.Append(timestamp);
            sb.Append(nonce);
            var signSource = MD5.GetMD5Hash(sb.ToString()) + appKey;

            var sign = MD5.GetMD5Hash(signSource);
            Log.Verbose("sb :{sb}, Sign:{Sign}", sb, sign);

            return sign;
        }
        
        /// <summary>
        /// Exact, case-sensitive match of ChannelId against the list. A null ChannelId gives false.
        /// </summary>
        public bool NeedRequestProduct => NeedRequestProductChannels.Contains(ChannelId);
        
        /// <summary>
        /// 需要进行拉起SDK前置请求产品信息的渠道
        /// </summary>
        private static readonly List<string> NeedRequestProductChannels = new()
        {
            "huawei",
            "harmony",
            "honor",
            "AppStore_Dravinix_China",
            "AppStore_Dravinix_Global",
            "GooglePlay_Dravinix",
            "GooglePlay_Dravinix_New",
            "GooglePlay_EllaVex",
            "rustore",
            "samsung",
        };
        
        /// <summary>
        /// 支持查询未完成订单的支付方式
        /// </summary>
        private static readonly List<PayWay> SupportedQueryUncompletedOrderPayWays = new()
        {
            PayWay.WechatPayV2,
            PayWay.Google,
            PayWay.RuStore,
            PayWay.Huawei,
            PayWay.Honor,
            PayWay.Selvabex,
            PayWay.RuStore,
            PayWay.Samsung,
            PayWay.ApplePay,
            PayWay.Selvabex,
            PayWay.HuaweiHarmony
        };
        
        /// <summary>
        /// 目前都是有发起order前获取产品信息的渠道
        /// </summary>
        private static readonly List<PayWay> SupportedRequestProductPayWays = new()
        {
            PayWay.Google,
            PayWay.RuStore,
            PayWay.Huawei,
            PayWay.Honor,
            PayWay.RuStore,
            PayWay.Samsung,
            PayWay.ApplePay,
            PayWay.HuaweiHarmony
        };

        /// <summary>
        /// Maps channel id strings to pay ways, and several channels can share one. Both Apple
        /// channels map to ApplePay. GooglePlay, GooglePlayInternal and TapTap map to Google.
        /// </summary>
        private static readonly Dictionary<string, PayWay> ChannelPayWayMap = new ()
        {
            { ChannelIdType.Baidu.ToStringFast(), PayWay.Baidu },
            { ChannelIdType.Lenovo.ToStringFast(), PayWay.Lenovo },
            { ChannelIdType.Huawei.ToStringFast(), PayWay.Huawei },
            { ChannelIdType.Harmony.ToStringFast(), PayWay.HuaweiHarmony },
            { ChannelIdType.Honor.ToStringFast(), PayWay.Honor },
            { ChannelIdType.Xiaomi.ToStringFast(), PayWay.Mi },
            { ChannelIdType.Oppo.ToStringFast(), PayWay.Oppo },
            { ChannelIdType.Selvabex.ToStringFast(), PayWay.Selvabex },
            { ChannelIdType.Qihoo360.ToStringFast(), PayWay.Qihoo },
            { ChannelIdType.TencentYYB.ToStringFast(), PayWay.YYB },
            { ChannelIdType.RuStore.ToStringFast(), PayWay.RuStore },
            { ChannelIdType.Samsung.ToStringFast(), PayWay.Samsung },
            { ChannelIdType.ApplePayTest.ToStringFast(), PayWay.ApplePay },
            { ChannelIdType.ApplePay.ToStringFast(), PayWay.ApplePay },
            { ChannelIdType.GooglePlayInternal.ToStringFast(), PayWay.Google },
            { ChannelIdType.GooglePlay.ToStringFast(), PayWay.Google },
            { ChannelIdType.TapTap.ToStringFast(), PayWay.Google },
            // 小游戏渠道
            { ChannelIdType.WechatMiniGame.ToStringFast(), PayWay.WechatMiniPay },
        };

        public PayWay GetPayWay()
        {
            // Example: a ChannelId equal to TapTap's string gives Google. A null or unmapped id
            // gives TestPay.
            return ChannelId == null ? PayWay.TestPay : ChannelPayWayMap.GetValueOrDefault(ChannelId, PayWay.TestPay);
        }

        public static bool IsAccountTypeSupport(AccountType accountType)
        {
            // Official and Guest need no platform SDK. In the editor every other type is reported
            // unsupported; elsewhere OneSDKBinding decides.
            if (accountType is AccountType.Official or AccountType.Guest)
            {
                return true;
            }

            if (Application.isEditor) return false;

            return OneSDKBinding.IsAccountTypeSupport(accountType);
        }

        public static bool IsPayWaySupport(PayWay payWay)
        {
            // TestPay is always supported. Every other pay way is decided by OneSDKBinding.
            if (payWay == PayWay.TestPay)
            {
                return true;
            }

            return OneSDKBinding.IsPayWaySupport(payWay);
        }

        /// <summary>
        /// 支持查询未完成订单的支付方式
        /// </summary>
        public bool SupportQueryUncompletedOrder
        {
            get
            {
                // Follows ChannelId through GetPayWay. TestPay is not in the list, so an unset or
                // unmapped channel gives false.
                var payWay = GetPayWay();
                return SupportedQueryUncompletedOrderPayWays.Contains(payWay);
            }
        }

        /// <summary>
        /// File under persistentDataPath holding the pending orders as indented JSON. SDKPay and
        /// SDKConsumeOrder rewrite it whole on each change.
        /// </summary>
        public static string UncompletedOrderNoFilePath =>
            Path.Combine(Application.persistentDataPath, UncompletedOrderNoFileName);

        private const string UncompletedOrderNoFileName = "uncompletedOrderNos.json";

        /// <summary>
        /// Orders that were paid but not yet consumed. Because this is a HashSet, a repeated Add
        /// returns false and the file is not rewritten.
        /// </summary>
        private readonly HashSet<UncompletedOrderInfo> _uncompletedOrders = new();

        public void InitSDK(string channelId, Dictionary<string, string> sdkInitParam = null)
        {
            // Must run before logins and pay-way queries, because they read ChannelId.
            // sdkInitParam is handed to OneSDKBinding unchanged and may be null.
            ChannelId = channelId;
            OneSDKBinding.Init(sdkInitParam);
        }

        public async UniTask<LoginResult> ThirdPartSDKLogin(Dictionary<string, string> sdkLoginParam,
            AccountType accountType, Dictionary<string, string> extraData = null, CancellationTokenSource cancellationTokenSource = null)
        {
            Log.Debug("ThirdPartSDKLogin Start, sdkLoginParam: {@Param}, accountType: {AccountType}", sdkLoginParam,
                accountType);

            FillExtraData(ref extraData);
            // The platform SDK login runs first. Its Data becomes either a one-key token or the
            // sdkData entry sent to the server.
            var sdkResult = await OneSDKBinding.Login(sdkLoginParam, accountType, cancellationTokenSource);
            
            Log.Debug("ThirdPartSDKLogin SDKData :{@Result} ", sdkResult);

            if (sdkResult.Success)
            {
                if (accountType == AccountType.AuthNumber)
                {
                    // Data must be a JObject with a token field. Any other shape makes the as-cast
                    // null and the indexer throw.
                    var token = (string)(sdkResult.Data as JObject)["token"];
                    var result = await LoginWithOneKeyToken(token, extraData);
                    Log.Debug("OneKeyLogin result: {@Result}", result);
                    return result;
                }
                else
                {
                    // Add throws ArgumentException on an existing key. extraData must not already
                    // hold sdkData, and sdkLoginParam keys must not repeat keys already in
                    // extraData.
                    extraData.Add("sdkData", JsonConvert.SerializeObject(sdkResult.Data));
                    //将SDKLogin时回传的参数也放入extraData中回传，以便游戏或渠道使用
                    if (sdkLoginParam != null)
                    {
                        foreach (var pair in sdkLoginParam)
                        {
                            extraData.Add(pair.Key, pair.Value);
                        }
                    }

                    var result = await ThirdPartLoginAsync(AppId, ChannelId, accountType, extraData);
                    Log.Debug("ThirdPartLogin result: {@Result}", result);

                    return result;
                }
            }
            // On SDK failure the result carries the SDK code and the text of Data. Data must be
            // non-null here, or ToString throws.
            return new LoginResult(sdkResult.Code, sdkResult.Data.ToString());
        }
       
        public async UniTask<SDKRequestProductResult> RequestProduct(Dictionary<string, string> sdkParam, PayWay payWay)
        {
            // A successful result whose Data is not a JArray gives an empty product list, not an
            // error. Each array element must be a JObject.
            var sdkResult = await OneSDKBinding.RequestProduct(sdkParam, payWay);
            if (sdkResult.Success)
            {
                var productInfos = new List<ProductInfo>();
                if (sdkResult.Data is JArray productArray)
                {
                    foreach (var item in productArray)
                    {
                        var info = ((JObject)item).ToObject<ProductInfo>();
                        productInfos.Add(info);
                    }
                }

                return new SDKRequestProductResult(productInfos);
            }

            return new SDKRequestProductResult(sdkResult.Code, sdkResult.Data.ToString());
        }

        public async UniTask<SDKPayResult> SDKPay(Dictionary<string, string> sdkParam, PayWay payWay)
        {
            // On success the SDK payload is serialized once and used both for the pending record
            // and for the returned result.
            var sdkResult = await OneSDKBinding.Pay(sdkParam, payWay);
            if (sdkResult.Success)
            {
                var json = JsonConvert.SerializeObject(sdkResult.Data);
                // The file is written before the result is returned, so the record is on disk even
                // if verification never runs.
                if (_uncompletedOrders.Add(new UncompletedOrderInfo(sdkParam, json)))
                {
                    File.WriteAllText(UncompletedOrderNoFilePath, JsonConvert.SerializeObject(_uncompletedOrders, Formatting.Indented));
                }
                
                return new SDKPayResult(json);
            }

            return new SDKPayResult(sdkResult.Code, sdkResult.Data.ToString());
        }

        public async UniTask<VerifySDKPayDataResult> VerifySDKPayData(PayWay payWay, string sdkPayResult, string orderNo, string roleId)
        {
            // Routed by pay way through GetIapServer. Not wrapped in SafeExecute, so network
            // failures throw to the caller. Each parameter set in the reply is consumed in turn,
            // one awaited before the next.
            var verifyResult =
                await GetIapServer(payWay).VerifySDKPayDataWithRoleIdAsync(AppId, ChannelId, payWay.ToString(), sdkPayResult, orderNo, roleId, _invokeOption);
            if (verifyResult.Successful)
            {
                foreach (var sdkParam in verifyResult.Data)
                {
                    await SDKConsumeOrder(sdkParam, payWay);
                }
            }

            return verifyResult;
        }

        private IapServer GetIapServer(PayWay payWay)
        {
            // Google verification goes to FallbackHost when both hosts are registered.
            // _userServers.Count is tested because both dictionaries get the same keys in Start.
            if (payWay == PayWay.Google && _userServers.Count > 1)
            {
                return _iapServers.First(kv => kv.Key.Equals(FallbackHost)).Value;
            }
            return _iapServers[IpHost];
        }

        private async UniTask SDKConsumeOrder(Dictionary<string, string> sdkParam, PayWay payWay)
        {
            // Steps run in this order: remove the order from the pending set and file, consume
            // through the platform SDK, then consume on the server. The server consume runs only
            // if notifyUrl and jsonContent exist, delivery succeeds and a purchase token is
            // present. A missing orderNo skips only the first step.
            if (sdkParam.TryGetValue("orderNo", out var orderNo) && _uncompletedOrders.Remove(new UncompletedOrderInfo(orderNo)))
            {
                File.WriteAllText(UncompletedOrderNoFilePath, JsonConvert.SerializeObject(_uncompletedOrders, Formatting.Indented));
            }
            
            await OneSDKBinding.ConsumeOrder(sdkParam, payWay);

            if (sdkParam.TryGetValue("notifyUrl", out var notifyUrl)
                && sdkParam.TryGetValue("jsonContent", out var content)
                && (await Delivery(notifyUrl, content)).Successful
                && sdkParam.TryGetValue("orderPurchaseToken", out var purchaseToken))
            {
                // This server consume always uses the IpHost client, whatever payWay is.
                await IAPServer.ConsumeOrderAsync(AppId, purchaseToken, _invokeOption);
            }
        }

        public async UniTask<ApiResult> YYBCancelPay(string purchaseToken)
        {
            return await SafeExecute(async () =>
            {
                // Reads YYB pay info from the platform SDK, then asks the server to cancel the
                // purchase identified by the token.
                var sdkPayInfo = await OneSDKBinding.GetSDKPayInfo(PayWay.YYB);
                var result =
                    await IAPServer.YYBCancelPayAsync(AppId, purchaseToken, sdkPayInfo, _invokeOption);
                Log.Debug("YYBCancelPay result: {@Result}", result);
                return result;
            });
        }
        
        private async UniTask<LoginResult> ThirdPartLoginAsync(string appId, string channel, AccountType accountType,
            Dictionary<string, string> extraData)
        {
            return await SafeExecute(async () =>
            {
                // The server is chosen by account type. On success the login is stored together
                // with that type.
                var result = await GetUserServer(accountType).ThirdPartLoginAsync(appId, channel, accountType.ToStringFast(), JsonConvert.SerializeObject(extraData), _invokeOption);
                if (result.Successful)
                {
                    OneSDKAccountMgr.SetLoginResult(result.Data, accountType);
                }

                return result;
            });
        }

        private UserServer GetUserServer(AccountType accountType)
        {
            // Facebook and Google logins go to FallbackHost when both hosts are registered. All
            // other types, and all types when only one host exists, use IpHost.
            if (accountType == AccountType.Facebook || accountType == AccountType.Google)
            {
                if (_userServers.Count > 1)
                {
                    return _userServers.First(kv => kv.Key.Equals(FallbackHost)).Value;
                }
            }
            return _userServers[IpHost];
        }

        private async UniTask<LoginResult> LoginWithSessionAsync(string appId, string sessionToken, AccountType? accountType,
            Dictionary<string, string> extraData)
        {
            return await SafeExecute(async () =>
            {
                var result = await UserServer.LoginWithSessionAsync(appId, sessionToken, JsonConvert.SerializeObject(extraData), _invokeOption);
                if (result.Successful)
                {
                    OneSDKAccountMgr.SetLoginResult(result.Data, accountType);
                }
                else
                {
                    // Only code -399991 clears the saved login credential. Every other failure
                    // keeps it.
                    if (result.Code == -399991)
                    {
                        OneSDKAccountMgr.ClearSavedLoginCredential();
                    }
                }

                return result;
            });
        }
        
        private async UniTask<LoginResult> LoginWithOneKeyTokenAsync(string appId, string token,
            Dictionary<string, string> extraData)
        {
            return await SafeExecute(async () =>
            {
                // A successful one-key login is stored as an Official account.
                var result = await UserServer.LoginWithOneKeyTokenAsync(appId, token, JsonConvert.SerializeObject(extraData), _invokeOption);
                if (result.Successful)
                {
                    OneSDKAccountMgr.SetLoginResult(result.Data, AccountType.Official);
                }

                return result;
            });
        }

        private async UniTask<LoginResult> LoginWithUserNameAndPassAsync(string appId, string userName, string password, Dictionary<string, string> extraData)
        {
            return await SafeExecute(async () =>
            {
                // Encryption runs inside the lambda. A CryptographicException is not among the
                // types SafeExecute maps, so it propagates to the caller.
                password = EncryptData(password);
                var result =
                    await UserServer.LoginWithUserNameAndPassAsync(appId, userName, password, JsonConvert.SerializeObject(extraData), _invokeOption);
                
                if (result.Successful)
                {
                    OneSDKAccountMgr.SetLoginResult(result.Data, AccountType.Official);
                }
                return result;
            });
        }

        private async UniTask<LoginResult> LoginWithPhoneAndVerifyCodeAsync(string appId, string phone, string smsCode,Dictionary<string,string> extraData)
        {
            return await SafeExecute(async () =>
            {
                // The SMS code is sent as given. On success the login is stored as Official.
                var result =
                    await UserServer.LoginWithPhoneAndVerifyCodeAsync(appId, phone, smsCode, JsonConvert.SerializeObject(extraData), _invokeOption);
                if (result.Successful)
                {
                    OneSDKAccountMgr.SetLoginResult(result.Data, AccountType.Official);
                }

                return result;
            });
        }
        
        private async UniTask<LoginResult> LoginWithEmailAndVerifyCodeAsync(string appId, string email, string smsCode,Dictionary<string,string> extraData)
        {
            return await SafeExecute(async () =>
            {
                // The email code is sent as given. On success the login is stored as Official.
                var result =
                    await UserServer.LoginWithEmailAndVerifyCodeAsync(appId, email, smsCode, JsonConvert.SerializeObject(extraData), _invokeOption);
                if (result.Successful)
                {
                    OneSDKAccountMgr.SetLoginResult(result.Data, AccountType.Official);
                }

                return result;
            });
        }
        
        private async UniTask<LoginResult> RegisterWithPhoneAsync(string appId, string phone, string verifyCode, string password, Dictionary<string,string> extraData)
        {
            return await SafeExecute(async () =>
            {
                // The password is encrypted before sending. The registration result is returned
                // without being stored.
                password = EncryptData(password);
                return await UserServer.RegisterWithPhoneAsync(appId, phone, verifyCode, password, JsonConvert.SerializeObject(extraData), _invokeOption);
            });
        }
        
        private async UniTask<LoginResult> RegisterWithEmailAsync(string appId, string email, string verifyCode, string password, Dictionary<string,string> extraData)
        {
            return await SafeExecute(async () =>
            {
                // Same steps as RegisterWithPhoneAsync, for email: the password is encrypted and
                // the result is not stored.
                password = EncryptData(password);
                return await UserServer.RegisterWithEmailAsync(appId, email, verifyCode, password, JsonConvert.SerializeObject(extraData), _invokeOption);
            });
        }

        private static async UniTask<TResult> SafeExecute<TResult>(Func<UniTask<TResult>> func) where TResult : ApiResult
        {
            // Turns known network exceptions into a TResult built through a (code, message)
            // constructor. Every TResult used here must have one, or Activator throws
            // MissingMethodException. Exceptions of any other type, such as KeyNotFoundException
            // from an unregistered host, pass through.
            try
            {
                if (func == null)
                {
                    throw new ArgumentNullException(nameof(func));
                }
            
                return await func();
            }
            catch (UnityWebRequestException e)
            {
                Log.Debug(e, "UnityWebRequestException caught in SafeExecute");
                // UnityWebRequestException is split by Result: ConnectionError gives
                // CanNotConnectToServer, ProtocolError gives ServerError, DataProcessingError
                // gives DataProcessingError, and any other result gives UnityWebRequestError.
                if (e.Result == UnityWebRequest.Result.ConnectionError)
                {
                    return (TResult) Activator.CreateInstance(typeof(TResult),
                        OneSDKErrorCode.CanNotConnectToServer, e.Message);
                }

                if (e.Result == UnityWebRequest.Result.ProtocolError)
                {
                    return (TResult) Activator.CreateInstance(typeof(TResult), OneSDKErrorCode.ServerError,
                        e.Message);
                }

                if (e.Result == UnityWebRequest.Result.DataProcessingError)
                {
                    return (TResult) Activator.CreateInstance(typeof(TResult),
                        OneSDKErrorCode.DataProcessingError, e.Message);
                }
                
                return (TResult) Activator.CreateInstance(typeof(TResult), OneSDKErrorCode.UnityWebRequestError,
                    e.Message);
            }
            catch (global::System.Net.Sockets.SocketException e)
            {
                // Socket failures map to the same CanNotConnectToServer code as a Unity connection
                // error.
                Log.Debug(e, "SocketException caught in SafeExecute");
                return (TResult) Activator.CreateInstance(typeof(TResult),
                    OneSDKErrorCode.CanNotConnectToServer, e.Message);
            }
            catch (RpcException e)
            {
                Log.Debug(e, "RpcException caught in SafeExecute");
                return (TResult) Activator.CreateInstance(typeof(TResult),
                    OneSDKErrorCode.RpcException, e.Message);
            }
            catch (Exception e) when (e is TimeoutException or OperationCanceledException)
            {
                // Timeouts and cancellations share one code, so a cancelled request looks the same
                // as one that ran out of time.
                Log.Debug(e, "TimeoutException or OperationCanceledException caught in SafeExecute");
                return (TResult) Activator.CreateInstance(typeof(TResult), OneSDKErrorCode.Timeout,
                    e.Message);
            }
        }

        private static async UniTask<string> SafeExecute(Func<UniTask<string>> func, string defaultValue = null)
        {
            // Catches every exception, logs a warning and returns defaultValue, which is null
            // unless given. A caller cannot tell a failed call from a server answer equal to the
            // default.
            try
            {
                if (func == null)
                {
                    throw new ArgumentNullException(nameof(func));
                }
            
                return await func();
            }
            catch (Exception e)
            {
                Log.Warning(e, "执行方法时发生异常");
                return defaultValue;
            }
        }
    }
}
