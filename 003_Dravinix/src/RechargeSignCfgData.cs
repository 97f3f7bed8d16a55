/*
 * Reads the recharge sign-in config: a day count, an iap value kept as PrimaryKey, and a set of
 * dated periods under "act". Each period becomes a RechargeSignPeriod with a tag, a reward list
 * and start/end times. Callers then fetch a period by id, or the one covering a given time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dravinix
{
    /// <summary>
    /// 活动期间的元数据配置表
    /// </summary>
    public class RechargeSignPeriod : RewardTaskPeriod
    {
        public List<string> RewardList;
        public string duration;

        public RechargeSignPeriod(int id, IDictionary<string, object> dataDic)
        {
            this.id = id;

            tag = dataDic.TryGetString("tag", "");
            // Rewards are comma-separated; an empty "rwd" yields a list holding one empty string.
            RewardList = dataDic.TryGetString("rwd", "").Split(',').ToList();

            startTime = DateTime.Parse(dataDic.TryGetString("s", ""));
            var day = dataDic.TryGetFloat("h", 0);
            // "h" is a length in hours; e.g. 72 puts the end three days after the start.
            endTime = startTime.AddHours(day);
            // Display text of both dates without zero padding, joined by '~'.
            duration = startTime.ToString("yyyy-M-d") + "~" + endTime.ToString("yyyy-M-d");
        }
    }

    /// <summary>
    /// 充值签到配置，包含天数以及充值档位配置
    /// </summary>
    public class RechargeSignCfgData : TextCfgData
    {
        public override string ConfigFileName => "rechargeSign";

        private readonly Dictionary<int, RechargeSignPeriod> _periodDic =
            new Dictionary<int, RechargeSignPeriod>();

        public int Day { get; set; }

        public int PrimaryKey { get; private set; }

        protected override void Load(string data)
        {
            var jsonDic = (Dictionary<string, object>)MiniJSON.Json.Deserialize(data);
            // Clearing first makes a reload replace the previous periods instead of adding to
            // them.
            _periodDic.Clear();
            Day = jsonDic.TryGetInt("day", 0);
            PrimaryKey = jsonDic.TryGetInt("iap", 0);
            var actDic = jsonDic.TryGetDictionary("act");
            foreach (var pair in actDic)
            {
                var id = int.Parse(pair.Key);
                var subDict = (Dictionary<string, object>)pair.Value;
                _periodDic.Add(id, new RechargeSignPeriod(id, subDict));
            }
        }

        public RechargeSignPeriod GetActivePeriod(DateTime nowTime)
        {
            foreach (var kv in _periodDic)
            {
                var period = kv.Value;
                // Both ends are inclusive. If periods overlap, the first in dictionary order is
                // returned.
                if (period.startTime <= nowTime && nowTime <= period.endTime)
                {
                    return period;
                }
            }

            return null;
        }

        public RechargeSignPeriod GetPeriod(int id)
        {
            if (!_periodDic.ContainsKey(id))
            {
                return null;
            }

            return _periodDic[id];
        }
    }
}
