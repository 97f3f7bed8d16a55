// The game's own codes of the room game object's events and report keys (own code written from its users; values follow PlaneEventCode and CloudMsgKey).
using Dravinix.Base.EF5;

namespace Photon
{
    public enum SmallGameObjectEvent : byte
    {
        Show_Killer = PlaneEventCode.UpdateDamageContent,
        EVENT_PVP_OUTOFTIME_START = PlaneEventCode.EnteringOvertime,
    }

    public enum SmallGameObjectReportKey : byte
    {
        ScoreBoard = CloudMsgKey.InfiniteBattlePlayerScoreDict,
        Damage = CloudMsgKey.InfiniteBattleDamageDict,
        TIME_ELAPSED = CloudMsgKey.MaxGameTime,
        AttackOtherDamage = 200,
    }

    public enum SimpleAsset : byte
    {
        PlayerNick = CloudMsgKey.NickName,
    }
}
