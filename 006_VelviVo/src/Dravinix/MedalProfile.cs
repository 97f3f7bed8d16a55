/*
 * Holds the player's medal standing for the best, last and current seasons, the general medal
 * count and ladder reward claims, all filled by Load from a JSON record. Load also syncs league
 * flags in the local user profile: a current season whose start matches the season profile marks
 * the player as in the league. Leaving a season that was marked triggers SeasonReset. Ladder state
 * for a stage and node combines claimed counts with the reward config and the current season's
 * highest medal count, and the search helpers scan stages in order using that state. Claims go to
 * the server; UpdateMedal changes the current count locally and marks the profile dirty.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Dravinix;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /// <summary>
    /// Plain holder for one season's parsed values; T is what the medal getters return and max is
    /// the recorded high.
    /// </summary>
    public class SeasonRecord
    {
        public int T;
        public int max;
        public string startAt;
        public int rank;
        public bool hasChestReward;
        public string rankReward;
    }

    public class MedalProfile : JsonProfile, IProfile
    {
        public static int TopMedal = 10000;

        SeasonRecord bestSeason;
        SeasonRecord currentSeason;
        SeasonRecord lastSeason;
        int generalMedal;

        /// <summary>
        /// 新赛季阶梯奖励持久化数据
        /// </summary>
        Dictionary<int, List<MedalLadderStageRecord>> _ladderData =
            new Dictionary<int, List<MedalLadderStageRecord>>();

        protected override void Load(string jsonRecord)
        {
            // A null or non-object record skips all parsing and leaves earlier values in place,
            // but the league check below still runs.
            var dict = Json.Deserialize(jsonRecord) as Dictionary<string, object>;
            if (dict != null)
            {
                if (dict.TryGetValue("best", out var value))
                {
                    bestSeason = ParseSeason(value as Dictionary<string, object>);
                }

                if (dict.TryGetValue("last", out var value2))
                {
                    lastSeason = ParseSeason(value2 as Dictionary<string, object>);
                }

                if (dict.TryGetValue("cur", out var value3))
                {
                    currentSeason = ParseSeason(value3 as Dictionary<string, object>);
                }

                if (dict.TryGetValue("medal", out var value4))
                {
                    // int.Parse on the value's text, so non-numeric text throws.
                    generalMedal = int.Parse(value4.ToString());
                }

                if (dict.TryGetValue("ladder", out var value5))
                {
                    LoadLadderData(value5 as Dictionary<string, object>);
                }

                if (dict.TryGetValue("open", out var value6))
                {
                    // Only the value 1 opens general medals; the local GeneralMedalOpen preference
                    // is set to true only when it was never stored, so an existing value is kept.
                    openGeneralMedal = int.Parse(value6.ToString()) == 1;
                    if (openGeneralMedal)
                    {
                        if (!ProfileMgr.LocalUserProfile.Prefs.HasKey("GeneralMedalOpen"))
                        {
                            ProfileMgr.LocalUserProfile.GeneralMedalOpen = true;
                        }
                    }
                }
                else
                {
                    openGeneralMedal = false;
                }

                historyMaxMedal = DataUtil.TryGetInt(dict, "hmm");
            }

            // Runs after parsing so IsInSeason sees the new current season; SeasonReset fires only
            // on the change from in-league to out of league.
            if (IsInSeason())
            {
                ProfileMgr.LocalUserProfile.IsInLeague = true;
            }
            else
            {
                if (ProfileMgr.LocalUserProfile.IsInLeague)
                {
                    SeasonReset();
                }

                ProfileMgr.LocalUserProfile.IsInLeague = false;
            }
        }

        /// <summary>
        /// Returns null for a null dictionary; each key is optional and a missing one keeps its
        /// default. Numbers use int.Parse except "sb", which uses TryParse, so bad text reads as 0
        /// and means no chest reward.
        /// </summary>
        public static SeasonRecord ParseSeason(Dictionary<string, object> dict)
        {
            if (dict != null)
            {
                var record = new SeasonRecord();
                if (dict.TryGetValue("T", out var value))
                {
                    record.T = int.Parse(value.ToString());
                }

                if (dict.TryGetValue("max", out var value2))
                {
                    record.max = int.Parse(value2.ToString());
                }

                // startAt is kept as text and compared for equality in IsInSeason.
                if (dict.ContainsKey("startAt") && dict["startAt"] != null)
                {
                    record.startAt = dict["startAt"].ToString();
                }

                if (dict.TryGetValue("rank", out var value3))
                {
                    record.rank = int.Parse(value3.ToString());
                }

                if (dict.TryGetValue("sb", out var value4))
                {
                    int hasReward;
                    int.TryParse(value4.ToString(), out hasReward);
                    record.hasChestReward = hasReward == 1;
                }

                if (dict.TryGetValue("rkRwd", out var value5))
                {
                    record.rankReward = value5.ToString();
                }

                return record;
            }

            return null;
        }

        #region GameFrame标准接口

        private bool openGeneralMedal = false; //是否开启通用勋章,1：开启，0或没有：没有开启

        /// <summary>
        /// 是否已开启通用勋章
        /// </summary>
        /// <returns>
        /// true：已经开启
        /// false：未开启
        /// </returns>
        public bool IsGeneralMedalOpen()
        {
            return openGeneralMedal;
        }

        /// <summary>
        /// 获取当季勋章
        /// </summary>
        /// <returns></returns>
        public int GetCurrentSeasonMedal()
        {
            if (currentSeason != null)
            {
                return currentSeason.T;
            }

            return 0;
        }

        /// <summary>
        /// Takes the larger of the current count and the recorded high; for example, T 120 and max
        /// 100 gives 120.
        /// </summary>
        public int GetCurrentSeasonMaxMedal()
        {
            var T = 0;
            var max = 0;
            if (currentSeason != null)
            {
                T = currentSeason.T;
                max = currentSeason.max;
            }

            return Mathf.Max(T, max);
        }

        /// <summary>
        /// 获取全局勋章数（在勋章系统开启后，全局勋章数以服务器的值为准，持久化在MedalProfile）
        /// </summary>
        /// <returns></returns>
        public int GetGeneralMedal()
        {
            return generalMedal;
        }

        /// <summary>
        /// 获得最好成绩的勋章
        /// </summary>
        /// <returns></returns>
        public int GetBestSeasonMedal()
        {
            if (bestSeason != null)
            {
                return bestSeason.T;
            }

            return 0;
        }

        /// <summary>
        /// 获得最好成绩的勋章
        /// </summary>
        /// <returns></returns>
        public int GetBestSeasonMaxMedal()
        {
            if (bestSeason != null)
            {
                return bestSeason.max;
            }

            return 0;
        }

        /// <summary>
        /// 最好赛季排名
        /// </summary>
        /// <returns></returns>
        public int GetBestSeasonRank()
        {
            if (bestSeason != null)
            {
                return bestSeason.rank;
            }

            return 0;
        }

        /// <summary>
        /// 获得最好成绩的时间
        /// </summary>
        /// <returns></returns>
        public string GetBestSeasonTime()
        {
            if (bestSeason != null)
            {
                return bestSeason.startAt;
            }

            return string.Empty;
        }

        /// <summary>
        /// 获得上一赛季勋章数
        /// </summary>
        /// <returns></returns>
        public int GetLastSeasonMedal()
        {
            if (lastSeason != null)
            {
                return lastSeason.T;
            }

            return 0;
        }

        /// <summary>
        /// 获得上一赛季排名
        /// </summary>
        /// <returns></returns>
        public int GetLastSeasonRank()
        {
            if (lastSeason != null)
            {
                return lastSeason.rank;
            }

            return 0;
        }

        /// <summary>
        /// 获得上一赛季时间
        /// </summary>
        /// <returns></returns>
        public string GetLastSeasonTime()
        {
            if (lastSeason != null)
            {
                return lastSeason.startAt;
            }

            return string.Empty;
        }

        public string GetLastSeasonRankReward()
        {
            if (lastSeason != null)
            {
                return lastSeason.rankReward;
            }

            return string.Empty;
        }

        public bool HasChestRewardInLastSeason()
        {
            if (lastSeason != null && lastSeason.hasChestReward)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获得上一赛季最高勋章数
        /// </summary>
        /// <returns></returns>
        public int GetLastSeasonBestMedal()
        {
            if (lastSeason != null)
            {
                return lastSeason.max;
            }

            return 0;
        }

        /// <summary>
        /// 当前赛季的军衔
        /// </summary>
        /// <returns></returns>
        public int GetMilitaryRank()
        {
            // Rank follows the current count, not the season high.
            int currentMedal = GetCurrentSeasonMedal();
            RankEtcCfgData cfg = CfgDataCollection.GetRankEtcCfgData();
            return cfg.GetRank(currentMedal);
        }

        /// <summary>
        /// 当前勋章是否本赛季存储的
        /// </summary>
        /// <returns></returns>
        public bool IsInSeason()
        {
            if (currentSeason == null)
            {
                return false;
            }

            // A current season with a different start value counts as an old season, so it returns
            // false.
            return currentSeason.startAt == ProfileMgr.SeasonProfile.StartAt;
        }

        /// <summary>
        /// 赛季重置
        /// </summary>
        void SeasonReset()
        {
            ProfileMgr.LocalUserProfile.IsSeasonReset = true;
            ProfileMgr.LocalUserProfile.IsEnterLeague = false;
        }

        /// <summary>
        /// 扣勋章
        /// </summary>
        public void UpdateMedal(int addPoint)
        {
            // Adds a signed amount and clamps at zero, so 30 with -50 gives 0; with no current
            // season nothing changes and nothing is marked dirty.
            if (currentSeason != null)
            {
                currentSeason.T += addPoint;

                if (currentSeason.T < 0)
                {
                    currentSeason.T = 0;
                }

                SetDirty();
            }
        }

        /// <summary>
        /// 领取上赛季排名奖
        /// </summary>
        public async void ReceiveLastSeasonRankReward()
        {
            // Sends the claim only when there is a last season with a non-empty rank reward; the
            // success handler is empty, so no local state changes here.
            if (lastSeason == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(lastSeason.rankReward))
            {
                return;
            }

            var task = Client.Request("GameLogic:ReceivePlayerLastSeasonRankReward");
            task.OnRequestSuccess((t) => { });
        }

        /// <summary>
        /// 勋章历史最高值，计算方式和排行榜的排序规则有关系，如改了排行榜排序规则也要对应修改
        /// </summary>
        int historyMaxMedal = 0;

        public int GetMaxMedalInHistory()
        {
            int current = GetCurrentSeasonMedal();
            int currentMax = GetCurrentSeasonMaxMedal();
            int bestMax = GetBestSeasonMaxMedal();
            int bestSeason = GetBestSeasonMedal();
            // Returns the largest of five values, including the stored "hmm" value, so whichever
            // source is highest wins.
            return Mathf.Max(current, currentMax, bestMax, bestSeason, historyMaxMedal);
        }

        /// <summary>
        /// Keys are stage numbers as text and each value is a list of claimed counts in node order,
        /// so list position becomes the node index; {"2":[1,0]} gives stage 2 node 0 claimed once
        /// and node 1 unclaimed. The map is not cleared, so stages absent from a new record keep
        /// their earlier lists.
        /// </summary>
        private void LoadLadderData(Dictionary<string, object> dataDict)
        {
            if (dataDict != null)
            {
                foreach (var kv in dataDict)
                {
                    var stage = int.Parse(kv.Key);
                    List<MedalLadderStageRecord> itemList = new List<MedalLadderStageRecord>();
                    var stateList = kv.Value as List<object>;
                    if (stateList != null)
                    {
                        var node = 0;
                        foreach (var item in stateList)
                        {
                            MedalLadderStageRecord record = new MedalLadderStageRecord();
                            record.node = node;
                            record.receivedCnt = System.Convert.ToInt32(item);
                            itemList.Add(record);
                            node++;
                        }
                    }

                    _ladderData[stage] = itemList;
                }
            }
        }

        /// <summary>
        /// Returns null when the stage is unknown or has no record for the node.
        /// </summary>
        public MedalLadderStageRecord GetLadderRecordItem(int stage, int node)
        {
            if (_ladderData.ContainsKey(stage))
            {
                foreach (var item in _ladderData[stage])
                {
                    if (item.node == node)
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 获得阶段的状态
        /// </summary>
        /// <param name="stage"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        public int GetLadderStageState(int stage, int node)
        {
            // Received wins first, and a record with a count of 0 falls through to the config
            // check. A config item with a reward and a needMedal at most the season high can be
            // claimed, so needMedal 500 with a high of 600 gives CanReceive. Everything else is
            // UnReceived.
            var record = GetLadderRecordItem(stage, node);
            if (record != null)
            {
                if (record.receivedCnt > 0)
                {
                    return (int) LadderState.Received;
                }

                
            }
            LeagueMedalStageRewardItem cfg =
                CfgDataCollection.GetLeagueMedalStageRewardCfgData().GetRewardItem(stage, node);

            if (cfg != null && !string.IsNullOrEmpty(cfg.reward))
            {
                if (cfg.needMedal <= GetCurrentSeasonMaxMedal())
                {
                    return (int) LadderState.CanReceive;
                }
            }

            return (int) LadderState.UnReceived;
        }

        /// <summary>
        /// 查找比较小的未领取的章 等级
        /// </summary>
        public int GetMinStageHasReward()
        {
            var cfg = CfgDataCollection.GetLeagueMedalStageRewardCfgData();
            // Starts at stage 2, so stage 1 rewards are never reported; returns the first stage
            // with a claimable node, or 0 when none.
            for (int stage = 2; stage <= cfg.MaxStage; stage++)
            {
                var items = cfg.GetRewardItemInStage(stage);
                foreach (var i in items)
                {
                    if (GetLadderStageState(i.stage, i.node) ==
                        (int) LadderState.CanReceive)
                    {
                        return i.stage;
                    }
                }
            }

            return 0;
        }

        public bool HasMedalReward()
        {
            // Relies on 0 meaning none, which holds because the scan starts at stage 2.
            return GetMinStageHasReward() != 0;
        }

        /// <summary>
        /// 从当前自已的勋章数，搜索出比较靠下的可以领取的小阶段,和自已勋章数的阶段、以及下个阶段的第一个
        /// </summary>
        /// <param name="stage"></param>
        /// <param name="nodeList"></param>
        public void SearchMinStageAndIndexCanReceive(out int stage, out List<LeagueMedalStageRewardItem> nodeList)
        {
            stage = 0;
            nodeList = null;
            // The upper stage bound comes from the user profile's medal count, not this profile's
            // season count.
            var medal = Singleton<UserProfile>.Inst.Medal;
            var cfg = CfgDataCollection.GetLeagueMedalStageRewardCfgData();
            var _stage = cfg.GetStageByMedal(medal);
            // Only stages present in the ladder data are checked, with nodes indexed from 0 to the
            // record count minus 1.
            for (int i = 1; i <= _stage; i++) //最后一个在这个范围之外
            {
                if (_ladderData.ContainsKey(i))
                {
                    bool hasReward = false;
                    var item = _ladderData[i];
                    var _nodeList = new List<LeagueMedalStageRewardItem>();
                    for (int j = 0; j < item.Count; j++)
                    {
                        if (GetLadderStageState(i, j) == (int) LadderState.CanReceive)
                        {
                            if (!hasReward)
                            {
                                hasReward = true;
                            }

                            var leagueItem = cfg.GetRewardItem(i, j);
                            if (leagueItem != null)
                            {
                                _nodeList.Add(leagueItem);
                            }
                        }
                    }

                    // When a stage has nothing claimable, node 0 of the next stage is checked, so
                    // a stage can be returned with only the next stage's first item. The first
                    // stage with a hit ends the search; otherwise stage stays 0 and nodeList stays
                    // null.
                    if (!hasReward)
                    {
                        var stageNext = i + 1;
                        if (_ladderData.ContainsKey(stageNext) &&
                            GetLadderStageState(stageNext, 0) == (int) LadderState.CanReceive)
                        {
                            hasReward = true;
                            var _item = cfg.GetRewardItem(stageNext, 0);
                            _nodeList.Add(_item);
                        }
                    }

                    if (hasReward)
                    {
                        stage = i;
                        nodeList = _nodeList;
                        break;
                    }
                }
            }
        }

        public List<LeagueMedalStageRewardItem> GetAllCanReceiveItem()
        {
            List<LeagueMedalStageRewardItem> items = new List<LeagueMedalStageRewardItem>();
            var cfg = CfgDataCollection.GetLeagueMedalStageRewardCfgData();
            // Checks every config item, not only stages with recorded claims.
            var ladders = cfg.GetAllRewardItem();
            foreach (var item in ladders)
            {
                int state = GetLadderStageState(item.stage, item.node);
                if (state == (int) LadderState.CanReceive)
                {
                    items.Add(item);
                }
            }

            return items;
        }

        public UniTask<JsonRPCResult> ReceiveLadderStageReward(int stage, int node)
        {
            // Blocking server request; local ladder data is not updated here.
            return Client.BlockedRequest("ReceiveLeagueMedalStageReward", stage, node);
        }

        /// <summary>
        /// Scans ranks from 1 upward and returns maxStage minus the first stage with a claimable
        /// displayed item, with rwdIdx set to that item's position in the display list. For
        /// example, max 10 and a hit at stage 3 index 2 returns 7 with rwdIdx 2. Returns -1 with
        /// rwdIdx -1 when none is found. State is read through ProfileMgr.MedalProfile, not this
        /// instance.
        /// </summary>
        public int GetFirstMedalRewardIndex(out int rwdIdx)
        {
            rwdIdx = -1;
            int maxStage = CfgDataCollection.GetRankEtcCfgData().MaxRank;
            for (int i = 1; i <= maxStage; i++)
            {
                List<LeagueMedalStageRewardItem> arr =
                    CfgDataCollection.GetLeagueMedalStageRewardCfgData().GetDisplayRewardItemInStage(i);
                for (int j = 0; j < arr.Count; j++)
                {
                    int node = arr[j].node;
                    if (ProfileMgr.MedalProfile.GetLadderStageState(i, node) == (int) LadderState.CanReceive)
                    {
                        rwdIdx = j;
                        return maxStage - i;
                    }
                }
            }

            return -1;
        }

        #endregion
    }

    /// <summary>
    /// node is the list position from the saved record; a receivedCnt above 0 marks the node
    /// Received in GetLadderStageState.
    /// </summary>
    public class MedalLadderStageRecord
    {
        public int node;
        public int receivedCnt; //已经领取的次数

        public MedalLadderStageRecord()
        {
        }
    }
}
