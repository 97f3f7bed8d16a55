/*
 * Holds a stored message row with its sender, JSON content and creation time on top of the SQLite
 * model base. WrapperMsg parses the content into MsgDict and adds in-memory fields.
 */
using System.Collections.Generic;
using SqliteORM;
using Dravinix.MiniJSON;

namespace Dravinix.Realtime
{
    public class Message : DBModel<Message>
    {
        public int SenderId;
        public string Content;
        public long CreateAt;

        public Message(string tableName) : base(tableName)
        {

        }

        public Dictionary<string, object> MsgDict { get; private set; }

        public override string ToString()
        {
            return $"id:{id}, SenderId:{SenderId},  Content:{Content}, CreateAt:{CreateAt}";
        }

        public void WrapperMsg()
        {
            // If Content does not deserialize to a JSON object, MsgDict is null and nothing is
            // added.
            MsgDict = Json.Deserialize(Content) as Dictionary<string, object>;
            if (MsgDict != null)
            {
                // 消息内容里添加内部字段（不可以写入DB）
                MsgDict["_stm"] = CreateAt * 1000L;
                MsgDict["from"] = SenderId;
                MsgDict["msgId"] = id; // 设置msg的唯一键
            }
        }
    }
}
