/*
 * Loads treasure-sign periods from "treasureSign", which holds an IAP id and an "act" map from
 * period id to period settings. TreasureSignPeriod adds unlock and box reward lists to the base
 * recharge-sign period. Callers find a period by id, or by scanning for the first one whose
 * inclusive date range contains a given time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class TreasureSignPeriod : RechargeSignPeriod
    {
        /// <summary>
        /// 解锁奖励
        /// </summary>
        public List<string> UnLockRewardList;
        /// <summary>
        /// 购买大礼包后 领取该礼包的奖励
        /// </summary>
        public List<string> BoxRewardList;

        /// <summary>
        /// A missing "ulRwd" or "boxRwd" defaults to "", and splitting that gives a list holding
        /// one empty string.
        /// </summary>
        public TreasureSignPeriod(int id, IDictionary<string, object> dataDic) : base(id, dataDic)
        {
            this.UnLockRewardList =
                DataUtil.TryGetString(dataDic, "ulRwd", "").Split(',').ToList();
            this.BoxRewardList =
                DataUtil.TryGetString(dataDic, "boxRwd", "").Split(',').ToList();
        }

        /// <summary>
        /// 剩余秒数
        /// </summary>
        public double GetRemainSeconds()
        {
            DateTime clientTrustyNowTime = TimeManager.Inst.ClientTrustyNowTime;
            return (this.endTime - clientTrustyNowTime).TotalSeconds;
        }

        /// <summary>
        /// 获取大礼包内容 根据json替换 avatarBorder_1x1000,avatarBorder_2x1000  clr格式
        /// </summary>
        public string GetBoxRewardDes(Func<RewardContentItem, string> getRewardResName)
        {
            string boxRewardDes = "";
            foreach (var boxRwdStr in this.BoxRewardList)
            {
                var boxRewardContentItem = new RewardContentItem(boxRwdStr);
                boxRewardDes += getRewardResName(boxRewardContentItem);
                boxRewardDes += $"x{boxRewardContentItem.amount},";
            }

            boxRewardDes = boxRewardDes.TrimEnd(',');
            return boxRewardDes;
        }
    }
    
    public class TreasureSignCfgData : TextCfgData
    {
        readonly Dictionary<int, TreasureSignPeriod> _periodDic = new Dictionary<int, TreasureSignPeriod>();

        public override string ConfigFileName => "treasureSign";

        public string IAP { get; private set; }

        protected override void Load(string data)
        {
            var dic = (Dictionary<string, object>) Json.Deserialize(data);
            // Periods are cleared before refilling. Dictionary.Add throws if two keys parse to the
            // same id, such as "1" and "01".
            this._periodDic.Clear();
            // The iap value is read as an int and stored as its decimal string.
            this.IAP = DataUtil.TryGetInt(dic, "iap").ToString();
            var periodDic = DataUtil.TryGetDictionary(dic, "act");
            foreach (var c in periodDic)
            {
                var id = int.Parse(c.Key);
                _periodDic.Add(id, new TreasureSignPeriod(id, (Dictionary<string, object>) c.Value));
            }
        }

        /// <summary>
        /// nowTime为当前非本真时间
        /// </summary>
        public TreasureSignPeriod GetActivePeriod(DateTime nowTime)
        {
            foreach (var f in this._periodDic)
            {
                var period = f.Value;
                if (period.startTime <= nowTime
                    &&
                    nowTime <= period.endTime)
                {
                    return period;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public TreasureSignPeriod GetPeriod(int id)
        {
            if (!_periodDic.ContainsKey(id))
                return null;
            return _periodDic[id];
        }
    }
}
