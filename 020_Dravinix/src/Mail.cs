namespace Dravinix
{
    /// <summary>
    /// 邮件的接口，邮件可能是系统邮件，也可能是战报
    /// </summary>
    public interface IMail
    {
        MailReadStatus GetReadStatus();
        string GetTitle();
        string GetContent();
        /// <summary>
        /// Time of creation as an integer, the same unit as the CreateAt column.
        /// </summary>
        int GetCreateAt();
        int GetSenderId();
        /// <summary>
        /// Id used to find new reports; the highest stored id is sent to the server.
        /// </summary>
        long GetId();
    }
    /// <summary>
    /// 战报结果
    /// </summary>
    public enum MailGameResult
    {
        /// <summary>
        /// 玩家失败
        /// </summary>
        Result_Lose = -1,
        /// <summary>
        /// 平局
        /// </summary>
        Result_Draw = 0,
        /// <summary>
        /// 玩家胜利
        /// </summary>
        Result_Win = 1,
    }

    /// <summary>
    /// Whether the player has opened the mail.
    /// </summary>
    public enum MailReadStatus
    {
        UnRead = 0,
        Read = 1,
        // The mail page's names for the same states.
        Unread = UnRead,
        Readed = Read,
    }
    
    /// <summary>
    /// Whether an attachment has been collected; None means there is nothing to collect.
    /// </summary>
    public enum MailReceiveStatus
    {
        None = 0,
        UnReceive = 1,
        Receive = 2,
        // The mail page's names: Default is a mail whose attachment is still to be received.
        Default = UnReceive,
        Received = Receive,
    }
}
