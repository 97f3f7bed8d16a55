/// <summary>
/// String constants, in loose groups, whose text serves as the key for each message. Each member is
/// a const, so its text is copied into every compiled caller, and changing a value needs all code
/// that uses it rebuilt to stay in step. Only the text counts as the key, and it often differs from
/// the member name. Some values keep the MSG_ prefix, many drop it, and a few spell the name
/// differently, so always take the key from the constant rather than retyping it.
/// </summary>
public static class MessengerName
{
    /// <summary>
    /// The value drops the MSG_ prefix: MSG_PlayerInit is the text PlayerInit.
    /// </summary>
    public const string MSG_PlayerInit = "PlayerInit";
    public const string MSG_AIUnitInit = "AIUnitInit";
    /// <summary>
    /// Unlike the two lines around it, this value keeps the prefix, so the key text is
    /// MSG_UnitInit, not UnitInit.
    /// </summary>
    public const string MSG_UnitInit = "MSG_UnitInit";
    public const string MSG_PlayerDestroy = "PlayerDestroy";
    public const string MSG_AIDestroy = "AIDestroy";
    public const string MSG_AIDestroyByMission = "AIDestroyByMission";

    public const string MSG_InUpSpeed = "InUpSpeed";
    public const string MSG_InDownSpeed = "InDownSpeed";
    public const string MSG_InStopSpeed = "InStopSpeed";
    public const string MSG_InAdjustSpeed = "InAdjustSpeed";

    public const string MSG_StartAerobatic = "StartAerobatic";
    /// <summary>
    /// The Aero members lose both MSG_ and Aero in their text, so MSG_AeroResetCameraoffsetTFRot is
    /// ResetCameraoffsetTFRot.
    /// </summary>
    public const string MSG_AeroResetCameraoffsetTFRot = "ResetCameraoffsetTFRot";
    public const string MSG_AeroResetCameraAero = "ResetCameraAero";
    public const string MSG_AeroStopResetCameraAero = "StopResetCameraAero";
    public const string MSG_AeroResetAeroRotate = "ResetAeroRotate";
    /// <summary>
    /// The text here is ResetFlyControl, spelled differently from the member name, so searching for
    /// the name's spelling finds no matching text.
    /// </summary>
    public const string MSG_AeroResetFlyContorl = "ResetFlyControl";
    public const string MSG_EndingAeroHorizRoll = "EndingAeroHorizRoll";
    public const string MSG_EndAero = "EndAero";

    public const string MSG_MissileTargetManagerDestroy = "MissileTargetManagerDestroy";
    public const string MSG_ShakeCameraBegin = "ShakeCameraBegin";
    public const string MSG_ShakeCameraEnd = "ShakeCameraEnd";
    public const string MSG_MissileFireShakeCameraBegin = "MissileFireShakeCameraBegin";
    public const string MSG_SwitchMissileInMenu = "SwitchMissileInMenu";
    public const string MSG_SwitchBombInMenu = "SwitchBombInMenu";
    public const string MSG_SwitchPodInMenu = "SwitchPodInMenu";

    /// <summary>
    /// Keeps the prefix in its text, unlike the other input keys nearby.
    /// </summary>
    public const string MSG_SwitchOperationMode = "MSG_SwitchOperationMode";

    public const string MSG_PlayerFireCannon = "PlayerFireCannon";
    public const string MSG_PlayerFireMissile = "PlayerFireMissile";

    /// <summary>
    /// The member name and the text Recalibrate differ in spelling; code matching on the text must
    /// use Recalibrate.
    /// </summary>
    public const string MSG_Recalibate = "Recalibrate";

    public const string MSG_ManualPauseGame = "ManualPauseGame";
    public const string MSG_Surrender = "Surrender";

    public const string MSG_SelectControlMode = "SelectControlMode";
    public const string MSG_ConfirmSelectControl = "ConfirmSelectControl";

    public const string MSG_SwitchMusic = "SwitchMusic";
    public const string MSG_SwitchSound = "SwitchSound";

    public const string MSG_HangarSwitchRotateMode = "HangarSwitchRotateMode";

    public const string MSG_ToggleHUD = "ToggleHUD";

    /// <summary>
    /// GameOver and GameStart drop the prefix in their text.
    /// </summary>
    public const string MSG_GameOver = "GameOver";
    public const string MSG_GameStart = "GameStart";

    public const string MSG_TurnInGameAudio = "TurnInGameAudio";

    public const string MSG_UserProfileUpdate = "UserProfileUpdate";
    public const string MSG_ChestBalancePageDismissed = "ChestBalancePageDismissed";

    /// <summary>
    /// Team, world and conversation keys drop the prefix, so the text is TeamProfileUpdate,
    /// UpdateTeamMsg and so on.
    /// </summary>
    public const string MSG_TeamProfileUpdate = "TeamProfileUpdate";
    public const string MSG_UpdateTeamMsg = "UpdateTeamMsg";
    public const string MSG_UpdateWorldMsg = "UpdateWorldMsg";
    public const string MSG_UpdateConvMsg = "UpdateConvMsg";
    public const string MSG_ReadConvMsg = "ReadConvMsg";

    public const string MSG_TapAttackMapCommon = "TapAttackMapCommon";

    public const string MSG_ConfirmChoosePlane = "ConfirmChoosePlane";

    public const string MSG_LoadMapRecord = "LoadMapRecord";

    public const string MSG_TutorialMgrStopWork = "TutorialMgrStopWork";

    /// <summary>
    /// The text keeps the MSG_ prefix.
    /// </summary>
    public const string MSG_GiftStoreMarkClick = "MSG_GiftStoreMarkClick";

    // 领土战

    public const string MSG_SwitchToTerritoryBattleRoom = "MSG_SwitchToTerritoryBattleRoom";

    /// <summary>
    /// This key and the other territory keys down to MSG_GameDataUpdate keep the prefix in their
    /// text.
    /// </summary>
    public const string MSG_TBCachePlayersUpdate = "MSG_TBCachePlayersUpdate";

    public const string MSG_HasNewTerritoryNotice = "MSG_HasNewTerritoryNotice";

    public const string MSG_SwitchWatchCamera = "MSG_SwitchWatchCamera";
    public const string MSG_TerritoryLODChange = "MSG_TerritoryLODChange";
    public const string MSG_ClickTerritory = "MSG_ClickTerritory";

    public const string MSG_RefrehMarkItem = "MSG_RefrehMarkItem";
    public const string MSG_RefreshAllMark = "MSG_RefreshAllMark";

    public const string MSG_GameDataUpdate = "MSG_GameDataUpdate";

    /// <summary>
    /// The text is PageDismissEvt, without the prefix, and is a different key from
    /// PageFinishDismiss at the end of the class.
    /// </summary>
    public const string MSG_PageDismissEvt = "PageDismissEvt";

    public const string MSG_HasNewChampionsLeagueNotice = "MSG_HasNewChampionsLeagueNotice";

    /// <summary>
    /// The three mail and report keys keep MSG_ in their text.
    /// </summary>
    public const string MSG_SysMailUpdate = "MSG_SysMailUpdate";
    public const string MSG_TeamMailUpdate = "MSG_TeamMailUpdate";
    public const string MSG_BattleReportUpdate = "MSG_BattleReportUpdate";

    /// <summary>
    /// Prefix dropped: the text is UpdatePlayerLeaderboard.
    /// </summary>
    public const string MSG_UpdatePlayerLeaderboard = "UpdatePlayerLeaderboard";

    public const string MSG_BossBuildingFocused = "BossBuildingFocused";
    public const string MSG_AfterBuildingFocused = "AfterBuildingFocused";

    public const string MSG_PlaneEngineFlameOpen = "PlaneEngineFlameOpen";

    public const string MSG_SellPlane = "MSG_SellPlane";

    public const string MSG_BindAccountSuccess = "BindAccountSuccess";

    public const string MSG_MaintainNotify = "MSG_MaintainNotify";

    public const string MSG_RefreshBlueprint = "MSG_RefreshBlueprint";
    public const string MSG_RefreshPlaneChars = "MSG_RefreshPlaneChars";
    public const string MSG_TapEquipmentSubtab = "MSG_TapEquipmentSubtab";

    public const string MSG_InTechPage = "MSG_InTechPage";
    public const string MSG_InEquipInstallPage = "MSG_InEquipInstallPage";
    public const string MSG_ActiveTechSlot = "MSG_ActiveTechSlot";

    public const string MSG_MainPageWeapon = "MSG_MainPageWeapon";
    public const string MSG_HanPlaneSort = "MSG_HanPlaneSort";
    public const string MSG_EquipLottery = "MSG_EquipLottery";

    public const string MSG_UpdateChallengeMissionTeamLeaderboard = "MSG_UpdateChallengeMissionTeamLeaderboard";
    public const string MSG_UpdateChallengeMissionMyTeamData = "MSG_UpdateChallengeMissionMyTeamData";
    public const string MSG_ResetWorldMap = "MSG_ResetWorldMap";

    public const string MSG_RefreshEmoji = "MSG_RefreshEmoji";
    public const string MSG_ShareInfoSuccess = "MSG_ShareInfoSuccess"; //分享成功通知

    public const string MSG_ChangePlane = "MSG_ChangePlane";
    public const string MSG_EggEndChangeToProtoPlane = "MSG_EggEndChangeToProtoPlane";

    /// <summary>
    /// There is no MSG_ in either the member name or its text, unlike most members; the same holds
    /// for OnOneShieldFacilityStateChange, BattleStarted, ShowGameModeMsg, MyselfPlayerAgentInit
    /// and PageFinishDismiss.
    /// </summary>
    public const string AirbaseProfileUpdate = "AirbaseProfileUpdate";

    /// <summary>
    /// These unit keys drop the prefix: UnitDie, UnitDecreaseHP and ActorUpdate.
    /// </summary>
    public const string MSG_UnitDie = "UnitDie";
    public const string MSG_UnitDecreaseHP = "UnitDecreaseHP";
    public const string MSG_ActorUpdate = "ActorUpdate";

    /// <summary>
    /// All friend keys drop the prefix, so MSG_FriendMyListUpdate is the text FriendMyListUpdate.
    /// </summary>
    public const string MSG_FriendMyListUpdate = "FriendMyListUpdate";
    public const string MSG_FriendMyApplyListUpdate = "FriendMyApplyListUpdate";
    public const string MSG_FriendOthersApplyListUpdate = "FriendOthersApplyListUpdate";
    public const string MSG_FriendBlackUpdate = "FriendBlackUpdate";
    public const string MSG_FriendMatchUpdate = "FriendMatchUpdate";
    public const string MSG_FriendSearchResultUpdate = "FriendSearchResultUpdate";
    public const string MSG_FriendRecommendUpdate = "FriendRecommendUpdate";
    public const string MSG_FriendAddListUpdate = "FriendAddListUpdate";
    public const string MSG_UpdateFriendMsg = "UpdateFriendMsg";

    // 领土战线
    public const string MSG_TerritoryUpdate = "MSG_TerritoryUpdate";
    /// <summary>
    /// The team and war log keys keep the prefix in their text.
    /// </summary>
    public const string MSG_TeamLogUpdate = "MSG_TeamLogUpdate";
    public const string MSG_WarLogUpdate = "MSG_WarLogUpdate";
    public const string MSG_HasNewTerritoryReplaceDeclare = "MSG_HasNewTerritoryReplaceDeclare";


    /// <summary>
    /// The text is UserLevelUp, while the next two keys keep MSG_.
    /// </summary>
    public const string MSG_UserLevelUp = "UserLevelUp";
    public const string MSG_TakeOffAndLandControl = "MSG_TakeOffAndLandControl";
    public const string MSG_AutoRepairData = "MSG_AutoRepairData";
    public const string OnOneShieldFacilityStateChange = "OnOneShieldFacilityStateChange";
    /// <summary>
    /// The text is ShieldWillClose, without the prefix.
    /// </summary>
    public const string MSG_ShieldWillClose = "ShieldWillClose";

    public const string BattleStarted = "BattleStarted";
    public const string ShowGameModeMsg = "ShowGameModeMsg";

    public const string MyselfPlayerAgentInit = "MyselfPlayerAgentInit";

    //活动
    public const string MSG_ActivityIdChanged = "MSG_ActivityIdChanged";
    public const string PageFinishDismiss = "PageFinishDismiss";
}
