
/*
 * Lists the SDK's error codes in three numeric runs: -1 to -7, -1001 to -1028, and -400000 to
 * -399864. Within each run, values step by one in written order, so the next code after
 * WXMiniDecryptDataFailed would be -399863. Values are explicit, so moving a member keeps its
 * number. A reused value would still compile, though, and leave ToString and Enum.GetName
 * ambiguous. An int not listed, such as -399000, still casts to this enum; it simply has no name
 * and prints as its number. Display texts repeat in places (OrderNotified and OrderAlreadyNotified
 * both read 订单已发货), so a text does not identify a single code.
 */
namespace Dravinix
{
	///<summary>错误码 For OneSDK</summary>
	[EnumGenerator]
	public enum OneSDKErrorCode
	{
		/// <summary>无法连接到服务器</summary>
		
		[Display("无法连接到服务器")]  
		
		CanNotConnectToServer = -1,
		/// <summary>请求超时</summary>
		
		[Display("请求超时")]  
		
		Timeout = -2,
		/// <summary>Rpc请求异常</summary>
		
		[Display("Rpc请求异常")]  
		
		RpcException = -3,
		/// <summary>发货失败</summary>
		
		[Display("发货失败")]  
		
		DeliveryFailed = -4,
		/// <summary>服务端错误</summary>
		
		[Display("服务端错误")]  
		
		ServerError = -5,
		/// <summary>数据处理错误</summary>
		
		[Display("数据处理错误")]  
		
		DataProcessingError = -6,
		/// <summary>UnityWebRequestError</summary>
		
		[Display("UnityWebRequestError")]  
		
		UnityWebRequestError = -7,
		/// <summary>未初始化</summary>
		
		[Display("未初始化")]  
		
		NotInit = -1001,
		/// <summary>获取游戏玩家信息失败的错误代码</summary>
		
		[Display("获取游戏玩家信息失败的错误代码")]  
		
		GetGamePlayerInfoFailed = -1002,
		/// <summary>登录失败</summary>
		
		[Display("登录失败")]  
		
		SignInFailed = -1003,
		/// <summary>上传角色数据错误</summary>
		
		[Display("上传角色数据错误")]  
		
		SubmitExtraDataFailed = -1004,
		/// <summary>Iap不支持</summary>
		
		[Display("Iap不支持")]  
		
		IapNotSupport = -1005,
		/// <summary>SDK账号未登录</summary>
		
		[Display("SDK账号未登录")]  
		
		SDKAccountNotLogin = -1006,
		/// <summary>Iap环境未就绪</summary>
		
		[Display("Iap环境未就绪")]  
		
		IapEnvNotReady = -1007,
		/// <summary>Iap购买取消</summary>
		
		[Display("Iap购买取消")]  
		
		IapUserCancel = -1008,
		/// <summary>Iap购买失败</summary>
		
		[Display("Iap购买失败")]  
		
		IapFailed = -1009,
		/// <summary>Iap已经拥有</summary>
		
		[Display("Iap已经拥有")]  
		
		IapOwned = -1010,
		/// <summary>Iap消耗失败</summary>
		
		[Display("Iap消耗失败")]  
		
		IapConsumeFailed = -1011,
		/// <summary>Iap购买等待</summary>
		
		[Display("Iap购买等待")]  
		
		IapWaitComplete = -1012,
		/// <summary>
		/// WXAppNotInstall = -1013 follows IapWaitComplete at -1012. This member and the next
		/// thirteen, through -1026, are written as a bare name and value with no summary or Display
		/// text.
		/// </summary>
		WXAppNotInstall = -1013,
		/// <summary>
		/// The client run is gapless from NotInit at -1001, so value = -1000 minus position;
		/// QQAppNotInstall is the 14th, giving -1014.
		/// </summary>
		QQAppNotInstall = -1014,
		/// <summary>
		/// LaunchBillingFlowFailed = -1015. Values outside -1001 to -1028 can still be cast into
		/// this enum, so a switch over these members needs a default branch.
		/// </summary>
		LaunchBillingFlowFailed = -1015,
		/// <summary>
		/// ConsumeOrderFailed (-1016) and IapConsumeFailed (-1011) are separate values, so a
		/// comparison against one does not match the other.
		/// </summary>
		ConsumeOrderFailed = -1016,
		/// <summary>
		/// QueryUncompletedOrdersFailed = -1017; because the value is explicit, moving this line
		/// elsewhere in the enum still keeps -1017.
		/// </summary>
		QueryUncompletedOrdersFailed = -1017,
		/// <summary>
		/// ProductNotExistOrNotRequest = -1018 and RequestProductError = -1022 are distinct codes,
		/// so a handler covering both has to name each.
		/// </summary>
		ProductNotExistOrNotRequest = -1018,
		/// <summary>
		/// LogoutFailed = -1019, one step below -1018, keeping the client run contiguous.
		/// </summary>
		LogoutFailed = -1019,
		/// <summary>
		/// SwitchAccountFailed = -1020 is a different value from SwitchLoginAccountType at -1028,
		/// so checks must name the exact member.
		/// </summary>
		SwitchAccountFailed = -1020,
		/// <summary>
		/// LoginInvalid = -1021 lies in the client run, while LoginCredentialInvalid (-399910) and
		/// TokenInvalid (-399991) lie in the -400000 run; none of the three shares a value.
		/// </summary>
		LoginInvalid = -1021,
		/// <summary>
		/// RequestProductError = -1022 is the 22nd client code: -1000 minus 22.
		/// </summary>
		RequestProductError = -1022,
		/// <summary>
		/// CancelTwoStepPurchaseError = -1023 keeps the step of one. A new code cannot be slotted
		/// in here without renumbering, since -1024 is already taken by InvalidParameters.
		/// </summary>
		CancelTwoStepPurchaseError = -1023,
		/// <summary>
		/// InvalidParameters (-1024) and ApiParameterError (-399988) sit in different runs; a check
		/// meant to accept either has to compare against both.
		/// </summary>
		InvalidParameters = -1024,
		/// <summary>
		/// BillingServiceDisconnect = -1025, one above IapFinished at -1026.
		/// </summary>
		BillingServiceDisconnect = -1025,
		/// <summary>
		/// IapFinished = -1026 ends the bare-value stretch. SignInCanceled at -1027 and
		/// SwitchLoginAccountType at -1028 follow, keeping the client run gapless to -1028, so the
		/// next free client code is -1029.
		/// </summary>
		IapFinished = -1026,
		/// <summary>登录取消</summary>
		
		[Display("登录取消")]  
		
		SignInCanceled = -1027,
		/// <summary>切换登录类型</summary>
		
		[Display("切换登录类型")]  
		
		SwitchLoginAccountType = -1028,
		/// <summary>用户不存在</summary>
		
		[Display("用户不存在")]  
		
		UserNotExist = -400000,
		/// <summary>用户已注销</summary>
		
		[Display("用户已注销")]  
		
		UserUnRegistered = -399999,
		/// <summary>账号或密码错误</summary>
		
		[Display("账号或密码错误")]  
		
		AccountOrPasswordIncorrect = -399998,
		/// <summary>密码不符合要求</summary>
		
		[Display("密码不符合要求")]  
		
		PasswordRequirementNotMet = -399997,
		/// <summary>手机号未验证</summary>
		
		[Display("手机号未验证")]  
		
		PhoneNotVerify = -399996,
		/// <summary>邮箱未验证</summary>
		
		[Display("邮箱未验证")]  
		
		EmailNotVerify = -399995,
		/// <summary>邮箱已注册</summary>
		
		[Display("邮箱已注册")]  
		
		EmailAlreadyRegistered = -399994,
		/// <summary>当前游戏不支持</summary>
		
		[Display("当前游戏不支持")]  
		
		GameNotSupport = -399993,
		/// <summary>验证码错误</summary>
		
		[Display("验证码错误")]  
		
		VerifyCodeIncorrect = -399992,
		/// <summary>Token无效</summary>
		
		[Display("Token无效")]  
		
		TokenInvalid = -399991,
		/// <summary>验证码发送失败</summary>
		
		[Display("验证码发送失败")]  
		
		VerifyCodeSendFailed = -399990,
		/// <summary>UserId错误</summary>
		
		[Display("UserId错误")]  
		
		UserIdIncorrect = -399989,
		/// <summary>参数错误</summary>
		
		[Display("参数错误")]  
		
		ApiParameterError = -399988,
		/// <summary>应用不存在</summary>
		
		[Display("应用不存在")]  
		
		AppNotExist = -399987,
		/// <summary>Iap签名错误</summary>
		
		[Display("Iap签名错误")]  
		
		InvalidIapSign = -399986,
		/// <summary>渠道不存在</summary>
		
		[Display("渠道不存在")]  
		
		ChannelNotExist = -399985,
		/// <summary>三方账号不存在</summary>
		
		[Display("三方账号不存在")]  
		
		ThirdPartAccountNotExist = -399984,
		/// <summary>
		/// VerifySessionError = -399983 is offset 17 from UserNotExist's -400000, the 18th code of
		/// that run. Channel session errors such as MiVerifySessionError (-399943) and
		/// OppoVerifySessionError (-399942) are separate values, and those two share the Display
		/// text 验证Session失败.
		/// </summary>
		VerifySessionError = -399983,
		/// <summary>身份证号码错误</summary>
		
		[Display("身份证号码错误")]  
		
		IdCardNumberIncorrect = -399982,
		/// <summary>不是有效的姓名</summary>
		
		[Display("不是有效的姓名")]  
		
		ChineseNameIncorrect = -399981,
		/// <summary>验证码发送过于频繁</summary>
		
		[Display("验证码发送过于频繁")]  
		
		VerifyCodeSendTooFrequent = -399980,
		/// <summary>已经实名认证</summary>
		
		[Display("已经实名认证")]  
		
		RealNameVerified = -399979,
		/// <summary>实名认证失败</summary>
		
		[Display("实名认证失败")]  
		
		RealNameVerificationFailed = -399978,
		/// <summary>手机号已被使用</summary>
		
		[Display("手机号已被使用")]  
		
		PhoneNumberAlreadyInUse = -399977,
		/// <summary>邮箱已被使用</summary>
		
		[Display("邮箱已被使用")]  
		
		EmailAlreadyInUse = -399976,
		/// <summary>用户名已被使用</summary>
		
		[Display("用户名已被使用")]  
		
		UserNameAlreadyInUse = -399975,
		/// <summary>
		/// AccountInactive = -399974, offset 26 from -400000, sits between UserNameAlreadyInUse at
		/// -399975 and AccountDifferent at -399973. Like its neighbour below, it is written with no
		/// summary or Display text.
		/// </summary>
		AccountInactive = -399974,
		/// <summary>
		/// AccountDifferent (-399973) and SDKAccountDifferent (-399947) are distinct codes, so a
		/// check for one leaves the other unmatched.
		/// </summary>
		AccountDifferent = -399973,
		/// <summary>手机号已绑定</summary>
		
		[Display("手机号已绑定")]  
		
		PhoneBound = -399972,
		/// <summary>邮箱已绑定</summary>
		
		[Display("邮箱已绑定")]  
		
		EmailBound = -399971,
		/// <summary>游戏账号被封禁</summary>
		
		[Display("游戏账号被封禁")]  
		
		GameAccountBanned = -399970,
		/// <summary>UserId已经存在，无法绑定</summary>
		
		[Display("UserId已经存在，无法绑定")]  
		
		CanNotBindingWhenUserIdExist = -399969,
		/// <summary>无法注销空账号</summary>
		
		[Display("无法注销空账号")]  
		
		UnableUnregisterNullAccount = -399968,
		/// <summary>无法注销绑定的账号</summary>
		
		[Display("无法注销绑定的账号")]  
		
		UnableUnregisterBoundAccount = -399967,
		/// <summary>已经注销</summary>
		
		[Display("已经注销")]  
		
		AlreadyUnregistered = -399966,
		/// <summary>游客账号已经绑定,请使用官方账号登录</summary>
		
		[Display("游客账号已经绑定,请使用官方账号登录")]  
		
		GuestAccountAlreadyBoundUseOfficialAccount = -399965,
		/// <summary>账号只能被绑定一次</summary>
		
		[Display("账号只能被绑定一次")]  
		
		CanBindingOnlyOnce = -399964,
		/// <summary>绑定账号错误</summary>
		
		[Display("绑定账号错误")]  
		
		BindingAccountError = -399963,
		/// <summary>手机号格式错误</summary>
		
		[Display("手机号格式错误")]  
		
		PhoneNumberInvalid = -399962,
		/// <summary>邮箱格式错误</summary>
		
		[Display("邮箱格式错误")]  
		
		EmailInvalid = -399961,
		/// <summary>订单不存在</summary>
		
		[Display("订单不存在")]  
		
		OrderNotExist = -399960,
		/// <summary>订单已支付</summary>
		
		[Display("订单已支付")]  
		
		OrderAlreadyPaid = -399959,
		/// <summary>优惠券不存在</summary>
		
		[Display("优惠券不存在")]  
		
		CouponNotExist = -399958,
		/// <summary>优惠券已使用</summary>
		
		[Display("优惠券已使用")]  
		
		CouponAlreadyUsed = -399957,
		/// <summary>优惠券已过期</summary>
		
		[Display("优惠券已过期")]  
		
		CouponExpired = -399956,
		/// <summary>订单金额不满足优惠券使用条件</summary>
		
		[Display("订单金额不满足优惠券使用条件")]  
		
		CouponMinOrderAmountError = -399955,
		/// <summary>订单不处于未支付状态</summary>
		
		[Display("订单不处于未支付状态")]  
		
		OrderNotUnPaid = -399954,
		/// <summary>订单未支付</summary>
		
		[Display("订单未支付")]  
		
		OrderNotPaid = -399953,
		/// <summary>订单不是测试支付</summary>
		
		[Display("订单不是测试支付")]  
		
		OrderNotTestPay = -399952,
		/// <summary>账户余额不足</summary>
		
		[Display("账户余额不足")]  
		
		AccountBalanceNotEnough = -399951,
		/// <summary>订单号重复</summary>
		
		[Display("订单号重复")]  
		
		OrderNoDuplicate = -399950,
		/// <summary>第三方渠道SDK登录失败</summary>
		
		[Display("第三方渠道SDK登录失败")]  
		
		ThirdPartSDKLoginFailed = -399949,
		/// <summary>渠道获取用户信息失败</summary>
		
		[Display("渠道获取用户信息失败")]  
		
		SDKGetPlayerInfoFailed = -399948,
		/// <summary>SDK账号不一致</summary>
		
		[Display("SDK账号不一致")]  
		
		SDKAccountDifferent = -399947,
		/// <summary>SDK方法不支持</summary>
		
		[Display("SDK方法不支持")]  
		
		SDKMethodNotSupport = -399946,
		/// <summary>获取微信AccessToken错误</summary>
		
		[Display("获取微信AccessToken错误")]  
		
		GetWechatAccessTokenError = -399945,
		/// <summary>获取微信UserInfo错误</summary>
		
		[Display("获取微信UserInfo错误")]  
		
		GetWechatUserInfoError = -399944,
		/// <summary>验证Session失败</summary>
		
		[Display("验证Session失败")]  
		
		MiVerifySessionError = -399943,
		/// <summary>验证Session失败</summary>
		
		[Display("验证Session失败")]  
		
		OppoVerifySessionError = -399942,
		/// <summary>微信统一下单失败</summary>
		
		[Display("微信统一下单失败")]  
		
		WechatUnifiedOrderError = -399941,
		/// <summary>验证SDK支付结果错误</summary>
		
		[Display("验证SDK支付结果错误")]  
		
		ProcessSDKPayResultError = -399940,
		/// <summary>支付宝验签失败</summary>
		
		[Display("支付宝验签失败")]  
		
		AliPayVerifyFailed = -399939,
		/// <summary>支付宝支付失败</summary>
		
		[Display("支付宝支付失败")]  
		
		AliPayPayFailed = -399938,
		/// <summary>荣耀结果验签失败</summary>
		
		[Display("荣耀结果验签失败")]  
		
		HonorVerifySignError = -399937,
		/// <summary>荣耀购买状态错误</summary>
		
		[Display("荣耀购买状态错误")]  
		
		HonorPurchaseStateError = -399936,
		/// <summary>荣耀验证购买Token错误</summary>
		
		[Display("荣耀验证购买Token错误")]  
		
		HonorVerifyPurchaseTokenError = -399935,
		/// <summary>荣耀AppId不匹配</summary>
		
		[Display("荣耀AppId不匹配")]  
		
		HonorAppIdNotMatch = -399934,
		/// <summary>不支持的应用宝平台类型</summary>
		
		[Display("不支持的应用宝平台类型")]  
		
		YYBPlatformError = -399933,
		/// <summary>应用宝登录验证失败</summary>
		
		[Display("应用宝登录验证失败")]  
		
		YYBVerifySessionError = -399932,
		/// <summary>应用宝查询余额失败</summary>
		
		[Display("应用宝查询余额失败")]  
		
		YYBQueryBalanceError = -399931,
		/// <summary>应用宝消耗游戏币失败</summary>
		
		[Display("应用宝消耗游戏币失败")]  
		
		YYBPayFailed = -399930,
		/// <summary>联想账号未激活</summary>
		
		[Display("联想账号未激活")]  
		
		LenovoAccountNotVerified = -399929,
		/// <summary>魅族Session校验失败</summary>
		
		[Display("魅族Session校验失败")]  
		
		MeizuVerifySessionError = -399928,
		/// <summary>魅族获取实名信息失败</summary>
		
		[Display("魅族获取实名信息失败")]  
		
		MeizuGetRealNameInfoError = -399927,
		/// <summary>当乐Token验证失败</summary>
		
		[Display("当乐Token验证失败")]  
		
		DownjoyCheckTokenError = -399926,
		/// <summary>百度查询订单失败</summary>
		
		[Display("百度查询订单失败")]  
		
		BaiduQueryOrderError = -399925,
		/// <summary>一键登录获取手机号失败</summary>
		
		[Display("一键登录获取手机号失败")]  
		
		OneKeyLoginGetPhoneNumberFailed = -399924,
		/// <summary>调用SDK方法超时</summary>
		
		[Display("调用SDK方法超时")]  
		
		CallSDKMethodTimeout = -399923,
		/// <summary>昵称长度超过限制</summary>
		
		[Display("昵称长度超过限制")]  
		
		NickNameTooLong = -399922,
		/// <summary>昵称包含敏感词</summary>
		
		[Display("昵称包含敏感词")]  
		
		NickNameInvalid = -399921,
		/// <summary>QQ获取UnionId错误</summary>
		
		[Display("QQ获取UnionId错误")]  
		
		QQGetUnionIdError = -399920,
		/// <summary>权限不够</summary>
		
		[Display("权限不够")]  
		
		PermissionDenied = -399919,
		/// <summary>无实名信息</summary>
		
		[Display("无实名信息")]  
		
		NoRealNameInfo = -399918,
		/// <summary>已有数据不能绑定</summary>
		
		[Display("已有数据不能绑定")]  
		
		RoleIdNotNull = -399917,
		/// <summary>订单已发货</summary>
		
		[Display("订单已发货")]  
		
		OrderNotified = -399916,
		/// <summary>Apple Token 无效</summary>
		
		[Display("Apple Token 无效")]  
		
		AppleIdentityTokenInvalid = -399915,
		/// <summary>签名错误</summary>
		
		[Display("签名错误")]  
		
		SignError = -399914,
		/// <summary>功能不可用</summary>
		
		[Display("功能不可用")]  
		
		FunctionUnavailable = -399913,
		/// <summary>功能维护中</summary>
		
		[Display("功能维护中")]  
		
		FunctionInMaintenance = -399912,
		/// <summary>请求过于频繁，请稍后再试</summary>
		
		[Display("请求过于频繁，请稍后再试")]  
		
		TooManyRequests = -399911,
		/// <summary>登录凭据失效</summary>
		
		[Display("登录凭据失效")]  
		
		LoginCredentialInvalid = -399910,
		/// <summary>短信发送限流</summary>
		
		[Display("短信发送限流")]  
		
		SmsSendLimit = -399909,
		/// <summary>微信小游戏登录失败</summary>
		
		[Display("微信小游戏登录失败")]  
		
		WXMiniLoginFailed = -399908,
		/// <summary>微信小程序获取session失败</summary>
		
		[Display("微信小程序获取session失败")]  
		
		WXMiniGetSessionFailed = -399907,
		/// <summary>时间戳异常,时间不准确</summary>
		
		[Display("时间戳异常,时间不准确")]  
		
		TimestampIncorrect = -399906,
		/// <summary>微信小程序支付失败</summary>
		
		[Display("微信小程序支付失败")]  
		
		WechatMiniPayFailed = -399905,
		/// <summary>不支持查询余额</summary>
		
		[Display("不支持查询余额")]  
		
		NotSupportQueryBalance = -399904,
		/// <summary>VK获取用户信息失败</summary>
		
		[Display("VK获取用户信息失败")]  
		
		VKGetPublicInfoFailed = -399903,
		/// <summary>微信下单失败</summary>
		
		[Display("微信下单失败")]  
		
		WechatPlaceOrderError = -399902,
		/// <summary>无法注销账号</summary>
		
		[Display("无法注销账号")]  
		
		UnableUnregisterAccount = -399901,
		/// <summary>微信小程序SessionKey缓存过期</summary>
		
		[Display("微信小程序SessionKey缓存过期")]  
		
		WXMiniSessionKeyExpired = -399900,
		/// <summary>微信小程序 OpenId 不存在</summary>
		
		[Display("微信小程序 OpenId 不存在")]  
		
		WXMiniOpenIdNotExist = -399899,
		/// <summary>微信小程序发送订阅消息失败</summary>
		
		[Display("微信小程序发送订阅消息失败")]  
		
		WXMiniSendSubscribeMessageFailed = -399898,
		/// <summary>发送邮件失败</summary>
		
		[Display("发送邮件失败")]  
		
		SendEmailFailed = -399897,
		/// <summary>数据库并发错误</summary>
		
		[Display("数据库并发错误")]  
		
		DbConcurrencyError = -399896,
		/// <summary>订单已发货</summary>
		
		[Display("订单已发货")]  
		
		OrderAlreadyNotified = -399895,
		/// <summary>订单支付方式不正确</summary>
		
		[Display("订单支付方式不正确")]  
		
		OrderPayWayError = -399894,
		/// <summary>应用宝支付模式不支持</summary>
		
		[Display("应用宝支付模式不支持")]  
		
		YYBPayTypeNotSupport = -399893,
		/// <summary>应用宝取消支付失败</summary>
		
		[Display("应用宝取消支付失败")]  
		
		YYBCancelPayFailed = -399892,
		/// <summary>应用宝赠送游戏币失败</summary>
		
		[Display("应用宝赠送游戏币失败")]  
		
		YYBGiveGameCoinFailed = -399891,
		/// <summary>抖音小程序获取session失败</summary>
		
		[Display("抖音小程序获取session失败")]  
		
		DYMiniGetSessionFailed = -399890,
		/// <summary>抖音小程序获取AccessToken失败</summary>
		
		[Display("抖音小程序获取AccessToken失败")]  
		
		DYMiniGetAccessTokenFailed = -399889,
		/// <summary>抖音小程序获取查询订单状态失败</summary>
		
		[Display("抖音小程序获取查询订单状态失败")]  
		
		DYMiniQueryPayStateFailed = -399888,
		/// <summary>当乐查询订单失败</summary>
		
		[Display("当乐查询订单失败")]  
		
		DownjoyQueryOrderError = -399887,
		/// <summary>荣耀消耗商品失败</summary>
		
		[Display("荣耀消耗商品失败")]  
		
		HonorConsumeProductError = -399886,
		/// <summary>荣耀获取AccessToken错误</summary>
		
		[Display("荣耀获取AccessToken错误")]  
		
		HonorGetAppAccessTokenError = -399885,
		/// <summary>华为验证Token失败</summary>
		
		[Display("华为验证Token失败")]  
		
		HuaweiVerifyTokenError = -399884,
		/// <summary>华为获取AccessToken失败</summary>
		
		[Display("华为获取AccessToken失败")]  
		
		HuaweiGetAppAccessTokenError = -399883,
		/// <summary>SelvabexVerifySession失败</summary>
		
		[Display("SelvabexVerifySession失败")]  
		
		SelvabexVerifySessionError = -399882,
		/// <summary>魅族查询订单失败</summary>
		
		[Display("魅族查询订单失败")]  
		
		MeizuQueryOrderError = -399881,
		/// <summary>360验证Session失败</summary>
		
		[Display("360验证Session失败")]  
		
		QihooVerifySessionError = -399880,
		/// <summary>360下单失败</summary>
		
		[Display("360下单失败")]  
		
		QihooPlaceOrderError = -399879,
		/// <summary>百度验证Session失败</summary>
		
		[Display("百度验证Session失败")]  
		
		BaiduVerifySessionError = -399878,
		/// <summary>微信小程序文本内容安全识别失败</summary>
		
		[Display("微信小程序文本内容安全识别失败")]  
		
		WXMiniMsgCheckFailed = -399877,
		/// <summary>微信获取用户风险等级失败</summary>
		
		[Display("微信获取用户风险等级失败")]  
		
		WXMiniGetUserRiskRankFailed = -399876,
		/// <summary>微信小程序 UnionId 不存在</summary>
		
		[Display("微信小程序 UnionId 不存在")]  
		
		WXMiniUnionIdNotExist = -399875,
		/// <summary>应用宝支付参数缺失</summary>
		
		[Display("应用宝支付参数缺失")]  
		
		YYBPayParamMissing = -399874,
		/// <summary>微信小程序查询订单失败</summary>
		
		[Display("微信小程序查询订单失败")]  
		
		WXMiniQueryOrderFailed = -399873,
		/// <summary>微信小程序参数缺失</summary>
		
		[Display("微信小程序参数缺失")]  
		
		WXMiniParamMissing = -399872,
		/// <summary>额外参数缺失</summary>
		
		[Display("额外参数缺失")]  
		
		ExtraDataMissing = -399871,
		/// <summary>应用宝赠送游戏币失败</summary>
		
		[Display("应用宝赠送游戏币失败")]  
		
		YYBPresentFailed = -399870,
		/// <summary>微信获取平台证书失败</summary>
		
		[Display("微信获取平台证书失败")]  
		
		WechatGetCertificateError = -399869,
		/// <summary>账号处于注销冷静期</summary>
		
		[Display("账号处于注销冷静期")]  
		
		AccountInUnregisterCoolingPeriod = -399868,
		/// <summary>当前平台不支持</summary>
		
		[Display("当前平台不支持")]  
		
		PlatformNotSupport = -399867,
		/// <summary>数据库命令超时</summary>
		
		[Display("数据库命令超时")]  
		
		DatabaseCommandTimeout = -399866,
		/// <summary>数据库超时</summary>
		
		[Display("数据库超时")]  
		
		DatabaseTimeout = -399865,
		/// <summary>微信小程序数据解密失败</summary>
		
		[Display("微信小程序数据解密失败")]  
		
		WXMiniDecryptDataFailed = -399864,
	}
}
