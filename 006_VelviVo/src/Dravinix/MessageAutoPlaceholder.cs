// Other names for CloudMsgKey's message keys that AirbaseProfile uses (own code from the callers).
using Dravinix.Base.EF5;

namespace Dravinix
{
    public enum MessageAutoPlaceholder : byte
    {
        Placeholder2 = CloudMsgKey.GroupId,
        Placeholder47 = CloudMsgKey.GameMode,
        PlaceholderVersion = CloudMsgKey.GameVersion,
        _52 = CloudMsgKey.PlayerId,
        _88 = CloudMsgKey.AttackDirection,
        Placeholder175 = CloudMsgKey.Terrain,
        Placeholder184 = CloudMsgKey.CfgVersion,
        _189 = CloudMsgKey.Cannon,
        _190 = CloudMsgKey.Missile,
        _216 = CloudMsgKey.Url,
        _217 = CloudMsgKey.ClientId,
        _223 = CloudMsgKey.Bomb,
    }
}
