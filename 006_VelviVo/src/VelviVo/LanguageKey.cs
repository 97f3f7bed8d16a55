// Language-table keys the pages name in code; each value is the key itself (own code from the callers).
namespace VelviVo
{
    public static class LanguageKey
    {
        public const string Ok = "Ok", Cancel = "Cancel", Info = "Info", Block = "Block", BlockMsg = "BlockMsg",
            FriendUnlockTip = "FriendUnlockTip", PlayerNotInTeamMsg = "PlayerNotInTeamMsg", Level = "Level", Class = "Class", Plane = "Plane",
            SpringFestScrollTitle = "SpringFestScrollTitle", ActTitle_SpringFestActAct = "ActTitle_SpringFestActAct", ActivityEnds = "ActivityEnds";
    }
}
