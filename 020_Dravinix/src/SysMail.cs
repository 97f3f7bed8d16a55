/*
 * Defines a system mail row, stored through DBModel in the table named at construction, with its
 * public fields as columns. It implements IMail by returning those fields through getters, so code
 * that works with IMail can read system mail without knowing the concrete type. The read status is
 * exposed as a MailReadStatus rather than the raw integer column.
 */
using SqliteORM;
using Dravinix.Base;
using Dravinix.MiniJSON;

namespace Dravinix
{
    //3.2.0 只留 系统消息
    public partial class SysMail : DBModel<SysMail>, IMail
    {
        public string Title;
        public string Content;
        public int CreateAt;
        public int ReceiverId;
        public int SenderId;
        public int ReadStatus;
        public string Attachment;
        public int Type;
        public int ReceiveStatus;


        public SysMail(string tableName) : base(tableName)
        {
        }

        public override string ToString()
        {
            return string.Format("id:{0}, 标题:{1}, 内容:{2}, 附件:{3}, 时间戳: {4}, ReadStatus:{5}, ReceiveStatus:{6}",
                id, Title, Content, Attachment, CreateAt, ReadStatus, ReceiveStatus);
        }


        /// <summary>
        /// is this mail read
        /// </summary>
        public MailReadStatus GetReadStatus()
        {
            // The stored integer is returned as a MailReadStatus value; an integer with no named
            // member keeps its number.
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
    }
}
