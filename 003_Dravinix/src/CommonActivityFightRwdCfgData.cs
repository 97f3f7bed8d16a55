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
    /// <summary>
    /// 通用战斗类任务/活动(基建的)
    /// </summary>
    public abstract class CommonActivityFightRwdCfgData : TextCfgData,
                                                          ICommonActivityFightRwdCfgData
    {
        /// <summary>
        /// Periods in config order, rebuilt from scratch by each Load and handed out directly by
        /// GetAllPeriod.
        /// </summary>
        protected RewardTaskPeriod[] _allItems;


        /// <summary>
        /// Expects a JSON array of period objects with id, tag, s as a start time string, h as a
        /// length in hours, and a task array whose objects carry tgt, amt, lt, lv and rwd. s, h and
        /// task are read by direct indexing, so a missing key throws KeyNotFoundException, while
        /// the other keys go through DataUtil's TryGet helpers. Each task becomes a
        /// FightRewardTaskCfgItem stored in the period's RewardTaskCfgItem list.
        /// </summary>
        protected override void Load(string txt)
        {
            List<object> list = Json.Deserialize(txt) as List<object>;
            _allItems = list.Select(it =>
                                    {
                                        var dict = it as Dictionary<string, object>;
                                        var val = new RewardTaskPeriod();
                                        val.id = DataUtil.TryGetInt(dict, "id");
                                        val.tag = DataUtil.TryGetString(dict, "tag");
                                        // 配表时间, 直接两时间点/时长
                                        val.startTime = DateTime.Parse((string) dict["s"]);
                                        float hour = Convert.ToSingle(dict["h"]);
                                        // h may be fractional: a start at 10:00 with h 1.5 ends at
                                        // 11:30.
                                        val.endTime = val.startTime.AddHours(hour);

                                        val.taskList.Clear();
                                        var taskList = dict["task"] as List<object>;
                                        foreach (object obj in taskList)
                                        {
                                            var task = obj as Dictionary<string, object>;
                                            var item = new FightRewardTaskCfgItem();
                                            item.targetType = DataUtil.TryGetString(task, "tgt");
                                            item.targetAmount = DataUtil.TryGetInt(task, "amt");
                                            item.limitType = DataUtil.TryGetString(task, "lt");
                                            item.limitValue = DataUtil.TryGetString(task, "lv");

                                            item.reward = DataUtil.TryGetString(task, "rwd");
                                            val.taskList.Add(item);
                                        }

                                        return val;
                                    })
                         .ToArray();
        }

        /// <summary>
        /// Both ends are exclusive, so a time exactly at startTime or endTime matches no period; if
        /// periods overlap the first in config order wins, and null means none is active.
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
        /// Linear search returning the first period with that id, or null.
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
        /// Returns the stored array itself, so changes made by the caller affect later lookups.
        /// </summary>
        public RewardTaskPeriod[] GetAllPeriod()
        {
            return _allItems;
        }
    }
}
