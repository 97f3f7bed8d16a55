// The keys of a chat message's fields, as read with GetMessageContent (own code from the callers).
namespace Dravinix.Realtime
{
    public static class ChatMessageAttribute
    {
        public const string SenderId = "SenderId", SenderTeamId = "SenderTeamId", SenderAlias = "SenderAlias", TextContent = "TextContent",
            ServerTimestamp = "ServerTimestamp", SMT = "SMT", IsVip = "IsVip", ContainFilterWord = "ContainFilterWord";
    }
}
