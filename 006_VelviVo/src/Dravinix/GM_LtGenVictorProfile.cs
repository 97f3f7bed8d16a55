/*
 * Client-side state for the LtGenVictor weekly activity. LoadProfile reads join state, period id,
 * week string, reached stage and claimed-reward flags from a server dictionary. Availability is
 * judged against configured weekly periods: CalcOpenStatus gives the period open now, and
 * GetDeferringPeriod allows a grace window after the stored period ends. Reward queries for stage
 * rewards, the box and reminders combine Stage, the receivedStage bit mask and receivedBox with
 * that period check. Joining, claiming and resetting are sent as server requests and do not change
 * the fields locally.
 */
using System.Collections.Generic;
using System;
using Dravinix.Base.EF5;
using UnityEngine;
using Cysharp.Threading.Tasks;

namespace Dravinix
{
    public class GM_LtGenVictorProfile : IProfile
    {
        private GameMode mode = GameMode.LtGenVictor;

        private int periodId;
        private int state;// 0 - 未参加过专家挑战  1 - 已参加 专家挑战
        private string week;
        /// <summary>
        /// Bit n is set when the stage n reward has been claimed; HasAnyStageReward checks stages
        /// from 1, so bit 0 is not read there.
        /// </summary>
        private int receivedStage;  // 位标识
        private int receivedBox;    // 0 - 未领取  1 - 已领取

        public int Stage { get; private set;}
        public void LoadProfile(Dictionary<string, object> dic)
        {
            try
            {
                // A null dictionary clears everything back to the not-joined defaults through
                // Reset.
                if (dic == null)
                {
                    Reset();
                }
                else
                {
                    state = DataUtil.TryGetInt(dic, "st", 0);
                    periodId = DataUtil.TryGetInt(dic, "prd", 0);
                    week = DataUtil.TryGetString(dic, "wk", "");
                    Stage = DataUtil.TryGetInt(dic, "stg", 0);
                    receivedStage = DataUtil.TryGetInt(dic, "rcv", 0);
                    receivedBox = DataUtil.TryGetInt(dic, "rbx", 0);
                }
            }
            catch (Exception e)
            {
                Debugger.LogError("维克多中将 - 活动模式数据解析错误:");
                Debugger.LogError(e.StackTrace);
            }
        }
        
        /// <summary>
        /// 重置模式数据
        /// </summary>
        private void Reset()
        {
            state = 0;
            periodId = 0;
            Stage = 0;
            week = string.Empty;
            receivedBox = 0;
            receivedStage = 0;
        }

        public void TryResetIfNeed() 
        {
            // Only a joined player with the mode unlocked is checked.
            if (state != 1) { return; }
            if (!GameFuncMgr.IsUnlockLtGenVictor()) { return; }

            var now = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
            var thisWeek = MonoSingleton<TimeManager>.Inst.ClientWeekFirstDay.ToString("yyyy-MM-dd");


            bool isDirty = false;
            // The stored week string is compared with this week's first day formatted yyyy-MM-dd,
            // so data from any earlier week is stale.
            if(week != thisWeek) {
                // 存储数据期数不是 本周，需要重置
                isDirty = true;
            }else{
                int pid, _;
                // The out value is discarded; only the open period id is used, and a value of 0 or
                // less means none is open.
                pid = CfgDataCollection.GetLtGenVictorCfgData().CalcOpenStatus(now, out _);
                if (pid > 0)
                {
                    if (pid != periodId)
                    {
                        // 开放中的期数和存储中不一致，需要重置
                        isDirty = true;
                    }
                }
                else
                {
                    // With no period open, the stored data is stale unless its period is still
                    // inside the deferral window.
                    if (GetDeferringPeriod() < 1)
                    {
                        // 数据中期数没有对应的配置，需要重置
                        isDirty = true;
                    }
                }
            }

            if (isDirty)
            {
                // Only a reset request is sent; local fields stay as they are here.
                Client.Request("MapLogic:ResetLtGenVictor").Forget();
            }
        }
        
        /// <summary>
        /// 是否已参加 专家挑战
        /// </summary>
        /// <returns></returns>
        public bool IsJoined()
        {
            return state == 1;
        }

        /// <summary>
        /// 当前是否处于活动延期期
        /// </summary>
        /// <returns> >0 返回期数id  -1 没有延期 </returns>
        public int GetDeferringPeriod()
        {
            int macthPeriod = -1;

            // 没有参加过，已重置
            if (state != 1) { return macthPeriod; }

            // 因延迟结束活动失败，没有更新期数
            if(periodId < 1) { return macthPeriod; }

            WeeklyPeriodCfgInfo period = CfgDataCollection.GetLtGenVictorCfgData().GetPeriod(periodId);
            if(period == null) { return macthPeriod; }

            var now = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
            var thisWeekFirstDay = TimeManager.GetWeekFirstDay(now);    // 周一

            // The period ends offset + sustain seconds after this week's first day. If now is past
            // that by at most CloseDefer_LeGenVictor seconds, the stored period still counts.
            // Example: offset 0, sustain 432000 and a defer of 86400 make Saturday 12:00 43200 s
            // past the end, so periodId is returned. Sunday 12:00 is 129600 s past and gives -1,
            // as does any time before the end.
            var periodEndTime = thisWeekFirstDay.AddSeconds(period.offset + period.sustain);
            if(now >= periodEndTime) {
                double timeOver = (now - periodEndTime).TotalSeconds;
                
                if(timeOver <= CfgDataCollection.GetAppCfgData().CloseDefer_LeGenVictor) {
                    macthPeriod = periodId;
                }
            }
            return macthPeriod;
        }

        /// <summary>
        /// 阶段奖励
        /// </summary>
        /// <param name="tmpStage"></param>
        /// <returns></returns>
        public StageRewardStatus GetStageRewardStatus(int tmpStage)
        {
            StageRewardStatus status = StageRewardStatus.NotAchieve;

            int maxStage = CfgDataCollection.GetLtGenVictorCfgData().MaxStage;
            // A stage above MaxStage, or a negative MaxStage, is reported as not achieved.
            if(tmpStage > maxStage) { return status; }
            // 地图配置配置有问题
            if (maxStage < 0)
            {
                return status;
            }

            if (Stage >= tmpStage)
            {
                // For a reached stage, bit tmpStage of receivedStage picks the status: set gives
                // enum value 2, clear gives 1. Example: receivedStage 6 (bits 1 and 2) with Stage
                // 3 gives 2 for stages 1 and 2, and 1 for stage 3.
                status = (StageRewardStatus)( (receivedStage & (1 << tmpStage)) > 0 ? 2 : 1);
            }
            else
            {
                status = StageRewardStatus.NotAchieve;
            }
            return status;
        }

        /// <summary>
        /// 是否存在可领取的阶段奖励
        /// </summary>
        /// <returns></returns>
        public bool HasAnyStageReward()
        {
            bool result = false;
            int maxStage = CfgDataCollection.GetLtGenVictorCfgData().MaxStage;

            // Only stages listed in the activity reward config are checked, and the loop stops at
            // the first one whose status is Achieved.
            var list = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetRewardStageList(mode.ToString());

            for (int i = 1; i <= maxStage; i++)
            {
                if(list.Contains(i))
                {
                    if (GetStageRewardStatus(i) == StageRewardStatus.Achieved)
                    {
                        result = true; break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 领取阶段奖励
        /// </summary>
        /// <param name="tmpStage"></param>
        public void ReceiveStageReward(int tmpStage)
        {
            // The status is rechecked so a request goes out only for a stage whose status is
            // Achieved.
            if (GetStageRewardStatus(tmpStage) != StageRewardStatus.Achieved) { return; }
            Client.BlockedRequest("MapLogic:ReceiveLtGenVictorStageReward", tmpStage).Forget();
        }
        public void JoinLtGenVictor()
        {
            // Forget discards the returned task, so the analytics event is recorded without
            // waiting for the reply.
            Client.BlockedRequest("MapLogic:JoinLtGenVictor").Forget();
            GA.GameAnalysis.GA_JoinLtGenVictor();
        }




        /// <summary>
        /// 获取活动奖励宝箱id
        /// </summary>
        /// <returns></returns>
        public int GetBoxId()
        {
            return CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetActivityBoxId(mode.ToString());
        }

        /// <summary>
        /// 获取宝箱等级
        /// </summary>
        /// <returns></returns>
        public int GetBoxLevel()
        {
            // Stage is clamped to 0..MaxStage, e.g. Stage 7 with MaxStage 5 gives level 5.
            return Mathf.Clamp(Stage, 0, CfgDataCollection.GetLtGenVictorCfgData().MaxStage);
        }

        /// <summary>
        /// 是否拥有宝箱
        /// </summary>
        /// <returns></returns>
        public bool IsGotRewardBox()
        {
            // 不是开放期的数据肯定没有宝箱
            if (CfgDataCollection.GetLtGenVictorCfgData().GetPeriod(periodId) == null)
            {
                return false;
            }
            // A box exists once stage 1 is reached, but only while periodId still maps to a
            // configured period.
            return Stage >= 1;
        }

        /// <summary>
        /// 是否通关所有地图
        /// </summary>
        /// <returns></returns>
        public bool IsPassMaxStage()
        {
            LtGenVictorCfgData cfg = CfgDataCollection.GetLtGenVictorCfgData();
            if (cfg.GetPeriod(periodId) == null) { return false; }
            // Clearing all stages means reaching MaxStage, again only for a configured period.
            return Stage >= cfg.MaxStage;
        }

        /// <summary>
        /// 判断是否已经领取过宝箱
        /// </summary>
        /// <returns></returns>
        public bool IsReceivedBox()
        {
            return receivedBox == 1;
        }

        /// <summary>
        /// 领取宝箱
        /// </summary>
        public void ReceiveLtGenVictorBox()
        {
            var boxId = GetBoxId();
            // The claim request is issued inside the callback given to Workflow_OpenChestReward,
            // so it runs only when that workflow invokes it.
            VelviVo.PageHepler.Workflow_OpenChestReward(boxId, () => {
                Client.BlockedRequest("MapLogic:ReceiveLtGenVictorBox").Forget();
            }, null);
        }


        public string GetActiveWeekStr() { return week; }

        /// <summary>
        /// Raises Stage locally with no server call; the next LoadProfile replaces it.
        /// </summary>
        public void Temporary_RecordCompleteStage() { Stage += 1; }

        /// <summary>
        /// 是否存在未领取的奖励
        /// </summary>
        /// <returns></returns>
        public bool NeedRemindReceive()
        {
            if (!GameFuncMgr.IsUnlockLtGenVictor()) { return false; }//功能未解锁, 也不提示

            bool remindReceive = false;

            var now = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;

            int _;
            // A negative period id means nothing is open. Reminders then come from the deferral
            // window: any claimable stage reward, otherwise a reached but unclaimed box. When the
            // open period matches the stored one and the player joined, a claimable stage reward
            // triggers a reminder; without one, an unclaimed box after clearing every stage does.
            // Any other case, including an open period that differs from the stored one, gives no
            // reminder.
            var pid = CfgDataCollection.GetLtGenVictorCfgData().CalcOpenStatus(now, out _);
            
            
            // 没有期数是开放的，尝试延期
            if (pid < 0)
            {
                if (GetDeferringPeriod() > 0)
                {
                    remindReceive = HasAnyStageReward();

                    if (!remindReceive)
                    {
                        if (IsGotRewardBox() && !IsReceivedBox())
                        {
                            remindReceive = true;
                        }
                    }
                }
            }

            // 期数存在，且在期数内参加过活动，
            else if (pid == periodId && IsJoined())
            {
                if (HasAnyStageReward())
                {
                    remindReceive = true;
                }
                else
                {
                    // 通关后，未领取奖励
                    if (IsPassMaxStage() && IsGotRewardBox() && !IsReceivedBox())
                    {
                        remindReceive = true;
                    }
                }
            }
            return remindReceive;
        }
    }
}
