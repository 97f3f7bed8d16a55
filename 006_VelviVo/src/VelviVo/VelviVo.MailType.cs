namespace VelviVo
{
    /// <summary>
    /// 邮件类型
    /// </summary>
    public enum MailType
    {
        /// <summary>
        /// 系统邮件
        /// </summary>
        MAIL_SYSTEM,

        /// <summary>
        /// 战队邮件--自动
        /// </summary>
        MAIL_TEAM,

        /// <summary>
        /// 战报邮件
        /// </summary>
        MAIL_BATTLE
    }
}
