// The game's own chat channels, as indexes into ChatProfile's mute times (world 0; the team channel is SocialChatType.TEAM_CHAT = 1).
namespace VelviVo
{
    public enum EChatChannel
    {
        World = 0,
    }
}
