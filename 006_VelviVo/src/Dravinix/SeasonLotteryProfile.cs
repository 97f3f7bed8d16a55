/*
 * Tracks the player's season lottery state: score, fragments, the last free-draw time, a list of
 * past draws and how many times each exchange item has been taken. LoadProfile fills this state
 * from a server dictionary in which the draw records and exchange counts arrive as embedded JSON
 * strings. The read-only members then answer UI questions from it, such as whether today's free
 * draw is still open and how many exchange entries are affordable. Lottery, Exchange and
 * TransformScore only send server requests and never change the local fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Dravinix.MiniJSON;

namespace Dravinix {

    public class SeasonLotteryProfile : IProfile {

        private readonly List<SeasonLotteryLogInfo> _lotteryLogs = new List<SeasonLotteryLogInfo>();

        private readonly Dictionary<string, int> _exchangeLogs = new Dictionary<string, int>();

        public int Score { get; private set; }

        public int Fragment { get; private set; }

        public double LastFreeTime { get; private set; }

        /// <summary>
        /// Recomputed on every read by summing the Count of each stored draw record, so an empty
        /// log gives 0.
        /// </summary>
        public int TotalCount => LotteryLogs.Sum(log => log.Count);

        public List<SeasonLotteryLogInfo> LotteryLogs => _lotteryLogs;

        public void LoadProfile(Dictionary<string, object> dict) {
            if (dict == null) {
                return;
            }

            // Each default is the current value, so a key missing from the dictionary keeps
            // whatever an earlier load set.
            Score = DataUtil.TryGetInt(dict, "Score", Score);
            Fragment = DataUtil.TryGetInt(dict, "Fragment", Fragment);
            LastFreeTime = DataUtil.TryGetDouble(dict, "FreeTime", LastFreeTime);
            
            // When a deserialized list or dictionary comes back null, the loaders return early and
            // the previously loaded logs stay unchanged.
            LoadLotteryLog(Json.Deserialize<List<object>>(DataUtil.TryGetString(dict, "Record", "")));
            LoadExchangeLog(Json.Deserialize<Dictionary<string, object>>(DataUtil.TryGetString(dict, "Exchange", "")));
        }

        private void LoadLotteryLog(List<object> tmpList) {
            if (tmpList == null) {
                return;
            }
            _lotteryLogs.Clear();
            // Each element is cast to a dictionary by the foreach, so an element of another type
            // throws InvalidCastException.
            foreach (Dictionary<string, object> log in tmpList) {
                SeasonLotteryLogInfo logInfo = new SeasonLotteryLogInfo();
                double lotteryTimeStamp = DataUtil.TryGetDouble(log, "t", 0d);
                logInfo.LotteryTime = TimeUtil.GetDateTimeAtUserZone(lotteryTimeStamp);
                logInfo.RewardsInfo = ParseLogRewardList(DataUtil.TryGetDictionary(log, "r"));
                logInfo.Count = DataUtil.TryGetInt(log, "cnt", 0);
                _lotteryLogs.Add(logInfo);
            }
        }

        public List<SeasonLotteryRewardInfo> ParseLogRewardList(Dictionary<string, object> rwdDict) {
            var results = new List<SeasonLotteryRewardInfo>();
            if (rwdDict == null || rwdDict.Count <= 0) {
                return results;
            }
            foreach (var de in rwdDict) {
                // A reward value looks like "amount#transferred" or just "amount". For example
                // "3#1" gives num 3 and a transfer count of 1, and "3" gives a transfer count of
                // 0.
                string[] v = de.Value.ToString().Split('#');
                // Entries whose amount part is not an integer are skipped rather than failing the
                // whole list.
                if (!Int32.TryParse(v[0], out int num)) {
                    continue;
                }
                string line = $"{de.Key}:{num}";
                var item = new RewardContentItem(line);
                // The key and amount are rebuilt as "key:amount" for RewardContentItem to parse,
                // and any entry it cannot resolve or that has no positive amount is dropped.
                if (string.IsNullOrEmpty(item.k1) || item.amount <= 0) {
                    continue;
                }

                int transferedCount = 0;
                if (v.Length > 1) {
                    int.TryParse(v[1], out transferedCount);
                }
                var info = new SeasonLotteryRewardInfo() {
                    Reward = item,
                    TransferCount = transferedCount
                };
                results.Add(info);
            }
            return results;
        }

        private void LoadExchangeLog(Dictionary<string, object> tmpDict) {
            if (tmpDict == null) {
                return;
            }
            _exchangeLogs.Clear();
            foreach (var de in tmpDict) {
                // Values are converted with Convert.ToInt32, so a non-numeric value throws here.
                _exchangeLogs.Add(de.Key, Convert.ToInt32(de.Value));
            }
        }

        public bool HasFreeOnce {
            get {
                // True once the server time falls on a different calendar day than LastFreeTime in
                // the user's zone offset.
                return !TimeUtil.IsSameDay(MonoSingleton<TimeManager>.Inst.ServerTimestamp, LastFreeTime, Singleton<UserProfile>.Inst.Zoom);
            }
        }

        public int GetExchangedCount(string resIdentifier) {
            // For identifiers whose part before ':' is an emoji or avatar, the owned amount stands
            // in for the exchange count, because those items are held only once. All other
            // identifiers read the logged count, or 0 when there is none.
            if (IsOnceExchangeItem(resIdentifier, out int ownAmt)) {
                return ownAmt;
            }
            return _exchangeLogs.GetValueOrDefault(resIdentifier, 0);
        }

        private bool IsOnceExchangeItem(string resIdentifier, out int ownAmt) {
            string left = resIdentifier.Split(':')[0];
            bool isOnce = ResId.IsEmojiOrAvatar(left);
            ownAmt = isOnce ? ResHelper.GetResAmount(left) : 0;
            return isOnce;
        }

        public int GetCanExchangeCount() {
            var cfgs = CfgDataCollection.GetSeasonLotteryCfgData().LotteryExchangeList;
            int count = 0;
            foreach (var cfg in cfgs) {
                // An entry counts only if it is below its exchange limit and the current Fragment
                // total covers its cost on its own. Costs are not summed across entries.
                if (ProfileMgr.SeasonLotteryProfile.GetExchangedCount(cfg.identifier) < cfg.limit && Fragment >= cfg.costFragment) {
                    count += 1;
                }
            }
            return count;
        }

        public UniTask<JsonRPCResult> Lottery(int count) {
            return Client.BlockedRequest("OALogic:SeasonLotteryLottery", count);
        }

        public void Exchange(string resIdentifier) {
            // Fire-and-forget: the result is discarded and nothing local changes, so any new state
            // has to come from a later profile load.
            Client.BlockedRequest("OALogic:SeasonLotteryExchange", resIdentifier).Forget();
        }

        public UniTask<JsonRPCResult> TransformScore(string costType, int wantAmt) {
            return Client.BlockedRequest("OALogic:SeasonLotteryTransformScore", costType, wantAmt);
        }
    }
}
