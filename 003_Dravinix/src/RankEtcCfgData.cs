/*
 * Holds per-rank settings for ranked play, keyed by rank number. For each rank it stores the medal
 * threshold, gold per win and per kill in 1v1, 2v2 and 4v4, BP request and donation caps per plane
 * category, free gold and chips, and settlement rewards. Load fills dataDic and records, for
 * categories C, B, A and S, the rank at which requests first appear. Every getter goes through
 * GetRankEtcCfgItem, which clamps the rank and substitutes a fallback item when it is missing.
 * GetRank maps a medal count back to a rank.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// 排位赛杂项信息
    /// </summary>
    public class RankEtcCfgData : TextCfgData
    {
        private Dictionary<int, RankEtcCfgItem> dataDic;
        private Dictionary<PlaneCategory, int> requestNeedRankLevelDic;

        public override string ConfigFileName => "rankEtcData";
        public int MaxRank { get; private set; }

        protected override void Load(string text)
        {
            // Both caches are reset so a reload does not keep ranks or thresholds from the
            // previous text.
            dataDic.Clear();
            ResetNeedRankLevelDic(requestNeedRankLevelDic);
            MaxRank = 0;
            var jDic = MiniJSON.Json.Deserialize(text) as Dictionary<string, object>;
            foreach (var kv in jDic)
            {
                var rankValue = int.Parse(kv.Key);
                var item = new RankEtcCfgItem();
                // This local shadows the field, so the final insert must go through this.dataDic.
                var dataDic = kv.Value as Dictionary<string, object>;
                item.rank = rankValue;
                item.minMedal = dataDic.TryGetInt("minMedal", 0);
                item.Rwd_win = dataDic.TryGetInt("winRwd", 0);
                item.Rwd_1 = dataDic.TryGetInt("1v1Rwd", 0);
                item.Rwd_2 = dataDic.TryGetInt("2v2Rwd", 0);
                item.Rwd_3 = dataDic.TryGetInt("4v4Rwd", 0);
                var bpRequestDic = dataDic.TryGetDictionary("bpReq");
                foreach (var reqKv in bpRequestDic)
                {
                    // Keys must be PlaneCategory names. Only C, B, A and S are seeded in
                    // requestNeedRankLevelDic, so any other category would throw at the lookup
                    // below.
                    var catgory = (PlaneCategory)System.Enum.Parse(typeof(PlaneCategory), reqKv.Key);
                    var value = int.Parse(reqKv.Value.ToString());
                    // The threshold records the first rank, in JSON key order, whose request value
                    // is positive. It is the lowest such rank only when ranks are listed in
                    // ascending order.
                    item.bpRequestDic.Add(catgory, value);
                    //记录最低等级
                    if (requestNeedRankLevelDic[catgory] == 0 && value > 0) requestNeedRankLevelDic[catgory] = rankValue;
                }
                var bpDonateDic = dataDic.TryGetDictionary("bpDon");
                foreach (var donKv in bpDonateDic)
                {
                    // "dl" in the donation block is the overall donate limit, not a category, so
                    // it is read separately below.
                    if (donKv.Key == "dl") continue;
                    var catgory = (PlaneCategory)System.Enum.Parse(typeof(PlaneCategory), donKv.Key);
                    var value = int.Parse(donKv.Value.ToString());
                    item.bpDonateDic.Add(catgory, value);
                }
                item.DonateLimit = bpDonateDic.TryGetInt("dl", 0);
                item.FreeGold = dataDic.TryGetInt("fg", 0);
                item.FreeChip = dataDic.TryGetInt("fc", 0);

                if (rankValue > MaxRank) MaxRank = rankValue;
                // keyBoundsRwd is read with the indexer, so a rank entry without it throws.
                item.KeyBoundsRwd = CfgDataUtils.ParseRewardList(dataDic["keyBoundsRwd"].ToString());

                this.dataDic.Add(rankValue, item);
            }
        }

        private void ResetNeedRankLevelDic(Dictionary<PlaneCategory, int> dict)
        {
            dict[PlaneCategory.C] = 0;
            dict[PlaneCategory.B] = 0;
            dict[PlaneCategory.A] = 0;
            dict[PlaneCategory.S] = 0;
        }

        /// <summary>
        /// 获得本地配置里，这个机型出现上升请求/捐献机型的最低段位。API返回的数据不用管，必定符合配置
        /// </summary>
        /// <param name="cat"></param>
        /// <returns></returns>
        public int GetRequestBpNeedRankLevel(PlaneCategory cat)
        {
            // 0 means no loaded rank allows requests for that category.
            if (requestNeedRankLevelDic.ContainsKey(cat)) return requestNeedRankLevelDic[cat];
            return 0;
        }

        public RankEtcCfgData()
        {
            dataDic = new Dictionary<int, RankEtcCfgItem>();
            // Pre-seeding the four categories lets Load index them directly.
            requestNeedRankLevelDic = new Dictionary<PlaneCategory, int>(4)
            {
                { PlaneCategory.C, 0 },
                { PlaneCategory.B, 0 },
                { PlaneCategory.A, 0 },
                { PlaneCategory.S, 0 }
            };
        }

        public RankEtcCfgItem GetRankEtcCfgItem(int rank)
        {
            // Out-of-range ranks fall back to the ends; e.g. with ranks 1 to 20 loaded, 0 reads
            // rank 1 and 25 reads rank 20.
            rank = Mathf.Clamp(rank, 1, MaxRank);
            RankEtcCfgItem item = null;
            dataDic.TryGetValue(rank, out item);
            // A rank missing inside the range, or any rank before loading, yields a fresh item
            // with every reward 0, empty BP dictionaries and a null KeyBoundsRwd.
            if (item == null)
            {
                //null的时候返回一个最高VS要求的
                item = new RankEtcCfgItem();
                item.minMedal = 999999;
            }
            return item;
        }
        public int GetRank(int medal)
        {
            // Non-positive medals mean rank 0. Otherwise the result is the highest rank whose
            // minMedal is reached, with 1 as the floor. Example: thresholds 0, 100 and 250 for
            // ranks 1 to 3 give rank 2 for 180 medals.
            if (medal <= 0) return 0;

            var level = 0;

            //遍历
            foreach (var kv in dataDic)
            {
                var item = kv.Value;
                var vsPoint = item.minMedal;
                if (medal >= vsPoint)
                {
                    var rank = item.rank;
                    if (level < rank)
                    {
                        level = rank;
                    }
                }
            }

            if (level >= 1) return level;

            return 1;
        }

        public int GetMinVSPoint(int rank)
        {
            return GetRankEtcCfgItem(rank).minMedal;
        }

        public int GetPvPWinRwdGold(int rank)
        {
            return GetRankEtcCfgItem(rank).Rwd_win;
        }

        public int Get1v1KillGold(int rank)
        {
            return GetRankEtcCfgItem(rank).Rwd_1;
        }

        public int Get2v2KillGold(int rank)
        {
            return GetRankEtcCfgItem(rank).Rwd_2;
        }

        public int Get4v4KillGold(int rank)
        {
            return GetRankEtcCfgItem(rank).Rwd_3;
        }

        public int GetBpRequestLimit(int rank, PlaneCategory catgory)
        {
            var item = GetRankEtcCfgItem(rank);
            var dict = item.bpRequestDic;
            // Categories absent from the rank's bpReq block give 0.
            if (dict != null && dict.ContainsKey(catgory))
            {
                return dict[catgory];
            }
            return 0;
        }
        public int GetBpDonateLimit(int rank, PlaneCategory catgory)
        {
            var item = GetRankEtcCfgItem(rank);
            var dict = item.bpDonateDic;
            if (dict != null && dict.ContainsKey(catgory))
            {
                return dict[catgory];
            }
            return 0;
        }

        public int GetDonateLimit(int rank)
        {
            var item = GetRankEtcCfgItem(rank);
            return item.DonateLimit;
        }


        public int GetFreeGold(int rank)
        {
            var item = GetRankEtcCfgItem(rank);
            return item.FreeGold;
        }

        public int GetFreeChip(int rank)
        {
            var item = GetRankEtcCfgItem(rank);
            return item.FreeChip;
        }

        public int GetMedal(int medal)
        {
            // -1 is turned into 100; every other value, including other negatives, passes through
            // unchanged.
            if (medal == -1) return 100;
            return medal;
        }
    }//class end

    public class RankEtcCfgItem
    {
        /// <summary>
        /// 段位
        /// </summary>
        public int rank;

        /// <summary>
        /// 排位赛该段位的起始动态分数
        /// </summary>
        public int minMedal;

        /// <summary>
        /// Pvp胜利获得金币量
        /// </summary>
        public int Rwd_win;

        /// <summary>
        /// 1v1击杀获得金币量
        /// </summary>
        public int Rwd_1;

        /// <summary>
        /// 2v2击杀获得金币量
        /// </summary>
        public int Rwd_2;

        /// <summary>
        /// 4v4击杀获得金币量
        /// </summary>
        public int Rwd_3;

        /// <summary>
        /// 各个种类BP上限
        /// </summary>
        public Dictionary<PlaneCategory, int> bpRequestDic = new Dictionary<PlaneCategory, int>();

        /// <summary>
        /// 各个种类BP捐献量
        /// </summary>
        public Dictionary<PlaneCategory, int> bpDonateDic = new Dictionary<PlaneCategory, int>();

        /// <summary>
        /// 最大捐献量
        /// </summary>
        public int DonateLimit;

        /// <summary>
        /// 排位赛提供的免费金币
        /// </summary>
        public int FreeGold;

        /// <summary>
        /// 排位赛提供的免费纳米芯片
        /// </summary>
        public int FreeChip;

        /// <summary>
        /// 排位赛结算时额外发送的奖励
        /// </summary>
        public List<RewardContentItem> KeyBoundsRwd;
    }
}//namespace end
