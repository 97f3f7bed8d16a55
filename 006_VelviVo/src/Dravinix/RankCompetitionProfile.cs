/*
 * Holds rank competition state from a server dictionary: an open flag, purchase counts per
 * category keyed by integer product id, and sub-rank reward statuses per category. The query
 * methods read those maps. The count methods add up claimable sub-rank rewards over categories C,
 * B, A, S and sub-ranks K, V, D. PurchaseFreeGift sends a request and logs an analytics event when
 * it succeeds.
 */
using Cysharp.Threading.Tasks;
using System.Collections.Generic;

namespace Dravinix
{
    public class RankCompetitionProfile : IProfile
    {
        public bool IsOpen { get; private set; }

        /// <summary>
        /// Maps category to product key to purchase count.
        /// </summary>
        private readonly Dictionary<string, Dictionary<int, int>> _iapDict = new Dictionary<string, Dictionary<int, int>>();
        /// <summary>
        /// Maps category to sub-rank key to reward status.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, int>> _subRankRwdDict = new Dictionary<string, Dictionary<string, int>>();
        /// <summary>
        /// These fixed key lists drive the counting; categories or sub-ranks outside them are never
        /// counted.
        /// </summary>
        readonly string[] rankKey = new string[] { "C", "B", "A", "S" };
        readonly string[] subRankKey = new string[] { "K", "V", "D" };
        /// <summary>
        /// Each section changes only when its key is present. A present key clears and rebuilds
        /// that map, and category entries whose value is not a dictionary are skipped.
        /// </summary>
        public void Load(IDictionary<string, object> dict)
        {
            if (dict != null)
            {
                // 是否开启
                if (dict.TryGetValue("isOpen", out object isOpenObj))
                {
                    // Convert.ToBoolean accepts both boolean values and strings such as "true".
                    IsOpen = System.Convert.ToBoolean(isOpenObj);
                }
                // 购买记录
                if (dict.TryGetValue("IapRecord", out var iapRecordObj))
                {
                    _iapDict.Clear();
                    if (iapRecordObj is Dictionary<string, object> iapRoot)
                    {
                        foreach (var kvp in iapRoot)
                        {
                            if (kvp.Value is Dictionary<string, object> iapEntry)
                            {
                                var entryDict = new Dictionary<int, int>();
                                foreach (var pair in iapEntry)
                                {
                                    // Product keys that are not integers are dropped.
                                    if (int.TryParse(pair.Key, out int key))
                                    {
                                        entryDict[key] = System.Convert.ToInt32(pair.Value);
                                    }
                                }
                                _iapDict[kvp.Key] = entryDict;
                            }
                        }
                    }
                }
                // 子段位礼包领取记录
                if (dict.TryGetValue("SubRankRecord", out var subRankRecordObj))
                {
                    _subRankRwdDict.Clear();
                    if (subRankRecordObj is Dictionary<string, object> subRankRoot)
                    {
                        foreach (var kvp in subRankRoot)
                        {
                            if (kvp.Value is Dictionary<string, object> subEntry)
                            {
                                var subRankDict = new Dictionary<string, int>();
                                foreach (var subPair in subEntry)
                                {
                                    subRankDict[subPair.Key] = System.Convert.ToInt32(subPair.Value);
                                }
                                _subRankRwdDict[kvp.Key] = subRankDict;
                            }
                        }
                    }
                }
            }
        }

        // 检查某个子项是否已购买
        public bool IsProductPurchased(string cat, int primaryKey)
        {
            // An unknown category or product, or a count of 0, gives false.
            if (_iapDict.TryGetValue(cat, out var catDict))
            {
                if (catDict.TryGetValue(primaryKey, out int count))
                {
                    return count > 0;
                }
            }
            return false;
        }

        // 购买免费礼包
        public void PurchaseFreeGift(string cat)
        {
            // The analytics event is sent only after the request succeeds.
            Client.BlockedRequest(
                "RankCompetitionLogic:PurchaseFreeGift",
                cat
            ).OnRequestSuccess(t =>
            {
               GA.GameAnalysis.GA_SprintGift(0); 
            });
        }

        // 子段位奖励相关检查方法
        public bool IsSubRankRewardReceived(string cat, string subRankKey)
        {
            if (_subRankRwdDict.TryGetValue(cat, out var catRecord) &&
                catRecord.TryGetValue(subRankKey, out int status))
            {
                return status < 0; // 负值代表已领取
            }
            return false;
        }

        public bool IsSubRankRewardCanReceive(string cat, string subRankKey)
        {
            // Any status other than 1, including 0 and negative values, is not claimable.
            if (_subRankRwdDict.TryGetValue(cat, out var catRecord) &&
                catRecord.TryGetValue(subRankKey, out int status))
            {
                return status == 1; // 1 代表可领取
            }
            return false;
        }

        /// <summary>
        /// Example: C has K=1 and V=-1, and S has D=1, so the total is 2.
        /// </summary>
        public int GetCanReceiveSubRankRewardCount()
        {
            int total = 0;
            foreach (var rankCat in rankKey)
            {
                total += GetCanReceiveSubRankRewardCount(rankCat);
            }
            return total;
        }

        public int GetCanReceiveSubRankRewardCount(string cat)
        {
            int count = 0;
            foreach (string key in subRankKey)
            {
                if (IsSubRankRewardCanReceive(cat, key))
                {
                    count++;
                }
            }
            return count;
        }
    }
}
