/*
 * Holds one weekly bounty record: its id, a bitmask of task rewards already claimed and per-task
 * progress values. Task states are derived from these values, and the count of rewards ready to
 * claim is totaled across the configured tasks. A null dictionary leaves the previous values in
 * place.
 */
using System;
using System.Collections.Generic;
using Dravinix.Base;
using BindingCore;

namespace Dravinix
{
    public class WeeklyBountyProfile:IProfile
    {
        public int Id { get; private set; }
        /// <summary>
        /// Bit i set means the reward for the task at index i was claimed.
        /// </summary>
        private int _taskRcv = 0;
        private List<int> _taskRecord;

        public void LoadProfile(Dictionary<string, object> dict)
        {
            if (null == dict) return;
            Id = DataUtil.TryGetInt(dict, "id");
            _taskRcv = DataUtil.TryGetInt(dict, "rcv");
            _taskRecord = DataUtil.TryGetIntList(dict, "tsk");
        }

        /// <summary>
        /// A claimed bit wins first. Without progress data the task is unfinished. Otherwise
        /// progress below Amount is unfinished and anything else is claimable. For example,
        /// progress 3 with Amount 5 is unfinished.
        /// </summary>
        public RewardTaskState GetTaskState(WeeklyBountyTaskItemData data)
        {
            if (BitMaskUtils.IsBitTrue(_taskRcv, data.Index))
                return RewardTaskState.Received;
            if (null == _taskRecord || _taskRecord.Count == 0)
                return RewardTaskState.UnFinished;
            return _taskRecord[data.Index]<data.Amount?RewardTaskState.UnFinished:RewardTaskState.UnReceived;
        }

        public int GetTaskAmount(int idx)
        {
            if (null == _taskRecord || _taskRecord.Count == 0)
                return 0;
            return _taskRecord[idx];
        }

        /// <summary>
        /// Returns 0 while the config is inactive. Otherwise it counts the tasks for the current Id
        /// that are finished but not yet claimed.
        /// </summary>
        public int GetRewardNum()
        {
            WeeklyBountyCfgData cfg = CfgDataCollection.GetWeeklyBountyCfgData();
            if (!cfg.IsActive())
                return 0;
            int rewardCount = 0;
            if (null != cfg.GetTasks(Id))
            {
                foreach (var item in cfg.GetTasks(Id))
                {
                    if (GetTaskState(item) == RewardTaskState.UnReceived)
                        rewardCount++;
                }
            }
            return rewardCount;
        }
    }
}
