// Extension-method forms of UIDataUtils' lookups, as the callers write them (own code).
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// Each member forwards its arguments unchanged to the UIDataUtils method of the same name, so
    /// results, defaults' effects and null handling are UIDataUtils'. Nothing is cached or checked
    /// here.
    /// </summary>
    public static class UIDataUtilsExtensions
    {
        public static string GetRewardIcon(this RewardContentItem item, bool pile = false) => UIDataUtils.GetRewardIcon(item, pile);
        /// <summary>
        /// The string overload is chosen when the receiver is a resource id, and the one above when
        /// it is a reward item.
        /// </summary>
        public static string GetRewardIcon(this string resId, bool pile = false) => UIDataUtils.GetRewardIcon(resId, pile);
        public static string GetWeaponSprite(this string weaponName) => UIDataUtils.GetWeaponSprite(weaponName);
        public static string GetAvatarSprite(this string ids) => UIDataUtils.GetAvatarSprite(ids);
        public static string GetPlaneTexturePath(this string planeCode, string eggPlaneCode = "") => UIDataUtils.GetPlaneTexturePath(planeCode, eggPlaneCode);
        public static string GetBlueprintPlaneTexturePath(this string planeCode) => UIDataUtils.GetBlueprintPlaneTexturePath(planeCode);
        public static string GetCostSprite(this string resId, bool isReward = false) => UIDataUtils.GetCostSprite(resId, isReward);
        public static string GetEquipmentBuffIconInBattle(this string equipmentFullCode, bool isLeft) => UIDataUtils.GetEquipmentBuffIconInBattle(equipmentFullCode, isLeft);
        public static string GetIAPResAmount(this string resId, int amt) => UIDataUtils.GetIAPResAmount(resId, amt);
        public static string GetParticleName(this string resId) => UIDataUtils.GetParticleName(resId);
        public static string GetRankSprite(this int rankLevel) => UIDataUtils.GetRankSprite(rankLevel);
        public static string GetChestIcon(this int chestId) => UIDataUtils.GetChestIcon(chestId);
        /// <summary>
        /// isLeague is filled by UIDataUtils and passed straight back to the caller.
        /// </summary>
        public static string GetChestLeagueTitle(this BattleChest chest, out bool isLeague) => UIDataUtils.GetChestLeagueTitle(chest, out isLeague);
        public static string GetBlueprintCategoryIcon(this PlaneCategory category) => UIDataUtils.GetBlueprintCategoryIcon(category);
        public static Color GetBlueprintCategoryColor(this PlaneCategory category, bool darkBg) => UIDataUtils.GetBlueprintCategoryColor(category, darkBg);
        public static Color GetBlueprintCategoryIconColor(this PlaneCategory category) => UIDataUtils.GetBlueprintCategoryIconColor(category);
        public static string GetFreeChestBlueprintIcon(this PlaneCategory category) => UIDataUtils.GetFreeChestBlueprintIcon(category);
        public static string GetBuffIconInBattle(this PremiumType premiumType, bool isLeft) => UIDataUtils.GetBuffIconInBattle(premiumType, isLeft);
        public static string FormatFloat(this float val) => UIDataUtils.FormatFloat(val);
    }
}
