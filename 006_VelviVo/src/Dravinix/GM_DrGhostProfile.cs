/*
 * Client-side state for the DrGhost activity mode. LoadProfile fills box level, MaxWave, attack
 * count and cooling start from a server dictionary, and the other methods derive box, attack and
 * cooldown values from those fields. Used attacks regenerate over time: each CoolingInterval
 * seconds since _coolingStartTime restores one of the configured AttackTimes. This is computed
 * lazily in GetAttackTimes rather than by a timer. Claiming the box and recording an attack are
 * sent as server requests. The two leaderboard queries cache their last successful result and
 * throttle repeat requests by DrGhostRankRequestInterval seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix.Base.EF5;

namespace Dravinix
{
    public class GM_DrGhostProfile : IProfile
    {
        // 可以直接获取到的数据
        private int _boxLevel = -1;
        public void LoadProfile(Dictionary<string, object> dic)
        {
            try
            {
                // A null dictionary means no saved state, so every field falls back to the same
                // defaults the TryGet calls use.
                if(dic != null) {
                    _boxLevel = DataUtil.TryGetInt(dic, "boxLevel", -1);
                    MaxWave = DataUtil.TryGetInt(dic, "wav", 0);

                    _attackTimes = DataUtil.TryGetInt(dic, "tms", 0);
                    _coolingStartTime = DataUtil.TryGetDouble(dic, "cst", 0);
                }else {
                    _boxLevel = -1;
                    MaxWave = 0;

                    _attackTimes = 0;
                    _coolingStartTime = 0;
                }
            }
            catch(Exception e)
            {
                // Fields assigned before the throw keep their new values; the rest keep whatever
                // they held before.
                Debugger.LogError("幽灵博士 - 活动模式数据解析错误:");
                Debugger.LogError(e.StackTrace);
            }
        }

        /// <summary>
        /// 获取活动奖励宝箱id
        /// </summary>
        /// <returns></returns>
        public int GetBoxId()
        {
            return CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetActivityBoxId(GameMode.DrGhost.ToString());
        }

        /// <summary>
        /// 获取宝箱等级
        /// </summary>
        /// <returns></returns>
        public int GetBoxLevel() { return _boxLevel; }

        /// <summary>
        /// 是否拥有宝箱
        /// </summary>
        /// <returns></returns>
        public bool HasBox()
        {
            // -1 is the no-box value set on load, so any level from 0 upward counts as owning a
            // box.
            return _boxLevel >= 0;
        }
        public int MaxWave { get; private set; }

        private int _attackTimes = 0;
        private double _coolingStartTime = 0;

        /// <summary>
        /// 记录攻击幽灵博士次数
        /// </summary>
        public void RecordAttack()
        {
            // Calling GetAttackTimes first also clears _attackTimes once all attacks have
            // regenerated. A fresh run therefore counts from 1 and restarts the cooling clock at
            // the current server time. While attacks are still used up, the clock is kept.
            if(GetAttackTimes() == 0)
            {
                _coolingStartTime = MonoSingleton<TimeManager>.Inst.ServerTime;
            }
            _attackTimes++;

            Client.Request("MapLogic:RecordAttackDrGhost", _coolingStartTime);
            GA.GameAnalysis.GA_AttackDrGhost();
        }

        private int GetAttackTimes()
        {
            int currentTime = _attackTimes;
            int max = CfgDataCollection.GetDrGhostCfgData().AttackTimes;
            if (_attackTimes > 0)
            {
                int cooling = CfgDataCollection.GetDrGhostCfgData().CoolingInterval;
                // Example: AttackTimes 3, CoolingInterval 600, _attackTimes 2 and 700 s elapsed
                // give addTime = floor(700/600) = 1, so 1 attack still counts as used. After 1200
                // s addTime is 2, the count reaches 0 and _attackTimes is cleared.
                int addTime = Mathf.FloorToInt((float)(MonoSingleton<TimeManager>.Inst.ServerTime - _coolingStartTime) / cooling);
                currentTime = _attackTimes - addTime;
                if(currentTime <= 0)
                {
                    currentTime = 0;
                    _attackTimes = 0;
                }
            }
            // Clamping keeps the result within 0..AttackTimes even if the stored count exceeds the
            // configured maximum.
            return Mathf.Clamp(currentTime, 0, max);
        }

        public int GetRestAttackTimes()
        {
            // With the example above this is 3 - 1 = 2 remaining attacks.
            int currentTime = CfgDataCollection.GetDrGhostCfgData().AttackTimes - GetAttackTimes();
            return currentTime;
        }

        public int CoolingTime() {
            int time = 0;
            int currentAttack = GetRestAttackTimes();
            int interval = CfgDataCollection.GetDrGhostCfgData().CoolingInterval;
            // With no attack used up, the full interval is reported. Otherwise the time left until
            // the next regeneration is the interval minus the elapsed time modulo the interval,
            // e.g. 700 s elapsed with a 600 s interval gives 600 - 100 = 500.
            if (currentAttack >= CfgDataCollection.GetDrGhostCfgData().AttackTimes)
            {
                time = interval;
            }
            else
            {
                double total = MonoSingleton<TimeManager>.Inst.ServerTime - _coolingStartTime;
                double current = total % interval;
                time = (int)(interval - current);
            }
            return time; 
        }

        /// <summary>
        /// 领取宝箱
        /// </summary>
        public void ReceiveDrGhostBox()
        {
            Client.BlockedRequest("MapLogic:ReceiveDrGhostBox");
        }

        public bool NeedRemindReceive()
        {
            return GameFuncMgr.IsUnlockDrGhost() && HasBox();
        }


        /// <summary>
        /// Seconds, compared against Time.realtimeSinceStartup, that must pass before a cached
        /// leaderboard result is requested again.
        /// </summary>
        public static int DrGhostRankRequestInterval = 10;

        private JsonRPCResult _historyResult;
        private JsonRPCResult _weeklyResult;
        private float _historyRankRequestTime;
        private float _weeklyRankRequestTime;

        public void SeekHistoryRank(Action<JsonRPCResult> onSuccess)
        {
            // A request goes out when nothing is cached yet or the last request is older than the
            // interval; otherwise the call does nothing and onSuccess is not invoked. The
            // timestamp is taken when the request is sent, not when it returns.
            if(_historyResult == null || Time.realtimeSinceStartup - _historyRankRequestTime > DrGhostRankRequestInterval)
            {
                _historyRankRequestTime = Time.realtimeSinceStartup;
                AsyncJsonRPC.Request("LeaderboardLogic:SeekDrGhostHistoryRank").OnRequestCompleted(t =>
                {
                    // Only successful replies are cached and forwarded; a failure leaves the
                    // previous cache in place and skips the callback.
                    if (t.Success)
                    {
                        _historyResult = t;
                        onSuccess(t);
                    }
                });
            }
        }

        public void SeekWeekRank(Action<JsonRPCResult> onSuccess)
        {
            // Same throttling as SeekHistoryRank, but with its own cache and timestamp, so the two
            // boards are limited independently.
            if(_weeklyResult == null || Time.realtimeSinceStartup - _weeklyRankRequestTime > DrGhostRankRequestInterval)
            {
                _weeklyRankRequestTime = Time.realtimeSinceStartup;
                AsyncJsonRPC.Request("LeaderboardLogic:SeekDrGhostWeekRank").OnRequestCompleted(t =>
                {
                    if (t.Success)
                    {
                        _weeklyResult = t;
                        onSuccess(t);
                    }
                });
            }
        }
    }
}
