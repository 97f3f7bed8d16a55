/*
 * Builds one rank-exchange offer from a "reward|medal|limit" string and its list position. The
 * medal count becomes an "ARMedal" price, so Price and Medal start out equal.
 */
using System;

namespace Dravinix
{
    public class AnniversaryRankExchangeConfig : IMarketRecConfig
    {
        public RewardContentItem Reward { get; set; }
        public int Medal { get; }

        public int Limit { get; set; }
        public int Index { get; }

        public ResCost Price { get; set; }
        public AnniversaryRankExchangeConfig(int index, string info)
        {
            Index = index;
            var infos = info.Split("|");
            Reward = new RewardContentItem(infos[0]);
            Medal = int.Parse(infos[1]);
            Limit = int.Parse(infos[2]);
            Price = new ResCost("ARMedal", Medal);
        }
    }
}
