// The game's own chat kinds whose mute times the server sends (own code written from its users; index into ChatProfile's mute list).
namespace LanviRoClient
{
    public static class SocialChatType
    {
        public const int TEAM_CHAT = 1;
    }
}
