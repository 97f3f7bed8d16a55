/*
 * Activity period carrying its task list, with id, tag, startTime and endTime coming from
 * BasicActivityCfgPeriod. taskList starts empty rather than null, so loaders can add to it
 * directly.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /* 通用单人活动, 例如登录7天有3个任务, 每天签到等
     */
    public class RewardTaskPeriod : BasicActivityCfgPeriod
    {
        public List<RewardTaskCfgItem> taskList = new List<RewardTaskCfgItem>();

        public override string ToString()
        {
            return string.Format("[RewardTaskPeriod: id={0}, tag={1}, startTime={2}, endTime={3}, taskList={4}]",
                                 id, tag, startTime, endTime, Json.Serialize(taskList));
        }
    }
}
