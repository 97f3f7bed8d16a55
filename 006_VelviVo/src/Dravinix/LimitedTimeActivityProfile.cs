/*
 * Holds one record per limited-time challenge mode and decides which mode should prompt the player
 * to claim rewards. LoadProfile clears the records and rebuilds one for each listed mode from that
 * mode's sub-dictionary. GetRecord creates a record on first use for any mode. NeedRemindReceive
 * walks the modes in listed order against the configured period status. It returns the first mode
 * that needs a reminder, or Mode_Max when none does.
 */
using System;
using System.Collections.Generic;
using Dravinix.Base.Task;
using Dravinix.Base.EF5;
using Cysharp.Threading.Tasks;
using UnityEngine;
namespace Dravinix
{
    public class LimitedTimeActivityProfile : IProfile
    {
        Dictionary<GameMode, LimitedTimeActivityRecordItem> _recordDic = new Dictionary<GameMode, LimitedTimeActivityRecordItem>();

        /// <summary>
        /// Only these modes are loaded and checked for reminders, and their order decides which one
        /// NeedRemindReceive reports first.
        /// </summary>
        private static GameMode[] relativeModes = new GameMode[] {
            GameMode.CLG_SC,
            GameMode.CLG_BB,
            GameMode.CLG_SDW
        };

        public static bool IsRelativeMode(GameMode gameMode)
        {
            GameMode[] modeArr = relativeModes;
            for (int i = 0; i < modeArr.Length; i++)
            {
                if (modeArr[i] == gameMode)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 存数据
        /// </summary>
        public void LoadProfile(Dictionary<string, object> profileDataDic)
        {
            try
            {
                // The records are cleared before the null check, so a null input leaves none and
                // later GetRecord calls create fresh ones.
                _recordDic.Clear();
                if (profileDataDic == null)
                {
                    return;
                }

                foreach (var mode in relativeModes)
                {
                    var item = GetRecord(mode);
                    // The sub-dictionary is keyed by the enum name, such as "CLG_SC"; for a
                    // missing key, whatever TryGetDictionary returns goes straight to the record.
                    var modeDataDic = DataUtil.TryGetDictionary(profileDataDic, mode.ToString());
                    item.LoadProfile(modeDataDic);
                }
            }
            catch (Exception e)
            {
                Debugger.LogError("限时付费 - 活动模式数据解析错误:");
                Debugger.LogError(e.StackTrace);
            }
        }

        public LimitedTimeActivityRecordItem GetRecord(GameMode mode)
        {
            LimitedTimeActivityRecordItem record = null;
            _recordDic.TryGetValue(mode, out record);
            // A missing mode gets a new record stored in the map, so repeated calls return the
            // same instance.
            if (record == null)
            {
                record = new LimitedTimeActivityRecordItem(mode);
                _recordDic[mode] = record;
            }
            return record;
        }

        /// <summary>
        /// 需要提醒领取
        /// </summary>
        public GameMode  NeedRemindReceive()
        {
            var curTime = TimeManager.Inst.ClientTrustyNowTime;
            var cfg = CfgDataCollection.GetLimitedTimeActivityCfgData();
            var reminderType = GameMode.Mode_Max;
            foreach (var mode in relativeModes)
            {
                // Records come from the ProfileMgr instance, not necessarily from this object.
                var record = ProfileMgr.LimitedTimeActivityProfile.GetRecord(mode);
                int curPeriodIndex = 0;
                double curStartTime = 0;
                var status = cfg.CalcPeriodStatus(curTime, mode, out curPeriodIndex, out curStartTime);
                // During a running period, a joined player is reminded for a pending stage reward
                // or a reward box. Any status other than NotStarted falls to the ended branch,
                // where a deferring period above 0 triggers the reminder.
                if (status == PeriodStatus.Ongoing)
                {
                    if (record.IsJoined())
                    {
                        if (record.HasAnyStageReward())
                        {
                            reminderType = mode;
                        }else if(record.IsGotRewardBox())
                        {
                            reminderType = mode;
                        }
                    }
                }
                else if (status != PeriodStatus.NotStarted) //已结束
                {
                    if (record.GetDeferringPeriod() > 0)
                    {
                        reminderType = mode;
                    }
                }

                if(reminderType != GameMode.Mode_Max)
                {
                    break;
                }
            }
            return reminderType;
        }
    }

}
