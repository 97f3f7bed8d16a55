// The newbie tasks' target ids (NewbieTaskCfgItem.TargetId); project's own code from the callers.
namespace Dravinix
{
    /// <summary>
    /// Ids the code counts by number (NewbieTaskProfile, Social_Group, TeamItemContext, GameAnalysis) keep them;
    /// the others take their own numbers from 5201 on, which the newbieTask table must use.
    /// </summary>
    public static class NewbieTaskID
    {
        /// <summary>
        /// Every number must stay unique and match the newbieTask table. The new ids run without
        /// gaps from 5201 to 5239, and 5240 is ENewbieTaskCondType.SendManyChat, so the next new id
        /// is 5241.
        /// </summary>
        public const int UpgradePlane = 5201; public const int DevelopPlaneChar2 = 5202; public const int AddPlaneCharSlot = 5203;
        public const int UninstallEquipment = 5204; public const int UnlockMissile = 5124; public const int WarnBossBuilding = 5205;
        public const int RcvBindAliFreeChest = 5206; public const int RcvLucky = 5207; public const int BtlPassLvScheme1 = 5208;
        public const int AceManualOpen = 5209; public const int ApplyFightBase2 = 5210; public const int ApplyFightBase3 = 5211;
        public const int ApplyFightBase4 = 5212; public const int DrGhost2 = 5213; public const int EvilBase2 = 5214;
        /// <summary>
        /// OpenBattleBox and SearchTeam keep their 51xx numbers amid the new run.
        /// </summary>
        public const int ApplyFightBase = 5215; public const int OpenBattleBox = 5101; public const int SearchTeam = 5112;
        public const int SearchFightBaseBoss = 5216; public const int PVP1 = 5217; public const int PVP3 = 5218;
        public const int UnlockBattleBox = 5219; public const int BtlPassLvScheme2 = 5220; public const int AddFriend1 = 5221;
        public const int BtlPassLvScheme3 = 5222; public const int PVP2 = 5223; public const int FreeNucleToPlaneEgg = 5224;
        public const int LeaQuick = 5225; public const int PVP5 = 5226; public const int EquipMissile = 5126;
        public const int ProfileRwd = 5227; public const int CreateGroup = 5129; public const int InviteGroup = 5130;
        public const int EquipCannon = 5131; public const int RcvRecruitAllAct = 5228; public const int ExchangeAceMenualProp = 5229;
        public const int SeasonManualRwd = 5230; public const int BuyPlane1 = 5231; public const int CreateEquipment = 5232;
        public const int InstallEquipment = 5233; public const int UpgradeGear = 5234; public const int EquipMissile_M6 = 5138;
        public const int CreateEquipment_ApuStabilizer = 5235; public const int EquipCannon_C6 = 5148; public const int EquipRadarChart = 5236;
        public const int EquipMissile_M7 = 5141; public const int CreateEquipment_NaviChip = 5237; public const int AceManualOpen3 = 5238;
        public const int EquipCannon_C7 = 5144; public const int CreateEquipment_Center = 5239;
    }

    public enum ENewbieTaskCondType
    {
        /// <summary>
        /// This shares the 52xx range with NewbieTaskID, so the two must not overlap.
        /// </summary>
        SendManyChat = 5240,
    }
}
