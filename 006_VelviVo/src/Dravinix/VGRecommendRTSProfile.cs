/*
 * Keeps the client view of a cross-game referral program, filling a recommended player list, a
 * per-task progress map and a per-task claim map from JSON. Negative progress marks a taken
 * reward, and a claim value of 1 does the same; both checks answer false while no players are
 * recommended. The count methods walk the configured task lists and clamp progress to each target
 * to find rewards reached but unclaimed. The receive methods only send requests and log analytics,
 * and GetInvitationUrl builds a share link around an invite code derived from the player id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix.Base;
using Dravinix.GameFramework;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class VGRecommendRTSProfile : IProfile
    {
        //推荐的邀请码
        private List<int> RecommendPlayers = new List<int>();
        
        //任务进度
        private Dictionary<string, int> Task = new Dictionary<string, int>();
        
        //EF5领取情况
        private Dictionary<string, int> RecommendTaskRcv = new Dictionary<string, int>();
        public void LoadProfile(string json)
        {
            Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;

            // Only the player list is cleared before the null check; if the JSON does not parse to
            // an object, Task and RecommendTaskRcv keep their previous contents.
            RecommendPlayers.Clear();
            if (dict == null)
                return;

            if (dict.ContainsKey("recommendPlayers"))
            {
                List<object> list = dict["recommendPlayers"] as List<object>;
                this.RecommendPlayers = list.ConvertAll(a => Convert.ToInt32(a));
            }
            Task.Clear();
            if (dict.ContainsKey("task"))
            {
                Dictionary<string, object> task = dict["task"] as Dictionary<string, object>;
                foreach (var kv in task)
                {
                    Task.Add(kv.Key,Convert.ToInt32(kv.Value));
                }
            }
            
            RecommendTaskRcv.Clear();
            if(dict.ContainsKey("recommendTaskRcv"))
            {
                Dictionary<string, object> taskRcv = dict["recommendTaskRcv"] as Dictionary<string, object>;
                foreach (var kv in taskRcv)
                {
                    RecommendTaskRcv.Add(kv.Key,Convert.ToInt32(kv.Value));
                }
            }
        }
        /// <summary>
        /// 是否可以领取第一次随机奖励
        /// </summary>
        /// <returns></returns>
        public bool HasReceiveFirstRwd()
        {
            if (RecommendPlayers == null  || RecommendPlayers.Count == 0)
                return false;
            
            // The first reward is task "1" with negative progress, the same marker
            // HasReceivedRTSRwd uses for any task.
            if(Task.ContainsKey("1") && Task["1"] < 0)
                return true;

            return false;
        }
        /// <summary>
        /// 是否已领取RTS奖励
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public bool HasReceivedRTSRwd(string taskId)
        {
            if (RecommendPlayers == null  || RecommendPlayers.Count == 0)
                return false;
            
            // Without any recommended players this returns false even when the negative marker is
            // present.
            if(Task.ContainsKey(taskId) && Task[taskId] < 0) 
                return true;
            
            return false;
        }
        /// <summary>
        /// 是否已领取EF5奖励
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public bool HasReceivedEF5Rwd(string taskId)
        {
            if (RecommendPlayers == null  || RecommendPlayers.Count == 0)
                return false;

            if (RecommendTaskRcv.ContainsKey(taskId) && RecommendTaskRcv[taskId] == 1)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// 获取RTS任务进度
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="targetAmt"></param>
        /// <returns></returns>
        public int GetRTSTaskAmt(string taskId,int targetAmt)
        {
            // Absent tasks count as 0 and a received task reports its full target, e.g. target 5
            // with stored -1 returns 5; otherwise the raw stored value is returned.
            if (!Task.ContainsKey(taskId))
            {
                return 0;
            }

            if (HasReceivedRTSRwd(taskId))
                return targetAmt;
            return Task[taskId];
        }
        /// <summary>
        /// 获取EF5任务进度
        /// </summary>
        /// <returns></returns>
        public int GetEF5TaskAmt()
        {
            return RecommendPlayers.Count;
        }
        public int GetRTSCanReceiveCnt()
        {
            var lst = CfgDataCollection.GetVGRecommendRTSCfgData().GetAllRTSTask();
            int cnt = 0;
            foreach (var rtcTask in lst)
            {
                // Clamping keeps the amount within 0..TargetAmt, so progress 7 against target 5
                // becomes 5 and still counts; received tasks also report their target but fail the
                // HasReceivedRTSRwd test.
                var amt = Mathf.Clamp(ProfileMgr.VGRecommendRTSProfile.GetRTSTaskAmt(rtcTask.TaskId, rtcTask.TargetAmt), 0,
                    rtcTask.TargetAmt);

                if (amt >= rtcTask.TargetAmt && !HasReceivedRTSRwd(rtcTask.TaskId))
                    cnt ++;
            }
            return cnt;
        }
        public int GetEF5CanReceiveCnt()
        {
            var lst = CfgDataCollection.GetVGRecommendRTSCfgData().GetAllRecommendTask();
            int cnt = 0;
            foreach (var rtcTask in lst)
            {
                // Every recommend task measures the same number, the count of recommended players:
                // with 3 players, targets 1, 2 and 3 are reached and 5 is not.
                var amt = Mathf.Clamp(ProfileMgr.VGRecommendRTSProfile.GetEF5TaskAmt(), 0,
                    rtcTask.TargetAmt);

                if (amt >= rtcTask.TargetAmt && !HasReceivedEF5Rwd(rtcTask.TaskId))
                    cnt ++;
            }
            return cnt;
        }
        
        public void ReceiveRTSTaskReward(string taskId,RecommendTaskItem taskItem)
        {
            // Sends a non-blocking request tagged "RTS"; no field changes here, so the claimed
            // state only updates when LoadProfile gets new data.
            Client.Request("DravinixGameRecommendLogic:RecevieOtherGameTaskReward", taskId, "RTS").OnRequestCompleted(t =>
            {
                if (t.Success)
                {
                    GA.GameAnalysis.GA_VGRecommendRTS(true, taskItem);
                }
            });
        }
        
        public void ReceiveEF5TaskReward(string taskId,RecommendTaskItem taskItem)
        {
            Client.Request("DravinixGameRecommendLogic:ReceiveRecommendTaskReward", taskId, "RTS").OnRequestCompleted(t =>
            {
                if (t.Success)
                {
                    GA.GameAnalysis.GA_VGRecommendRTS(false, taskItem);
                }
            });
        }

        public string GetInvitationUrl()
        {
           // Swaps "index" in the server address for the invite path and appends the query,
           // escaping the alias with Uri.EscapeDataString so spaces or ampersands in it stay
           // inside one parameter.
           return ServerConfig.ServerAddress.Replace("index", "vgecommendrts") + string.Format(
                    "?code={0}&platform={1}&channelId={2}&inviter={3}",
                    GetInviteCode(), GameConfig.Platform, GameConfig.ChannelId, Uri.EscapeDataString(Singleton<UserProfile>.Inst.UserAlias));
        }

        public string GetInviteCode()
        {
            int playerId = Singleton<UserProfile>.Inst.id;
            return "V2" + TagUtils.Encode(CalcConfusePlayerId(playerId));
        }
        
        public int CalcConfusePlayerId(int playerId)
        {
            // playerId / 10 is integer division: 123 gives 12 * 20 + 10 - 123 = 127, which
            // GetInviteCode encodes after "V2".
            return (Mathf.FloorToInt(playerId / 10) * 20 + 10 - playerId);
        }
    }
}
