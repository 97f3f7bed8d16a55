/*
 * Parses the JSON text for one battle mode into plain settings (plane selection limits, score and
 * gold values), two rank-ranged reward tables and per-terrain spawn positions, then answers
 * lookups against them. Load fills every field from one deserialized dictionary. The reward checks
 * and GetBirthPoint only read what Load built, so they need Load to have run first. Each reward
 * lookup scans its list in file order and returns the first entry whose inclusive rank range
 * covers the given rank.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using SimpleJson = Dravinix.MiniJSON.Json;
using Object = System.Object;

// ReSharper disable once CheckNamespace
namespace Dravinix
{
    public class InfiniteBattleCampFlagCfgData : TextCfgData
    {
        /// <summary>
        /// These initial values only hold until Load runs, because Load overwrites each of them
        /// from the JSON.
        /// </summary>
        public int MinSelectPlaneCnt = 2;
        public int MaxSelectPlaneCnt = 6;
        public float Damage2BattleScore = 0.1f;
        public int KillScore;
        public int KillGold;
        public int CaptureFlagScore;
        public int CaptureFlagGold;

        //战团击杀奖励
        private List<InfiniteReward> InfiniteBattleCampRewardList;

        //玩家击杀奖励
        private List<InfiniteReward> InfiniteBattlePlayerRewardList;

        //战地占领出生点
        private Dictionary<TerrainName, List<Coord>> birthPoints;

        public override string ConfigFileName => "infiniteBattleCampFlag";

        protected override void Load(string cfgDataContent)
        {
            var jsonData = SimpleJson.Deserialize(cfgDataContent) as Dictionary<string, object>;
            MinSelectPlaneCnt = jsonData.GetInt("minPlaneCnt");
            MaxSelectPlaneCnt = jsonData.GetInt("maxPlaneCnt");
            Damage2BattleScore = jsonData.GetFloat("damage2Score");
            KillScore = jsonData.GetInt("killScore");
            KillGold = jsonData.GetInt("killGold");
            CaptureFlagScore = jsonData.GetInt("flagScore");
            CaptureFlagGold = jsonData.GetInt("flagGold");
            // Each camp reward entry carries a single rank "rk", so start and end are set equal;
            // rank 3 only matches an entry whose rk is 3.
            InfiniteBattleCampRewardList = new List<InfiniteReward>();
            foreach (Object obj in jsonData["battleCampRewards"] as List<Object>)
            {
                var objRecord = obj as Dictionary<string, object>;
                var infiniteReward = new InfiniteReward();
                infiniteReward.StartRank = objRecord.GetInt("rk");
                infiniteReward.EndRank = infiniteReward.StartRank;
                infiniteReward.RewardScore = objRecord.GetInt("sc");
                infiniteReward.RewardContentItems = new List<RewardContentItem>();
                // The "rwd" value is split on commas, and each piece becomes one RewardContentItem
                // in file order.
                foreach (string itemStr in objRecord["rwd"].ToString().Split(','))
                {
                    var rewardContentItem = new RewardContentItem(itemStr);
                    infiniteReward.RewardContentItems.Add(rewardContentItem);
                }
                InfiniteBattleCampRewardList.Add(infiniteReward);
            }
            
            
            // Player reward entries use an explicit inclusive range from "s" to "e"; for example,
            // s=4 and e=10 covers ranks 4 through 10.
            InfiniteBattlePlayerRewardList = new List<InfiniteReward>();
            foreach (Object obj in jsonData["battlePlayerRewards"] as List<Object>)
            {
                var objRecord = obj as Dictionary<string, object>;
                var infiniteReward = new InfiniteReward();
                infiniteReward.StartRank = objRecord.GetInt("s");
                infiniteReward.EndRank = objRecord.GetInt("e");
                infiniteReward.RewardScore = objRecord.GetInt("sc");
                infiniteReward.RewardContentItems = new List<RewardContentItem>();
                var rewardContentString = objRecord["rwd"].ToString();
                // An empty "rwd" string leaves RewardContentItems as an empty list rather than
                // splitting it.
                if (!string.IsNullOrEmpty(rewardContentString))
                {
                    foreach (string itemStr in rewardContentString.Split(','))
                    {
                        var rewardContentItem = new RewardContentItem(itemStr);
                        infiniteReward.RewardContentItems.Add(rewardContentItem);
                    }
                }

                InfiniteBattlePlayerRewardList.Add(infiniteReward);
            }
            
            // The keys of "aIBirthPoint" must be TerrainName member names, because Enum.Parse
            // throws on any other key. A value that is not an array is skipped, and that terrain
            // then gets no entry.
            birthPoints = new Dictionary<TerrainName, List<Coord>>();
            var birthPointsJsonData = jsonData["aIBirthPoint"] as Dictionary<string, object>;
            foreach (var pair in birthPointsJsonData)
            {
                var terrainId = (TerrainName)Enum.Parse(typeof(TerrainName), pair.Key);
                var birthPointArr = pair.Value as List<Object>;
                if (birthPointArr != null)
                {
                    var tmpBirthPoint = new List<Coord>();
                    foreach (var str in birthPointArr)
                    {
                        // Each string becomes a position through ToVector3, and the rotation of
                        // these spawn points is always zero.
                        var pos = ((string) str).ToVector3();
                        var rot = Vector3.zero;
                        tmpBirthPoint.Add(new Coord(pos, rot));
                    }
                    birthPoints.Add(terrainId, tmpBirthPoint);
                }
            }
        }

        /// <summary>
        /// 检查战团奖励
        /// </summary>
        /// <param name="rank"></param>
        /// <returns></returns>
        public InfiniteReward CheckBattleCampReward(int rank)
        {
            // The first match wins, so overlapping ranges resolve to the earliest entry in the
            // file. Null means no entry covers the rank.
            foreach (var battleReward in InfiniteBattleCampRewardList)
            {
                if (battleReward.StartRank <= rank && rank <= battleReward.EndRank)
                {
                    return battleReward;
                }   
            }
            return null;
        }

        /// <summary>
        /// 检查战士奖励
        /// </summary>
        /// <param name="rank"></param>
        /// <returns></returns>
        public InfiniteReward CheckBattlePlayerReward(int rank)
        {
            // This uses the same first-match, inclusive-range scan over the player table, and
            // returns null when no range covers the rank.
            foreach (var battleReward in InfiniteBattlePlayerRewardList)
            {
                if (battleReward.StartRank <= rank && rank <= battleReward.EndRank)
                {
                    return battleReward;
                }   
            }
            return null;
        }

        public Coord GetBirthPoint(TerrainName terrainName, int idx)
        {
            // An unknown terrain, or an idx at or beyond the list length, falls back to a zero
            // position and zero rotation instead of throwing.
            if (birthPoints.ContainsKey(terrainName) && birthPoints[terrainName].Count > idx)
            {
                return birthPoints[terrainName][idx];
            }
            
            return new Coord(Vector3.zero, Vector3.zero);
        }
    }


    /// <summary>
    /// One row of a reward table: an inclusive rank range, the reward items and a score value.
    /// </summary>
    public class InfiniteReward
    {
        public int StartRank;
        public int EndRank;
        public List<RewardContentItem> RewardContentItems;
        public int RewardScore;
    }
}
