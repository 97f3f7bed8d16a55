/*
 * Holds a reputation score from 0 to 100, starting at 100, plus the timestamp stored as
 * DeliverTime. Battle entry is allowed by comparing the score with BattleReputationValue. Load
 * reads both values from JSON, and AddReputationValue clamps the score and marks the profile
 * dirty. RefreshReputationValue estimates the seconds until the score reaches the battle
 * threshold, and asks the server to update reputation once a recovery interval has elapsed. The
 * rate depends on the score band: six hours per point below 20, four hours per point from 20 to
 * 49, and two-hour steps from 50 to 59.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /// <summary>
    /// 声望模块
    /// 玩家声望值为60时可以进入战场，否则不能进入战场；
    /// 声望最高100点
    /// </summary>
    public class ReputationProfile : JsonProfile, IProfile
    {
        public int ReputationValue { get; set; }//声望值
        public int DeliverTime { get; set; }//阵亡时间戳(秒)

        ///<summary> 
        /// 时间常量
        /// </summary>
        public const int TwoHours = 2 * TimeUtil.ONE_HOUR;//2小时
        const int FourHours = 4 * TimeUtil.ONE_HOUR;//4小时
        const int SixHours = 6 * TimeUtil.ONE_HOUR;//6小时

        /// <summary>
        /// 声望常量
        /// </summary>
        public static float BattleReputationValue = 60; //进入战场需要的声望值 

        public ReputationProfile()
        {
            ReputationValue = 100;
            DeliverTime = 0;
        }

        public bool CanBattle()
        {
            // A score equal to the threshold passes: 60 can battle, 59 cannot.
            return (ReputationValue < BattleReputationValue ? false : true);
        }

        protected override void Load(string json)
        {
            Dictionary<string, object> data = Json.Deserialize(json) as Dictionary<string, object>;
            if (data != null)
            {
                // Both keys must be present and hold integer text; a missing key or a bad number
                // throws out of Load.
                DeliverTime = int.Parse(data["time"].ToString());
                ReputationValue = int.Parse(data["value"].ToString());
            }
            else
            {
                DeliverTime = 0;
                ReputationValue = 100;
            }
        }

        public void AddReputationValue(int value)
        {
            ReputationValue += value;
            // Example: 95 plus 10 becomes 105 and is clamped to 100; a large negative change stops
            // at 0.
            ReputationValue = Mathf.Clamp(ReputationValue, 0, 100);
            SetDirty();
        }

        #region 声望性能优化

        /// <summary>
        /// Returns 0 when the score already meets the threshold. Otherwise it returns the estimate
        /// for the current band, sending UpdateReputation when the estimate is not positive or when
        /// the band's first interval since DeliverTime has passed.
        /// </summary>
        public int RefreshReputationValue()
        {
            if (ReputationValue < BattleReputationValue)
            {
                int valueDiffer = (int)(20 - ReputationValue);
                if (valueDiffer > 0) //值小于20点恢复时间
                {
                    // 判定是否需要计算规则
                    double isCacluate = 6 * TimeUtil.ONE_HOUR -
                        (TimeManager.Inst.ServerTimestamp - DeliverTime);
                    // Example: score 15 is 5 points short of 20, so 5 × 6 hours = 30 hours counted
                    // from DeliverTime.
                    int differSecond = valueDiffer * SixHours; //相应点数恢复的思考
                    int leftSecond = DeliverTime + differSecond - (int)TimeManager.Inst.ServerTimestamp;
                    leftSecond = leftSecond + 5 * TimeUtil.ONE_DAY + 4 * TimeUtil.ONE_HOUR;
                    if (leftSecond <= 0 || isCacluate <= 0)
                    {
                        Client.BlockedRequest("ProfileLogic:UpdateReputation", 0);
                    }
                    return leftSecond;
                }
                else
                {
                    int valueDiffer2 = (int)(50 - ReputationValue);
                    if (valueDiffer2 > 0) //20-50 点数恢复时间
                    {
                        //判定是否需要计算恢复规则
                        double isCacluate = 4 * TimeUtil.ONE_HOUR -
                        (TimeManager.Inst.ServerTimestamp - DeliverTime);
                        int differSecond = valueDiffer2 * FourHours;
                        int leftSecond = DeliverTime + differSecond - (int)TimeManager.Inst.ServerTimestamp;
                        leftSecond += 4 * TimeUtil.ONE_HOUR;
                        if (leftSecond <= 0 || isCacluate <= 0)
                        {
                            Client.BlockedRequest("ProfileLogic:UpdateReputation", 0);
                        }
                        return leftSecond;
                    }
                    else //50-60 点数恢复时间   
                    {
                        //判定是否需要计算恢复规则
                        double isCacluate = 2 * TimeUtil.ONE_HOUR -
                         (TimeManager.Inst.ServerTimestamp - DeliverTime);

                        // Points still needed to reach the threshold, divided by the configured
                        // recovery amount and rounded up. Example: score 55 with a recovery amount
                        // of 5 gives 1 step, so 2 hours after DeliverTime.
                        int normalDealValue = (int)Mathf.Ceil((BattleReputationValue - ReputationValue) /
                            CfgDataCollection.GetMiscCfgData().RecoveryReputationValue);
                        int differSecond = normalDealValue * TwoHours;
                        int leftSecond = DeliverTime + differSecond - (int)TimeManager.Inst.ServerTimestamp;
                        if (leftSecond <= 0 || isCacluate <= 0)
                        {
                            Client.BlockedRequest("ProfileLogic:UpdateReputation", 0);
                        }
                        return leftSecond;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Asks the server to check reputation and runs callBack only when the result is
        /// successful.
        /// </summary>
        public void CheckMyReputationValue2Server(Action callBack = null)
        {
            Client.Request("ProfileLogic:CheckReputation").OnRequestSuccess(t =>
            {
                if (t.Success && callBack != null)
                {
                    callBack.Invoke();
                }
            });
        }
        #endregion
    }
}
