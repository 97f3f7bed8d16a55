namespace VelviVo
{
    /// <summary>
    /// 新手日常叶签
    /// </summary>
    public enum OAType
    {
        /// <summary>
        /// Newbie is 0, the default tab.
        /// </summary>
        Newbie,
        Daily,
    }
}
