namespace VelviVo
{
    public enum SocialShareType
    {
        /// <summary>
        /// None is 0, the default.
        /// </summary>
        None = 0,
        BattleDetail = 1,
        Plane = 2,
        Emoji = 3,
        // Named by the game's files; not listed above.
        Member = 4,
    }
}
