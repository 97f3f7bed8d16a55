/*
 * UserData holds an account's profile, balance, coupons and recent login devices. LoginData
 * extends it with login-only fields such as the session token, role data and flags.
 * OneSDKAccountMgr.SetLoginResult copies a whole LoginData into static state. SetUserData copies
 * only the shared profile fields, so role, session and ExtraData survive a profile refresh.
 */
using System.Collections.Generic;

namespace Dravinix.OneSDK
{
    public class UserData
    {
        public string NickName { get; set; }
        public string Avatar { get; set; }
        public string MobilePhoneNumber { get; set; }
        public string Email { get; set; }
        public bool RealNameVerified { get; set; }
        public long PasswordUpdateTime { get; set; }
        public BalanceData AccountBalance { get; set; }
        public List<LoginDeviceInfo> LoginDeviceInfos { get; set; }
        public List<CouponInfo> Coupons { get; set; }
        /// <summary>
        /// SetLoginResult saves this value as the credential's AccountId. A null or empty value
        /// keeps any id already saved for the same account type.
        /// </summary>
        public string ThirdPartAccountId { get; set; }
    }

    public class LoginData : UserData
    {
        /// <summary>
        /// 角色ID
        /// </summary>
        public string RoleId { get; set; }
        /// <summary>
        /// 防沉迷查询结果
        /// </summary>
        public int RoleState { get; set; }
        /// <summary>
        /// 最近登录的角色信息列表
        /// </summary>
        public List<RoleInfo> RoleInfos { get; set; }
        public string SessionToken { get; set; }
        /// <summary>
        /// 老SDK UserToken
        /// </summary>
        public string UserToken { get; set; }
        /// <summary>
        /// 是否实名认证
        /// </summary>
        public bool IsAuthenticatedAccount { get; set; }
        /// <summary>
        /// 是否记住SessionToken
        /// </summary>
        public bool SaveSessionToken { get; set; }
        /// <summary>
        /// 拉活的优惠券活动
        /// </summary>
        public CouponActivityData CouponActivityData { get; set; }
        /// <summary>
        /// 额外数据
        /// </summary>
       public Dictionary<string, string> ExtraData { get; set; }
    }
}
