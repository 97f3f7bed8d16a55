// The game's own names of UI sound events; a member's name is the clip name passed to UnitsAudioHelper.PlayUIClip.
namespace VelviVo
{
    public static class AudioEventConstants
    {
        public static class UISE
        {
            public const string UpgradeTech = "UpgradeTech";
        }
    }
}
