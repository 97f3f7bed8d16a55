/*
 * Keeps the logged-in account's profile, session, roles, coupons and balance in static properties,
 * and persists a login credential as JSON in DravinixPlayerPrefs. SetLoginResult fills the state,
 * saves the credential and then increments the login index. Logout clears the state and resets the
 * index to zero. Each update method takes a login index and applies its change only when that
 * index equals the current one. So a caller that captures LoginIndex before an asynchronous
 * request and passes it back has its result ignored once the user has logged out or in again.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace Dravinix.OneSDK
{
    public static class OneSDKAccountMgr
    {
        /// <summary>
        /// Zero means logged out. The value is incremented on each login and reset by Logout. For
        /// example, two logins without a logout give 2, so an update tagged with 1 is then ignored.
        /// </summary>
        private static int _loginIndex;

        /// <summary>
        /// 登录索引，每次登录自增，退出后清零
        /// 默认为 0，表示未登录；大于0表示已登录
        /// </summary>
        public static int LoginIndex => _loginIndex;
        
        /// <summary>
        /// 昵称
        /// </summary>
        public static string NickName { get; private set; }

        /// <summary>
        /// 头像
        /// </summary>
        public static string Avatar { get; private set; }
        
        /// <summary>
        /// 绑定的手机号码
        /// </summary>
        public static string MobilePhoneNumber { get; private set; }
        
        public static string Email { get; private set; }
        
        public static bool RealNameVerified { get; private set; }

        /// <summary>
        /// session
        /// </summary>
        public static string Session { get; private set; }

        /// <summary>
        /// 用户当前角色id
        /// </summary>
        public static string RoleId { get; private set; }

        /// <summary>
        /// 用户角色列表 
        /// </summary>
        public static List<RoleInfo> RoleInfos { get; private set; }
        
        /// <summary>
        /// 上次修改密码的时间
        /// </summary>
        public static long PasswordUpdateTime { get; private set; }
        
        /// <summary>
        /// 近期登录设备
        /// </summary>
        public static List<LoginDeviceInfo> LoginDeviceInfos { get; private set; }
        
        /// <summary>
        /// 优惠券
        /// </summary>
        public static List<CouponInfo> Coupons { get; private set; }
        
        /// <summary>
        /// 账户的余额
        /// </summary>
        public static BalanceData AccountBalance { get; private set; }
        
        /// <summary>
        /// 优惠券活动
        /// </summary>
        public static CouponActivityData CouponActivityData { get; private set; }
        
        /// <summary>
        /// 是否已登录
        /// </summary>
        public static bool IsLogin => _loginIndex > 0;
        
        /// <summary>
        /// 是否是经过实名认证的账号
        /// </summary>
        public static bool IsAuthenticatedAccount { get; private set; }
        
        public static AccountType? LoginAccountType { get; private set; }
        
        /// <summary>
        /// 额外数据
        /// </summary>
        public static Dictionary<string, string> ExtraData { get; set; }

        /// <summary>
        /// Copies every field of loginData into static state, then saves the credential, and only
        /// then increments the login index. As a result, IsLogin turns true only after the state
        /// and credential are in place. loginData must not be null, because it is dereferenced at
        /// once. A null accountType is stored as it is.
        /// </summary>
        public static void SetLoginResult(LoginData loginData, AccountType? accountType = null)
        {
            Serilog.Log.Debug("SetLoginResult: RoleId:{RoleId}, AccountType:{AccountType}", loginData.RoleId, accountType);
            
            NickName = loginData.NickName;
            Avatar = loginData.Avatar;
            MobilePhoneNumber = loginData.MobilePhoneNumber;
            Email = loginData.Email;
            RealNameVerified = loginData.RealNameVerified;
            RoleId = loginData.RoleId;
            RoleInfos = loginData.RoleInfos;
            PasswordUpdateTime = loginData.PasswordUpdateTime;
            LoginDeviceInfos = loginData.LoginDeviceInfos;
            Coupons = loginData.Coupons;
            AccountBalance = loginData.AccountBalance;
            CouponActivityData = loginData.CouponActivityData;

            Session = loginData.SessionToken;
            IsAuthenticatedAccount = loginData.IsAuthenticatedAccount;
            LoginAccountType = accountType;
            ExtraData = loginData.ExtraData;
            
            // Runs before the index increment, so an exception while persisting leaves LoginIndex
            // unchanged. The id passed is ThirdPartyAccountId, and the token is kept on disk only
            // if SaveSessionToken is true.
            SavedLoginCredential(loginData.ThirdPartAccountId, accountType, loginData.SessionToken, loginData.SaveSessionToken);
            
            System.Threading.Interlocked.Increment(ref _loginIndex);
        }
        
        /// <summary>
        /// Refreshes profile, devices, coupons and balance, but only for the login that asked.
        /// RoleId, RoleInfos and Session are left alone. For example, if LoginIndex is 3 and the
        /// call passes 2, nothing changes.
        /// </summary>
        public static void SetUserData(int loginIndex, UserData userData)
        {
            if (LoginIndex == loginIndex)
            {
                NickName = userData.NickName;
                Avatar = userData.Avatar;
                MobilePhoneNumber = userData.MobilePhoneNumber;
                Email = userData.Email;
                RealNameVerified = userData.RealNameVerified;
                PasswordUpdateTime = userData.PasswordUpdateTime;
                LoginDeviceInfos = userData.LoginDeviceInfos;
                Coupons = userData.Coupons;
                AccountBalance = userData.AccountBalance;
            }
        }

        public static void SetRoleId(int loginIndex, string roleId)
        {
            if (LoginIndex == loginIndex)
            {
                RoleId = roleId;
            }
        }


        internal static void SetNickName(int loginIndex, string nickName)
        {
            if (LoginIndex == loginIndex)
            {
                NickName = nickName;
            }
        }

        internal static void SetMobilePhoneNumber(int loginIndex, string mobilePhoneNumber)
        {
            if (LoginIndex == loginIndex)
            {
                MobilePhoneNumber = mobilePhoneNumber;
            }
        }

        internal static void SetEmail(int loginIndex, string email)
        {
            if (LoginIndex == loginIndex)
            {
                Email = email;
            }
        }

        internal static void UpdatePasswordUpdateTime(int loginIndex, long passwordUpdateTime)
        {
            if (LoginIndex == loginIndex)
            {
                PasswordUpdateTime = passwordUpdateTime;
            }
        }
        
        /// <summary>
        /// Replaces the in-memory session. When a saved credential exists, its SessionToken is
        /// overwritten with the new session and persisted at once; with no saved credential, only
        /// memory changes.
        /// </summary>
        internal static void UpdateSession(int loginIndex, string session)
        {
            if (LoginIndex == loginIndex)
            {
                Session = session;
                var loginCredential = GetSavedLoginCredential();
                if (loginCredential != null)
                {
                    loginCredential.SessionToken = session;
                    DravinixPlayerPrefs.SetString(LoginCredentialKey, Newtonsoft.Json.JsonConvert.SerializeObject(loginCredential));
                    DravinixPlayerPrefs.Save();
                }
            }
        }
        
        /// <summary>
        /// This only sets the flag to true; it returns to false only through Logout or through a
        /// later SetLoginResult or SetUserData.
        /// </summary>
        internal static void SetRealNameVerified(int loginIndex)
        {
            if (LoginIndex == loginIndex)
            {
                RealNameVerified = true;
            }
        }

        /// <summary>
        /// Clears profile and session fields. For a saved credential whose type is not Guest,
        /// Official or Unknown, it also starts a third-party logout. It optionally deletes the
        /// saved credential, and last resets the login index to 0 so that pending results tagged
        /// with the old index are dropped.
        /// </summary>
        public static void Logout(bool clearSavedSession = true)
        {
            NickName = null;
            MobilePhoneNumber = null;
            Email = null;
            RealNameVerified = false;
            Session = null;
            RoleId = null;
            PasswordUpdateTime = 0;
            LoginDeviceInfos = null;
            Coupons = null;
            AccountBalance = null;
            
            // The credential is read before it may be deleted below, so the third-party logout
            // still learns the account type.
            var loginCredential = GetSavedLoginCredential();
            if (loginCredential != null && loginCredential.AccountType.HasValue)
            {
                var accountType = loginCredential.AccountType.Value;
                if (accountType != Dravinix.OneSDK.AccountType.Guest
                && accountType != Dravinix.OneSDK.AccountType.Official
                && accountType != Dravinix.OneSDK.AccountType.Unknown)
                {
                    // Forget starts the UniTask without awaiting it, so Logout returns before the
                    // third-party logout finishes, and errors from that task are not observed
                    // here.
                    OneSDKBinding.Logout(null, accountType).Forget();
                }
            }
            
            // With clearSavedSession false, the credential stays stored, and
            // GetSavedLoginCredential still returns it after logout.
            if (clearSavedSession)
            {
                ClearSavedLoginCredential();
            }
            
            System.Threading.Interlocked.Exchange(ref _loginIndex, 0);
        }
        
        
        
        /// <summary>
        /// Single prefs key under which the whole credential is stored as one JSON string.
        /// </summary>
        private const string LoginCredentialKey = "OneSDK_LoginCredential";
        
        /// <summary>
        /// Reuses the saved credential only when its account type equals the new one, so an
        /// AccountId saved for that type survives a login that brings no id. For example, a saved
        /// Guest credential with id "a", followed by a Guest login with an empty id, keeps "a". A
        /// different type starts a fresh record with AccountId null.
        /// </summary>
        private static void SavedLoginCredential(string accountId, AccountType? accountType, string session, bool saveSessionToken)
        {
            var loginCredential = GetSavedLoginCredential();
            // Nullable comparison treats null as equal to null, so two logins that both lack an
            // account type also reuse the record.
            if (loginCredential == null || loginCredential.AccountType != accountType)
            {
                loginCredential = new LoginCredential(accountType);
            }
            
            loginCredential.SessionToken = session;
            if (!string.IsNullOrEmpty(accountId))
            {
                loginCredential.AccountId = accountId;
            }

            // The token is set first and cleared afterwards. With saveSessionToken false, the
            // stored record keeps the type and id but has a null SessionToken.
            if (!saveSessionToken)
            {
                loginCredential.SessionToken = null;
            }
            
            DravinixPlayerPrefs.SetString(LoginCredentialKey, Newtonsoft.Json.JsonConvert.SerializeObject(loginCredential));
            DravinixPlayerPrefs.Save();
        }
        
        /// <summary>
        /// Returns null when nothing is stored, when the stored text is blank, or when it fails to
        /// parse. A parse failure is swallowed, and the unreadable value stays in storage.
        /// </summary>
        public static LoginCredential GetSavedLoginCredential()
        {
            var loginCredentialString = DravinixPlayerPrefs.GetString(LoginCredentialKey, null);
            if (string.IsNullOrWhiteSpace(loginCredentialString))
                return null;

            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<LoginCredential>(loginCredentialString);
            }
            catch 
            {
                // ignore
            }

            return null;
        }
        
        public static void ClearSavedLoginCredential()
        {
            // After the key is deleted, GetSavedLoginCredential returns null until the next login
            // saves a credential again.
            DravinixPlayerPrefs.DeleteKey(LoginCredentialKey);
        }

        public static string GetAccountPhoneOrEmail()
        {
            // The phone number takes precedence over the email, and the result is null only when
            // both are null. An empty phone number is still returned, because ?? tests only for
            // null.
            return MobilePhoneNumber ?? Email;
        }
        
        public static string GetNickNameOrPhoneOrEmail()
        { 
            // The chain falls through to the first non-null value. For example, with NickName null
            // and a phone number set, it returns the phone number even if an email also exists.
            return NickName ?? MobilePhoneNumber ?? Email;
        }

        /// <summary>
        /// Sets the matching coupon's State to 1 in place, and Find changes only the first coupon
        /// with that id. An unknown id changes nothing. Coupons must be non-null here, since Find
        /// is called on it directly.
        /// </summary>
        public static void LockCoupon(int loginIndex, int couponId)
        {
            if (LoginIndex == loginIndex)
            {
                var couponInfo = Coupons.Find(c => c.Id == couponId);
                if (couponInfo != null)
                {
                    couponInfo.State = 1;
                }
            }
        }

        /// <summary>
        /// Replaces the whole coupon list reference rather than merging into the current list.
        /// </summary>
        public static void UpdateCouponInfo(int loginIndex, List<CouponInfo> couponInfos)
        {
            if (LoginIndex == loginIndex)
            {
                Coupons = couponInfos;
            }
        }

        /// <summary>
        /// Replaces the balance object wholesale, including its ExtraInfo.
        /// </summary>
        public static void UpdateBalance(int loginIndex, BalanceData balance)
        {
            if (LoginIndex == loginIndex)
            {
                AccountBalance = balance;
            }
        }

        /// <summary>
        /// Scans RoleInfos with == for a matching server id, and returns false when the list is
        /// null or empty. Unlike the setters, it is not gated by a login index.
        /// </summary>
        public static bool HasRoleInfo(string serverId)
        {
            if (RoleInfos == null || RoleInfos.Count == 0)
                return false;

            foreach (var roleInfo in RoleInfos)
            {
                if (roleInfo.ServerId == serverId)
                    return true;
            }

            return false;
        }
    }
}
