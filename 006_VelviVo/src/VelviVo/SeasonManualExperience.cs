// The game's own trial-plane states as SeasonManualProfile.CheckExperiencePlaneStatus returns them (1: can try it).
namespace VelviVo
{
    public static class SeasonManualExperience
    {
        public static class UIState
        {
            public const int CouldGet = 1;
        }
    }
}
