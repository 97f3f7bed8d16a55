/*
 * Base profile for periodic reward tasks. A subclass supplies the active period, the request that
 * claims a reward, and whether progress resets daily. LoadProfile restores the period ID, last
 * update time, a claimed bitmask and per-target progress amounts. GetActivePeriodTaskState first
 * wipes that progress whenever the period changes or a daily reset is due, then compares progress
 * against the task's target. ReceiveActivePeriodReward relies on that check before it marks and
 * requests a claim.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dravinix
{
    public abstract class CommonRewardTaskProfile : IProfile
    {
        /// <summary>
        /// Progress per task target type, keyed by the targetType string of the period's tasks.
        /// </summary>
        private Dictionary<string, int> _amountDic = new Dictionary<string, int>();
        private double _lastUpdateTime;
        private int _id;
        /// <summary>
        /// Bit i set means task i's reward has been claimed.
        /// </summary>
        private int _receiveMask;

        protected abstract RewardTaskPeriod GetCurrentActivePeriod(DateTime dateTime);

        protected abstract void DoReceiveRequest(int periodId, int taskIdx);

        /// <summary>
        /// 是否要每天刷新任务状态
        /// </summary>
        protected abstract bool NeedResetEveryDay();

        public void LoadProfile(Dictionary<string, object> dict)
        {
            // Clearing first means a null dictionary, or one that fails partway, leaves defaults
            // for any field not yet read.
            _lastUpdateTime = 0;
            _id = 0;
            _receiveMask = 0;
            _amountDic.Clear();

            try
            {
                if (dict != null)
                {
                    _lastUpdateTime = DataUtil.TryGetDouble(dict, "tm", 0);
                    _id = DataUtil.TryGetInt(dict, "id", 0);
                    _receiveMask = DataUtil.TryGetInt(dict, "rcv", 0);

                    Dictionary<string, object> amountDict = DataUtil.TryGetDictionary(dict, "amt");
                    if (amountDict != null)
                    {
                        foreach (var kvp in amountDict)
                        {
                            _amountDic[kvp.Key] = Convert.ToInt32(kvp.Value);
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        public RewardTaskState GetActivePeriodTaskState(int taskIdx)
        {
            if (taskIdx < 0)
            {
                // Negative indices are treated as task 0.
                taskIdx = 0;
            }

            DateTime curTime = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;

            RewardTaskPeriod activePeriod = GetCurrentActivePeriod(curTime);
            if (activePeriod == null)
            {
                return RewardTaskState.Idle;
            }

            // The stored progress belongs to a different period once the IDs differ.
            bool resetFlood = (_id != activePeriod.id);
            if (NeedResetEveryDay())
            {
                // The Zoom value is added in seconds to the last update time before the day
                // comparison with the current time.
                if (!TimeManager.IsSameDay(TimeManager.UNIX_START.AddSeconds(_lastUpdateTime + Singleton<Dravinix.UserProfile>.Inst.Zoom), curTime))
                {
                    resetFlood = true;
                }
            }

            // This getter itself wipes progress and claims and stamps the current server time. Any
            // read of a task state can therefore reset the profile.
            if (resetFlood)
            {
                _id = activePeriod.id;
                _lastUpdateTime = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
                _receiveMask = 0;
                _amountDic.Clear();
            }

            if (taskIdx >= activePeriod.taskList.Count)
            {
                return RewardTaskState.Idle;
            }

            // Example: with target 5 and recorded amount 5 for the task's target type, the task is
            // complete. It is then Received if its claim bit is set, and CanRecive otherwise.
            int targetAmount = activePeriod.taskList[taskIdx].targetAmount;
            if (GetActivePeriodTaskCompletedAmount(activePeriod.taskList[taskIdx].targetType) >= targetAmount)
            {
                // taskIdx 2 gives mask 4. A _receiveMask of 5 (bits 0 and 2) reports task 2 as
                // Received.
                int mask = 1 << taskIdx;
                if ((_receiveMask & mask) > 0)
                {
                    return RewardTaskState.Received;
                }
                else
                {
                    return RewardTaskState.CanRecive;
                }
            }
            else
            {
                return RewardTaskState.Idle;
            }
        }

        public void ReceiveActivePeriodReward(int taskIdx)
        {
            // The state check runs first and may reset the period, so the claim is recorded
            // against the current period ID.
            if (GetActivePeriodTaskState(taskIdx) == RewardTaskState.CanRecive)
            {
                // The claim bit is set locally before the request is sent, so the task reads
                // Received immediately.
                _receiveMask |= (1 << taskIdx);
                DoReceiveRequest(_id, taskIdx);
            }
        }

        public int GetActivePeriodTaskCompletedAmount(string target)
        {
            int amount = 0;
            // Unknown targets count as 0 progress.
            if (!_amountDic.TryGetValue(target, out amount))
            {
                amount = 0;
            }
            return amount;
        }

        public Dictionary<string, int> GetTaskRecords()
        {
            // Returns the live dictionary, so changes by a caller alter this profile's progress.
            return _amountDic;
        }
    }
}
