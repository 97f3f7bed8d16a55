// The game's own tags for the airbase season stage rewards, as AirBaseSeasonProfile.IsStageRewardBeReceived reads them (0 basic mask, else premium).
namespace Dravinix
{
    public static class StageRewardRareType
    {
        public const int common = 0;
        public const int rare = 1;
    }
}
