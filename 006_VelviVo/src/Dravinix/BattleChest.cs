/*
 * Holds one chest slot's timer data and derives the chest's phase from the server clock. A chest
 * in the Timing state first waits waitTime seconds, then counts down sustain seconds, and can be
 * opened once both have passed since startTime. Outside Timing, the remaining time is the sustain
 * shortened by VIP and acceleration bonuses. The state is stored as an int and exposed as a
 * BattleChestState.
 */
using UnityEngine;

namespace Dravinix
{
    public class BattleChest
    {
        private int TotalSustain => sustain + waitTime;

        public string slotId;

        public int league;

        public int chestId;

        public double startTime;

        public int sustain;

        public int waitTime;
        public int missionLev;

        /// <summary>
        /// Raw enum value, and 0 is whatever BattleChestState has as 0. It is changed only through
        /// SetState.
        /// </summary>
        private int state = 0;

        public BattleChestState RealtimeState
        {
            get { return (BattleChestState)state; }
        }

        public BattleChest(string slotId)
        {
            this.slotId = slotId;
        }

        public void SetState(BattleChestState state)
        {
            this.state = (int)state;
        }

        public bool IsWaiting
        {
            // The waiting phase is the first waitTime seconds after startTime. It is always false
            // when waitTime is 0 or negative.
            get { return waitTime > 0 && RealtimeState == BattleChestState.Timing && MonoSingleton<TimeManager>.Inst.ServerTimestamp - startTime < waitTime; }
        }

        public bool IsCountingDown
        {
            get { return RealtimeState == BattleChestState.Timing && MonoSingleton<TimeManager>.Inst.ServerTimestamp - startTime < TotalSustain; }
        }

        public bool CanOpen
        {
            // Becomes true once waitTime plus sustain seconds have elapsed. While Timing, exactly
            // one of IsCountingDown and CanOpen is true.
            get { return RealtimeState == BattleChestState.Timing && MonoSingleton<TimeManager>.Inst.ServerTimestamp - startTime >= TotalSustain; }
        }

        public double Time2Finish
        {
            get
            {
                double t = 0f;
                if (RealtimeState == BattleChestState.Timing)
                {
                    double now = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
                    // Example with sustain 3600 and waitTime 600: after 300 s the raw value is
                    // 4200 - 300 = 3900, which is capped to 3600. After 1800 s it is 2400, and
                    // after 5000 s it is clamped to 0.
                    t = TotalSustain - (now - startTime);
                    t = t > sustain ? sustain : t;
                    if (t < 0) { t = 0; }
                }
                else
                {
                    // Outside Timing, the full reduced duration is shown, since no countdown has
                    // started.
                    t = RealSustain;
                }
                return t;
            }
        }

        public int RealSustain
        {
            get
            {
                if (RealtimeState == BattleChestState.Timing)
                {
                    // For a non-negative waitTime this is just sustain.
                    return Mathf.Min(TotalSustain, sustain);
                }
                else
                {
                    float deductPercentage = 0f;
                    if (ProfileMgr.VipProfile.IsVip())
                    {
                        deductPercentage += CfgDataCollection.GetMiscCfgData().VipOpenChestAdd;
                    }

                    if (ProfileMgr.ProgressAccProfile.IsAccelerating((int)AccType.Acc_OpenChest, MonoSingleton<TimeManager>.Inst.ServerTimestamp))
                    {
                        deductPercentage += CfgDataCollection.GetMiscCfgData().AccOpenChestAdd;
                    }
                    // Bonus fractions are summed and capped at 1, so a chest with full deduction
                    // gets a duration of 0.
                    deductPercentage = deductPercentage > 1.0f ? 1.0f : deductPercentage;
                    // Example: sustain 3600 with total deduction 0.25 gives ceil(3600 × 0.75) =
                    // 2700. Rounding up keeps any leftover fraction of a second as a full second.
                    return Mathf.CeilToInt((sustain) * (1f - deductPercentage)); //不再使用之前的100%立刻开启的机制
                }
            }
        }

        public override string ToString()
        {
            return string.Format("[BattleChest: slotId={0}, league={1}, chestId={2}, chestState={3}, startTime={4}, sustain={5}, waitTime={6}]", slotId, league, chestId, RealtimeState, startTime, sustain, waitTime);
        }
    }
}
