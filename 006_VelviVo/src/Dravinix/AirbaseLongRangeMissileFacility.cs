namespace Dravinix
{
    /// <summary>
    /// 远程导弹
    /// </summary>
    public class AirbaseLongRangeMissileFacility : AirbaseWeaponFacility
    {
    }
}
