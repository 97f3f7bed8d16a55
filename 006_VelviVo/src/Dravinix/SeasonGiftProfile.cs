/*
 * Tracks the season gift activity for one period id. The state covers a receive mask and progress
 * list for tasks, the medal balance, medals earned today and per-item exchange counts. LoadProfile
 * fills these from the server dictionary. GetTaskState and GetExchangeState turn them into
 * RewardTaskState values, and GetRewardNum adds up Done tasks and exchanges as a badge count while
 * the configured activity is active. IsActEnd compares the stored id with the active period.
 */
using System.Collections.Generic;
using Dravinix;

namespace Dravinix
{
    public class SeasonGiftProfile : IProfile
    {
        public int Id { get; private set; }        
        public int Medal { get; private set; }
        public int TodayEarnMedal { get; private set; }

        private int _taskRcv;
        private List<int> _taskRecord;
        private int _updateTime;//每日刷新时间戳

        private List<int> _exchangeRecord;

        public void LoadProfile(Dictionary<string, object> dict)
        {
            // A null record leaves all earlier values unchanged.
            if (dict == null)
                return;
            Id = DataUtil.TryGetInt(dict, "id");
            _taskRcv = DataUtil.TryGetInt(dict, "rcv");
            _taskRecord = DataUtil.TryGetIntList(dict, "tsk");
            _updateTime = DataUtil.TryGetInt(dict, "tm");
            Medal = DataUtil.TryGetInt(dict, "medal");
            TodayEarnMedal = DataUtil.TryGetInt(dict, "earn");
            _exchangeRecord = DataUtil.TryGetIntList(dict, "ex");
        }

        public RewardTaskState GetTaskState(SeasonGiftTaskItemData data)
        {
            // The receive mask takes priority over progress: a taken task is Received even if its
            // progress entry is missing.
            if (Dravinix.Base.BitMaskUtils.IsBitTrue(_taskRcv, data.Index))
            {
                return RewardTaskState.Received;
            }
            if (_taskRecord == null)
            {
                return RewardTaskState.Undone;
            }
            // Index is range-checked here, like GetTaskAmount.
            if(data.Index < 0 || data.Index >= _taskRecord.Count || _taskRecord[data.Index] < data.Amount)
            {
                return RewardTaskState.Undone;
            }
            return RewardTaskState.Done;
        }

        /// <summary>
        /// Progress for a task position; 0 when the list is missing or idx is out of range.
        /// </summary>
        public int GetTaskAmount(int idx)
        {
            if(_taskRecord == null || idx < 0 || idx >= _taskRecord.Count)
            {
                return 0;
            }

            return _taskRecord[idx];
        }


        public RewardTaskState GetExchangeState(SeasonGiftExchangeItemData data)
        {

            // Reaching the exchange limit counts as Received; below it, the item is Done when the
            // medal balance covers its cost. Example: limit 2, exchanged 1, Medal 50, cost 30
            // gives Done.
            if(GetExchangeCount(data.Index) >= data.Limit)
            {
                return RewardTaskState.Received;
            }
            if (Medal >= data.Medal)
            {
                return RewardTaskState.Done;
            }

            return RewardTaskState.Undone;
        }

        /// <summary>
        /// Missing records and out-of-range indexes count as zero exchanges.
        /// </summary>
        public int GetExchangeCount(int idx)
        {
            if (_exchangeRecord == null || idx < 0 || idx >= _exchangeRecord.Count)
            {
                return 0;
            }

            return _exchangeRecord[idx];
        }

        /// <summary>
        /// Returns 0 when the activity is inactive or the local remind marker already equals the
        /// active period id; otherwise counts exchange items for this profile's Id that are Done.
        /// </summary>
        public int GetExchangeRewardNum()
        {
            SeasonGiftCfgData cfgData = CfgDataCollection.GetSeasonGiftCfgData();
            if (!cfgData.IsActive())
            {
                return 0;
            }
            //当前期已显示过提醒红点
            if (ProfileMgr.LocalUserProfile.GetSeasonGiftRemind() == cfgData.GetActivePeriod().id)
            {
                return 0;
            }
            int rewardCount = 0;
            foreach (var tsk in cfgData.GetExchangeItems(Id))
            {
                if(GetExchangeState(tsk) == RewardTaskState.Done)
                {
                    rewardCount++;
                }
            }

            return rewardCount;
        }

        public int GetRewardNum()
        {
            SeasonGiftCfgData cfgData = CfgDataCollection.GetSeasonGiftCfgData();
            if (!cfgData.IsActive())
            {
                return 0;
            }
            int rewardCount = 0;
            // A null task list counts as no tasks.
            var tasks = cfgData.GetTasks(Id);
            if(tasks != null)
            {
                foreach (var tsk in tasks)
                {
                    if (GetTaskState(tsk) == RewardTaskState.Done)
                    {
                        rewardCount++;
                    }
                }
            }

            // The exchange part follows its own remind rule, so once the reminder for this period
            // is recorded, the total is the task count alone.
            return rewardCount + GetExchangeRewardNum();
        }

        public bool IsActEnd()
        {
            // No active period, or one whose id differs from the stored Id, means the activity has
            // ended for this profile.
            SeasonGiftPeriod period = CfgDataCollection.GetSeasonGiftCfgData().GetActivePeriod();
            if(period == null)
            {
                return true;
            }

            return period.id != Id;
        }

    }
}
