/// <summary>
/// Named negative result codes from the game server, grouped by feature area as the group comments
/// mark. RPCResultProcesser.ProcessError compares a failed result's Code against some of them. It
/// ignores one set silently, raises tip keys for TeamFull and AlreadyJoinOtherTeam, and ignores
/// RegionInvalidCode. Every other code here is written with Debug.LogError. Because all values are
/// negative, none falls in the 400 to 505 range that Client and ProcessError treat as network
/// errors.
/// </summary>
public static class RPCCode
{
    // 请求无效（平台错误）
    public const int PlatformInCorrectCode = -44444;
    // 登录高版本问题
    public const int LoginHighVersionCode = -32009;
    // 当前版本不可用
    public const int CurrentVersionNotAvailable = -32010;
    // 地区无效
    public const int RegionInvalidCode = -99994;
    // 禁止登录
    public const int ForbiddenCode = -40005;
    // 禁止登录(设备)
    public const int ForbiddenDeviceCode = -40006;
    // 用户ID为0
    public const int UserIdZeroCode = -40099;
    // 用户ID长度不符合规则
    public const int IdLengthInCorrect = -40098;

    // 时间格式不正确
    public const int TimeFormatError = -400400;
    // 乐观锁失败
    public const int OptimisticLockError = -99990;
    // 请求太频繁
    public const int RequestTooFrequently = -99996;
    // 数据状态异常
    public const int UpdateFailedWithDirtyData = -99997;
    // 用户不存在
    public const int UserNotExist = -99998;


    //RPCCode
    // amount校验失败
    public const int AmountValError = -50000;

    //SAFE
    public const int UserProfileNotExist = -50004;
    /// <summary>
    /// Listed among the codes ProcessError ignores without logging.
    /// </summary>
    public const int AlreadyReportUser = -50005;

    //TEAM
    public const int FuncUnlock = -50100;
    /// <summary>
    /// Team codes that ProcessError does not list are logged as "code : message"; for example
    /// NotInTeam logs "-50101 : " followed by the server's message.
    /// </summary>
    public const int NotInTeam = -50101;
    public const int AlreadyInTeam = -50102;
    public const int TeamAlreadyUpgrade = -50103;
    public const int TeamScaleReachMax = -50104;
    public const int NoEditTeamPermission = -50105;
    public const int NoUpgradeTeamPermission = -50106;
    /// <summary>
    /// Ignored silently by ProcessError.
    /// </summary>
    public const int TeamNameAlreadyExist = -50107;
    public const int CanNotChangeSelfTitle = -50108;
    public const int CanNotChangeTitle = -50109;
    public const int TeamClosed = -50110;
    /// <summary>
    /// ProcessError shows the tip key JoinTeamFailed_3 for this code and skips logging.
    /// </summary>
    public const int TeamFull = -50111;
    public const int DoesNotMeetJoinCondition = -50112;
    /// <summary>
    /// Ignored silently by ProcessError, as are AlreadyInPendingList and AlreadyProcessed below.
    /// </summary>
    public const int InTeamBlackList = -50113;
    public const int AlreadyInPendingList = -50114;
    public const int NoHandleJoinRequestPermission = -50115;
    public const int AlreadyProcessed = -50116;
    /// <summary>
    /// ProcessError shows the tip key JoinTeamFailed_7 for this code and skips logging.
    /// </summary>
    public const int AlreadyJoinOtherTeam = -50117;
    public const int CanNotKickMySelf = -50118;
    public const int NoKickPermission = -50119;
    public const int CanTransferTeam = -50129;
    public const int NotInPendingList = -50130;
    public const int TeamGiftNotExist = -50120;
    public const int TeamGiftOver = -50121;
    public const int TeamGiftExpire = -50122;
    public const int TeamGiftReceived = -50123;
    public const int TeamUnlock = -50124;
    public const int TeamTitleNotChange = -50125;
    public const int TeamTitleHasChanged = -50126;
    public const int NoTeamInvitePermission = -50127;
    public const int TeamNotExist = -50130;
    public const int TeamDonateReachMax = -50131;
    public const int TeamBuyReachMax = -50132;
    public const int TeamCoinNotEnough = -50133;
    public const int TeamBuyItemNotExist = -50134;
    public const int TeamAvatarNotOwn = -50135;
    public const int JoinTeamNotExist = -50136;
    public const int CanNotJoinTeamInCooling = -50137; //入队cd中
    public const int TeamInternalError = -50199;
    /// <summary>
    /// Ignored silently by ProcessError.
    /// </summary>
    public const int AlreadyDonatFull = -50200;
    public const int WorldMsgSpamLimit = -50203;

    // 推广礼包
    public const int SecurityCodeNotExist = -50301;
    /// <summary>
    /// Promotion code failures get no special handling, so ProcessError logs them.
    /// </summary>
    public const int SecurityCodeCanNotUseInSamePlatform = -50302;
    public const int SecurityCodeNotAvailable = -50303;
    public const int SecurityCodeExpired = -50304;

    // 内购
    public const int ReceiptVerifyFailed = -50401;

    //绑定推荐人
    public const int CannotBindSelf = -50410;
    public const int TagError = -50411;
    public const int CannotSameDevice = -50412;
    public const int CannotBindLater = -50413;
    public const int LevelExceedLimit = -50414;
    public const int AlreadyBindInviter = -50415;
    public const int TimeExceedLimit = -50416;

    // 可从GM后台获取
    // 配表出错
    public const int CfgDataError = -50601;
    // GM授权失败
    public const int GMPermissionError = -50602;
    // GM数据更新失败
    public const int GMUpdateError = -50603;
    // GM数据不存在
    public const int GMDataFormatError = -50604;

    // 实名注册
    public const int AlreadyRealNameRegister = -50701;
    /// <summary>
    /// AlreadyRealNameRegister above is ignored silently by ProcessError, while this code is
    /// logged.
    /// </summary>
    public const int RealNameQueryFailed = -50702;

    //Task
    public const int TaskReceiveNotSatisfiedTheCondition = -60103;
    public const int TaskCDNotClearWithReceive = -60104;
    public const int TaskCantRefreshOverOncePerDay = -60105;
    public const int TaskRefreshFailed = -60106;

    //Chest
    public const int FreeChestIdNotFount = -60201;
    public const int FreeChestNotEnoughTime = -60202;
    public const int FreeChestNotInOpenTime = -60203;
    public const int ScoreChestNotEnough = -60301;

    //Achievement
    public const int AchievementHaveBeenReceived = -70102;
    public const int AchievementReceiveNotSatisfiedTheCondition = -70103;

    //飞机
    public const int PlaneAlreadyOwn = -80101;
    public const int PlaneNotOwn = -80102;
    public const int PlaneLocked = -80103;
    public const int UnknownTechUpException = -80301;

    //商店购买
    public const int GoodsNotExist = -90101;
    public const int PurchaseTimeExceed = -90102;
    public const int NeedMoreMoney = -90103;


    //内购调试
    public const int IapEditorError = -99991;
    //内购成功，已领奖
    public const int IapPaid = -50709;

    //装备
    public const int EquipmentSlotReachLimit = -88888;
    public const int EquipmentNotExist = -88887;

    /// <summary>
    /// Neither code is handled specially, so both reach Debug.LogError.
    /// </summary>
    public const int DataError = -99992;
    public const int BattleResultError = -99993;

    /// <summary>
    /// These three codes, like RequestTooFrequently, are ignored silently by ProcessError.
    /// </summary>
    public const int SendTicketError = -50800;
    public const int SendTicketOverLimit = -50801;
    public const int SeasonReset = -50802;

    /// <summary>
    /// Neither code gets a tip from ProcessError; both are logged as errors.
    /// </summary>
    public const int UnderageLogin = -50901;
    public const int NeedRealNameRegister = -50906;
}
