// The game's own page-name table, written from its caller (InfiniteBattleGroupMgr); each name is the page's class and prefab name.
namespace VelviVo
{
    public static class PageName
    {
        public const string PopPage_InfiniteBattleVersus = "PopPage_InfiniteBattleVersus";
        public const string PopPage_Info = "PopPage_Info";
        public const string PopPage_Versus = "PopPage_Versus";
        public const string Social_Group = "Social_Group";
    }
}
