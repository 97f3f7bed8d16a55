/*
 * Collects realtime chat messages. OnReceived routes a live "msg" or a "historyMsg" list into
 * AddMsg. AddMsg drops repeated msgIds and blacklisted senders, parses the JSON "data" string,
 * stamps it from the envelope, appends it to Msgs and tracks the newest in LastChatMsg.
 * GetMessageContent then reads typed fields from such dictionaries, trying fallback keys when the
 * canonical name is absent.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;
using static Dravinix.ProfileMgr;

namespace Dravinix.Realtime
{
    public static class ChatMessageExtensions
    {
        /// <summary>
        /// Canonical field names map to the raw keys that may carry them, tried in list order; for
        /// example, a SenderId lookup uses "from" before "_sendId".
        /// </summary>
        static Dictionary<string, List<string>> _msgKeyConvert = new Dictionary<string, List<string>>
        {
            //聊天文本
            {"TextContent", new List<string>{"_lctext", "_c"} },
            //聊天文本是否命中敏感词
            {"ContainFilterWord", new List<string> {"_ill"} },
            //发送者基本信息
            {"SenderId", new List<string> {"from", "_sendId", "_senderId", "_sid"} },
            {"SenderAlias", new List<string> {"_alias", "_sendAlias", "_sn" } },
            {"SenderAvatar", new List<string> {"_avatar", "_sa"}},
            {"SenderTeamId", new List<string> {"_teamId", "_sendTeamId", "_tid" } },
            {"SenderTeamName", new List<string> {"_teamName", "_tn" } },
            {"SenderTeamAvatar", new List<string> {"_teamAvatar", "_ta"} },
            //发送者战队头衔
            {"IsVip", new List<string> {"_isvip", "_isVip", "_vip"} },
            {"TeamTitle", new List<string> {"_teamTitle", "_tt" } },
            //服务器时间戳
            {"ServerTimestamp", new List<string> {"_stm"} },
            //分享的战机编码
            {"PlaneCode", new List<string> {"_planeCode"} },
            //分享的战机SMT配置
            {"SMT", new List<string> {"_smt"} },
            //分享的防空编队配置
            {"DefensePlanes", new List<string> {"_defensePlanes"} }
        };

        public static T GetMessageContent<T>(this IDictionary<string, object> hashTable, string strKey, T defaultValue = default(T))
        {
            // An exact key wins over any alias. Only when strKey is missing are its aliases
            // searched; the first one present is read through the same conversions, otherwise
            // defaultValue is returned.
            if(!hashTable.ContainsKey(strKey))
            {
                if(_msgKeyConvert.ContainsKey(strKey))
                {
                    //命中字典
                    foreach(var key_child in _msgKeyConvert[strKey])
                    {
                        if(hashTable.ContainsKey(key_child))
                        {
                            return hashTable.GetMessageContent(key_child, defaultValue);
                        }
                    }
                }

                return defaultValue;
            }

            var value = hashTable[strKey];
            var valueType = value.GetType();

            if(valueType == typeof(T))
                return (T)value;

            // Whole numbers stored as long or int are narrowed with a range check: a long 42 read
            // as int gives 42, while a long 300 read as byte throws InvalidCastException.
            if (valueType == typeof(Int64) && typeof(T) == typeof(int))
            {
                Int64 tmp = (Int64)value;
                return tmp >= Int32.MinValue && tmp <= Int32.MaxValue ? (T)(object)Convert.ToInt32(value) :
                    throw new InvalidCastException("Can not Cast from long to int " + value);
            }

            if (valueType == typeof(Int64) && typeof(T) == typeof(byte))
            {
                Int64 tmp = (Int64)value;
                return tmp >= 0 && tmp <= Byte.MaxValue ? (T)(object)Convert.ToByte(value) :
                    throw new InvalidCastException("Can not Cast from long to byte " + value);
            }

            if (valueType == typeof(Int32) && typeof(T) == typeof(byte))
            {
                Int32 tmp = (Int32)value;
                return tmp >= 0 && tmp <= Byte.MaxValue ? (T)(object)Convert.ToByte(value) :
                    throw new InvalidCastException("Can not Cast from int to byte " + value);
            }

            // Any other mismatch, such as a boxed double asked for as int, is a plain unboxing
            // cast and throws InvalidCastException.
            return (T)value;
        }
    }

    public class ChatRoomMsgMgr : MonoSingletonAC<ChatRoomMsgMgr>
    {
        public List<long> _msgIds = new List<long>();
        public List<Dictionary<string, object>> Msgs = new List<Dictionary<string, object>>();
        public Dictionary<string, object> LastChatMsg;

        public void OnReceived(IDictionary<string, object> dictionary)
        {
            if (dictionary.ContainsKey("msg"))
            {
                AddMsg(dictionary["msg"] as Dictionary<string, object>, true);
            }

            if (dictionary.ContainsKey("historyMsg"))
            {
                AddHistoryMsg(dictionary["historyMsg"] as List<object>);
            }
        }

        public void AddMsg(Dictionary<string, object> dict, bool broadcast)
        {
            if (dict != null)
            {
                // msgId must be a boxed long. The id is recorded before the blacklist check, so a
                // blocked message is remembered too, and a repeat of it stops at the duplicate
                // test.
                var msgId = (long)dict["msgId"];
                if (_msgIds.Contains(msgId))
                {
                    return;
                }

                _msgIds.Add(msgId);

                string dataStr = (string)dict["data"];
                int from = Convert.ToInt32(dict["from"]);
                var jsonObj = Json.Deserialize(dataStr) as Dictionary<string, object>;

                //判断是否为黑名单
                if (ProfileMgr.FriendSysProfile.IsInBlackList(from))
                {
                    return;
                }

                // ServerTimestamp, msgId and from overwrite anything the sender put in the JSON
                // body, so these fields always come from the outer envelope.
                jsonObj["ServerTimestamp"] = dict["timestamp"];


                //msgId要排除掉，不要改动原先的
                jsonObj["msgId"] = msgId;

                jsonObj["from"] = from;


                if (LastChatMsg == null)
                {
                    LastChatMsg = jsonObj;
                }
                else
                {
                    // Only a strictly later timestamp replaces LastChatMsg, so with equal
                    // timestamps the first message added is kept; both values must be boxed longs.
                    if ((long)jsonObj["ServerTimestamp"] > (long)LastChatMsg["ServerTimestamp"])
                    {
                        LastChatMsg = jsonObj;
                    }
                }

                Msgs.Add(jsonObj);

                // History messages pass false, so AddHistoryMsg broadcasts once per batch instead
                // of once per message.
                if (broadcast)
                {
                    SortMsg();
                    Messenger<bool>.Broadcast("UpdateWorldMsg", true);
                }
            }
        }

        public void AddHistoryMsg(List<object> list)
        {
            if (list != null)
            {
                foreach (var obj in list)
                {
                    AddMsg(obj as Dictionary<string, object>, false);
                }

                SortMsg();
                Messenger<bool>.Broadcast("UpdateWorldMsg", false);
            }
        }

        private void SortMsg()
        {
        }


        protected override void Construct()
        {
            // The singleton's GameObject is named after the type and survives scene loads, so Msgs
            // and the seen-id list persist until Clear is called.
            name = GetType().ToString();
            DontDestroyOnLoad(gameObject);
        }

        protected override void Release()
        {
        }

        public void Clear()
        {
            _msgIds.Clear();
            Msgs.Clear();
            LastChatMsg = null;
        }
    }
}
