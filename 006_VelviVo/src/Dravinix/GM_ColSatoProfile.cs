/*
 * Tracks the player's ColSato activity record: sign-up state, open period id, week tag, stage
 * progress and a bitmask of claimed stage rewards. LoadProfile fills these fields from a server
 * dictionary, or clears them when it gets null. TryResetIfNeed compares them with the current week
 * and the configured open period, and asks the server for a reset when they no longer match.
 * GetDeferringPeriod gives a grace window after a period ends, during which rewards can still be
 * claimed. GetStageRewardStatus reads the stage count and bitmask, and HasAnyStageReward,
 * ReceiveStageReward and NeedRemindReceive all build on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix.Base.EF5;

namespace Dravinix
{
    public class GM_ColSatoProfile : IProfile
    {
        /// <summary>
        /// 开放期数
        /// </summary>
        private int periodId;
        /// <summary>
        /// 是否报名
        /// </summary>
        private int state;
        /// <summary>
        /// 当前阶段
        /// </summary>
        public int Stage { get; private set; }
        /// <summary>
        /// 本周一零点
        /// </summary>
        private string week;
        /// <summary>
        /// 已领取的阶段奖励（按位记录）
        /// </summary>
        private int receivedStage;

        /// <summary>
        /// 从服务器加载状态
        /// </summary>
        /// <param name="dic"></param>
        public void LoadProfile(Dictionary<string, object> dic)
        {
            // A parse error is logged with its stack trace and swallowed, so fields read before
            // the failing key keep their new values while the rest keep their old ones.
            try
            {
                if (dic == null)
                {
                    // No dictionary means no record, so every field returns to its zero or empty
                    // state.
                    Reset();
                }
                else
                {
                    this.state = dic.TryGetInt("st");// 0 - 无记录；1 - 已参加；2 - 不参加
                    periodId = dic.TryGetInt("prd");
                    this.week = dic.TryGetString("wk", "");//活动上次使用时间
                    Stage = dic.TryGetInt("stg");
                    // Bit n set means the reward for stage n was claimed; for example, 10 (binary
                    // 1010) marks stages 1 and 3.
                    this.receivedStage = dic.TryGetInt("rcv");
                }
            }
            catch (Exception e)
            {
                Debugger.LogError("萨托上校 - 活动模式数据解析错误:");
                Debugger.LogError(e.StackTrace);
            }
        }

        /// <summary>
        /// Puts every field back to the "no record" state used when the server sends nothing.
        /// </summary>
        private void Reset()
        {
            periodId = 0;
            state = 0;
            Stage = 0;
            week = string.Empty;
            receivedStage = 0;
        }

        /// <summary>
        /// 如果需要则重置
        /// </summary>
        public void TryResetIfNeed()
        {
            // Only a joined player (state 1) with ColSato unlocked is checked.
            if (state != 1) return;
            if (!GameFuncMgr.IsUnlockColSato()) return; //萨托解锁后重置
            
            var now = TimeManager.Inst.ClientTrustyNowTime;
            // The stored wk value is compared as a string against this week's first day in
            // yyyy-MM-dd form, so any difference, including format, counts as a new week.
            var w = TimeManager.Inst.ClientWeekFirstDay.ToString("yyyy-MM-dd");
            var needReset = false;
            // A different week always needs a reset. Within the same week, a reset is needed when
            // the open period id differs from the stored one, or when no period is open and the
            // stored period is outside its deferral window.
            if (week != w)
            {
                needReset = true;
            }
            else
            {
                var cfg = CfgDataCollection.GetColSatoCfgData();
                int idx = 0;
                var pId = cfg.CalcOpenStatus(now, out idx);
                if (pId > 0)
                {
                    if (pId != periodId)
                    {
                        needReset = true;
                    }
                }
                else if (GetDeferringPeriod() < 1)
                {
                    needReset = true;
                }
            }

            if (needReset)
            {
                // The reset happens on the server; this method does not change the local fields.
                Client.Request("MapLogic:ResetColSato");
            }
        }

        /// <summary>
        /// 是否已参加
        /// </summary>
        public bool IsJoined()
        {
            return state == 1;
        }

        /// <summary>
        /// 尝试获取延期中的期号
        /// </summary>
        /// <returns></returns>
        public int GetDeferringPeriod()
        {
            // Returns -1 unless the player joined, has a stored period that exists in config, and
            // the current time is within the deferral window after that period's end.
            var failRet = -1;
            if (state != 1) return failRet;
            if (periodId < 1) return failRet;
            var weekPeriodCfg = CfgDataCollection.GetColSatoCfgData().GetPeriod(periodId);
            if (weekPeriodCfg == null) return failRet;
            var now = TimeManager.Inst.ClientTrustyNowTime;
            var current = TimeManager.GetWeekFirstDay(now);
            // The end is measured from this week's first day. For example, with offset 86400 and
            // sustain 172800, the period ends 3 days after the week starts. With a defer of 3600
            // seconds, 30 minutes past the end returns periodId, while 2 hours past, or any time
            // before the end, returns -1.
            var end = current.AddSeconds(weekPeriodCfg.offset + weekPeriodCfg.sustain);
            if (now >= end)
            {
                var overTime = (now - end).TotalSeconds;
                var deferTime = CfgDataCollection.GetAppCfgData().CloseDefer_ColSato;
                if (overTime <= deferTime)
                {
                    //返回上周期号
                    return periodId;
                }
            }

            return failRet;
        }

        /// <summary>
        /// 尝试获取阶段奖励状态
        /// </summary>
        /// <param name="tmpStage">任务进度</param>
        /// <returns>奖励状态</returns>
        public StageRewardStatus GetStageRewardStatus(int tmpStage)
        {
            var status = StageRewardStatus.NotAchieve;
            var maxStage = CfgDataCollection.GetColSatoCfgData().MaxStage;
            // A stage above MaxStage, or a negative MaxStage, is reported as NotAchieve.
            if (tmpStage > maxStage) return status;
            if (maxStage < 0) return status;
            if (this.Stage >= tmpStage)
            {
                // Shift binds tighter than &, so this tests bit tmpStage. Example: with Stage 3
                // and receivedStage 2 (bit 1 set), stage 1 is Received, stage 2 is Achieved and
                // stage 4 is NotAchieve.
                if ((receivedStage & 1 << tmpStage) > 0)
                {
                    status = StageRewardStatus.Received;
                }
                else
                {
                    status = StageRewardStatus.Achieved;
                }
            }
            else
            {
                status = StageRewardStatus.NotAchieve;
            }
            
            return status;
        }

        /// <summary>
        /// 判断萨托上校活动是否有任何阶段可领取奖励
        /// </summary>
        /// <returns>是否有可领取的奖励</returns>
        public bool HasAnyStageReward()
        {
            var result = false;
            var maxStage = CfgDataCollection.GetColSatoCfgData().MaxStage;
            var rewardStageList = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetRewardStageList(nameof(GameMode.ColSato));
            // Only stages listed in the ColSato reward list count, from 1 up to MaxStage.
            for (var i = 1; i <= maxStage; i++)
            {
                if (rewardStageList.Contains(i))
                {
                    // Stops at the first listed stage that is reached but unclaimed.
                    if (GetStageRewardStatus(i) == StageRewardStatus.Achieved)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// 领取阶段奖励
        /// </summary>
        /// <param name="tmpStage">任务进度</param>
        [LogicCall("萨托上校 - 领取阶段奖励")]
        public void ReceiveStageReward(int tmpStage)
        {
            // Sends the claim only for a stage that is reached and not yet claimed; the request's
            // result is not awaited here.
            if (GetStageRewardStatus(tmpStage) != StageRewardStatus.Achieved)
            {
                return;
            }

            Client.BlockedRequest("MapLogic:ReceiveColSatoStageReward", tmpStage);
        }

        /// <summary>
        /// 萨托上校 - 报名 
        /// </summary>
        [LogicCall("萨托上校 - 报名")]
        public void JoinColSato()
        {
            // Sends the join request and logs an analytics event; state is not changed locally
            // here.
            Client.BlockedRequest("MapLogic:JoinColSato");
            GA.GameAnalysis.GA_JoinColSato();
        }

        /// <summary>
        /// 萨托活动阶段的标签
        /// </summary>
        /// <returns></returns>
        public string GetActiveWeekStr()
        {
            return week;
        }

        /// <summary>
        /// 临时保存每局对局 阶段进度+1
        /// </summary>
        public void Temporary_RecordCompleteStage()
        {
            // Adds one to the local stage count after each completed match; the next LoadProfile
            // replaces it with the server's value.
            Stage++;
        }

        #region D、萨托上校 主城解锁（通知开启）

        /// <summary>
        /// 主城萨托上校入口 是否需要提示领取阶段奖励
        /// </summary>
        /// <returns></returns>
        public bool NeedRemindReceive()
        {
            if (!GameFuncMgr.IsUnlockColSato())
                return false;
            var need = false;
            var cfg = CfgDataCollection.GetColSatoCfgData();
            var now = TimeManager.Inst.ClientTrustyNowTime;
            int index = 0;
            var pId = cfg.CalcOpenStatus(now, out index);//本周期
            // A negative pId means no period is open, so a reminder is only possible inside the
            // deferral window of the stored period.
            if (pId < 0)
            {
                if (GetDeferringPeriod() > 0)
                {
                    //当前没有开放期号 延期领奖期间
                    need = HasAnyStageReward();
                }
                return need;
            }

            // While a period is open, a reminder appears only if the player joined that same
            // period.
            if (pId == this.periodId && IsJoined())
            {
                need = HasAnyStageReward();
            }

            return need;
        }

        #endregion
    }
}
