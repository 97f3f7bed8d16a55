// Extension-method forms of LocalizeUtils' text lookups, as the callers write them (own code).
using Dravinix.Base.EF5;

namespace Dravinix
{
    /// <summary>
    /// Each method forwards its arguments unchanged, defaults included. The string and int
    /// extensions show up on every string and int in code that imports this namespace.
    /// </summary>
    public static class LocalizeUtilsExtensions
    {
        public static string GetRewardResName(this RewardContentItem item) => LocalizeUtils.GetRewardResName(item);
        public static string GetRewardResName(this string resId) => LocalizeUtils.GetRewardResName(resId);
        public static string GetWeaponName(this string weaponCode) => LocalizeUtils.GetWeaponName(weaponCode);
        public static string GetPlaneName(this string planeCode, string eggPlaneCode = "") => LocalizeUtils.GetPlaneName(planeCode, eggPlaneCode);
        public static string GetPlaneShortName(this string planeCode) => LocalizeUtils.GetPlaneShortName(planeCode);
        public static string GetAchievementName(this string tag) => LocalizeUtils.GetAchievementName(tag);
        /// <summary>
        /// The values array is passed on as a single array, not re-expanded.
        /// </summary>
        public static string GetAchievementDesc(this string tag, params object[] values) => LocalizeUtils.GetAchievementDesc(tag, values);
        public static string GetBlueprintPropName(this string resId) => LocalizeUtils.GetBlueprintPropName(resId);
        public static string GetBlueprintResDesc(this string resId) => LocalizeUtils.GetBlueprintResDesc(resId);
        public static string GetBpTypeName(this string planeCategory) => LocalizeUtils.GetBpTypeName(planeCategory);
        /// <summary>
        /// The overload is picked by the argument's static type: string or PlaneCategory here, and
        /// string or int for FormatStringHighlight.
        /// </summary>
        public static string GetBpTypeName(this PlaneCategory planeCategory) => LocalizeUtils.GetBpTypeName(planeCategory);
        public static string FormatPlaneCategoryColor(this PlaneCategory category, bool darkBg) => LocalizeUtils.FormatPlaneCategoryColor(category, darkBg);
        public static string GetFestivalGiftTitle(this string tag) => LocalizeUtils.GetFestivalGiftTitle(tag);
        public static string GetFestivalPushPlaneTitle(this int id) => LocalizeUtils.GetFestivalPushPlaneTitle(id);
        public static string GetLeagueTitle(this int rank) => LocalizeUtils.GetLeagueTitle(rank);
        public static string GetMilitaryRank(this int rank) => LocalizeUtils.GetMilitaryRank(rank);
        public static string GetRequestResult(this int code, string errorMsg) => LocalizeUtils.GetRequestResult(code, errorMsg);
        public static string GetChestName(this int chestId) => LocalizeUtils.GetChestName(chestId);
        public static string GetGameModeName(this GameMode gameMode) => LocalizeUtils.GetGameModeName(gameMode);
        public static string GetGroupGameModeName(this GameMode gameMode, bool isFriendlyBattle = false) => LocalizeUtils.GetGroupGameModeName(gameMode, isFriendlyBattle);
        public static string GetActModeName(this ActMode actMode) => LocalizeUtils.GetActModeName(actMode);
        public static string FormatStringHighlight(this string val, string colorCode = null) => LocalizeUtils.FormatStringHighlight(val, colorCode);
        public static string FormatStringHighlight(this int val, string colorCode = null) => LocalizeUtils.FormatStringHighlight(val, colorCode);
    }
}
