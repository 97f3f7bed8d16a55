/*
 * A team mail row in a per-team SQLite table, with sender name and title, title, content, creation
 * time, receiver, sender and read status; id comes from DBModel. The IMail methods return these
 * fields so shared mail code can use a team mail like other mails.
 */
using SqliteORM;

namespace Dravinix
{
    public class TeamMail : DBModel<TeamMail>, IMail
    {
        public string SenderName;
        public int SenderTitle;

        public string Title;

        public string Content;

        public int CreateAt;
        public int ReceiverId;

        public int SenderId;

        public int ReadStatus;

        public override string ToString()
        {
            return $"id:{id}, 标题:{Title}, 内容:{Content}, SenderTitle:{SenderTitle}, SenderName:{SenderName}, CreateAt:{CreateAt}";
        }

        public TeamMail(string tableName) : base(tableName)
        {
        }

        #region IMail

        public MailReadStatus GetReadStatus()
        {
            // The stored integer is cast directly to MailReadStatus, so it must hold one of that
            // enum's values; TeamMailHandler writes MailReadStatus.Read here.
            return (MailReadStatus)ReadStatus;
        }

        public string GetTitle()
        {
            return Title;
        }

        public string GetContent()
        {
            return Content;
        }

        public int GetCreateAt()
        {
            return CreateAt;
        }

        public int GetSenderId()
        {
            return SenderId;
        }

        public long GetId()
        {
            return id;
        }

        #endregion
    }
}
