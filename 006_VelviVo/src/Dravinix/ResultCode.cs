// The game server's result codes that AirbaseProfile answers with a tip (own code from its calls; values are the project's own).
namespace Dravinix
{
    public enum ResultCode
    {
        ChallengeTimesLessTip = 3001,
        MapPositionFullTip = 3002,
        AlreadyChallengedThePlayerToday = 3003,
        LastChallengeUnfinished = 3004,
        AirbaseLevelRequirementNotMetTip = 3005,
        AirbaseNextDayChallengedTip = 3006,
    }
}
