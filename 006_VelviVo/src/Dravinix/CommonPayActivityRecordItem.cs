/*
 * Keeps a player's record for one paid battle-activity mode, loaded from a server dictionary. From
 * it, the class works out the free joins left today, the cost of the next join and whether a
 * reward is waiting to be claimed. Counts are judged against the server clock and the profile's
 * Zoom value. The daily join count counts as zero once the last join falls on an earlier day, and
 * weekly participation lapses once the first join falls in an earlier week. GetJoinPrice builds on
 * GetDailyFreeCount, which also clears repeatCnt when the week has rolled over.
 */
using System;
using System.Collections.Generic;
using Dravinix.Base.EF5;

namespace Dravinix
{
    public class CommonPayActivityRecordItem
    {
        private ActMode mode;
        private int state;   //0未参与，1已参与
        private int repeatCnt;   //累计参与次数
        private int successCnt;   //累计胜利次数
        private int failCnt;     //累计失败次数
        private double firstJoinTimestamp; //首次参加时的服务器时间戳
        private double lastJoinTimestamp;  //最近一次参加时的服务器时间戳
        private int dailyJoinCount;   //每日参加次数记录，遇到跨天情况需要自动清零
        /// <summary>
        /// Derived in LoadRecord from firstJoinTimestamp, and used by NeedReceive to drop rewards
        /// more than 14 days after it.
        /// </summary>
        private DateTime lastJoinWeekFirstDatDate;  //第一次参加时的周一0点

        public int SuccessCnt
        {
            get { return this.successCnt; }
        }

        public int FailCnt
        {
            get { return this.failCnt; }
        }

        public CommonPayActivityRecordItem(ActMode mode)
        {
            this.mode = mode;
        }

        public override string ToString()
        {
            return string.Format("[CommonPayActivityRecordItem: mode={0}, state={1}, repeatCnt={2}, successCnt={3}, failCnt={4}]", mode, state, repeatCnt, successCnt, failCnt);
        }

        /// <summary>
        /// A null dictionary clears the counters and timestamps instead of loading them. Each
        /// missing key falls back to 0.
        /// </summary>
        public void LoadRecord(ActMode mode, Dictionary<string, object> recordDic)
        {
            this.mode = mode;
            if (recordDic == null)
            {
                Reset();
                return;
            }

            this.state = DataUtil.TryGetInt(recordDic, "st", 0);
            this.repeatCnt = DataUtil.TryGetInt(recordDic, "rpt", 0);
            this.successCnt = DataUtil.TryGetInt(recordDic, "suc", 0);
            this.failCnt = DataUtil.TryGetInt(recordDic, "fai", 0);
            this.lastJoinTimestamp = DataUtil.TryGetDouble(recordDic, "jt", 0);
            this.dailyJoinCount = DataUtil.TryGetInt(recordDic, "djc", 0);
            this.firstJoinTimestamp = DataUtil.TryGetDouble(recordDic, "fjt", 0);
            // Timestamps are seconds since TimeManager.UNIX_START. A firstJoinTimestamp of 0
            // therefore yields the value for that start date.
            lastJoinWeekFirstDatDate = TimeUtil.GetMonday00(TimeManager.UNIX_START.AddSeconds(firstJoinTimestamp));
        }

        private void Reset()
        {
            state = 0;
            repeatCnt = 0;
            successCnt = 0;
            failCnt = 0;
            lastJoinTimestamp = 0;
            dailyJoinCount = 0;
            firstJoinTimestamp = 0;
        }

        /// <summary>
        /// The stored dailyJoinCount is only trusted when the last join is on the same day as now.
        /// Otherwise it reports 0 without changing the field.
        /// </summary>
        public int GetRealtimeDailyJoinCount()
        {
            if (!TimeUtil.IsSameDay(lastJoinTimestamp, MonoSingleton<TimeManager>.Inst.ServerTimestamp, Singleton<Dravinix.UserProfile>.Inst.Zoom))
            {
                return 0;
            }
            else
            {
                return dailyJoinCount;
            }
        }

        /// <summary>
        /// Counts as joined only when state is 1 and the first join is in the current week.
        /// </summary>
        public bool IsJoined()
        {
            if (state != 1)
            {
                return false;
            }

            if (!TimeUtil.IsSameWeekByTimestamp(firstJoinTimestamp, MonoSingleton<TimeManager>.Inst.ServerTimestamp, Singleton<Dravinix.UserProfile>.Inst.Zoom))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns 0, 1 or 2. One free join comes from the first-free rule, and one from the season
        /// privilege.
        /// </summary>
        public int GetDailyFreeCount()
        {
            int freeCount = 0;
            GameTicketItem ticketItem = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetTicketByActMode(mode);
            if (ticketItem == null)
            {
                return freeCount;
            }

            //先判断是否周期性的清理掉参与记录，如果没有参与过，下面的所有分支都无效了
            if (repeatCnt > 0 && !TimeUtil.IsSameWeekByTimestamp(firstJoinTimestamp, MonoSingleton<TimeManager>.Inst.ServerTimestamp, Singleton<Dravinix.UserProfile>.Inst.Zoom))
            {
                // Mutates the record, so calling this method, or GetJoinPrice, can reset repeatCnt
                // before any later check reads it.
                repeatCnt = 0;
            }

            // With firstFree, the first-free join applies when nothing has been joined this week,
            // or when the player has the privilege and first joined today. The privilege itself
            // adds another free join.
            bool hasPrivilege = ProfileMgr.SeasonManualProfile.HasPrivilege();
            //首次免费优先使用
            if (ticketItem.firstFree)
            {
                //如果没有参与过战役活动，肯定免费
                if (repeatCnt < 1 ||
                    //黄金战令购买的立刻开始不算参与，所以如果本周没有参加过活动，也使用战令的免费
                    hasPrivilege && TimeUtil.IsSameDay(firstJoinTimestamp, MonoSingleton<TimeManager>.Inst.ServerTimestamp, Singleton<Dravinix.UserProfile>.Inst.Zoom))
                {
                    freeCount++;
                }
            }

            //还有战令的免费次数
            if (hasPrivilege)
            {
                // Example: a privileged player with firstFree and no joins this week gets 2.
                // Without the privilege, the same player gets 1.
                freeCount++;
            }

            return freeCount;
        }

        /// <summary>
        /// 参与单局战斗活动需要扣除的花费
        /// </summary>
        /// <returns></returns>
        public ResCost GetJoinPrice()
        {
            // A mode with no ticket configuration gets EmptyRes rather than a price.
            GameTicketItem ticketItem = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetTicketByActMode(mode);
            if (ticketItem == null)
            {
                return ResHelper.EmptyRes;
            }

            int freeCount = GetDailyFreeCount();
            // Free while today's joins stay below the free count. For example, with 1 free join
            // the first join today is free and the second pays ticketItem.price.
            if (GetRealtimeDailyJoinCount() >= freeCount)
            {
                return ticketItem.price;
            }

            return ResHelper.FreeRes;
        }

        /// <summary>
        /// 判定是否需要读取领取奖励数据
        /// 跨周、跨赛季要清理
        /// </summary>
        /// <returns></returns>
        public bool NeedReceive()
        {
            // Only a record with state 1 can owe a reward.
            if (state != 1)
            {
                return false;
            }

            //使用冗余跨天策略减少超出领奖窗口客户端未题跨天会继续弹恭喜的bug
            bool needReceive = false;
            // The activity period and window checks use the client-trusted time, while the week
            // check below uses the server timestamp.
            DateTime curTime = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
            Dravinix.CommonPayActivityCfgData cpaCfgData = CfgDataCollection.GetCommonPayActivityCfgData();
            GameTicketItem ticketItem = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetTicketByActMode(mode);
            if (ticketItem == null)
            {
                return needReceive;
            }

            // A first join from an earlier week skips the active-period branch and goes to the
            // expiry window below.
            bool isThisWeekJoin = TimeUtil.IsSameWeekByTimestamp(firstJoinTimestamp, MonoSingleton<TimeManager>.Inst.ServerTimestamp, Singleton<Dravinix.UserProfile>.Inst.Zoom);

            bool isActivityPeriodActive = false;
            if (isThisWeekJoin)
            {
                isActivityPeriodActive = cpaCfgData.IsActModeActive(mode, curTime);
            }

            if (isActivityPeriodActive)
            {
                //胜利就行了
                int sucReq = DataUtil.TryGetInt((Dictionary<string, object>)ticketItem.oriParam, "suc", 0);
                if (successCnt >= sucReq)
                {
                    needReceive = true;
                }
                else
                {
                    //failCnt精度很低，失败了不会立刻刷新，而且胜利后failCnt会重置为0，所以这个判定几乎就是个摆设，先这样吧
                    int failReq = DataUtil.TryGetInt((Dictionary<string, object>)ticketItem.oriParam, "fai", 0);
                    // This failure path is checked only when the win requirement is not met.
                    if (failCnt >= failReq)
                    {
                        needReceive = true;
                    }
                }
            }
            else
            {

                //对于本周为参与的情况，如果本周已经结束，彻底过期，都无需领取，重置
                if ((curTime - lastJoinWeekFirstDatDate).TotalSeconds > 14 * 24 * 60 * 60)
                {
                    // 14 days is 1,209,600 seconds counted from lastJoinWeekFirstDatDate. Past
                    // that, the reward is no longer offered at all.
                    needReceive = false;
                }
                else
                {
                    // Still owed only during a short grace window after the period ends. The
                    // seconds since the period finished must be strictly between 0 and
                    // CloseDefer_CPA.
                    int sec2timeout = cpaCfgData.SecondsAfterPeriodFinish(mode, curTime);

                    int defer = CfgDataCollection.GetAppCfgData().CloseDefer_CPA;
                    if (sec2timeout > 0 && sec2timeout < defer)
                    {
                        needReceive = true;
                    }
                }
            }

            return needReceive;
        }
    }
}
