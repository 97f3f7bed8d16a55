// The game's own page-name table, written from its callers (NewbieTaskUtils); each name is the page's class and prefab name.
namespace VelviVo
{
    /// <summary>
    /// Each value equals its constant's name and must match the page's class and prefab name. Const
    /// values are compiled into their callers, so a changed value needs those callers rebuilt.
    /// </summary>
    public static class UIPage
    {
        public const string Activity_BattlePass = "Activity_BattlePass";
        public const string Activity_NewFundation = "Activity_NewFundation";
        public const string Blueprint_BlueprintPage = "Blueprint_BlueprintPage";
        public const string Blueprint_ExchangePage = "Blueprint_ExchangePage";
        public const string DailyTask_TaskCollection = "DailyTask_TaskCollection";
        public const string Equipment_Create = "Equipment_Create";
        public const string Equipment_Install = "Equipment_Install";
        public const string Friend_AddFriend = "Friend_AddFriend";
        public const string Friend_MyFriend = "Friend_MyFriend";
        public const string Leaderboard_MyRank = "Leaderboard_MyRank";
        public const string MainPage = "MainPage";
        public const string MapUIPage = "MapUIPage";
        public const string PartsBubble = "PartsBubble";
        public const string PayConfirmPage = "PayConfirmPage";
        public const string PopPage_AcePlaneOpen = "PopPage_AcePlaneOpen";
        public const string PopPage_BatchCreateEquipConfirmPage = "PopPage_BatchCreateEquipConfirmPage";
        public const string PopPage_Chest = "PopPage_Chest";
        public const string PopPage_ChoosePvpPage = "PopPage_ChoosePvpPage";
        public const string PopPage_DrGhost = "PopPage_DrGhost";
        public const string PopPage_EquipmentPage = "PopPage_EquipmentPage";
        public const string PopPage_Exchange = "PopPage_Exchange";
        public const string PopPage_HotAreaMask = "PopPage_HotAreaMask";
        public const string PopPage_PlaneCharDev = "PopPage_PlaneCharDev";
        public const string PopPage_PlaneInfo = "PopPage_PlaneInfo";
        public const string PopPage_RecruitsAct = "PopPage_RecruitsAct";
        public const string PopPage_TechPage = "PopPage_TechPage";
        public const string PopPage_UnlockChest = "PopPage_UnlockChest";
        public const string PopPage_UpgradePlanePage = "PopPage_UpgradePlanePage";
        public const string Profile_LevelReward = "Profile_LevelReward";
        public const string SeasonManualPage = "SeasonManualPage";
        public const string Social_Group = "Social_Group";
        public const string Social_NoTeam = "Social_NoTeam";
        public const string StoryDialog_UGUI = "StoryDialog_UGUI";
        public const string Team_Search = "Team_Search";
        public const string Weapon_Cannon = "Weapon_Cannon";
        public const string Weapon_Missile = "Weapon_Missile";
    }
}
