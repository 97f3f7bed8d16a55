/*
 * Keeps the player's infinite battle state and sends its server requests. LoadProfile fills four
 * independent sections: the current battle, season score and rank, plane rental, and today's
 * joined battles. Each section is read only when its key is present, so an absent section keeps
 * whatever an earlier load left. The query methods read those fields without a server call. The
 * request methods send blocking requests and run the callback only on success; ReceiveSeasonReward
 * also reports honor coin rewards to analytics after its callback.
 */
using System;
using System.Collections.Generic;

namespace Dravinix
{
    public class InfiniteBattleProfile : IProfile
    {
        #region ProfileForAPI
        public void LoadProfile(IDictionary<string, object> value)
        {
            if (value.ContainsKey("InfiniteBattle"))
            {
                var info = value["InfiniteBattle"] as Dictionary<string, object>;
                this.CurInfiniteBattle = new InfiniteBattle();
                this.CurInfiniteBattle.MasterId = info.GetInt("MasterId", 0);
                this.CurInfiniteBattle.EntryStartTime = info.GetLong("EntryStartTime", 0);
                this.CurInfiniteBattle.EntryEndTime = info.GetLong("EntryEndTime", 0);
                this.CurInfiniteBattle.BattleTime = info.GetLong("BattleTime", 0);
                this.CurInfiniteBattle.State = info.GetInt("State", 0);
                // PlaneList is held as JSON text rather than a list, so it is parsed again with
                // MiniJSON and each element is converted with ToString.
                this.CurInfiniteBattle.PlaneList = (MiniJSON.Json.Deserialize(info["PlaneList"].ToString()) as List<object>).ConvertAll<string>(o=> { return o.ToString(); });
            }
            
            if (value.ContainsKey("InfiniteSeason")) {
                Dictionary<string, object> info = value["InfiniteSeason"] as Dictionary<string, object>;
                this.SeasonScore = info.GetInt("Score", 0);
                this.ReceiveState = info.GetInt("RcvState", 0);
                this.SeasonRank = info.GetInt("InfiniteRank", 0);
            }

            if (value.ContainsKey("InfinitePlaneRent")) {
                Dictionary<string, object> info = value["InfinitePlaneRent"] as Dictionary<string, object>;
                this.RentPlaneBattleTime = info.GetInt("BattleTime", 0);
                // Like PlaneList, PlaneRent is JSON text; each parsed element goes through
                // int.Parse, so "[2,5]" becomes indexes 2 and 5.
                this.RentPlaneIdxList = (MiniJSON.Json.Deserialize(info["PlaneRent"].ToString()) as List<object>).ConvertAll<int>(o => { return int.Parse(o.ToString()); });
            }

            if (value.ContainsKey("Infinitedaily"))
            {
                Dictionary<string, object> info = value["Infinitedaily"] as Dictionary<string, object>;
                // Unlike the rental list, Joined is already a list object, so it is converted
                // directly without a second JSON parse.
                this.TodayJoinedBattleList = (info["Joined"] as List<object>).ConvertAll<int>(o => { return int.Parse(o.ToString()); });
                this.TodayJoinedGroupIndex = info.GetInt("GroupIndex", 0);
            }
        }
        #endregion

        #region Profile
        public int SeasonScore; // 当前赛季的分数
        public int SeasonRank; // 当前赛季的排名
        public int ReceiveState; // 当前赛季奖励的领取状态
        public InfiniteBattle CurInfiniteBattle; // 当前赛季的挑战信息
        public int TodayJoinedGroupIndex;
        // 当前赛季今日挑战过的阶段列表
        private List<int> TodayJoinedBattleList;
        public int RentPlaneBattleTime; // 挑战时间
        public List<int> RentPlaneIdxList;    // 租赁机型索引
        public int RentPlaneCnt  // 可租用的机型数量
        {
            get  {
                // A null list, meaning no rental section has been loaded, counts as zero rentable
                // planes.
                return RentPlaneIdxList?.Count ?? 0;
            }
        }

        public bool TodayCanJoinBattle(int battleIndex)
        {
            // Before any daily section is loaded, every battle index is allowed.
            if (TodayJoinedBattleList == null)
            {
                return true;
            }
            return !TodayJoinedBattleList.Contains(battleIndex);
        }

        public bool CurSeasonHasRewardCanReceive(int maxSeasonRwdRank)
        {
            // Needs ReceiveState exactly 1 and a rank within the cutoff; with maxSeasonRwdRank
            // 100, rank 37 qualifies and rank 101 does not.
            return ReceiveState == 1 && SeasonRank <= maxSeasonRwdRank;
        }

        #endregion
        
        #region Request

        public void GetRankInfo(Action<JsonRPCResult> callback)
        {
            var task = Client.BlockedRequest("InfiniteBattleLogic:GetRankInfo");
            // The callback runs only on success and is invoked without a null check, so callers
            // must pass one.
            task.OnRequestSuccess(t=> {
                callback.Invoke(t);
            });
        }

        public void GetSeasonScoreRecord(Action<JsonRPCResult> callback)
        {
            var task = Client.BlockedRequest("InfiniteBattleLogic:GetSeasonScoreRecord");
            task.OnRequestSuccess(callback);
        }

        public void ReceiveSeasonReward(int seasonId, Action<JsonRPCResult> callback)
        {
            var task = Client.BlockedRequest("InfiniteBattleLogic:ReceiveSeasonReward", seasonId);
            task.OnRequestSuccess(t => {
                // The callback is optional here; the analytics step below runs whether or not one
                // is given.
                if (callback != null)
                {
                    callback.Invoke(t);
                }
                
                // The rank in the reward payload selects the active season's reward entry, and
                // each HonorCoin item in it is logged with that rank and amount.
                var seasonRank = DataUtil.TryGetInt(DataUtil.TryGetDictionary(t, "InfiniteBattleLastSeasonRwd"), "mRank");
                var rewardCfg = CfgDataCollection.GetInfiniteBattleCfgData()
                    .CheckActiveSeason()
                    .CheckSeasonReward(seasonRank);
                for (int i = 0; i < rewardCfg.RewardContentItems.Count; i++)
                {
                    var cItem = rewardCfg.RewardContentItems[i];
                    if (cItem.resId == "HonorCoin")
                    {
                        GA.GameAnalysis.GA_HonorCoinRewardExchange_AirSupremacy(seasonRank, cItem.amount);
                    }
                }
            });
        }

        public void RentPlane(int index, Action<JsonRPCResult> callback)
        {
            var task= Client.BlockedRequest("InfiniteBattleLogic:RentPlane", index);
            task.OnRequestSuccess(t => {
                if(callback != null)
                {
                    callback.Invoke(t);
                }
            });
        }
        #endregion
    }
}
