/*
 * Tracks one game mode's record in a limited-time activity and answers questions about it against
 * activity config and the trusted client clock. LoadProfile fills the join state, repeat count,
 * success and fail counts, period id and a received-stage bitmask from a profile dictionary. It
 * then clears the counters if the stored period is neither the open one nor inside the post-end
 * defer window. The query methods compare these fields with the current period to report joined
 * state, join price, box eligibility and per-stage reward status. The three action methods only
 * send blocked server requests and change none of this object's fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix.Base.EF5;

namespace Dravinix
{
    public class LimitedTimeActivityRecordItem
    {
        private GameMode _mode;
        private int _periodId;
        /// <summary>
        /// A value of 1 is the only state the queries treat as joined; any other value makes
        /// IsJoined, IsGotRewardBox and GetDeferringPeriod take their negative branch.
        /// </summary>
        private int _state;
        private int _repeatCnt;
        /// <summary>
        /// Bitmask where bit n set means stage n was received; for example 6 (binary 110) marks
        /// stages 1 and 2 as received and stage 3 as not.
        /// </summary>
        private int _receivedStage;
        public int SuccessCnt { get; private set; }
        public int FailCnt { get; private set; }

        public LimitedTimeActivityRecordItem(GameMode mode)
        {
            _mode = mode;
        }

        /// <summary>
        /// A null dictionary zeroes every field. Any key missing from a non-null dictionary also
        /// reads as 0.
        /// </summary>
        public void LoadProfile(Dictionary<string, object> recordDic)
        {
            if (recordDic == null)
            {
                Reset();
                return;
            }

            _state = DataUtil.TryGetInt(recordDic, "st", 0);
            _repeatCnt = DataUtil.TryGetInt(recordDic, "rpt", 0);
            SuccessCnt = DataUtil.TryGetInt(recordDic, "suc", 0);
            FailCnt = DataUtil.TryGetInt(recordDic, "fai", 0);
            _periodId = DataUtil.TryGetInt(recordDic, "prd", 0);
            _receivedStage = DataUtil.TryGetInt(recordDic, "rcv", 0);
            // This must run after _state and _periodId are loaded, because the defer check and the
            // period comparison read them.
            ResetAfterPeriodNeedIfNotDeferring();
        }

        private void Reset()
        {
            _state = 0;
            _repeatCnt = 0;
            SuccessCnt = 0;
            FailCnt = 0;
            _periodId = 0;
            _receivedStage = 0;
        }

        /// <summary>
        /// Counters survive only if the record is in its defer window, or if the current period is
        /// OPEN with the stored id. _state, _repeatCnt and _periodId are never cleared here.
        /// </summary>
        private void ResetAfterPeriodNeedIfNotDeferring()
        {
            if (GetDeferringPeriod() < 0)
            {
                var now = TimeManager.Inst.ClientTrustyNowTime;
                int outPeriodId;
                double leftTime;
                if (CfgDataCollection.GetLimitedTimeActivityCfgData().CalcPeriodStatus(now, _mode, out outPeriodId, out leftTime) != PeriodStatus.OPEN || outPeriodId != _periodId)
                {
                    _receivedStage = 0;
                    SuccessCnt = 0;
                    FailCnt = 0;
                }
            }
        }

        /// <summary>
        /// Requires state 1, a positive period id, a configured period, and now strictly between
        /// its start and end. The success threshold is checked first and the fail threshold only as
        /// a fallback; with suc=3 and fai=5, counts of 1 successes and 5 fails give true. A
        /// threshold missing from the ticket reads as 0, which any count meets.
        /// </summary>
        public bool IsGotRewardBox()
        {
            if (_state != 1 || _periodId <= 0) return false;

            bool ret = false;
            var now = TimeManager.Inst.ClientTrustyNowTime;
            GameTicketItem ticket = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetTicketByGameMode(_mode);
            ActModePeriodItem period = CfgDataCollection.GetLimitedTimeActivityCfgData().GetPeriod(_mode, _periodId);
            if (period == null) return false;
            if (now > period.startTime && now < period.endTime)
            {
                int successNeedInPeriod = DataUtil.TryGetInt(ticket.oriParam, "suc", 0);
                if (SuccessCnt >= successNeedInPeriod)
                {
                    ret = true;
                }
                else
                {
                    int failNeedInPeriod = DataUtil.TryGetInt(ticket.oriParam, "fai", 0);
                    if (FailCnt >= failNeedInPeriod)
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Walks stages 1 up to the ticket's success threshold. It returns true at the first stage
        /// that is both listed as a reward stage for this mode and Achieved, that is reached but
        /// not yet received.
        /// </summary>
        public bool HasAnyStageReward()
        {
            bool ret = false;
            int successNeedInPeriod = DataUtil.TryGetInt(CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetTicketByGameMode(_mode).oriParam, "suc", 0);
            List<int> stageList = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetRewardStageList(_mode.ToString());
            for (int i = 1; i <= successNeedInPeriod; i++)
            {
                if (stageList.Contains(i) && GetStageRewardStatus(i) == StageRewardStatus.Achieved)
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// A stage above the threshold is NotAchieve before anything else is checked. A received
        /// bit outranks the success count, so a stage is reported Received even if SuccessCnt has
        /// dropped below it. With _receivedStage 4 and SuccessCnt 3: stage 2 is Received, stage 3
        /// Achieved, stage 4 NotAchieve.
        /// </summary>
        public StageRewardStatus GetStageRewardStatus(int tmpStage)
        {
            StageRewardStatus ret = StageRewardStatus.NotAchieve;
            int successNeedInPeriod = DataUtil.TryGetInt(CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetTicketByGameMode(_mode).oriParam, "suc", 0);
            int curSuccess = SuccessCnt;
            if (tmpStage > successNeedInPeriod)
            {
                return ret;
            }
            if (successNeedInPeriod < 0)
            {
                // activity not ready
                return ret;
            }
            if ((_receivedStage & (1 << tmpStage)) > 0)
            {
                ret = StageRewardStatus.Received;
            }
            else
            {
                if (curSuccess >= tmpStage)
                {
                    ret = StageRewardStatus.Achieved;
                }
                else
                {
                    ret = StageRewardStatus.NotAchieve;
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the stored period id only while joined, the period has ended, and no more than
        /// CloseDefer_LTA seconds have passed since its end; otherwise it returns -1. For example,
        /// with a defer of 600 and now 300 seconds past the end, it returns the id; at 601 seconds
        /// it returns -1.
        /// </summary>
        public int GetDeferringPeriod()
        {
            int ret = -1;
            if (_state != 1) return ret;
            if (_periodId < 1) return ret;
            ActModePeriodItem period = CfgDataCollection.GetLimitedTimeActivityCfgData().GetPeriod(_mode, _periodId);
            if (period == null) return ret;
            var now = TimeManager.Inst.ClientTrustyNowTime;
            if (now >= period.endTime)
            {
                double secondsFromEnd = (now - period.endTime).TotalSeconds;
                int closeDefer = CfgDataCollection.GetAppCfgData().CloseDefer_LTA;
                if (secondsFromEnd <= closeDefer)
                {
                    ret = _periodId;
                }
            }
            return ret;
        }

        /// <summary>
        /// Joined means state 1 and the period currently OPEN in config has the same id as the
        /// stored one. A finished or replaced period therefore reads as not joined even if _state
        /// is still 1.
        /// </summary>
        public bool IsJoined()
        {
            if (_state!=1) return false;
            var now = TimeManager.Inst.ClientTrustyNowTime;
            int periodId;
            double leftSeconds;
            if (CfgDataCollection.GetLimitedTimeActivityCfgData().CalcPeriodStatus(now, _mode, out periodId, out leftSeconds) == PeriodStatus.OPEN)
            {
                if (periodId == _periodId) return true;
            }
            return false;
        }

        /// <summary>
        /// A missing ticket yields an empty cost. The stored repeat count only counts for the
        /// current period, so a record with 2 repeats from an older period still gets the free
        /// first entry on a firstFree ticket. The period status itself is ignored here; only the id
        /// is compared.
        /// </summary>
        public ResCost GetJoinPrice()
        {
            GameTicketItem ticket = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetTicketByGameMode(_mode);
            if (ticket == null) return ResHelper.EmptyRes;
            var now = TimeManager.Inst.ClientTrustyNowTime;
            int periodId=0;
            double leftSec = 0;
            CfgDataCollection.GetLimitedTimeActivityCfgData().CalcPeriodStatus(now, _mode, out periodId, out leftSec);
            int repeatCnt = _repeatCnt;
            if (periodId != _periodId) repeatCnt = 0;
            if (ticket.firstFree)
            {
                if (repeatCnt < 1) return ResHelper.FreeRes;
                else return ticket.price;
            }
            else
            {
                return ticket.price;
            }
        }

        public int GetBoxId()
        {
            return CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetActivityBoxId(_mode.ToString());
        }

        /// <summary>
        /// Each request passes the mode's enum name. Local counters and the bitmask stay as they
        /// are until LoadProfile runs again.
        /// </summary>
        public void ReceiveStageReward(int stage)
        {
            Client.BlockedRequest("MapLogic:ReceiveLTActStageReward", _mode.ToString(), stage);
        }

        public void ReceiveBoxReward()
        {
            Client.BlockedRequest("MapLogic:ReceiveLTActBoxReward", _mode.ToString());
        }

        public void JoinActivity()
        {
            Client.BlockedRequest("MapLogic:JoinLTAct", _mode.ToString());
        }

    }
}
