// The game's own rule event ids ("e") of a map-mode battle's event list (own code from BattleResultCalc's calls).
namespace Dravinix
{
    public enum RuleEvent
    {
        RE_GAME_RESULT = 1,
        RE_KILL_PLANE = 2,
        RE_GET_MISSION_ID = 3,
        RE_RESCUE_ADER = 11,
        RE_RESCUE_DOCTOR = 12,
        RE_RESCUE_PILOT = 13,
        RE_RESCUE_ENGINEER = 14,
        RE_RESCUE_SSO = 15,
    }
}
