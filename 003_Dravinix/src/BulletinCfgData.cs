/*
 * Holds timed bulletins loaded from a JSON array and filters them by time and channel. Load turns
 * each array element into a BulletinCfgItem, deriving its end time from a start time plus a
 * duration in hours. GetAllActiveBulletin then keeps the items whose time window contains the
 * given time and whose channel list admits the caller's channel.
 */
using System;
using System.Collections.Generic;

namespace Dravinix
{
    public class BulletinCfgItem
    {
        public int id;
        public string tag;
        public DateTime startTime;	// 公告开始时间
        public DateTime endTime;	// 公告结束时间
        public IList<string> channels;	// 渠道列表
        public string layout;	// 布局信息
        public string extra;	// 额外参数
        public int hideAfterCheck;	// 查看公告后，点击此页签后 X 小时内不再看到该页签
        public string reward;

        /// <summary>
        /// A null list admits every channel. Otherwise a "~id" entry blocks that id first; after
        /// that, an exact match, an empty entry or "*" admits it. A non-null empty list admits
        /// nothing. Example: ["*", "~abc"] rejects "abc" but admits "xyz".
        /// </summary>
        public bool IsAvailableForChannel(string channelId)
        {
            if (channels == null)
            {
                return true;
            }

            if (!string.IsNullOrEmpty(channelId) && channels.Count > 0)
            {
                string blacklistItem = "~" + channelId;
                for (int i = 0; i < channels.Count; i++)
                {
                    if (channels[i] == blacklistItem)
                    {
                        return false;
                    }
                }
            }

            for (int j = 0; j < channels.Count; j++)
            {
                string cid = channels[j];
                if (cid == channelId || string.IsNullOrEmpty(cid) || cid == "*")
                {
                    return true;
                }
            }
            return false;
        }

        public override string ToString()
        {
            return "id = " + this.id + ",tag = " + this.tag + ",startTime = " + this.startTime + ",endTime = " + this.endTime + ",layout = " + this.layout + ",extra = " + this.extra + ",reward = " + this.reward + ",channels = " + MiniJSON.Json.Serialize(this.channels);
        }
    }
    public class BulletinCfgData : TextCfgData
    {
        private List<BulletinCfgItem> allItems = new List<BulletinCfgItem>();
        public const string Layout_Reward = "Reward";

        public const string Layout_Promotion = "Promotion";

        public const string Layout_Promotion2 = "Promotion2";

        public const string Layout_BindAccount = "BindAccount";

        public override string ConfigFileName
        {
            get
            {
                return "bulletin";
            }
        }

        protected override void Load(string txt)
        {
            allItems.Clear();
            var list = (MiniJSON.Json.Deserialize(txt) as List<object>);
            foreach (var item in list)
            {
                Dictionary<string, object> dic = item as Dictionary<string, object>;
                BulletinCfgItem bulletinItem = new BulletinCfgItem();
                bulletinItem.id = DataUtil.TryGetInt(dic, "id", 0);
                bulletinItem.tag = DataUtil.TryGetString(dic, "tag", "");
                // The "s" and "h" fields are required and read by indexer; the other fields fall
                // back to defaults.
                bulletinItem.startTime = DateTime.Parse((string)dic["s"]);
                bulletinItem.layout = DataUtil.TryGetString(dic, "layout", "");
                bulletinItem.extra = DataUtil.TryGetString(dic, "ext", "");
                bulletinItem.reward = DataUtil.TryGetString(dic, "rwd", "");
                bulletinItem.channels = DataUtil.ParseStringList(DataUtil.TryGetString(dic, "ch", ""), ',');
                var duration = Convert.ToSingle(dic["h"]);
                // Fractional hours are allowed: h 1.5 gives an end time 90 minutes after the
                // start.
                bulletinItem.endTime = bulletinItem.startTime.AddHours(duration);
                // Stored in seconds, so 2 hours becomes 7200.
                bulletinItem.hideAfterCheck = DataUtil.TryGetInt(dic, "hideAfterCheck", 0) * 60 * 60;
                allItems.Add(bulletinItem);
            }
        }

        public List<BulletinCfgItem> GetAllActiveBulletin(System.DateTime dateTime, string channelId)
        {
            List<BulletinCfgItem> list = new List<BulletinCfgItem>();
            for (int i = 0; i < this.allItems.Count; i++)
            {
                BulletinCfgItem bulletinCfgItem = this.allItems[i];
                // Both bounds are exclusive, so a bulletin is not active at exactly its start or
                // end time.
                if (dateTime > bulletinCfgItem.startTime && dateTime < bulletinCfgItem.endTime)
                {
                    if (bulletinCfgItem.IsAvailableForChannel(channelId))
                    {
                        list.Add(bulletinCfgItem);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Linear scan that returns the first item with that id, or null when none matches.
        /// </summary>
        public BulletinCfgItem GetBulletinCfgItem(int id)
        {
            for (int i = 0; i < this.allItems.Count; i++)
            {
                BulletinCfgItem bulletinCfgItem = this.allItems[i];
                if (bulletinCfgItem.id == id)
                {
                    return bulletinCfgItem;
                }
            }
            return null;
        }

    }
}
