/*
 * Holds the player's Champions League state on the client: season totals, today's win and loss
 * counters, the player's stakes, and stake counts per battle. LoadProfile fills all of these from
 * a server dictionary. Query methods combine these fields with the active season config and the
 * group manager to decide whether a finals match is allowed, how many points a round adds, and
 * which groups or players can still be staked on. Stake, reward and history actions go out as
 * blocking ChampionsLeagueLogic requests. None of them edits the local stake list, which changes
 * only when LoadProfile runs again with a "ChampionsStake" section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Dravinix.Realtime;

namespace Dravinix
{
    /// <summary>
    /// 欧冠信息
    /// </summary>
    public class ChampionsLeagueProfile : IProfile
    {
        #region 字段

        /// <summary>
        /// 竞猜的战斗Id（目前固定为999，表示第一名赛季竞猜）
        /// </summary>
        public static int RankOneStakeBattleId = 999;
        
        /// <summary>
        /// 总分
        /// </summary>
        public int TotalScore = 0;

        /// <summary>
        /// 赛季终局排名
        /// </summary>
        public int FinalizationRank = 0;

        /// <summary>
        /// 参加赛季的排名
        /// </summary>
        public int SeasonRank = 0;

        /// <summary>
        /// 欧冠赛季奖励领取状态  -1不可领取 0可领取 1已领取
        /// </summary>
        public int ReceiveState = 0;

        /// <summary>
        /// 今日胜场数
        /// </summary>
        public int TodayWinCnt = 0;

        /// <summary>
        /// 今日败场数
        /// </summary>
        public int TodayLoseCnt = 0;

        /// <summary>
        /// 今日参加的决赛局次  从0开始
        /// </summary>
        public int TodayJoinedBattleIndex = 0;

        /// <summary>
        /// 冠军赛事  ChampionsBattleTimeIndex 的索引起始值
        /// </summary>
        public int ChampionsBattleTimeIndex = 0;

        /// <summary>
        /// 欧冠押注信息
        /// </summary>
        private List<ChampionsLeagueStake> championsLeagueStakes = new List<ChampionsLeagueStake>();

        /// <summary>
        /// 欧冠押注次数统计 分战斗歌
        /// </summary>
        private Dictionary<int, Dictionary<int, int>> championsStakeCnts = new Dictionary<int, Dictionary<int, int>>();

        /// <summary>
        /// Copies the season totals; LoadProfile calls this only when the "ChampionsLeagueSeason"
        /// key exists.
        /// </summary>
        private void LoadChampionsLeagueSeason(IDictionary<string, object> dict)
        {
            TotalScore = dict.GetInt("Score");
            FinalizationRank = dict.GetInt("Rank");
            SeasonRank = dict.GetInt("SeasonRank");
            ReceiveState = dict.GetInt("RecvState");
        }
        
        
        /// <summary>
        /// Overwrites today's counters. TodayJoinedBattleIndex is later passed to the finals
        /// time-slot check in CanChampionsLeagueMatch.
        /// </summary>
        private void LoadChampionsLeagueDaily(IDictionary<string, object> dict)
        {
            TodayWinCnt = dict.GetInt("WinCnt");
            TodayLoseCnt = dict.GetInt("LoseCnt");
            TodayJoinedBattleIndex = dict.GetInt("BattleIndex");
        }


        /// <summary>
        /// 加载欧冠border押注信息
        /// </summary>
        /// <param name="dict"></param>
        private void LoadChampionsStake(IDictionary<string, object> dict)
        {
            // Both collections are rebuilt as new instances on every load, so a list obtained
            // earlier from GetAllChampionsLeagueStakes keeps its old entries.
            championsLeagueStakes = new List<ChampionsLeagueStake>();
            // A null or non-list value leaves the stake list empty.
            var stakeInfos = dict["ChampionsStakeInfos"] as List<object>;
            if (stakeInfos != null)
            {
                foreach (var item in stakeInfos)
                {
                    var stakeVoDict = item as Dictionary<string, object>;
                    var stake = new ChampionsLeagueStake();
                    stake.SqlId = stakeVoDict.GetInt("id");

                    stake.StakeId = stakeVoDict.GetInt("StakeId");
                    stake.StakePlayerId = stakeVoDict.GetInt("StakePlayerId");
                    stake.StakeType = (ChampionsLeagueStakeType)stakeVoDict.GetInt("StakeType");
                    stake.StakeGold = stakeVoDict.GetInt("StakeGold");
                    stake.StakeMultiple = stakeVoDict.GetFloat("StakeMultiple");
                    stake.ResultType = (ChampionsLeagueStakeResultType)stakeVoDict.GetInt("StakeResult");
                    stake.RecvState = (ChampionsLeagueStakeRecvStateType)stakeVoDict.GetInt("RcvState");
                    // Group id 999 (RankOneStakeBattleId) marks the season-champion guess and maps
                    // to the championship group; every other id is cast straight to the enum.
                    if (stakeVoDict.GetInt("GroupId") == RankOneStakeBattleId)
                    {
                        stake.GroupType = ChampionsLeague_GroupType.FinalsCompetition_Championships;
                    }
                    else
                    {
                        stake.GroupType = (ChampionsLeague_GroupType)stakeVoDict.GetInt("GroupId");
                    }
                    stake.Stage = stakeVoDict.GetInt("Stage");
                    championsLeagueStakes.Add(stake);
                }
            }
            else
            {
                championsLeagueStakes.Clear();
            }

            championsStakeCnts = new Dictionary<int, Dictionary<int, int>>();
            // A null or non-list value leaves the stake counts empty.
            var stakeCnts = dict["ChampionsStakeCnts"] as List<object>;
            if (stakeCnts != null)
            {
                foreach (var item in stakeCnts)
                {
                    var stakeVoDict = item as Dictionary<string, object>;
                    // Each record names one battle with up to two player slots; the inner
                    // dictionary maps player id to stake count for that battle.
                    var battleId = stakeVoDict.GetInt("BattleId");
                    if (!championsStakeCnts.ContainsKey(battleId))
                    {
                        championsStakeCnts.Add(battleId, new Dictionary<int, int>());
                    }
                    var player01Id = stakeVoDict.GetInt("Player01Id");
                    var player01IdCnt = stakeVoDict.GetInt("Player01IdCnt");
                    // A slot with a non-positive id or count is skipped. A later record for the
                    // same battle and player replaces the earlier count rather than adding to it.
                    if (player01Id > 0 && player01IdCnt > 0)
                    {
                        if (!championsStakeCnts[battleId].ContainsKey(player01Id))
                        {
                            championsStakeCnts[battleId].Add(player01Id, player01IdCnt);
                        }
                        else
                        {
                            championsStakeCnts[battleId][player01Id] = player01IdCnt;
                        }
                    }

                    var player02Id = stakeVoDict.GetInt("Player02Id");
                    var player02IdCnt = stakeVoDict.GetInt("Player02IdCnt");
                    if (player02Id > 0 && player02IdCnt > 0)
                    {
                        if (!championsStakeCnts[battleId].ContainsKey(player02Id))
                        {
                            championsStakeCnts[battleId].Add(player02Id, player02IdCnt);
                        }
                        else
                        {
                            championsStakeCnts[battleId][player02Id] = player02IdCnt;
                        }
                    }
                }
            }
            else
            {
                championsStakeCnts.Clear();
            }
        }
        #endregion

        
        
        #region Public 方法

        /// <summary>
        /// Each of the three sections is optional; a section absent from dict leaves its fields at
        /// their previous values.
        /// </summary>
        public void LoadProfile(IDictionary<string, object> dict)
        {
            if (dict.ContainsKey("ChampionsLeagueSeason"))
            {
                var championsLeagueSeason = dict["ChampionsLeagueSeason"] as Dictionary<string, object>;
                LoadChampionsLeagueSeason(championsLeagueSeason);
            }

            if (dict.ContainsKey("ChampionsLeagueDaily"))
            {
                var championsLeagueDailyDataDict = dict["ChampionsLeagueDaily"] as Dictionary<string, object>;
                LoadChampionsLeagueDaily(championsLeagueDailyDataDict);
            }

            if (dict.ContainsKey("ChampionsStake"))
            {
                var stakeData = dict["ChampionsStake"] as Dictionary<string, object>;
                LoadChampionsStake(stakeData);
            }
        }

        /// <summary>
        /// 是否可以参加冠军战
        /// </summary>
        /// <returns></returns>
        public bool CanChampionsLeagueMatch()
        {
            // Without an active season in the config the player can never match.
            ChampionsLeagueCfgData cfg = CfgDataCollection.GetChampionsLeagueCfgData();
            ChampionsLeagueCfgItem activeSeasonData = cfg.CheckActiveSeason();
            if (activeSeasonData == null) return false;

            // Five losses in a day stop play for that day; CanGetReward and GetCurRoundAddScore
            // use the same limit.
            if (TodayLoseCnt >= 5) return false;

            int curIndex = 0;
            // Both checks must pass: the season must be in its finalization phase, and now must
            // fall in a finals battle slot judged against the slot index already joined today. The
            // slot index found is discarded.
            if (activeSeasonData.IsInFinalization() &&
                activeSeasonData.IsInFinalizationBattleTime(out curIndex, TodayJoinedBattleIndex))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否可以领取奖励
        /// </summary>
        /// <returns></returns>
        public bool CanGetReward()
        {
            // True while wins are still in the 5-point tier of GetCurRoundAddScore and the loss
            // limit has not been reached.
            return TodayWinCnt < 8 && TodayLoseCnt < 5;
        }
        
        /// <summary>
        /// 获取本轮增加的欧冠积分
        /// </summary>
        /// <param name="isWin"></param>
        /// <returns></returns>
        public int GetCurRoundAddScore(bool isWin)
        {
            // The counters are read before they are incremented, so the tier depends on the wins
            // before this round. Example: 7 wins, 2 losses, then a win gives 5 and leaves 8 wins;
            // the next win gives 3; from 16 prior wins on, each win gives 2.
            int addScore = 0;
            if (isWin)
            {
                // After five losses a win earns nothing but is still counted.
                if (TodayLoseCnt >= 5)
                {
                    addScore = 0;
                }
                else if (TodayWinCnt < 8)
                {
                    addScore = 5;
                }
                else if (TodayWinCnt <= 15)
                {
                    addScore = 3;
                }
                else
                {
                    addScore = 2;
                }

                // The counters change locally here; the next LoadProfile with a daily section
                // overwrites them.
                TodayWinCnt++;
            }
            else
            {
                // A loss always earns 1 point, even past the loss limit.
                addScore = 1;
                TodayLoseCnt++;
            }

            return addScore;
        }
        
        #region 欧冠押注相关

        /// <summary>
        /// 获取不分组识别的欧冠押注
        /// </summary>
        /// <param name="stakeId"></param>
        /// <param name="stakeType"></param>
        /// <param name="stakePlayerId">非竞猜赛季冠军时为0</param>
        /// <returns></returns>
        public ChampionsLeagueStake GetChampionsLeagueStake(int stakeId, ChampionsLeagueStakeType stakeType, int stakePlayerId)
        {
            return championsLeagueStakes.Find(item =>
            {
                // Only score-rank (season champion) stakes are told apart by player, since several
                // players can be guessed under one stake id. Other types match on stake id and
                // type alone.
                if (stakeType == ChampionsLeagueStakeType.ScoreRank)
                {
                    return (item.StakeId == stakeId && stakeType == item.StakeType && item.StakePlayerId == stakePlayerId);
                }
                else
                {
                    return (item.StakeId == stakeId && stakeType == item.StakeType);
                }
            });
        }

        /// <summary>
        /// 获取战斗当前的押注总人数
        /// 仅供前竞猜弹窗使用
        /// </summary>
        /// <returns></returns>
        public int GetChampionsLeagueStakeCnt(int battleId, int playerId)
        {
            // Champion-guess counts are looked up under 999 plus the player id. For example,
            // battleId 999 with player 12 reads key 1011, then player 12 within it. A missing key
            // at either level yields 0.
            if (battleId == RankOneStakeBattleId)
            {
                battleId += playerId;
            }
            if (!championsStakeCnts.ContainsKey(battleId)) return 0;
            if (!championsStakeCnts[battleId].ContainsKey(playerId)) return 0;
            return championsStakeCnts[battleId][playerId];
        }

        /// <summary>
        /// 押注 
        /// </summary>
        /// <param name="stakeId"></param>
        /// <param name="stakePlayerId">非竞猜赛季冠军时为0</param>
        /// <param name="stakeType"></param>
        /// <param name="stakeGold"></param>
        public void StakeGroup(int stakeId, int stakePlayerId, ChampionsLeagueStakeType stakeType, int stakeGold)
        {
            // A stake already recorded locally for the same id and type (and, for score-rank, the
            // same player) stops here with only a warning.
            var prevStake = GetChampionsLeagueStake(stakeId, stakeType, stakePlayerId);
            if (prevStake != null)
            {
                Debug.LogWarning("已经押注-> " + prevStake);
                return;
            }

            // The stake list is not updated here; it shows the new stake only after a later
            // profile load. Analytics is logged only when the request succeeds.
            Client.BlockedRequest("ChampionsLeagueLogic:Stake", stakeId, stakePlayerId, (int)stakeType, stakeGold)
                .OnRequestCompleted(t =>
                {
                    if (t.Success)
                    {
                        GA.GameAnalysis.GA_ChampionsLeague_Stake(stakeType, stakeGold);
                    }
                });
        }
        

        /// <summary>
        /// 领取押注结果
        /// </summary>
        /// <param name="sqlId"></param>
        public void ReceiveStakeResult(int sqlId)
        {
            // Nothing is sent unless a local stake with this id exists; an id of 0 is also refused
            // before any request.
            var res = championsLeagueStakes.Find(item => item.SqlId == sqlId);
            if (res == null)
            {
                return;
            }

            if (sqlId == 0)
            {
                return;
            }

            Client.BlockedRequest("ChampionsLeagueLogic:ReceiveStakeResult", sqlId)
                .OnRequestCompleted(t =>
                {
                });
        }

        /// <summary>
        /// 获取指定类型的尚未开始的有效的欧冠押注分组信息
        /// </summary>
        /// <param name="stageType"></param>
        /// <param name="groupType"></param>
        /// <returns></returns>
        public List<CLGroup> GetCanStakeGroups(ChampionsLeague_StageType stageType, ChampionsLeague_GroupType groupType)
        {
            // A stage or group of Null acts as a wildcard. Of the groups that pass, only those
            // whose Stage ends in the digit 3 (for example 13 or 23) are returned.
            List<CLGroup> canStakeGroups = new List<CLGroup>();

            //获取本域名内所有分组
            var clGroups = CLGroupMgr.Inst.CLGroups;
            foreach (var keyValuePair in clGroups)
            {
                var clGroup = keyValuePair.Value;
                if (clGroup.StageType == stageType || stageType == ChampionsLeague_StageType.Null)
                {
                    if (clGroup.GroupId == groupType || groupType == ChampionsLeague_GroupType.Null)
                    {
                        if (clGroup.Stage % 10 == 3)
                        {
                            canStakeGroups.Add(clGroup);
                        }
                    }
                }
            }

            return canStakeGroups;
        }

        /// <summary>
        /// 获取所有的冠军竞猜
        /// </summary>
        /// <returns></returns>
        public List<ChampionsLeagueStake> GetAllChampionsLeagueStakes()
        {
            // Returns the live list, not a copy, so any change a caller makes to it affects this
            // profile until the next load replaces it.
            return championsLeagueStakes;
        }

        /// <summary>
        /// 获取排名上限之内的可押注的排名前几的俱乐部id列表
        /// </summary>
        /// <param name="stakeMultiple">押注倍数</param>
        /// <returns></returns>
        public List<int> GetRankOneStake(out float stakeMultiple)
        {
            // The multiplier and candidate list depend on server time measured against the season
            // schedule, for the ChampionsBattleTimeIndex read through ProfileMgr's instance rather
            // than this object.
            var cfg = CfgDataCollection.GetChampionsLeagueCfgData();
            ChampionsLeagueCfgItem activeSeasonData = cfg.CheckActiveSeason();
            stakeMultiple = 0f;
            if (activeSeasonData == null) return null;

            List<int> rankInings = null;
            var nowTime = cfg.NowTime;  // 服务器时间
            var groupBattleInfo = activeSeasonData.GetGroupCompetitionFirstBattleTime(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex);
            // Before the first group battle, the top 32 at 2x. Before the four-to-two battle, the
            // top 16 at 1.5x. Once all group battles are complete and up to the first finals
            // battle, the Winner of each group from GetRankIn8Players at 1.2x. Any other window
            // returns null with a multiplier of 0.
            if (nowTime < groupBattleInfo)
            {
                stakeMultiple = 2f;
                rankInings = MonoSingleton<CLGroupMgr>.Inst.GetRankIn32Players();
            }
            else if (nowTime < activeSeasonData.GetGroupCompetitionFour2TwoBattleTime(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex))
            {
                stakeMultiple = 1.5f;
                rankInings = MonoSingleton<CLGroupMgr>.Inst.GetRankIn16Players();
            }
            else if (activeSeasonData.IsGroupCompetitionAllBattleCompleted(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex) && 
                     nowTime <= activeSeasonData.GetFinalsCompetitionFirstBattleTime(ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex))
            {
                stakeMultiple = 1.2f;
                rankInings = MonoSingleton<CLGroupMgr>.Inst.GetRankIn8Players().Select(group => group.Winner).ToList();
            }

            if (rankInings != null)
            {
                // Players already guessed as champion are removed, so the list offers only new
                // picks.
                rankInings.RemoveAll(item =>
                    championsLeagueStakes.Find(stake => stake.StakeType == ChampionsLeagueStakeType.ScoreRank && stake.StakePlayerId == item) != null
                    );
                return rankInings;
            }
            
            return null;
        }

        /// <summary>
        /// 判断是否有竞猜结算未领取 
        /// </summary>
        public bool HavStakeRwdNtReceived()
        {
            // A stake counts as unclaimed only once it has settled as Win or Lose and is still
            // NoReceive. GetStakeRwdNtReceivedCnt uses the same test but counts every match
            // instead of stopping at the first.
            foreach (var stake in championsLeagueStakes)
            {
                if (stake.ResultType == ChampionsLeagueStakeResultType.Win || stake.ResultType == ChampionsLeagueStakeResultType.Lose)
                {
                    if (stake.RecvState == ChampionsLeagueStakeRecvStateType.NoReceive)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 获取竞猜结算未领取数量
        /// </summary>
        /// <returns></returns>
        public int GetStakeRwdNtReceivedCnt()
        {
            int cnt = 0;
            foreach (var stake in championsLeagueStakes)
            {
                if (stake.ResultType == ChampionsLeagueStakeResultType.Win || stake.ResultType == ChampionsLeagueStakeResultType.Lose)
                {
                    if (stake.RecvState == ChampionsLeagueStakeRecvStateType.NoReceive)
                    {
                        cnt++;
                    }
                }
            }

            return cnt;
        }

        public void GetRankInfo(Action<JsonRPCResult> callback)
        {
            // The callback runs only on the request's success path and receives the raw result
            // unchanged. The wrappers from SyncStakeInfos on follow the same pattern and also
            // accept a null callback.
            Client.BlockedRequest("ChampionsLeagueLogic:GetFinalizationRankInfo").OnRequestSuccess(t =>
            {
                callback(t);
            });
        }

        public void GetChampionsHistory(Action<JsonRPCResult> callback)
        {
            Client.BlockedRequest("ChampionsLeagueLogic:GetChampionsHistory").OnRequestSuccess(t =>
            {
                callback(t);
            });
        }
        
        /// <summary>
        /// 一键竞猜领取
        /// </summary>
        /// <param name="callback"></param>
        public void SyncStakeInfos(Action<JsonRPCResult> callback = null)
        {
            // Sends only the GetChampionsStake request and hands its result to the callback; this
            // profile is not reloaded from it.
            Client.BlockedRequest("ChampionsLeagueLogic:GetChampionsStake")
                .OnRequestSuccess(t =>
                {
                    callback?.Invoke(t);
                });
        }

        /// <summary>
        /// 获取战报
        /// </summary>
        /// <param name="battleIds">详细时传多个battle id (只会返回已经开始了的局次的信息)  为要合并为一页面的两局时 传此page里的both id</param>
        /// <param name="callback"></param>
        public void GetBattleRecord(List<int> battleIds, Action<JsonRPCResult> callback = null)
        {
            Client.BlockedRequest("ChampionsLeagueLogic:GetBattleRecord", battleIds)
                .OnRequestSuccess(t =>
                {
                    callback?.Invoke(t);
                });
        }

        /// <summary>
        /// 领取赛季奖励
        /// </summary>
        /// <param name="callback"></param>
        public void ReceiveSeasonRwd(Action<JsonRPCResult> callback = null)
        {
            Client.BlockedRequest("ChampionsLeagueLogic:ReceiveSeasonRwd")
                .OnRequestSuccess(t =>
                {
                    callback?.Invoke(t);
                });
        }

        /// <summary>
        /// 设置荣誉墙
        /// </summary>
        public void SetHonourWall(List<string> newWalls, Action<JsonRPCResult> callback = null)
        {
            Client.BlockedRequest("ChampionsLeagueLogic:SetHonourWall", newWalls)
                .OnRequestSuccess(t =>
                {
                    callback?.Invoke(t);
                });
        }
        
        
        /// <summary>
        /// 检查战斗是否没有完成
        /// </summary>
        public async UniTask<JsonRPCResult> CheckBattleUnFinish(int battleId)
        {
            // Unlike the callback wrappers, this awaits the request and returns its result
            // directly.
            return await Client.BlockedRequest("ChampionsLeagueLogic:CheckBattleUnFinish", battleId);
        }

        #endregion

        #endregion
    }
}
