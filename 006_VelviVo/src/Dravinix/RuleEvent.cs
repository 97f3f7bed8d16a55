// The game's own rule event ids ("e") of a battle's event list; kill and result follow BattleEventsCode (1 AI plane destroyed, 50 mission result).
namespace Dravinix
{
    public enum RuleEvent
    {
        RE_KILL_PLANE = BattleEventsCode.UnitDestroy_AIPlane,
        RE_RESCUE_ADER = 11,
        RE_RESCUE_DOCTOR = 12,
        RE_RESCUE_PILOT = 13,
        RE_RESCUE_ENGINEER = 14,
        RE_RESCUE_SSO = 15,
        RE_GAME_RESULT = BattleEventsCode.MissionResult,
        RE_GET_MISSION_ID = 60,
    }
}
