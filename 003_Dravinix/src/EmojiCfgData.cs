/*
 * Parses the emoji JSON config into EmojiData records keyed by id and answers lookups, sorted
 * lists and image path prefixes from that table. Load clears the table and reads each entry under
 * "emojiData". An emoji is marked dynamic when the frame count from the EmojiFrameData returned by
 * CfgDataCollection is above one, so those frame counts need to be available when this config
 * loads. GetEmojiPathPrefix reads the same frame count again to build its string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dravinix
{
    public class EmojiData
    {
        public int Id;
        public bool IsDynamic;

        /// <summary>
        /// GetAllEmoji orders by this value ascending, and GetBasicEmoji keeps only entries whose
        /// Type is 1.
        /// </summary>
        public int Type;
        //不定期：0
        //定期：1
        public int Period;
    }


    public class EmojiCfgData : TextCfgData
    {
        public override string ConfigFileName
        {
            get { return "emojiCfg"; }
        }

        protected override void Load(string text)
        {
            // Clearing first lets a reload replace the table; without it the Add below would throw
            // on an id left from the previous load.
            Reset();
            Dictionary<string, object> dictData = Dravinix.MiniJSON.Json.Deserialize(text) as Dictionary<string, object>;
            var emojiData = DataUtil.TryGetDictionary(dictData, "emojiData");
            EmojiFrameData efd = CfgDataCollection.GetEmojiFrameData();
            foreach (var item in emojiData)
            {
                var emojiProperties = item.Value as Dictionary<string, object>;
                // Values that are not JSON objects are skipped without any error.
                if (emojiProperties != null)
                {
                    // Keys must be numeric strings; Convert.ToInt32 throws on anything else, which
                    // aborts the rest of the load.
                    var id = Convert.ToInt32(item.Key);
                    EmojiData ed = new EmojiData();
                    ed.Id = id;
                    ed.Type = DataUtil.TryGetInt(emojiProperties, "type", 0);
                    ed.Period = DataUtil.TryGetInt(emojiProperties, "period", 0);
                    // For example, a frame count of 3 makes the emoji dynamic, while a count of 1,
                    // or 0 for an id the frame asset lacks, leaves it static.
                    ed.IsDynamic = efd.GetEmojiCountById(id) > 1;

                    // Keys such as "1" and "01" both convert to 1, and the second one makes Add
                    // throw.
                    _emojiDatas.Add(ed.Id, ed);
                }
            }
        }

        public EmojiData GetEmojiDataById(int id)
        {
            EmojiData data;
            if (!_emojiDatas.TryGetValue(id, out data))
                return null;
            return data;
        }

        /// <summary>
        /// 找到所有表情列表按type排序
        /// </summary>
        /// <returns></returns>
        public List<EmojiData> GetAllEmoji()
        {
            // The values are copied into a new list, so sorting never reorders the table.
            // List.Sort is not stable, so emojis that share a Type come back in no fixed order.
            List<EmojiData> lst = _emojiDatas.Values.ToList();

            //根据type从小到大返回表情序列            
            lst.Sort((x, y) => x.Type.CompareTo(y.Type));
            return lst;
        }

        /// <summary>
        /// 找到id对应的表情是否定时的
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsPeriodById(int id)
        {
            // GetEmojiDataById returns null for an unknown id, so this dereference throws; callers
            // must pass an id that was loaded.
            return GetEmojiDataById(id).Period == 1;
        }

        /// <summary>
        /// 找到所有基础表情
        /// </summary>
        /// <returns></returns>
        public List<EmojiData> GetBasicEmoji()
        {
            List<EmojiData> lst = _emojiDatas.Values.ToList();
            return lst.FindAll(x => x.Type == 1);
        }


        /// <summary>
        /// 根据ID找到表情数据
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public List<EmojiData> GetEmojiByIDList(int[] ids)
        {
            List<EmojiData> lst = new List<EmojiData>();
            // The result follows the table's key order, not the order of ids. Ids not in the table
            // are dropped, and an id repeated in ids still adds only one entry.
            _emojiDatas.Keys.ToList().ForEach(x =>
            {
                if (ids.Contains(x))
                {
                    lst.Add(_emojiDatas[x]);
                }
            });
            return lst;
        }

        public string GetEmojiPathPrefix(EmojiData data) {
            // For example, a dynamic emoji with Id 12 and 4 frames gives "BQ_12|4". A static one
            // gives "BQ_12", and the frame count argument is ignored.
            string format = data.IsDynamic ? "BQ_{0}|{1}" : "BQ_{0}";
            EmojiFrameData efd = CfgDataCollection.GetEmojiFrameData();
            return string.Format(format, data.Id, efd.GetEmojiCountById(data.Id));
        }

        private void Reset()
        {
            _emojiDatas.Clear();
        }

        private Dictionary<int, EmojiData> _emojiDatas = new Dictionary<int, EmojiData>();


    }

}
