/*
 * Holds the string keys that the pages pass to LanguageMgr.GetValue by field name instead of by
 * literal. The class is internal, so only this assembly reaches it. The fields are static but not
 * readonly, so code in the assembly could reassign a key at runtime, and every later lookup
 * through that field would use the new key.
 */
namespace Dravinix.LanviRo 
{

	internal static class LanviRoLanguageKey
	{
		/// <summary>
		/// VerifyCodeLogin shows this tip when either tap comes before the user agreement is
		/// accepted.
		/// </summary>
		public static string 请先同意下方的用户协议和隐私政策 = "AgreementNotice";
		public static string 账号不能为空 = "IncorrectUserNameOrPassword";
		/// <summary>
		/// Two fields in this table hold this same key, so either name fetches the same message.
		/// </summary>
		public static string 两次输入密码不一致 = "InputSamePasswordTip";
		public static string 账号登录失败_请重试 = "LoginFailed";
		public static string 绑定通行证 = "BindDRAVINIXAccount";
		public static string 启动游戏 = "LaunchGame";
		public static string 满X可用 = "VoucherUseLimit";
		public static string 有效期至X = "ValidUntil";
		/// <summary>
		/// Some values, such as this one, are written text rather than identifier-style keys, so
		/// the language data must use that exact string as its key.
		/// </summary>
		public static string 当前账号已登录 = "当前账号已登录！";
		/// <summary>
		/// The {0} placeholder needs one argument filled in when the text is formatted.
		/// </summary>
		public static string 已成功切换通行证账号X = "已成功切换通行证账号“{0}”";
		public static string 身份信息不能为空 = "IdentityInformationIsNull";
		public static string 身份证号码不合法 = "IDCardNumberIncorrect";
		public static string 实名认证成功 = "AccountVerificationSuccessful";
		public static string 身份信息不匹配 = "IdentityInformationNotMatched";
		public static string 无 = "NoObject";
		public static string 设置 = "Settings";
		public static string 个人信息 = "PersonalInformation";
		public static string 用户名 = "UserName";
		public static string 手机号 = "PhoneNumber";
		public static string 邮箱 = "Email";
		public static string 实名认证 = "RealNameVerification";
		public static string 已实名 = "RealNameVerified";
		public static string 未实名 = "NotVerified";
		public static string 换绑手机号 = "ChangePhoneBinding";
		public static string 换绑邮箱 = "ChangeEmailBinding";
		public static string 邮箱换绑成功 = "ChangeEmailBindingSuccessfulTip";
		public static string 去绑定 = "ForwardToBind";
		public static string 去认证 = "ToVerify";
		public static string 查看 = "View";
		public static string 切换账号 = "SwitchAccount";
		public static string 我的游戏 = "MyGame";
		public static string 我的优惠券 = "MyVoucher";
		public static string 手机号绑定成功 = "BindPhoneNumberSuccessfulTip";
		public static string 手机号换绑成功 = "ChangePhoneBindingSuccessfulTip";
		public static string 密码更新成功 = "UpdatePasswordSuccessfulTip";
		public static string 绑定成功 = "BindingSuccessful";
		public static string 用户协议 = "用户协议";
		public static string 隐私政策 = "隐私政策";
		public static string 适龄提示 = "AgeRequirementTitle";
		public static string 用户协议与隐私保护 = "UserAgreementPrivacyPolicy";
		public static string 游戏账号注销条件 = "DeleteAccountConditions";
		public static string 注销协议 = "注销协议";
		public static string 两次输入的密码不一致_请重新输入 = "InputSamePasswordTip";
		public static string 用户名不能为空 = "用户名不能为空";
		public static string 用户名格式不正确 = "用户名格式不正确";
		public static string 用户名包含敏感字符 = "SensitiveWordNotAllowedTip";
		public static string 两次输入的用户名不一致 = "UserNameNotIdenticalTip";
		public static string 用户名已设置成功 = "SetUserNameSuccessfulTip";
		public static string 重置密码成功_请使用新密码登录 = "ResetPasswordSuccess";
		/// <summary>
		/// From here through the code-format key, most entries back the input checks in
		/// LanviRoBasePage.
		/// </summary>
		public static string 手机号码不能为空 = "EmptyPhoneNumber";
		public static string 手机号码格式不正确 = "IncorrectPhoneNumber";
		public static string 邮箱不能为空 = "EmptyEmailAccount";
		public static string 邮箱格式不正确 = "IncorrectEmailFormat";
		public static string 密码不能为空 = "IncorrectPassword";
		public static string 密码不符合要求 = "PasswordRequirementNotMet";
		/// <summary>
		/// CheckInputPass shows this key for passwords that are too short and for those that are
		/// too long, since only 6 to 16 characters are valid.
		/// </summary>
		public static string 密码不能小于6位 = "PasswordLengthIncorrect";
		public static string 验证码不能为空 = "EmptyVerifyCode";
		public static string 验证码格式不正确 = "IncorrectSMSCode";
		public static string 验证码错误 = "VerifyCodeError";
		/// <summary>
		/// RunCountdownTime passes the remaining seconds with this key on each tick and uses the
		/// next key once the count ends.
		/// </summary>
		public static string 重新发送 = "ResendSMSCodeLeftTime";
		public static string 发送 = "GetSMSCode";
		public static string 账号注册成功 = "RegisterSuccess";
		public static string 我的资产 = "MyAsset";
		public static string 已取消 = "AlreadyCanceled";
		public static string 复制成功 = "CopySuccessful";
		public static string 取消订单 = "CancelOrder";
		public static string 我再想想 = "ThinkMore";
		public static string 提示 = "Tips";
		public static string 本商品已享受优惠价格_取消后将失去优惠_您确定要继续操作吗 = "本商品已享受优惠价格，取消后将失去优惠，您确定要继续操作吗？";
		public static string 余额支付 = "余额支付";
		/// <summary>
		/// It has two placeholders, {0} and {1}, so two arguments are expected.
		/// </summary>
		public static string 等待付款FS = "等待付款:{0}分{1}秒";
		public static string 未支付 = "Unpaid";
		public static string 已支付 = "AlreadyPaid";
		public static string 价格不匹配 = "价格不匹配";
		public static string 已退款 = "AlreadyRefunded";
		public static string 参数异常 = "参数异常";
		public static string 您确定要继续操作吗 = "ContinueConfirmMsg";
		public static string 账号登录中 = "LoginIn";
		public static string 暂无可用优惠券 = "NoVoucherAvailable";
		public static string 账户余额不足 = "账户余额不足";
		/// <summary>
		/// VerifyCodeLogin's SetTipText picks this key for phone input and the next one for email.
		/// </summary>
		public static string 检查手机号提示 = "CheckPhoneNumberTip";
		public static string 检查邮箱提示 = "CheckEmailTip";
	}
}
