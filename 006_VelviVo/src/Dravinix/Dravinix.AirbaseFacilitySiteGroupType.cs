/*
 * Values 0 to 3 are implicit; Weapon skips to 5, so no member has 4.
 */
namespace Dravinix
{
    public enum AirbaseFacilitySiteGroupType
    {
        None,
        UseCfgId,
        UseCommonTypeId,
        OutterRes,
        Weapon = 5,   //武器设施
    }
}
