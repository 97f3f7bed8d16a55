/*
 * Parses a JSON config of periods, rank rewards and task rewards, then answers lookups against the
 * server clock. Load clears and refills three collections: (index, start, end) period triples,
 * rank-keyed lists of per-period reward lists, and id-keyed lists of (requirement, rewards) pairs.
 * Period boundaries are day offsets from a caller-supplied creation timestamp, so each caller can
 * be in a different period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix.MiniJSON;
using Dravinix;

namespace Dravinix {
    public class RecruitsActCfgData : TextCfgData {
        public override string ConfigFileName {
            get { return "recruitsActData"; }
        }

        // 活动持续时间
        private List<(int, int, int)> durationList = new List<(int, int, int)> {};
        // 活动排行榜奖励
        private Dictionary<int, List<List<RewardContentItem>>> rankRewardDic = new Dictionary<int, List<List<RewardContentItem>>> {};
        // 活动任务奖励
        private Dictionary<int, List<(int, List<RewardContentItem>)>> taskDic = new Dictionary<int, List<(int, List<RewardContentItem>)>> {};
        protected override void Load(string txt) {
            Dictionary<string, object> itemDict = (Dictionary<string, object>)Json.Deserialize(txt);
            
            // 持续时间
            List<object> periodList = DataUtil.TryGetList(itemDict, "dur");
            durationList.Clear();
            for (int i = 0; i < periodList.Count; ++i) {
                Dictionary<string, object> dict = periodList[i] as Dictionary<string, object>;
                durationList.Add((DataUtil.TryGetInt(dict, "idx"),DataUtil.TryGetInt(dict, "s"),DataUtil.TryGetInt(dict, "e")));
            }


            // 排行榜奖励
            Dictionary<string, object> rankRewards = DataUtil.TryGetDictionary(itemDict, "rwdRank");
            rankRewardDic.Clear();
            foreach (var item in rankRewards) {
                // Each '/' segment holds one period's rewards and is parsed by
                // CfgDataUtils.ParseRewardList. A segment's position in the list is the idx that
                // GetRankRwdList reads.
                string[] periodRewards = item.Value.ToString().Split('/');
                List<List<RewardContentItem>> periodRewardList = new List<List<RewardContentItem>>();
                for(int i = 0; i < periodRewards.Length; i++) {
                    periodRewardList.Add(CfgDataUtils.ParseRewardList(periodRewards[i]));
                }
                // The JSON key must parse as an integer rank, or int.Parse throws and the load
                // stops.
                rankRewardDic.Add(int.Parse(item.Key), periodRewardList);
            }

            // 任务奖励
            Dictionary<string, object> taskInfo = DataUtil.TryGetDictionary(itemDict, "task");
            taskDic.Clear();
            foreach (var item in taskInfo) {
                // The value needs at least five '/' parts: task indices, first state label, first
                // state rewards, second state label, second state rewards. Fewer parts throw an
                // IndexOutOfRangeException.
                string[] periodReward = item.Value.ToString().Split('/');
                string[] taskIndex = periodReward[0].Split(',');
                string state1 = periodReward[1];
                string[] rewardState1 = periodReward[2].Split(',');
                string state2 = periodReward[3];
                string[] rewardState2 = periodReward[4].Split(',');
                List<(int,List<RewardContentItem>)> periodRewardList = new List<(int, List<RewardContentItem>)>();
                // Task i joins both states' i-th entries. For example, "1,2/x/5,6/y/7,8" gives (1,
                // "x:5,y:7") and (2, "x:6,y:8"). Both reward columns need at least as many entries
                // as there are task indices.
                for(int i = 0; i < taskIndex.Length; i++) {
                    periodRewardList.Add((
                        int.Parse(taskIndex[i]),
                        CfgDataUtils.ParseRewardList(state1 + ":" + rewardState1[i] + "," + state2 + ":" + rewardState2[i])    
                    ));
                }
                taskDic.Add(int.Parse(item.Key), periodRewardList);
            }
        }

        public List<int> rankList
        {
            // Builds a new list of the rank keys on each read, in dictionary enumeration order.
            get => rankRewardDic.Keys.ToList();
        }

        public List<RewardContentItem> GetRankRwdList(int idx, int rank)
        {
            // An unknown rank returns a new empty list. For a known rank, an idx outside its
            // period count throws.
            rankRewardDic.TryGetValue(rank, out List<List<RewardContentItem>> rewards);
            if (rewards != null)
            {
                return rewards[idx];
            }
            return new List<RewardContentItem>();
        }

        public List<(int req, List<RewardContentItem> rewards)> GetTaskInfo(int id)
        {
            // Returns null when the id is absent.
            taskDic.TryGetValue(id, out List<(int, List<RewardContentItem>)> item);
            return item;
        }

        public int GetActivePeriodId(int createAt)
        {
            double curTime = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            for (int i = 0; i < durationList.Count; ++i) {
                // For example, createAt 1000 and entry (2,3,5) are active when 260200 <= now <
                // 433000, which returns 2. The first matching entry wins, and 0 means no period
                // matches.
                if(curTime >= (createAt + durationList[i].Item2 * 86400) && curTime < (createAt + durationList[i].Item3 * 86400))
                {
                    return durationList[i].Item1;
                }
            }
            return 0;
        }

        public double GetPeriodLeftTime(int id, bool isOpenLeft, int createAt)
        {
            double curTime = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            // Here id is a position in durationList, not the stored period id. isOpenLeft uses the
            // end day, giving seconds until close; otherwise it uses the start day, giving seconds
            // until open. The result is negative once that moment has passed.
            int time = isOpenLeft ? durationList[id].Item3 : durationList[id].Item2;
            return createAt + time * 86400 - curTime;
        }
    }
}
