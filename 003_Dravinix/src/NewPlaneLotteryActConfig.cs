/*
 * Builds one lottery activity from a parsed JSON object. It holds a draw window, a longer exchange
 * window, the draw costs, the weighted draw rewards and the exchange offers. Draw weights are
 * normalised into probabilities that sum to about 1. The time checks compare against either the
 * draw end or the exchange end, depending on the isEx flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix;

namespace Dravinix
{
    public class NewPlaneLotteryActConfig
    {
        public DateTime StartT { get; private set; }
        public DateTime EndT { get; private set; }
        public DateTime ExEndT { get; private set; }
        public int SingleCost { get; private set; }
        public int TimesCost { get; private set; }

        public int id { get; private set; }

        /// <summary>
        /// Requires at least one draw reward, and takes k2 from the first one.
        /// </summary>
        public string PlaneId => DrawRewards[0].k2;

        // 抽飞机消耗
        public List<RewardContentItem> DrawRewards { get; private set; } = new List<RewardContentItem>();
        public List<float> DrawProb { get; private set; } = new List<float>();

        // 兑换飞机需要兑换物品
        public List<Tuple<(RewardContentItem, int maxCnt, int cost)>> ExchangeItems { get; private set; } =
            new List<Tuple<(RewardContentItem, int maxCnt, int cost)>>();

        public NewPlaneLotteryActConfig(Dictionary<string, object> dataDic)
        {
            // [ {
            //      "beginTime": "2021/7/12 0:00:00",
            //      "endTime": "2021/7/18 23:59:59",
            //      "exEndTime": "2021/7/25 23:59:59",
            //      "id": 1,
            //      "single": 1,
            //      "times": 8,
            //      "reward": "Plane_11111|10000,Gift_26008|20000,Plane_14001|40000,Plane_13001|60000,Gift_98008|80000",
            //      "exchange": "Gift_26008|0|15"
            //     }, ...
            // ]
            StartT = DateTime.Parse((string) dataDic["startTime"]);
            EndT = DateTime.Parse((string) dataDic["endTime"]);
            ExEndT = DateTime.Parse((string) dataDic["exEndTime"]);
            id = dataDic.TryGetInt("id", 0);
            SingleCost = dataDic.TryGetInt("single", 0);
            TimesCost = dataDic.TryGetInt("times", 0);
            // Entries are item|weight pairs separated by commas. An empty string still splits into
            // one empty entry, which has no weight part, so strings[1] throws.
            string[] rewards = dataDic.TryGetString("reward", "").Split(',');
            float totalWeight = 0;
            DrawProb.Clear();
            for (int i = 0; i < rewards.Length; i++)
            {
                string[] strings = rewards[i].Split('|');
                DrawRewards.Add(new RewardContentItem(strings[0]));
                // The invariant culture makes a '.' decimal point parse the same way whatever the
                // device locale is.
                float weight = float.Parse(strings[1], System.Globalization.CultureInfo.InvariantCulture);
                DrawProb.Add(weight);
                totalWeight += weight;
            }

            // Each weight becomes weight divided by the total, rounded to 4 places, so weights 1
            // and 3 give 0.25 and 0.75. If every weight is 0, the division yields NaN.
            DrawProb = DrawProb.Select(weight => (float) Math.Round(weight / totalWeight, 4)).ToList();
            // Exchange entries are item|maxCnt|cost, and both numbers must parse as ints.
            string[] exchanges = dataDic.TryGetString("exchange", "").Split(',');
            foreach (string t in exchanges)
            {
                string[] strings = t.Split('|');
                ExchangeItems.Add(new Tuple<(RewardContentItem, int maxCnt, int cost)>(
                    (
                        new RewardContentItem(strings[0]),
                        int.Parse(strings[1]),
                        int.Parse(strings[2])
                    )
                ));
            }
        }

        /// <summary>
        /// 是否活动开启中
        /// </summary>
        public bool IsActive(DateTime now, bool isEx = false)
        {
            // Both bounds are exclusive, so a time equal to StartT or to the end time counts as
            // inactive.
            if ((now > StartT))
            {
                DateTime endTime = isEx ? ExEndT : EndT;
                if (now < endTime)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gives the seconds from the trusted client clock to the chosen end time. The result is
        /// negative once that end has passed.
        /// </summary>
        public double GetLeftTime(bool isEx = false)
        {
            // 可兑换期间仍显示抽奖按钮和时间
            return ((isEx ? ExEndT : EndT) - MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime)
                .TotalSeconds;
        }
    }
}
