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
    }
}
