/*
 * Holds the player's anniversary-rank event state and wraps its server calls. LoadProfile fills
 * the score array, the medal count and several dictionaries from a server dictionary, most of them
 * sent as JSON strings with one-based keys, while the getters take zero-based indexes and add one
 * before lookup. The action methods send blocked requests and only react to success with reward
 * popups or analytics; none of them edit the loaded dictionaries, which change only when
 * LoadProfile runs again. Rank data follows its own path: GetRankInfoAsync fetches the rank and
 * score list for a tab and caches them for sixty seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using GA;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class AnniversaryRankProfile : IProfile
    {
        public int Medal { get; private set; }

        /// <summary>
        /// Four slots filled from Score0 to Score3; a missing key leaves that slot at its previous
        /// value.
        /// </summary>
        public int[] ScoreArr { get; } = new int[4];

        /// <summary>
        /// Keyed by act number plus one; inner keys are "free" or the IAP config value as text, and
        /// values are buy counts read by GetGiftBuyCount.
        /// </summary>
        private readonly Dictionary<int, Dictionary<string, int>> _giftDic = new();
        private readonly Dictionary<int, int> _boxOpenDic = new();
        private readonly Dictionary<int, int> _exchangeDic = new();
        /// <summary>
        /// Act number plus one maps to task number plus one, then to the progress amount, so tab 0
        /// task 2 lives at [1][3].
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, int>> _taskDic = new();
        /// <summary>
        /// Act number plus one maps to a bit mask of received tasks, tested in GetTaskState.
        /// </summary>
        private readonly Dictionary<int, int> _taskRcv = new();
        /// <summary>
        /// Per-tab server timestamp of the last GetRank fetch; these three rank dictionaries use
        /// the zero-based tab index as key, unlike the loaded ones.
        /// </summary>
        private readonly Dictionary<int, double> _rankRefreshTimeDic = new(4);
        private readonly Dictionary<int, int> _rankDic = new();
        private readonly Dictionary<int, List<int>> _rankScoreDic = new();

        /// <summary>
        /// Each section updates only when its key is present, so a partial dictionary leaves other
        /// state untouched; a present section clears its dictionary before rebuilding, and a JSON
        /// value that is not an object leaves it empty.
        /// </summary>
        public void LoadProfile(Dictionary<string, object> dict)
        {
            if (dict == null)
            {
                return;
            }

            if (dict.ContainsKey("Score0"))
            {
                ScoreArr[0] = dict.TryGetInt("Score0");
            }

            if (dict.ContainsKey("Score1"))
            {
                ScoreArr[1] = dict.TryGetInt("Score1");
            }

            if (dict.ContainsKey("Score2"))
            {
                ScoreArr[2] = dict.TryGetInt("Score2");
            }

            if (dict.ContainsKey("Score3"))
            {
                ScoreArr[3] = dict.TryGetInt("Score3");
            }

            if (dict.ContainsKey("Medal"))
            {
                Medal = dict.TryGetInt("Medal");
            }


            if (dict.ContainsKey("TaskRcv"))
            {
                var json = Json.Deserialize(dict.TryGetString("TaskRcv")) as Dictionary<string, object>;
                _taskRcv.Clear();
                if (json != null)
                {
                    foreach (var (key, value) in json)
                    {
                        _taskRcv.Add(int.Parse(key), int.Parse(value.ToString()));
                    }
                }
            }

            if (dict.ContainsKey("Task"))
            {
                var json = Json.Deserialize(dict.TryGetString("Task")) as Dictionary<string, object>;
                _taskDic.Clear();
                if (json != null)
                {
                    foreach (var (key, value) in json)
                    {
                        // Non-object entries are skipped here, whereas the Gift section below
                        // casts directly and throws on them.
                        if (value is Dictionary<string, object> kvs)
                        {
                            var newKv = new Dictionary<int, int>();
                            foreach (var (taskKey, amount) in kvs)
                            {
                                try
                                {
                                    newKv[int.Parse(taskKey)] = int.Parse(amount.ToString());
                                }
                                catch (OverflowException e)
                                {
                                    newKv[int.Parse(taskKey)] = int.MaxValue;
                                }
                            }

                            _taskDic.Add(int.Parse(key), newKv);
                        }
                    }
                }
            }

            if (dict.ContainsKey("Gift"))
            {
                var json = Json.Deserialize(dict.TryGetString("Gift")) as Dictionary<string, object>;
                _giftDic.Clear();
                if (json != null)
                {
                    foreach (var (key, value) in json)
                    {
                        var kvs = (Dictionary<string, object>)value;
                        var ccVal = new Dictionary<string, int>();
                        foreach (var (label, v) in kvs)
                        {
                            ccVal[label] = int.Parse(v.ToString());
                        }

                        _giftDic.Add(int.Parse(key), ccVal);
                    }
                }
            }

            if (dict.ContainsKey("BoxOpen"))
            {
                var json = Json.Deserialize(dict.TryGetString("BoxOpen")) as Dictionary<string, object>;
                _boxOpenDic.Clear();
                if (json != null)
                {
                    foreach (var (key, value) in json)
                    {
                        _boxOpenDic[int.Parse(key)] = int.Parse(value.ToString());
                    }
                }
            }

            if (dict.ContainsKey("Exchange"))
            {
                var json = Json.Deserialize(dict.TryGetString("Exchange")) as Dictionary<string, object>;
                _exchangeDic.Clear();
                if (json != null)
                {
                    foreach (var (key, value) in json)
                    {
                        _exchangeDic[int.Parse(key)] = int.Parse(value.ToString());
                    }
                }
            }
        }

        public async UniTask<JsonRPCResult> GetTopPlayers(int actIndex)
        {
            return await Client.BlockedRequest("AnniversaryRankLogic:GetTopPlayers", actIndex);
        }

        /// <summary>
        /// Fire-and-forget: callers cannot await it, and the analytics event is logged only after a
        /// successful response.
        /// </summary>
        public async void BuyScoreBox(int actIndex)
        {
            var result = await Client.BlockedRequest("AnniversaryRankLogic:BuyScoreBox", actIndex);
            if (!result.Success)
            {
                return;
            }

            GameAnalysis.GA_AnniversaryEasterEgg(actIndex);
        }

        public void Exchange(int index, int count)
        {
            // The success callback is empty, so _exchangeDic and Medal only show the exchange
            // after the next LoadProfile.
            Client.BlockedRequest("AnniversaryRankLogic:Exchange", index, count).OnRequestSuccess(result => { });
        }

        public void ReceiveFreeGift(int actIndex)
        {
            // On success the reward popup shows the configured FreeGift items rather than anything
            // read from the response.
            Client.BlockedRequest("AnniversaryRankLogic:ReceiveFreeGift", actIndex).OnRequestSuccess(result =>
            {
                var rewardItems = CfgDataCollection.GetAnniversaryRankCfgData().FreeGift;
                GameAnalysis.GA_SprintGift(0);
                VelviVo.PageHepler.Workflow_ShowRewardBalance(rewardItems);
            });
        }

        /// <summary>
        /// A missing act or a missing task both yield 0, since TryGetValue leaves amount at its
        /// default.
        /// </summary>
        public int GetTaskAmount(int tabIndex, int taskIndex)
        {
            if (!_taskDic.TryGetValue(tabIndex + 1, out var kvs))
            {
                return 0;
            }

            kvs.TryGetValue(taskIndex + 1, out var amount);
            return amount;
        }

        /// <summary>
        /// Checks run in priority order: a set received bit wins over everything, reached progress
        /// returns Pick even outside the time window, and only then is server time compared with
        /// the act's start and end.
        /// </summary>
        public RewardTaskState GetTaskState(int actIndex, int taskIndex)
        {
            // Example: rcvMask 5 (binary 101) means tasks 0 and 2 are received.
            if (_taskRcv.TryGetValue(actIndex + 1, out var rcvMask) && (rcvMask & (1 << taskIndex)) > 0)
            {
                return RewardTaskState.Received;
            }

            // actIndex and taskIndex index the config lists directly, so out-of-range values throw
            // here.
            var actConfig = CfgDataCollection.GetAnniversaryRankCfgData().ActList[actIndex];
            var taskConfig = actConfig.TaskList[taskIndex];
            if (GetTaskAmount(actIndex, taskIndex) >= taskConfig.Amount)
            {
                return RewardTaskState.Pick;
            }

            var now = TimeManager.Inst.ServerNowTime;
            if (now < actConfig.StartTime)
            {
                return RewardTaskState.Wait;
            }

            // A time equal to StartTime or EndTime falls through to Playing.
            if (now > actConfig.EndTime)
            {
                return RewardTaskState.TimeOut;
            }

            return RewardTaskState.Playing;
        }

        public void ReceiveTask(int actIndex, int taskIndex)
        {
            // As in ReceiveFreeGift, the reward shown comes from the task config, and _taskRcv is
            // not updated locally.
            Client.BlockedRequest("AnniversaryRankLogic:ReceiveTask", actIndex, taskIndex).OnRequestSuccess(_ =>
            {
                var taskConfig = CfgDataCollection.GetAnniversaryRankCfgData().GetTaskConfig(actIndex, taskIndex);
                VelviVo.PageHepler.Workflow_ShowRewardBalance(new List<RewardContentItem>() { taskConfig.RewardItem });
                GameAnalysis.GA_AnniversaryTask(actIndex, taskIndex);
            });
        }

        /// <summary>
        /// Serves the cached rank while less than 60 seconds of server time have passed since the
        /// last fetch; a tab never fetched has refreshTime 0, so it fetches. Example: fetched at
        /// 1000, a call at 1059 returns the cache and one at 1060 requests again.
        /// </summary>
        public async UniTask<int> GetRankInfoAsync(int tabIndex)
        {
            _rankRefreshTimeDic.TryGetValue(tabIndex, out var refreshTime);
            double now = TimeManager.Inst.ServerTimestamp;
            if (now < refreshTime + 60)
            {
                return GetCacheRank(tabIndex);
            }

            var data = await Client.BlockedRequest("AnniversaryRankLogic:GetRank", tabIndex);
            int rank = data.TryGetInt("Rank");
            // Scores are parsed from text and sorted highest first; if the response has no Score
            // list, null is cached and GetScoreList returns null.
            var scores = data.TryGetList("Score")
                ?.Select(entry => int.Parse(entry.ToString()))
                .OrderByDescending(score => score).ToList();
            _rankRefreshTimeDic[tabIndex] = now;
            _rankDic[tabIndex] = rank;
            _rankScoreDic[tabIndex] = scores;
            return rank;
        }

        /// <summary>
        /// Returns null for a tab never fetched by GetRankInfoAsync; it is keyed by the same
        /// zero-based tab index whatever the parameter is called.
        /// </summary>
        public List<int> GetScoreList(int actIndex)
        {
            _rankScoreDic.TryGetValue(actIndex, out var scores);
            return scores;
        }

        public int GetCacheRank(int tabIndex)
        {
            _rankDic.TryGetValue(tabIndex, out var rank);
            return rank;
        }

        public int GetExchangeNum(int index)
        {
            _exchangeDic.TryGetValue(index + 1, out var count);
            return count;
        }

        /// <summary>
        /// Index 0 is the free gift, looked up under the label "free"; a higher index uses
        /// IAP[index] from config as the label. An unknown act or label gives 0.
        /// </summary>
        public int GetGiftBuyCount(int actIndex, int index)
        {
            if (!_giftDic.TryGetValue(actIndex + 1, out var kvs))
            {
                return 0;
            }

            string label = "free";
            if (index > 0)
            {
                label = CfgDataCollection.GetAnniversaryRankCfgData().IAP[index].ToString();
            }

            kvs.TryGetValue(label, out var buyCount);
            return buyCount;
        }

        public int GetBoxOpenCount(int actIndex)
        {
            _boxOpenDic.TryGetValue(actIndex + 1, out var openCount);
            return openCount;
        }

        public int GetRewardNum(int actIndex)
        {
            // Badge count: one for an unclaimed free gift plus the tasks ready to claim.
            return (HasFreeGift(actIndex) ? 1 : 0) + GetTaskRewardNum(actIndex);
        }

        /// <summary>
        /// A negative actIndex means whichever act is active; a non-negative one must match the
        /// active act or the result is 0, as it is when no act is active.
        /// </summary>
        public int GetTaskRewardNum(int actIndex)
        {
            var activeActIndex = CfgDataCollection.GetAnniversaryRankCfgData().GetActiveActIndex();
            if (activeActIndex < 0)
            {
                return 0;
            }

            if (actIndex >= 0 && activeActIndex != actIndex)
            {
                return 0;
            }

            int pickCount = 0;
            var taskList = CfgDataCollection.GetAnniversaryRankCfgData().GetTaskList(activeActIndex);
            for (int i = 0; i < taskList.Count; i++)
            {
                // Counts only Pick states; received and unfinished tasks are ignored.
                if (ProfileMgr.AnniversaryRankProfile.GetTaskState(activeActIndex, i) == RewardTaskState.Pick)
                {
                    pickCount++;
                }
            }

            return pickCount;
        }

        public bool HasFreeGift(int actIndex)
        {
            var activeActIndex = CfgDataCollection.GetAnniversaryRankCfgData().GetActiveActIndex();
            if (activeActIndex < 0)
            {
                return false;
            }

            if (actIndex >= 0 && activeActIndex != actIndex)
            {
                return false;
            }

            // The free gift is available while its buy count for the active act is zero or less.
            return GetGiftBuyCount(activeActIndex, 0) <= 0;
        }

        /// <summary>
        /// Counts exchange items that are affordable and under their limit, using zero-based config
        /// positions that GetExchangeNum shifts by one. Each item is judged against the full Medal
        /// balance on its own. Example: Medal 50, cost 30 and Limit 2 counts after one exchange but
        /// not after two.
        /// </summary>
        public int GetCanExchangeCount()
        {
            int exchangeCount = 0;
            var exchangeItems = CfgDataCollection.GetAnniversaryRankCfgData().ExchangeItems;
            for (int i = 0; i < exchangeItems.Count; i++)
            {
                var exchangeConfig = exchangeItems[i];
                int cost = exchangeConfig.Medal;
                if (Medal >= cost && this.GetExchangeNum(i) < exchangeConfig.Limit)
                {
                    exchangeCount++;
                }
            }

            return exchangeCount;
        }
    }
}
