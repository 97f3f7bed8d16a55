// Extension-method forms of the facility-id and resource-id helpers, as the callers write them (own code).
namespace Dravinix
{
    /// <summary>
    /// Each method forwards unchanged. Facility ids and config ids are both plain ints, so passing
    /// one in place of the other is not caught at compile time.
    /// </summary>
    public static class AirbaseFacilityTypeExtensions
    {
        /// <summary>
        /// As an extension on int, this appears on every int wherever this namespace is imported.
        /// </summary>
        public static int GetFacilityCfgId(this int facilityId) => AirbaseFacilityTypeUtils.GetFacilityCfgId(facilityId);
        public static int GetFacilityId(this int cfgId) => AirbaseFacilityTypeUtils.GetFacilityId(cfgId);
        public static AirbaseFacilityType GetFacilityType(this int facilityId) => AirbaseFacilityTypeUtils.GetFacilityType(facilityId);
        public static int GetCommonTypeId(this int facilityCfgId) => AirbaseFacilityTypeUtils.GetCommonTypeId(facilityCfgId);
        public static AirbaseFacilityCommonType GetFacilityCommonType(this int facilityId) => AirbaseFacilityTypeUtils.GetFacilityCommonType(facilityId);
        public static AirbaseFacilityCommonType GetFacilityCommonType(this AirbaseFacilityType type) => AirbaseFacilityTypeUtils.GetFacilityCommonType(type);
        public static bool IsAttackFacility(this AirbaseFacilityType type) => AirbaseFacilityTypeUtils.IsAttackFacility(type);
        public static string GetBlueprintCardId(this PlaneCategory category) => ResId.GetBlueprintCardId(category);
        public static PlaneCategory GetRelatedPlaneCategory(this string resId) => ResId.GetRelatedPlaneCategory(resId);
    }
}
