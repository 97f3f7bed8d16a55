/*
 * Loads an anniversary party config made of exchange entries (cost, reward, purchase limit) and a
 * weighted loot table with per-entry caps. CalcLootItem picks a loot deterministically from seed
 * plus playerId, using only the entries still under their cap. Load clears every list first, so
 * reloading replaces the data.
 */
using System;
using System.Collections.Generic;
namespace Dravinix
{
    public class AnniversaryPartyCfgData : TextCfgData
    {
        public DateTime StartTime;
        public DateTime EndTime;

        public int ExchangeCount => _exchangeList.Count;

        protected override void Load(string cfgDataContent)
        {
            Dictionary<string, object> data = MiniJSON.Json.Deserialize(cfgDataContent) as Dictionary<string, object>;
            StartTime = DateTime.Parse(data["st"].ToString());
            EndTime = DateTime.Parse(data["et"].ToString());

            ExchangeItems.Clear();
            _exchangeList.Clear();
            var exchangeList = data["ex"] as List<object>;
            foreach (var item in exchangeList)
            {
                AnniversaryPartyItemData i = new AnniversaryPartyItemData();
                // Each exchange entry is "cost|reward|limit", where cost is a comma list of
                // "item:amount" pairs; for example "A:2,B:1|...|5" gives Items [A, B], Amounts [2,
                // 1] and Limit 5.
                var itemArr = item.ToString().Split("|");
                var cost = itemArr[0].Split(",");
                // The raw cost segment is stored in the same order as _exchangeList, so
                // ExchangeItems[i] matches GetData(i).
                ExchangeItems.Add(itemArr[0]);
                for (int n = 0; n < cost.Length; ++n)
                {
                    string[] i2 = cost[n].Split(":");
                    i.Items.Add(i2[0]);
                    i.Amounts.Add(int.Parse(i2[1]));
                }

                string res = itemArr[1];
                i.Reward = CfgDataUtils.ParseRewardList(res);
                i.Limit = int.Parse(itemArr[2]);
                _exchangeList.Add(i);
            }

            _loots.Clear();
            _lootWeight.Clear();
            _lootLimit.Clear();
            var weightsList = data["w"] as List<object>;
            List<int> weights = new List<int>();
            foreach (var item in weightsList)
            {
                string[] arr = item.ToString().Split("|");
                // Entries whose weight is not an integer are skipped as a whole, which keeps
                // _loots, _lootWeight and _lootLimit parallel.
                if (int.TryParse(arr[1], out var weight))
                {
                    weights.Add(weight);
                    _loots.Add(arr[0]);
                    _lootLimit.Add(int.Parse(arr[2]));//0为不限制
                    _lootWeight.Add(weight);
                }
            }

            
        }

        private List<AnniversaryPartyItemData> _exchangeList = new List<AnniversaryPartyItemData>();
        public List<string> ExchangeItems = new List<string>();

        private List<string> _loots = new List<string>();
        private List<int> _lootWeight = new List<int>();
        private List<int> _lootLimit = new List<int>();

        public override string ConfigFileName => "anniversaryparty";
        
        public bool IsOpen()
        {
            DateTime now = TimeManager.Inst.ServerNowTime;
            return (now < EndTime && now > StartTime);
        }

        public string CalcLootItem(int seed, int playerId, int[] lootList)
        {
            int totalWeight = 0;
            List<int> allows = new List<int>();
            for (int i = 0; i < _lootWeight.Count; ++i)
            {
                // lootList is indexed by loot position and must be at least as long as the loot
                // table. An entry is allowed when it is unlimited or its count is still below its
                // limit.
                if (_lootLimit[i] == 0 || _lootLimit[i] > lootList[i])
                {
                    totalWeight += _lootWeight[i];
                    allows.Add(i);
                }
            }
            List<float> p = new List<float>();
            float sumP = 0;
            foreach (int v in allows)
            {
                // The integer division truncates to per-mille before scaling. With weights 1 and 2
                // (total 3), 1000/3 gives 333, so 0.333, and 2000/3 gives 666, so the running sum
                // is 0.999.
                sumP += 1000 * _lootWeight[v] / totalWeight * 0.001f;
                p.Add(sumP);
            }
            // Returns null if every loot has hit its limit, since allows and p are then empty.
            if (p.Count == 0)
            {
                return null;
            }
            // The last cumulative value is forced to 1 to absorb truncation, so every r up to 0.99
            // matches some entry.
            p[p.Count - 1] = 1f;
            
            // A negative seed + playerId gives a negative r, which always selects the first
            // allowed entry.
            float r = ((seed + playerId) % 100) * 0.01f; // 随机数0.00-0.99
            for (int i = 0; i < p.Count; ++i)
            {
                // The first cumulative bound at or above r wins; with weights 1 and 2, r = 0.40
                // exceeds 0.333 and picks the second loot.
                if (r <= p[i])
                {
                    return _loots[allows[i]];
                }
            }

            return null;
        }

        public AnniversaryPartyItemData GetData(int idx)
        {
            // Throws ArgumentOutOfRangeException when idx is outside the exchange list.
            return _exchangeList[idx];
        }

        public double GetLeftTime()
        {
            var now = TimeManager.Inst.ServerNowTime;
            return (EndTime - now).TotalSeconds;
        }
    }

    /// <summary>
    /// Items and Amounts are parallel lists describing one exchange's cost.
    /// </summary>
    public class AnniversaryPartyItemData
    {
        public List<string> Items = new List<string>();
        public List<int> Amounts = new List<int>();
        public List<RewardContentItem> Reward;
        public int Limit;
    }

}
