/*
 * Stores acceleration windows per accelerate ID and uses them to scale production and donation
 * timings. Load reads each ID's current and last window as a start timestamp plus a duration in
 * seconds. CalcAccelerateSustain sums how much of a period overlaps those windows.
 * CalcProduceAmount splits the period into accelerated and normal parts to count units produced.
 * GetRealDonationRequestDuration shortens the configured donation wait by the season privilege and
 * by acceleration ID 5.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /// <summary>
    /// Each window runs from its From timestamp for Duration seconds. Missing windows stay at zero.
    /// </summary>
    public class ProgressAccRecordItem
    {
        //current record
        public double curFromTimestamp;
        public int curDuration;                  //seconds

        //last record
        public double lastFromTimestamp;
        public int lastDuration;                //seconds
    }

    public class ProgressAccProfile : JsonProfile, IProfile
    {
        protected override void Load(string content)
        {
            dataDic.Clear();
            // Entries whose key is not an integer are skipped, and an entry with no "cur" or
            // "last" keeps zeros for that window.
            var dict = Json.Deserialize(content) as Dictionary<string, object>;
            if (null != dict)
            {
                foreach (var pair in dict)
                {
                    var data = pair.Value as Dictionary<string, object>;
                    if (int.TryParse(pair.Key, out int accId))
                    {
                        var item = new ProgressAccRecordItem();
                        var cur = data.TryGetDictionary("cur");
                        if (null != cur)
                        {
                            item.curFromTimestamp = cur.TryGetDouble("s");
                            item.curDuration = cur.TryGetInt("d");
                        }
                        var last = data.TryGetDictionary("last");
                        if (null != last)
                        {
                            item.lastFromTimestamp = last.TryGetDouble("s");
                            item.lastDuration = last.TryGetInt("d");
                        }

                        dataDic[accId] = item;
                    }
                }
            }
        }

        #region records api
        private ProgressAccRecordItem GetRecordItem(int accId)
        {
            dataDic.TryGetValue(accId, out ProgressAccRecordItem item);
            return item;
        }

      
        /// <summary>
        /// 是否在加速中
        /// </summary>
        public bool IsAccelerating(int accId, double timestamp)
        {
            var item = GetRecordItem(accId);
            if (null == item)
            {
                return false;
            }
            // Both ends are excluded, so a timestamp exactly at the start or the end is not
            // accelerating.
            if (timestamp > item.curFromTimestamp && timestamp < item.curFromTimestamp + item.curDuration)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 剩余时间(如果已过期则返回0)
        /// </summary>
        public double GetAcceleratingLeft(int accId, double timestamp)
        {
            var item = GetRecordItem(accId);
            if (null == item)
            {
                return 0;
            }
            if (timestamp > item.curFromTimestamp && timestamp < item.curFromTimestamp + item.curDuration)
            {
                // Uses the same open window as IsAccelerating and returns the seconds until it
                // ends.
                return item.curFromTimestamp + item.curDuration - timestamp;
            }

            return 0;
        }

        /// <summary>
        /// 计算在该时间段内的加速持续时长
        /// </summary>
        public double CalcAccelerateSustain(int accId, double fromTimestamp, double toTimestamp)
        {
            var item = GetRecordItem(accId);
            if (null == item)
            {
                return 0; 
            }

            double result = 0;
            // Both the current and the last window count, each clipped to the requested period.
            result += CalcOverlap(item.curFromTimestamp, item.curFromTimestamp + item.curDuration, fromTimestamp, toTimestamp);
            result += CalcOverlap(item.lastFromTimestamp, item.lastFromTimestamp + item.lastDuration, fromTimestamp, toTimestamp);
            return result;
        }
        #endregion

        #region calculate
        /// <summary>
        /// 计算生产出来数量
        /// </summary>
        public int CalcProduceAmount(int accId, double fromTimestamp, double toTimestamp, int interval, int amount, out int produceOneNeedSeconds)
        {
            float add = CfgDataCollection.GetMiscCfgData().AccPRAdd;
            double duration = toTimestamp - fromTimestamp;
            double accDuration = CalcAccelerateSustain(accId, fromTimestamp, toTimestamp);
            // Whole intervals are counted in each part, and accelerated output is multiplied by 1
            // + AccPRAdd. For example, interval 60, amount 2, add 0.5, 300 s with 120 s
            // accelerated gives floor(2*2*1.5)=6 plus floor(3*2)=6, for 12.
            int addAmount = Mathf.FloorToInt(Mathf.FloorToInt((float)accDuration / interval) * amount * (1 + add));
            int normalAmount = Mathf.FloorToInt(Mathf.FloorToInt((float)(duration - accDuration) / interval) * amount);
            int totalAmount = addAmount + normalAmount;
            float singleTimeAddAmountNeed = interval / (float)(amount * (1 + add));
            float singleTimeNormalAmountNeed = (float)interval / (float)amount;
            float singleTimeNeed = singleTimeNormalAmountNeed;      //应该不可能为0，如果为0为异常
            if (totalAmount > 0)
            {
                // The seconds per unit are a weighted blend of the two rates. In the example,
                // 6/12*20 + 6/12*30 = 25, so produceOneNeedSeconds is 25.
                singleTimeNeed = (float)addAmount / (float)totalAmount * singleTimeAddAmountNeed
                    + (float)normalAmount / (float)totalAmount * singleTimeNormalAmountNeed;
            }
            produceOneNeedSeconds = Mathf.CeilToInt(singleTimeNeed);
            return totalAmount;
        }

        /// <summary>
        /// 计算目标数量需要的起始时间
        /// </summary>
        public double CalcFromTimestampForAmount(double toTimestamp, int interval, int amount, int targetAmount)
        {
            // Steps back by the time needed for the target, clamped at 0. For example, target 5,
            // amount 2 and interval 60 need 150 s, so a toTimestamp of 1000 gives 850.
            return Math.Max(0, toTimestamp - Mathf.FloorToInt((float)targetAmount / amount * interval));
        }

        /// <summary>
        /// 请求实际剩余时长
        /// </summary>
        public int GetRealDonationRequestDuration(out bool havAdd, out float accRate)
        {
            havAdd = false;
            accRate = 0;
            var timestamp = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            int requestDuration = CfgDataCollection.GetMiscCfgData().DonationRequestDuration;
            if (ProfileMgr.SeasonManualProfile.HasPrivilege())
            {
                float seasonAdd = CfgDataCollection.GetMiscCfgData().SeasonManualBpDonateAdd;
                accRate = seasonAdd;
                // The reductions compound. For example, 3600 with a season add of 0.2 becomes
                // 2880, and an acceleration add of 0.1 then gives 2592.
                requestDuration -= (int)(requestDuration * seasonAdd);
                havAdd = true;
            }
            if (IsAccelerating(5, timestamp))
            {
                float accAdd = CfgDataCollection.GetMiscCfgData().AccBpDonateAdd;
                if (accRate == 0)
                {
                    accRate = accAdd;
                }
                else
                {
                    // With both bonuses, the reported rate is seasonAdd*(1+accAdd), for example
                    // 0.2 + 0.2*0.1 = 0.22.
                    accRate = accRate + accRate * accAdd;
                }
                requestDuration -= (int)(requestDuration * accAdd);
                havAdd = true;
            }
            return requestDuration;
        }
        #endregion

        #region util
        public static double CalcOverlap(double f1, double t1, double f2, double t2)
        {
            double result = 0;
            // Computes min(t1,t2) - max(f1,f2) clamped at 0. For example, windows 100–160 and
            // 130–200 overlap by 160 - 130 = 30.
            double unit = t1 < t2 ? t1 : t2;
            if (f2 > f1)
            {
                result = unit - f2;
            }
            else
            {
                result = unit - f1;
            }
            return result > 0 ? result : 0;
        }

        //equal AccelerateCfg.ID
        public static int GetAccelerateId(string costType)
        {
            int accId = 0;
            // Only the map-tower, laboratory and active-renown categories map to IDs 1, 2 and 3;
            // every other category returns 0.
            switch (ResHelper.GetCostCategory(costType))
            {
                case CostCategory.MapTower:
                    accId = 1;
                    break;
                case CostCategory.Laboratory:
                    accId = 2;
                    break;
                case CostCategory.ActiveRenown:
                    accId = 3;
                    break;
                default:
                    break;
            }
            return accId;
        }
        #endregion

        //private
        Dictionary<int, ProgressAccRecordItem> dataDic = new Dictionary<int, ProgressAccRecordItem>();
    }
}
