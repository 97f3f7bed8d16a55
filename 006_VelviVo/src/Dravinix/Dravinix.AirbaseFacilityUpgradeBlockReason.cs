namespace Dravinix
{
    public enum AirbaseFacilityUpgradeBlockReason
    {
        /// <summary>
        /// None is 0 and means nothing blocks the upgrade.
        /// </summary>
        None,
        CenterLevel,
        NotResearch,
        ResearchLevel,
        ProsperityNotEnough,
    }
}
