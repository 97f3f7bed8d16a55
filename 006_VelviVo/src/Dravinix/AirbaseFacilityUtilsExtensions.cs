// Extension-method forms of AirbaseFacilityUtils' lookups, as the callers write them (own code).
namespace Dravinix
{
    public static class AirbaseFacilityUtilsExtensions
    {
        public static string GetFacilityName(this int facilityId, AirbaseFacilityType facilityType) => AirbaseFacilityUtils.GetFacilityName(facilityId, facilityType);
        public static string GetFacilityUpgradeEffectName(this AirbaseFacilityType type) => AirbaseFacilityUtils.GetFacilityUpgradeEffectName(type);
        public static string GetFacilityUpgradeSmokeEffectName(this AirbaseFacilityType type) => AirbaseFacilityUtils.GetFacilityUpgradeSmokeEffectName(type);
    }
}
