public static partial class Constant {
    /// <summary>
    /// The members are const strings, so the compiler copies each value into every caller at
    /// compile time, and callers must be rebuilt when a value changes. This value is
    /// CompleteMission, without the Mark_ prefix that the field name has.
    /// </summary>
    public const string Mark_CompleteMission = "CompleteMission";
    public const string Mark_DefeateBoss = "DefeateBoss";
    /// <summary>
    /// Unlike the two keys above, this value keeps the Mark_ prefix, so the string matches the
    /// field name exactly. Keys of both kinds sit side by side, so always use the constant rather
    /// than retyping the text.
    /// </summary>
    public const string Mark_DefeateColSato = "Mark_DefeateColSato";
    public const string Mark_DefeateLtGenVictor = "Mark_DefeateLtGenVictor";
    public const string Mark_DirectEnterMapUI = "DirectEnterMapUI";
    public const string Mark_DirectEnterMyAirbaseLeaderBoard = "DirectEnterMyAirbaseLeaderBoard";
    public const string Mark_DirectEnterChampionsLeague = "DirectEnterChampionsLeague";
    public const string Mark_ReturnSceneName = "ReturnSceneName";
    public const string Mark_FocusBuilding = "FocusBuilding";
    /// <summary>
    /// The value starts with a lower-case letter, orthographicSize. Default string comparison is
    /// case-sensitive, so OrthographicSize would not match it.
    /// </summary>
    public const string Mark_OrthographicSize = "orthographicSize";
    public const string Mark_WaitServerResponse = "WaitServerResponse";
    public const string Mark_LeagueUpdate = "LeagueUpdate";
    public const string Mark_LastBattleInfo = "Mark_LastBattleInfo";

    /// <summary>
    /// Each OneShot key keeps the Mark_ prefix in its value.
    /// </summary>
    public const string Mark_OneShot_WinLtGenVictor = "Mark_OneShot_WinLtGenVictor";
    public const string Mark_OneShot_WinCommonPayActivity = "Mark_OneShot_WinCommonPayActivity";
    public const string Mark_OneShot_LoseCommonPayActivity = "Mark_OneShot_LoseCommonPayActivity";

    public const string Mark_OneShot_WinLimitedTimeActivity = "Mark_OneShot_WinLimitedTimeActivity";
    public const string Mark_OneShot_LoseLimitedTimeActivity = "Mark_OneShot_LoseLimitedTimeActivity";
    
    public const string Mark_OneShot_WinColSato = "Mark_OneShot_WinColSato";

    /// <summary>
    /// This is not a Mark key: its short value gratia shares no text with the field name.
    /// </summary>
    public const string PageParam_GratiaMissile = "gratia";

    public const string Mark_TerritoryMark = "Mark_TerritoryMark";
    //---------------------------------局部Flag------------------------------
    public const string FLAG_BlockTutorialRequest = "BlockTutorialRequest";
    /// <summary>
    /// Each FLAG_ value drops the FLAG_ prefix, so this one is the bare text BlockOpenChestRequest.
    /// </summary>
    public const string FLAG_BlockOpenChestRequest = "BlockOpenChestRequest";
    public const string FLAG_BlockLaboratoryRequest = "BlockLaboratoryRequest"; //请求实验室界面信息
    public const string FLAG_BlockUpgradeTechRequest = "BlockUpgradeTechRequest"; //请求升级科技
    public const string FLAG_BlockLevelChallengeRequest = "BlockLevelChallengeRequest";
    /// <summary>
    /// This flag starts with Complete rather than Block, although it sits among the Block flags.
    /// </summary>
    public const string FLAG_CompleteLevelChallengeRequest = "CompleteLevelChallengeRequest";
    /// <summary>
    /// MSG_TerritoryUpdate keeps its prefix in the value, while MSG_CancelReadyFromOtherPage below
    /// drops it.
    /// </summary>
    public const string MSG_TerritoryUpdate = "MSG_TerritoryUpdate";
    public const string MSG_CancelReadyFromOtherPage = "CancelReadyFromOtherPage";
    
    
    public const string SDKNickName = "SDKNickName";
    public const string Mark_BackFromPVPBattle = "BackFromPVPBattle";
    
    public const string MSG_AnniversarySquad = "MSG_AnniversarySquad";
    // Named by the game's files; not listed above.
    public const string AirbasePage = "AirbasePage";
    /// <summary>
    /// These three values equal the names of the GameMode members valued 101, 102 and 103. Each of
    /// those values has only one name, so GameMode.PHOTON_VER_CHAMPIONSLEAGUE_1.ToString() gives
    /// the same text as this constant, and renaming either side breaks that match.
    /// </summary>
    public const string PHOTON_VER_CHAMPIONSLEAGUE_1 = "PHOTON_VER_CHAMPIONSLEAGUE_1";
    public const string PHOTON_VER_CHAMPIONSLEAGUE_2 = "PHOTON_VER_CHAMPIONSLEAGUE_2";
    public const string PHOTON_VER_CHAMPIONSLEAGUE_3 = "PHOTON_VER_CHAMPIONSLEAGUE_3";
    public const string PopPage_BattleDetail = "PopPage_BattleDetail";
    public const string PopPage_CreditPage = "PopPage_CreditPage";
    public const string PopPage_ReplaceAccountConfirmPage = "PopPage_ReplaceAccountConfirmPage";
    public const string Setting_ChangeNamePage = "Setting_ChangeNamePage";
    public const string Setting_Language = "Setting_Language";
    public const string Setting_Privacy = "Setting_Privacy";
    public const string YOU = "YOU";
    /// <summary>
    /// This is an alias of Mark_ReturnSceneName, and both resolve to ReturnSceneName. Writing a key
    /// under one name and reading it under the other therefore reaches the same key.
    /// </summary>
    public const string ReturnSceneName = Mark_ReturnSceneName;
}
