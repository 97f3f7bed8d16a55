// The game's own pilot-academy task groups: a task type's hundreds digit (e.g. 106 -> 1).
namespace Dravinix
{
    public enum PilotAcademyGroup
    {
        DailyGift = 1,
        NewbieTask = 2,
        BonusReward = 3,
    }
}
