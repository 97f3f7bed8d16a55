/* 通用单人活动配置
 * 时间段/时间多久 <--> 任务1, 2, 3($)
 * 每个任务有固定的目标类型/不同的目标数量/各自独立的奖励, 还有不大通用, 算特化的配置 限定参数
 */

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public abstract class CommonActivityResRwdCfgData : TextCfgData,
                                                        ICommonActivityResRwdCfgData
    {
        protected RewardTaskPeriod[] _allItems;


        /// <summary>
        /// Reads the same JSON layout as the fight variant but keeps only tgt, amt and rwd for each
        /// task, creating plain RewardTaskCfgItem objects. The period array is reused when the new
        /// list has the same length and reallocated otherwise, and each slot gets a fresh period
        /// either way.
        /// </summary>
        protected override void Load(string txt)
        {
            List<object> list = Json.Deserialize(txt) as List<object>;
            // list is null when the text does not deserialize to a JSON array, and Count then
            // throws.
            int size = list.Count;
            if (_allItems == null || _allItems.Length != size)
            {
                _allItems = new RewardTaskPeriod[size];
            }
            for (int i = 0; i < size; ++i)
            {
                var dict = list[i] as Dictionary<string, object>;
                var val = new RewardTaskPeriod();
                val.id = DataUtil.TryGetInt(dict, "id");
                val.tag = DataUtil.TryGetString(dict, "tag");
                // 配表时间, 直接两时间点/时长
                val.startTime = DateTime.Parse((string) dict["s"]);
                float hour = Convert.ToSingle(dict["h"]);
                val.endTime = val.startTime.AddHours(hour);

                val.taskList.Clear();
                var taskList = dict["task"] as List<object>;
                foreach (object obj in taskList)
                {
                    var task = obj as Dictionary<string, object>;
                    var item = new RewardTaskCfgItem();
                    item.targetType = DataUtil.TryGetString(task, "tgt");
                    item.targetAmount = DataUtil.TryGetInt(task, "amt");

                    item.reward = DataUtil.TryGetString(task, "rwd");
                    val.taskList.Add(item);
                }
                _allItems[i] = val;
            }
        }

        /// <summary>
        /// Exclusive bounds and first match in array order, as in the fight variant; null when no
        /// period covers dateTime.
        /// </summary>
        public RewardTaskPeriod GetActivePeriod(DateTime dateTime)
        {
            for (int i = 0; i < _allItems.Length; ++i)
            {
                var period = _allItems[i];
                if (dateTime > period.startTime
                    && dateTime < period.endTime)
                {
                    return period;
                }
            }

            return null;
        }

        /// <summary>
        /// First period with a matching id, or null.
        /// </summary>
        public RewardTaskPeriod GetPeriod(int id)
        {
            foreach (var period in _allItems)
            {
                if (period.id == id)
                {
                    return period;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a new list on each call, so callers may add or remove entries without touching
        /// _allItems, though the period objects are shared.
        /// </summary>
        public List<RewardTaskPeriod> GetAllPeriod()
        {
            return _allItems.ToList();
        }
    }
}
