/*
 * Converts OneSDKErrorCode values to and from text through fixed lookup tables. Callers can turn a
 * code into its identifier, a mostly Chinese display text or a description, parse an identifier
 * back into a code, ask whether a value or a name is known, and list every member. Each method is
 * a self-contained switch or literal array, and none of them reads the two public dictionaries, so
 * the data for each member exists in ten separate lists plus the count that GetLengthFast returns.
 * All ten lists name the members in the same order, which is why GetNamesFast()[i] is the name of
 * GetValuesFast()[i]. The to-text methods return a caller-supplied fallback or throw
 * ArgumentOutOfRangeException for a value outside their lists, while TryParse and both
 * IsDefinedFast overloads report unknown input by returning false. There is no state beyond the
 * two dictionaries, and the methods can be called in any order.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace Dravinix
{
    /// <summary>
    /// Static holder for six extension methods on OneSDKErrorCode and five plain static helpers
    /// (TryParse, the string IsDefinedFast, GetValuesFast, GetNamesFast, GetLengthFast) that are
    /// called through the class name. The two dictionaries are built once, when the type is first
    /// used; a repeated key in either initializer would make Add throw at that point, so the first
    /// access to any member would fail. Adding, renaming or removing an enum member means editing
    /// all ten lists and the literal in GetLengthFast together. A member left out of a switch falls
    /// to its discard arm, so it would be reported as unknown or would throw, and the discard arm
    /// keeps the compiler from pointing out the gap.
    /// </summary>
    public static class OneSDKErrorCodeExtensions
    {
        /// <summary>
        /// 枚举值到显示名映射
        /// 泛型版本 - 编译期类型安全，零拆箱
        /// </summary>
        public static readonly Dictionary<OneSDKErrorCode, string> DisplayNamesDictionary = new Dictionary<OneSDKErrorCode, string>
        {
            { OneSDKErrorCode.CanNotConnectToServer, "无法连接到服务器" },
            { OneSDKErrorCode.Timeout, "请求超时" },
            { OneSDKErrorCode.RpcException, "Rpc请求异常" },
            { OneSDKErrorCode.DeliveryFailed, "发货失败" },
            { OneSDKErrorCode.ServerError, "服务端错误" },
            { OneSDKErrorCode.DataProcessingError, "数据处理错误" },
            { OneSDKErrorCode.UnityWebRequestError, "UnityWebRequestError" },
            { OneSDKErrorCode.NotInit, "未初始化" },
            { OneSDKErrorCode.GetGamePlayerInfoFailed, "获取游戏玩家信息失败的错误代码" },
            { OneSDKErrorCode.SignInFailed, "登录失败" },
            { OneSDKErrorCode.SubmitExtraDataFailed, "上传角色数据错误" },
            { OneSDKErrorCode.IapNotSupport, "Iap不支持" },
            { OneSDKErrorCode.SDKAccountNotLogin, "SDK账号未登录" },
            { OneSDKErrorCode.IapEnvNotReady, "Iap环境未就绪" },
            { OneSDKErrorCode.IapUserCancel, "Iap购买取消" },
            { OneSDKErrorCode.IapFailed, "Iap购买失败" },
            { OneSDKErrorCode.IapOwned, "Iap已经拥有" },
            { OneSDKErrorCode.IapConsumeFailed, "Iap消耗失败" },
            { OneSDKErrorCode.IapWaitComplete, "Iap购买等待" },
            { OneSDKErrorCode.WXAppNotInstall, "WXAppNotInstall" },
            { OneSDKErrorCode.QQAppNotInstall, "QQAppNotInstall" },
            { OneSDKErrorCode.LaunchBillingFlowFailed, "LaunchBillingFlowFailed" },
            { OneSDKErrorCode.ConsumeOrderFailed, "ConsumeOrderFailed" },
            { OneSDKErrorCode.QueryUncompletedOrdersFailed, "QueryUncompletedOrdersFailed" },
            { OneSDKErrorCode.ProductNotExistOrNotRequest, "ProductNotExistOrNotRequest" },
            { OneSDKErrorCode.LogoutFailed, "LogoutFailed" },
            { OneSDKErrorCode.SwitchAccountFailed, "SwitchAccountFailed" },
            { OneSDKErrorCode.LoginInvalid, "LoginInvalid" },
            { OneSDKErrorCode.RequestProductError, "RequestProductError" },
            { OneSDKErrorCode.CancelTwoStepPurchaseError, "CancelTwoStepPurchaseError" },
            { OneSDKErrorCode.InvalidParameters, "InvalidParameters" },
            { OneSDKErrorCode.BillingServiceDisconnect, "BillingServiceDisconnect" },
            { OneSDKErrorCode.IapFinished, "IapFinished" },
            { OneSDKErrorCode.SignInCanceled, "登录取消" },
            { OneSDKErrorCode.SwitchLoginAccountType, "切换登录类型" },
            { OneSDKErrorCode.UserNotExist, "用户不存在" },
            { OneSDKErrorCode.UserUnRegistered, "用户已注销" },
            { OneSDKErrorCode.AccountOrPasswordIncorrect, "账号或密码错误" },
            { OneSDKErrorCode.PasswordRequirementNotMet, "密码不符合要求" },
            { OneSDKErrorCode.PhoneNotVerify, "手机号未验证" },
            { OneSDKErrorCode.EmailNotVerify, "邮箱未验证" },
            { OneSDKErrorCode.EmailAlreadyRegistered, "邮箱已注册" },
            { OneSDKErrorCode.GameNotSupport, "当前游戏不支持" },
            { OneSDKErrorCode.VerifyCodeIncorrect, "验证码错误" },
            { OneSDKErrorCode.TokenInvalid, "Token无效" },
            { OneSDKErrorCode.VerifyCodeSendFailed, "验证码发送失败" },
            { OneSDKErrorCode.UserIdIncorrect, "UserId错误" },
            { OneSDKErrorCode.ApiParameterError, "参数错误" },
            { OneSDKErrorCode.AppNotExist, "应用不存在" },
            { OneSDKErrorCode.InvalidIapSign, "Iap签名错误" },
            { OneSDKErrorCode.ChannelNotExist, "渠道不存在" },
            { OneSDKErrorCode.ThirdPartAccountNotExist, "三方账号不存在" },
            { OneSDKErrorCode.VerifySessionError, "VerifySessionError" },
            { OneSDKErrorCode.IdCardNumberIncorrect, "身份证号码错误" },
            { OneSDKErrorCode.ChineseNameIncorrect, "不是有效的姓名" },
            { OneSDKErrorCode.VerifyCodeSendTooFrequent, "验证码发送过于频繁" },
            { OneSDKErrorCode.RealNameVerified, "已经实名认证" },
            { OneSDKErrorCode.RealNameVerificationFailed, "实名认证失败" },
            { OneSDKErrorCode.PhoneNumberAlreadyInUse, "手机号已被使用" },
            { OneSDKErrorCode.EmailAlreadyInUse, "邮箱已被使用" },
            { OneSDKErrorCode.UserNameAlreadyInUse, "用户名已被使用" },
            { OneSDKErrorCode.AccountInactive, "AccountInactive" },
            { OneSDKErrorCode.AccountDifferent, "AccountDifferent" },
            { OneSDKErrorCode.PhoneBound, "手机号已绑定" },
            { OneSDKErrorCode.EmailBound, "邮箱已绑定" },
            { OneSDKErrorCode.GameAccountBanned, "游戏账号被封禁" },
            { OneSDKErrorCode.CanNotBindingWhenUserIdExist, "UserId已经存在，无法绑定" },
            { OneSDKErrorCode.UnableUnregisterNullAccount, "无法注销空账号" },
            { OneSDKErrorCode.UnableUnregisterBoundAccount, "无法注销绑定的账号" },
            { OneSDKErrorCode.AlreadyUnregistered, "已经注销" },
            { OneSDKErrorCode.GuestAccountAlreadyBoundUseOfficialAccount, "游客账号已经绑定,请使用官方账号登录" },
            { OneSDKErrorCode.CanBindingOnlyOnce, "账号只能被绑定一次" },
            { OneSDKErrorCode.BindingAccountError, "绑定账号错误" },
            { OneSDKErrorCode.PhoneNumberInvalid, "手机号格式错误" },
            { OneSDKErrorCode.EmailInvalid, "邮箱格式错误" },
            { OneSDKErrorCode.OrderNotExist, "订单不存在" },
            { OneSDKErrorCode.OrderAlreadyPaid, "订单已支付" },
            { OneSDKErrorCode.CouponNotExist, "优惠券不存在" },
            { OneSDKErrorCode.CouponAlreadyUsed, "优惠券已使用" },
            { OneSDKErrorCode.CouponExpired, "优惠券已过期" },
            { OneSDKErrorCode.CouponMinOrderAmountError, "订单金额不满足优惠券使用条件" },
            { OneSDKErrorCode.OrderNotUnPaid, "订单不处于未支付状态" },
            { OneSDKErrorCode.OrderNotPaid, "订单未支付" },
            { OneSDKErrorCode.OrderNotTestPay, "订单不是测试支付" },
            { OneSDKErrorCode.AccountBalanceNotEnough, "账户余额不足" },
            { OneSDKErrorCode.OrderNoDuplicate, "订单号重复" },
            { OneSDKErrorCode.ThirdPartSDKLoginFailed, "第三方渠道SDK登录失败" },
            { OneSDKErrorCode.SDKGetPlayerInfoFailed, "渠道获取用户信息失败" },
            { OneSDKErrorCode.SDKAccountDifferent, "SDK账号不一致" },
            { OneSDKErrorCode.SDKMethodNotSupport, "SDK方法不支持" },
            { OneSDKErrorCode.GetWechatAccessTokenError, "获取微信AccessToken错误" },
            { OneSDKErrorCode.GetWechatUserInfoError, "获取微信UserInfo错误" },
            { OneSDKErrorCode.MiVerifySessionError, "验证Session失败" },
            { OneSDKErrorCode.OppoVerifySessionError, "验证Session失败" },
            { OneSDKErrorCode.WechatUnifiedOrderError, "微信统一下单失败" },
            { OneSDKErrorCode.ProcessSDKPayResultError, "验证SDK支付结果错误" },
            { OneSDKErrorCode.AliPayVerifyFailed, "支付宝验签失败" },
            { OneSDKErrorCode.AliPayPayFailed, "支付宝支付失败" },
            { OneSDKErrorCode.HonorVerifySignError, "荣耀结果验签失败" },
            { OneSDKErrorCode.HonorPurchaseStateError, "荣耀购买状态错误" },
            { OneSDKErrorCode.HonorVerifyPurchaseTokenError, "荣耀验证购买Token错误" },
            { OneSDKErrorCode.HonorAppIdNotMatch, "荣耀AppId不匹配" },
            { OneSDKErrorCode.YYBPlatformError, "不支持的应用宝平台类型" },
            { OneSDKErrorCode.YYBVerifySessionError, "应用宝登录验证失败" },
            { OneSDKErrorCode.YYBQueryBalanceError, "应用宝查询余额失败" },
            { OneSDKErrorCode.YYBPayFailed, "应用宝消耗游戏币失败" },
            { OneSDKErrorCode.LenovoAccountNotVerified, "联想账号未激活" },
            { OneSDKErrorCode.MeizuVerifySessionError, "魅族Session校验失败" },
            { OneSDKErrorCode.MeizuGetRealNameInfoError, "魅族获取实名信息失败" },
            { OneSDKErrorCode.DownjoyCheckTokenError, "当乐Token验证失败" },
            { OneSDKErrorCode.BaiduQueryOrderError, "百度查询订单失败" },
            { OneSDKErrorCode.OneKeyLoginGetPhoneNumberFailed, "一键登录获取手机号失败" },
            { OneSDKErrorCode.CallSDKMethodTimeout, "调用SDK方法超时" },
            { OneSDKErrorCode.NickNameTooLong, "昵称长度超过限制" },
            { OneSDKErrorCode.NickNameInvalid, "昵称包含敏感词" },
            { OneSDKErrorCode.QQGetUnionIdError, "QQ获取UnionId错误" },
            { OneSDKErrorCode.PermissionDenied, "权限不够" },
            { OneSDKErrorCode.NoRealNameInfo, "无实名信息" },
            { OneSDKErrorCode.RoleIdNotNull, "已有数据不能绑定" },
            { OneSDKErrorCode.OrderNotified, "订单已发货" },
            { OneSDKErrorCode.AppleIdentityTokenInvalid, "Apple Token 无效" },
            { OneSDKErrorCode.SignError, "签名错误" },
            { OneSDKErrorCode.FunctionUnavailable, "功能不可用" },
            { OneSDKErrorCode.FunctionInMaintenance, "功能维护中" },
            { OneSDKErrorCode.TooManyRequests, "请求过于频繁，请稍后再试" },
            { OneSDKErrorCode.LoginCredentialInvalid, "登录凭据失效" },
            { OneSDKErrorCode.SmsSendLimit, "短信发送限流" },
            { OneSDKErrorCode.WXMiniLoginFailed, "微信小游戏登录失败" },
            { OneSDKErrorCode.WXMiniGetSessionFailed, "微信小程序获取session失败" },
            { OneSDKErrorCode.TimestampIncorrect, "时间戳异常,时间不准确" },
            { OneSDKErrorCode.WechatMiniPayFailed, "微信小程序支付失败" },
            { OneSDKErrorCode.NotSupportQueryBalance, "不支持查询余额" },
            { OneSDKErrorCode.VKGetPublicInfoFailed, "VK获取用户信息失败" },
            { OneSDKErrorCode.WechatPlaceOrderError, "微信下单失败" },
            { OneSDKErrorCode.UnableUnregisterAccount, "无法注销账号" },
            { OneSDKErrorCode.WXMiniSessionKeyExpired, "微信小程序SessionKey缓存过期" },
            { OneSDKErrorCode.WXMiniOpenIdNotExist, "微信小程序 OpenId 不存在" },
            { OneSDKErrorCode.WXMiniSendSubscribeMessageFailed, "微信小程序发送订阅消息失败" },
            { OneSDKErrorCode.SendEmailFailed, "发送邮件失败" },
            { OneSDKErrorCode.DbConcurrencyError, "数据库并发错误" },
            { OneSDKErrorCode.OrderAlreadyNotified, "订单已发货" },
            { OneSDKErrorCode.OrderPayWayError, "订单支付方式不正确" },
            { OneSDKErrorCode.YYBPayTypeNotSupport, "应用宝支付模式不支持" },
            { OneSDKErrorCode.YYBCancelPayFailed, "应用宝取消支付失败" },
            { OneSDKErrorCode.YYBGiveGameCoinFailed, "应用宝赠送游戏币失败" },
            { OneSDKErrorCode.DYMiniGetSessionFailed, "抖音小程序获取session失败" },
            { OneSDKErrorCode.DYMiniGetAccessTokenFailed, "抖音小程序获取AccessToken失败" },
            { OneSDKErrorCode.DYMiniQueryPayStateFailed, "抖音小程序获取查询订单状态失败" },
            { OneSDKErrorCode.DownjoyQueryOrderError, "当乐查询订单失败" },
            { OneSDKErrorCode.HonorConsumeProductError, "荣耀消耗商品失败" },
            { OneSDKErrorCode.HonorGetAppAccessTokenError, "荣耀获取AccessToken错误" },
            { OneSDKErrorCode.HuaweiVerifyTokenError, "华为验证Token失败" },
            { OneSDKErrorCode.HuaweiGetAppAccessTokenError, "华为获取AccessToken失败" },
            { OneSDKErrorCode.SelvabexVerifySessionError, "SelvabexVerifySession失败" },
            { OneSDKErrorCode.MeizuQueryOrderError, "魅族查询订单失败" },
            { OneSDKErrorCode.QihooVerifySessionError, "360验证Session失败" },
            { OneSDKErrorCode.QihooPlaceOrderError, "360下单失败" },
            { OneSDKErrorCode.BaiduVerifySessionError, "百度验证Session失败" },
            { OneSDKErrorCode.WXMiniMsgCheckFailed, "微信小程序文本内容安全识别失败" },
            { OneSDKErrorCode.WXMiniGetUserRiskRankFailed, "微信获取用户风险等级失败" },
            { OneSDKErrorCode.WXMiniUnionIdNotExist, "微信小程序 UnionId 不存在" },
            { OneSDKErrorCode.YYBPayParamMissing, "应用宝支付参数缺失" },
            { OneSDKErrorCode.WXMiniQueryOrderFailed, "微信小程序查询订单失败" },
            { OneSDKErrorCode.WXMiniParamMissing, "微信小程序参数缺失" },
            { OneSDKErrorCode.ExtraDataMissing, "额外参数缺失" },
            { OneSDKErrorCode.YYBPresentFailed, "应用宝赠送游戏币失败" },
            { OneSDKErrorCode.WechatGetCertificateError, "微信获取平台证书失败" },
            { OneSDKErrorCode.AccountInUnregisterCoolingPeriod, "账号处于注销冷静期" },
            { OneSDKErrorCode.PlatformNotSupport, "当前平台不支持" },
            { OneSDKErrorCode.DatabaseCommandTimeout, "数据库命令超时" },
            { OneSDKErrorCode.DatabaseTimeout, "数据库超时" },
            { OneSDKErrorCode.WXMiniDecryptDataFailed, "微信小程序数据解密失败" },
        };

        /// <summary>
        /// 枚举值到描述映射
        /// 泛型版本 - 编译期类型安全，零拆箱
        /// </summary>
        public static readonly Dictionary<OneSDKErrorCode, string> DisplayDescriptionsDictionary = new Dictionary<OneSDKErrorCode, string>
        {
            { OneSDKErrorCode.CanNotConnectToServer, "CanNotConnectToServer" },
            { OneSDKErrorCode.Timeout, "Timeout" },
            { OneSDKErrorCode.RpcException, "RpcException" },
            { OneSDKErrorCode.DeliveryFailed, "DeliveryFailed" },
            { OneSDKErrorCode.ServerError, "ServerError" },
            { OneSDKErrorCode.DataProcessingError, "DataProcessingError" },
            { OneSDKErrorCode.UnityWebRequestError, "UnityWebRequestError" },
            { OneSDKErrorCode.NotInit, "NotInit" },
            { OneSDKErrorCode.GetGamePlayerInfoFailed, "GetGamePlayerInfoFailed" },
            { OneSDKErrorCode.SignInFailed, "SignInFailed" },
            { OneSDKErrorCode.SubmitExtraDataFailed, "SubmitExtraDataFailed" },
            { OneSDKErrorCode.IapNotSupport, "IapNotSupport" },
            { OneSDKErrorCode.SDKAccountNotLogin, "SDKAccountNotLogin" },
            { OneSDKErrorCode.IapEnvNotReady, "IapEnvNotReady" },
            { OneSDKErrorCode.IapUserCancel, "IapUserCancel" },
            { OneSDKErrorCode.IapFailed, "IapFailed" },
            { OneSDKErrorCode.IapOwned, "IapOwned" },
            { OneSDKErrorCode.IapConsumeFailed, "IapConsumeFailed" },
            { OneSDKErrorCode.IapWaitComplete, "IapWaitComplete" },
            { OneSDKErrorCode.WXAppNotInstall, "WXAppNotInstall" },
            { OneSDKErrorCode.QQAppNotInstall, "QQAppNotInstall" },
            { OneSDKErrorCode.LaunchBillingFlowFailed, "LaunchBillingFlowFailed" },
            { OneSDKErrorCode.ConsumeOrderFailed, "ConsumeOrderFailed" },
            { OneSDKErrorCode.QueryUncompletedOrdersFailed, "QueryUncompletedOrdersFailed" },
            { OneSDKErrorCode.ProductNotExistOrNotRequest, "ProductNotExistOrNotRequest" },
            { OneSDKErrorCode.LogoutFailed, "LogoutFailed" },
            { OneSDKErrorCode.SwitchAccountFailed, "SwitchAccountFailed" },
            { OneSDKErrorCode.LoginInvalid, "LoginInvalid" },
            { OneSDKErrorCode.RequestProductError, "RequestProductError" },
            { OneSDKErrorCode.CancelTwoStepPurchaseError, "CancelTwoStepPurchaseError" },
            { OneSDKErrorCode.InvalidParameters, "InvalidParameters" },
            { OneSDKErrorCode.BillingServiceDisconnect, "BillingServiceDisconnect" },
            { OneSDKErrorCode.IapFinished, "IapFinished" },
            { OneSDKErrorCode.SignInCanceled, "SignInCanceled" },
            { OneSDKErrorCode.SwitchLoginAccountType, "SwitchLoginAccountType" },
            { OneSDKErrorCode.UserNotExist, "UserNotExist" },
            { OneSDKErrorCode.UserUnRegistered, "UserUnRegistered" },
            { OneSDKErrorCode.AccountOrPasswordIncorrect, "AccountOrPasswordIncorrect" },
            { OneSDKErrorCode.PasswordRequirementNotMet, "PasswordRequirementNotMet" },
            { OneSDKErrorCode.PhoneNotVerify, "PhoneNotVerify" },
            { OneSDKErrorCode.EmailNotVerify, "EmailNotVerify" },
            { OneSDKErrorCode.EmailAlreadyRegistered, "EmailAlreadyRegistered" },
            { OneSDKErrorCode.GameNotSupport, "GameNotSupport" },
            { OneSDKErrorCode.VerifyCodeIncorrect, "VerifyCodeIncorrect" },
            { OneSDKErrorCode.TokenInvalid, "TokenInvalid" },
            { OneSDKErrorCode.VerifyCodeSendFailed, "VerifyCodeSendFailed" },
            { OneSDKErrorCode.UserIdIncorrect, "UserIdIncorrect" },
            { OneSDKErrorCode.ApiParameterError, "ApiParameterError" },
            { OneSDKErrorCode.AppNotExist, "AppNotExist" },
            { OneSDKErrorCode.InvalidIapSign, "InvalidIapSign" },
            { OneSDKErrorCode.ChannelNotExist, "ChannelNotExist" },
            { OneSDKErrorCode.ThirdPartAccountNotExist, "ThirdPartAccountNotExist" },
            { OneSDKErrorCode.VerifySessionError, "VerifySessionError" },
            { OneSDKErrorCode.IdCardNumberIncorrect, "IdCardNumberIncorrect" },
            { OneSDKErrorCode.ChineseNameIncorrect, "ChineseNameIncorrect" },
            { OneSDKErrorCode.VerifyCodeSendTooFrequent, "VerifyCodeSendTooFrequent" },
            { OneSDKErrorCode.RealNameVerified, "RealNameVerified" },
            { OneSDKErrorCode.RealNameVerificationFailed, "RealNameVerificationFailed" },
            { OneSDKErrorCode.PhoneNumberAlreadyInUse, "PhoneNumberAlreadyInUse" },
            { OneSDKErrorCode.EmailAlreadyInUse, "EmailAlreadyInUse" },
            { OneSDKErrorCode.UserNameAlreadyInUse, "UserNameAlreadyInUse" },
            { OneSDKErrorCode.AccountInactive, "AccountInactive" },
            { OneSDKErrorCode.AccountDifferent, "AccountDifferent" },
            { OneSDKErrorCode.PhoneBound, "PhoneBound" },
            { OneSDKErrorCode.EmailBound, "EmailBound" },
            { OneSDKErrorCode.GameAccountBanned, "GameAccountBanned" },
            { OneSDKErrorCode.CanNotBindingWhenUserIdExist, "CanNotBindingWhenUserIdExist" },
            { OneSDKErrorCode.UnableUnregisterNullAccount, "UnableUnregisterNullAccount" },
            { OneSDKErrorCode.UnableUnregisterBoundAccount, "UnableUnregisterBoundAccount" },
            { OneSDKErrorCode.AlreadyUnregistered, "AlreadyUnregistered" },
            { OneSDKErrorCode.GuestAccountAlreadyBoundUseOfficialAccount, "GuestAccountAlreadyBoundUseOfficialAccount" },
            { OneSDKErrorCode.CanBindingOnlyOnce, "CanBindingOnlyOnce" },
            { OneSDKErrorCode.BindingAccountError, "BindingAccountError" },
            { OneSDKErrorCode.PhoneNumberInvalid, "PhoneNumberInvalid" },
            { OneSDKErrorCode.EmailInvalid, "EmailInvalid" },
            { OneSDKErrorCode.OrderNotExist, "OrderNotExist" },
            { OneSDKErrorCode.OrderAlreadyPaid, "OrderAlreadyPaid" },
            { OneSDKErrorCode.CouponNotExist, "CouponNotExist" },
            { OneSDKErrorCode.CouponAlreadyUsed, "CouponAlreadyUsed" },
            { OneSDKErrorCode.CouponExpired, "CouponExpired" },
            { OneSDKErrorCode.CouponMinOrderAmountError, "CouponMinOrderAmountError" },
            { OneSDKErrorCode.OrderNotUnPaid, "OrderNotUnPaid" },
            { OneSDKErrorCode.OrderNotPaid, "OrderNotPaid" },
            { OneSDKErrorCode.OrderNotTestPay, "OrderNotTestPay" },
            { OneSDKErrorCode.AccountBalanceNotEnough, "AccountBalanceNotEnough" },
            { OneSDKErrorCode.OrderNoDuplicate, "OrderNoDuplicate" },
            { OneSDKErrorCode.ThirdPartSDKLoginFailed, "ThirdPartSDKLoginFailed" },
            { OneSDKErrorCode.SDKGetPlayerInfoFailed, "SDKGetPlayerInfoFailed" },
            { OneSDKErrorCode.SDKAccountDifferent, "SDKAccountDifferent" },
            { OneSDKErrorCode.SDKMethodNotSupport, "SDKMethodNotSupport" },
            { OneSDKErrorCode.GetWechatAccessTokenError, "GetWechatAccessTokenError" },
            { OneSDKErrorCode.GetWechatUserInfoError, "GetWechatUserInfoError" },
            { OneSDKErrorCode.MiVerifySessionError, "MiVerifySessionError" },
            { OneSDKErrorCode.OppoVerifySessionError, "OppoVerifySessionError" },
            { OneSDKErrorCode.WechatUnifiedOrderError, "WechatUnifiedOrderError" },
            { OneSDKErrorCode.ProcessSDKPayResultError, "ProcessSDKPayResultError" },
            { OneSDKErrorCode.AliPayVerifyFailed, "AliPayVerifyFailed" },
            { OneSDKErrorCode.AliPayPayFailed, "AliPayPayFailed" },
            { OneSDKErrorCode.HonorVerifySignError, "HonorVerifySignError" },
            { OneSDKErrorCode.HonorPurchaseStateError, "HonorPurchaseStateError" },
            { OneSDKErrorCode.HonorVerifyPurchaseTokenError, "HonorVerifyPurchaseTokenError" },
            { OneSDKErrorCode.HonorAppIdNotMatch, "HonorAppIdNotMatch" },
            { OneSDKErrorCode.YYBPlatformError, "YYBPlatformError" },
            { OneSDKErrorCode.YYBVerifySessionError, "YYBVerifySessionError" },
            { OneSDKErrorCode.YYBQueryBalanceError, "YYBQueryBalanceError" },
            { OneSDKErrorCode.YYBPayFailed, "YYBPayFailed" },
            { OneSDKErrorCode.LenovoAccountNotVerified, "LenovoAccountNotVerified" },
            { OneSDKErrorCode.MeizuVerifySessionError, "MeizuVerifySessionError" },
            { OneSDKErrorCode.MeizuGetRealNameInfoError, "MeizuGetRealNameInfoError" },
            { OneSDKErrorCode.DownjoyCheckTokenError, "DownjoyCheckTokenError" },
            { OneSDKErrorCode.BaiduQueryOrderError, "BaiduQueryOrderError" },
            { OneSDKErrorCode.OneKeyLoginGetPhoneNumberFailed, "OneKeyLoginGetPhoneNumberFailed" },
            { OneSDKErrorCode.CallSDKMethodTimeout, "CallSDKMethodTimeout" },
            { OneSDKErrorCode.NickNameTooLong, "NickNameTooLong" },
            { OneSDKErrorCode.NickNameInvalid, "NickNameInvalid" },
            { OneSDKErrorCode.QQGetUnionIdError, "QQGetUnionIdError" },
            { OneSDKErrorCode.PermissionDenied, "PermissionDenied" },
            { OneSDKErrorCode.NoRealNameInfo, "NoRealNameInfo" },
            { OneSDKErrorCode.RoleIdNotNull, "RoleIdNotNull" },
            { OneSDKErrorCode.OrderNotified, "OrderNotified" },
            { OneSDKErrorCode.AppleIdentityTokenInvalid, "AppleIdentityTokenInvalid" },
            { OneSDKErrorCode.SignError, "SignError" },
            { OneSDKErrorCode.FunctionUnavailable, "FunctionUnavailable" },
            { OneSDKErrorCode.FunctionInMaintenance, "FunctionInMaintenance" },
            { OneSDKErrorCode.TooManyRequests, "TooManyRequests" },
            { OneSDKErrorCode.LoginCredentialInvalid, "LoginCredentialInvalid" },
            { OneSDKErrorCode.SmsSendLimit, "SmsSendLimit" },
            { OneSDKErrorCode.WXMiniLoginFailed, "WXMiniLoginFailed" },
            { OneSDKErrorCode.WXMiniGetSessionFailed, "WXMiniGetSessionFailed" },
            { OneSDKErrorCode.TimestampIncorrect, "TimestampIncorrect" },
            { OneSDKErrorCode.WechatMiniPayFailed, "WechatMiniPayFailed" },
            { OneSDKErrorCode.NotSupportQueryBalance, "NotSupportQueryBalance" },
            { OneSDKErrorCode.VKGetPublicInfoFailed, "VKGetPublicInfoFailed" },
            { OneSDKErrorCode.WechatPlaceOrderError, "WechatPlaceOrderError" },
            { OneSDKErrorCode.UnableUnregisterAccount, "UnableUnregisterAccount" },
            { OneSDKErrorCode.WXMiniSessionKeyExpired, "WXMiniSessionKeyExpired" },
            { OneSDKErrorCode.WXMiniOpenIdNotExist, "WXMiniOpenIdNotExist" },
            { OneSDKErrorCode.WXMiniSendSubscribeMessageFailed, "WXMiniSendSubscribeMessageFailed" },
            { OneSDKErrorCode.SendEmailFailed, "SendEmailFailed" },
            { OneSDKErrorCode.DbConcurrencyError, "DbConcurrencyError" },
            { OneSDKErrorCode.OrderAlreadyNotified, "OrderAlreadyNotified" },
            { OneSDKErrorCode.OrderPayWayError, "OrderPayWayError" },
            { OneSDKErrorCode.YYBPayTypeNotSupport, "YYBPayTypeNotSupport" },
            { OneSDKErrorCode.YYBCancelPayFailed, "YYBCancelPayFailed" },
            { OneSDKErrorCode.YYBGiveGameCoinFailed, "YYBGiveGameCoinFailed" },
            { OneSDKErrorCode.DYMiniGetSessionFailed, "DYMiniGetSessionFailed" },
            { OneSDKErrorCode.DYMiniGetAccessTokenFailed, "DYMiniGetAccessTokenFailed" },
            { OneSDKErrorCode.DYMiniQueryPayStateFailed, "DYMiniQueryPayStateFailed" },
            { OneSDKErrorCode.DownjoyQueryOrderError, "DownjoyQueryOrderError" },
            { OneSDKErrorCode.HonorConsumeProductError, "HonorConsumeProductError" },
            { OneSDKErrorCode.HonorGetAppAccessTokenError, "HonorGetAppAccessTokenError" },
            { OneSDKErrorCode.HuaweiVerifyTokenError, "HuaweiVerifyTokenError" },
            { OneSDKErrorCode.HuaweiGetAppAccessTokenError, "HuaweiGetAppAccessTokenError" },
            { OneSDKErrorCode.SelvabexVerifySessionError, "SelvabexVerifySessionError" },
            { OneSDKErrorCode.MeizuQueryOrderError, "MeizuQueryOrderError" },
            { OneSDKErrorCode.QihooVerifySessionError, "QihooVerifySessionError" },
            { OneSDKErrorCode.QihooPlaceOrderError, "QihooPlaceOrderError" },
            { OneSDKErrorCode.BaiduVerifySessionError, "BaiduVerifySessionError" },
            { OneSDKErrorCode.WXMiniMsgCheckFailed, "WXMiniMsgCheckFailed" },
            { OneSDKErrorCode.WXMiniGetUserRiskRankFailed, "WXMiniGetUserRiskRankFailed" },
            { OneSDKErrorCode.WXMiniUnionIdNotExist, "WXMiniUnionIdNotExist" },
            { OneSDKErrorCode.YYBPayParamMissing, "YYBPayParamMissing" },
            { OneSDKErrorCode.WXMiniQueryOrderFailed, "WXMiniQueryOrderFailed" },
            { OneSDKErrorCode.WXMiniParamMissing, "WXMiniParamMissing" },
            { OneSDKErrorCode.ExtraDataMissing, "ExtraDataMissing" },
            { OneSDKErrorCode.YYBPresentFailed, "YYBPresentFailed" },
            { OneSDKErrorCode.WechatGetCertificateError, "WechatGetCertificateError" },
            { OneSDKErrorCode.AccountInUnregisterCoolingPeriod, "AccountInUnregisterCoolingPeriod" },
            { OneSDKErrorCode.PlatformNotSupport, "PlatformNotSupport" },
            { OneSDKErrorCode.DatabaseCommandTimeout, "DatabaseCommandTimeout" },
            { OneSDKErrorCode.DatabaseTimeout, "DatabaseTimeout" },
            { OneSDKErrorCode.WXMiniDecryptDataFailed, "WXMiniDecryptDataFailed" },
        };

        /// <summary>
        /// 从字符串解析枚举值
        /// 优化版本 - switch pattern匹配，字符串内容比较
        /// </summary>

        public static bool TryParse(string name, out OneSDKErrorCode value)
        {
        // Compares name with each case label using ordinal, case-sensitive string equality, so
        // only the exact identifier matches: "timeout", " Timeout" and "Timeout " all reach
        // default and return false. Unlike Enum.TryParse, this method does not read a numeric
        // string such as "3" as an underlying value, and that input also returns false. A null
        // name matches no label and takes the default branch without throwing. Every branch
        // assigns the out parameter before it returns, which C# requires on each return path.
        switch (name) {
            // The labels follow the same member order as every other list in this class. The order
            // has no effect on which case wins, because the compiler rejects a repeated label and
            // only an exact match is taken. Keeping the order aligned lets the ten lists be
            // compared entry by entry when a member changes.
            case "CanNotConnectToServer":
                // Each value line must name the member whose identifier equals its label. A case
                // that is copied and only half edited still compiles and would silently parse one
                // name into a different member. Nothing else here catches such a mismatch, because
                // ToStringFast is a separate switch.
                value = OneSDKErrorCode.CanNotConnectToServer;
                // A true result means value is one of the listed members, so a following
                // ToStringFast, ToDisplayFast or ToDescriptionFast call on it cannot throw. The
                // name also round-trips:
                // TryParse(OneSDKErrorCode.CanNotConnectToServer.ToStringFast(), out v) sets v
                // back to CanNotConnectToServer.
                return true;
            // Matches only this exact text. "DatabaseTimeout", "DatabaseCommandTimeout" and
            // "CallSDKMethodTimeout" are separate labels further down. No prefix or suffix
            // matching is done, so an input such as "RequestTimeout" returns false instead of
            // falling back to this member.
            case "Timeout":
                value = OneSDKErrorCode.Timeout;
                return true;
            case "RpcException":
                value = OneSDKErrorCode.RpcException;
                return true;
            case "DeliveryFailed":
                value = OneSDKErrorCode.DeliveryFailed;
                return true;
            // ServerError, DataProcessingError and RpcException are three distinct members with
            // distinct display texts (服务端错误, 数据处理错误, Rpc请求异常). Code that groups them as one kind
            // of failure has to test each value itself, because nothing in this class groups
            // members.
            case "ServerError":
                value = OneSDKErrorCode.ServerError;
                return true;
            case "DataProcessingError":
                value = OneSDKErrorCode.DataProcessingError;
                return true;
            // For this member, ToDisplayFast and DisplayNamesDictionary keep the English
            // identifier as the display text. Parsing that display text succeeds here only because
            // it equals the name. For members with Chinese display text the same round trip fails.
            case "UnityWebRequestError":
                value = OneSDKErrorCode.UnityWebRequestError;
                return true;
            // Only the identifier parses. ToDisplayFast gives 未初始化 for this member, and
            // TryParse("未初始化", out v) reaches the default branch and returns false. Text that has
            // been shown to a user therefore can't be fed back into this method.
            case "NotInit":
                value = OneSDKErrorCode.NotInit;
                return true;
            // GetGamePlayerInfoFailed and SDKGetPlayerInfoFailed further down are separate labels
            // for separate members. Their display texts also differ (获取游戏玩家信息失败的错误代码 and
            // 渠道获取用户信息失败), so a caller must pass the exact identifier it wants.
            case "GetGamePlayerInfoFailed":
                value = OneSDKErrorCode.GetGamePlayerInfoFailed;
                return true;
            // SignInFailed, SignInCanceled, ThirdPartSDKLoginFailed and WXMiniLoginFailed are four
            // independent labels. Because matching uses the whole string, each returns its own
            // member, and a shortened form such as "SignIn" returns false.
            case "SignInFailed":
                value = OneSDKErrorCode.SignInFailed;
                return true;
            case "SubmitExtraDataFailed":
                value = OneSDKErrorCode.SubmitExtraDataFailed;
                return true;
            // The Iap labels keep the casing "Iap". Inputs such as "IAPNotSupport" or
            // "iapNotSupport" match none of them, because the comparison is ordinal and
            // case-sensitive. Names that come from outside the program must keep the identifier's
            // exact spelling.
            case "IapNotSupport":
                value = OneSDKErrorCode.IapNotSupport;
                return true;
            // SDKAccountNotLogin is one of several labels that begin with "SDK", along with
            // SDKGetPlayerInfoFailed, SDKAccountDifferent and SDKMethodNotSupport. Sharing the
            // prefix gives no grouping: each is matched only by its full text and returns a
            // distinct member.
            case "SDKAccountNotLogin":
                value = OneSDKErrorCode.SDKAccountNotLogin;
                return true;
            case "IapEnvNotReady":
                value = OneSDKErrorCode.IapEnvNotReady;
                return true;
            case "IapUserCancel":
                value = OneSDKErrorCode.IapUserCancel;
                return true;
            // IapFailed, IapFinished and IapConsumeFailed differ only after their common prefix,
            // and each needs its full text. "IapFail", or "IapFailed" with a trailing space,
            // returns false rather than selecting the nearest label.
            case "IapFailed":
                value = OneSDKErrorCode.IapFailed;
                return true;
            case "IapOwned":
                value = OneSDKErrorCode.IapOwned;
                return true;
            case "IapConsumeFailed":
                value = OneSDKErrorCode.IapConsumeFailed;
                return true;
            case "IapWaitComplete":
                value = OneSDKErrorCode.IapWaitComplete;
                return true;
            // This member and QQAppNotInstall keep their English identifiers as display text in
            // both ToDisplayFast and DisplayNamesDictionary. For these two the display text, the
            // description and the name are one string, so any of the three parses here.
            case "WXAppNotInstall":
                value = OneSDKErrorCode.WXAppNotInstall;
                return true;
            case "QQAppNotInstall":
                value = OneSDKErrorCode.QQAppNotInstall;
                return true;
            // From LaunchBillingFlowFailed through IapFinished, every member likewise uses its
            // identifier as display text. UI code that calls ToDisplayFast therefore shows English
            // for this run, while the neighbouring members show Chinese.
            case "LaunchBillingFlowFailed":
                value = OneSDKErrorCode.LaunchBillingFlowFailed;
                return true;
            case "ConsumeOrderFailed":
                value = OneSDKErrorCode.ConsumeOrderFailed;
                return true;
            case "QueryUncompletedOrdersFailed":
                value = OneSDKErrorCode.QueryUncompletedOrdersFailed;
                return true;
            case "ProductNotExistOrNotRequest":
                value = OneSDKErrorCode.ProductNotExistOrNotRequest;
                return true;
            case "LogoutFailed":
                value = OneSDKErrorCode.LogoutFailed;
                return true;
            case "SwitchAccountFailed":
                value = OneSDKErrorCode.SwitchAccountFailed;
                return true;
            case "LoginInvalid":
                value = OneSDKErrorCode.LoginInvalid;
                return true;
            case "RequestProductError":
                value = OneSDKErrorCode.RequestProductError;
                return true;
            case "CancelTwoStepPurchaseError":
                value = OneSDKErrorCode.CancelTwoStepPurchaseError;
                return true;
            // InvalidParameters and ApiParameterError are separate labels with separate members.
            // The first displays its English name and the second displays 参数错误, so code that
            // treats both as a parameter problem has to test for each. WXMiniParamMissing and
            // YYBPayParamMissing are further distinct members.
            case "InvalidParameters":
                value = OneSDKErrorCode.InvalidParameters;
                return true;
            case "BillingServiceDisconnect":
                value = OneSDKErrorCode.BillingServiceDisconnect;
                return true;
            case "IapFinished":
                value = OneSDKErrorCode.IapFinished;
                return true;
            // From here the display texts become Chinese again. SignInCanceled is shown as 登录取消
            // and SignInFailed as 登录失败, which confirms that these are two members rather than one
            // code with two texts.
            case "SignInCanceled":
                value = OneSDKErrorCode.SignInCanceled;
                return true;
            case "SwitchLoginAccountType":
                value = OneSDKErrorCode.SwitchLoginAccountType;
                return true;
            // UserNotExist is one of several labels ending in NotExist, along with AppNotExist,
            // ChannelNotExist, ThirdPartAccountNotExist, OrderNotExist and CouponNotExist. Each is
            // its own member, and the shared suffix gives no fallback match.
            case "UserNotExist":
                value = OneSDKErrorCode.UserNotExist;
                return true;
            // The capital R in UnRegistered is part of this label, while AlreadyUnregistered uses
            // a lower-case r. "UserUnregistered" matches neither and returns false, so the
            // spelling has to be copied exactly from the identifier.
            case "UserUnRegistered":
                value = OneSDKErrorCode.UserUnRegistered;
                return true;
            case "AccountOrPasswordIncorrect":
                value = OneSDKErrorCode.AccountOrPasswordIncorrect;
                return true;
            case "PasswordRequirementNotMet":
                value = OneSDKErrorCode.PasswordRequirementNotMet;
                return true;
            case "PhoneNotVerify":
                value = OneSDKErrorCode.PhoneNotVerify;
                return true;
            case "EmailNotVerify":
                value = OneSDKErrorCode.EmailNotVerify;
                return true;
            case "EmailAlreadyRegistered":
                value = OneSDKErrorCode.EmailAlreadyRegistered;
                return true;
            case "GameNotSupport":
                value = OneSDKErrorCode.GameNotSupport;
                return true;
            case "VerifyCodeIncorrect":
                value = OneSDKErrorCode.VerifyCodeIncorrect;
                return true;
            // TokenInvalid, LoginCredentialInvalid and AppleIdentityTokenInvalid are three
            // separate labels. Their display texts (Token无效, 登录凭据失效, Apple Token 无效) differ as
            // well, so a caller can tell them apart both by name and by the text shown.
            case "TokenInvalid":
                value = OneSDKErrorCode.TokenInvalid;
                return true;
            case "VerifyCodeSendFailed":
                value = OneSDKErrorCode.VerifyCodeSendFailed;
                return true;
            case "UserIdIncorrect":
                value = OneSDKErrorCode.UserIdIncorrect;
                return true;
            case "ApiParameterError":
                value = OneSDKErrorCode.ApiParameterError;
                return true;
            case "AppNotExist":
                value = OneSDKErrorCode.AppNotExist;
                return true;
            case "InvalidIapSign":
                value = OneSDKErrorCode.InvalidIapSign;
                return true;
            case "ChannelNotExist":
                value = OneSDKErrorCode.ChannelNotExist;
                return true;
            case "ThirdPartAccountNotExist":
                value = OneSDKErrorCode.ThirdPartAccountNotExist;
                return true;
            // The plain VerifySessionError displays its English name. The members that add a
            // prefix, such as MiVerifySessionError, YYBVerifySessionError,
            // MeizuVerifySessionError, QihooVerifySessionError and BaiduVerifySessionError,
            // display Chinese texts. A name without its prefix parses to this member and not to
            // one of those.
            case "VerifySessionError":
                value = OneSDKErrorCode.VerifySessionError;
                return true;
            case "IdCardNumberIncorrect":
                value = OneSDKErrorCode.IdCardNumberIncorrect;
                return true;
            case "ChineseNameIncorrect":
                value = OneSDKErrorCode.ChineseNameIncorrect;
                return true;
            // VerifyCodeSendTooFrequent, VerifyCodeSendFailed and VerifyCodeIncorrect all share
            // the prefix VerifyCode and are still matched only whole. TooManyRequests and
            // SmsSendLimit are further separate members whose display texts also describe too many
            // requests.
            case "VerifyCodeSendTooFrequent":
                value = OneSDKErrorCode.VerifyCodeSendTooFrequent;
                return true;
            case "RealNameVerified":
                value = OneSDKErrorCode.RealNameVerified;
                return true;
            case "RealNameVerificationFailed":
                value = OneSDKErrorCode.RealNameVerificationFailed;
                return true;
            case "PhoneNumberAlreadyInUse":
                value = OneSDKErrorCode.PhoneNumberAlreadyInUse;
                return true;
            case "EmailAlreadyInUse":
                value = OneSDKErrorCode.EmailAlreadyInUse;
                return true;
            case "UserNameAlreadyInUse":
                value = OneSDKErrorCode.UserNameAlreadyInUse;
                return true;
            // AccountInactive and AccountDifferent are among the members that display their
            // English identifiers. For them, ToDisplayFast, ToDescriptionFast and ToStringFast all
            // return the same text.
            case "AccountInactive":
                value = OneSDKErrorCode.AccountInactive;
                return true;
            // AccountDifferent and SDKAccountDifferent are different members. The first displays
            // its English name and the second displays SDK账号不一致, so a parser fed
            // "AccountDifferent" never returns the SDK variant.
            case "AccountDifferent":
                value = OneSDKErrorCode.AccountDifferent;
                return true;
            // PhoneBound, PhoneNumberAlreadyInUse, PhoneNumberInvalid and PhoneNotVerify are four
            // distinct members, displayed as 手机号已绑定, 手机号已被使用, 手机号格式错误 and 手机号未验证. The email labels
            // follow the same pattern with their own members.
            case "PhoneBound":
                value = OneSDKErrorCode.PhoneBound;
                return true;
            case "EmailBound":
                value = OneSDKErrorCode.EmailBound;
                return true;
            case "GameAccountBanned":
                value = OneSDKErrorCode.GameAccountBanned;
                return true;
            case "CanNotBindingWhenUserIdExist":
                value = OneSDKErrorCode.CanNotBindingWhenUserIdExist;
                return true;
            // UnableUnregisterNullAccount, UnableUnregisterBoundAccount and
            // UnableUnregisterAccount (further down) are three members, as are AlreadyUnregistered
            // and AccountInUnregisterCoolingPeriod. Only an exact name selects one of them.
            case "UnableUnregisterNullAccount":
                value = OneSDKErrorCode.UnableUnregisterNullAccount;
                return true;
            case "UnableUnregisterBoundAccount":
                value = OneSDKErrorCode.UnableUnregisterBoundAccount;
                return true;
            case "AlreadyUnregistered":
                value = OneSDKErrorCode.AlreadyUnregistered;
                return true;
            // This is the longest label in the switch. Its display text contains an ASCII comma
            // (游客账号已经绑定,请使用官方账号登录), which is worth knowing if display texts are ever joined with
            // commas.
            case "GuestAccountAlreadyBoundUseOfficialAccount":
                value = OneSDKErrorCode.GuestAccountAlreadyBoundUseOfficialAccount;
                return true;
            case "CanBindingOnlyOnce":
                value = OneSDKErrorCode.CanBindingOnlyOnce;
                return true;
            case "BindingAccountError":
                value = OneSDKErrorCode.BindingAccountError;
                return true;
            case "PhoneNumberInvalid":
                value = OneSDKErrorCode.PhoneNumberInvalid;
                return true;
            case "EmailInvalid":
                value = OneSDKErrorCode.EmailInvalid;
                return true;
            // The order-related labels (OrderNotExist, OrderAlreadyPaid, OrderNotUnPaid,
            // OrderNotPaid, OrderNotTestPay, OrderNoDuplicate, OrderNotified,
            // OrderAlreadyNotified, OrderPayWayError) are separate members. They are spread
            // through the list rather than kept together.
            case "OrderNotExist":
                value = OneSDKErrorCode.OrderNotExist;
                return true;
            case "OrderAlreadyPaid":
                value = OneSDKErrorCode.OrderAlreadyPaid;
                return true;
            // The four Coupon labels each map to their own member and display text, from 优惠券不存在 to
            // 订单金额不满足优惠券使用条件. CouponMinOrderAmountError is displayed as an order-amount condition
            // even though its name starts with Coupon.
            case "CouponNotExist":
                value = OneSDKErrorCode.CouponNotExist;
                return true;
            case "CouponAlreadyUsed":
                value = OneSDKErrorCode.CouponAlreadyUsed;
                return true;
            case "CouponExpired":
                value = OneSDKErrorCode.CouponExpired;
                return true;
            case "CouponMinOrderAmountError":
                value = OneSDKErrorCode.CouponMinOrderAmountError;
                return true;
            // OrderNotUnPaid and OrderNotPaid differ only by the letters "Un", and the exact match
            // keeps them apart. Their display texts, 订单不处于未支付状态 and 订单未支付, also differ, so a typo
            // that drops "Un" selects the other member without any error.
            case "OrderNotUnPaid":
                value = OneSDKErrorCode.OrderNotUnPaid;
                return true;
            // Counterpart of OrderNotUnPaid above. Each of the two is reached only by its own full
            // identifier.
            case "OrderNotPaid":
                value = OneSDKErrorCode.OrderNotPaid;
                return true;
            case "OrderNotTestPay":
                value = OneSDKErrorCode.OrderNotTestPay;
                return true;
            case "AccountBalanceNotEnough":
                value = OneSDKErrorCode.AccountBalanceNotEnough;
                return true;
            case "OrderNoDuplicate":
                value = OneSDKErrorCode.OrderNoDuplicate;
                return true;
            case "ThirdPartSDKLoginFailed":
                value = OneSDKErrorCode.ThirdPartSDKLoginFailed;
                return true;
            case "SDKGetPlayerInfoFailed":
                value = OneSDKErrorCode.SDKGetPlayerInfoFailed;
                return true;
            case "SDKAccountDifferent":
                value = OneSDKErrorCode.SDKAccountDifferent;
                return true;
            case "SDKMethodNotSupport":
                value = OneSDKErrorCode.SDKMethodNotSupport;
                return true;
            case "GetWechatAccessTokenError":
                value = OneSDKErrorCode.GetWechatAccessTokenError;
                return true;
            case "GetWechatUserInfoError":
                value = OneSDKErrorCode.GetWechatUserInfoError;
                return true;
            // MiVerifySessionError and OppoVerifySessionError share the display text 验证Session失败.
            // That text therefore can't be mapped back to a single code, but their names differ,
            // so parsing here always returns the right member.
            case "MiVerifySessionError":
                value = OneSDKErrorCode.MiVerifySessionError;
                return true;
            // See MiVerifySessionError above: the same display text, but a distinct label and a
            // distinct member.
            case "OppoVerifySessionError":
                value = OneSDKErrorCode.OppoVerifySessionError;
                return true;
            case "WechatUnifiedOrderError":
                value = OneSDKErrorCode.WechatUnifiedOrderError;
                return true;
            case "ProcessSDKPayResultError":
                value = OneSDKErrorCode.ProcessSDKPayResultError;
                return true;
            case "AliPayVerifyFailed":
                value = OneSDKErrorCode.AliPayVerifyFailed;
                return true;
            case "AliPayPayFailed":
                value = OneSDKErrorCode.AliPayPayFailed;
                return true;
            // The Honor labels include HonorVerifySignError. SignError and InvalidIapSign are
            // separate members, so a signature failure reported under one name is not matched by
            // the others.
            case "HonorVerifySignError":
                value = OneSDKErrorCode.HonorVerifySignError;
                return true;
            case "HonorPurchaseStateError":
                value = OneSDKErrorCode.HonorPurchaseStateError;
                return true;
            case "HonorVerifyPurchaseTokenError":
                value = OneSDKErrorCode.HonorVerifyPurchaseTokenError;
                return true;
            case "HonorAppIdNotMatch":
                value = OneSDKErrorCode.HonorAppIdNotMatch;
                return true;
            // Labels with the YYB prefix run from YYBPlatformError to YYBPresentFailed but are
            // scattered through the switch rather than grouped. Any edit to the YYB members has to
            // cover the whole list, and the same holds in the nine other lists.
            case "YYBPlatformError":
                value = OneSDKErrorCode.YYBPlatformError;
                return true;
            case "YYBVerifySessionError":
                value = OneSDKErrorCode.YYBVerifySessionError;
                return true;
            case "YYBQueryBalanceError":
                value = OneSDKErrorCode.YYBQueryBalanceError;
                return true;
            case "YYBPayFailed":
                value = OneSDKErrorCode.YYBPayFailed;
                return true;
            // LenovoAccountNotVerified displays 联想账号未激活. It is separate from PhoneNotVerify and
            // EmailNotVerify, whose names end in NotVerify rather than NotVerified, so neither
            // spelling matches the other.
            case "LenovoAccountNotVerified":
                value = OneSDKErrorCode.LenovoAccountNotVerified;
                return true;
            case "MeizuVerifySessionError":
                value = OneSDKErrorCode.MeizuVerifySessionError;
                return true;
            case "MeizuGetRealNameInfoError":
                value = OneSDKErrorCode.MeizuGetRealNameInfoError;
                return true;
            case "DownjoyCheckTokenError":
                value = OneSDKErrorCode.DownjoyCheckTokenError;
                return true;
            case "BaiduQueryOrderError":
                value = OneSDKErrorCode.BaiduQueryOrderError;
                return true;
            case "OneKeyLoginGetPhoneNumberFailed":
                value = OneSDKErrorCode.OneKeyLoginGetPhoneNumberFailed;
                return true;
            // CallSDKMethodTimeout is one of four timeout members, with Timeout,
            // DatabaseCommandTimeout and DatabaseTimeout. Each is matched whole, so "Timeout"
            // alone never selects this one.
            case "CallSDKMethodTimeout":
                value = OneSDKErrorCode.CallSDKMethodTimeout;
                return true;
            case "NickNameTooLong":
                value = OneSDKErrorCode.NickNameTooLong;
                return true;
            case "NickNameInvalid":
                value = OneSDKErrorCode.NickNameInvalid;
                return true;
            // QQGetUnionIdError and WXMiniUnionIdNotExist both concern a UnionId in their names
            // but are independent members with different display texts.
            case "QQGetUnionIdError":
                value = OneSDKErrorCode.QQGetUnionIdError;
                return true;
            case "PermissionDenied":
                value = OneSDKErrorCode.PermissionDenied;
                return true;
            // NoRealNameInfo, RealNameVerified, RealNameVerificationFailed and
            // MeizuGetRealNameInfoError are four members. Their display texts (无实名信息, 已经实名认证,
            // 实名认证失败, 魅族获取实名信息失败) are all different.
            case "NoRealNameInfo":
                value = OneSDKErrorCode.NoRealNameInfo;
                return true;
            case "RoleIdNotNull":
                value = OneSDKErrorCode.RoleIdNotNull;
                return true;
            // OrderNotified and OrderAlreadyNotified share the display text 订单已发货. A lookup from
            // that text would be ambiguous, but parsing either identifier here returns its own
            // member.
            case "OrderNotified":
                value = OneSDKErrorCode.OrderNotified;
                return true;
            case "AppleIdentityTokenInvalid":
                value = OneSDKErrorCode.AppleIdentityTokenInvalid;
                return true;
            // SignError displays 签名错误 and is separate from HonorVerifySignError and
            // InvalidIapSign. Only this exact name parses to it.
            case "SignError":
                value = OneSDKErrorCode.SignError;
                return true;
            // FunctionUnavailable and FunctionInMaintenance display 功能不可用 and 功能维护中. They are
            // distinct members, so code checking for a disabled feature has to test both.
            case "FunctionUnavailable":
                value = OneSDKErrorCode.FunctionUnavailable;
                return true;
            case "FunctionInMaintenance":
                value = OneSDKErrorCode.FunctionInMaintenance;
                return true;
            // TooManyRequests displays 请求过于频繁，请稍后再试, with a full-width comma, unlike the ASCII
            // comma in some other texts. SmsSendLimit and VerifyCodeSendTooFrequent are separate
            // members.
            case "TooManyRequests":
                value = OneSDKErrorCode.TooManyRequests;
                return true;
            case "LoginCredentialInvalid":
                value = OneSDKErrorCode.LoginCredentialInvalid;
                return true;
            case "SmsSendLimit":
                value = OneSDKErrorCode.SmsSendLimit;
                return true;
            // The WXMini labels begin with "WXMini", while other members use "Wechat" or
            // "WechatMini", for example WechatMiniPayFailed. "WXMiniPayFailed" is therefore not a
            // label and returns false.
            case "WXMiniLoginFailed":
                value = OneSDKErrorCode.WXMiniLoginFailed;
                return true;
            case "WXMiniGetSessionFailed":
                value = OneSDKErrorCode.WXMiniGetSessionFailed;
                return true;
            case "TimestampIncorrect":
                value = OneSDKErrorCode.TimestampIncorrect;
                return true;
            // WechatMiniPayFailed uses the "WechatMini" spelling, unlike the WXMini members around
            // it. A name built by swapping one prefix for the other won't parse.
            case "WechatMiniPayFailed":
                value = OneSDKErrorCode.WechatMiniPayFailed;
                return true;
            // NotSupportQueryBalance puts NotSupport first, while PlatformNotSupport,
            // GameNotSupport, IapNotSupport and SDKMethodNotSupport put it last. A search by
            // suffix misses this member.
            case "NotSupportQueryBalance":
                value = OneSDKErrorCode.NotSupportQueryBalance;
                return true;
            case "VKGetPublicInfoFailed":
                value = OneSDKErrorCode.VKGetPublicInfoFailed;
                return true;
            case "WechatPlaceOrderError":
                value = OneSDKErrorCode.WechatPlaceOrderError;
                return true;
            case "UnableUnregisterAccount":
                value = OneSDKErrorCode.UnableUnregisterAccount;
                return true;
            case "WXMiniSessionKeyExpired":
                value = OneSDKErrorCode.WXMiniSessionKeyExpired;
                return true;
            case "WXMiniOpenIdNotExist":
                value = OneSDKErrorCode.WXMiniOpenIdNotExist;
                return true;
            case "WXMiniSendSubscribeMessageFailed":
                value = OneSDKErrorCode.WXMiniSendSubscribeMessageFailed;
                return true;
            case "SendEmailFailed":
                value = OneSDKErrorCode.SendEmailFailed;
                return true;
            // DbConcurrencyError uses the prefix "Db", while DatabaseCommandTimeout and
            // DatabaseTimeout spell out "Database". Code that matches names by prefix has to check
            // both forms.
            case "DbConcurrencyError":
                value = OneSDKErrorCode.DbConcurrencyError;
                return true;
            // Shares the display text 订单已发货 with OrderNotified. The two stay distinct only by name
            // and value.
            case "OrderAlreadyNotified":
                value = OneSDKErrorCode.OrderAlreadyNotified;
                return true;
            case "OrderPayWayError":
                value = OneSDKErrorCode.OrderPayWayError;
                return true;
            case "YYBPayTypeNotSupport":
                value = OneSDKErrorCode.YYBPayTypeNotSupport;
                return true;
            case "YYBCancelPayFailed":
                value = OneSDKErrorCode.YYBCancelPayFailed;
                return true;
            // YYBGiveGameCoinFailed and YYBPresentFailed both display 应用宝赠送游戏币失败. That is the
            // third pair here with a shared display text, so display texts can't serve as keys.
            case "YYBGiveGameCoinFailed":
                value = OneSDKErrorCode.YYBGiveGameCoinFailed;
                return true;
            // The DYMini labels form their own prefix family, separate from the WXMini members,
            // and each one is matched only by its full name.
            case "DYMiniGetSessionFailed":
                value = OneSDKErrorCode.DYMiniGetSessionFailed;
                return true;
            case "DYMiniGetAccessTokenFailed":
                value = OneSDKErrorCode.DYMiniGetAccessTokenFailed;
                return true;
            case "DYMiniQueryPayStateFailed":
                value = OneSDKErrorCode.DYMiniQueryPayStateFailed;
                return true;
            case "DownjoyQueryOrderError":
                value = OneSDKErrorCode.DownjoyQueryOrderError;
                return true;
            case "HonorConsumeProductError":
                value = OneSDKErrorCode.HonorConsumeProductError;
                return true;
            case "HonorGetAppAccessTokenError":
                value = OneSDKErrorCode.HonorGetAppAccessTokenError;
                return true;
            // The Huawei and Honor labels are separate families. HuaweiGetAppAccessTokenError and
            // HonorGetAppAccessTokenError differ only in that prefix, and each parses to its own
            // member.
            case "HuaweiVerifyTokenError":
                value = OneSDKErrorCode.HuaweiVerifyTokenError;
                return true;
            case "HuaweiGetAppAccessTokenError":
                value = OneSDKErrorCode.HuaweiGetAppAccessTokenError;
                return true;
            case "SelvabexVerifySessionError":
                value = OneSDKErrorCode.SelvabexVerifySessionError;
                return true;
            case "MeizuQueryOrderError":
                value = OneSDKErrorCode.MeizuQueryOrderError;
                return true;
            // The display texts of the Qihoo members begin with 360 rather than with their
            // identifier. The identifier appears only in the name-based lists such as this switch,
            // ToStringFast and GetNamesFast.
            case "QihooVerifySessionError":
                value = OneSDKErrorCode.QihooVerifySessionError;
                return true;
            case "QihooPlaceOrderError":
                value = OneSDKErrorCode.QihooPlaceOrderError;
                return true;
            case "BaiduVerifySessionError":
                value = OneSDKErrorCode.BaiduVerifySessionError;
                return true;
            case "WXMiniMsgCheckFailed":
                value = OneSDKErrorCode.WXMiniMsgCheckFailed;
                return true;
            case "WXMiniGetUserRiskRankFailed":
                value = OneSDKErrorCode.WXMiniGetUserRiskRankFailed;
                return true;
            case "WXMiniUnionIdNotExist":
                value = OneSDKErrorCode.WXMiniUnionIdNotExist;
                return true;
            case "YYBPayParamMissing":
                value = OneSDKErrorCode.YYBPayParamMissing;
                return true;
            case "WXMiniQueryOrderFailed":
                value = OneSDKErrorCode.WXMiniQueryOrderFailed;
                return true;
            case "WXMiniParamMissing":
                value = OneSDKErrorCode.WXMiniParamMissing;
                return true;
            case "ExtraDataMissing":
                value = OneSDKErrorCode.ExtraDataMissing;
                return true;
            // Shares its display text with YYBGiveGameCoinFailed. Parsing is by name, so the two
            // never collide here.
            case "YYBPresentFailed":
                value = OneSDKErrorCode.YYBPresentFailed;
                return true;
            case "WechatGetCertificateError":
                value = OneSDKErrorCode.WechatGetCertificateError;
                return true;
            case "AccountInUnregisterCoolingPeriod":
                value = OneSDKErrorCode.AccountInUnregisterCoolingPeriod;
                return true;
            // PlatformNotSupport displays 当前平台不支持 and GameNotSupport displays 当前游戏不支持. They are
            // separate members, and both differ from IapNotSupport and SDKMethodNotSupport.
            case "PlatformNotSupport":
                value = OneSDKErrorCode.PlatformNotSupport;
                return true;
            // DatabaseCommandTimeout and DatabaseTimeout share the prefix and are told apart only
            // by the full string. Their display texts are 数据库命令超时 and 数据库超时.
            case "DatabaseCommandTimeout":
                value = OneSDKErrorCode.DatabaseCommandTimeout;
                return true;
            // A shorter label than DatabaseCommandTimeout. Exact matching makes the two labels
            // unable to shadow each other.
            case "DatabaseTimeout":
                value = OneSDKErrorCode.DatabaseTimeout;
                return true;
            // This is the last of the 172 labels, which matches the count returned by
            // GetLengthFast. A new member needs a case added here, or its name will return false.
            case "WXMiniDecryptDataFailed":
                value = OneSDKErrorCode.WXMiniDecryptDataFailed;
                return true;
            // Reached for null, empty, misspelled, differently cased, padded or numeric input.
            // Display texts end up here as well, because only identifiers are labels.
            default:
                // Sets value to default(OneSDKErrorCode), the enum's zero value, only to satisfy
                // the out-parameter rule. That value may or may not be a named member, so callers
                // must rely on the returned bool and not inspect value.
                value = default;
                // Returning false is the only failure signal; this method throws nothing for bad
                // input.
                return false;
        }
        }
        /// <summary>
        /// ToString扩展方法
        /// 零GC分配版本 - switch情况匹配，静态字符串引用
        /// </summary>
        public static string ToStringFast(this OneSDKErrorCode states, string defaultValue = null)
        {
            // Returns the member's own identifier as a string literal, without reflection.
            // Literals are interned, so repeated calls for the same member return the same string
            // instance. For a value outside the 172 arms, such as an int cast to the enum that no
            // member uses, the discard arm returns defaultValue if it is non-null. With the
            // default null it throws ArgumentOutOfRangeException, whose parameter name is "states"
            // and whose actual value is the offending value. For example,
            // ((OneSDKErrorCode)n).ToStringFast("unknown") returns "unknown" for such an n, while
            // ToStringFast() on the same value throws. Feeding the result to TryParse gives back
            // the member.
            return states switch {
                OneSDKErrorCode.CanNotConnectToServer => "CanNotConnectToServer",
                OneSDKErrorCode.Timeout => "Timeout",
                OneSDKErrorCode.RpcException => "RpcException",
                OneSDKErrorCode.DeliveryFailed => "DeliveryFailed",
                OneSDKErrorCode.ServerError => "ServerError",
                OneSDKErrorCode.DataProcessingError => "DataProcessingError",
                OneSDKErrorCode.UnityWebRequestError => "UnityWebRequestError",
                OneSDKErrorCode.NotInit => "NotInit",
                OneSDKErrorCode.GetGamePlayerInfoFailed => "GetGamePlayerInfoFailed",
                OneSDKErrorCode.SignInFailed => "SignInFailed",
                OneSDKErrorCode.SubmitExtraDataFailed => "SubmitExtraDataFailed",
                OneSDKErrorCode.IapNotSupport => "IapNotSupport",
                OneSDKErrorCode.SDKAccountNotLogin => "SDKAccountNotLogin",
                OneSDKErrorCode.IapEnvNotReady => "IapEnvNotReady",
                OneSDKErrorCode.IapUserCancel => "IapUserCancel",
                OneSDKErrorCode.IapFailed => "IapFailed",
                OneSDKErrorCode.IapOwned => "IapOwned",
                OneSDKErrorCode.IapConsumeFailed => "IapConsumeFailed",
                OneSDKErrorCode.IapWaitComplete => "IapWaitComplete",
                OneSDKErrorCode.WXAppNotInstall => "WXAppNotInstall",
                OneSDKErrorCode.QQAppNotInstall => "QQAppNotInstall",
                OneSDKErrorCode.LaunchBillingFlowFailed => "LaunchBillingFlowFailed",
                OneSDKErrorCode.ConsumeOrderFailed => "ConsumeOrderFailed",
                OneSDKErrorCode.QueryUncompletedOrdersFailed => "QueryUncompletedOrdersFailed",
                OneSDKErrorCode.ProductNotExistOrNotRequest => "ProductNotExistOrNotRequest",
                OneSDKErrorCode.LogoutFailed => "LogoutFailed",
                OneSDKErrorCode.SwitchAccountFailed => "SwitchAccountFailed",
                OneSDKErrorCode.LoginInvalid => "LoginInvalid",
                OneSDKErrorCode.RequestProductError => "RequestProductError",
                OneSDKErrorCode.CancelTwoStepPurchaseError => "CancelTwoStepPurchaseError",
                OneSDKErrorCode.InvalidParameters => "InvalidParameters",
                OneSDKErrorCode.BillingServiceDisconnect => "BillingServiceDisconnect",
                OneSDKErrorCode.IapFinished => "IapFinished",
                OneSDKErrorCode.SignInCanceled => "SignInCanceled",
                OneSDKErrorCode.SwitchLoginAccountType => "SwitchLoginAccountType",
                OneSDKErrorCode.UserNotExist => "UserNotExist",
                OneSDKErrorCode.UserUnRegistered => "UserUnRegistered",
                OneSDKErrorCode.AccountOrPasswordIncorrect => "AccountOrPasswordIncorrect",
                OneSDKErrorCode.PasswordRequirementNotMet => "PasswordRequirementNotMet",
                OneSDKErrorCode.PhoneNotVerify => "PhoneNotVerify",
                OneSDKErrorCode.EmailNotVerify => "EmailNotVerify",
                OneSDKErrorCode.EmailAlreadyRegistered => "EmailAlreadyRegistered",
                OneSDKErrorCode.GameNotSupport => "GameNotSupport",
                OneSDKErrorCode.VerifyCodeIncorrect => "VerifyCodeIncorrect",
                OneSDKErrorCode.TokenInvalid => "TokenInvalid",
                OneSDKErrorCode.VerifyCodeSendFailed => "VerifyCodeSendFailed",
                OneSDKErrorCode.UserIdIncorrect => "UserIdIncorrect",
                OneSDKErrorCode.ApiParameterError => "ApiParameterError",
                OneSDKErrorCode.AppNotExist => "AppNotExist",
                OneSDKErrorCode.InvalidIapSign => "InvalidIapSign",
                OneSDKErrorCode.ChannelNotExist => "ChannelNotExist",
                OneSDKErrorCode.ThirdPartAccountNotExist => "ThirdPartAccountNotExist",
                OneSDKErrorCode.VerifySessionError => "VerifySessionError",
                OneSDKErrorCode.IdCardNumberIncorrect => "IdCardNumberIncorrect",
                OneSDKErrorCode.ChineseNameIncorrect => "ChineseNameIncorrect",
                OneSDKErrorCode.VerifyCodeSendTooFrequent => "VerifyCodeSendTooFrequent",
                OneSDKErrorCode.RealNameVerified => "RealNameVerified",
                OneSDKErrorCode.RealNameVerificationFailed => "RealNameVerificationFailed",
                OneSDKErrorCode.PhoneNumberAlreadyInUse => "PhoneNumberAlreadyInUse",
                OneSDKErrorCode.EmailAlreadyInUse => "EmailAlreadyInUse",
                OneSDKErrorCode.UserNameAlreadyInUse => "UserNameAlreadyInUse",
                OneSDKErrorCode.AccountInactive => "AccountInactive",
                OneSDKErrorCode.AccountDifferent => "AccountDifferent",
                OneSDKErrorCode.PhoneBound => "PhoneBound",
                OneSDKErrorCode.EmailBound => "EmailBound",
                OneSDKErrorCode.GameAccountBanned => "GameAccountBanned",
                OneSDKErrorCode.CanNotBindingWhenUserIdExist => "CanNotBindingWhenUserIdExist",
                OneSDKErrorCode.UnableUnregisterNullAccount => "UnableUnregisterNullAccount",
                OneSDKErrorCode.UnableUnregisterBoundAccount => "UnableUnregisterBoundAccount",
                OneSDKErrorCode.AlreadyUnregistered => "AlreadyUnregistered",
                OneSDKErrorCode.GuestAccountAlreadyBoundUseOfficialAccount => "GuestAccountAlreadyBoundUseOfficialAccount",
                OneSDKErrorCode.CanBindingOnlyOnce => "CanBindingOnlyOnce",
                OneSDKErrorCode.BindingAccountError => "BindingAccountError",
                OneSDKErrorCode.PhoneNumberInvalid => "PhoneNumberInvalid",
                OneSDKErrorCode.EmailInvalid => "EmailInvalid",
                OneSDKErrorCode.OrderNotExist => "OrderNotExist",
                OneSDKErrorCode.OrderAlreadyPaid => "OrderAlreadyPaid",
                OneSDKErrorCode.CouponNotExist => "CouponNotExist",
                OneSDKErrorCode.CouponAlreadyUsed => "CouponAlreadyUsed",
                OneSDKErrorCode.CouponExpired => "CouponExpired",
                OneSDKErrorCode.CouponMinOrderAmountError => "CouponMinOrderAmountError",
                OneSDKErrorCode.OrderNotUnPaid => "OrderNotUnPaid",
                OneSDKErrorCode.OrderNotPaid => "OrderNotPaid",
                OneSDKErrorCode.OrderNotTestPay => "OrderNotTestPay",
                OneSDKErrorCode.AccountBalanceNotEnough => "AccountBalanceNotEnough",
                OneSDKErrorCode.OrderNoDuplicate => "OrderNoDuplicate",
                OneSDKErrorCode.ThirdPartSDKLoginFailed => "ThirdPartSDKLoginFailed",
                OneSDKErrorCode.SDKGetPlayerInfoFailed => "SDKGetPlayerInfoFailed",
                OneSDKErrorCode.SDKAccountDifferent => "SDKAccountDifferent",
                OneSDKErrorCode.SDKMethodNotSupport => "SDKMethodNotSupport",
                OneSDKErrorCode.GetWechatAccessTokenError => "GetWechatAccessTokenError",
                OneSDKErrorCode.GetWechatUserInfoError => "GetWechatUserInfoError",
                OneSDKErrorCode.MiVerifySessionError => "MiVerifySessionError",
                OneSDKErrorCode.OppoVerifySessionError => "OppoVerifySessionError",
                OneSDKErrorCode.WechatUnifiedOrderError => "WechatUnifiedOrderError",
                OneSDKErrorCode.ProcessSDKPayResultError => "ProcessSDKPayResultError",
                OneSDKErrorCode.AliPayVerifyFailed => "AliPayVerifyFailed",
                OneSDKErrorCode.AliPayPayFailed => "AliPayPayFailed",
                OneSDKErrorCode.HonorVerifySignError => "HonorVerifySignError",
                OneSDKErrorCode.HonorPurchaseStateError => "HonorPurchaseStateError",
                OneSDKErrorCode.HonorVerifyPurchaseTokenError => "HonorVerifyPurchaseTokenError",
                OneSDKErrorCode.HonorAppIdNotMatch => "HonorAppIdNotMatch",
                OneSDKErrorCode.YYBPlatformError => "YYBPlatformError",
                OneSDKErrorCode.YYBVerifySessionError => "YYBVerifySessionError",
                OneSDKErrorCode.YYBQueryBalanceError => "YYBQueryBalanceError",
                OneSDKErrorCode.YYBPayFailed => "YYBPayFailed",
                OneSDKErrorCode.LenovoAccountNotVerified => "LenovoAccountNotVerified",
                OneSDKErrorCode.MeizuVerifySessionError => "MeizuVerifySessionError",
                OneSDKErrorCode.MeizuGetRealNameInfoError => "MeizuGetRealNameInfoError",
                OneSDKErrorCode.DownjoyCheckTokenError => "DownjoyCheckTokenError",
                OneSDKErrorCode.BaiduQueryOrderError => "BaiduQueryOrderError",
                OneSDKErrorCode.OneKeyLoginGetPhoneNumberFailed => "OneKeyLoginGetPhoneNumberFailed",
                OneSDKErrorCode.CallSDKMethodTimeout => "CallSDKMethodTimeout",
                OneSDKErrorCode.NickNameTooLong => "NickNameTooLong",
                OneSDKErrorCode.NickNameInvalid => "NickNameInvalid",
                OneSDKErrorCode.QQGetUnionIdError => "QQGetUnionIdError",
                OneSDKErrorCode.PermissionDenied => "PermissionDenied",
                OneSDKErrorCode.NoRealNameInfo => "NoRealNameInfo",
                OneSDKErrorCode.RoleIdNotNull => "RoleIdNotNull",
                OneSDKErrorCode.OrderNotified => "OrderNotified",
                OneSDKErrorCode.AppleIdentityTokenInvalid => "AppleIdentityTokenInvalid",
                OneSDKErrorCode.SignError => "SignError",
                OneSDKErrorCode.FunctionUnavailable => "FunctionUnavailable",
                OneSDKErrorCode.FunctionInMaintenance => "FunctionInMaintenance",
                OneSDKErrorCode.TooManyRequests => "TooManyRequests",
                OneSDKErrorCode.LoginCredentialInvalid => "LoginCredentialInvalid",
                OneSDKErrorCode.SmsSendLimit => "SmsSendLimit",
                OneSDKErrorCode.WXMiniLoginFailed => "WXMiniLoginFailed",
                OneSDKErrorCode.WXMiniGetSessionFailed => "WXMiniGetSessionFailed",
                OneSDKErrorCode.TimestampIncorrect => "TimestampIncorrect",
                OneSDKErrorCode.WechatMiniPayFailed => "WechatMiniPayFailed",
                OneSDKErrorCode.NotSupportQueryBalance => "NotSupportQueryBalance",
                OneSDKErrorCode.VKGetPublicInfoFailed => "VKGetPublicInfoFailed",
                OneSDKErrorCode.WechatPlaceOrderError => "WechatPlaceOrderError",
                OneSDKErrorCode.UnableUnregisterAccount => "UnableUnregisterAccount",
                OneSDKErrorCode.WXMiniSessionKeyExpired => "WXMiniSessionKeyExpired",
                OneSDKErrorCode.WXMiniOpenIdNotExist => "WXMiniOpenIdNotExist",
                OneSDKErrorCode.WXMiniSendSubscribeMessageFailed => "WXMiniSendSubscribeMessageFailed",
                OneSDKErrorCode.SendEmailFailed => "SendEmailFailed",
                OneSDKErrorCode.DbConcurrencyError => "DbConcurrencyError",
                OneSDKErrorCode.OrderAlreadyNotified => "OrderAlreadyNotified",
                OneSDKErrorCode.OrderPayWayError => "OrderPayWayError",
                OneSDKErrorCode.YYBPayTypeNotSupport => "YYBPayTypeNotSupport",
                OneSDKErrorCode.YYBCancelPayFailed => "YYBCancelPayFailed",
                OneSDKErrorCode.YYBGiveGameCoinFailed => "YYBGiveGameCoinFailed",
                OneSDKErrorCode.DYMiniGetSessionFailed => "DYMiniGetSessionFailed",
                OneSDKErrorCode.DYMiniGetAccessTokenFailed => "DYMiniGetAccessTokenFailed",
                OneSDKErrorCode.DYMiniQueryPayStateFailed => "DYMiniQueryPayStateFailed",
                OneSDKErrorCode.DownjoyQueryOrderError => "DownjoyQueryOrderError",
                OneSDKErrorCode.HonorConsumeProductError => "HonorConsumeProductError",
                OneSDKErrorCode.HonorGetAppAccessTokenError => "HonorGetAppAccessTokenError",
                OneSDKErrorCode.HuaweiVerifyTokenError => "HuaweiVerifyTokenError",
                OneSDKErrorCode.HuaweiGetAppAccessTokenError => "HuaweiGetAppAccessTokenError",
                OneSDKErrorCode.SelvabexVerifySessionError => "SelvabexVerifySessionError",
                OneSDKErrorCode.MeizuQueryOrderError => "MeizuQueryOrderError",
                OneSDKErrorCode.QihooVerifySessionError => "QihooVerifySessionError",
                OneSDKErrorCode.QihooPlaceOrderError => "QihooPlaceOrderError",
                OneSDKErrorCode.BaiduVerifySessionError => "BaiduVerifySessionError",
                OneSDKErrorCode.WXMiniMsgCheckFailed => "WXMiniMsgCheckFailed",
                OneSDKErrorCode.WXMiniGetUserRiskRankFailed => "WXMiniGetUserRiskRankFailed",
                OneSDKErrorCode.WXMiniUnionIdNotExist => "WXMiniUnionIdNotExist",
                OneSDKErrorCode.YYBPayParamMissing => "YYBPayParamMissing",
                OneSDKErrorCode.WXMiniQueryOrderFailed => "WXMiniQueryOrderFailed",
                OneSDKErrorCode.WXMiniParamMissing => "WXMiniParamMissing",
                OneSDKErrorCode.ExtraDataMissing => "ExtraDataMissing",
                OneSDKErrorCode.YYBPresentFailed => "YYBPresentFailed",
                OneSDKErrorCode.WechatGetCertificateError => "WechatGetCertificateError",
                OneSDKErrorCode.AccountInUnregisterCoolingPeriod => "AccountInUnregisterCoolingPeriod",
                OneSDKErrorCode.PlatformNotSupport => "PlatformNotSupport",
                OneSDKErrorCode.DatabaseCommandTimeout => "DatabaseCommandTimeout",
                OneSDKErrorCode.DatabaseTimeout => "DatabaseTimeout",
                OneSDKErrorCode.WXMiniDecryptDataFailed => "WXMiniDecryptDataFailed",
                _ => defaultValue ?? throw new System.ArgumentOutOfRangeException(nameof(states), states, null)
            };
        }

        /// <summary>
        /// IsDefined扩展方法 - 优化版本
        /// 快速定义检查版本 - 直接switch匹配，减少方法调用开销
        /// </summary>
        public static bool IsDefinedFast(this OneSDKErrorCode states)
        {
            // Returns true only for the 172 listed members and false for any other underlying
            // value, such as an int from outside that the enum does not declare. Unlike the
            // to-text methods, it never throws. A true result means ToStringFast, ToDisplayFast
            // and ToDescriptionFast each have an arm for the value and will not reach their
            // throwing discard arm. The value is switched on directly, so no boxing is needed,
            // unlike Enum.IsDefined(Type, object).
            return states switch {
                OneSDKErrorCode.CanNotConnectToServer => true,
                OneSDKErrorCode.Timeout => true,
                OneSDKErrorCode.RpcException => true,
                OneSDKErrorCode.DeliveryFailed => true,
                OneSDKErrorCode.ServerError => true,
                OneSDKErrorCode.DataProcessingError => true,
                OneSDKErrorCode.UnityWebRequestError => true,
                OneSDKErrorCode.NotInit => true,
                OneSDKErrorCode.GetGamePlayerInfoFailed => true,
                OneSDKErrorCode.SignInFailed => true,
                OneSDKErrorCode.SubmitExtraDataFailed => true,
                OneSDKErrorCode.IapNotSupport => true,
                OneSDKErrorCode.SDKAccountNotLogin => true,
                OneSDKErrorCode.IapEnvNotReady => true,
                OneSDKErrorCode.IapUserCancel => true,
                OneSDKErrorCode.IapFailed => true,
                OneSDKErrorCode.IapOwned => true,
                OneSDKErrorCode.IapConsumeFailed => true,
                OneSDKErrorCode.IapWaitComplete => true,
                OneSDKErrorCode.WXAppNotInstall => true,
                OneSDKErrorCode.QQAppNotInstall => true,
                OneSDKErrorCode.LaunchBillingFlowFailed => true,
                OneSDKErrorCode.ConsumeOrderFailed => true,
                OneSDKErrorCode.QueryUncompletedOrdersFailed => true,
                OneSDKErrorCode.ProductNotExistOrNotRequest => true,
                OneSDKErrorCode.LogoutFailed => true,
                OneSDKErrorCode.SwitchAccountFailed => true,
                OneSDKErrorCode.LoginInvalid => true,
                OneSDKErrorCode.RequestProductError => true,
                OneSDKErrorCode.CancelTwoStepPurchaseError => true,
                OneSDKErrorCode.InvalidParameters => true,
                OneSDKErrorCode.BillingServiceDisconnect => true,
                OneSDKErrorCode.IapFinished => true,
                OneSDKErrorCode.SignInCanceled => true,
                OneSDKErrorCode.SwitchLoginAccountType => true,
                OneSDKErrorCode.UserNotExist => true,
                OneSDKErrorCode.UserUnRegistered => true,
                OneSDKErrorCode.AccountOrPasswordIncorrect => true,
                OneSDKErrorCode.PasswordRequirementNotMet => true,
                OneSDKErrorCode.PhoneNotVerify => true,
                OneSDKErrorCode.EmailNotVerify => true,
                OneSDKErrorCode.EmailAlreadyRegistered => true,
                OneSDKErrorCode.GameNotSupport => true,
                OneSDKErrorCode.VerifyCodeIncorrect => true,
                OneSDKErrorCode.TokenInvalid => true,
                OneSDKErrorCode.VerifyCodeSendFailed => true,
                OneSDKErrorCode.UserIdIncorrect => true,
                OneSDKErrorCode.ApiParameterError => true,
                OneSDKErrorCode.AppNotExist => true,
                OneSDKErrorCode.InvalidIapSign => true,
                OneSDKErrorCode.ChannelNotExist => true,
                OneSDKErrorCode.ThirdPartAccountNotExist => true,
                OneSDKErrorCode.VerifySessionError => true,
                OneSDKErrorCode.IdCardNumberIncorrect => true,
                OneSDKErrorCode.ChineseNameIncorrect => true,
                OneSDKErrorCode.VerifyCodeSendTooFrequent => true,
                OneSDKErrorCode.RealNameVerified => true,
                OneSDKErrorCode.RealNameVerificationFailed => true,
                OneSDKErrorCode.PhoneNumberAlreadyInUse => true,
                OneSDKErrorCode.EmailAlreadyInUse => true,
                OneSDKErrorCode.UserNameAlreadyInUse => true,
                OneSDKErrorCode.AccountInactive => true,
                OneSDKErrorCode.AccountDifferent => true,
                OneSDKErrorCode.PhoneBound => true,
                OneSDKErrorCode.EmailBound => true,
                OneSDKErrorCode.GameAccountBanned => true,
                OneSDKErrorCode.CanNotBindingWhenUserIdExist => true,
                OneSDKErrorCode.UnableUnregisterNullAccount => true,
                OneSDKErrorCode.UnableUnregisterBoundAccount => true,
                OneSDKErrorCode.AlreadyUnregistered => true,
                OneSDKErrorCode.GuestAccountAlreadyBoundUseOfficialAccount => true,
                OneSDKErrorCode.CanBindingOnlyOnce => true,
                OneSDKErrorCode.BindingAccountError => true,
                OneSDKErrorCode.PhoneNumberInvalid => true,
                OneSDKErrorCode.EmailInvalid => true,
                OneSDKErrorCode.OrderNotExist => true,
                OneSDKErrorCode.OrderAlreadyPaid => true,
                OneSDKErrorCode.CouponNotExist => true,
                OneSDKErrorCode.CouponAlreadyUsed => true,
                OneSDKErrorCode.CouponExpired => true,
                OneSDKErrorCode.CouponMinOrderAmountError => true,
                OneSDKErrorCode.OrderNotUnPaid => true,
                OneSDKErrorCode.OrderNotPaid => true,
                OneSDKErrorCode.OrderNotTestPay => true,
                OneSDKErrorCode.AccountBalanceNotEnough => true,
                OneSDKErrorCode.OrderNoDuplicate => true,
                OneSDKErrorCode.ThirdPartSDKLoginFailed => true,
                OneSDKErrorCode.SDKGetPlayerInfoFailed => true,
                OneSDKErrorCode.SDKAccountDifferent => true,
                OneSDKErrorCode.SDKMethodNotSupport => true,
                OneSDKErrorCode.GetWechatAccessTokenError => true,
                OneSDKErrorCode.GetWechatUserInfoError => true,
                OneSDKErrorCode.MiVerifySessionError => true,
                OneSDKErrorCode.OppoVerifySessionError => true,
                OneSDKErrorCode.WechatUnifiedOrderError => true,
                OneSDKErrorCode.ProcessSDKPayResultError => true,
                OneSDKErrorCode.AliPayVerifyFailed => true,
                OneSDKErrorCode.AliPayPayFailed => true,
                OneSDKErrorCode.HonorVerifySignError => true,
                OneSDKErrorCode.HonorPurchaseStateError => true,
                OneSDKErrorCode.HonorVerifyPurchaseTokenError => true,
                OneSDKErrorCode.HonorAppIdNotMatch => true,
                OneSDKErrorCode.YYBPlatformError => true,
                OneSDKErrorCode.YYBVerifySessionError => true,
                OneSDKErrorCode.YYBQueryBalanceError => true,
                OneSDKErrorCode.YYBPayFailed => true,
                OneSDKErrorCode.LenovoAccountNotVerified => true,
                OneSDKErrorCode.MeizuVerifySessionError => true,
                OneSDKErrorCode.MeizuGetRealNameInfoError => true,
                OneSDKErrorCode.DownjoyCheckTokenError => true,
                OneSDKErrorCode.BaiduQueryOrderError => true,
                OneSDKErrorCode.OneKeyLoginGetPhoneNumberFailed => true,
                OneSDKErrorCode.CallSDKMethodTimeout => true,
                OneSDKErrorCode.NickNameTooLong => true,
                OneSDKErrorCode.NickNameInvalid => true,
                OneSDKErrorCode.QQGetUnionIdError => true,
                OneSDKErrorCode.PermissionDenied => true,
                OneSDKErrorCode.NoRealNameInfo => true,
                OneSDKErrorCode.RoleIdNotNull => true,
                OneSDKErrorCode.OrderNotified => true,
                OneSDKErrorCode.AppleIdentityTokenInvalid => true,
                OneSDKErrorCode.SignError => true,
                OneSDKErrorCode.FunctionUnavailable => true,
                OneSDKErrorCode.FunctionInMaintenance => true,
                OneSDKErrorCode.TooManyRequests => true,
                OneSDKErrorCode.LoginCredentialInvalid => true,
                OneSDKErrorCode.SmsSendLimit => true,
                OneSDKErrorCode.WXMiniLoginFailed => true,
                OneSDKErrorCode.WXMiniGetSessionFailed => true,
                OneSDKErrorCode.TimestampIncorrect => true,
                OneSDKErrorCode.WechatMiniPayFailed => true,
                OneSDKErrorCode.NotSupportQueryBalance => true,
                OneSDKErrorCode.VKGetPublicInfoFailed => true,
                OneSDKErrorCode.WechatPlaceOrderError => true,
                OneSDKErrorCode.UnableUnregisterAccount => true,
                OneSDKErrorCode.WXMiniSessionKeyExpired => true,
                OneSDKErrorCode.WXMiniOpenIdNotExist => true,
                OneSDKErrorCode.WXMiniSendSubscribeMessageFailed => true,
                OneSDKErrorCode.SendEmailFailed => true,
                OneSDKErrorCode.DbConcurrencyError => true,
                OneSDKErrorCode.OrderAlreadyNotified => true,
                OneSDKErrorCode.OrderPayWayError => true,
                OneSDKErrorCode.YYBPayTypeNotSupport => true,
                OneSDKErrorCode.YYBCancelPayFailed => true,
                OneSDKErrorCode.YYBGiveGameCoinFailed => true,
                OneSDKErrorCode.DYMiniGetSessionFailed => true,
                OneSDKErrorCode.DYMiniGetAccessTokenFailed => true,
                OneSDKErrorCode.DYMiniQueryPayStateFailed => true,
                OneSDKErrorCode.DownjoyQueryOrderError => true,
                OneSDKErrorCode.HonorConsumeProductError => true,
                OneSDKErrorCode.HonorGetAppAccessTokenError => true,
                OneSDKErrorCode.HuaweiVerifyTokenError => true,
                OneSDKErrorCode.HuaweiGetAppAccessTokenError => true,
                OneSDKErrorCode.SelvabexVerifySessionError => true,
                OneSDKErrorCode.MeizuQueryOrderError => true,
                OneSDKErrorCode.QihooVerifySessionError => true,
                OneSDKErrorCode.QihooPlaceOrderError => true,
                OneSDKErrorCode.BaiduVerifySessionError => true,
                OneSDKErrorCode.WXMiniMsgCheckFailed => true,
                OneSDKErrorCode.WXMiniGetUserRiskRankFailed => true,
                OneSDKErrorCode.WXMiniUnionIdNotExist => true,
                OneSDKErrorCode.YYBPayParamMissing => true,
                OneSDKErrorCode.WXMiniQueryOrderFailed => true,
                OneSDKErrorCode.WXMiniParamMissing => true,
                OneSDKErrorCode.ExtraDataMissing => true,
                OneSDKErrorCode.YYBPresentFailed => true,
                OneSDKErrorCode.WechatGetCertificateError => true,
                OneSDKErrorCode.AccountInUnregisterCoolingPeriod => true,
                OneSDKErrorCode.PlatformNotSupport => true,
                OneSDKErrorCode.DatabaseCommandTimeout => true,
                OneSDKErrorCode.DatabaseTimeout => true,
                OneSDKErrorCode.WXMiniDecryptDataFailed => true,
                _ => false
            };
        }

        /// <summary>
        /// IsDefined扩展方法 - 优化版本
        /// 字符串版本 - 直接switch匹配，零GC分配
        /// </summary>
        public static bool IsDefinedFast(string states)
        {
            // Checks an identifier, not a display text, with exact, case-sensitive matching. Its
            // answer is the same as the bool from TryParse, but it does not produce the value.
            // Null or unknown text gives false, and nothing is thrown. This is a plain static
            // method rather than an extension, so it is called as
            // OneSDKErrorCodeExtensions.IsDefinedFast(s). For example, IsDefinedFast("IapOwned")
            // is true, while IsDefinedFast("Iap已经拥有"), the display text of the same member, is
            // false.
            return states switch {
                "CanNotConnectToServer" => true,
                "Timeout" => true,
                "RpcException" => true,
                "DeliveryFailed" => true,
                "ServerError" => true,
                "DataProcessingError" => true,
                "UnityWebRequestError" => true,
                "NotInit" => true,
                "GetGamePlayerInfoFailed" => true,
                "SignInFailed" => true,
                "SubmitExtraDataFailed" => true,
                "IapNotSupport" => true,
                "SDKAccountNotLogin" => true,
                "IapEnvNotReady" => true,
                "IapUserCancel" => true,
                "IapFailed" => true,
                "IapOwned" => true,
                "IapConsumeFailed" => true,
                "IapWaitComplete" => true,
                "WXAppNotInstall" => true,
                "QQAppNotInstall" => true,
                "LaunchBillingFlowFailed" => true,
                "ConsumeOrderFailed" => true,
                "QueryUncompletedOrdersFailed" => true,
                "ProductNotExistOrNotRequest" => true,
                "LogoutFailed" => true,
                "SwitchAccountFailed" => true,
                "LoginInvalid" => true,
                "RequestProductError" => true,
                "CancelTwoStepPurchaseError" => true,
                "InvalidParameters" => true,
                "BillingServiceDisconnect" => true,
                "IapFinished" => true,
                "SignInCanceled" => true,
                "SwitchLoginAccountType" => true,
                "UserNotExist" => true,
                "UserUnRegistered" => true,
                "AccountOrPasswordIncorrect" => true,
                "PasswordRequirementNotMet" => true,
                "PhoneNotVerify" => true,
                "EmailNotVerify" => true,
                "EmailAlreadyRegistered" => true,
                "GameNotSupport" => true,
                "VerifyCodeIncorrect" => true,
                "TokenInvalid" => true,
                "VerifyCodeSendFailed" => true,
                "UserIdIncorrect" => true,
                "ApiParameterError" => true,
                "AppNotExist" => true,
                "InvalidIapSign" => true,
                "ChannelNotExist" => true,
                "ThirdPartAccountNotExist" => true,
                "VerifySessionError" => true,
                "IdCardNumberIncorrect" => true,
                "ChineseNameIncorrect" => true,
                "VerifyCodeSendTooFrequent" => true,
                "RealNameVerified" => true,
                "RealNameVerificationFailed" => true,
                "PhoneNumberAlreadyInUse" => true,
                "EmailAlreadyInUse" => true,
                "UserNameAlreadyInUse" => true,
                "AccountInactive" => true,
                "AccountDifferent" => true,
                "PhoneBound" => true,
                "EmailBound" => true,
                "GameAccountBanned" => true,
                "CanNotBindingWhenUserIdExist" => true,
                "UnableUnregisterNullAccount" => true,
                "UnableUnregisterBoundAccount" => true,
                "AlreadyUnregistered" => true,
                "GuestAccountAlreadyBoundUseOfficialAccount" => true,
                "CanBindingOnlyOnce" => true,
                "BindingAccountError" => true,
                "PhoneNumberInvalid" => true,
                "EmailInvalid" => true,
                "OrderNotExist" => true,
                "OrderAlreadyPaid" => true,
                "CouponNotExist" => true,
                "CouponAlreadyUsed" => true,
                "CouponExpired" => true,
                "CouponMinOrderAmountError" => true,
                "OrderNotUnPaid" => true,
                "OrderNotPaid" => true,
                "OrderNotTestPay" => true,
                "AccountBalanceNotEnough" => true,
                "OrderNoDuplicate" => true,
                "ThirdPartSDKLoginFailed" => true,
                "SDKGetPlayerInfoFailed" => true,
                "SDKAccountDifferent" => true,
                "SDKMethodNotSupport" => true,
                "GetWechatAccessTokenError" => true,
                "GetWechatUserInfoError" => true,
                "MiVerifySessionError" => true,
                "OppoVerifySessionError" => true,
                "WechatUnifiedOrderError" => true,
                "ProcessSDKPayResultError" => true,
                "AliPayVerifyFailed" => true,
                "AliPayPayFailed" => true,
                "HonorVerifySignError" => true,
                "HonorPurchaseStateError" => true,
                "HonorVerifyPurchaseTokenError" => true,
                "HonorAppIdNotMatch" => true,
                "YYBPlatformError" => true,
                "YYBVerifySessionError" => true,
                "YYBQueryBalanceError" => true,
                "YYBPayFailed" => true,
                "LenovoAccountNotVerified" => true,
                "MeizuVerifySessionError" => true,
                "MeizuGetRealNameInfoError" => true,
                "DownjoyCheckTokenError" => true,
                "BaiduQueryOrderError" => true,
                "OneKeyLoginGetPhoneNumberFailed" => true,
                "CallSDKMethodTimeout" => true,
                "NickNameTooLong" => true,
                "NickNameInvalid" => true,
                "QQGetUnionIdError" => true,
                "PermissionDenied" => true,
                "NoRealNameInfo" => true,
                "RoleIdNotNull" => true,
                "OrderNotified" => true,
                "AppleIdentityTokenInvalid" => true,
                "SignError" => true,
                "FunctionUnavailable" => true,
                "FunctionInMaintenance" => true,
                "TooManyRequests" => true,
                "LoginCredentialInvalid" => true,
                "SmsSendLimit" => true,
                "WXMiniLoginFailed" => true,
                "WXMiniGetSessionFailed" => true,
                "TimestampIncorrect" => true,
                "WechatMiniPayFailed" => true,
                "NotSupportQueryBalance" => true,
                "VKGetPublicInfoFailed" => true,
                "WechatPlaceOrderError" => true,
                "UnableUnregisterAccount" => true,
                "WXMiniSessionKeyExpired" => true,
                "WXMiniOpenIdNotExist" => true,
                "WXMiniSendSubscribeMessageFailed" => true,
                "SendEmailFailed" => true,
                "DbConcurrencyError" => true,
                "OrderAlreadyNotified" => true,
                "OrderPayWayError" => true,
                "YYBPayTypeNotSupport" => true,
                "YYBCancelPayFailed" => true,
                "YYBGiveGameCoinFailed" => true,
                "DYMiniGetSessionFailed" => true,
                "DYMiniGetAccessTokenFailed" => true,
                "DYMiniQueryPayStateFailed" => true,
                "DownjoyQueryOrderError" => true,
                "HonorConsumeProductError" => true,
                "HonorGetAppAccessTokenError" => true,
                "HuaweiVerifyTokenError" => true,
                "HuaweiGetAppAccessTokenError" => true,
                "SelvabexVerifySessionError" => true,
                "MeizuQueryOrderError" => true,
                "QihooVerifySessionError" => true,
                "QihooPlaceOrderError" => true,
                "BaiduVerifySessionError" => true,
                "WXMiniMsgCheckFailed" => true,
                "WXMiniGetUserRiskRankFailed" => true,
                "WXMiniUnionIdNotExist" => true,
                "YYBPayParamMissing" => true,
                "WXMiniQueryOrderFailed" => true,
                "WXMiniParamMissing" => true,
                "ExtraDataMissing" => true,
                "YYBPresentFailed" => true,
                "WechatGetCertificateError" => true,
                "AccountInUnregisterCoolingPeriod" => true,
                "PlatformNotSupport" => true,
                "DatabaseCommandTimeout" => true,
                "DatabaseTimeout" => true,
                "WXMiniDecryptDataFailed" => true,
                _ => false
            };
        }

        /// <summary>
        /// 获取显示名
        /// 高性能版本 - 零GC分配，直接switch匹配
        /// </summary>
        public static string ToDisplayFast(this OneSDKErrorCode states, string defaultValue = null)
        {
            // Returns the text meant for people, mostly in Chinese. Some members show their
            // English identifier instead, including UnityWebRequestError, WXAppNotInstall,
            // QQAppNotInstall, the run from LaunchBillingFlowFailed to IapFinished,
            // VerifySessionError, AccountInactive and AccountDifferent. The texts are not unique:
            // MiVerifySessionError and OppoVerifySessionError share one, as do OrderNotified and
            // OrderAlreadyNotified, and YYBGiveGameCoinFailed and YYBPresentFailed, so a text
            // can't be mapped back to a code. The arms carry the same strings as
            // DisplayNamesDictionary, but they are separate copies, and editing one leaves the
            // other unchanged. Unlisted values follow the fallback-or-throw rule of ToStringFast.
            return states switch {
                OneSDKErrorCode.CanNotConnectToServer => "无法连接到服务器",
                OneSDKErrorCode.Timeout => "请求超时",
                OneSDKErrorCode.RpcException => "Rpc请求异常",
                OneSDKErrorCode.DeliveryFailed => "发货失败",
                OneSDKErrorCode.ServerError => "服务端错误",
                OneSDKErrorCode.DataProcessingError => "数据处理错误",
                OneSDKErrorCode.UnityWebRequestError => "UnityWebRequestError",
                OneSDKErrorCode.NotInit => "未初始化",
                OneSDKErrorCode.GetGamePlayerInfoFailed => "获取游戏玩家信息失败的错误代码",
                OneSDKErrorCode.SignInFailed => "登录失败",
                OneSDKErrorCode.SubmitExtraDataFailed => "上传角色数据错误",
                OneSDKErrorCode.IapNotSupport => "Iap不支持",
                OneSDKErrorCode.SDKAccountNotLogin => "SDK账号未登录",
                OneSDKErrorCode.IapEnvNotReady => "Iap环境未就绪",
                OneSDKErrorCode.IapUserCancel => "Iap购买取消",
                OneSDKErrorCode.IapFailed => "Iap购买失败",
                OneSDKErrorCode.IapOwned => "Iap已经拥有",
                OneSDKErrorCode.IapConsumeFailed => "Iap消耗失败",
                OneSDKErrorCode.IapWaitComplete => "Iap购买等待",
                OneSDKErrorCode.WXAppNotInstall => "WXAppNotInstall",
                OneSDKErrorCode.QQAppNotInstall => "QQAppNotInstall",
                OneSDKErrorCode.LaunchBillingFlowFailed => "LaunchBillingFlowFailed",
                OneSDKErrorCode.ConsumeOrderFailed => "ConsumeOrderFailed",
                OneSDKErrorCode.QueryUncompletedOrdersFailed => "QueryUncompletedOrdersFailed",
                OneSDKErrorCode.ProductNotExistOrNotRequest => "ProductNotExistOrNotRequest",
                OneSDKErrorCode.LogoutFailed => "LogoutFailed",
                OneSDKErrorCode.SwitchAccountFailed => "SwitchAccountFailed",
                OneSDKErrorCode.LoginInvalid => "LoginInvalid",
                OneSDKErrorCode.RequestProductError => "RequestProductError",
                OneSDKErrorCode.CancelTwoStepPurchaseError => "CancelTwoStepPurchaseError",
                OneSDKErrorCode.InvalidParameters => "InvalidParameters",
                OneSDKErrorCode.BillingServiceDisconnect => "BillingServiceDisconnect",
                OneSDKErrorCode.IapFinished => "IapFinished",
                OneSDKErrorCode.SignInCanceled => "登录取消",
                OneSDKErrorCode.SwitchLoginAccountType => "切换登录类型",
                OneSDKErrorCode.UserNotExist => "用户不存在",
                OneSDKErrorCode.UserUnRegistered => "用户已注销",
                OneSDKErrorCode.AccountOrPasswordIncorrect => "账号或密码错误",
                OneSDKErrorCode.PasswordRequirementNotMet => "密码不符合要求",
                OneSDKErrorCode.PhoneNotVerify => "手机号未验证",
                OneSDKErrorCode.EmailNotVerify => "邮箱未验证",
                OneSDKErrorCode.EmailAlreadyRegistered => "邮箱已注册",
                OneSDKErrorCode.GameNotSupport => "当前游戏不支持",
                OneSDKErrorCode.VerifyCodeIncorrect => "验证码错误",
                OneSDKErrorCode.TokenInvalid => "Token无效",
                OneSDKErrorCode.VerifyCodeSendFailed => "验证码发送失败",
                OneSDKErrorCode.UserIdIncorrect => "UserId错误",
                OneSDKErrorCode.ApiParameterError => "参数错误",
                OneSDKErrorCode.AppNotExist => "应用不存在",
                OneSDKErrorCode.InvalidIapSign => "Iap签名错误",
                OneSDKErrorCode.ChannelNotExist => "渠道不存在",
                OneSDKErrorCode.ThirdPartAccountNotExist => "三方账号不存在",
                OneSDKErrorCode.VerifySessionError => "VerifySessionError",
                OneSDKErrorCode.IdCardNumberIncorrect => "身份证号码错误",
                OneSDKErrorCode.ChineseNameIncorrect => "不是有效的姓名",
                OneSDKErrorCode.VerifyCodeSendTooFrequent => "验证码发送过于频繁",
                OneSDKErrorCode.RealNameVerified => "已经实名认证",
                OneSDKErrorCode.RealNameVerificationFailed => "实名认证失败",
                OneSDKErrorCode.PhoneNumberAlreadyInUse => "手机号已被使用",
                OneSDKErrorCode.EmailAlreadyInUse => "邮箱已被使用",
                OneSDKErrorCode.UserNameAlreadyInUse => "用户名已被使用",
                OneSDKErrorCode.AccountInactive => "AccountInactive",
                OneSDKErrorCode.AccountDifferent => "AccountDifferent",
                OneSDKErrorCode.PhoneBound => "手机号已绑定",
                OneSDKErrorCode.EmailBound => "邮箱已绑定",
                OneSDKErrorCode.GameAccountBanned => "游戏账号被封禁",
                OneSDKErrorCode.CanNotBindingWhenUserIdExist => "UserId已经存在，无法绑定",
                OneSDKErrorCode.UnableUnregisterNullAccount => "无法注销空账号",
                OneSDKErrorCode.UnableUnregisterBoundAccount => "无法注销绑定的账号",
                OneSDKErrorCode.AlreadyUnregistered => "已经注销",
                OneSDKErrorCode.GuestAccountAlreadyBoundUseOfficialAccount => "游客账号已经绑定,请使用官方账号登录",
                OneSDKErrorCode.CanBindingOnlyOnce => "账号只能被绑定一次",
                OneSDKErrorCode.BindingAccountError => "绑定账号错误",
                OneSDKErrorCode.PhoneNumberInvalid => "手机号格式错误",
                OneSDKErrorCode.EmailInvalid => "邮箱格式错误",
                OneSDKErrorCode.OrderNotExist => "订单不存在",
                OneSDKErrorCode.OrderAlreadyPaid => "订单已支付",
                OneSDKErrorCode.CouponNotExist => "优惠券不存在",
                OneSDKErrorCode.CouponAlreadyUsed => "优惠券已使用",
                OneSDKErrorCode.CouponExpired => "优惠券已过期",
                OneSDKErrorCode.CouponMinOrderAmountError => "订单金额不满足优惠券使用条件",
                OneSDKErrorCode.OrderNotUnPaid => "订单不处于未支付状态",
                OneSDKErrorCode.OrderNotPaid => "订单未支付",
                OneSDKErrorCode.OrderNotTestPay => "订单不是测试支付",
                OneSDKErrorCode.AccountBalanceNotEnough => "账户余额不足",
                OneSDKErrorCode.OrderNoDuplicate => "订单号重复",
                OneSDKErrorCode.ThirdPartSDKLoginFailed => "第三方渠道SDK登录失败",
                OneSDKErrorCode.SDKGetPlayerInfoFailed => "渠道获取用户信息失败",
                OneSDKErrorCode.SDKAccountDifferent => "SDK账号不一致",
                OneSDKErrorCode.SDKMethodNotSupport => "SDK方法不支持",
                OneSDKErrorCode.GetWechatAccessTokenError => "获取微信AccessToken错误",
                OneSDKErrorCode.GetWechatUserInfoError => "获取微信UserInfo错误",
                OneSDKErrorCode.MiVerifySessionError => "验证Session失败",
                OneSDKErrorCode.OppoVerifySessionError => "验证Session失败",
                OneSDKErrorCode.WechatUnifiedOrderError => "微信统一下单失败",
                OneSDKErrorCode.ProcessSDKPayResultError => "验证SDK支付结果错误",
                OneSDKErrorCode.AliPayVerifyFailed => "支付宝验签失败",
                OneSDKErrorCode.AliPayPayFailed => "支付宝支付失败",
                OneSDKErrorCode.HonorVerifySignError => "荣耀结果验签失败",
                OneSDKErrorCode.HonorPurchaseStateError => "荣耀购买状态错误",
                OneSDKErrorCode.HonorVerifyPurchaseTokenError => "荣耀验证购买Token错误",
                OneSDKErrorCode.HonorAppIdNotMatch => "荣耀AppId不匹配",
                OneSDKErrorCode.YYBPlatformError => "不支持的应用宝平台类型",
                OneSDKErrorCode.YYBVerifySessionError => "应用宝登录验证失败",
                OneSDKErrorCode.YYBQueryBalanceError => "应用宝查询余额失败",
                OneSDKErrorCode.YYBPayFailed => "应用宝消耗游戏币失败",
                OneSDKErrorCode.LenovoAccountNotVerified => "联想账号未激活",
                OneSDKErrorCode.MeizuVerifySessionError => "魅族Session校验失败",
                OneSDKErrorCode.MeizuGetRealNameInfoError => "魅族获取实名信息失败",
                OneSDKErrorCode.DownjoyCheckTokenError => "当乐Token验证失败",
                OneSDKErrorCode.BaiduQueryOrderError => "百度查询订单失败",
                OneSDKErrorCode.OneKeyLoginGetPhoneNumberFailed => "一键登录获取手机号失败",
                OneSDKErrorCode.CallSDKMethodTimeout => "调用SDK方法超时",
                OneSDKErrorCode.NickNameTooLong => "昵称长度超过限制",
                OneSDKErrorCode.NickNameInvalid => "昵称包含敏感词",
                OneSDKErrorCode.QQGetUnionIdError => "QQ获取UnionId错误",
                OneSDKErrorCode.PermissionDenied => "权限不够",
                OneSDKErrorCode.NoRealNameInfo => "无实名信息",
                OneSDKErrorCode.RoleIdNotNull => "已有数据不能绑定",
                OneSDKErrorCode.OrderNotified => "订单已发货",
                OneSDKErrorCode.AppleIdentityTokenInvalid => "Apple Token 无效",
                OneSDKErrorCode.SignError => "签名错误",
                OneSDKErrorCode.FunctionUnavailable => "功能不可用",
                OneSDKErrorCode.FunctionInMaintenance => "功能维护中",
                OneSDKErrorCode.TooManyRequests => "请求过于频繁，请稍后再试",
                OneSDKErrorCode.LoginCredentialInvalid => "登录凭据失效",
                OneSDKErrorCode.SmsSendLimit => "短信发送限流",
                OneSDKErrorCode.WXMiniLoginFailed => "微信小游戏登录失败",
                OneSDKErrorCode.WXMiniGetSessionFailed => "微信小程序获取session失败",
                OneSDKErrorCode.TimestampIncorrect => "时间戳异常,时间不准确",
                OneSDKErrorCode.WechatMiniPayFailed => "微信小程序支付失败",
                OneSDKErrorCode.NotSupportQueryBalance => "不支持查询余额",
                OneSDKErrorCode.VKGetPublicInfoFailed => "VK获取用户信息失败",
                OneSDKErrorCode.WechatPlaceOrderError => "微信下单失败",
                OneSDKErrorCode.UnableUnregisterAccount => "无法注销账号",
                OneSDKErrorCode.WXMiniSessionKeyExpired => "微信小程序SessionKey缓存过期",
                OneSDKErrorCode.WXMiniOpenIdNotExist => "微信小程序 OpenId 不存在",
                OneSDKErrorCode.WXMiniSendSubscribeMessageFailed => "微信小程序发送订阅消息失败",
                OneSDKErrorCode.SendEmailFailed => "发送邮件失败",
                OneSDKErrorCode.DbConcurrencyError => "数据库并发错误",
                OneSDKErrorCode.OrderAlreadyNotified => "订单已发货",
                OneSDKErrorCode.OrderPayWayError => "订单支付方式不正确",
                OneSDKErrorCode.YYBPayTypeNotSupport => "应用宝支付模式不支持",
                OneSDKErrorCode.YYBCancelPayFailed => "应用宝取消支付失败",
                OneSDKErrorCode.YYBGiveGameCoinFailed => "应用宝赠送游戏币失败",
                OneSDKErrorCode.DYMiniGetSessionFailed => "抖音小程序获取session失败",
                OneSDKErrorCode.DYMiniGetAccessTokenFailed => "抖音小程序获取AccessToken失败",
                OneSDKErrorCode.DYMiniQueryPayStateFailed => "抖音小程序获取查询订单状态失败",
                OneSDKErrorCode.DownjoyQueryOrderError => "当乐查询订单失败",
                OneSDKErrorCode.HonorConsumeProductError => "荣耀消耗商品失败",
                OneSDKErrorCode.HonorGetAppAccessTokenError => "荣耀获取AccessToken错误",
                OneSDKErrorCode.HuaweiVerifyTokenError => "华为验证Token失败",
                OneSDKErrorCode.HuaweiGetAppAccessTokenError => "华为获取AccessToken失败",
                OneSDKErrorCode.SelvabexVerifySessionError => "SelvabexVerifySession失败",
                OneSDKErrorCode.MeizuQueryOrderError => "魅族查询订单失败",
                OneSDKErrorCode.QihooVerifySessionError => "360验证Session失败",
                OneSDKErrorCode.QihooPlaceOrderError => "360下单失败",
                OneSDKErrorCode.BaiduVerifySessionError => "百度验证Session失败",
                OneSDKErrorCode.WXMiniMsgCheckFailed => "微信小程序文本内容安全识别失败",
                OneSDKErrorCode.WXMiniGetUserRiskRankFailed => "微信获取用户风险等级失败",
                OneSDKErrorCode.WXMiniUnionIdNotExist => "微信小程序 UnionId 不存在",
                OneSDKErrorCode.YYBPayParamMissing => "应用宝支付参数缺失",
                OneSDKErrorCode.WXMiniQueryOrderFailed => "微信小程序查询订单失败",
                OneSDKErrorCode.WXMiniParamMissing => "微信小程序参数缺失",
                OneSDKErrorCode.ExtraDataMissing => "额外参数缺失",
                OneSDKErrorCode.YYBPresentFailed => "应用宝赠送游戏币失败",
                OneSDKErrorCode.WechatGetCertificateError => "微信获取平台证书失败",
                OneSDKErrorCode.AccountInUnregisterCoolingPeriod => "账号处于注销冷静期",
                OneSDKErrorCode.PlatformNotSupport => "当前平台不支持",
                OneSDKErrorCode.DatabaseCommandTimeout => "数据库命令超时",
                OneSDKErrorCode.DatabaseTimeout => "数据库超时",
                OneSDKErrorCode.WXMiniDecryptDataFailed => "微信小程序数据解密失败",
                _ => defaultValue ?? throw new System.ArgumentOutOfRangeException(nameof(states), states, null)
            };
        }

        /// <summary>
        /// 获取描述
        /// 高性能版本 - 零GC分配，直接switch匹配
        /// </summary>
        public static string ToDescriptionFast(this OneSDKErrorCode states, string defaultValue = null)
        {
            // For every listed member this returns the same string as ToStringFast, because each
            // description arm is the member's identifier, as is each value in
            // DisplayDescriptionsDictionary. The arms and that dictionary are separate copies, so
            // changing a description means editing both. Unlisted values return defaultValue when
            // it is non-null and otherwise throw ArgumentOutOfRangeException for the states
            // parameter.
            return states switch {
                OneSDKErrorCode.CanNotConnectToServer => "CanNotConnectToServer",
                OneSDKErrorCode.Timeout => "Timeout",
                OneSDKErrorCode.RpcException => "RpcException",
                OneSDKErrorCode.DeliveryFailed => "DeliveryFailed",
                OneSDKErrorCode.ServerError => "ServerError",
                OneSDKErrorCode.DataProcessingError => "DataProcessingError",
                OneSDKErrorCode.UnityWebRequestError => "UnityWebRequestError",
                OneSDKErrorCode.NotInit => "NotInit",
                OneSDKErrorCode.GetGamePlayerInfoFailed => "GetGamePlayerInfoFailed",
                OneSDKErrorCode.SignInFailed => "SignInFailed",
                OneSDKErrorCode.SubmitExtraDataFailed => "SubmitExtraDataFailed",
                OneSDKErrorCode.IapNotSupport => "IapNotSupport",
                OneSDKErrorCode.SDKAccountNotLogin => "SDKAccountNotLogin",
                OneSDKErrorCode.IapEnvNotReady => "IapEnvNotReady",
                OneSDKErrorCode.IapUserCancel => "IapUserCancel",
                OneSDKErrorCode.IapFailed => "IapFailed",
                OneSDKErrorCode.IapOwned => "IapOwned",
                OneSDKErrorCode.IapConsumeFailed => "IapConsumeFailed",
                OneSDKErrorCode.IapWaitComplete => "IapWaitComplete",
                OneSDKErrorCode.WXAppNotInstall => "WXAppNotInstall",
                OneSDKErrorCode.QQAppNotInstall => "QQAppNotInstall",
                OneSDKErrorCode.LaunchBillingFlowFailed => "LaunchBillingFlowFailed",
                OneSDKErrorCode.ConsumeOrderFailed => "ConsumeOrderFailed",
                OneSDKErrorCode.QueryUncompletedOrdersFailed => "QueryUncompletedOrdersFailed",
                OneSDKErrorCode.ProductNotExistOrNotRequest => "ProductNotExistOrNotRequest",
                OneSDKErrorCode.LogoutFailed => "LogoutFailed",
                OneSDKErrorCode.SwitchAccountFailed => "SwitchAccountFailed",
                OneSDKErrorCode.LoginInvalid => "LoginInvalid",
                OneSDKErrorCode.RequestProductError => "RequestProductError",
                OneSDKErrorCode.CancelTwoStepPurchaseError => "CancelTwoStepPurchaseError",
                OneSDKErrorCode.InvalidParameters => "InvalidParameters",
                OneSDKErrorCode.BillingServiceDisconnect => "BillingServiceDisconnect",
                OneSDKErrorCode.IapFinished => "IapFinished",
                OneSDKErrorCode.SignInCanceled => "SignInCanceled",
                OneSDKErrorCode.SwitchLoginAccountType => "SwitchLoginAccountType",
                OneSDKErrorCode.UserNotExist => "UserNotExist",
                OneSDKErrorCode.UserUnRegistered => "UserUnRegistered",
                OneSDKErrorCode.AccountOrPasswordIncorrect => "AccountOrPasswordIncorrect",
                OneSDKErrorCode.PasswordRequirementNotMet => "PasswordRequirementNotMet",
                OneSDKErrorCode.PhoneNotVerify => "PhoneNotVerify",
                OneSDKErrorCode.EmailNotVerify => "EmailNotVerify",
                OneSDKErrorCode.EmailAlreadyRegistered => "EmailAlreadyRegistered",
                OneSDKErrorCode.GameNotSupport => "GameNotSupport",
                OneSDKErrorCode.VerifyCodeIncorrect => "VerifyCodeIncorrect",
                OneSDKErrorCode.TokenInvalid => "TokenInvalid",
                OneSDKErrorCode.VerifyCodeSendFailed => "VerifyCodeSendFailed",
                OneSDKErrorCode.UserIdIncorrect => "UserIdIncorrect",
                OneSDKErrorCode.ApiParameterError => "ApiParameterError",
                OneSDKErrorCode.AppNotExist => "AppNotExist",
                OneSDKErrorCode.InvalidIapSign => "InvalidIapSign",
                OneSDKErrorCode.ChannelNotExist => "ChannelNotExist",
                OneSDKErrorCode.ThirdPartAccountNotExist => "ThirdPartAccountNotExist",
                OneSDKErrorCode.VerifySessionError => "VerifySessionError",
                OneSDKErrorCode.IdCardNumberIncorrect => "IdCardNumberIncorrect",
                OneSDKErrorCode.ChineseNameIncorrect => "ChineseNameIncorrect",
                OneSDKErrorCode.VerifyCodeSendTooFrequent => "VerifyCodeSendTooFrequent",
                OneSDKErrorCode.RealNameVerified => "RealNameVerified",
                OneSDKErrorCode.RealNameVerificationFailed => "RealNameVerificationFailed",
                OneSDKErrorCode.PhoneNumberAlreadyInUse => "PhoneNumberAlreadyInUse",
                OneSDKErrorCode.EmailAlreadyInUse => "EmailAlreadyInUse",
                OneSDKErrorCode.UserNameAlreadyInUse => "UserNameAlreadyInUse",
                OneSDKErrorCode.AccountInactive => "AccountInactive",
                OneSDKErrorCode.AccountDifferent => "AccountDifferent",
                OneSDKErrorCode.PhoneBound => "PhoneBound",
                OneSDKErrorCode.EmailBound => "EmailBound",
                OneSDKErrorCode.GameAccountBanned => "GameAccountBanned",
                OneSDKErrorCode.CanNotBindingWhenUserIdExist => "CanNotBindingWhenUserIdExist",
                OneSDKErrorCode.UnableUnregisterNullAccount => "UnableUnregisterNullAccount",
                OneSDKErrorCode.UnableUnregisterBoundAccount => "UnableUnregisterBoundAccount",
                OneSDKErrorCode.AlreadyUnregistered => "AlreadyUnregistered",
                OneSDKErrorCode.GuestAccountAlreadyBoundUseOfficialAccount => "GuestAccountAlreadyBoundUseOfficialAccount",
                OneSDKErrorCode.CanBindingOnlyOnce => "CanBindingOnlyOnce",
                OneSDKErrorCode.BindingAccountError => "BindingAccountError",
                OneSDKErrorCode.PhoneNumberInvalid => "PhoneNumberInvalid",
                OneSDKErrorCode.EmailInvalid => "EmailInvalid",
                OneSDKErrorCode.OrderNotExist => "OrderNotExist",
                OneSDKErrorCode.OrderAlreadyPaid => "OrderAlreadyPaid",
                OneSDKErrorCode.CouponNotExist => "CouponNotExist",
                OneSDKErrorCode.CouponAlreadyUsed => "CouponAlreadyUsed",
                OneSDKErrorCode.CouponExpired => "CouponExpired",
                OneSDKErrorCode.CouponMinOrderAmountError => "CouponMinOrderAmountError",
                OneSDKErrorCode.OrderNotUnPaid => "OrderNotUnPaid",
                OneSDKErrorCode.OrderNotPaid => "OrderNotPaid",
                OneSDKErrorCode.OrderNotTestPay => "OrderNotTestPay",
                OneSDKErrorCode.AccountBalanceNotEnough => "AccountBalanceNotEnough",
                OneSDKErrorCode.OrderNoDuplicate => "OrderNoDuplicate",
                OneSDKErrorCode.ThirdPartSDKLoginFailed => "ThirdPartSDKLoginFailed",
                OneSDKErrorCode.SDKGetPlayerInfoFailed => "SDKGetPlayerInfoFailed",
                OneSDKErrorCode.SDKAccountDifferent => "SDKAccountDifferent",
                OneSDKErrorCode.SDKMethodNotSupport => "SDKMethodNotSupport",
                OneSDKErrorCode.GetWechatAccessTokenError => "GetWechatAccessTokenError",
                OneSDKErrorCode.GetWechatUserInfoError => "GetWechatUserInfoError",
                OneSDKErrorCode.MiVerifySessionError => "MiVerifySessionError",
                OneSDKErrorCode.OppoVerifySessionError => "OppoVerifySessionError",
                OneSDKErrorCode.WechatUnifiedOrderError => "WechatUnifiedOrderError",
                OneSDKErrorCode.ProcessSDKPayResultError => "ProcessSDKPayResultError",
                OneSDKErrorCode.AliPayVerifyFailed => "AliPayVerifyFailed",
                OneSDKErrorCode.AliPayPayFailed => "AliPayPayFailed",
                OneSDKErrorCode.HonorVerifySignError => "HonorVerifySignError",
                OneSDKErrorCode.HonorPurchaseStateError => "HonorPurchaseStateError",
                OneSDKErrorCode.HonorVerifyPurchaseTokenError => "HonorVerifyPurchaseTokenError",
                OneSDKErrorCode.HonorAppIdNotMatch => "HonorAppIdNotMatch",
                OneSDKErrorCode.YYBPlatformError => "YYBPlatformError",
                OneSDKErrorCode.YYBVerifySessionError => "YYBVerifySessionError",
                OneSDKErrorCode.YYBQueryBalanceError => "YYBQueryBalanceError",
                OneSDKErrorCode.YYBPayFailed => "YYBPayFailed",
                OneSDKErrorCode.LenovoAccountNotVerified => "LenovoAccountNotVerified",
                OneSDKErrorCode.MeizuVerifySessionError => "MeizuVerifySessionError",
                OneSDKErrorCode.MeizuGetRealNameInfoError => "MeizuGetRealNameInfoError",
                OneSDKErrorCode.DownjoyCheckTokenError => "DownjoyCheckTokenError",
                OneSDKErrorCode.BaiduQueryOrderError => "BaiduQueryOrderError",
                OneSDKErrorCode.OneKeyLoginGetPhoneNumberFailed => "OneKeyLoginGetPhoneNumberFailed",
                OneSDKErrorCode.CallSDKMethodTimeout => "CallSDKMethodTimeout",
                OneSDKErrorCode.NickNameTooLong => "NickNameTooLong",
                OneSDKErrorCode.NickNameInvalid => "NickNameInvalid",
                OneSDKErrorCode.QQGetUnionIdError => "QQGetUnionIdError",
                OneSDKErrorCode.PermissionDenied => "PermissionDenied",
                OneSDKErrorCode.NoRealNameInfo => "NoRealNameInfo",
                OneSDKErrorCode.RoleIdNotNull => "RoleIdNotNull",
                OneSDKErrorCode.OrderNotified => "OrderNotified",
                OneSDKErrorCode.AppleIdentityTokenInvalid => "AppleIdentityTokenInvalid",
                OneSDKErrorCode.SignError => "SignError",
                OneSDKErrorCode.FunctionUnavailable => "FunctionUnavailable",
                OneSDKErrorCode.FunctionInMaintenance => "FunctionInMaintenance",
                OneSDKErrorCode.TooManyRequests => "TooManyRequests",
                OneSDKErrorCode.LoginCredentialInvalid => "LoginCredentialInvalid",
                OneSDKErrorCode.SmsSendLimit => "SmsSendLimit",
                OneSDKErrorCode.WXMiniLoginFailed => "WXMiniLoginFailed",
                OneSDKErrorCode.WXMiniGetSessionFailed => "WXMiniGetSessionFailed",
                OneSDKErrorCode.TimestampIncorrect => "TimestampIncorrect",
                OneSDKErrorCode.WechatMiniPayFailed => "WechatMiniPayFailed",
                OneSDKErrorCode.NotSupportQueryBalance => "NotSupportQueryBalance",
                OneSDKErrorCode.VKGetPublicInfoFailed => "VKGetPublicInfoFailed",
                OneSDKErrorCode.WechatPlaceOrderError => "WechatPlaceOrderError",
                OneSDKErrorCode.UnableUnregisterAccount => "UnableUnregisterAccount",
                OneSDKErrorCode.WXMiniSessionKeyExpired => "WXMiniSessionKeyExpired",
                OneSDKErrorCode.WXMiniOpenIdNotExist => "WXMiniOpenIdNotExist",
                OneSDKErrorCode.WXMiniSendSubscribeMessageFailed => "WXMiniSendSubscribeMessageFailed",
                OneSDKErrorCode.SendEmailFailed => "SendEmailFailed",
                OneSDKErrorCode.DbConcurrencyError => "DbConcurrencyError",
                OneSDKErrorCode.OrderAlreadyNotified => "OrderAlreadyNotified",
                OneSDKErrorCode.OrderPayWayError => "OrderPayWayError",
                OneSDKErrorCode.YYBPayTypeNotSupport => "YYBPayTypeNotSupport",
                OneSDKErrorCode.YYBCancelPayFailed => "YYBCancelPayFailed",
                OneSDKErrorCode.YYBGiveGameCoinFailed => "YYBGiveGameCoinFailed",
                OneSDKErrorCode.DYMiniGetSessionFailed => "DYMiniGetSessionFailed",
                OneSDKErrorCode.DYMiniGetAccessTokenFailed => "DYMiniGetAccessTokenFailed",
                OneSDKErrorCode.DYMiniQueryPayStateFailed => "DYMiniQueryPayStateFailed",
                OneSDKErrorCode.DownjoyQueryOrderError => "DownjoyQueryOrderError",
                OneSDKErrorCode.HonorConsumeProductError => "HonorConsumeProductError",
                OneSDKErrorCode.HonorGetAppAccessTokenError => "HonorGetAppAccessTokenError",
                OneSDKErrorCode.HuaweiVerifyTokenError => "HuaweiVerifyTokenError",
                OneSDKErrorCode.HuaweiGetAppAccessTokenError => "HuaweiGetAppAccessTokenError",
                OneSDKErrorCode.SelvabexVerifySessionError => "SelvabexVerifySessionError",
                OneSDKErrorCode.MeizuQueryOrderError => "MeizuQueryOrderError",
                OneSDKErrorCode.QihooVerifySessionError => "QihooVerifySessionError",
                OneSDKErrorCode.QihooPlaceOrderError => "QihooPlaceOrderError",
                OneSDKErrorCode.BaiduVerifySessionError => "BaiduVerifySessionError",
                OneSDKErrorCode.WXMiniMsgCheckFailed => "WXMiniMsgCheckFailed",
                OneSDKErrorCode.WXMiniGetUserRiskRankFailed => "WXMiniGetUserRiskRankFailed",
                OneSDKErrorCode.WXMiniUnionIdNotExist => "WXMiniUnionIdNotExist",
                OneSDKErrorCode.YYBPayParamMissing => "YYBPayParamMissing",
                OneSDKErrorCode.WXMiniQueryOrderFailed => "WXMiniQueryOrderFailed",
                OneSDKErrorCode.WXMiniParamMissing => "WXMiniParamMissing",
                OneSDKErrorCode.ExtraDataMissing => "ExtraDataMissing",
                OneSDKErrorCode.YYBPresentFailed => "YYBPresentFailed",
                OneSDKErrorCode.WechatGetCertificateError => "WechatGetCertificateError",
                OneSDKErrorCode.AccountInUnregisterCoolingPeriod => "AccountInUnregisterCoolingPeriod",
                OneSDKErrorCode.PlatformNotSupport => "PlatformNotSupport",
                OneSDKErrorCode.DatabaseCommandTimeout => "DatabaseCommandTimeout",
                OneSDKErrorCode.DatabaseTimeout => "DatabaseTimeout",
                OneSDKErrorCode.WXMiniDecryptDataFailed => "WXMiniDecryptDataFailed",
                _ => defaultValue ?? throw new System.ArgumentOutOfRangeException(nameof(states), states, null)
            };
        }

        /// <summary>
        /// 获取所有枚举值
        /// 每次调用返回新数组
        /// </summary>
        /// <returns>枚举值数组</returns>
        public static OneSDKErrorCode[] GetValuesFast()
        {
            // Builds a new 172-element array on every call, so a caller may sort or overwrite it
            // without affecting later calls, at the cost of one allocation per call. Code that
            // needs the list repeatedly can keep one copy. The order matches every other list
            // here, so index i pairs with GetNamesFast()[i]: index 0 is CanNotConnectToServer and
            // index 171 is WXMiniDecryptDataFailed. The position says nothing about a member's
            // underlying number.
            return new OneSDKErrorCode[] {
                OneSDKErrorCode.CanNotConnectToServer,
                OneSDKErrorCode.Timeout,
                OneSDKErrorCode.RpcException,
                OneSDKErrorCode.DeliveryFailed,
                OneSDKErrorCode.ServerError,
                OneSDKErrorCode.DataProcessingError,
                OneSDKErrorCode.UnityWebRequestError,
                OneSDKErrorCode.NotInit,
                OneSDKErrorCode.GetGamePlayerInfoFailed,
                OneSDKErrorCode.SignInFailed,
                OneSDKErrorCode.SubmitExtraDataFailed,
                OneSDKErrorCode.IapNotSupport,
                OneSDKErrorCode.SDKAccountNotLogin,
                OneSDKErrorCode.IapEnvNotReady,
                OneSDKErrorCode.IapUserCancel,
                OneSDKErrorCode.IapFailed,
                OneSDKErrorCode.IapOwned,
                OneSDKErrorCode.IapConsumeFailed,
                OneSDKErrorCode.IapWaitComplete,
                OneSDKErrorCode.WXAppNotInstall,
                OneSDKErrorCode.QQAppNotInstall,
                OneSDKErrorCode.LaunchBillingFlowFailed,
                OneSDKErrorCode.ConsumeOrderFailed,
                OneSDKErrorCode.QueryUncompletedOrdersFailed,
                OneSDKErrorCode.ProductNotExistOrNotRequest,
                OneSDKErrorCode.LogoutFailed,
                OneSDKErrorCode.SwitchAccountFailed,
                OneSDKErrorCode.LoginInvalid,
                OneSDKErrorCode.RequestProductError,
                OneSDKErrorCode.CancelTwoStepPurchaseError,
                OneSDKErrorCode.InvalidParameters,
                OneSDKErrorCode.BillingServiceDisconnect,
                OneSDKErrorCode.IapFinished,
                OneSDKErrorCode.SignInCanceled,
                OneSDKErrorCode.SwitchLoginAccountType,
                OneSDKErrorCode.UserNotExist,
                OneSDKErrorCode.UserUnRegistered,
                OneSDKErrorCode.AccountOrPasswordIncorrect,
                OneSDKErrorCode.PasswordRequirementNotMet,
                OneSDKErrorCode.PhoneNotVerify,
                OneSDKErrorCode.EmailNotVerify,
                OneSDKErrorCode.EmailAlreadyRegistered,
                OneSDKErrorCode.GameNotSupport,
                OneSDKErrorCode.VerifyCodeIncorrect,
                OneSDKErrorCode.TokenInvalid,
                OneSDKErrorCode.VerifyCodeSendFailed,
                OneSDKErrorCode.UserIdIncorrect,
                OneSDKErrorCode.ApiParameterError,
                OneSDKErrorCode.AppNotExist,
                OneSDKErrorCode.InvalidIapSign,
                OneSDKErrorCode.ChannelNotExist,
                OneSDKErrorCode.ThirdPartAccountNotExist,
                OneSDKErrorCode.VerifySessionError,
                OneSDKErrorCode.IdCardNumberIncorrect,
                OneSDKErrorCode.ChineseNameIncorrect,
                OneSDKErrorCode.VerifyCodeSendTooFrequent,
                OneSDKErrorCode.RealNameVerified,
                OneSDKErrorCode.RealNameVerificationFailed,
                OneSDKErrorCode.PhoneNumberAlreadyInUse,
                OneSDKErrorCode.EmailAlreadyInUse,
                OneSDKErrorCode.UserNameAlreadyInUse,
                OneSDKErrorCode.AccountInactive,
                OneSDKErrorCode.AccountDifferent,
                OneSDKErrorCode.PhoneBound,
                OneSDKErrorCode.EmailBound,
                OneSDKErrorCode.GameAccountBanned,
                OneSDKErrorCode.CanNotBindingWhenUserIdExist,
                OneSDKErrorCode.UnableUnregisterNullAccount,
                OneSDKErrorCode.UnableUnregisterBoundAccount,
                OneSDKErrorCode.AlreadyUnregistered,
                OneSDKErrorCode.GuestAccountAlreadyBoundUseOfficialAccount,
                OneSDKErrorCode.CanBindingOnlyOnce,
                OneSDKErrorCode.BindingAccountError,
                OneSDKErrorCode.PhoneNumberInvalid,
                OneSDKErrorCode.EmailInvalid,
                OneSDKErrorCode.OrderNotExist,
                OneSDKErrorCode.OrderAlreadyPaid,
                OneSDKErrorCode.CouponNotExist,
                OneSDKErrorCode.CouponAlreadyUsed,
                OneSDKErrorCode.CouponExpired,
                OneSDKErrorCode.CouponMinOrderAmountError,
                OneSDKErrorCode.OrderNotUnPaid,
                OneSDKErrorCode.OrderNotPaid,
                OneSDKErrorCode.OrderNotTestPay,
                OneSDKErrorCode.AccountBalanceNotEnough,
                OneSDKErrorCode.OrderNoDuplicate,
                OneSDKErrorCode.ThirdPartSDKLoginFailed,
                OneSDKErrorCode.SDKGetPlayerInfoFailed,
                OneSDKErrorCode.SDKAccountDifferent,
                OneSDKErrorCode.SDKMethodNotSupport,
                OneSDKErrorCode.GetWechatAccessTokenError,
                OneSDKErrorCode.GetWechatUserInfoError,
                OneSDKErrorCode.MiVerifySessionError,
                OneSDKErrorCode.OppoVerifySessionError,
                OneSDKErrorCode.WechatUnifiedOrderError,
                OneSDKErrorCode.ProcessSDKPayResultError,
                OneSDKErrorCode.AliPayVerifyFailed,
                OneSDKErrorCode.AliPayPayFailed,
                OneSDKErrorCode.HonorVerifySignError,
                OneSDKErrorCode.HonorPurchaseStateError,
                OneSDKErrorCode.HonorVerifyPurchaseTokenError,
                OneSDKErrorCode.HonorAppIdNotMatch,
                OneSDKErrorCode.YYBPlatformError,
                OneSDKErrorCode.YYBVerifySessionError,
                OneSDKErrorCode.YYBQueryBalanceError,
                OneSDKErrorCode.YYBPayFailed,
                OneSDKErrorCode.LenovoAccountNotVerified,
                OneSDKErrorCode.MeizuVerifySessionError,
                OneSDKErrorCode.MeizuGetRealNameInfoError,
                OneSDKErrorCode.DownjoyCheckTokenError,
                OneSDKErrorCode.BaiduQueryOrderError,
                OneSDKErrorCode.OneKeyLoginGetPhoneNumberFailed,
                OneSDKErrorCode.CallSDKMethodTimeout,
                OneSDKErrorCode.NickNameTooLong,
                OneSDKErrorCode.NickNameInvalid,
                OneSDKErrorCode.QQGetUnionIdError,
                OneSDKErrorCode.PermissionDenied,
                OneSDKErrorCode.NoRealNameInfo,
                OneSDKErrorCode.RoleIdNotNull,
                OneSDKErrorCode.OrderNotified,
                OneSDKErrorCode.AppleIdentityTokenInvalid,
                OneSDKErrorCode.SignError,
                OneSDKErrorCode.FunctionUnavailable,
                OneSDKErrorCode.FunctionInMaintenance,
                OneSDKErrorCode.TooManyRequests,
                OneSDKErrorCode.LoginCredentialInvalid,
                OneSDKErrorCode.SmsSendLimit,
                OneSDKErrorCode.WXMiniLoginFailed,
                OneSDKErrorCode.WXMiniGetSessionFailed,
                OneSDKErrorCode.TimestampIncorrect,
                OneSDKErrorCode.WechatMiniPayFailed,
                OneSDKErrorCode.NotSupportQueryBalance,
                OneSDKErrorCode.VKGetPublicInfoFailed,
                OneSDKErrorCode.WechatPlaceOrderError,
                OneSDKErrorCode.UnableUnregisterAccount,
                OneSDKErrorCode.WXMiniSessionKeyExpired,
                OneSDKErrorCode.WXMiniOpenIdNotExist,
                OneSDKErrorCode.WXMiniSendSubscribeMessageFailed,
                OneSDKErrorCode.SendEmailFailed,
                OneSDKErrorCode.DbConcurrencyError,
                OneSDKErrorCode.OrderAlreadyNotified,
                OneSDKErrorCode.OrderPayWayError,
                OneSDKErrorCode.YYBPayTypeNotSupport,
                OneSDKErrorCode.YYBCancelPayFailed,
                OneSDKErrorCode.YYBGiveGameCoinFailed,
                OneSDKErrorCode.DYMiniGetSessionFailed,
                OneSDKErrorCode.DYMiniGetAccessTokenFailed,
                OneSDKErrorCode.DYMiniQueryPayStateFailed,
                OneSDKErrorCode.DownjoyQueryOrderError,
                OneSDKErrorCode.HonorConsumeProductError,
                OneSDKErrorCode.HonorGetAppAccessTokenError,
                OneSDKErrorCode.HuaweiVerifyTokenError,
                OneSDKErrorCode.HuaweiGetAppAccessTokenError,
                OneSDKErrorCode.SelvabexVerifySessionError,
                OneSDKErrorCode.MeizuQueryOrderError,
                OneSDKErrorCode.QihooVerifySessionError,
                OneSDKErrorCode.QihooPlaceOrderError,
                OneSDKErrorCode.BaiduVerifySessionError,
                OneSDKErrorCode.WXMiniMsgCheckFailed,
                OneSDKErrorCode.WXMiniGetUserRiskRankFailed,
                OneSDKErrorCode.WXMiniUnionIdNotExist,
                OneSDKErrorCode.YYBPayParamMissing,
                OneSDKErrorCode.WXMiniQueryOrderFailed,
                OneSDKErrorCode.WXMiniParamMissing,
                OneSDKErrorCode.ExtraDataMissing,
                OneSDKErrorCode.YYBPresentFailed,
                OneSDKErrorCode.WechatGetCertificateError,
                OneSDKErrorCode.AccountInUnregisterCoolingPeriod,
                OneSDKErrorCode.PlatformNotSupport,
                OneSDKErrorCode.DatabaseCommandTimeout,
                OneSDKErrorCode.DatabaseTimeout,
                OneSDKErrorCode.WXMiniDecryptDataFailed,
            };
        }

        /// <summary>
        /// 获取所有枚举名
        /// 每次调用返回新数组
        /// </summary>
        /// <returns>枚举名字符串数组</returns>
        public static string[] GetNamesFast()
        {
            // Also allocates a new array on each call. Its elements are the same literals that
            // ToStringFast returns, so GetNamesFast()[i] equals GetValuesFast()[i].ToStringFast()
            // for every i from 0 to 171. Every element is accepted by TryParse and by the string
            // IsDefinedFast, which makes this array a ready source of valid input when testing
            // those methods.
            return new string[] {
                "CanNotConnectToServer",
                "Timeout",
                "RpcException",
                "DeliveryFailed",
                "ServerError",
                "DataProcessingError",
                "UnityWebRequestError",
                "NotInit",
                "GetGamePlayerInfoFailed",
                "SignInFailed",
                "SubmitExtraDataFailed",
                "IapNotSupport",
                "SDKAccountNotLogin",
                "IapEnvNotReady",
                "IapUserCancel",
                "IapFailed",
                "IapOwned",
                "IapConsumeFailed",
                "IapWaitComplete",
                "WXAppNotInstall",
                "QQAppNotInstall",
                "LaunchBillingFlowFailed",
                "ConsumeOrderFailed",
                "QueryUncompletedOrdersFailed",
                "ProductNotExistOrNotRequest",
                "LogoutFailed",
                "SwitchAccountFailed",
                "LoginInvalid",
                "RequestProductError",
                "CancelTwoStepPurchaseError",
                "InvalidParameters",
                "BillingServiceDisconnect",
                "IapFinished",
                "SignInCanceled",
                "SwitchLoginAccountType",
                "UserNotExist",
                "UserUnRegistered",
                "AccountOrPasswordIncorrect",
                "PasswordRequirementNotMet",
                "PhoneNotVerify",
                "EmailNotVerify",
                "EmailAlreadyRegistered",
                "GameNotSupport",
                "VerifyCodeIncorrect",
                "TokenInvalid",
                "VerifyCodeSendFailed",
                "UserIdIncorrect",
                "ApiParameterError",
                "AppNotExist",
                "InvalidIapSign",
                "ChannelNotExist",
                "ThirdPartAccountNotExist",
                "VerifySessionError",
                "IdCardNumberIncorrect",
                "ChineseNameIncorrect",
                "VerifyCodeSendTooFrequent",
                "RealNameVerified",
                "RealNameVerificationFailed",
                "PhoneNumberAlreadyInUse",
                "EmailAlreadyInUse",
                "UserNameAlreadyInUse",
                "AccountInactive",
                "AccountDifferent",
                "PhoneBound",
                "EmailBound",
                "GameAccountBanned",
                "CanNotBindingWhenUserIdExist",
                "UnableUnregisterNullAccount",
                "UnableUnregisterBoundAccount",
                "AlreadyUnregistered",
                "GuestAccountAlreadyBoundUseOfficialAccount",
                "CanBindingOnlyOnce",
                "BindingAccountError",
                "PhoneNumberInvalid",
                "EmailInvalid",
                "OrderNotExist",
                "OrderAlreadyPaid",
                "CouponNotExist",
                "CouponAlreadyUsed",
                "CouponExpired",
                "CouponMinOrderAmountError",
                "OrderNotUnPaid",
                "OrderNotPaid",
                "OrderNotTestPay",
                "AccountBalanceNotEnough",
                "OrderNoDuplicate",
                "ThirdPartSDKLoginFailed",
                "SDKGetPlayerInfoFailed",
                "SDKAccountDifferent",
                "SDKMethodNotSupport",
                "GetWechatAccessTokenError",
                "GetWechatUserInfoError",
                "MiVerifySessionError",
                "OppoVerifySessionError",
                "WechatUnifiedOrderError",
                "ProcessSDKPayResultError",
                "AliPayVerifyFailed",
                "AliPayPayFailed",
                "HonorVerifySignError",
                "HonorPurchaseStateError",
                "HonorVerifyPurchaseTokenError",
                "HonorAppIdNotMatch",
                "YYBPlatformError",
                "YYBVerifySessionError",
                "YYBQueryBalanceError",
                "YYBPayFailed",
                "LenovoAccountNotVerified",
                "MeizuVerifySessionError",
                "MeizuGetRealNameInfoError",
                "DownjoyCheckTokenError",
                "BaiduQueryOrderError",
                "OneKeyLoginGetPhoneNumberFailed",
                "CallSDKMethodTimeout",
                "NickNameTooLong",
                "NickNameInvalid",
                "QQGetUnionIdError",
                "PermissionDenied",
                "NoRealNameInfo",
                "RoleIdNotNull",
                "OrderNotified",
                "AppleIdentityTokenInvalid",
                "SignError",
                "FunctionUnavailable",
                "FunctionInMaintenance",
                "TooManyRequests",
                "LoginCredentialInvalid",
                "SmsSendLimit",
                "WXMiniLoginFailed",
                "WXMiniGetSessionFailed",
                "TimestampIncorrect",
                "WechatMiniPayFailed",
                "NotSupportQueryBalance",
                "VKGetPublicInfoFailed",
                "WechatPlaceOrderError",
                "UnableUnregisterAccount",
                "WXMiniSessionKeyExpired",
                "WXMiniOpenIdNotExist",
                "WXMiniSendSubscribeMessageFailed",
                "SendEmailFailed",
                "DbConcurrencyError",
                "OrderAlreadyNotified",
                "OrderPayWayError",
                "YYBPayTypeNotSupport",
                "YYBCancelPayFailed",
                "YYBGiveGameCoinFailed",
                "DYMiniGetSessionFailed",
                "DYMiniGetAccessTokenFailed",
                "DYMiniQueryPayStateFailed",
                "DownjoyQueryOrderError",
                "HonorConsumeProductError",
                "HonorGetAppAccessTokenError",
                "HuaweiVerifyTokenError",
                "HuaweiGetAppAccessTokenError",
                "SelvabexVerifySessionError",
                "MeizuQueryOrderError",
                "QihooVerifySessionError",
                "QihooPlaceOrderError",
                "BaiduVerifySessionError",
                "WXMiniMsgCheckFailed",
                "WXMiniGetUserRiskRankFailed",
                "WXMiniUnionIdNotExist",
                "YYBPayParamMissing",
                "WXMiniQueryOrderFailed",
                "WXMiniParamMissing",
                "ExtraDataMissing",
                "YYBPresentFailed",
                "WechatGetCertificateError",
                "AccountInUnregisterCoolingPeriod",
                "PlatformNotSupport",
                "DatabaseCommandTimeout",
                "DatabaseTimeout",
                "WXMiniDecryptDataFailed",
            };
        }

        /// <summary>
        /// 获取枚举值数量
        /// 编译时常量
        /// </summary>
        public static int GetLengthFast()
        {
            // The literal 172 equals the number of cases in TryParse and the length of both arrays
            // above. It is not computed from them, so it has to be changed by hand whenever a
            // member is added or removed. Otherwise a loop bounded by it either skips the last
            // members or indexes past the end of GetValuesFast() and throws
            // IndexOutOfRangeException.
            return 172;
        }
    }
}
