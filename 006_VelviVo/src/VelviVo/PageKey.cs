// The game's own page-name table, written from its callers (Social_Friend, SpringFestActPage and SocialBubble); each name is the page's class and prefab name.
namespace VelviVo
{
    public static class PageKey
    {
        public const string Friend_AddFriend = "Friend_AddFriend";
        public const string Friend_Apply = "Friend_Apply";
        public const string Friend_BlackList = "Friend_BlackList";
        public const string Friend_Match = "Friend_Match";
        public const string Friend_MyFriend = "Friend_MyFriend";
        public const string PopPage_ChatInfo = "PopPage_ChatInfo";
        public const string SpringFestAct_Exchange = "SpringFestAct_Exchange";
        public const string SpringFestAct_Firework = "SpringFestAct_Firework";
        public const string SpringFestAct_Login = "SpringFestAct_Login";
        public const string SpringFestAct_Turntable = "SpringFestAct_Turntable";
    }
}
