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
        // Named by the game's files; not listed above.
        BothLimit = 5,
        TechNode = 6,
    }
}
