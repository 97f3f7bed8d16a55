/*
 * Holds one player's Christmas event progress and turns it into reward states and claimable-reward
 * counts. It compares that progress with the event config from CfgDataCollection. LoadProfile must
 * run first: it parses the login, contribution, tree and exchange sections, and any section whose
 * key is absent keeps its earlier values. The state getters compare stored progress with single
 * config items. Each Get…RewardNum method counts items in CanReceive, and GetRewardNum adds up the
 * four categories. Team reward and exchange states also read live values from ProfileMgr's team
 * and resource profiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dravinix;
using Dravinix.Base;
using Dravinix.MiniJSON;
using Random = UnityEngine.Random;

namespace Dravinix
{
    public class ChristmasActProfile: IProfile
    {
        /// <summary>
        /// Login count read from "amt"; a login reward at index i becomes claimable once this count
        /// exceeds i.
        /// </summary>
        private int _loginCnt;
        /// <summary>
        /// Bitmask of claimed login rewards, where bit i marks reward i as received.
        /// </summary>
        private int _loginRcv;
        private int _contributionTeamRewardRcv;
        /// <summary>
        /// Maps a contribution task index to (progress amount, times received), read from "amt" and
        /// "ct".
        /// </summary>
        private Dictionary<int, (int, int)> _contributionTaskRecord = new();
        
        // tree task
        private int[] _treeLayerRcv = new int[4];
        /// <summary>
        /// Tree task progress and claim flags are parallel lists indexed by a task's Index. They
        /// stay null until a Tree section loads, and the getters treat null as no progress.
        /// </summary>
        private List<int> _treeTaskAmount = null;
        private List<int> _treeTaskRcv = null;
        
        /// <summary>
        /// 兑换记录
        /// </summary>
        private List<int> _exchangeRecord;
        public int ContributionScore { get; private set; }
        public int TreeWish { get; private set; }
        /// <summary>
        /// Bitmask of claimed tree rewards, tested by each reward's Index.
        /// </summary>
        private int _treeRewardRcv { get; set; }
        public List<int> LootList { get; private set; }
        
        /// <summary>
        /// Each section other than "Score" is a JSON string nested inside dict, so it is
        /// deserialized separately, and a section that fails to deserialize to a dictionary is
        /// skipped.
        /// </summary>
        public void LoadProfile(Dictionary<string, object> dict)
        {
            if(dict == null)
                return;
            // login
            if (dict.ContainsKey("Login"))
            {
                var dicLogin = Json.Deserialize<Dictionary<string, object>>(DataUtil.TryGetString(dict, "Login", ""));
                if (dicLogin != null)
                {
                    _loginCnt = DataUtil.TryGetInt(dicLogin, "amt", 0);
                    _loginRcv = DataUtil.TryGetInt(dicLogin, "rcv", 0);
                }
            }
            // contribution
            if(dict.ContainsKey("Score"))
                ContributionScore = DataUtil.TryGetInt(dict, "Score", 0);
            if (dict.ContainsKey("Contribution"))
            {
                var dicContribution = Json.Deserialize<Dictionary<string, object>>(
                    DataUtil.TryGetString(dict, "Contribution", ""));
              
                if (dicContribution != null)
                {
                    // Records are cleared only when a Contribution section parses, so they are
                    // replaced as a whole rather than merged.
                    _contributionTaskRecord.Clear();
                    // "tsk" is normally an object keyed by task-index strings. If it is not, the
                    // else branch accepts a list holding exactly one element and stores it under
                    // index 0; lists of any other length add nothing.
                    var taskRecord = DataUtil.TryGetDictionary(dicContribution, "tsk");
                    if (taskRecord != null)
                    {
                        foreach (var kv in taskRecord)
                        {
                            // A non-dictionary value fails the cast, and a non-numeric key fails
                            // int.Parse. Neither is caught in this method.
                            var recordDic = (Dictionary<string, object>)kv.Value;
                            var amt = DataUtil.TryGetInt(recordDic, "amt", 0);
                            var rcv = DataUtil.TryGetInt(recordDic, "ct", 0);
                            _contributionTaskRecord.Add(int.Parse(kv.Key), (amt, rcv));
                        }
                    }
                    else
                    {
                        var taskList = DataUtil.TryGetList(dicContribution, "tsk");
                        if (taskList?.Count == 1)
                        {
                            // Example: a list [{"amt":5,"ct":1}] yields record 0 = (5, 1).
                            var recordDic = (Dictionary<string, object>)taskList[0];
                            var amt = DataUtil.TryGetInt(recordDic, "amt", 0);
                            var rcv = DataUtil.TryGetInt(recordDic, "ct", 0);
                            _contributionTaskRecord.Add(0, (amt, rcv));
                        }
                    }
                    _contributionTeamRewardRcv = DataUtil.TryGetInt(dicContribution, "team", 0);
                }
            }

            if (dict.ContainsKey("Tree"))
            {
                var dicTree = Json.Deserialize<Dictionary<string, object>>(
                    DataUtil.TryGetString(dict, "Tree", ""));

                if (dicTree != null)
                {
                    TreeWish = DataUtil.TryGetInt(dicTree, "wish", 0);
                    _treeRewardRcv = DataUtil.TryGetInt(dicTree, "rcv", 0);
                    // Marks a 1-based layer as claimed once any reward in a config group has its
                    // bit set. For example, a claimed reward on layer 2 sets _treeLayerRcv[1]; the
                    // break stops at the first claimed item in each group.
                    foreach (var kv in CfgDataCollection.GetChristmasActCfgData().TreeRewards)
                    {
                        foreach (var item in kv.Value)
                        {
                            if (BitMaskUtils.IsBitTrue(_treeRewardRcv, item.Index))
                            {
                                _treeLayerRcv[item.Layer - 1] = 1;
                                break;
                            }
                        }
                    }

                    var dicTask = DataUtil.TryGetDictionary(dicTree, "tsk");
                    _treeTaskAmount = DataUtil.TryGetIntList(dicTask, "amt");
                    _treeTaskRcv = DataUtil.TryGetIntList(dicTask, "rcv");
                }
            }
            
            // exchange
            if (dict.ContainsKey("Exchange"))
            {
                var dic = Json.Deserialize<Dictionary<string, object>>(DataUtil.TryGetString(dict, "Exchange", ""));
                _exchangeRecord = DataUtil.TryGetIntList(dic, "exchange");
                LootList = DataUtil.TryGetIntList(dic, "loot");
            }
        }

        /// <summary>
        /// Each part returns 0 while the event is inactive. Login checks for an active period
        /// instead of IsActive.
        /// </summary>
        public int GetRewardNum()
        {
            return GetLoginRewardNum() + GetContributionRewardNum() + GetTreeRewardNum() + GetExchangeRewardNum();
        }

        public int GetLoginRewardNum()
        {
            if (CfgDataCollection.GetChristmasActCfgData().GetActivePeriod() == null)
                return 0;
            var cfg = CfgDataCollection.GetChristmasActCfgData().LoginRwds;
            int rewardCount = 0;
            for (int i = 0; i < cfg.Count; i++)
            {
                if (GetLoginTaskState(i) == RewardTaskState.CanReceive)
                    rewardCount++;
            }

            return rewardCount;
        }

        /// <summary>
        /// The claimed bit wins over progress. Example: _loginCnt 3 and _loginRcv 0b001 give
        /// Received for index 0, CanReceive for 1 and 2, and NotComplete for 3.
        /// </summary>
        public RewardTaskState GetLoginTaskState(int index)
        {
            if ((_loginRcv & (1 << index)) > 0)
                return RewardTaskState.Received;
            else if(_loginCnt <= index)
                return RewardTaskState.NotComplete;
            else
                return RewardTaskState.CanReceive;
        }
        
        public int GetContributionTaskAmount(int idx)
        {
            if (!_contributionTaskRecord.ContainsKey(idx))
                return 0;
            return _contributionTaskRecord[idx].Item1;
        }
        public int GetContributionTaskRcvCnt(int idx)
        {
            if (!_contributionTaskRecord.ContainsKey(idx))
                return 0;
            return _contributionTaskRecord[idx].Item2;
        }
        /// <summary>
        /// Received is reported only when Limit &gt; 0 and the claim count has reached it. A task
        /// with no limit stays CanReceive whenever its progress covers Amount.
        /// </summary>
        public RewardTaskState GetContributionTaskState(ChristmasActContributionTaskItemData data)
        {
            var idx = data.Index;
            if (!_contributionTaskRecord.ContainsKey(idx))
                return RewardTaskState.NotComplete;
            var amt = _contributionTaskRecord[idx].Item1;
            var rcvCnt = GetContributionTaskRcvCnt(idx);
            if (data.Limit > 0)
            {
                if(rcvCnt >= data.Limit)
                    return RewardTaskState.Received; 
            }
            if(amt >= data.Amount)
                return RewardTaskState.CanReceive;
            return RewardTaskState.NotComplete;
        }

        /// <summary>
        /// Counts how many claims the current progress covers, capped by the remaining limit.
        /// Example: Amount 10, amt 35, Limit 5 and 2 received give min(3, 3) = 3; with Limit 0 the
        /// result is 35 / 10 = 3.
        /// </summary>
        public int GetContributionTaskCanRcvCnt(ChristmasActContributionTaskItemData data)
        {
            var amt = GetContributionTaskAmount(data.Index);
            var rcvCnt = GetContributionTaskRcvCnt(data.Index);
            if (amt < data.Amount)
                return 0;
            if (data.Limit > 0)
            {
                if (rcvCnt >= data.Limit)
                    return 0;
                return Mathf.Min(amt / data.Amount, data.Limit - rcvCnt);
            }
            return amt / data.Amount;
        }
        /// <summary>
        /// Eligibility uses the team's shared ChristmasScore from TeamProfile, not this player's
        /// ContributionScore.
        /// </summary>
        public RewardTaskState GetContributionTeamRewardState(ChristmasActContributionTeamRewardItemData data)
        {
            if (BitMaskUtils.IsBitTrue(_contributionTeamRewardRcv, data.Index))
                return RewardTaskState.Received;
            if(ProfileMgr.TeamProfile.ChristmasScore < data.Score)
                return RewardTaskState.NotComplete;
            return RewardTaskState.CanReceive;
        }
        public int GetContributionRewardNum()
        {
            if(!CfgDataCollection.GetChristmasActCfgData().IsActive())
                return 0;
            return GetContributionBattleTaskRewardNum() + GetContributionSpecialTaskRewardNum() + GetContributionTeamRewardNum();
        }

        /// <summary>
        /// Counts only config tasks with Type 1; GetContributionSpecialTaskRewardNum applies the
        /// same test to Type 2.
        /// </summary>
        public int GetContributionBattleTaskRewardNum()
        {
            var cfg = CfgDataCollection.GetChristmasActCfgData();
            if (!cfg.IsActive())
                return 0;
            var rewardCount = 0;
            foreach (var data in cfg.ContributionTasks)
            {
                if(data.Type != 1)
                    continue;
                if(GetContributionTaskState(data) == RewardTaskState.CanReceive)
                    rewardCount++;
            }

            return rewardCount;
        }
        
        public int GetContributionSpecialTaskRewardNum()
        {
            var cfg = CfgDataCollection.GetChristmasActCfgData();
            if (!cfg.IsActive())
                return 0;
            var rewardCount = 0;
            foreach (var data in cfg.ContributionTasks)
            {
                if(data.Type != 2)
                    continue;
                if(GetContributionTaskState(data) == RewardTaskState.CanReceive)
                    rewardCount++;
            }

            return rewardCount;
        }
        
        public int GetContributionTeamRewardNum()
        {
            var cfg = CfgDataCollection.GetChristmasActCfgData();
            if (!cfg.IsActive())
                return 0;
            var rewardCount = 0;
            foreach (var data in cfg.ContributionTeamRewards)
            {
                if(GetContributionTeamRewardState(data) == RewardTaskState.CanReceive)
                    rewardCount++;
            }

            return rewardCount;
        }

        /// <summary>
        /// Takes a 1-based layer and passes the 0-based index and TreeWish to ReachTreeLayer. A
        /// layer that already has a claimed reward reports Forbid.
        /// </summary>
        private RewardTaskState GetTreeLayerRewardState(int layer)
        {
            var idx = layer - 1;
            if(_treeLayerRcv[idx] == 1)
                return RewardTaskState.Forbid;
            var wish = TreeWish;
            if(!CfgDataCollection.GetChristmasActCfgData().ReachTreeLayer(idx, wish))
                return RewardTaskState.NotComplete;
            return RewardTaskState.CanReceive;
        }
        /// <summary>
        /// A reward's own claimed bit gives Received. Otherwise it takes its layer's state, so the
        /// other rewards on an already claimed layer show Forbid.
        /// </summary>
        public RewardTaskState GetTreeRewardState(ChristmasActTreeRewardItemData data)
        {
            if (BitMaskUtils.IsBitTrue(_treeRewardRcv, data.Index))
                return RewardTaskState.Received;
            return GetTreeLayerRewardState(data.Layer);
        }
        
        public RewardTaskState GetTreeTaskState(ChristmasActTreeTaskItemData data)
        {
            if (_treeTaskAmount == null || _treeTaskRcv == null)
                return RewardTaskState.NotComplete;
            // A nonzero claim entry means received, checked before progress against the task's
            // Amount.
            if(_treeTaskRcv[data.Index] > 0)
                return RewardTaskState.Received;
            if(_treeTaskAmount[data.Index] < data.Amount)
                return RewardTaskState.NotComplete;
            return RewardTaskState.CanReceive;
        }

        public int GetTreeTaskAmount(ChristmasActTreeTaskItemData data)
        {
            if (_treeTaskAmount == null)
                return 0;
            return _treeTaskAmount[data.Index];
        }

        /// <summary>
        /// Counts claimable layers 1 to 4, so a layer with several rewards adds one, and then adds
        /// the claimable tree tasks.
        /// </summary>
        public int GetTreeRewardNum()
        {
            if (!CfgDataCollection.GetChristmasActCfgData().IsActive())
                return 0;
            int rewardCount = 0;
            for (int i = 1; i <= 4; i++)
            {
                if(GetTreeLayerRewardState(i) == RewardTaskState.CanReceive)
                    rewardCount++;
            }

            return rewardCount + GetTreeTaskRewardNum(); 
        }
        public int GetTreeTaskRewardNum()
        {
            if (!CfgDataCollection.GetChristmasActCfgData().IsActive())
                return 0;
            return GetTreeDailyTaskRewardNum() + GetTreeAccumulateTaskRewardNum();
        }
        public int GetTreeDailyTaskRewardNum()
        {
            var cfg = CfgDataCollection.GetChristmasActCfgData();
            if (!cfg.IsActive())
                return 0;
            var rewardCount = 0;
            // TreeTasks entry 1 feeds the daily count here and entry 2 feeds the accumulate count
            // below.
            foreach (var data in cfg.TreeTasks[1])
            {
                if(GetTreeTaskState(data) == RewardTaskState.CanReceive)
                    rewardCount++;
            }
            return rewardCount;
        }
        
        public int GetTreeAccumulateTaskRewardNum()
        {
            var cfg = CfgDataCollection.GetChristmasActCfgData();
            if (!cfg.IsActive())
                return 0;
            var rewardCount = 0;
            foreach (var data in cfg.TreeTasks[2])
            {
                if(GetTreeTaskState(data) == RewardTaskState.CanReceive)
                    rewardCount++;
            }
            return rewardCount;
        }
        /// <summary>
        /// A missing record or an out-of-range index counts as zero exchanges.
        /// </summary>
        public int GetExchangeTimes(int idx)
        {
            if(_exchangeRecord == null)
                return 0;
            if(idx < 0 || idx >= _exchangeRecord.Count)
                return 0;
            return _exchangeRecord[idx];
        }
        /// <summary>
        /// Reaching Limit gives Received, so a Limit of 0 is Received at once. Otherwise the item
        /// is CanReceive only if every cost is covered by MiscResProfile, and the first shortfall
        /// ends the check.
        /// </summary>
        public RewardTaskState GetExchangeState(ChristmasActExchangeItemData data)
        {
            if(GetExchangeTimes(data.Index) >= data.Limit)
                return RewardTaskState.Received;
            bool enough = true;
            foreach (var cost in data.Cost)
            {
                if (ProfileMgr.MiscResProfile.GetResAmount(cost.resId) < cost.amount)
                {
                    enough = false;
                    break;
                }
            }
            if(!enough)
                return RewardTaskState.NotComplete;

            return RewardTaskState.CanReceive;
        }
        public int GetExchangeRewardNum()
        {
            var cfg = CfgDataCollection.GetChristmasActCfgData();
            if (!cfg.IsActive())
                return 0;
            var rewardCount = 0;
            foreach (var data in cfg.Exchanges)
            {
                if(GetExchangeState(data) == RewardTaskState.CanReceive)
                    rewardCount++;
            }

            return rewardCount;
        }
    }
}
