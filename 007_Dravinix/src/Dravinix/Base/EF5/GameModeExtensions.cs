// Extension-method forms of GameModeHelper's checks, as the callers write them (own code).
namespace Dravinix.Base.EF5
{
    /// <summary>
    /// Thin wrappers: all behaviour and every mode rule live in GameModeHelper.
    /// </summary>
    public static class GameModeExtensions
    {
        public static bool IsOnlyPVPMode(this GameMode mode) => GameModeHelper.IsOnlyPVPMode(mode);
        public static bool IsOnlineMode(this GameMode mode) => GameModeHelper.IsOnlineMode(mode);
        public static bool IsInfiniteBattleMode(this GameMode mode) => GameModeHelper.IsInfiniteBattleMode(mode);
        public static bool IsChampionsLeagueMode(this GameMode mode) => GameModeHelper.IsChampionsLeagueMode(mode);
        public static bool IsModeWithSpectator(this GameMode mode) => GameModeHelper.IsModeWithSpectator(mode);
        public static bool IsPlaneTrialMode(this GameMode mode) => GameModeHelper.IsPlaneTrialMode(mode);
        public static bool IsPvpAndFriendly(this GameMode mode, ActMode actMode, bool isFriendly) => GameModeHelper.IsPvpAndFriendly(mode, actMode, isFriendly);
    }
}
