/*
 * Holds the plane lottery's server state and wraps the lottery's RPCs: the fragment balance, the
 * total draw count, and how many times each exchange slot has been used. Draw and exchange
 * requests are returned to the caller as tasks, and this class does not update its own fields
 * afterwards. Its state changes only when LoadProfile runs again. GetCanExchangeCount checks the
 * stored state against the active configuration, and GetRwdRecord fetches and parses the draw
 * history on demand.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Dravinix.MiniJSON;

using Newtonsoft.Json;

namespace Dravinix
{
    public class NewPlaneLotteryProfile : IProfile
    {
        /// <summary>
        /// 兑换碎片
        /// </summary>
        public int Fragment { get; private set; }

        /// <summary>
        /// 总抽奖次数
        /// </summary>
        public int DrawCnt { get; set; }

        /// <summary>
        /// 已兑换位置记录
        /// </summary>
        public Dictionary<int, int> ExchangeDic { get; private set; } = new Dictionary<int, int>();

        public void LoadProfile(Dictionary<string, object> dict)
        {
            if (dict == null) return;
            Fragment = DataUtil.TryGetInt(dict, "fragment");
            DrawCnt = DataUtil.TryGetInt(dict, "drawCnt");
            // Cleared before the refill so slots missing from a new payload drop back to zero
            // instead of keeping stale counts; keys must parse as ints or int.Parse throws.
            ExchangeDic.Clear();
            if (dict.ContainsKey("exc"))
            {
                var excList = DataUtil.TryGetDictionary(dict, "exc");
                foreach (var exc in excList)
                {
                    ExchangeDic.Add(int.Parse(exc.Key), Convert.ToInt32(exc.Value));
                }
            }
        }

        public UniTask<JsonRPCResult> LotteryNewPlane(int times)
        {
            return Client.BlockedRequest("NewPlaneLotteryLogic:LotteryNewPlane", times);
        }

        public UniTask<JsonRPCResult> ExchangeItem(int posId, int cnt)
        {
            return Client.BlockedRequest("NewPlaneLotteryLogic:ExchangeItem", posId, cnt);
        }

        public async UniTask<List<(string reward, DateTime time)>> GetRwdRecord()
        {
            var result = await Client.BlockedRequest("NewPlaneLotteryLogic:GetDrawRecords");
            var json = DataUtil.TryGetString(result, "records", "");
            var list = new List<(string, DateTime)>();
            // A missing or empty records string yields an empty list without parsing.
            if (string.IsNullOrEmpty(json))
            {
                return list;
            }
            var records = Json.Deserialize<List<object>>(json);
            for (var i = 0; i < records.Count; i++)
            {
                // Each record is split as reward|timestamp; the timestamp is parsed with the
                // invariant culture so a '.' decimal separator works under any locale.
                var fields = records[i].ToString().Split('|');
                list.Add((fields[0], TimeUtil.TimestampToLocalTime(double.Parse(fields[1], System.Globalization.CultureInfo.InvariantCulture))));
            }
            
            // Negating the comparison sorts the newest record first.
            list.Sort((time1,time2)=>-time1.Item2.CompareTo(time2.Item2));
            return list;
        }

        public int GetCanExchangeCount()
        {
            var cfg = CfgDataCollection.GetNewPlaneLotteryCfgData();
            var actCfg = cfg.GetActiveConfig();
            if (actCfg == null)
            {
                return 0;
            }
            var items = actCfg.ExchangeItems;
            var cnt = 0;
            for (var i = 0; i < items.Count; i++)
            {
                var unit = items[i];
                // ExchangeDic keys are 1-based slot positions while items is 0-based; a missing
                // slot leaves exchanged at 0.
                ExchangeDic.TryGetValue(i + 1, out var exchanged);
                // A slot counts if its use count is below Item1.Item3 and the balance covers
                // Item1.Item2; each slot adds at most 1, however many exchanges the balance could
                // pay for.
                if (exchanged < unit.Item1.Item3 && Fragment >= unit.Item1.Item2)
                {
                    cnt += 1;
                }
            }
            return cnt;
        }
    }
}
