// Language-table keys that pages pass by name (nameof); own code from the callers.
namespace VelviVo
{
    public enum Localized { Tip, Ok, Cancel, InSpectatorTeamTip, InBattleTeamTip }
}
